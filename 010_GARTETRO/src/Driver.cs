using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NetUtils;
using Obnenex;
using DeviceIO;
using System.Net;

namespace GARTETRO
{
	/// <summary>
	/// Base class for an outgoing protocol driver
	/// </summary>
	public class Driver : IDisposable
	{
		#region Debug
		/// <summary>
		/// Debug
		/// </summary>
		public static bool DebugParamDefinitions = false;
		#endregion
		#region Public interface
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="device"></param>
		/// <param name="details"></param>
		public Driver(Device device, Details details = null)
		{
			// Builds DeviceInfo from the device straight away, so device must not be null. Details
			// may be null, and every Get*Detail call then returns its default.
			this._deviceInfo = new DeviceInfo(device);
			this._details = details;
		}
		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			// Stop runs only through Dispose. The finalizer below just logs a driver that was
			// never disposed.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					// A failing Stop is swallowed so that the driver is still marked disposed and
					// a second Dispose does nothing.
					try
					{
						// Stop driver
						Stop();
					}
					catch (Exception) { }
				}
				_disposed = true;
			}
		}
		~Driver()
		{
			if (!_disposed)
			{
				// Only a log entry; nothing is stopped from the finalizer thread.
				SystemLog.Error("GARTETRO.~Driver: not disposed!");
			}
		}
		/// <summary>
		/// Return true if this driver supports broadcast commands
		/// </summary>
		/// <returns>True or false</returns>
		public virtual bool SupportsBroadcast()
		{
			return false;
		}
		/// <summary>
		/// Device property
		/// </summary>
		public Device Device
		{
			get { return this._deviceInfo.Device; }
		}
		/// <summary>
		/// Get the name of this driver instance
		/// </summary>
		/// <returns>The name</returns>
		public virtual string Name
		{
			get { return "Driver"; }
		}
		/// <summary>
		/// Get device info
		/// </summary>
		/// <param name="noUpdate"></param>
		/// <returns>DeviceInfo</returns>
		public virtual DeviceInfo GetDeviceInfo(bool noUpdate = false)
		{
			// The base ignores noUpdate and returns the driver's own DeviceInfo, not a copy.
			// Changes made through it reach the driver.
			return this._deviceInfo;
		}
		/// <summary>
		/// Network
		/// </summary>
		public Network Network
		{
			get { return this._network; }
		}
		/// <summary>
		/// Convert to string
		/// </summary>
		/// <returns>This driver as a string</returns>
		public override string ToString()
		{
			// Uses the runtime type, so a subclass shows its own name, followed by the device name
			// and IP address.
			return this.GetType() + "( " + this._deviceInfo.Device.GetNameAndIPAddress() + " )";
		}
		#endregion

		private DeviceInfo _deviceInfo;
		private Details _details;
		private bool _isStarted;
		private Network _network;
		private Services _services;
		private Variables _parameters;
		private bool _disposed;

		/// <summary>
		/// Get variables
		/// </summary>
		/// <returns>The variables</returns>
		protected Details GetDetails()
		{
			return this._details;
		}
		/// <summary>
		/// Return true if a variable list exists
		/// </summary>
		/// <returns>True or false</returns>
		protected bool HasDetails()
		{
			return GetDetails() != null;
		}
		/// <summary>
		/// Get detail
		/// </summary>
		/// <param name="name">Detail name</param>
		/// <returns>Detail</returns>
		protected Value GetDetail(string name)
		{
			return Details.GetDetail(this._details, name);
		}
		/// <summary>
		/// Return true if detail exists
		/// </summary>
		/// <param name="name">Detail name</param>
		/// <returns>True or false</returns>
		protected bool HasDetail(string name)
		{
			return this.GetDetail(name) != null;
		}
		/// <summary>
		/// Get string detail
		/// </summary>
		/// <param name="name">Detail name</param>
		/// <param name="defaultValue">The default value</param>
		/// <returns>String detail</returns>
		protected string GetStringDetail(string name, string defaultValue = "")
		{
			return Details.GetStringDetail(this._details, name, defaultValue);
		}
		/// <summary>
		/// Get int detail
		/// </summary>
		/// <param name="name">Detail name</param>
		/// <param name="defaultValue">The default value</param>
		/// <returns>Int detail</returns>
		protected int GetIntDetail(string name, int defaultValue = 0)
		{
			return Details.GetIntDetail(this._details, name, defaultValue);
		}
		/// <summary>
		/// Get bool detail
		/// </summary>
		/// <param name="name">Detail name</param>
		/// <param name="defaultValue">The default value</param>
		/// <returns>Bool detail</returns>
		protected bool GetBoolDetail(string name, bool defaultValue = false)
		{
			return Details.GetBoolDetail(this._details, name, defaultValue);
		}

		/// <summary>
		/// Set services
		/// </summary>
		/// <param name="services">Services</param>
		protected void SetServices(Services services)
		{
			this._services = services;
		}
		/// <summary>
		/// Return true if service exists, and if function is non-null also function is exists
		/// </summary>
		public bool HasService(string service, string function = null)
		{
			return HasServices() && this._services.HasService(service, function);
		}
		/// <summary>
		/// Return true if the command can be executed by this driver
		/// </summary>
		public bool CanExecuteCommand(Command command)
		{
			return GetServiceFunction(command) != null;
		}
		private bool HasServices()
		{
			// An empty service list counts as having none, so HasService is then false for every
			// name.
			return this._services != null && this._services.Count > 0;
		}
		/// <summary>
		/// Get service function
		/// </summary>
		private Service.Function GetServiceFunction(Command command, string caller = null)
		{
			// Returns null for a null command, a missing service list or an unknown service or
			// function. Debug lines are logged only when caller is given.
			if (command == null)
			{
				if (caller != null)
				{
					SystemLog.Debug(caller + ": command is null");
				}
				return null;
			}
			if (this._services == null)
			{
				if (caller != null)
				{
					SystemLog.Debug(caller + ": services is null");
				}
				return null;
			}
			return this._services.GetFunction(command.Service, command.Function, caller);
		}

		#region Start, Stop, IsStarted, Reset, ExecuteCommandAsync, AbortCommands, ExecuteCommand, NewResponse, NewParameters, DeleteParameters
		/// <summary>
		/// Start driver; overridden in subclasses, make sure to call base class version at start!
		/// </summary>
		/// <returns>True if success</returns>
		public virtual bool Start(Network network)
		{
			bool result = false;
			// A second Start logs an error and returns false without touching the network or the
			// parameter tree.
			if (!IsStarted())
			{
				// Set network
				this._network = network;
				// New parameters
				NewParameters();
				// Set started
				this._isStarted = true;
				result = true;
			}
			else
			{
				SystemLog.Error("Driver.Start: already started");
			}
			return result;
		}
		/// <summary>
		/// Stop driver; overridden in subclasses, make sure to call base class version at end!
		/// </summary>
		public virtual void Stop()
		{
			// Driver started?
			if (IsStarted())
			{
				// Set started
				this._isStarted = false;
				// Delete parameters
				DeleteParameters();
			}
		}
		/// <summary>
		/// Return true if driver is started
		/// </summary>
		/// <returns>True or false</returns>
		public bool IsStarted()
		{
			return this._isStarted;
		}
		/// <summary>
		/// Reset driver
		/// </summary>
		public virtual bool Reset()
		{
			// Returns true without doing anything when the driver is not started. A restart reuses
			// the network from the last Start.
			bool result = true;
			// Driver started?
			if (IsStarted())
			{
				Stop();
				result = Start(this._network);
			}
			return result;
		}
		/// <summary>
		/// Call service function synchronously
		/// </summary>
		public virtual Response ExecuteCommand(Command command)
		{
			string caller = this + ".ExecuteCommand";
			// Blocks until the asynchronous command gives a response. Returns null when no service
			// function matches the command.
			return GetResponse(ExecuteCommandAsync(command, caller), caller);
		}
		/// <summary>
		/// Call service function asynchronously
		/// </summary>
		public virtual AsyncCommand ExecuteCommandAsync(Command command, string caller = null)
		{
			Service.Function function = GetServiceFunction(command, caller);
			if (function == null)
			{
				return null;
			}
			return function.ExecuteCommandAsync(command);
		}
		/// <summary>
		/// Await response
		/// </summary>
		public virtual Response GetResponse(AsyncCommand asyncCommand, string caller = null)
		{
			// Logs only when there was no async command at all. A null response from an existing
			// command is passed back without logging.
			Response response = (asyncCommand != null ? asyncCommand.GetResponse() : null);
			if (response == null && asyncCommand == null && caller != null)
			{
				SystemLog.Debug(caller + ".GetResponse: async command is null");
			}
			return response;
		}
		/// <summary>
		/// Create a new error response
		/// </summary>
		public Response NewResponse(Command command, int errorCode, string errorMessage, Log log = null)
		{
			return new Response(command.Service, command.Function, errorCode, errorMessage, log);
		}
		public Response NewOkResponse(Command command)
		{
			// Error code 0 with no message means success.
			return this.NewResponse(command, 0, null, null);
		}
		/// <summary>
		/// Create a new response
		/// </summary>
		public Response NewResponse(Command command, Error error = null, Log log = null)
		{
			return new Response(command.Service, command.Function, error, log);
		}
		/// <summary>
		/// Create parameter value tree
		/// </summary>
		protected virtual void NewParameters()
		{
			this._parameters = new Variables();
			// The root node has no name or value and carries RootDefinition. Its Tag points back
			// at this driver.
			this._parameters.Root = new Variable(null, (Value)null, new RootDefinition());
			this._parameters.Root.Tag = this;
		}
		/// <summary>
		/// Destroy parameter value tree
		/// </summary>
		protected virtual void DeleteParameters()
		{
			// Swallows the throw when the tree was never created or is already gone, so Stop can
			// always finish.
			try { this._parameters.Dispose(); }
			catch { }
			this._parameters = null;
		}
		/// <summary>
		/// Reset all parameter values
		/// </summary>
		protected virtual void ResetParameters()
		{
			// Keeps the root node and its Tag and removes only the children.
			if (this._parameters != null)
			{
				this._parameters.Root.RemoveChildren();
			}
		}
		/// <summary>
		/// Parameters
		/// </summary>
		protected Variables Parameters
		{
			get
			{
				return this._parameters;
			}
		}
		/// <summary>
		/// Get existing parameter by path (D.D.D) or null
		/// </summary>
		protected Variable GetParameterByPath(string parameterPath)
		{
			Variable parameter = null;
			try
			{
				// Returns null both for an unknown path and when the tree does not exist yet, for
				// example before Start, because the throw is swallowed.
				parameter = this._parameters.Root.GetChildByPath(parameterPath, '.');
			}
			catch { }
			return parameter;
		}
		/// <summary>
		/// Create default parameter value factory
		/// </summary>
		protected virtual Variable.Factory NewParameterFactory()
		{
			return new Variable.Factory();
		}
		/// <summary>
		/// Create parameter definition
		/// </summary>
		protected virtual Variable.Definition NewDefinition(Variable example)
		{
			Variable.Definition definition = null;
			if (example != null)
			{
				if (example.HasDefinition())
				{
					// The definition is cloned so that the tree never shares a definition instance
					// with the incoming variable. Without a definition, the default for its path
					// is used.
					definition = example.GetDefinition().Clone() as Variable.Definition;
				}
				else
				{
					definition = NewDefinition(example.GetPath('.'));
				}
			}
			return definition;
		}
		/// <summary>
		/// Create parameter definition
		/// </summary>
		protected virtual Variable.Definition NewDefinition(string parameterPath)
		{
			// Base default: every parameter is a string formatted with "{0}". The path is not used
			// here; overrides can choose per path.
			return new Variable.Definition(new StringValue(), null, null, "{0}");
		}
		/// <summary>
		/// Add a value to parameter list
		/// </summary>
		/// <param name="parameterPath">PrePath.PostPath Value</param>
		/// <param name="value">The value</param>
		/// <param name="pathSeparator">The separator in paths</param>
		/// <returns>The new parameter</returns>
		protected Variable AddParameter(string parameterPath, Value value, char pathSeparator = '.')
		{
			return AddParameter(parameterPath, value, NewDefinition(parameterPath), pathSeparator);
		}
		/// <summary>
		/// Add a value to parameter list
		/// </summary>
		/// <param name="parameterPath">PrePath.PostPath Value</param>
		/// <param name="value">The value</param>
		/// <param name="definition">The definition</param>
		/// <param name="pathSeparator">The separator in paths</param>
		/// <returns>The new parameter</returns>
		protected Variable AddParameter(string parameterPath, Value value, Variable.Definition definition, char pathSeparator = '.')
		{
			// The tree must exist, which means the driver must be started, and the path must not
			// be null. Otherwise this call throws.
			return this._parameters.Root.AddChildByPath(parameterPath.Split(pathSeparator), value, NewParameterFactory(), definition);
		}
		/// <summary>
		/// Select parameters from a list of paths
		/// </summary>
		/// <param name="paths">List of paths, where path = Parent.Child[.Child...]</param>
		/// <returns>List of selected parameters</returns>
		protected List<Variable> SelectParameters(List<string> paths, bool recursive = true, char separator = '.')
		{
			return this._parameters.Root.Select(paths, recursive, separator);
		}
		/// <summary>
		/// Invalidate list of parameters
		/// </summary>
		/// <param name="parameters">List of parameters</param>
		protected void InvalidateParameters(List<Variable> parameters)
		{
			foreach (Variable parameter in parameters)
			{
				// Invalidate(true) is called on each parameter given. The list must not be null.
				parameter.Invalidate(true);
			}
		}
		#endregion

		#region SystemGetParameters: Remote procedure calls
		/// <summary>
		/// System function call: remote get parameters
		/// </summary>
		/// <param name="command">The command with a target address</param>
		/// <returns>Response with errors or parameter values</returns>
		protected Response SystemGetParameters(Command command)
		{
			// Driver started?
			if (!IsStarted())
			{
				// Code 2 is used for every argument or state failure, before any parameter is
				// touched.
				return this.NewResponse(command, 2, "Driver is not started");
			}
			// Check arguments
			SystemGetParametersCommand systemGetParametersCommand = command as SystemGetParametersCommand;
			if (systemGetParametersCommand == null)
			{
				return this.NewResponse(command, 2, "Expected " + typeof(SystemGetParametersCommand) + ", got " + command.GetType());
			}
			List<string> parameterPaths = systemGetParametersCommand.ParameterNames;
			if (parameterPaths == null || parameterPaths.Count == 0)
			{
				return this.NewResponse(command, 2, "Invalid arguments");
			}
			// Store values here
			List<Variable> results = new List<Variable>();
			// Get values
			Error error = null;
			//
			if (systemGetParametersCommand.Read && Program.CanRead()) { error = ReadParameters(parameterPaths, systemGetParametersCommand.IncludeDefinitions, results); }
			else { error = GetParameters(parameterPaths, systemGetParametersCommand.IncludeDefinitions, results); }
			// Check for errors
			if (Error.IsError(error))
			{
				return this.NewResponse(command, (int)error.Code, "Failed to get parameter(s): " + error.Message);
			}
			// Create response
			return new SystemGetParametersResponse(results);
		}
		/// <summary>
		/// Get parameters
		/// </summary>
		private Error GetParameters(List<string> parameterPaths, bool includeDefinitions, List<Variable> results)
		{
			Error error = null;
			// Loop parameter paths
			List<string> fullPaths = this._parameters.Root.SelectPaths(parameterPaths);
			foreach (string fullPath in fullPaths)
			{
				try
				{
					// Get node
					Variable parameter = GetParameterByPath(fullPath);
					// Check value
					string stringValue = parameter.Value.CastToString().Value;
					Value value = null;
					Variable.Definition definition = null;
					if (parameter.HasDefinition())
					{
						// If definition is of non-string type
						try
						{
							// The value is passed through its string form into the type of its
							// definition. If that fails, the plain string is returned, so one
							// mismatched value does not lose the parameter.
							value = parameter.GetDefinition().NewValue().Assign(stringValue);
						}
						catch (Exception)
						{
							value = new StringValue(stringValue);
						}
						// A definition is sent only on request, and only for parameters that have
						// one.
						definition = (includeDefinitions ? parameter.GetDefinition() : null);
					}
					else
					{
						value = new StringValue(stringValue);
						definition = null;
					}
					// Add to results list
					results.Add(new Variable(fullPath, value, definition));
				}
				catch (Exception x)
				{
					if (x is System.Threading.ThreadAbortException)
					{
						// Aborting thread
						SystemLog.Debug("Driver( " + this.Device + " ).GetParameters(): Aborted");
						error = new Error(Error.Codes.Aborted);
					}
					else if (error == null)
					{
						error = new Error(Error.Codes.UnknownException, null, x);
					}
				}
			}
			return error;
		}
		protected virtual Error ReadParameters(List<string> parameterPaths, bool includeDefinitions, List<Variable> results)
		{
			return new Error(Error.Codes.UnknownException, "Driver( " + this + " ).ReadParameters: should not be here");
		}
		#endregion

		#region SystemSetParameters: Remote procedure calls
		/// <summary>
		/// System function call: remote set parameters
		/// </summary>
		/// <param name="command">The command with a target address</param>
		/// <returns>Response with errors or parameter values</returns>
		protected Response SystemSetParameters(Command command)
		{
			// Driver started?
			if (!IsStarted())
			{
				return this.NewResponse(command, 2, "Driver is not started");
			}
			// Check arguments
			SystemSetParametersCommand systemSetParametersCommand = command as SystemSetParametersCommand;
			if (systemSetParametersCommand == null)
			{
				return this.NewResponse(command, 2, "Expected " + typeof(SystemSetParametersCommand) + ", got " + command.GetType());
			}
			// Check parameter
			List<Variable> parametersToSet = systemSetParametersCommand.Parameters;
			//
			if (parametersToSet == null || parametersToSet.Count == 0)
			{
				return this.NewResponse(command, 2, "Invalid arguments");
			}
			// Store results here
			List<Variable> results = new List<Variable>();
			// Set values
			Error error = null;
			//
			if (systemSetParametersCommand.Write && Program.CanWrite()) { error = WriteParameters(parametersToSet, results); }
			else { error = SetParameters(parametersToSet, results); }
			// Check for errors
			if (Error.IsError(error))
			{
				return this.NewResponse(command, (int)error.Code, "Failed to set parameter(s): " + error.Message);
			}
			// Create response
			return new SystemSetParametersResponse(results);
		}
		/// <summary>
		/// Set parameters
		/// </summary>
		/// <remarks>
		/// 1. Parameter may already exists; use it and assign new value to it
		/// 2. Parameter may not already exists; create it.
		/// </remarks>
		private Error SetParameters(List<Variable> parametersToSet, List<Variable> results)
		{
			Error error = null;
			// Loop parameters
			foreach (Variable parameterToSet in parametersToSet)
			{
				try
				{
					// Get full path
					string path = parameterToSet.GetPath('.');
					// Get parameter
					Variable parameter = GetParameterByPath(path);
					// Parameter exists?
					if (parameter != null)
					{
						// Assign new value
						parameter.Value.Assign(parameterToSet.Value);
					}
					else
					{
						// Create parameter
						AddParameter(path, parameterToSet.Value, NewDefinition(parameterToSet), '.');
					}
				}
				catch (Exception x)
				{
					if (x is System.Threading.ThreadAbortException)
					{
						// Aborting thread
						SystemLog.Debug("Driver( " + this.Device + " ).SetParameters(): Aborted");
						error = new Error(Error.Codes.Aborted);
					}
					else if (error == null)
					{
						error = new Error(Error.Codes.UnknownException, null, x);
					}
				}
			}
			return error;
		}
		protected virtual Error WriteParameters(List<Variable> parameters, List<Variable> results)
		{
			return new Error(Error.Codes.UnknownException, "Driver( " + this + " ).WriteParameters: should not be here");
		}
		#endregion

		#region SystemGetAllParameters: Remote procedure calls
		/// <summary>
		/// System function call: remote get all parameters
		/// </summary>
		/// <param name="command">The command with a target address</param>
		/// <returns>Response with errors or parameter values</returns>
		protected Response SystemGetAllParameters(Command command)
		{
			// Driver started?
			if (!IsStarted())
			{
				return this.NewResponse(command, 2, "Driver is not started");
			}
			// Check arguments
			SystemGetAllParametersCommand systemGetAllParametersCommand = command as SystemGetAllParametersCommand;
			if (systemGetAllParametersCommand == null)
			{
				return this.NewResponse(command, 2, "Expected " + typeof(SystemGetAllParametersCommand) + ", got " + command.GetType());
			}
			// Store values here
			List<Variable> results = new List<Variable>();
			// Get values
			Error error = null;
			//
			if (systemGetAllParametersCommand.Read && Program.CanRead()) { error = ReadAllParameters(systemGetAllParametersCommand.IncludeDefinitions, results); }
			else { error = GetAllParameters(systemGetAllParametersCommand.IncludeDefinitions, results); }
			// Check for errors
			if (Error.IsError(error))
			{
				return this.NewResponse(command, (int)error.Code, "Failed to get all parameter(s): " + error.Message);
			}
			// Create response
			return new SystemGetAllParametersResponse(results);
		}
		/// <summary>
		/// Get all parameters
		/// </summary>
		protected virtual Error GetAllParameters(bool includeDefinitions, List<Variable> results)
		{
			// "*" selects every path through SelectPaths, so the get-all request reuses the normal
			// get logic.
			return GetParameters(new List<string>() { "*" }, includeDefinitions, results);
		}
		protected virtual Error ReadAllParameters(bool includeDefinitions, List<Variable> results)
		{
			return ReadParameters(new List<string>() { "*" }, includeDefinitions, results);
		}
		#endregion

		#region Utility methods: Convert errors between Supervisor <-> Driver
		/// <summary>
		/// Return only errors relevant for TestConnection: DeviceNotFound|ConnectError|ProtocolError|Failed
		/// </summary>
		/// <param name="error">Error</param>
		/// <returns>Error</returns>
		public Error GetTestConnectionError(Error error)
		{
			// Narrows any error to the set TestConnection reports. OK, ConnectError,
			// DeviceNotFound and ProtocolError pass unchanged.
			switch (Error.GetCode(error))
			{
				// Possible errors
				case Error.Codes.OK:
				case Error.Codes.ConnectError:
				case Error.Codes.DeviceNotFound:
				case Error.Codes.ProtocolError: return error;
				// Invalid because code 1 = Failed is implicit
				case Error.Codes.Failed:
				{
					SystemLog.Debug(this + ".GetTestConnectionError( " + error + " ): returning Failed!");
					// Failed is passed through but logged, because callers treat code 1 as
					// implied.
					return error;
				}
				// Invalid errors, do not return these
				case Error.Codes.AlreadyStarted:
				case Error.Codes.TimeoutError:
				case Error.Codes.ThreadAborted:
				case Error.Codes.DatabaseError:
				case Error.Codes.LogicError:
				{
					SystemLog.Debug(this + ".GetTestConnectionError( " + error + " ): invalid error, returning ConnectError!");
					// Internal errors such as a timeout or an abort are reported as ConnectError.
					return new Error(Error.Codes.ConnectError);
				}
				case Error.Codes.ConflictError:
				{
					SystemLog.Debug(this + ".GetTestConnectionError( " + error + " ): invalid error, returning ProtocolError!");
					return new Error(Error.Codes.ProtocolError);
				}
				default:
				{
					SystemLog.Debug(this + ".GetTestConnectionError( " + error + " ): invalid error, returning Failed!");
					// Any code not listed above is reported as Failed.
					return new Error(Error.Codes.Failed);
				}
			}
		}
		#endregion

		#region Driver manager

		/// <summary>
		/// Driver manager
		/// </summary>
		public class Manager
		{
			/// <summary>
			/// A single shared registry behind static methods. Names are matched case-sensitively
			/// by the default dictionary comparer.
			/// </summary>
			private static Manager TheOne = new Manager();
			private Dictionary<string, DriverInfo> _drivers = new Dictionary<string, DriverInfo>();
			private Manager() { }

			/// <summary>
			/// Get driver names
			/// </summary>
			public static Dictionary<string, DriverInfo>.KeyCollection DriverNames
			{
				get
				{
					return TheOne._DriverNames;
				}
			}
			private Dictionary<string, DriverInfo>.KeyCollection _DriverNames
			{
				get
				{
					return this._drivers.Keys;
				}
			}

			/// <summary>
			/// Register a new driver
			/// </summary>
			/// <param name="name">Driver name</param>
			/// <param name="driverFactory">Driver factory</param>
			/// <returns>True if success</returns>
			public static bool RegisterDriver(string name, Factory driverFactory)
			{
				return TheOne._RegisterDriver(name, driverFactory);
			}
			private bool _RegisterDriver(string name, Factory driverFactory)
			{
				bool result = false;
				//
				if (!String.IsNullOrEmpty(name) && driverFactory != null)
				{
					// The first registration of a name wins. A duplicate is logged and refused,
					// and the existing factory stays in place.
					if (!this._drivers.ContainsKey(name))
					{
						this._drivers[name] = new DriverInfo(name, driverFactory);
						result = true;
					}
					else
					{
						SystemLog.Error("Driver.Manager.RegisterDriver( " + name + ", " + driverFactory + " ): driver name alreay exists");
					}
				}
				else
				{
					SystemLog.Error("Driver.Manager.RegisterDriver( " + name + ", " + driverFactory + " ): invalid parameters");
				}
				return result;
			}
			/// <summary>
			/// Unregister driver
			/// </summary>
			/// <param name="name">Driver name</param>
			/// <returns>True if success</returns>
			public static bool UnregisterDriver(string name)
			{
				return TheOne._UnregisterDriver(name);
			}
			private bool _UnregisterDriver(string name)
			{
				bool result = false;
				//
				if (!String.IsNullOrEmpty(name))
				{
					try
					{
						this._drivers.Remove(name);
						result = true;
					}
					catch (Exception)
					{
						SystemLog.Error("Driver.Manager.UnregisterDriver( " + name + " ): driver not found");
					}
				}
				else
				{
					SystemLog.Error("Driver.Manager.UnregisterDriver( " + name + " ): invalid parameter");
				}
				return result;
			}
			/// <summary>
			/// Unregister all drivers
			/// </summary>
			public static void UnregisterAllDrivers()
			{
				TheOne._UnregisterAllDrivers();
			}
			private void _UnregisterAllDrivers()
			{
				try
				{
					// Walks a snapshot of the names, because removing entries while enumerating
					// the live Keys collection would throw.
					foreach (string name in DriverNames.ToList())
					{
						try
						{
							this._UnregisterDriver(name);
						}
						catch { }
					}
				}
				catch { }
			}
			/// <summary>
			/// Backup driver states to settings file
			/// </summary>
			public static void BackupToSettings(PersistentSettings settings)
			{
				TheOne._BackupToSettings(settings);
			}
			private void _BackupToSettings(PersistentSettings settings)
			{
				foreach (KeyValuePair<string, DriverInfo> driver in this._drivers)
				{
					try
					{
						// A failure for one driver does not stop the others from being saved.
						driver.Value.BackupToSettings(settings);
					}
					catch { }
				}
			}
			/// <summary>
			/// Restore driver states from settings file
			/// </summary>
			public static void RestoreFromSettings(PersistentSettings settings)
			{
				TheOne._RestoreFromSettings(settings);
			}
			private void _RestoreFromSettings(PersistentSettings settings)
			{
				foreach (KeyValuePair<string, DriverInfo> driver in this._drivers)
				{
					try
					{
						driver.Value.RestoreFromSettings(settings);
					}
					catch { }
				}
			}
			/// <summary>
			/// Enable driver
			/// </summary>
			/// <param name="name">Driver name</param>
			/// <param name="enabled">Enabled</param>
			/// <returns>True if success</returns>
			public static bool EnableDriver(string name, bool enabled = true)
			{
				return TheOne._EnableDriver(name, enabled);
			}
			private bool _EnableDriver(string name, bool enabled)
			{
				bool result = false;
				try
				{
					// An unknown or null name throws inside the try and gives false. Nothing is
					// registered.
					this._drivers[name].Enabled = enabled;
					result = true;
				}
				catch { }
				return result;
			}
			/// <summary>
			/// Return true if driver name is enabled
			/// </summary>
			/// <returns>True if enabled</returns>
			public static bool IsDriverEnabled(string name)
			{
				return TheOne._IsDriverEnabled(name);
			}
			private bool _IsDriverEnabled(string name)
			{
				try
				{
					// An unknown or null name reads as disabled.
					return this._drivers[name].Enabled;
				}
				catch
				{
					return false;
				}
			}
			/// <summary>
			/// Return true if driver exists
			/// </summary>
			/// <returns>True or false</returns>
			public static bool HasDriver(string name)
			{
				return TheOne._HasDriver(name);
			}
			private bool _HasDriver(string name)
			{
				return !String.IsNullOrEmpty(name) && this._drivers.ContainsKey(name);
			}
			/// <summary>
			/// Create new driver
			/// </summary>
			/// <param name="name">The driver name</param>
			/// <param name="device">The device to drive</param>
			/// <param name="details">Details</param>
			/// <returns>The driver</returns>
			public static Driver NewDriver(string name, Device device, Details details)
			{
				return TheOne._NewDriver(name, device, details);
			}
			private Driver _NewDriver(string name, Device device, Details details)
			{
				Driver driver = null;
				try
				{
					// An unknown name or a factory failure is logged and gives null.
					driver = this._drivers[name].DriverFactory.New(device, details);
				}
				catch (Exception x)
				{
					SystemLog.Error("Driver.Manager.NewDriver( " + name + ", " + device + " ): failed to create driver: Exception: " + x.Message);
				}
				return driver;
			}
			/// <summary>
			/// Return true if driver details is supported
			/// </summary>
			/// <param name="name">Driver name</param>
			/// <returns>True or false</returns>
			public static bool HasDriverDetails(string name)
			{
				return TheOne._HasDriverDetails(name);
			}
			private bool _HasDriverDetails(string name)
			{
				bool result = false;
				try
				{
					// An unknown name gives false and null, in the same way as NewDriver.
					result = this._drivers[name].DriverFactory.HasDetails();
				}
				catch (Exception) { }
				return result;
			}
			/// <summary>
			/// Get default driver details
			/// </summary>
			/// <param name="name">Driver name</param>
			/// <returns>Default details</returns>
			public static Details GetDefaultDriverDetails(string name)
			{
				return TheOne._GetDefaultDriverDetails(name);
			}
			private Details _GetDefaultDriverDetails(string name)
			{
				Details details = null;
				try
				{
					details = this._drivers[name].DriverFactory.NewDetails();
				}
				catch (Exception) { }
				return details;
			}
			/// <summary>
			/// DriverInfo
			/// </summary>
			public class DriverInfo
			{
				private string _name;
				private Factory _driverFactory;
				private bool _enabled;
				// Settings
				private const string TagPath_Enabled = "Drivers/{0}/Enabled";
				/// <summary>
				/// Constructor
				/// </summary>
				public DriverInfo(string name, Factory driverFactory, bool enabled = true)
				{
					this._name = name;
					this._driverFactory = driverFactory;
					this._enabled = enabled;
				}
				/// <summary>
				/// Name
				/// </summary>
				public string Name
				{
					get { return this._name; }
				}
				/// <summary>
				/// DriverFactory
				/// </summary>
				public Factory DriverFactory
				{
					get { return this._driverFactory; }
				}
				/// <summary>
				/// Enabled
				/// </summary>
				public bool Enabled
				{
					get { return this._enabled; }
					set { this._enabled = value; }
				}
				/// <summary>
				/// Backup driver state to settings file
				/// </summary>
				public void BackupToSettings(PersistentSettings settings)
				{
					// One key per driver, for example "Drivers/SD/Enabled".
					settings.WriteBool(String.Format(TagPath_Enabled, _name), this.Enabled);
				}
				/// <summary>
				/// Restore driver state from settings file
				/// </summary>
				public void RestoreFromSettings(PersistentSettings settings)
				{
					// The current flag is the fallback, so a driver with no stored entry keeps its
					// state.
					this.Enabled = settings.GetBool(String.Format(TagPath_Enabled, _name), this.Enabled);
				}
			}
		}

		#endregion

		#region DriverFactory

		/// <summary>
		/// DriverFactory
		/// </summary>
		public class Factory
		{
			/// <summary>
			/// New driver
			/// </summary>
			/// <param name="device">The device to drive</param>
			/// <param name="details">Details</param>
			/// <returns>The driver</returns>
			public virtual Driver New(Device device, Details details)
			{
				// The base factory makes a plain Driver with no services and offers no details.
				return new Driver(device, details);
			}
			/// <summary>
			/// Return true if driver details is supported
			/// </summary>
			/// <returns>True or false</returns>
			public virtual bool HasDetails()
			{
				return false;
			}
			/// <summary>
			/// New driver details
			/// </summary>
			/// <returns>New driver details</returns>
			public virtual Details NewDetails()
			{
				return null;
			}
		}

		#endregion

		#region Driver details

		/// <summary>
		/// Driver details
		/// </summary>
		public class Details : ICloneable
		{
			/// <summary>
			/// Struct
			/// </summary>
			private List<Variable> _variables;
			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="variables">Variables</param>
			public Details(List<Variable> variables)
			{
				// Goes through the Variables setter, so the list passed in is copied and later
				// changes to it do not affect these details.
				Variables = variables;
			}
			/// <summary>
			/// Copy-constructor
			/// </summary>
			/// <param name="details">Other details</param>
			public Details(Details details)
			{
				// Also goes through the setter, so a copy holds its own cloned values, and Clone
				// relies on this.
				Variables = details.Variables;
			}
			/// <summary>
			/// Clone specialization
			/// </summary>
			/// <returns>Clone</returns>
			public virtual object Clone()
			{
				return new Details(this);
			}
			/// <summary>
			/// Return true if a variable list exists
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasVariables()
			{
				return (this._variables != null && this._variables.Count > 0);
			}
			/// <summary>
			/// Variables
			/// </summary>
			public List<Variable> Variables
			{
				get
				{
					return this._variables;
				}
				set
				{
					// Assigning null leaves the list null, and HasVariables then returns false.
					this._variables = null;
					if (value != null)
					{
						this._variables = new List<Variable>();
						foreach (Variable variable in value)
						{
							// Deep copy: each entry is rebuilt from its name and a cloned value,
							// so the two lists never share Value objects. Only name and value are
							// kept; definitions are not copied.
							this._variables.Add(new Variable(variable.Name, variable.Value.Clone() as Value));
						}
					}
				}
			}
			/// <summary>
			/// Get variable
			/// </summary>
			/// <param name="name">Variable name</param>
			/// <returns>Variable or null</returns>
			public Variable GetVariable(string name)
			{
				Variable variable = null;
				//
				if (!string.IsNullOrEmpty(name) && this._variables != null)
				{
					// Names are matched ignoring case, and the first match wins when names differ
					// only in case.
					variable = this._variables.Find(x => (x.Name.ToLower() == name.ToLower()));
				}
				return variable;
			}
			/// <summary>
			/// Write variable
			/// </summary>
			/// <param name="name">Variable name</param>
			/// <param name="value">Value</param>
			/// <returns>Variable</returns>
			public Variable WriteVariable(string name, Value value)
			{
				Variable variable = GetVariable(name);
				if (variable != null)
				{
					// An unknown name or a failed Assign is ignored. The method never creates a
					// variable and returns null when the name is absent.
					try { variable.Value.Assign(value); }
					catch (Exception) { }
				}
				return variable;
			}
			/// <summary>
			/// Get string variable value
			/// </summary>
			/// <param name="name">Variable name</param>
			/// <param name="defaultValue">The default value</param>
			/// <returns>String value</returns>
			public string GetString(string name, string defaultValue = null)
			{
				string stringValue = defaultValue;
				Variable variable = GetVariable(name);
				if (variable != null)
				{
					// A missing variable or a failed cast gives the default value. No exception
					// reaches the caller.
					try { stringValue = variable.Value.CastToString().Value; }
					catch (Exception) { }
				}
				return stringValue;
			}
			/// <summary>
			/// Write string variable
			/// </summary>
			/// <param name="name">Variable name></param>
			/// <param name="value">Value</param>
			/// <returns>Variable</returns>
			public Variable WriteString(string name, string value)
			{
				Variable variable = GetVariable(name);
				if (variable != null)
				{
					try { variable.Value.Assign(new StringValue(value)); }
					catch (Exception) { }
				}
				return variable;
			}
			/// <summary>
			/// Get int variable value
			/// </summary>
			/// <param name="name">Variable name</param>
			/// <param name="defaultValue">The default value</param>
			/// <returns>Int value</returns>
			public int GetInt(string name, int defaultValue = 0)
			{
				int intValue = defaultValue;
				Variable variable = GetVariable(name);
				if (variable != null)
				{
					try { intValue = variable.Value.CastToInt().Value; }
					catch (Exception) { }
				}
				return intValue;
			}
			/// <summary>
			/// Write int variable
			/// </summary>
			/// <param name="name">Variable name</param>
			/// <param name="value">Value</param>
			/// <returns>Variable</returns>
			public Variable WriteInt(string name, int value)
			{
				Variable variable = GetVariable(name);
				if (variable != null)
				{
					try { variable.Value.Assign(new IntValue(value)); }
					catch (Exception) { }
				}
				return variable;
			}
			/// <summary>
			/// Get bool variable value
			/// </summary>
			/// <param name="name">Variable name</param>
			/// <param name="defaultValue">The default value</param>
			/// <returns>Bool value</returns>
			public bool GetBool(string name, bool defaultValue = false)
			{
				bool boolValue = defaultValue;
				Variable variable = GetVariable(name);
				if (variable != null)
				{
					try { boolValue = variable.Value.CastToBool().Value; }
					catch (Exception) { }
				}
				return boolValue;
			}
			/// <summary>
			/// Write bool variable
			/// </summary>
			/// <param name="name">Variable name</param>
			/// <param name="value">Value</param>
			/// <returns>Variable</returns>
			public Variable WriteBool(string name, bool value)
			{
				Variable variable = GetVariable(name);
				if (variable != null)
				{
					try { variable.Value.Assign(new BoolValue(value)); }
					catch (Exception) { }
				}
				return variable;
			}

			/// <summary>
			/// Equals
			/// </summary>
			/// <param name="driverDetails">Other driver details</param>
			/// <returns>True or false</returns>
			public virtual bool Equals(Details driverDetails)
			{
				if (driverDetails == null)
				{
					return false;
				}

				// One has a list and the other doesn't: return false
				if ((this._variables != null) != (driverDetails.Variables != null))
				{
					return false;
				}

				// No variables
				if (this._variables == null)
				{
					// Return true because both are null
					return true;
				}

				// Compare each item
				foreach (Variable variable in this._variables)
				{
					// Get the other variable with the same name
					Variable otherVariable = driverDetails.GetVariable(variable.Name);

					// Compare the values
					bool equal = false;
					try
					{
						// A name missing from the other details leaves otherVariable null. The
						// throw is caught, and the details are then unequal.
						equal = (variable.Value == otherVariable.Value);
					}
					catch (Exception) { }
					if (!equal)
					{
						return false;
					}
				}

				// Compare each item
				foreach (Variable otherVariable in driverDetails.Variables)
				{
					// Get own variable with the same name
					Variable variable = GetVariable(otherVariable.Name);
					if (variable == null)
					{
						return false;
					}
				}

				// Return true if all are equal
				return true;
			}

			#region Encode/Decode to/from strings, xml

			/// <summary>
			/// Tags
			/// </summary>
			private const string Tag_Root = "DriverDetails";
			private const string Tag_Variables = "Variables";
			private const string Tag_Variable = "Variable";
			private const string Tag_Name = "Name";
			private const string Tag_Value = "Value";
			private const string Attr_Type = "Type";

			/// <summary>
			/// Encode driver details to string
			/// </summary>
			/// <param name="details">driver details to encode</param>
			/// <returns>Encoded</returns>
			public static string EncodeToString(Details details)
			{
				// Null details encode to "". DecodeFromString turns "" back into null, so null
				// survives the round trip.
				if (details == null)
				{
					return "";
				}
				return details.EncodeToString();
			}
			/// <summary>
			/// Encode driver details to string
			/// </summary>
			/// <returns></returns>
			public string EncodeToString()
			{
				// Create XML
				var xml = new MyXml(Tag_Root);
				this.EncodeToXml(xml.Root);
				string encoded = EncodeXml(xml);
				// Disposed here because the encoded string is the only thing returned.
				xml.Dispose();
				return encoded;
			}
			/// <summary>
			/// Decode driver details from string
			/// </summary>
			/// <param name="encoded">Encoded driver details</param>
			/// <returns>Driver details</returns>
			public static Details DecodeFromString(string encoded)
			{
				// Decode XML
				var xml = DecodeXml(encoded);
				if (xml == null)
				{
					return null;
				}
				return DecodeFromXml(xml.Root);
			}

			/// <summary>
			/// Encode driver details to xml
			/// </summary>
			/// <param name="details">driver details to encode</param>
			/// <param name="parentNode">the parent node</param>
			public static void EncodeToXml(Details details, MyXmlNode parentNode)
			{
				if (details == null)
				{
					return;
				}
				// Encode driver details
				details.EncodeToXml(parentNode);
			}
			/// <summary>
			/// Encode driver details to xml
			/// </summary>
			/// <param name="parentNode">The parent node</param>
			public void EncodeToXml(MyXmlNode parentNode)
			{
				EncodeVariables(parentNode, this._variables);
			}
			private static void EncodeVariables(MyXmlNode parentNode, List<Variable> variables)
			{
				MyXmlNode variablesNode = new MyXmlNode(Tag_Variables);
				if (variables != null)
				{
					foreach (Variable variable in variables)
					{
						EncodeVariable(variablesNode, variable);
					}
				}
				parentNode.AddChild(variablesNode);
			}
			private static void EncodeVariable(MyXmlNode parentNode, Variable variable)
			{
				if (variable != null)
				{
					MyXmlNode variableNode = new MyXmlNode(Tag_Variable);
					// A variable with no name is still written, but DecodeVariable drops it.
					// Unnamed variables therefore do not survive a round trip.
					if (!String.IsNullOrEmpty(variable.Name))
					{
						variableNode.AddChild(new MyXmlNode(Tag_Name, variable.Name));
					}
					// A variable with a null value gets no Value node and is dropped on decode.
					if (variable.Value != null)
					{
						MyXmlNode valueNode = new MyXmlNode(Tag_Value);
						// The Type attribute holds the enum name, and DecodeVariable compares
						// against the same ToString text. Renaming an enum member breaks decoding
						// of text that is already stored.
						valueNode.AddAttribute(Attr_Type, variable.Value.Type.ToString());
						switch (variable.Value.Type)
						{
							case Value.Types.Int:
								// If the cast fails, the Value node is written with no text. On
								// decode an Int or Bool value then fails to parse, and the
								// variable is dropped.
								try { valueNode.Value = variable.Value.CastToInt().Value.ToString(); }
								catch (Exception) { }
								break;
							case Value.Types.Bool:
								// bool.ToString writes "True" or "False", both of which
								// Boolean.Parse accepts on decode.
								try { valueNode.Value = variable.Value.CastToBool().Value.ToString(); }
								catch (Exception) { }
								break;
							default:
								if (variable.Value.Type == Value.Types.String)
								{
									try { valueNode.Value = variable.Value.CastToString().Value; }
									catch (Exception) { }
								}
								else
								{
									try { valueNode.Value = variable.Value.CastToString().Value; }
									catch (Exception) { }
								}
								break;
						}
						variableNode.AddChild(valueNode);
					}
					parentNode.AddChild(variableNode);
				}
			}

			/// <summary>
			/// Decode driver details from xml
			/// </summary>
			/// <param name="parentNode">The parent node</param>
			/// <returns>Driver details</returns>
			public static Details DecodeFromXml(MyXmlNode parentNode)
			{
				if (parentNode == null)
				{
					return null;
				}
				// Decode driver details
				var variables = DecodeVariables(parentNode);
				if (variables == null)
				{
					return null;
				}
				return new Details(variables);
			}
			private static List<Variable> DecodeVariables(MyXmlNode parentNode)
			{
				// Returns null when there is no Variables element, so DecodeFromXml returns null
				// rather than empty details.
				MyXmlNode variablesNode = parentNode.GetChild(Tag_Variables);
				if (variablesNode == null)
				{
					return null;
				}
				List<MyXmlNode> variableNodes = variablesNode.GetChildren(Tag_Variable);
				if (variableNodes == null)
				{
					return null;
				}
				List<Variable> variables = new List<Variable>();
				foreach (MyXmlNode variableNode in variableNodes)
				{
					Variable variable = DecodeVariable(variableNode);
					if (variable != null)
					{
						variables.Add(variable);
					}
				}
				return variables;
			}
			/// <summary>
			/// Decode variable from xml
			/// </summary>
			/// <param name="variableNode">The variable node</param>
			/// <returns>Variable</returns>
			private static Variable DecodeVariable(MyXmlNode variableNode)
			{
				Variable result = null;
				if (variableNode != null && variableNode.Name == Tag_Variable)
				{
					// Get name
					string name = null;
					MyXmlNode nameNode = variableNode.GetChild(Tag_Name);
					if (nameNode != null)
					{
						name = nameNode.Value;
					}
					//
					if (!String.IsNullOrEmpty(name))
					{
						string typeString = null;
						Value value = null;
						MyXmlNode valueNode = variableNode.GetChild(Tag_Value);
						// A Value node without a non-empty Type attribute leaves value null, and
						// the variable is skipped.
						if (valueNode != null && valueNode.TryGetAttribute(Attr_Type, out typeString) && !String.IsNullOrEmpty(typeString))
						{
							if (typeString == Value.Types.String.ToString())
							{
								try { value = new StringValue(valueNode.Value); }
								catch (Exception) { }
							}
							else if (typeString == Value.Types.Int.ToString())
							{
								// Text that does not parse drops only this variable. The rest of
								// the list still decodes.
								try { value = new IntValue(Int32.Parse(valueNode.Value)); }
								catch (Exception) { }
							}
							else if (typeString == Value.Types.Bool.ToString())
							{
								try { value = new BoolValue(Boolean.Parse(valueNode.Value)); }
								catch (Exception) { }
							}
							else
							{
								// Any type name other than Int and Bool, including names added
								// later, is read back as a string.
								try { value = new StringValue(valueNode.Value); }
								catch (Exception) { }
							}
						}
						//
						if (value != null)
						{
							result = new Variable(name, value);
						}
					}
				}
				return result;
			}
			/// <summary>
			/// Encode xml to string
			/// </summary>
			/// <remarks>
			/// Basically we just extract all XML text chars and wrap them in Text(...)
			/// and extract all non-XML text chars and wrap them in Code(...)
			/// </remarks>
			/// <returns>Encoded string</returns>
			private static string EncodeXml(MyXml xml)
			{
				// Write XML text
				string xmlText = xml.WriteText(false);
				if (String.IsNullOrEmpty(xmlText))
				{
					return "";
				}
				// Encode into string format
				StringBuilder builder = new StringBuilder();
				int len = xmlText.Length;
				int i = 0;
				// Splits the XML text into alternating runs: letters, digits and '_' go into
				// Text(...) as they are, and everything else goes into Code(...) as two hex digits
				// per byte. For example, "<a_1>" becomes "Code(3C)Text(a_1)Code(3E)". The output
				// then contains only letters, digits and the two parentheses.
				while (i < len)
				{
					if (IsTextChar(xmlText[i]))
					{
						int s = i++;
						for ( ; (i < len && IsTextChar(xmlText[i])); i++) { }
						builder.Append(EncodeText(xmlText.Substring(s, i - s)));
					}
					else
					{
						int s = i++;
						// Encoding.ASCII turns any character above 0x7F into '?', so a non-letter
						// symbol outside ASCII comes back from DecodeCode as '?' (hex 3F). Letters
						// and digits outside ASCII never reach here, because IsTextChar accepts
						// them and they stay in Text runs.
						for ( ; (i < len && !IsTextChar(xmlText[i])); i++) { }
						builder.Append(EncodeCode(xmlText.Substring(s, i - s)));
					}
				}
				return builder.ToString();
			}
			/// <summary>
			/// Decode xml from string
			/// </summary>
			/// <param name="encoded">Encoded xml</param>
			/// <returns></returns>
			private static MyXml DecodeXml(string encoded)
			{
				if (String.IsNullOrEmpty(encoded))
				{
					return null;
				}
				StringBuilder builder = new StringBuilder();
				int len = encoded.Length;
				int i = 0;
				while (i < len)
				{
					// Text?
					if (i + Prefix_Text.Length + 1 + 1 <= len && encoded.Substring(i, Prefix_Text.Length) == Prefix_Text && encoded[i + Prefix_Text.Length] == '(')
					{
						int s = i;
						i += (Prefix_Text.Length + 1);
						for ( ; (i < len && encoded[i] != ')'); i++) { }
						// A run with no closing ')' makes the whole string undecodable. So do an
						// empty string or any text that does not start with Text( or Code( at a
						// run boundary.
						if (i == len)
						{
							// Failed to decode
							return null;
						}
						i++;
						builder.Append(DecodeText(encoded.Substring(s, i - s)));
					}
					// Code?
					else if (i + Prefix_Code.Length + 1 + 1 <= len && encoded.Substring(i, Prefix_Code.Length) == Prefix_Code && encoded[i + Prefix_Code.Length] == '(')
					{
						int s = i;
						i += (Prefix_Code.Length + 1);
						for ( ; (i < len && encoded[i] != ')'); i++) { }
						if (i == len)
						{
							// Failed to decode
							return null;
						}
						i++;
						builder.Append(DecodeCode(encoded.Substring(s, i - s)));
					}
					// Error
					else
					{
						return null;
					}
				}
				MyXml xml = new MyXml(null);
				// The decoded text must still parse as XML. If it doesn't, the XML object is
				// disposed and the caller gets null rather than a partial tree.
				if (!xml.ReadText(builder.ToString()))
				{
					xml.Dispose();
					return null;
				}
				return xml;
			}

			// Define and implement encoding scheme
			// Prefix_Text(text), where text contains only word characters and digits and '_'
			// Prefix_Code(code), where code contains all non-word chars and non-digits
			private const string Prefix_Text = "Text";
			private const string Prefix_Code = "Code";
			private static string EncodeText(string text)
			{
				if (String.IsNullOrEmpty(text))
				{
					return "";
				}
				return (Prefix_Text + "(" + text + ")");
			}
			private static bool IsTextChar(char ch)
			{
				// Word or digit char
				if (Char.IsLetterOrDigit(ch))
				{
					return true;
				}
				// Part of XML tag name
				switch (ch)
				{
					case '_': return true;
					default: return false;
				}
			}
			private static string DecodeText(string encoded)
			{
				if (String.IsNullOrEmpty(encoded) || !encoded.StartsWith(Prefix_Text))
				{
					return "";
				}
				// Extract text part
				int len = encoded.Length;
				int startIndex = Prefix_Text.Length + 1;
				// Worked example: for "Text(ab)", len is 8, startIndex is 5, endIndex is 7 and
				// textLen is 2, which gives "ab". An empty "Text()" decodes to "".
				int endIndex = (len - 1);
				int textLen = endIndex - startIndex;
				if (textLen < 1 || encoded[startIndex -1 ] != '(' || encoded[endIndex] != ')')
				{
					return "";
				}
				return encoded.Substring(startIndex, textLen);
			}
			private static string EncodeCode(string code)
			{
				if (String.IsNullOrEmpty(code))
				{
					return "";
				}
				// Encode code
				StringBuilder builder = new StringBuilder();
				builder.AppendFormat("{0}(", Prefix_Code);
				byte[] bytes = Encoding.ASCII.GetBytes(code.ToArray());
				foreach (byte by in bytes)
				{
					builder.AppendFormat("{0:X2}", by);
				}
				builder.Append(")");
				return builder.ToString();
			}
			private static string DecodeCode(string encoded)
			{
				if (String.IsNullOrEmpty(encoded) || !encoded.StartsWith(Prefix_Code))
				{
					return "";
				}
				// Extract code (2 hex digits per byte)
				int len = encoded.Length;
				int startIndex = Prefix_Code.Length + 1;
				int endIndex = (len - 1);
				int codeLen = endIndex - startIndex;
				// The payload must be a non-empty, even number of hex digits. For example,
				// "Code(3C3E)" has codeLen 4 and gives two characters.
				if (codeLen < 2 || codeLen % 2 != 0 || encoded[startIndex - 1] != '(' || encoded[endIndex] != ')')
				{
					return "";
				}
				StringBuilder builder = new StringBuilder();
				for (int i = startIndex; i < endIndex; i += 2)
				{
					char ch = DecodeChar(encoded[i], encoded[i+1]);
					// A pair that is not valid hex decodes to '\0' and is dropped, so a bad pair
					// shortens the output instead of failing the decode.
					if (ch != '\0')
					{
						builder.Append(ch);
					}
				}
				return builder.ToString();
			}
			private static char DecodeChar(char digit1, char digit2)
			{
				int val1 = GetHexValue(digit1);
				int val2 = GetHexValue(digit2);
				// Error
				if (val1 < 0 || val2 < 0)
				{
					return '\0';
				}
				// The high nibble comes first. For example, '3' and 'C' give (3 << 4) | 12 = 60,
				// which is '<'.
				return (char)((val1 << 4) | val2);
			}
			private static int GetHexValue(char digit)
			{
				// '0'..'9'
				if (digit >= '0' && digit <= '9')
				{
					// Accepts both lower and upper case hex, although EncodeCode only writes upper
					// case through {0:X2}.
					return (digit - '0');
				}
				else if (digit >= 'a' && digit <= 'f')
				{
					// 'a'..'f'
					return (digit - 'a') + 10;
				}
				else if (digit >= 'A' && digit <= 'F')
				{
					// 'A'..'F'
					return (digit - 'A') + 10;
				}
				// Error
				return -1;
			}
			#endregion
			#region Static details values

			/// <summary>
			/// Get detail
			/// </summary>
			/// <param name="details">Details</param>
			/// <param name="name">Detail name</param>
			/// <returns>Detail</returns>
			public static Value GetDetail(Details details, string name)
			{
				// Null details or an unknown name give null. The typed getters below then fall
				// back to their defaults.
				Value detail = null;
				//
				if (details != null)
				{
					Variable variable = details.GetVariable(name);
					if (variable != null)
					{
						detail = variable.Value;
					}
				}
				return detail;
			}
			/// <summary>
			/// Get string detail
			/// </summary>
			/// <param name="details">Details</param>
			/// <param name="name">Variable name</param>
			/// <param name="defaultValue">The default value</param>
			/// <returns>String detail</returns>
			public static string GetStringDetail(Details details, string name, string defaultValue = "")
			{
				string stringValue = defaultValue;
				Value detail = GetDetail(details, name);
				if (detail != null)
				{
					// A failed cast also gives the default, so callers never see an exception from
					// a detail lookup.
					try { stringValue = detail.CastToString().Value; }
					catch (Exception) { }
				}
				return stringValue;
			}
			/// <summary>
			/// Get int detail
			/// </summary>
			/// <param name="details">Details</param>
			/// <param name="name">Detail name</param>
			/// <param name="defaultValue">The default value</param>
			/// <returns>Int detail</returns>
			public static int GetIntDetail(Details details, string name, int defaultValue = 0)
			{
				int intValue = defaultValue;
				Value detail = GetDetail(details, name);
				if (detail != null)
				{
					try { intValue = detail.CastToInt().Value; }
					catch (Exception) { }
				}
				return intValue;
			}
			/// <summary>
			/// Get bool detail
			/// </summary>
			/// <param name="details">Details</param>
			/// <param name="name">Detail name</param>
			/// <param name="defaultValue">The default value</param>
			/// <returns>Bool detail</returns>
			public static bool GetBoolDetail(Details details, string name, bool defaultValue = false)
			{
				bool boolValue = defaultValue;
				Value detail = GetDetail(details, name);
				if (detail != null)
				{
					try { boolValue = detail.CastToBool().Value; }
					catch (Exception) { }
				}
				return boolValue;
			}

			#endregion
		}

		#endregion

		#region Service functions

		public class Service
		{
			private string _name;
			private List<Function> _functions;

			/// <summary>
			/// Constructor
			/// </summary>
			public Service(string name, List<Function> functions)
			{
				this._name = name;
				this._functions = functions;
			}
			/// <summary>
			/// Name
			/// </summary>
			public string Name
			{
				get { return this._name; }
			}
			/// <summary>
			/// Get a named function
			/// </summary>
			/// <remarks>
			/// Null if function not found
			/// </remarks>
			public Function GetFunction(string functionName, string caller = null)
			{
				// Exact, case-sensitive name match, where the first function with that name wins.
				// A null or empty name always gives null.
				Function result = (!String.IsNullOrEmpty(functionName) ? this._functions.Find(f => f.Name == functionName) : null);
				//
				if (result == null && caller != null)
				{
					SystemLog.Debug("Service( " + this.Name + " )." + caller + "( " + functionName + " ): function not available");
				}
				return result;
			}
			/// <summary>
			/// Function container
			/// </summary>
			public class Function
			{
				private string _name;
				private AsyncCommand.Caller _caller;
				/// <summary>
				/// Constructor
				/// </summary>
				public Function(string name, AsyncCommand.CallDelegate call)
				{
					this._name = name;
					// The delegate is wrapped once. Every later ExecuteCommandAsync shares this
					// Caller and only gets a fresh AsyncCommand.
					this._caller = new AsyncCommand.Caller(call);
				}
				/// <summary>
				/// Constructor
				/// </summary>
				public Function(string name, AsyncCommand.Caller caller)
				{
					this._name = name;
					this._caller = caller;
				}
				/// <summary>
				/// Name
				/// </summary>
				public string Name
				{
					get { return this._name; }
				}
				/// <summary>
				/// Execute command asynchronously
				/// </summary>
				/// <param name="command">The command</param>
				public AsyncCommand ExecuteCommandAsync(Command command)
				{
					return new AsyncCommand(command, this._caller);
				}
			}
		}

		public class Services : List<Service>
		{
			/// <summary>
			/// Return true if service exists, and if functionName is non-null, also function is exists
			/// </summary>
			/// <param name="serviceName">Service name</param>
			/// <param name="functionName">Function name</param>
			/// <returns>True or false</returns>
			public bool HasService(string serviceName, string functionName = null)
			{
				// With a function name, the service must exist and hold that function. Without
				// one, only the service has to exist.
				if (!String.IsNullOrEmpty(functionName))
				{
					return GetFunction(serviceName, functionName) != null;
				}
				return GetService(serviceName) != null;
			}
			/// <summary>
			/// Get service
			/// </summary>
			/// <param name="serviceName">Service name</param>
			/// <param name="caller">Calling function, null for no warning</param>
			/// <returns>Service</returns>
			public Service GetService(string serviceName, string caller = null)
			{
				// Exact, case-sensitive match, where the first service with that name wins.
				Service result = (!String.IsNullOrEmpty(serviceName) ? this.Find(s => s.Name == serviceName) : null);
				//
				if (result == null && caller != null)
				{
					SystemLog.Debug(caller + ": service " + serviceName + " not available");
				}
				return result;
			}
			/// <summary>
			/// Get service function
			/// </summary>
			/// <param name="service">The service</param>
			/// <param name="functionName">Function name</param>
			/// <param name="caller">Calling function, null for no warning</param>
			/// <returns>Service</returns>
			public Service.Function GetFunction(Service service, string functionName, string caller = null)
			{
				if (service == null)
				{
					return null;
				}
				return service.GetFunction(functionName, caller);
			}
			/// <summary>
			/// Get service function
			/// </summary>
			/// <param name="serviceName">Service name</param>
			/// <param name="functionName">Function name</param>
			/// <param name="caller">Calling function, null for no warning</param>
			/// <returns>Service</returns>
			public Service.Function GetFunction(string serviceName, string functionName, string caller = null)
			{
				// With caller set, a miss is logged either at the service level or at the function
				// level.
				return GetFunction(GetService(serviceName, caller), functionName, caller);
			}
		}

		#endregion

		#region Network settings

		/// <summary>
		/// NetworkSettings
		/// </summary>
		public class NetworkSettings : ICloneable
		{
			private bool _dhcpEnabled;
			private string _ipAddress;
			private string _subnetMask;
			private string _defaultGateway;

			/// <summary>
			/// Constructor
			/// </summary>
			public NetworkSettings()
			{
				// A default instance means DHCP is on with no addresses.
				this._dhcpEnabled = true;
				this._ipAddress = null;
				this._subnetMask = null;
				this._defaultGateway = null;
			}
			/// <summary>
			/// Constructor
			/// </summary>
			public NetworkSettings(
				bool dhcpEnabled,
				string ipAddress,
				string subnetMask,
				string defaultGateway)
			{
				this._dhcpEnabled = dhcpEnabled;
				this._ipAddress = ipAddress;
				this._subnetMask = subnetMask;
				this._defaultGateway = defaultGateway;
			}
			/// <summary>
			/// Constructor
			/// </summary>
			public NetworkSettings(NetworkSettings networkSettings)
			{
				this._dhcpEnabled = networkSettings._dhcpEnabled;
				this._ipAddress = networkSettings._ipAddress;
				this._subnetMask = networkSettings._subnetMask;
				this._defaultGateway = networkSettings._defaultGateway;
			}
			/// <summary>
			/// Clone specialization
			/// </summary>
			/// <returns>Clone</returns>
			public virtual object Clone()
			{
				return new NetworkSettings(this);
			}
			/// <summary>
			/// DHCP
			/// </summary>
			public bool DhcpEnabled
			{
				get { return this._dhcpEnabled; }
				set { this._dhcpEnabled = value; }
			}
			/// <summary>
			/// IpAddress exists
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasIpAddress()
			{
				return !string.IsNullOrEmpty(this._ipAddress);
			}
			/// <summary>
			/// IpAddress
			/// </summary>
			public string IpAddress
			{
				get
				{
					if (!HasIpAddress())
					{
						// Null and empty both read as "", which is why Equals treats them as the
						// same.
						return "";
					}
					return this._ipAddress;
				}
				set { this._ipAddress = value; }
			}
			/// <summary>
			/// SubnetMask exists
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasSubnetMask()
			{
				return !string.IsNullOrEmpty(this._subnetMask);
			}
			/// <summary>
			/// SubnetMask
			/// </summary>
			public string SubnetMask
			{
				get
				{
					if (!HasSubnetMask())
					{
						return "";
					}
					return this._subnetMask;
				}
				set { this._subnetMask = value; }
			}
			/// <summary>
			/// DefaultGateway exists
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasDefaultGateway()
			{
				return !string.IsNullOrEmpty(this._defaultGateway);
			}
			/// <summary>
			/// DefaultGateway
			/// </summary>
			public string DefaultGateway
			{
				get
				{
					if (!HasDefaultGateway())
					{
						return "";
					}
					return this._defaultGateway;
				}
				set { this._defaultGateway = value; }
			}
			#region Operators ==, !=

			public static bool operator ==(NetworkSettings ns1, NetworkSettings ns2)
			{
				return Equals(ns1, ns2);
			}
			public static bool operator !=(NetworkSettings ns1, NetworkSettings ns2)
			{
				return !Equals(ns1, ns2);
			}
			public override bool Equals(object obj)
			{
				return Equals(this, obj as NetworkSettings);
			}
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
			/// <summary>
			/// Equals
			/// </summary>
			/// <param name="ns1">NetworkSettings</param>
			/// <param name="ns2">Other NetworkSettings</param>
			/// <returns>True or false</returns>
			private static bool Equals(NetworkSettings ns1, NetworkSettings ns2)
			{
				bool is1Null = IsNull(ns1);
				bool is2Null = IsNull(ns2);
				// First NetworkSettings
				if (is1Null != is2Null)
				{
					return false;
				}
				// Both NetworkSettings are null
				if (is1Null)
				{
					return true;
				}
				// Values
				return (
					ns1.DhcpEnabled == ns2.DhcpEnabled &&
					ns1.IpAddress == ns2.IpAddress &&
					ns1.SubnetMask == ns2.SubnetMask &&
					ns1.DefaultGateway == ns2.DefaultGateway);
			}
			/// <summary>
			/// Reaching a member of a null reference throws, and that is how null is detected here.
			/// The == and != operators are overloaded on this type, so writing ns == null inside
			/// Equals would call back into itself.
			/// </summary>
			private static bool IsNull(NetworkSettings ns)
			{
				try
				{
					bool dhcp = ns.DhcpEnabled;
					return false;
				}
				catch (Exception)
				{
					return true;
				}
			}

			#endregion
		}

		#endregion

		#region Device info

		/// <summary>
		/// Device information struct
		/// </summary>
		public class DeviceInfo : ICloneable
		{
			/// <summary>
			/// Structure
			/// </summary>
			private Device _device;
			private string _friendlyName;
			private string _description;
			private string _modelName;
			private string _modelNumber;
			private string _manufacturerName;
			private string _serialNumber;
			private NetworkSettings _configNetworkSettings;
			private NetworkSettings _actualNetworkSettings;
			private string _macAddress;
			private string _firmwareVersion;
			private string _firmwareModel;
			private object _tag;
			/// <summary>
			/// Constructor
			/// </summary>
			public DeviceInfo(Device device)
			{
				// Reads the device's fields right away, so device must not be null. Model number,
				// manufacturer and both network settings start out unset.
				this._device = device;
				this._friendlyName = device.Name;
				this._description = device.ProductType;
				this._modelName = device.ModelName;
				this._serialNumber = device.SerialNumber;
				this._macAddress = NetUtils.MacAddress.Format(device.MacAddress, ":");
				this._firmwareVersion = device.FirmwareVersion;
				this._firmwareModel = device.FirmwareModel;
			}
			/// <summary>
			/// Constructor
			/// </summary>
			public DeviceInfo(DeviceInfo deviceInfo)
			{
				this._device = deviceInfo._device;
				this._friendlyName = deviceInfo._friendlyName;
				this._description = deviceInfo._description;
				this._modelName = deviceInfo._modelName;
				this._modelNumber = deviceInfo._modelNumber;
				this._manufacturerName = deviceInfo._manufacturerName;
				this._serialNumber = deviceInfo._serialNumber;
				// The network settings are cloned, so edits on the copy do not reach the original.
				// The device and tag references are shared.
				this._configNetworkSettings = deviceInfo._configNetworkSettings != null ? deviceInfo._configNetworkSettings.Clone() as NetworkSettings : null;
				this._actualNetworkSettings = deviceInfo._actualNetworkSettings != null ? deviceInfo._actualNetworkSettings.Clone() as NetworkSettings : null;
				this._macAddress = deviceInfo._macAddress;
				this._firmwareVersion = deviceInfo._firmwareVersion;
				this._firmwareModel = deviceInfo._firmwareModel;
				this._tag = deviceInfo._tag;
			}
			/// <summary>
			/// Clone specialization
			/// </summary>
			/// <returns>Clone</returns>
			public virtual object Clone()
			{
				return new DeviceInfo(this);
			}
			/// <summary>
			/// Device reference
			/// </summary>
			public Device Device
			{
				get { return this._device; }
			}
			/// <summary>
			/// Friendly name
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasFriendlyName()
			{
				return !String.IsNullOrEmpty(this._friendlyName);
			}
			/// <summary>
			/// Friendly name
			/// </summary>
			public string FriendlyName
			{
				get
				{
					if (!HasFriendlyName())
					{
						return "";
					}
					return this._friendlyName;
				}
				set
				{
					// Compares the stored field, so replacing null with "" still counts as a
					// change and notifies the device manager.
					if (this._friendlyName != value)
					{
						this._friendlyName = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// Description given by the device
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasDescription()
			{
				return !String.IsNullOrEmpty(this._description);
			}
			/// <summary>
			/// Description given by the device
			/// </summary>
			public string Description
			{
				get
				{
					if (!HasDescription())
					{
						return "";
					}
					return this._description;
				}
				set
				{
					if (this._description != value)
					{
						this._description = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// Model name
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasModelName()
			{
				return !String.IsNullOrEmpty(this._modelName);
			}
			/// <summary>
			/// Model name
			/// </summary>
			public string ModelName
			{
				get
				{
					if (!HasModelName())
					{
						return "";
					}
					return this._modelName;
				}
				set
				{
					// Compares after stripping, so setting the same model with or without the
					// brand does not report a change.
					var cleanModelName = RemoveBrandFromName(value);
					if (this._modelName != cleanModelName)
					{
						this._modelName = cleanModelName;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			private static string RemoveBrandFromName(string modelName)
			{
				if (String.IsNullOrEmpty(modelName))
				{
					return modelName;
				}
				// Strips the first matching brand prefix, ignoring case, when a space and at least
				// one more character follow it. With brand "Abc", "abc X1" becomes "X1", while
				// "Abc", "Abc " and "AbcX1" stay unchanged.
				foreach (string brand in Program.Options.OurBrands)
				{
					if (modelName.ToLower().StartsWith(brand.ToLower()) &&
						modelName.Length > brand.Length + 1 && modelName[brand.Length] == ' ')
					{
						return modelName.Substring(brand.Length + 1);
					}
				}
				return modelName;
			}
			/// <summary>
			/// Model number
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasModelNumber()
			{
				return !String.IsNullOrEmpty(this._modelNumber);
			}
			/// <summary>
			/// Model number
			/// </summary>
			public string ModelNumber
			{
				get
				{
					if (!HasModelNumber())
					{
						return "";
					}
					return this._modelNumber;
				}
				set
				{
					if (this._modelNumber != value)
					{
						this._modelNumber = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// ManufacturorName
			/// </summary>
			/// <returns>True of false</returns>
			public bool HasManufacturerName()
			{
				return !String.IsNullOrEmpty(this._manufacturerName);
			}
			/// <summary>
			/// ManufacturorName
			/// </summary>
			public string ManufacturerName
			{
				get
				{
					if (!HasManufacturerName())
					{
						return "";
					}
					return this._manufacturerName;
				}
				set
				{
					if (this._manufacturerName != value)
					{
						this._manufacturerName = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// Serial number
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasSerialNumber()
			{
				return !String.IsNullOrEmpty(this._serialNumber);
			}
			/// <summary>
			/// Serial number
			/// </summary>
			public string SerialNumber
			{
				get
				{
					if (!HasSerialNumber())
					{
						return "";
					}
					return this._serialNumber;
				}
				set
				{
					if (this._serialNumber != value)
					{
						this._serialNumber = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// ConfigNetworkSettings
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasConfigNetworkSettings()
			{
				return this._configNetworkSettings != null;
			}
			/// <summary>
			/// ConfigNetworkSettings
			/// </summary>
			public NetworkSettings ConfigNetworkSettings
			{
				get
				{
					if (!HasConfigNetworkSettings())
					{
						return null;
					}
					return this._configNetworkSettings;
				}
				set
				{
					// Uses the overloaded != operator. Settings with equal values neither replace
					// the stored instance nor report an update.
					if (this._configNetworkSettings != value)
					{
						this._configNetworkSettings = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// ActualNetworkSettings
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasActualNetworkSettings()
			{
				return this._actualNetworkSettings != null;
			}
			/// <summary>
			/// ActualNetworkSettings
			/// </summary>
			public NetworkSettings ActualNetworkSettings
			{
				get
				{
					if (!HasActualNetworkSettings())
					{
						return null;
					}
					return this._actualNetworkSettings;
				}
				set
				{
					if (this._actualNetworkSettings != value)
					{
						this._actualNetworkSettings = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// EnsureConfigNetworkSettings
			/// </summary>
			private void EnsureConfigNetworkSettings()
			{
				if (!HasConfigNetworkSettings())
				{
					// Created with DHCP off, unlike the parameterless NetworkSettings constructor,
					// which turns DHCP on.
					this._configNetworkSettings = new NetworkSettings(false, null, null, null);
				}
			}
			/// <summary>
			/// DHCP
			/// </summary>
			public bool DhcpEnabled
			{
				get
				{
					if (!HasConfigNetworkSettings())
					{
						return false;
					}
					return this._configNetworkSettings.DhcpEnabled;
				}
				set
				{
					EnsureConfigNetworkSettings();
					// Only a change to the config value counts. If the config already matches, the
					// actual settings are not touched even when they differ.
					if (this._configNetworkSettings.DhcpEnabled != value)
					{
						this._configNetworkSettings.DhcpEnabled = value;
						if (HasActualNetworkSettings())
						{
							// Keeps the actual DHCP flag in step with the config, but only when
							// actual settings already exist. They are never created here.
							this._actualNetworkSettings.DhcpEnabled = value;
						}
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// DHCP in config networks settings
			/// </summary>
			public bool ConfigDhcpEnabled
			{
				get
				{
					if (!HasConfigNetworkSettings())
					{
						return false;
					}
					return this._configNetworkSettings.DhcpEnabled;
				}
				set
				{
					EnsureConfigNetworkSettings();
					if (this._configNetworkSettings.DhcpEnabled != value)
					{
						this._configNetworkSettings.DhcpEnabled = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// DHCP in actual network settings
			/// </summary>
			public bool ActualDhcpEnabled
			{
				get
				{
					if (!HasActualNetworkSettings())
					{
						return false;
					}
					return this._actualNetworkSettings.DhcpEnabled;
				}
				set
				{
					EnsureActualNetworkSettings();
					if (this._actualNetworkSettings.DhcpEnabled != value)
					{
						this._actualNetworkSettings.DhcpEnabled = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// ConfigIpAddress
			/// </summary>
			public string ConfigIpAddress
			{
				get
				{
					if (!HasConfigNetworkSettings())
					{
						return "";
					}
					return this._configNetworkSettings.IpAddress;
				}
				set
				{
					EnsureConfigNetworkSettings();
					// The getter returns "" for null, so writing null or "" over an unset address
					// does not report an update.
					if (this._configNetworkSettings.IpAddress != value)
					{
						this._configNetworkSettings.IpAddress = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// ConfigSubnetMask
			/// </summary>
			public string ConfigSubnetMask
			{
				get
				{
					if (!HasConfigNetworkSettings())
					{
						return "";
					}
					return this._configNetworkSettings.SubnetMask;
				}
				set
				{
					EnsureConfigNetworkSettings();
					if (this._configNetworkSettings.SubnetMask != value)
					{
						this._configNetworkSettings.SubnetMask = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// ConfigDefaultGateway
			/// </summary>
			public string ConfigDefaultGateway
			{
				get
				{
					if (!HasConfigNetworkSettings())
					{
						return "";
					}
					return this._configNetworkSettings.DefaultGateway;
				}
				set
				{
					EnsureConfigNetworkSettings();
					if (this._configNetworkSettings.DefaultGateway != value &&
						this._configNetworkSettings.DefaultGateway != value)
					{
						this._configNetworkSettings.DefaultGateway = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// EnsureActualNetworkSettings
			/// </summary>
			private void EnsureActualNetworkSettings()
			{
				if (!HasActualNetworkSettings())
				{
					this._actualNetworkSettings = new NetworkSettings(false, null, null, null);
					// New actual settings take the DHCP flag from the config, when one exists, so
					// the two start out in agreement.
					if (HasConfigNetworkSettings())
					{
						this._actualNetworkSettings.DhcpEnabled = this._configNetworkSettings.DhcpEnabled;
					}
				}
			}
			/// <summary>
			/// ActualIpAddress
			/// </summary>
			public string ActualIpAddress
			{
				get
				{
					if (!HasActualNetworkSettings())
					{
						return "";
					}
					return this._actualNetworkSettings.IpAddress;
				}
				set
				{
					EnsureActualNetworkSettings();
					if (this._actualNetworkSettings.IpAddress != value)
					{
						this._actualNetworkSettings.IpAddress = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// ActualSubnetMask exists
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasActualSubnetMask()
			{
				return HasActualNetworkSettings() && !String.IsNullOrEmpty(this._actualNetworkSettings.SubnetMask);
			}
			/// <summary>
			/// ActualSubnetMask
			/// </summary>
			public string ActualSubnetMask
			{
				get
				{
					if (!HasActualSubnetMask())
					{
						return "";
					}
					return this._actualNetworkSettings.SubnetMask;
				}
				set
				{
					EnsureActualNetworkSettings();
					if (this._actualNetworkSettings.SubnetMask != value)
					{
						this._actualNetworkSettings.SubnetMask = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// ActualDefaultGateway exists
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasActualDefaultGateway()
			{
				return HasActualNetworkSettings() && !String.IsNullOrEmpty(this._actualNetworkSettings.DefaultGateway);
			}
			/// <summary>
			/// ActualDefaultGateway
			/// </summary>
			public string ActualDefaultGateway
			{
				get
				{
					if (!HasActualDefaultGateway())
					{
						return "";
					}
					return this._actualNetworkSettings.DefaultGateway;
				}
				set
				{
					EnsureActualNetworkSettings();
					if (this._actualNetworkSettings.DefaultGateway != value)
					{
						this._actualNetworkSettings.DefaultGateway = value;
						Device.Manager.DeviceUpdated(this._device);
					}
				}
			}
			/// <summary>
			/// MacAddress
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasMacAddress()
			{
				return !String.IsNullOrEmpty(this._macAddress);
			}
			/// <summary>
			/// MacAddress
			/// </summary>
			public string MacAddress
			{
				get
				{
					if (!HasMacAddress())
					{
						return "";
					}
					return this._macAddress;
				}
				set
				{
					// The MAC address is stored in colon-separated form, as in the constructor.
					// Unlike the other identity setters, this one does not notify the device
					// manager.
					this._macAddress = NetUtils.MacAddress.Format(value, ":");
				}
			}
			/// <summary>
			/// HasSubnetMask
			/// </summary>
			public bool HasSubnetMask()
			{
				return HasActualSubnetMask();
			}
			/// <summary>
			/// SubnetMask
			/// </summary>
			public IPAddress SubnetMask
			{
				get
				{
					IPAddress subnetAddress = null;
					// Never returns null: a missing or unparsable mask gives 0.0.0.0. A null
					// assigned through the setter is stored as "".
					if (HasSubnetMask() && !IPAddress.TryParse(_actualNetworkSettings.SubnetMask, out subnetAddress))
					{
						subnetAddress = null;
					}
					if (subnetAddress == null)
					{
						subnetAddress = new IPAddress(new byte[] { 0, 0, 0, 0 });
					}
					return subnetAddress;
				}
				set
				{
					this.ActualSubnetMask = (value != null ? value.ToString() : "");
				}
			}
			/// <summary>
			/// HasDefaultGateway
			/// </summary>
			public bool HasDefaultGateway()
			{
				return HasActualDefaultGateway();
			}
			/// <summary>
			/// DefaultGateway
			/// </summary>
			public IPAddress DefaultGateway
			{
				get
				{
					IPAddress gatewayAddress = null;
					// Same rule as SubnetMask: a missing or unparsable gateway reads as 0.0.0.0.
					if (HasDefaultGateway() && !IPAddress.TryParse(_actualNetworkSettings.DefaultGateway, out gatewayAddress))
					{
						gatewayAddress = null;
					}
					if (gatewayAddress == null)
					{
						gatewayAddress = new IPAddress(new byte[] { 0, 0, 0, 0 });
					}
					return gatewayAddress;
				}
				set
				{
					this.ActualDefaultGateway = (value != null ? value.ToString() : "");
				}
			}
			/// <summary>
			/// FirmwareVersion
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasFirmwareVersion()
			{
				return !String.IsNullOrEmpty(this._firmwareVersion);
			}
			/// <summary>
			/// FirmwareVersion
			/// </summary>
			public string FirmwareVersion
			{
				get
				{
					if (!HasFirmwareVersion())
					{
						return "";
					}
					return this._firmwareVersion;
				}
				set
				{
					// Unlike the identity setters above, this one does not call
					// Device.Manager.DeviceUpdated.
					this._firmwareVersion = value;
				}
			}
			/// <summary>
			/// FirmwareModel exists
			/// </summary>
			/// <returns>True or false</returns>
			public bool HasFirmwareModel()
			{
				return !String.IsNullOrEmpty(this._firmwareModel);
			}
			/// <summary>
			/// FirmwareModel equals
			/// </summary>
			public bool HasFirmwareModel(string firmwareModel)
			{
				// An exact, case-sensitive match. Null on either side always gives false.
				return (firmwareModel != null && this._firmwareModel != null && this._firmwareModel == firmwareModel);
			}
			/// <summary>
			/// FirmwareModel
			/// </summary>
			public string FirmwareModel
			{
				get
				{
					if (!HasFirmwareModel())
					{
						return "";
					}
					return this._firmwareModel;
				}
				set
				{
					this._firmwareModel = value;
				}
			}
			/// <summary>
			/// Tag
			/// </summary>
			public object Tag
			{
				get { return this._tag; }
				set { this._tag = value; }
			}
		}

		#endregion

		#region Variable definitions

		/// <summary>
		/// The root of every parameter tree. It holds no value of its own, and read and write
		/// access follow the program-wide flags.
		/// </summary>
		protected class RootDefinition : Variable.Definition
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public RootDefinition() : base(null, null, null, "{0}") { }
			/// <summary>
			/// Clone: Factory method
			/// </summary>
			/// <returns>Cloned object</returns>
			public override object Clone()
			{
				return new RootDefinition();
			}
			/// <summary>
			/// Can read
			/// </summary>
			/// <returns>True or false</returns>
			public override bool CanRead()
			{
				return Program.CanRead();
			}
			/// <summary>
			/// Can write
			/// </summary>
			/// <returns>True or false</returns>
			public override bool CanWrite()
			{
				return Program.CanWrite();
			}
			/// <summary>
			/// Read value on demand
			/// </summary>
			/// <param name="variable">Parent node</param>
			/// <returns>True if success</returns>
			public override bool Read(Variable variable, out Exception catchedException)
			{
				catchedException = null;
				// Returns false without setting an exception: the root has nothing to read or
				// write.
				return false;
			}
			/// <summary>
			/// Write value
			/// </summary>
			/// <param name="variable">Parent node</param>
			/// <param name="value">Value to write</param>
			/// <returns>True if success</returns>
			public override bool Write(Variable variable, Value value, out Exception catchedException)
			{
				catchedException = null;
				return false;
			}
		}

		#endregion
	}
}
