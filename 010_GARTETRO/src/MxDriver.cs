using System;
using System.Collections.Generic;
using System.Net;
using NetUtils;
using Obnenex;

namespace GARTETRO
{
	/// <summary>
	/// Driver for MX modules, reached over UDP through the shared MX socket of the device's network
	/// (MxChannel). A module's parameters are its MX variables, named "modAddr.mid.grp.var"; their
	/// definitions come from modules.txt and variables.txt (MxVarDefDb), or from the module itself
	/// (GetType) when those files do not know it. The module address and the module id are learned
	/// from the first identification reply.
	/// </summary>
	public class MxDriver : Driver
	{
		public const string DriverName = "MX";

		public static bool Debug = false;

		/// <summary>
		/// Time in ms to wait for the identification (device info) of one known module, and of any
		/// module at the device's address while the module is not known yet. Zero means the
		/// MxRequest default.
		/// </summary>
		public const int Default_GetDirect_ResponseTimeoutMilliseconds = 3000;
		public const int Default_GetWildcard_ResponseTimeoutMilliseconds = 3000;
		public static int GetDirect_ResponseTimeoutMilliseconds = Default_GetDirect_ResponseTimeoutMilliseconds;
		public static int GetWildcard_ResponseTimeoutMilliseconds = Default_GetWildcard_ResponseTimeoutMilliseconds;

		/// <summary>
		/// How long to wait for MxVarDefDb to finish loading the definitions.
		/// </summary>
		public const int VarDefDbTimeoutMilliseconds = 10000;

		private const int AnyModAddr = 0xFFFF;
		private const int AnyMid = 0xFFFF;
		private const string Wildcard = "*";
		private const int ParamNameItemCount = 4;

		/// <summary>
		/// Group 1 holds the identification of every module; the module id (var 2) is in every
		/// reply's header already.
		/// </summary>
		private const int Grp_Identification = MxSocket.Frame.Grp_Dalvofen;
		private static readonly int[] IdentificationVars = new int[]
		{
			MxSocket.Frame.Var_ArticleCode,
			MxSocket.Frame.Var_ProductName,
			MxSocket.Frame.Var_ProductDescription,
			MxSocket.Frame.Var_SerialNumber,
			MxSocket.Frame.Var_ProductVersion,
			MxSocket.Frame.Var_UserLabel1,
			MxSocket.Frame.Var_UserLabel2,
			MxSocket.Frame.Var_SoftwareArticleCode,
			MxSocket.Frame.Var_ModuleAddress,
			MxSocket.Frame.Var_ParentModuleAddress,
		};

		private MxChannel.User _user;
		private int _modAddr = AnyModAddr;
		private int _mid = AnyMid;
		private bool _definitionsAdded;

		public MxDriver(Device device, Details details = null)
			: base(device, details)
		{
			SetServices(new Services
			{
				new Service("System",
					new List<Service.Function>
					{
						new Service.Function("TestConnection", new TestConnectionCaller(this)),
						new Service.Function("GetParameters", SystemGetParameters),
						new Service.Function("SetParameters", SystemSetParameters),
						new Service.Function("GetAllParameters", SystemGetAllParameters),
					}
				),
			});
		}

		public override string Name
		{
			get { return DriverName; }
		}

		/// <summary>
		/// The module address, or 0xFFFF while not known.
		/// </summary>
		public int ModAddr
		{
			get { return _modAddr; }
		}

		/// <summary>
		/// The module id, or 0xFFFF while not known.
		/// </summary>
		public int Mid
		{
			get { return _mid; }
		}

		public override bool Start(Network network)
		{
			bool isStarted = false;
			if (base.Start(network))
			{
				_modAddr = AnyModAddr;
				_mid = AnyMid;
				_definitionsAdded = false;
				try
				{
					_user = MxChannel.Manager.NewUser(network, Device.IPAddress, new SystemLog.Adapter());
				}
				catch (Exception e)
				{
					// The channel refuses a second user for the same address.
					SystemLog.Error(string.Format("{0}.Start: Exception: {1}", this, e.Message));
					_user = null;
				}
				if (_user != null)
				{
					isStarted = true;
				}
				else
				{
					SystemLog.Error(string.Format("{0}.Start: no MX channel for {1}", this, Device.IPAddress));
					base.Stop();
				}
			}
			return isStarted;
		}

		public override void Stop()
		{
			if (IsStarted())
			{
				try { MxChannel.Manager.DeleteUser(_user); }
				catch { }
				_user = null;
				base.Stop();
			}
		}

		public override DeviceInfo GetDeviceInfo(bool noUpdate = false)
		{
			if (!IsStarted())
			{
				SystemLog.Error(string.Format("MxDriver.GetDeviceInfo: driver is not started"));
				return null;
			}

			DeviceInfo deviceInfo = base.GetDeviceInfo(false);
			if (noUpdate) return deviceInfo;

			// The identification reply updates the device info, which is returned.
			Error error = GetIdentification(new List<Variable>(), null);
			if (Error.IsError(error))
			{
				SystemLog.Warning(string.Format("{0}.GetDeviceInfo: {1}", this, error));
			}

			return deviceInfo;
		}

		/// <summary>
		/// A variable gets its definition from variables.txt or from its type as the module tells
		/// it; until then it has none.
		/// </summary>
		protected override Variable.Definition NewDefinition(string parameterPath)
		{
			return null;
		}

		protected override Error ReadParameters(List<string> parameterPaths, bool includeDefinitions, List<Variable> results)
		{
			return GetParams("ReadParameters", parameterPaths, includeDefinitions, results, null);
		}

		protected override Error WriteParameters(List<Variable> parameters, List<Variable> results)
		{
			return WriteParams("WriteParameters", parameters, results);
		}

		protected override Error ReadAllParameters(bool includeDefinitions, List<Variable> results)
		{
			return GetParams("ReadAllParameters", new List<string> { Wildcard }, includeDefinitions, results, null);
		}

		#region Requests

		/// <summary>
		/// The request to run, held so that an abort can reach it.
		/// </summary>
		private class RequestHolder
		{
			public MxRequest Request;

			public void Abort()
			{
				MxRequest request = Request;
				if (request != null) request.Abort();
			}
		}

		/// <summary>
		/// Runs a request and disposes it. A request that got no reply at all gives NoResponse; one
		/// that got part of the replies gives its replies and no error.
		/// </summary>
		private Error Run(string caller, MxRequest request, int responseTimeout, List<Variable> replies, RequestHolder holder, out int receivedModAddr, out int receivedMid)
		{
			Error error;
			if (holder != null) holder.Request = request;
			try
			{
				error = request.GetResponse(replies, responseTimeout, out receivedModAddr, out receivedMid);
			}
			finally
			{
				if (holder != null) holder.Request = null;
				request.Dispose();
			}

			if (Debug) SystemLog.Debug(string.Format("{0}.{1}: {2} replies, error {3}", this, caller, replies.Count, error));

			if (Error.GetCode(error) == Error.Codes.Timeout)
			{
				if (replies.Count == 0)
				{
					return new Error(Error.Codes.NoResponse, string.Format("No response from MX device {0}", Device.IPAddress));
				}
				SystemLog.Warning(string.Format("{0}.{1}: {2} replies, some did not arrive", this, caller, replies.Count));
				return null;
			}
			return error;
		}

		private string GetModAddrItem()
		{
			return _modAddr != AnyModAddr ? _modAddr.ToString() : Wildcard;
		}

		private string GetMidItem()
		{
			return _mid != AnyMid ? _mid.ToString() : Wildcard;
		}

		/// <summary>
		/// Reads the identification of the module (group 1), learns its module address and id,
		/// and updates the device info.
		/// </summary>
		private Error GetIdentification(List<Variable> results, RequestHolder holder)
		{
			List<string> paramNames = new List<string>();
			foreach (int var in IdentificationVars)
			{
				paramNames.Add(string.Format("{0}.{1}.{2}.{3}", GetModAddrItem(), GetMidItem(), Grp_Identification, var));
			}

			bool isDirect = (_modAddr != AnyModAddr && _mid != AnyMid);
			int responseTimeout = isDirect ? GetDirect_ResponseTimeoutMilliseconds : GetWildcard_ResponseTimeoutMilliseconds;

			List<Variable> replies = new List<Variable>();
			int receivedModAddr, receivedMid;
			Error error = Run("GetIdentification",
				new MxGetRequest(_user, Device.IPAddress, _modAddr, _mid, paramNames),
				responseTimeout, replies, holder, out receivedModAddr, out receivedMid);
			if (replies.Count == 0)
			{
				return Error.IsError(error) ? error : new Error(Error.Codes.NoResponse, string.Format("No identification from MX device {0}", Device.IPAddress));
			}

			// Replies from several modules leave the module unknown.
			if (_modAddr == AnyModAddr && receivedModAddr != AnyModAddr) _modAddr = receivedModAddr;
			if (_mid == AnyMid && receivedMid != AnyMid) _mid = receivedMid;
			AddDefinedParameters();

			HandleParamResponse("GetIdentification", replies, false, results);
			UpdateDeviceInfo(replies);
			return error;
		}

		/// <summary>
		/// Once the module is known, adds all its variables, with their definitions and default
		/// values, from variables.txt to the parameters.
		/// </summary>
		private void AddDefinedParameters()
		{
			if (_definitionsAdded || _modAddr == AnyModAddr || _mid == AnyMid) return;
			_definitionsAdded = true;

			List<Variable> variables = MxVarDefDb.NewVariables(_modAddr, _mid, VarDefDbTimeoutMilliseconds);
			if (variables == null)
			{
				SystemLog.Warning(string.Format("{0}: no definitions for MX module {1}", this, _mid));
				return;
			}

			Parameters.Lock(string.Format("{0}.AddDefinedParameters", this));
			try
			{
				foreach (Variable variable in variables)
				{
					if (GetParameterByPath(variable.Name) == null)
					{
						AddParameter(variable.Name, variable.Value, variable.GetDefinition());
					}
				}
			}
			catch (Exception e)
			{
				SystemLog.Error(string.Format("{0}.AddDefinedParameters: Exception: {1}", this, e.Message));
			}
			finally
			{
				Parameters.Release();
			}
		}

		private void UpdateDeviceInfo(List<Variable> replies)
		{
			string articleCode = null, productName = null, productDescription = null, serialNumber = null;
			string productVersion = null, userLabel1 = null, userLabel2 = null;
			foreach (Variable reply in replies)
			{
				int modAddr, mid, grp, var;
				if (!MxRequest.TryParseParamName(reply.Name, out modAddr, out mid, out grp, out var)) continue;
				if (grp != Grp_Identification) continue;
				// Only the module this driver talks to, when several answered.
				if (_modAddr != AnyModAddr && modAddr != _modAddr) continue;
				string text = reply.Value.CastToString().Value;
				switch (var)
				{
					case MxSocket.Frame.Var_ArticleCode: articleCode = text; break;
					case MxSocket.Frame.Var_ProductName: productName = text; break;
					case MxSocket.Frame.Var_ProductDescription: productDescription = text; break;
					case MxSocket.Frame.Var_SerialNumber: serialNumber = text; break;
					case MxSocket.Frame.Var_ProductVersion: productVersion = text; break;
					case MxSocket.Frame.Var_UserLabel1: userLabel1 = text; break;
					case MxSocket.Frame.Var_UserLabel2: userLabel2 = text; break;
				}
			}

			DeviceInfo deviceInfo = base.GetDeviceInfo(false);
			// Named as the detector names MX devices.
			string friendlyName = Mx.DetectedDevice.GetFriendlyName(articleCode, serialNumber, userLabel1, userLabel2);
			if (!string.IsNullOrEmpty(friendlyName)) deviceInfo.FriendlyName = friendlyName;
			if (productName != null) deviceInfo.ModelName = productName;
			if (productDescription != null) deviceInfo.Description = productDescription;
			if (articleCode != null) deviceInfo.ModelNumber = articleCode;
			if (serialNumber != null) deviceInfo.SerialNumber = serialNumber;
			if (productVersion != null) deviceInfo.FirmwareVersion = productVersion;
		}

		/// <summary>
		/// Turns a parameter path into an MX parameter name: "*" stands for every variable of the
		/// module, and a shorter path ending in "*" is filled up with "*". Null if not valid.
		/// </summary>
		private string GetParamName(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			if (path == Wildcard) path = string.Format("{0}.{1}.{2}.{2}", GetModAddrItem(), GetMidItem(), Wildcard);

			List<string> items = new List<string>(path.Split('.'));
			if (items.Count < ParamNameItemCount && items[items.Count - 1] == Wildcard)
			{
				while (items.Count < ParamNameItemCount) items.Add(Wildcard);
			}
			string name = string.Join(".", items);

			int modAddr, mid, grp, var;
			return MxRequest.TryParseParamName(name, out modAddr, out mid, out grp, out var) ? name : null;
		}

		/// <summary>
		/// Groups parameter names by module, because a request goes to one module address and
		/// module id.
		/// </summary>
		private class ModuleRequest
		{
			public int ModAddr;
			public int Mid;
			public List<string> ParamNames = new List<string>();
			public List<Variable> SetGetParameters = new List<Variable>();
			public List<Variable> SetParameters = new List<Variable>();
		}

		private static ModuleRequest GetModuleRequest(List<ModuleRequest> moduleRequests, string paramName)
		{
			int modAddr, mid, grp, var;
			MxRequest.TryParseParamName(paramName, out modAddr, out mid, out grp, out var);
			ModuleRequest moduleRequest = moduleRequests.Find(x => x.ModAddr == modAddr && x.Mid == mid);
			if (moduleRequest == null)
			{
				moduleRequest = new ModuleRequest { ModAddr = modAddr, Mid = mid };
				moduleRequests.Add(moduleRequest);
			}
			return moduleRequest;
		}

		private Error GetParams(string caller, List<string> parameterPaths, bool includeDefinitions, List<Variable> results, RequestHolder holder)
		{
			if (parameterPaths == null || parameterPaths.Count == 0) return new Error(Error.Codes.InvalidParameters);

			// Learn the module first, so that "*" reads this module only and the parameters get
			// their definitions. Without a reply there is nothing more to ask.
			if (_mid == AnyMid)
			{
				Error error = GetIdentification(new List<Variable>(), holder);
				if (Error.IsError(error)) return error;
			}

			List<ModuleRequest> moduleRequests = new List<ModuleRequest>();
			foreach (string path in parameterPaths)
			{
				string paramName = GetParamName(path);
				if (paramName == null)
				{
					SystemLog.Warning(string.Format("{0}.{1}: invalid parameter path {2}", this, caller, path));
					continue;
				}
				GetModuleRequest(moduleRequests, paramName).ParamNames.Add(paramName);
			}
			if (moduleRequests.Count == 0) return new Error(Error.Codes.InvalidParameters, "No valid MX parameter path");

			foreach (ModuleRequest moduleRequest in moduleRequests)
			{
				List<Variable> replies = new List<Variable>();
				int receivedModAddr, receivedMid;
				Error error = Run(caller,
					new MxGetRequest(_user, Device.IPAddress, moduleRequest.ModAddr, moduleRequest.Mid, moduleRequest.ParamNames),
					0, replies, holder, out receivedModAddr, out receivedMid);
				if (Error.IsError(error)) return error;

				if (includeDefinitions) GetTypes(caller, replies, holder);
				HandleParamResponse(caller, replies, includeDefinitions, results);
			}
			return null;
		}

		/// <summary>
		/// Asks the module for the types of the replied variables that have no definition yet, and
		/// gives the parameters the definitions made from them.
		/// </summary>
		private void GetTypes(string caller, List<Variable> replies, RequestHolder holder)
		{
			List<ModuleRequest> moduleRequests = new List<ModuleRequest>();
			foreach (Variable reply in replies)
			{
				Variable parameter = GetParameterByPath(reply.Name);
				if (parameter == null || !parameter.HasDefinition())
				{
					GetModuleRequest(moduleRequests, reply.Name).ParamNames.Add(reply.Name);
				}
			}

			foreach (ModuleRequest moduleRequest in moduleRequests)
			{
				List<Variable> types = new List<Variable>();
				int receivedModAddr, receivedMid;
				Error error = Run(caller + ".GetTypes",
					new MxGetTypeRequest(_user, Device.IPAddress, moduleRequest.ModAddr, moduleRequest.Mid, moduleRequest.ParamNames),
					0, types, holder, out receivedModAddr, out receivedMid);
				if (Error.IsError(error))
				{
					SystemLog.Warning(string.Format("{0}.{1}: no types: {2}", this, caller, error));
					continue;
				}

				Parameters.Lock(string.Format("{0}.GetTypes", this));
				try
				{
					foreach (Variable type in types)
					{
						Variable parameter = GetParameterByPath(type.Name);
						if (parameter == null)
						{
							AddParameter(type.Name, type.Value, type.GetDefinition());
						}
						else if (!parameter.HasDefinition())
						{
							parameter.SetDefinition(type.GetDefinition());
						}
					}
				}
				catch (Exception e)
				{
					SystemLog.Debug(string.Format("{0}.GetTypes: exception: {1}", this, e.Message));
				}
				finally
				{
					Parameters.Release();
				}
			}
		}

		private Error WriteParams(string caller, List<Variable> parameters, List<Variable> results)
		{
			if (parameters == null || parameters.Count == 0) return new Error(Error.Codes.InvalidParameters);

			List<ModuleRequest> moduleRequests = new List<ModuleRequest>();
			foreach (Variable parameter in parameters)
			{
				string path = parameter.GetPath('.');
				int modAddr, mid, grp, var;
				if (!MxRequest.TryParseParamName(path, out modAddr, out mid, out grp, out var) || parameter.Value == null)
				{
					SystemLog.Warning(string.Format("{0}.{1}: invalid parameter {2}", this, caller, path));
					continue;
				}
				// A variable that cannot be read back is only set; the others are set and read
				// back in one go.
				Variable existing = GetParameterByPath(path);
				bool readable = (existing == null || !existing.HasDefinition() || existing.GetDefinition().CanRead());
				ModuleRequest moduleRequest = GetModuleRequest(moduleRequests, path);
				Variable variable = new Variable(path, parameter.Value);
				if (readable) moduleRequest.SetGetParameters.Add(variable);
				else moduleRequest.SetParameters.Add(variable);
			}
			if (moduleRequests.Count == 0) return new Error(Error.Codes.InvalidParameters, "No valid MX parameter");

			foreach (ModuleRequest moduleRequest in moduleRequests)
			{
				int receivedModAddr, receivedMid;
				if (moduleRequest.SetParameters.Count > 0)
				{
					// A set gets no reply: the values sent are the results.
					List<Variable> replies = new List<Variable>();
					Error error = Run(caller,
						new MxSetRequest(_user, Device.IPAddress, moduleRequest.ModAddr, moduleRequest.Mid, moduleRequest.SetParameters),
						0, replies, null, out receivedModAddr, out receivedMid);
					if (Error.IsError(error)) return error;
					HandleParamResponse(caller, moduleRequest.SetParameters, false, results);
				}
				if (moduleRequest.SetGetParameters.Count > 0)
				{
					// The module answers with the values it holds after the set.
					List<Variable> replies = new List<Variable>();
					Error error = Run(caller,
						new MxSetGetRequest(_user, Device.IPAddress, moduleRequest.ModAddr, moduleRequest.Mid, moduleRequest.SetGetParameters),
						0, replies, null, out receivedModAddr, out receivedMid);
					if (Error.IsError(error)) return error;
					HandleParamResponse(caller, replies, false, results);
				}
			}
			return null;
		}

		/// <summary>
		/// Stores the replied values in the parameters, typed by their definitions, and adds them
		/// to the results.
		/// </summary>
		private void HandleParamResponse(string caller, List<Variable> replies, bool includeDefinitions, List<Variable> results)
		{
			Parameters.Lock(string.Format("{0}.HandleParamResponse", this));
			try
			{
				foreach (Variable reply in replies)
				{
					try
					{
						string path = reply.Name;
						string text = reply.Value.CastToString().Value;
						Variable parameter = GetParameterByPath(path);
						Variable.Definition definition = (parameter != null && parameter.HasDefinition()) ? parameter.GetDefinition() : null;

						// A bool may come as the texts that its definition gives it, e.g. "Off" and "On".
						Variable.BoolDefinition boolDefinition = definition as Variable.BoolDefinition;
						if (boolDefinition != null)
						{
							if (string.Equals(text, boolDefinition.TrueText, StringComparison.OrdinalIgnoreCase)) text = true.ToString();
							else if (string.Equals(text, boolDefinition.FalseText, StringComparison.OrdinalIgnoreCase)) text = false.ToString();
						}

						// A text that the definition's value type does not take is kept as text.
						Value value;
						try
						{
							value = (definition != null) ? definition.NewValue().Assign(text) : new StringValue(text);
						}
						catch (Exception)
						{
							value = new StringValue(text);
						}

						if (parameter == null)
						{
							AddParameter(path, value.Clone() as Value, NewDefinition(path));
						}
						else
						{
							try { parameter.Value.Assign(value); }
							catch (Exception) { parameter.Value = value.Clone() as Value; }
						}

						results.Add(new Variable(path, value, includeDefinitions ? definition : null));
					}
					catch (Exception e)
					{
						SystemLog.Debug(string.Format("{0}.{1}: reply {2}: exception: {3}", this, caller, reply.Name, e.Message));
					}
				}
			}
			finally
			{
				Parameters.Release();
			}
		}

		#endregion

		#region TestConnection

		private class TestConnectionCaller : AsyncCommand.Caller
		{
			private MxDriver _driver;
			private RequestHolder _holder = new RequestHolder();

			public TestConnectionCaller(MxDriver driver)
				: base(null)
			{
				_driver = driver;
			}

			public override Response Call(Command command)
			{
				if (!_driver.IsStarted())
				{
					SystemLog.Error(string.Format("MxDriver.TestConnection: driver is not started"));
					return _driver.NewResponse(command, _driver.GetTestConnectionError(new Error(Error.Codes.InvalidParameters)));
				}

				// The module must answer its identification; one that does not cannot be connected.
				List<Variable> results = new List<Variable>();
				Error error = _driver.GetIdentification(results, _holder);
				if (Error.IsTimeout(error))
				{
					error = new Error(Error.Codes.ConnectError, error.Message);
				}
				if (Error.IsError(error))
				{
					return _driver.NewResponse(command, _driver.GetTestConnectionError(error));
				}
				if (results.Count == 0)
				{
					return _driver.NewResponse(command, new Error(Error.Codes.IO));
				}

				return _driver.NewOkResponse(command);
			}

			public override void Abort()
			{
				_holder.Abort();
				base.Abort();
			}
		}

		#endregion
	}
}
