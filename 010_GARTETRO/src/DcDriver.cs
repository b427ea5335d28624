/*
 * Drives a network video device by turning generic driver commands into HTTP GET requests against
 * the device's CGI endpoints and turning the text replies back into parameters and responses. The
 * constructor registers handlers for the System, Imaging and Ptz services. Each handler checks
 * that the driver is started and that the command has the expected type before it sends anything.
 * Two parameter trees are kept: the base class tree, filled from param.cgi list and update replies
 * through HandleParamResponseLines and ReceivedParameterValue, and a separate _spiParameters tree,
 * filled on demand from /api/param.cgi replies through HandleSpiParamResponseLines. Every request
 * this class builds goes through HttpGetRequest on one lazily created HTTP client. GetDeviceInfo
 * must succeed once before the System handlers work, because that is where _services is created.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using NetUtils;
using Obnenex;
using DeviceIO;

namespace GARTETRO
{
	/// <summary>DC device driver</summary>
	public class DcDriver : Driver
	{
		/// <summary>
		/// Returned by Name and used by the constructor to look up the default driver details when
		/// none are passed in.
		/// </summary>
		public const string DriverName = "DC";
		/// <summary>
		/// Stripped from the front of parameter paths both when requests are built and when replies
		/// are parsed, so "root.Network.HostName" and "Network.HostName" end up at the same node of
		/// the parameter tree.
		/// </summary>
		private const string RootPrefix = "root.";

		// Parameter paths
		private const string ParamPath_DeviceName = "Network.HostName";
		/// <summary>
		/// These paths are compared exactly and case-sensitively in UpdateDeviceInfo, after the
		/// root prefix is removed; a reply line whose path matches one of them overwrites the
		/// matching DeviceInfo field.
		/// </summary>
		private const string ParamPath_DeviceBrand = "Brand.Brand";
		private const string ParamPath_DeviceModel = "Brand.ProdShortName";
		private const string ParamPath_ProductType = "Brand.ProdType";
		private const string ParamPath_FirmwareVersion = "Properties.Firmware.Version";
		private const string ParamPath_CurrentIpAddress = "Network.IPAddress";
		private const string ParamPath_CurrentSubnetMask = "Network.SubnetMask";
		private const string ParamPath_CurrentDefaultGateway = "Network.DefaultRouter";
		/// <summary>
		/// The interface name is part of the path, so only the MAC address reported under eth0
		/// reaches DeviceInfo.MacAddress.
		/// </summary>
		private const string ParamPath_MacAddress = "Network.eth0.MACAddress";

		// Patches
		public static bool ForcePositiveAbsolutePanPositions;
		/// <summary>
		/// Both flags are static, so setting one affects every DcDriver instance at once;
		/// PtzAbsoluteMove passes each flag as the second argument of the matching DcSpace position
		/// conversion, and their effect lies entirely in that conversion.
		/// </summary>
		public static bool ForcePositiveAbsoluteTiltPositions;

		// Devices running on HTTP
		private Obnenex.Http.Client _httpClient;

		// Set to true if parameters are initialized
		private bool _parametersInitialized;

		// Device specific services
		private DcServices _services;

		// The current progress
		private int _progress;

		// SPI
		private const string SpiParamPath_VideoInputCount = "VideoInput.Capabilities.EntityCount";
		/// <summary>
		/// Format templates for SPI paths: {0} is the 1-based video input number, {1} a codec name
		/// as the device lists it and {2} the 1-based stream number. For example, formatting the
		/// RTSP port template with 1, "mjpeg" and 2 gives "VideoInput.1.mjpeg.2.Rtsp.Port".
		/// </summary>
		private const string SpiParamPath_VideoInputXCodecList = "VideoInput.{0}.Capabilities.CodecList";
		private const string SpiParamPath_VideoInputXYStreamCount = "VideoInput.{0}.{1}.Capabilities.StreamCount";
		private const string SpiParamPath_VideoInputXYZRtspPort = "VideoInput.{0}.{1}.{2}.Rtsp.Port";
		private const string SpiParamPath_VideoInputXYZRtspIpAddress = "VideoInput.{0}.{1}.{2}.Rtsp.IpAddress";
		private const string SpiParamPath_VideoInputXYZRtspAbsolutePath = "VideoInput.{0}.{1}.{2}.Rtsp.AbsolutePath";
		private const string SpiParamPath_PtzCount = "PTZ.Capabilities.EntityCount";
		/// <summary>
		/// Separate tree for SPI values, created in NewParameters with its root Tag pointing at
		/// this driver, emptied by ResetParameters and disposed in DeleteParameters; it is locked
		/// while reply lines are merged into it.
		/// </summary>
		private Variables _spiParameters;

		/// <summary>
		/// Callback placed in every string parameter definition. It finds the owning driver through
		/// the Tag of the variable's root and re-reads the variable's dotted path with GetParams.
		/// The reply updates the parameter tree as a side effect, so the local results list is
		/// thrown away and only the success flag is returned.
		/// </summary>
		private static bool Read_Param(Obnenex.Variable variable, out Exception catchedException)
		{
			bool result = false;
			catchedException = null;
			DcDriver driver = null;
			// Reaching Root or Tag may throw on a detached variable; any failure leaves driver
			// null, so the read returns false and no exception leaves this method.
			try { driver = variable.Root.Tag as DcDriver; }
			catch (Exception) { }
			if (driver != null)
			{
				List<Obnenex.Variable> values = new List<Obnenex.Variable>();
				// True only when GetParams reports an OK Error; catchedException is passed out
				// unchanged so the caller can see why the read failed.
				if (Error.IsOK(driver.GetParams("Read_Param", new List<string> { variable.GetPath('.') } , values, false, out catchedException)))
					result = true;
			}
			return result;
		}

		/// <summary>
		/// Write counterpart of Read_Param: it wraps the variable's dotted path and the new value
		/// in a one-element list and sends it through WriteParams, which also stores the value into
		/// the tree when the device accepts the request.
		/// </summary>
		private static bool Write_Param(Obnenex.Variable variable, Value value, out Exception catchedException)
		{
			bool result = false;
			catchedException = null;
			DcDriver driver = null;
			try { driver = variable.Root.Tag as DcDriver; }
			catch (Exception) { }
			if (driver != null)
			{
				List<Obnenex.Variable> values = new List<Obnenex.Variable>();
				// The result list is not used further; success is decided only by the Error that
				// WriteParams returns.
				if (Error.IsOK(driver.WriteParams("Write_Param", new List<Obnenex.Variable>
				{
					new Obnenex.Variable(variable.GetPath('.'), value)
				}, values, out catchedException)))
					result = true;
			}
			return result;
		}

		/// <summary>Constructor</summary>
		public DcDriver(Device device, Driver.Details details = null) : base(device, (details != null ? details : Driver.Manager.GetDefaultDriverDetails(DriverName)))
		{
			// Services
			this.SetServices
			(new Driver.Services
				{
					// System
					new Driver.Service("System", new List<Driver.Service.Function>
						{
							new Driver.Service.Function("TestConnection", new TestConnectionCaller(this)),
							new Driver.Service.Function("GetParameters", SystemGetParameters),
							new Driver.Service.Function("SetParameters", SystemSetParameters),
							new Driver.Service.Function("GetAllParameters", SystemGetAllParameters),
							new Driver.Service.Function("FactoryDefaults", SystemFactoryDefaults),
							new Driver.Service.Function("ChangePassword", ChangePassword),
							new Driver.Service.Function("CanBackupToFolder", CanBackupToFolder),
							new Driver.Service.Function("BackupToFolder", BackupToFolder),
							new Driver.Service.Function("RestoreFromFolder", RestoreFromFolder),
							new Driver.Service.Function("CanUpgradeFirmwareFromFile", CanUpgradeFirmwareFromFile),
							new Driver.Service.Function("CanUpgradeFirmwareFromFolder", CanUpgradeFirmwareFromFolder), 
							new Driver.Service.Function("UpgradeFirmwareFromFile", UpgradeFirmwareFromFile),
							new Driver.Service.Function("UpgradeFirmwareFromFolder", UpgradeFirmwareFromFolder),
							new Driver.Service.Function("GetProgress", GetProgress),
						}),
					 // Imaging
					new Driver.Service("Imaging", new List<Driver.Service.Function>
						{
							new Driver.Service.Function("GetVideoInputs", GetVideoInputs),
							new Driver.Service.Function("GetRtspUris", GetVideoRtspUris),
						}),
					// Ptz
					new Driver.Service("Ptz", new List<Driver.Service.Function>
						{
							new Driver.Service.Function("GetCapabilities", PtzGetCapabilities),
							new Driver.Service.Function("ContinuousMove", PtzContinuousMove),
							new Driver.Service.Function("AbsoluteMove", PtzAbsoluteMove),
							new Driver.Service.Function("RelativeMove", PtzRelativeMove),
							new Driver.Service.Function("GetStatus", PtzGetStatus),
							new Driver.Service.Function("GetPanPosition", PtzGetPanPosition),
							new Driver.Service.Function("GetTiltPosition", PtzGetTiltPosition),
							new Driver.Service.Function("GetZoomPosition", PtzGetZoomPosition),
							new Driver.Service.Function("SetPreset", PtzSetPreset),
							new Driver.Service.Function("GotoPreset", PtzGotoPreset),
							new Driver.Service.Function("ClearPreset", PtzClearPreset),
							new Driver.Service.Function("GotoHomePosition", PtzGotoHomePosition),
							new Driver.Service.Function("SetHomePosition", PtzSetHomePosition),
							new Driver.Service.Function("ControlFocus", PtzControlFocus),
							new Driver.Service.Function("ControlIris", PtzControlIris),
						}),
				}
			);
		}

		/// <summary>Get the driver name</summary>
		public override string Name => DriverName;

		/// <summary>Start the driver</summary>
		/// <param name="network">the network interface</param>
		/// <returns>true if successful, otherwise false</returns>
		public override bool Start(Network network)
		{
			// Nothing device-specific happens at start; the HTTP client and the parameter load are
			// both deferred until the first request needs them.
			bool result = false;

			// Start base class
			if (base.Start(network))
			{
				result = true;
			}

			return result;
		}

		/// <summary>Stop the driver</summary>
		public override void Stop()
		{
			// Stop acts only on a started driver, so calling it twice is harmless.
			if (this.IsStarted())
			{
				// Clean up
				_httpClient = null;
				// Dropping the client makes the next GetHttpClient call build a new one from the
				// current Device host, port and credentials; clearing the flag makes the next
				// GetDeviceInfo call load the full parameter set again. _services is not touched,
				// so it outlives a restart.
				_parametersInitialized = false;

				// Stop base class
				base.Stop();
			}
		}

		/// <summary>Get the device info</summary>
		/// <param name="noUpdate">if true, do not update from device, but return the last known device info</param>
		/// <returns>the device info, or null if driver is not opened</returns>
		public override DeviceInfo GetDeviceInfo(bool noUpdate = false)
		{
			// A stopped driver yields null rather than stale info, and the failure is logged as an
			// error.
			if (!IsStarted())
			{
				SystemLog.Error($"DcDriver.GetDeviceInfo: driver is not started");
				return null;
			}

			// Get the info from base class
			DeviceInfo deviceInfo = base.GetDeviceInfo();

			// With noUpdate the cached info is returned without any request and without creating
			// _services.
			if (noUpdate)
			{
				return deviceInfo;
			}

			// Update parameters
			InitializeParameters();

			// Get device info from device
			List<string> pns = new List<string>();
			// Only the brand is fetched here, as a cheap check that the device answers; its reply
			// still flows through ReceivedParameterValue, which writes ManufacturerName into the
			// base device info.
			pns.Add(ParamPath_DeviceBrand);
			List<Variable> values = new List<Variable>();
			// On failure the cached info is still returned, but _services stays null, so the
			// System handlers keep refusing with "Device is Offline" until a later call succeeds.
			if (Error.IsError(GetParams("GetDeviceInfo", pns, values, false)))
			{
				SystemLog.Warning($"DcDriver.GetDeviceInfo: failed to update parameters");
				return deviceInfo;
			}

			// Get device specific services
			if (_services == null)
				_services = new DcServices(this);

			// _services is created only after a successful round trip and only once; later calls
			// reuse it.
			return deviceInfo;
		}

		/// <summary>Update device info from parameter</summary>
		private void UpdateDeviceInfo(string parameterName, string parameterValue)
		{
			// Called for every value received from the device. Unknown paths fall through all
			// branches and change nothing. For example, the reply line "root.Network.IPAddress=x"
			// is cut down to the path "Network.IPAddress" before it gets here and sets
			// ActualIpAddress to "x".
			if (parameterName == ParamPath_DeviceName)
				base.GetDeviceInfo().FriendlyName = parameterValue;
			else if (parameterName == ParamPath_DeviceBrand)
				base.GetDeviceInfo().ManufacturerName = parameterValue;
			else if (parameterName == ParamPath_DeviceModel)
				base.GetDeviceInfo().ModelName = parameterValue;
			else if (parameterName == ParamPath_ProductType)
				base.GetDeviceInfo().Description = parameterValue;
			else if (parameterName == ParamPath_FirmwareVersion)
				base.GetDeviceInfo().FirmwareVersion = parameterValue;
			else if (parameterName == ParamPath_CurrentIpAddress)
				base.GetDeviceInfo().ActualIpAddress = parameterValue;
			else if (parameterName == ParamPath_CurrentSubnetMask)
				base.GetDeviceInfo().ActualSubnetMask = parameterValue;
			else if (parameterName == ParamPath_CurrentDefaultGateway)
				base.GetDeviceInfo().ActualDefaultGateway = parameterValue;
			else if (parameterName == ParamPath_MacAddress)
				base.GetDeviceInfo().MacAddress = parameterValue;
		}

		#region Parameters ---------------------------------------------------------------------------

		/// <summary>Factory for creating parameter definitions</summary>
		/// <param name="parameterPath">A parameter path</param>
		/// <returns>A new parameter definition</returns>
		protected override Obnenex.Variable.Definition NewDefinition(string parameterPath)
		{
			// The path is ignored: every parameter gets a string definition wired to Read_Param
			// and Write_Param, so values are stored as text and converted only when read.
			return new Obnenex.Variable.StringDefinition(Read_Param, Write_Param, 0);
		}

		/// <summary>Read parameters from device</summary>
		protected override Error ReadParameters(List<string> parameterPaths, bool includeDefinitions, List<Obnenex.Variable> results)
		{
			// Base class hook for parameter reads; routed through GetParams with a fixed caller
			// name used in log lines.
			return GetParams("ReadParameters", parameterPaths, results, includeDefinitions);
		}

		/// <summary>Write parameters to device</summary>
		protected override Error WriteParameters(List<Obnenex.Variable> parameters, List<Obnenex.Variable> results)
		{
			// Base class hook for parameter writes; routed through WriteParams, which echoes the
			// written values back into the tree.
			return WriteParams("WriteParameters", parameters, results);
		}

		/// <summary>Initialize parameters</summary>
		private void InitializeParameters()
		{
			// The flag is set before the request is sent, so a failed full load is not retried on
			// later calls; only Stop clears it again.
			if (_parametersInitialized)
				return;
			_parametersInitialized = true;

			// The lone "*" is reduced to an empty path by GetParamsRequest, which then sends a
			// list request with no group, asking the device for all its parameters.
			List<string> pns = new List<string>() { "*" };
			List<Obnenex.Variable> values = new List<Obnenex.Variable>();
			// The replies are merged into the parameter tree by HandleParamResponseLines; the
			// values list itself is not used afterwards.
			Error error = GetParams("InitializeParameters", pns, values, false);
			if (Error.IsError(error))
			{
				// The failure is only logged; GetDeviceInfo goes on to its own brand request
				// either way.
				SystemLog.Warning($"{this}.InitializeParameters: error {error}");
				return;
			}
		}

		/// <summary>Get a list of parameter values from device</summary>
		/// <param name="caller">The caller for logging purpose</param>
		/// <param name="paramNames">List of parameter paths to request, the wildcard suffix is honored</param>
		/// <param name="results">A list in which results will be put</param>
		/// <param name="includeDefinitions">If true, include parameter definitions with the results</param>
		/// <returns>An error object that may be null</returns>
		private Error GetParams(string caller, List<string> paramNames, List<Obnenex.Variable> results, bool includeDefinitions)
		{
			// Convenience overload for callers that only need the Error; the exception detail is
			// discarded.
			Exception catchedException;
			return GetParams(caller, paramNames, results, includeDefinitions, out catchedException);
		}

		/// <summary>Get a list of parameter values from device</summary>
		/// <param name="caller">The caller for logging purpose</param>
		/// <param name="paramNames">List of parameter paths to request, the wildcard suffix is honored</param>
		/// <param name="results">A list in which results will be put</param>
		/// <param name="includeDefinitions">If true, include parameter definitions with the results</param>
		/// <param name="catchedException">Set to an exception if anything went wrong</param>
		/// <returns>An error object that may be null</returns>
		private Error GetParams(string caller, List<string> paramNames, List<Obnenex.Variable> results, bool includeDefinitions, out Exception catchedException)
		{
			// Create a request and call
			GetParamsRequest request = new GetParamsRequest(this, caller, paramNames, includeDefinitions);

			// Return result
			return request.GetResponse(results, out catchedException);
		}

		/// <summary>Set a list of parameter values to device</summary>
		/// <param name="caller">The caller for logging purpose</param>
		/// <param name="parameters">List of parameters to set</param>
		/// <param name="results">A list in which results will be put</param>
		/// <returns>An error object that may be null</returns>
		private Error WriteParams(string caller, List<Obnenex.Variable> parameters, List<Obnenex.Variable> results)
		{
			// Convenience overload that discards the exception and returns only the Error.
			Exception catchedException;
			return WriteParams(caller, parameters, results, out catchedException);
		}

		/// <summary>Set a list of parameter values to device</summary>
		/// <param name="parameters">List of parameters to set</param>
		/// <param name="results">A list in which results will be put</param>
		/// <param name="catchedException">Set to an exception if anything went wrong</param>
		/// <returns>An error object that may be null</returns>
		private Error WriteParams(string caller, List<Obnenex.Variable> parameters, List<Obnenex.Variable> results, out Exception catchedException)
		{
			// Set up front so every early return leaves the out parameter defined.
			catchedException = null;

			// A null or empty list is rejected before any request is built or sent.
			if (parameters == null || parameters.Count == 0)
				return new Error(Error.Codes.Other, "Invalid arguments");

			// Build request header from parameter list
			StringBuilder requestBuilder = new StringBuilder();
			// Each parameter is appended as "&path=value" with the value URI-escaped; for example
			// Network.HostName with the value "cam 1" adds "&Network.HostName=cam%201".
			requestBuilder.Append("/cgi-bin/admin/param.cgi?action=update");
			foreach (Obnenex.Variable p in parameters)
			{
				// A parameter whose value cannot be read or cast to a string is silently left out
				// of the request while the others are still sent.
				try
				{
					// A null string value is sent as an empty value rather than being skipped.
					requestBuilder.AppendFormat("&{0}={1}", p.GetPath('.'), Uri.EscapeDataString(p.Value.CastToString().Value ?? string.Empty));
				}
				catch { }
			}

			// Send request, and handle response
			HttpGetRequest request = new HttpGetRequest(this, caller, GetHttpClient(), requestBuilder.ToString());
			// The reply body is ignored; only an exception counts as failure here.
			request.GetResponse(out catchedException);
			// The exception is turned into an Error, and the tree is left untouched because the
			// device may not have applied the update.
			if (catchedException != null)
				return Error.GetExceptionError(catchedException);

			// Parameters are now set, update them
			ReceivedParameterValues(parameters, results);

			// A null Error is the success result here; by now the sent values have been copied
			// into the parameter tree and into results without being read back from the device.
			return null;
		}

		/// <summary>Handle raw parameter response lines from device</summary>
		private Error HandleParamResponseLines(List<string> responseLines, List<Obnenex.Variable> results, bool includeDefinitions)
		{
			// Null or empty replies return early without taking the lock.
			if (responseLines == null || responseLines.Count == 0)
				return null;

			// Lock while updating parameters
			Parameters.Lock($"{this}.HandleParamResponseLines");

			// One try covers the whole loop, so an exception on one line skips the remaining lines
			// as well; because the catch handles it, control still reaches Release below.
			try
			{
				// Parse device response, update parameters and fill results list
				foreach (string rsp in responseLines)
				{
					// Trimming removes line-end characters and padding so that the path comparison
					// in UpdateDeviceInfo is exact.
					string trimmedRsp = rsp.Trim();

					// Find name/value
					int equalsIdx = trimmedRsp.IndexOf('=');
					// Lines without '=' carry no name/value pair and are logged and skipped.
					if (equalsIdx < 0)
					{
						// Logged as a warning because it points to an unexpected reply format, not
						// a transport problem.
						SystemLog.Warning($"DcDriver.HandleParamResponseLines: invalid response \"{trimmedRsp}\"");
						continue;
					}

					// Split it
					string parameterPath = trimmedRsp.Substring(0, equalsIdx);

					// Remove root prefix if any
					if (parameterPath.StartsWith(RootPrefix))
						parameterPath = parameterPath.Substring(RootPrefix.Length);

					// Get value
					equalsIdx++;
					// The value is everything after the first '=', so values containing '=' stay
					// whole: "root.Brand.Brand=A=B" becomes the path "Brand.Brand" with the value
					// "A=B".
					string valueString = trimmedRsp.Substring(equalsIdx, trimmedRsp.Length - equalsIdx);

					// Set it as parameter value, add to list
					ReceivedParameterValue(parameterPath, valueString, results, includeDefinitions);
				}
			}
			catch (Exception exc)
			{
				// Logged at debug level only; the caller is not told that part of the reply was
				// dropped.
				SystemLog.Debug($"{this}.HandleParamResponseLines: exception: {exc.Message}");
			}

			// Update parameters done
			Parameters.Release();

			// Returns null even when lines were skipped or an exception cut the loop short, so a
			// caller cannot tell a partial parse from a full one.
			return null;
		}

		/// <summary>Got a new action or changed parameters</summary>
		/// <param name="parameters">Updated parameters</param>
		/// <param name="results">A list to return action results to, may be null</param>
		private void ReceivedParameterValues(List<Obnenex.Variable> parameters, List<Obnenex.Variable> results = null)
		{
			// A null list is accepted and does nothing.
			if (parameters == null)
				return;
			foreach (Obnenex.Variable p in parameters)
			{
				// Variables without a value are skipped; the others are cast to a string so they
				// are stored the same way as values parsed from device replies.
				if (p.HasValue())
					ReceivedParameterValue(p.GetPath('.'), p.Value.CastToString().Value, results);
			}
		}

		/// <summary>Add/update a single parameter without dot path</summary>
		/// <param name="paramPath">A path with dots</param>
		/// <param name="valueString">The value to assign</param>
		/// <param name="results">A list to return action results to, may be null</param>
		/// <param name="includeDefinitions">If true, include parameter definitions with the results</param>
		private void ReceivedParameterValue(string paramPath, string valueString, List<Obnenex.Variable> results = null, bool includeDefinitions = false)
		{
			// Lock while updating parameters
			Parameters.Lock($"{this}.ReceivedParameterValue");

			// Any failure while building or storing the value is logged and swallowed so that
			// Release below is still reached.
			try
			{
				// Create parameter definition, assign new value and add to parameters
				var definition = NewDefinition(paramPath);
				// A new definition is made for each value, and the text is assigned through it, so
				// the stored value has the same string type as everything else in the tree.
				var value = definition.NewValue().Assign(valueString);
				// Hands the value and its definition to the base tree under the dotted path.
				AddParameter(paramPath, value, definition);

				// Add to results list
				if (results != null)
					results.Add(new Obnenex.Variable(paramPath, value, (includeDefinitions ? definition : null)));

				// Update
				UpdateDeviceInfo(paramPath, valueString);
			}
			catch (Exception exc)
			{
				// Only logged at debug level; the value is neither stored nor added to results.
				SystemLog.Debug($"{this}.ReceivedParameterValue: exception: {exc.Message}");
			}

			// Update parameters done
			Parameters.Release();
		}

		#endregion

		#region Services -----------------------------------------------------------------------------------

		// System
		Response SystemFactoryDefaults(Command command)
		{
			// The Log gathers messages that travel back to the caller inside the response.
			using (Log log = new Log())
			{
				// _services exists only after a successful GetDeviceInfo, so a started driver
				// whose device has never answered is refused as well.
				if (!IsStarted() || (_services == null))
				{
					string reason = "Device is Offline";
					SystemLog.Warning($"{this}.SystemFactoryDefaults: Refused: {reason}");
					return NewResponse(command, (int)Error.Codes.Other, reason);
				}
				SystemFactoryDefaultsCommand systemFactoryDefaultsCommand = command as SystemFactoryDefaultsCommand;
				if (systemFactoryDefaultsCommand == null)
				{
					string reason = "Invalid command";
					SystemLog.Warning($"{this}.SystemFactoryDefaults: Refused: {reason}");
					return NewResponse(command, (int)Error.Codes.Other, reason);
				}

				// Passed through to the device services, which decide what "keeping network
				// settings" means on the device.
				bool keepNetworkSettings = systemFactoryDefaultsCommand.KeepNetworkSettings;
				Error error;
				// Any exception from the services is turned into an HttpError that carries the
				// exception, so the caller always gets a response object.
				try
				{
					error = _services.FactoryDefaults(keepNetworkSettings, log);
				}
				catch (Exception exc) { error = new Error(Error.Codes.HttpError, null, exc); }
				// A null Error from the services yields a success response that still carries the
				// collected log.
				return NewResponse(command, error, log);
			}
		}

		/// <summary>
		/// Same guard and error pattern as SystemFactoryDefaults, except that refusals are also
		/// written to the per-command log so the caller sees them in the response.
		/// </summary>
		Response ChangePassword(Command command)
		{
			using (Log log = new Log())
			{
				if (!IsStarted() || (_services == null))
				{
					string reason = "Device is Offline";
					string message = $"{this}.ChangePassword: Refused: {reason}";
					SystemLog.Warning(message);
					log.Warning(message);
					return NewResponse(command, (int)Error.Codes.Other, reason, log);
				}

				SystemChangePasswordCommand systemChangePasswordCommand = command as SystemChangePasswordCommand;
				if (systemChangePasswordCommand == null)
				{
					string reason = "Invalid command";
					string message = $"{this}.ChangePassword: Refused: {reason}";
					SystemLog.Warning(message);
					log.Warning(message);
					return NewResponse(command, (int)Error.Codes.Other, reason, log);
				}
				// The new password is handed to the services as it is; no message in this method
				// includes it.
				string newPassword = systemChangePasswordCommand.NewPassword;

				Error error;
				try
				{
					// The services receive the log so their progress messages reach the caller
					// too.
					error = _services.ChangePassword(newPassword, log);
				}
				catch (Exception exc) { error = new Error(Error.Codes.HttpError, null, exc); }
				return NewResponse(command, error, log);
			}
		}

		/// <summary>
		/// A quick capability check: it uses no per-command Log, and its answer is a plain boolean
		/// response.
		/// </summary>
		Response CanBackupToFolder(Command command)
		{
			if (!IsStarted() || (_services == null))
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.CanBackupToFolder: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			SystemCanBackupToFolderCommand systemCanBackupToFolderCommand = command as SystemCanBackupToFolderCommand;
			if (systemCanBackupToFolderCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.CanBackupToFolder: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}

			string folder = systemCanBackupToFolderCommand.Folder;

			bool result = false;
			try
			{
				// An exception from the services counts as "cannot back up" instead of producing
				// an error response.
				result = _services.CanBackupToFolder(folder);
			}
			catch (Exception) { }
			// On success the answer comes back as a typed response rather than through
			// NewResponse.
			return new SystemCanBackupToFolderResponse(result);
		}

		/// <summary>
		/// Same guard pattern as ChangePassword; the folder path is passed to the services
		/// unchanged.
		/// </summary>
		Response BackupToFolder(Command command)
		{
			using (Log log = new Log())
			{
				if (!IsStarted() || (_services == null))
				{
					string reason = "Device is Offline";
					string message = $"{this}.BackupToFolder: Refused: {reason}";
					SystemLog.Warning(message);
					log.Warning(message);
					return NewResponse(command, (int)Error.Codes.Other, reason, log);
				}
				SystemBackupToFolderCommand systemBackupToFolderCommand = command as SystemBackupToFolderCommand;
				if (systemBackupToFolderCommand == null)
				{
					string reason = "Invalid command";
					string message = $"{this}.BackupToFolder: Refused: {reason}";
					SystemLog.Warning(message);
					log.Warning(message);
					return NewResponse(command, (int)Error.Codes.Other, reason, log);
				}
				string folder = systemBackupToFolderCommand.Folder;

				Error error;
				try
				{
					error = _services.BackupToFolder(folder, log);
				}
				catch (Exception exc) { error = new Error(Error.Codes.HttpError, null, exc); }
				return NewResponse(command, error, log);
			}
		}

		/// <summary>
		/// Both keep flags are read from the command and forwarded together with the folder, so the
		/// services decide which settings survive the restore.
		/// </summary>
		Response RestoreFromFolder(Command command)
		{
			using (Log log = new Log())
			{
				if (!IsStarted() || (_services == null))
				{
					string reason = "Device is Offline";
					string message = $"{this}.RestoreFromFolder: Refused: {reason}";
					SystemLog.Warning(message);
					log.Warning(message);
					return NewResponse(command, (int)Error.Codes.Other, reason, log);
				}
				SystemRestoreFromFolderCommand systemRestoreFromFolderCommand = command as SystemRestoreFromFolderCommand;
				if (systemRestoreFromFolderCommand == null)
				{
					string reason = "Invalid command";
					string message = $"{this}.RestoreFromFolder: Refused: {reason}";
					SystemLog.Warning(message);
					log.Warning(message);
					return NewResponse(command, (int)Error.Codes.Other, reason, log);
				}
				string folder = systemRestoreFromFolderCommand.Folder;
				bool keepNetworkSettings = systemRestoreFromFolderCommand.KeepNetworkSettings;
				bool keepSslCertificates = systemRestoreFromFolderCommand.KeepSslCertificates;

				Error error;
				try
				{
					error = _services.RestoreFromFolder(folder, keepNetworkSettings, keepSslCertificates, log);
				}
				catch (Exception exc) { error = new Error(Error.Codes.HttpError, null, exc); }
				return NewResponse(command, error, log);
			}
		}

		/// <summary>
		/// After the guards, the answer is false for any file name, in line with
		/// UpgradeFirmwareFromFile refusing every well-formed request.
		/// </summary>
		Response CanUpgradeFirmwareFromFile(Command command)
		{
			if (!IsStarted() || (_services == null))
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.CanUpgradeFirmwareFromFile: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			SystemCanUpgradeFirmwareFromFileCommand systemCanUpgradeFirmwareFromFileCommand = command as SystemCanUpgradeFirmwareFromFileCommand;
			if (systemCanUpgradeFirmwareFromFileCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.CanUpgradeFirmwareFromFile: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}

			string filename = systemCanUpgradeFirmwareFromFileCommand.Filename;
			return new SystemCanUpgradeFirmwareFromFileResponse(false);
		}

		/// <summary>
		/// After the guards, the answer is true for any folder; the folder itself is not inspected
		/// here.
		/// </summary>
		Response CanUpgradeFirmwareFromFolder(Command command)
		{
			if (!IsStarted() || (_services == null))
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.CanUpgradeFirmwareFromFolder: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			SystemCanUpgradeFirmwareFromFolderCommand systemCanUpgradeFirmwareFromFolderCommand = command as SystemCanUpgradeFirmwareFromFolderCommand;
			if (systemCanUpgradeFirmwareFromFolderCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.CanUpgradeFirmwareFromFolder: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}

			string folder = systemCanUpgradeFirmwareFromFolderCommand.Folder;
			return new SystemCanUpgradeFirmwareFromFolderResponse(true);
		}

		/// <summary>
		/// Goes through the same guards as the other upgrade handler, so a stopped driver or a
		/// wrong command type gets its specific reason before the general refusal.
		/// </summary>
		Response UpgradeFirmwareFromFile(Command command)
		{
			using (Log log = new Log())
			{
				string reason;
				string message;
				if (!IsStarted() || (_services == null))
				{
					reason = "Device is Offline";
					message = $"{this}.UpgradeFirmwareFromFile: Refused: {reason}";
					SystemLog.Warning(message);
					log.Warning(message);
					return NewResponse(command, (int)Error.Codes.Other, reason, log);
				}
				SystemUpgradeFirmwareFromFileCommand systemUpgradeFirmwareFromFileCommand = command as SystemUpgradeFirmwareFromFileCommand;
				if (systemUpgradeFirmwareFromFileCommand == null)
				{
					reason = "Invalid command";
					message = $"{this}.UpgradeFirmwareFromFile: Refused: {reason}";
					SystemLog.Warning(message);
					log.Warning(message);
					return NewResponse(command, (int)Error.Codes.Other, reason, log);
				}

				string filename = systemUpgradeFirmwareFromFileCommand.Filename;
				// Every well-formed request ends with this refusal, so firmware can only be
				// upgraded through UpgradeFirmwareFromFolder.
				reason = "Upgrade firmware from file is not supported";
				message = $"{this}.UpgradeFirmwareFromFile: Refused: {reason}";
				SystemLog.Warning(message);
				log.Warning(message);
				return NewResponse(command, (int)Error.Codes.Other, reason, log);
			}
		}

		/// <summary>
		/// The only firmware upgrade path; progress is published through SetProgress while the
		/// services run.
		/// </summary>
		Response UpgradeFirmwareFromFolder(Command command)
		{
			using (Log log = new Log())
			{
				if (!IsStarted() || (_services == null))
				{
					string reason = "Device is Offline";
					string message = $"{this}.UpgradeFirmwareFromFolder: Refused: {reason}";
					SystemLog.Warning(message);
					log.Warning(message);
					return NewResponse(command, (int)Error.Codes.Other, reason, log);
				}
				SystemUpgradeFirmwareFromFolderCommand systemUpgradeFirmwareFromFolderCommand = command as SystemUpgradeFirmwareFromFolderCommand;
				if (systemUpgradeFirmwareFromFolderCommand == null)
				{
					string reason = "Invalid command";
					string message = $"{this}.UpgradeFirmwareFromFolder: Refused: {reason}";
					SystemLog.Warning(message);
					log.Warning(message);
					return NewResponse(command, (int)Error.Codes.Other, reason, log);
				}

				string folder = systemUpgradeFirmwareFromFolderCommand.Folder;
				Error error;
				try
				{
					// The delegate is installed before the upgrade starts so the services can push
					// progress into _progress, where GetProgress can read it during the upgrade.
					_services.SetProgressDelegate(SetProgress);
					error = _services.UpgradeFirmwareFromFolder(folder, log);
				}
				catch (Exception exc)
				{
					error = new Error(Error.Codes.HttpError, null, exc);
				}
				finally
				{
					// The finally block removes the delegate even when the upgrade throws, and
					// clears the firmware version so the value from before the upgrade is no
					// longer reported as current.
					_services.SetProgressDelegate(null);
					base.GetDeviceInfo().FirmwareVersion = null;
				}
				return NewResponse(command, error, log);
			}
		}

		/// <summary>
		/// Returns the last stored value without checking whether the driver is started or an
		/// upgrade is running.
		/// </summary>
		Response GetProgress(Command command)
		{
			return new SystemGetProgressResponse(_progress);
		}

		/// <summary>
		/// Passed to the services as the progress delegate and detached again when the upgrade
		/// ends.
		/// </summary>
		private void SetProgress(int progress)
		{
			_progress = progress;
		}

		/// <summary>
		/// Builds the video input inventory from SPI values read on demand. Inputs are numbered
		/// from 1 to the input count, each input's codec list is split on commas, and each codec
		/// gets streams named "1" to its stream count. For example, a count of 1, the codec list
		/// "a,b" and stream counts 2 and 0 give input "1" with encoder a (streams "1" and "2") and
		/// encoder b (null streams).
		/// </summary>
		Response GetVideoInputs(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.GetVideoInputs: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (!(command is ImagingGetVideoInputsCommand))
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.GetVideoInputs: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}

			List<VideoInput> videoInputs = null;
			// A missing or unparsable count falls back to 0, which leaves videoInputs null rather
			// than an empty list.
			int count = SpiParamIntValue(SpiParamPath_VideoInputCount, 0, true);
			if (count > 0)
			{
				videoInputs = new List<VideoInput>();
				for (int i = 1; i <= count; i++)
				{
					// The 1-based loop index doubles as the input token and as the {0} part of the
					// SPI paths, so the two stay in step.
					string token = i.ToString();
					List<VideoInput.Encoder> encoders = null;
					// An input without a codec list is still added, with null encoders.
					string codecString = SpiParamStringValue(string.Format(SpiParamPath_VideoInputXCodecList, i), null, true);
					if (!string.IsNullOrEmpty(codecString))
					{
						encoders = new List<VideoInput.Encoder>();
						// The split does not trim, so "a, b" yields the codec " b", and that
						// leading space also ends up in the stream count path.
						string[] codecs = codecString.Split(',');
						foreach (string codec in codecs)
						{
							List<VideoInput.Stream> videoStreams = null;
							// The codec name is used exactly as the device listed it in the {1}
							// position of the path.
							int videoStreamCount = SpiParamIntValue(string.Format(SpiParamPath_VideoInputXYStreamCount, i, codec), 0, true);
							if (videoStreamCount > 0)
							{
								videoStreams = new List<VideoInput.Stream>();
								for (int j = 1; j <= videoStreamCount; j++)
								{
									VideoInput.Stream videoStream = new VideoInput.Stream(j.ToString());
									videoStreams.Add(videoStream);
								}
							}
							// A codec with no streams still gets an encoder, with a null stream
							// list.
							VideoInput.Encoder encoder = new VideoInput.Encoder(codec, videoStreams);
							encoders.Add(encoder);
						}
					}
					VideoInput videoInput = new VideoInput(token, encoders);
					videoInputs.Add(videoInput);
				}
			}
			return new ImagingGetVideoInputsResponse(videoInputs);
		}

		/// <summary>
		/// Builds one RTSP URI per selected input, codec and stream, using device-reported host,
		/// port and path where they exist and defaults where they do not.
		/// </summary>
		Response GetVideoRtspUris(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.GetVideoRtspUris: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (!(command is ImagingGetRtspUrisCommand))
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.GetVideoRtspUris: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			ImagingGetRtspUrisCommand imagingGetRtspUrisCommand = command as ImagingGetRtspUrisCommand;
			// A positive number selects that single input; 0 or a negative number selects every
			// input from 1 to the device's input count.
			int videoInput = imagingGetRtspUrisCommand.VideoInput;
			// A null codec list means all codecs; otherwise codecs are matched case-insensitively
			// against the device's list.
			List<string> codecs = imagingGetRtspUrisCommand.Codecs;

			List<int> videoInputs = new List<int>();
			if (videoInput > 0)
			{
				videoInputs.Add(videoInput);
			}
			else
			{
				// A missing count falls back to 0, which selects no inputs and gives an empty URI
				// list.
				int count = SpiParamIntValue(SpiParamPath_VideoInputCount, 0, true);
				for (int i = 1; i <= count; i++) { videoInputs.Add(i); };
			}

			List<string> rtspUris = new List<string>();
			foreach (int vi in videoInputs)
			{
				string codecString = SpiParamStringValue(string.Format(SpiParamPath_VideoInputXCodecList, vi), null, true);
				if (!string.IsNullOrEmpty(codecString))
				{
					string[] deviceCodecs = codecString.Split(',');
					for (int ci = 0; ci < deviceCodecs.Length; ++ci)
					{
						string codec = deviceCodecs[ci];
						// Both sides are lower-cased, so a requested "H264" matches a device codec
						// "h264".
						if ((codecs == null) || (codecs.Find(x => codec.ToLower() == x.ToLower()) != null))
						{
							int videoStreamCount = SpiParamIntValue(string.Format(SpiParamPath_VideoInputXYStreamCount, vi, codec), 0, true);
							for (int i = 1; i <= videoStreamCount; i++)
							{
								// The default -1 leaves the port out of the URI, and so does a
								// reported 0.
								int port = SpiParamIntValue(string.Format(SpiParamPath_VideoInputXYZRtspPort, vi, codec, i), -1, true);
								string ipAddress = SpiParamStringValue(string.Format(SpiParamPath_VideoInputXYZRtspIpAddress, vi, codec, i), null, true);
								string absolutePath = SpiParamStringValue(string.Format(SpiParamPath_VideoInputXYZRtspAbsolutePath, vi, codec, i), null, true);
								StringBuilder uriBuilder = new StringBuilder();
								uriBuilder.Append("rtsp://");
								// The device-reported address wins; the configured Device address
								// is only the fallback.
								if (!string.IsNullOrEmpty(ipAddress))
									uriBuilder.Append(ipAddress);
								else
									uriBuilder.Append(Device.IPAddress.ToString());
								if (port > 0)
									uriBuilder.AppendFormat(":{0}", port);
								if (!string.IsNullOrEmpty(absolutePath))
								{
									if (!absolutePath.StartsWith("/"))
										absolutePath = "/" + absolutePath;
									uriBuilder.Append(absolutePath);
								}
								else
									uriBuilder.AppendFormat("/VideoInput/{0}/{1}/{2}", vi, codec, i);
								// The URIs keep the loop order: input, then device codec order,
								// then stream number.
								rtspUris.Add(uriBuilder.ToString());
							}
						}
					}
				}
			}
			return new ImagingGetRtspUrisResponse(rtspUris);
		}

		/// <summary>Handle the PtzGetCapabilitiesCommand</summary>
		Response PtzGetCapabilities(Command command)
		{
			// A started driver is needed because the PTZ count is read from the device when it is
			// not yet cached.
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzGetCapabilities: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (!(command is PtzGetCapabilitiesCommand))
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzGetCapabilities: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}

			PtzCapabilities capabilities = new PtzCapabilities();
			// PTZ counts as supported only when the device reports at least one PTZ entity; a
			// missing value falls back to 0, which means unsupported.
			bool supported = (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) > 0);
			capabilities.Supported = supported;
			// Each capability also requires HasService to report the named Ptz function, so the
			// answer follows the service table as well as the device.
			capabilities.ContinuousMoveSupported = supported && HasService("Ptz", "ContinuousMove");
			capabilities.AbsoluteMoveSupported = supported && HasService("Ptz", "AbsoluteMove");
			capabilities.RelativeMoveSupported = supported && HasService("Ptz", "RelativeMove");
			capabilities.GetStatusSupported = supported && HasService("Ptz", "GetStatus");
			capabilities.GetPanPositionSupported = supported && HasService("Ptz", "GetPanPosition");
			capabilities.GetTiltPositionSupported = supported && HasService("Ptz", "GetTiltPosition");
			capabilities.GetZoomPositionSupported = supported && HasService("Ptz", "GetZoomPosition");
			capabilities.PresetsSupported = supported && HasService("Ptz", "GotoPreset");
			capabilities.HomePositionSupported = supported && HasService("Ptz", "GotoHomePosition");
			capabilities.FocusSupported = supported && HasService("Ptz", "ControlFocus");
			capabilities.IrisSupported = supported && HasService("Ptz", "ControlIris");
			capabilities.AuxSupported = supported && HasService("Ptz", "ControlAux");

			// The capability set is always returned, even when PTZ is unsupported, with every flag
			// false in that case.
			return new PtzGetCapabilitiesResponse(capabilities);
		}

		/// <summary>
		/// Sends pan and tilt speeds together in one request and zoom speed in a second one; if the
		/// pan/tilt request fails, the zoom request is not sent and that failure is returned.
		/// </summary>
		Response PtzContinuousMove(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzContinuousMove: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			PtzContinuousMoveCommand ptzContinuousMoveCommand = command as PtzContinuousMoveCommand;
			if (ptzContinuousMoveCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzContinuousMove: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			// The PTZ count is fetched and cached on first use; 0, including a missing or
			// unreadable value, refuses the command.
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzContinuousMove: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}

			// Check if there are the parameters to proceed with PTZ control
			if (ptzContinuousMoveCommand.Speed.HasPanTilt)
			{
				// Each generic speed goes through its DcSpace conversion and is then truncated
				// toward zero by the int cast, so a converted 37.8 is sent as 37; an axis that is
				// not given is sent as 0.
				int rpan = ptzContinuousMoveCommand.Speed.PanTilt.HasX ? (int)DcSpace.Pan.Speed.ConvertFromGeneric(ptzContinuousMoveCommand.Speed.PanTilt.X) : 0;
				int rtilt = ptzContinuousMoveCommand.Speed.PanTilt.HasY ? (int)DcSpace.Tilt.Speed.ConvertFromGeneric(ptzContinuousMoveCommand.Speed.PanTilt.Y) : 0;
				Response result = HttpGet(command, "PtzContinuousPanTiltMove",
					string.Format("/cgi-bin/com/ptz.cgi?continuouspantiltmove={0}",
					string.Format("{0},{1}", rpan, rtilt)));
				// The HttpGet helper returns null on success and a ready error response on
				// failure.
				if (result != null)
					return result;
			}
			if (ptzContinuousMoveCommand.Speed.HasZoom)
			{
				// Zoom.X is read without a HasX check, unlike the pan and tilt values.
				int rzoom = (int)DcSpace.Zoom.Speed.ConvertFromGeneric(ptzContinuousMoveCommand.Speed.Zoom.X);
				Response result = HttpGet(command, "PtzContinuousZoomMove",
					string.Format("/cgi-bin/com/ptz.cgi?continuouszoommove={0}", rzoom));
				if (result != null)
					return result;
			}
			// Reached only when every request that was sent succeeded, or when no axis was present
			// at all.
			return NewOkResponse(command);
		}

		/// <summary>
		/// Builds one request from up to three axis parts joined by '&amp;'. Pan and tilt are
		/// written with two decimals and zoom with none, in the invariant culture so the decimal
		/// separator is always '.'; converted values 12.5, -5 and 2500.4 give
		/// "pan=12.50&amp;tilt=-5.00&amp;zoom=2500".
		/// </summary>
		Response PtzAbsoluteMove(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzAbsoluteMove: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			PtzAbsoluteMoveCommand ptzAbsoluteMoveCommand = command as PtzAbsoluteMoveCommand;
			if (ptzAbsoluteMoveCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzAbsoluteMove: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzAbsoluteMove: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}

			// Get request
			string uri = "";
			// Pan is sent only when the pan/tilt vector exists and has an X value; a missing axis
			// is left out rather than sent as 0.
			if (ptzAbsoluteMoveCommand.Position.HasPanTilt && ptzAbsoluteMoveCommand.Position.PanTilt.HasX)
			{
				double pan = 0.0;
				// The static patch flag goes into the conversion, so its effect depends on
				// DcSpace.
				pan = DcSpace.Pan.Position.ConvertFromGeneric(ptzAbsoluteMoveCommand.Position.PanTilt.X, ForcePositiveAbsolutePanPositions);
				if (uri.Length > 0)
					uri += "&";
				uri += string.Format("pan={0}", pan.ToString("F2", CultureInfo.InvariantCulture));
			}
			// Tilt is handled independently of pan, so a tilt-only move is possible.
			if (ptzAbsoluteMoveCommand.Position.HasPanTilt && ptzAbsoluteMoveCommand.Position.PanTilt.HasY)
			{
				double tilt = 0.0;
				tilt = DcSpace.Tilt.Position.ConvertFromGeneric(ptzAbsoluteMoveCommand.Position.PanTilt.Y, ForcePositiveAbsoluteTiltPositions);
				if (uri.Length > 0)
					uri += "&";
				uri += string.Format("tilt={0}", tilt.ToString("F2", CultureInfo.InvariantCulture));
			}
			if (ptzAbsoluteMoveCommand.Position.HasZoom)
			{
				double zoom = 0.0;
				// Zoom.X is read without a HasX check, unlike pan and tilt.
				zoom = DcSpace.Zoom.Position.ConvertFromGeneric(ptzAbsoluteMoveCommand.Position.Zoom.X);
				if (uri.Length > 0)
					uri += "&";
				uri += string.Format("zoom={0}", zoom.ToString("F0", CultureInfo.InvariantCulture));
			}
			// With no axis present the request is sent with an empty query.
			uri = string.Format("/cgi-bin/com/ptz.cgi?{0}", uri);

			// Get response
			Exception catchedException;
			// The reply text is not inspected; only an exception or a null reply count as failure.
			List<string> response = HttpGet("PtzAbsoluteMove", uri, out catchedException);
			if (catchedException != null)
			{
				string reason = $"Exception: {catchedException.Message}";
				// The exception message becomes the reason, with the HttpError code.
				return command.NewResponse((int)Error.Codes.HttpError, reason);
			}
			else if (response == null)
			{
				string reason = "No response";
				// A null reply gets its own NoResponse code so callers can tell it apart from
				// transport errors.
				return command.NewResponse((int)Error.Codes.NoResponse, reason);
			}
			return NewOkResponse(command);
		}

		/// <summary>
		/// Same structure as PtzAbsoluteMove but with rpan, rtilt and rzoom and the DcSpace
		/// translation conversions; the force-positive flags do not apply here.
		/// </summary>
		Response PtzRelativeMove(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzRelativeMove: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			PtzRelativeMoveCommand ptzRelativeMoveCommand = command as PtzRelativeMoveCommand;
			if (ptzRelativeMoveCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzRelativeMove: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzRelativeMove: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}

			string uri = "";
			if (ptzRelativeMoveCommand.Position.HasPanTilt && ptzRelativeMoveCommand.Position.PanTilt.HasX)
			{
				double pan = 0.0;
				// Translation, not Position, conversion is used, because the value is an offset
				// from the current pan.
				pan = DcSpace.Pan.Translation.ConvertFromGeneric(ptzRelativeMoveCommand.Position.PanTilt.X);
				if (uri.Length > 0)
					uri += "&";
				uri += string.Format("rpan={0}", pan.ToString("F2", CultureInfo.InvariantCulture));
			}
			if (ptzRelativeMoveCommand.Position.HasPanTilt && ptzRelativeMoveCommand.Position.PanTilt.HasY)
			{
				double tilt = 0.0;
				tilt = DcSpace.Tilt.Translation.ConvertFromGeneric(ptzRelativeMoveCommand.Position.PanTilt.Y);
				
				if (uri.Length > 0)
					uri += "&";
				uri += string.Format("rtilt={0}", tilt.ToString("F2", CultureInfo.InvariantCulture));
			}
			if (ptzRelativeMoveCommand.Position.HasZoom)
			{
				double zoom = 0.0;
				zoom = DcSpace.Zoom.Translation.ConvertFromGeneric(ptzRelativeMoveCommand.Position.Zoom.X);
				if (uri.Length > 0)
					uri += "&";
				// Zoom offsets are rounded to whole numbers by "F0", so a converted 10.6 is sent
				// as "rzoom=11".
				uri += string.Format("rzoom={0}", zoom.ToString("F0", CultureInfo.InvariantCulture));
			}

			// Get request
			uri = string.Format("/cgi-bin/com/ptz.cgi?{0}", uri);

			// Get response
			Exception catchedException;
			List<string> response = HttpGet("PtzRelativeMove", uri, out catchedException);
			if (catchedException != null)
			{
				string reason = $"Exception: {catchedException.Message}";
				return command.NewResponse((int)Error.Codes.HttpError, reason);
			}
			else if (response == null)
			{
				string reason = "No response";
				return command.NewResponse((int)Error.Codes.NoResponse, reason);
			}
			return NewOkResponse(command);
		}

		/// <summary>
		/// Asks the device for its position and turns the key=value reply into a generic PTZ
		/// vector. NaN marks an axis that the reply did not contain or that failed to parse.
		/// </summary>
		Response PtzGetStatus(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzGetStatus: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			PtzGetStatusCommand ptzGetStatusCommand = command as PtzGetStatusCommand;
			if (ptzGetStatusCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzGetStatus: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzGetStatus: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}

			// Get request
			string uri = "/cgi-bin/com/ptz.cgi?query=position";

			// Get response
			Exception catchedException;
			// All three position getters and this one send the same query and differ only in which
			// keys they keep.
			List<string> response = HttpGet("PtzGetStatus", uri, out catchedException);
			if (catchedException != null)
			{
				string reason = $"Exception: {catchedException.Message}";
				return command.NewResponse((int)Error.Codes.HttpError, reason);
			}
			else if (response == null)
			{
				string reason = "No response";
				return command.NewResponse((int)Error.Codes.NoResponse, reason);
			}

			double zoom = double.NaN;
			double pan = double.NaN;
			double tilt = double.NaN;
			foreach (string line in response)
			{
				// Split on '='
				string[] temp = line.Split('=');
				// Lines with no '=' or with more than one are skipped, because the split must give
				// exactly a key and a value.
				if (temp.Length != 2) continue;

				// Fetch value
				if (temp[0].Trim().Equals("zoom"))
				{
					// Zoom is parsed as an integer with int.Parse, so a value such as "2500.5"
					// throws, is swallowed, and leaves zoom as NaN.
					try { zoom = int.Parse(temp[1].Trim()); }
					catch { }
				}
				if (temp[0].Trim().Equals("pan"))
				{
					// Pan and tilt are parsed through ValueString, so decimal values are accepted
					// here.
					try { pan = new Obnenex.ValueString(temp[1].Trim()).ToDouble(); }
					catch { }
				}
				if (temp[0].Trim().Equals("tilt"))
				{
					try { tilt = new Obnenex.ValueString(temp[1].Trim()).ToDouble(); }
					catch { }
				}
			}
			Vector2D generic_position = null;
			// If only one of pan and tilt was found, the missing one is reported as 0; if neither
			// was found, the pan/tilt vector is null.
			if (!double.IsNaN(pan) || !double.IsNaN(tilt))
				generic_position = new Vector2D(
					(double.IsNaN(pan) ? 0 : DcSpace.Pan.Position.ConvertToGeneric(pan)),
					(double.IsNaN(tilt) ? 0 : DcSpace.Tilt.Position.ConvertToGeneric(tilt)));
			Vector1D generic_zoom = null;
			if (!double.IsNaN(zoom))
				generic_zoom = new Vector1D(DcSpace.Zoom.Position.ConvertToGeneric(zoom));
			PtzVector ptzPosition = new PtzVector(generic_position, generic_zoom);
			// Status 0 and a null message mark success; the vector may hold a null pan/tilt part,
			// a null zoom part, or both.
			return new PtzGetStatusResponse(0, null, ptzPosition);
		}

		/// <summary>
		/// Same query as PtzGetStatus, keeping only the pan value.
		/// </summary>
		Response PtzGetPanPosition(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzGetPanPosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			PtzGetPanPositionCommand ptzGetPanPositionCommand = command as PtzGetPanPositionCommand;
			if (ptzGetPanPositionCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzGetPanPosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzGetPanPosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}

			// Get request
			string uri = "/cgi-bin/com/ptz.cgi?query=position";

			// Get response
			Exception catchedException;
			List<string> response = HttpGet("PtzGetPanPosition", uri, out catchedException);
			if (catchedException != null)
			{
				string reason = $"Exception: {catchedException.Message}";
				return command.NewResponse((int)Error.Codes.HttpError, reason);
			}
			else if (response == null)
			{
				string reason = "No response";
				return command.NewResponse((int)Error.Codes.NoResponse, reason);
			}

			double pan = double.NaN;
			foreach (string line in response)
			{
				// Split on '='
				string[] temp = line.Split('=');
				if (temp.Length != 2) continue;

				// Fetch value
				if (temp[0].Trim().Equals("pan"))
				{
					try { pan = new Obnenex.ValueString(temp[1].Trim()).ToDouble(); }
					catch { }
				}
			}
			// Null when the reply lacked a parsable pan value; otherwise the value is converted to
			// the generic range.
			Vector1D generic_position = (double.IsNaN(pan) ? null : new Vector1D(DcSpace.Pan.Position.ConvertToGeneric(pan)));
			return new PtzGetPanPositionResponse(0, null, generic_position);
		}

		/// <summary>
		/// Same query as PtzGetStatus, keeping only the tilt value.
		/// </summary>
		Response PtzGetTiltPosition(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzGetTiltPosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			PtzGetTiltPositionCommand ptzGetTiltPositionCommand = command as PtzGetTiltPositionCommand;
			if (ptzGetTiltPositionCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzGetTiltPosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzGetTiltPosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}

			// Get request
			string uri = "/cgi-bin/com/ptz.cgi?query=position";

			// Get response
			Exception catchedException;
			List<string> response = HttpGet("PtzGetPanPosition", uri, out catchedException);
			if (catchedException != null)
			{
				string reason = $"Exception: {catchedException.Message}";
				return command.NewResponse((int)Error.Codes.HttpError, reason);
			}
			else if (response == null)
			{
				string reason = "No response";
				return command.NewResponse((int)Error.Codes.NoResponse, reason);
			}

			double tilt = double.NaN;
			foreach (string line in response)
			{
				// Split on '='
				string[] temp = line.Split('=');
				if (temp.Length != 2) continue;

				if (temp[0].Trim().Equals("tilt"))
				{
					try { tilt = new Obnenex.ValueString(temp[1].Trim()).ToDouble(); }
					catch { }
				}
			}
			// Null when no parsable tilt value was found.
			Vector1D generic_position = (double.IsNaN(tilt) ? null : new Vector1D(DcSpace.Tilt.Position.ConvertToGeneric(tilt)));
			return new PtzGetTiltPositionResponse(0, null, generic_position);
		}

		/// <summary>
		/// Same query as PtzGetStatus, keeping only the zoom value.
		/// </summary>
		Response PtzGetZoomPosition(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzGetZoomPosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			PtzGetZoomPositionCommand ptzGetZoomPositionCommand = command as PtzGetZoomPositionCommand;
			if (ptzGetZoomPositionCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzGetZoomPosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzGetZoomPosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}

			// Get request
			string uri = "/cgi-bin/com/ptz.cgi?query=position";

			// Get response
			Exception catchedException;
			List<string> response = HttpGet("PtzGetPanPosition", uri, out catchedException);
			if (catchedException != null)
			{
				string reason = $"Exception: {catchedException.Message}";
				return command.NewResponse((int)Error.Codes.HttpError, reason);
			}
			else if (response == null)
			{
				string reason = "No response";
				return command.NewResponse((int)Error.Codes.NoResponse, reason);
			}

			double zoom = double.NaN;
			foreach (string line in response)
			{
				// Split on '='
				string[] temp = line.Split('=');
				if (temp.Length != 2) continue;

				// Fetch value
				if (temp[0].Trim().Equals("zoom"))
				{
					// As in PtzGetStatus, zoom must be an integer; a fractional or malformed value
					// leaves zoom as NaN.
					try { zoom = (double)int.Parse(temp[1].Trim()); }
					catch { }
				}
			}
			// Null when no parsable zoom value was found.
			Vector1D generic_position = (double.IsNaN(zoom) ? null : new Vector1D(DcSpace.Zoom.Position.ConvertToGeneric(zoom)));
			return new PtzGetZoomPositionResponse(0, null, generic_position);
		}

		/// <summary>
		/// Stores the current position under a numbered preset; the number is sent exactly as
		/// given, with no range check here.
		/// </summary>
		Response PtzSetPreset(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzSetPreset: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			PtzSetPresetCommand ptzSetPresetCommand = command as PtzSetPresetCommand;
			if (ptzSetPresetCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzSetPreset: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzSetPreset: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			// Both a missing preset object and a preset without a number are refused before any
			// request is sent.
			if ((ptzSetPresetCommand.Preset == null) || !ptzSetPresetCommand.Preset.HasNumber)
			{
				string reason = "Missing preset number";
				SystemLog.Warning($"{this}.PtzSetPreset: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			int number = ptzSetPresetCommand.Preset.Number;

			Response result = HttpGet(command, "PtzSetPreset",
				string.Format("/cgi-bin/com/ptz.cgi?setserverpresetno={0}", number));
			if (result != null)
				return result;
			return NewOkResponse(command);
		}

		/// <summary>
		/// Moves to a numbered preset; the same checks as PtzSetPreset apply.
		/// </summary>
		Response PtzGotoPreset(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzGotoPreset: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			PtzGotoPresetCommand ptzGotoPresetCommand = command as PtzGotoPresetCommand;
			if (ptzGotoPresetCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzGotoPreset: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzGotoPreset: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if ((ptzGotoPresetCommand.Preset == null) || !ptzGotoPresetCommand.Preset.HasNumber)
			{
				string reason = "Missing preset number";
				SystemLog.Warning($"{this}.PtzGotoPreset: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			int number = ptzGotoPresetCommand.Preset.Number;

			Response result = HttpGet(command,
				"PtzGotoPreset", string.Format("/cgi-bin/com/ptz.cgi?gotoserverpresetno={0}", number));
			if (result != null)
				return result;
			return NewOkResponse(command);
		}

		/// <summary>
		/// Removes a numbered preset; unlike set and goto, this request goes to ptzconfig.cgi
		/// instead of ptz.cgi.
		/// </summary>
		Response PtzClearPreset(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzClearPreset: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			PtzClearPresetCommand ptzClearPresetCommand = command as PtzClearPresetCommand;
			if (ptzClearPresetCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzClearPreset: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzClearPreset: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if ((ptzClearPresetCommand.Preset == null) || !ptzClearPresetCommand.Preset.HasNumber)
			{
				string reason = "Missing preset number";
				SystemLog.Warning($"{this}.PtzClearPreset: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			int number = ptzClearPresetCommand.Preset.Number;
			string uri = string.Format("/cgi-bin/com/ptzconfig.cgi?removeserverpresetno={0}", number);

			Response result = HttpGet(command, "PtzClearPreset", uri);
			if (result != null)
				return result;
			return NewOkResponse(command);
		}

		/// <summary>
		/// Moves the device to its stored home position; the reply body is not inspected.
		/// </summary>
		Response PtzGotoHomePosition(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzGotoHomePosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (!(command is PtzGotoHomePositionCommand))
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzGotoHomePosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzGotoHomePosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			string uri = "/cgi-bin/com/ptz.cgi?move=home";
			Exception catchedException;
			List<string> response = HttpGet("PtzGotoHomePosition", uri, out catchedException);
			if (catchedException != null)
			{
				string reason = $"Exception: {catchedException.Message}";
				return command.NewResponse((int)Error.Codes.HttpError, reason);
			}
			else if (response == null)
			{
				string reason = "No response";
				return command.NewResponse((int)Error.Codes.NoResponse, reason);
			}
			return NewOkResponse(command);
		}

		/// <summary>
		/// Stores the current position as home through ptzconfig.cgi.
		/// </summary>
		Response PtzSetHomePosition(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzSetHomePosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (!(command is PtzSetHomePositionCommand))
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzSetHomePosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzSetHomePosition: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			string uri = "/cgi-bin/com/ptzconfig.cgi?home=yes";
			Exception catchedException;
			List<string> response = HttpGet("PtzSetHomePosition", uri, out catchedException);
			if (catchedException != null)
			{
				string reason = $"Exception: {catchedException.Message}";
				return command.NewResponse((int)Error.Codes.HttpError, reason);
			}
			else if (response == null)
			{
				string reason = "No response";
				return command.NewResponse((int)Error.Codes.NoResponse, reason);
			}
			return NewOkResponse(command);
		}

		/// <summary>
		/// Maps each focus control to one request: Near to continuousfocusmove=100, Far to -100,
		/// Stop to 0, and Auto or Manual to autofocus on or off. For example, Near sends
		/// "/cgi-bin/com/ptz.cgi?continuousfocusmove=100".
		/// </summary>
		Response PtzControlFocus(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzControlFocus: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			PtzControlFocusCommand ptzControlFocusCommand = command as PtzControlFocusCommand;
			if (ptzControlFocusCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzControlFocus: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzControlFocus: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			FocusControls focusControl = ptzControlFocusCommand.FocusControl;
			StringBuilder uri = new StringBuilder();
			uri.Append("/cgi-bin/com/ptz.cgi?");
			switch (focusControl)
			{
				case FocusControls.Near:
					uri.AppendFormat("continuousfocusmove={0}", 100);
					break;
				case FocusControls.Far:
					uri.AppendFormat("continuousfocusmove={0}", -100);
					break;
				case FocusControls.Stop:
					uri.AppendFormat("continuousfocusmove={0}", 0);
					break;
				case FocusControls.Auto:
					uri.Append("autofocus=on");
					break;
				case FocusControls.Manual:
					uri.Append("autofocus=off");
					break;
				// Any other enum value is refused before a request is sent.
				default:
					{
						string reason = $"Invalid focus control {focusControl}";
						SystemLog.Warning($"{this}.PtzControlFocus: Refused: {reason}");
						return NewResponse(command, (int)Error.Codes.Other, reason);
					}
			}
			Exception catchedException;
			List<string> response = HttpGet("PtzControlFocus", uri.ToString(), out catchedException);
			if (catchedException != null)
			{
				string reason = $"Exception: {catchedException.Message}";
				return command.NewResponse((int)Error.Codes.HttpError, reason);
			}
			else if (response == null)
			{
				string reason = "No response";
				return command.NewResponse((int)Error.Codes.NoResponse, reason);
			}
			return NewOkResponse(command);
		}

		/// <summary>
		/// Maps Open, Close and Stop to continuousirismove; every other value is refused.
		/// </summary>
		Response PtzControlIris(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning($"{this}.PtzControlIris: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			PtzControlIrisCommand ptzControlIrisCommand = command as PtzControlIrisCommand;
			if (ptzControlIrisCommand == null)
			{
				string reason = "Invalid command";
				SystemLog.Warning($"{this}.PtzControlIris: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
			{
				string reason = "PTZ is not supported";
				SystemLog.Warning($"{this}.PtzControlIris: Refused: {reason}");
				return NewResponse(command, (int)Error.Codes.Other, reason);
			}
			IrisControls irisControl = ptzControlIrisCommand.IrisControl;
			StringBuilder uri = new StringBuilder();
			uri.Append("/cgi-bin/com/ptz.cgi?");
			switch (irisControl)
			{
				case IrisControls.Open:
					uri.Append("continuousirismove=open");
					break;
				case IrisControls.Close:
					uri.Append("continuousirismove=close");
					break;
				case IrisControls.Stop:
					uri.Append("continuousirismove=stop");
					break;
				// Auto shares the default branch, so it is refused as an invalid iris control.
				case IrisControls.Auto:
				default:
					{
						string reason = $"Invalid iris control {irisControl}";
						SystemLog.Warning($"{this}.PtzControlIris: Refused: {reason}");
						return NewResponse(command, (int)Error.Codes.Other, reason);
					}
			}
			Exception catchedException;
			List<string> response = HttpGet("PtzControlIris", uri.ToString(), out catchedException);
			if (catchedException != null)
			{
				string reason = $"Exception: {catchedException.Message}";
				return command.NewResponse((int)Error.Codes.HttpError, reason);
			}
			else if (response == null)
			{
				string reason = "No response";
				return command.NewResponse((int)Error.Codes.NoResponse, reason);
			}
			return NewOkResponse(command);
		}
		#endregion

		#region SPI --------------------------------------------------------------------------------

		/// <summary>
		/// Reads a cached SPI value as a string; with updateIfNotFound a missing value is fetched
		/// from the device once, and if it is still missing or cannot be cast, defaultValue comes
		/// back.
		/// </summary>
		private string SpiParamStringValue(string spiParamPath, string defaultValue = null, bool updateIfNotFound = false)
		{
			string result = defaultValue;
			Variable v = GetSpiParamByPath(spiParamPath, updateIfNotFound);
			if (v != null)
			{
				try { result = v.Value.CastToString().Value; }
				catch (Exception) { }
			}
			return result;
		}

		/// <summary>
		/// Integer version of SpiParamStringValue. The default is -1, but the count lookups pass 0
		/// so that a missing value reads as "none"; a value such as "abc" that fails the cast also
		/// yields the default.
		/// </summary>
		private int SpiParamIntValue(string spiParamPath, int defaultValue = -1, bool updateIfNotFound = false)
		{
			int result = defaultValue;
			Variable v = GetSpiParamByPath(spiParamPath, updateIfNotFound);
			if (v != null)
			{
				try { result = v.Value.CastToInt().Value; }
				catch (Exception) { }
			}
			return result;
		}

		/// <summary>
		/// Looks in the cached SPI tree first and asks the device only on a miss. A found value is
		/// never refreshed here, so counts read once stay cached until ResetParameters clears the
		/// tree; a value the device keeps omitting is requested again on every call.
		/// </summary>
		private Variable GetSpiParamByPath(string spiParamPath, bool updateIfNotFound = false)
		{
			Variable result = GetSpiParameterByPath(spiParamPath);
			if ((result == null) && updateIfNotFound)
			{
				List<Variable> values = new List<Variable>();
				// After a successful fetch the tree is searched again instead of the results list,
				// because HandleSpiParamResponseLines has already stored the reply there.
				if (Error.IsOK(GetSpiParams("Variable", new List<string>() { spiParamPath }, values, false)))
					result = GetSpiParameterByPath(spiParamPath);
			}
			return result;
		}

		/// <summary>Get a list of SPI parameter values from device</summary>
		/// <param name="caller">The caller for logging purpose</param>
		/// <param name="paramNames">List of parameter paths to request, the wildcard suffix is honored</param>
		/// <param name="results">A list in which results will be put</param>
		/// <param name="includeDefinitions">If true, include parameter definitions with the results</param>
		/// <returns>An error object that may be null</returns>
		private Error GetSpiParams(string caller, List<string> paramNames, List<Variable> results, bool includeDefinitions)
		{
			// Create a request and call
			GetSpiParamsRequest request = new GetSpiParamsRequest(this, caller, paramNames, includeDefinitions);
			// The exception detail is discarded; callers see only the Error.
			Exception catchedException;

			// Return result
			return request.GetResponse(results, out catchedException);
		}

		/// <summary>Get a list of SPI parameter values from device</summary>
		/// <param name="caller">The caller for logging purpose</param>
		/// <param name="paramNames">List of parameter paths to request, the wildcard suffix is honored</param>
		/// <param name="results">A list in which results will be put</param>
		/// <param name="includeDefinitions">If true, include parameter definitions with the results</param>
		/// <param name="catchedException">Set to an exception if anything went wrong</param>
		/// <returns>An error object that may be null</returns>
		private Error GetSpiParams(string caller, List<string> paramNames, List<Variable> results, bool includeDefinitions, out Exception catchedException)
		{
			// Create a request and call
			GetSpiParamsRequest request = new GetSpiParamsRequest(this, caller, paramNames, includeDefinitions);

			// Return result
			return request.GetResponse(results, out catchedException);
		}

		/// <summary>Handle raw parameter response lines from device</summary>
		private Error HandleSpiParamResponseLines(List<string> responseLines, List<Variable> results, bool includeDefinitions)
		{
			// Null or empty replies return early without taking the lock.
			if (responseLines == null || responseLines.Count == 0)
				return null;

			// Lock while updating parameters
			_spiParameters.Lock($"{this}.HandleSpiParamResponseLines");

			try
			{
				// Parse device response, update parameters and fill results list
				foreach (string rsp in responseLines)
				{
					// Unlike HandleParamResponseLines, each line has its own try, so a bad line
					// skips only itself and parsing goes on with the next one.
					try
					{
						string trimmedRsp = rsp.Trim();

						// Find name/value
						int equalsIdx = trimmedRsp.IndexOf('=');
						if (equalsIdx < 0)
						{
							SystemLog.Warning($"DcDriver.HandleSpiParamResponseLines: invalid response \"{trimmedRsp}\"");
							continue;
						}

						// Split it
						string parameterPath = trimmedRsp.Substring(0, equalsIdx);
						equalsIdx++;
						string valueString = trimmedRsp.Substring(equalsIdx, trimmedRsp.Length - equalsIdx);

						// A line such as "#error.X.Y=501 ..." has its marker stripped to give the
						// path "X.Y". A 501 reply is dropped, so the path stays missing; any other
						// error line is stored under that path with the error text as its value.
						if (parameterPath.StartsWith("#error."))
						{
							parameterPath = parameterPath.Substring("#error.".Length, parameterPath.Length - "#error.".Length);
							if (valueString.StartsWith("501")) // http error 501 not implemented
								continue;
						}

						// Create parameter definition, assign new value and add to parameters
						var definition = NewSpiParamDefinition(parameterPath);
						var value = definition.NewValue().Assign(valueString);
						// Stores the value in the SPI tree, not in the base parameter tree, so SPI
						// values never reach UpdateDeviceInfo.
						AddSpiParameter(parameterPath, value, definition);

						// Add to results list
						results.Add(new Obnenex.Variable(parameterPath, value, (includeDefinitions ? definition : null)));
					}
					catch (Exception exc)
					{
						SystemLog.Debug($"{this}.HandleSpiParamResponseLines: response line {rsp}: exception: {exc.Message}");
					}
				}
			}
			catch (Exception exc)
			{
				SystemLog.Debug($"{this}.HandleSpiParamResponseLines: exception: {exc.Message}");
			}

			// Update parameters done
			_spiParameters.Release();

			// Always returns null, even when lines were skipped, so callers cannot detect a
			// partial parse.
			return null;
		}

		#endregion

		/// <summary>
		/// The base tree is created first, then a fresh SPI tree whose root Tag points back at this
		/// driver, so Read_Param and Write_Param can find the driver from an SPI variable.
		/// </summary>
		protected override void NewParameters()
		{
			base.NewParameters();
			_spiParameters = new Obnenex.Variables();

			// Create root node
			_spiParameters.Root = new Obnenex.Variable(null, (Value)null, new RootDefinition());
			_spiParameters.Root.Tag = this;
		}

		protected override void DeleteParameters()
		{
			// Errors while disposing are ignored so that the field is still cleared and the base
			// cleanup still runs.
			try { _spiParameters.Dispose(); }
			catch { }
			_spiParameters = null;
			base.DeleteParameters();
		}

		protected override void ResetParameters()
		{
			// Only the SPI children are removed; the root and its Tag remain, so later SPI reads
			// fetch fresh values from the device.
			if (_spiParameters != null)
				_spiParameters.Root.RemoveChildren();
			base.ResetParameters();
		}

		/// <summary>
		/// Uses the same Read_Param and Write_Param callbacks as the main tree's definitions, so
		/// values are stored as strings here as well.
		/// </summary>
		private Obnenex.Variable.Definition NewSpiParamDefinition(string parameterPath)
		{
			return new Obnenex.Variable.StringDefinition(Read_Param, Write_Param, 0);
		}

		/// <summary>Add a parameter to spi parameters</summary>
		/// <param name="parameterPath">A path with dots as values must be List items</param>
		/// <param name="value">The value to assign</param>
		/// <param name="definition">The parameter definition</param>
		/// <param name="pathSeparator">Character to use as separator in parameterPath argument</param>
		protected Obnenex.Variable AddSpiParameter(string parameterPath, Value value, Obnenex.Variable.Definition definition, char pathSeparator = '.')
		{
			// The path is split into its segments and the nodes are created along it as needed;
			// "VideoInput.1.Capabilities.CodecList" becomes four levels under the root.
			return _spiParameters.Root.AddChildByPath(parameterPath.Split(pathSeparator), value, NewParameterFactory(), definition);
		}

		/// <summary>Get a parameter value by path</summary>
		/// <param name="parameterPath">The path to find</param>
		/// <returns>The parameter, or null if not found</returns>
		protected Obnenex.Variable GetSpiParameterByPath(string parameterPath)
		{
			Obnenex.Variable result = null;
			// Any exception, such as a null tree after DeleteParameters, is treated as "not found"
			// and yields null.
			try { result = _spiParameters.Root.GetChildByPath(parameterPath); }
			catch { }
			return result;
		}

		#region Helper functions --------------------------------------------------------

		/// <summary>
		/// Returns null on success and a ready error response on failure, so handlers can write "if
		/// (result != null) return result"; the reply text is not inspected.
		/// </summary>
		private Response HttpGet(Command command, string function, string uri)
		{
			Exception catchedException;
			List<string> response = HttpGet(function, uri, out catchedException);
			if (catchedException != null)
			{
				string reason = $"Exception: {catchedException.Message}";
				return command.NewResponse((int)Error.Codes.HttpError, reason);
			}
			else if (response == null)
			{
				string reason = "No response";
				return command.NewResponse((int)Error.Codes.NoResponse, reason);
			}
			return null;
		}

		/// <summary>
		/// The timeout is passed through unchanged; int.MinValue is simply the value used when none
		/// is given, and its meaning belongs to the HTTP client.
		/// </summary>
		private List<string> HttpGet(string function, string uri, out Exception catchedException, int timeout = int.MinValue)
		{
			HttpGetRequest request = new HttpGetRequest(this, function, GetHttpClient(), uri, timeout);
			return request.GetResponse(out catchedException);
		}

		/// <summary>
		/// Created on first use with the Device host, port and credentials of that moment; later
		/// changes to Device take effect only after Stop clears the client.
		/// </summary>
		private Obnenex.Http.Client GetHttpClient()
		{
			if (_httpClient == null)
			{
				_httpClient = new Obnenex.Http.Client(Device.Hostname, Device.Port, Device.Username, Device.Password);
			}
			return _httpClient;
		}
		#endregion

		/// <summary>Subclass of request for reading class/name/value from device</summary>
		private class GetParamsRequest
		{
			/// <summary>
			/// The driver supplies the HTTP client and the parser that merges the reply into the
			/// parameter tree.
			/// </summary>
			private DcDriver _driver;
			private string _caller;
			private List<string> _paramNames;
			private bool _includeDefinitions;
			/// <summary>
			/// Holds the request while it is in flight so that Abort, called from another thread,
			/// can cancel it.
			/// </summary>
			private HttpGetRequest _request;

			/// <summary>The constructor</summary>
			/// <param name="driver">A reference to the driver instance</param>
			/// <param name="caller">Caller id for logging purpose</param>
			/// <param name="paramNames">List of parameter paths to request, the wildcard suffix is honored</param>
			/// <param name="includeDefinitions">If true, include parameter definitions with the results</param>
			public GetParamsRequest(DcDriver driver, string caller, List<string> paramNames, bool includeDefinitions)
			{
				_driver = driver;
				_caller = caller;
				_paramNames = paramNames;
				_includeDefinitions = includeDefinitions;
			}

			/// <summary>Request the device</summary>
			/// <param name="results">The results are put in this list</param>
			/// <param name="catchedException">Set to an exception if anything went wrong</param>
			/// <returns>An error object that may be null</returns>
			public Error GetResponse(List<Obnenex.Variable> results, out Exception catchedException)
			{
				// A null or empty list is rejected with Error Other and a null exception, without
				// any request.
				if (_paramNames == null || _paramNames.Count == 0)
				{
					catchedException = null;
					return new Error(Error.Codes.Other, "Invalid arguments");
				}

				// Build request header from parameter list
				StringBuilder requestBuilder = new StringBuilder();
				// Each requested path is added as a group filter on this list query.
				requestBuilder.Append("/cgi-bin/admin/param.cgi?action=list");

				foreach (string p in _paramNames)
				{
					string parameterPath = p;

					// Remove root prefix if any
					if (parameterPath.StartsWith(RootPrefix))
						parameterPath = parameterPath.Substring(RootPrefix.Length);

					// Remove wildcard suffix from parameter
					if (parameterPath.EndsWith("*"))
					{
						// A trailing "*" is removed together with a dot before it: "Network.*"
						// becomes the group "Network", and a lone "*" becomes an empty path.
						parameterPath = parameterPath.Substring(0, parameterPath.Length - "*".Length);
						if (parameterPath.Length > 0 && parameterPath[parameterPath.Length - 1] == '.')
							parameterPath = parameterPath.Substring(0, parameterPath.Length - 1);
					}

					// An empty path throws away any groups already added and requests the full
					// list with no filter.
					if (parameterPath.Length == 0)
					{
						requestBuilder.Clear();
						requestBuilder.Append("/cgi-bin/admin/param.cgi?action=list");
						break;
					}
					// Group names are appended without URI escaping.
					requestBuilder.AppendFormat("&group={0}", parameterPath);
				}

				// Send request, and handle response
				_request = new HttpGetRequest(_driver, _caller, _driver.GetHttpClient(), requestBuilder.ToString());
				List<string> responseLines = _request.GetResponse(out catchedException);
				// Cleared once the reply is in, so a later Abort finds no request and its
				// exception is swallowed.
				_request = null;
				if (catchedException != null)
					return Error.GetExceptionError(catchedException);

				// Parse response
				return _driver.HandleParamResponseLines(responseLines, results, _includeDefinitions);
			}

			public void Abort()
			{
				// The catch also covers a null _request when no request is in flight.
				try { _request.Abort(); }
				catch { }
			}
		}

		/// <summary>Test connection request</summary>
		private class TestConnectionCaller : Obnenex.AsyncCommand.Caller
		{
			/// <summary>
			/// Runs the TestConnection function for this driver; it keeps its own GetParamsRequest
			/// so that Abort can reach it.
			/// </summary>
			private DcDriver _driver;
			private GetParamsRequest _request;

			/// <summary>The constructor</summary>
			/// <param name="driver">A reference to the driver instance</param>
			public TestConnectionCaller(DcDriver driver) : base(null)
			{
				_driver = driver;
			}

			/// <summary>Override, perform test connection now</summary>
			public override Obnenex.Response Call(Command command)
			{
				if (!_driver.IsStarted())
				{
					// A stopped driver fails the test with a General error wrapped by
					// GetTestConnectionError.
					string message = string.Format($"DcDriver.TestConnection: driver is not started");
					SystemLog.Error(message);
					return _driver.NewResponse(command, _driver.GetTestConnectionError(new Obnenex.Error(Obnenex.Error.Codes.General, message)));
				}

				// Prepare parameter IDs
				List<string> pns = new List<string>();
				// Only the brand is requested; its presence in the reply proves that the device
				// answered with real parameters.
				pns.Add(ParamPath_DeviceBrand);
				List<Obnenex.Variable> values = new List<Obnenex.Variable>();

				// Get device info from device
				_request = new GetParamsRequest(_driver, "TestConnection", pns, false);
				Exception catched;
				var result = _request.GetResponse(values, out catched);
				_request = null;
				// Transport and request errors are mapped through GetTestConnectionError before
				// being returned.
				if (Error.IsError(result))
					return _driver.NewResponse(command, _driver.GetTestConnectionError(result));

				// Analyze response
				bool ok = false;
				// The test passes only if the brand path comes back, compared case-insensitively;
				// an empty reply or one without it gives UnexpectedResult.
				foreach (Obnenex.Variable r in values)
				{
					if (r.GetPath('.').ToLower() == ParamPath_DeviceBrand.ToLower())
						ok = true;
				}
				if (!ok)
					return _driver.NewResponse(command, new Obnenex.Error(Obnenex.Error.Codes.UnexpectedResult));

				return _driver.NewOkResponse(command);
			}

			/// <summary>Override, abort</summary>
			public override void Abort()
			{
				// A local copy is taken because Call may set _request to null on another thread
				// between the check and the use.
				GetParamsRequest request = _request;
				if (request != null)
				{
					request.Abort();
				}
			}
		}

		/// <summary>A request for reading SPI class/name/value from device</summary>
		private class GetSpiParamsRequest
		{
			/// <summary>
			/// Same lifecycle as GetParamsRequest, but for the /api/param.cgi endpoint, with
			/// replies merged into the SPI tree.
			/// </summary>
			private DcDriver _driver;
			private string _caller;
			private List<string> _paramNames;
			private bool _includeDefinitions;
			private HttpGetRequest _request;

			/// <summary>The constructor</summary>
			/// <param name="driver">A reference to the driver instance</param>
			/// <param name="caller">Caller id for logging purpose</param>
			/// <param name="paramNames">List of parameter paths to request, the wildcard suffix is honored</param>
			/// <param name="includeDefinitions">If true, include parameter definitions with the results</param>
			public GetSpiParamsRequest(DcDriver driver, string caller, List<string> paramNames, bool includeDefinitions)
			{
				_driver = driver;
				_caller = caller;
				_paramNames = paramNames;
				_includeDefinitions = includeDefinitions;
			}

			/// <summary>Request the device</summary>
			/// <param name="results">The results are put in this list</param>
			/// <param name="catchedException">Set to an exception if anything went wrong</param>
			/// <returns>An error object that may be null</returns>
			public Error GetResponse(List<Obnenex.Variable> results, out Exception catchedException)
			{
				// Build request header from parameter list
				StringBuilder requestBuilder = new StringBuilder();
				// Each path becomes a "req=" item joined by '&', so the list ["A", "B"] gives
				// "/api/param.cgi?req=A&req=B"; the flag inserts '&' before every item except the
				// first.
				requestBuilder.Append("/api/param.cgi?");
				bool first = false;
				foreach (string p in _paramNames)
				{
					if (first)
						requestBuilder.Append("&");
					requestBuilder.AppendFormat("req={0}", p);
					first = true;
				}

				// Send request, and handle response
				_request = new HttpGetRequest(_driver, _caller, _driver.GetHttpClient(), requestBuilder.ToString());
				// Unlike GetParamsRequest, there is no check for an empty list here; such a list
				// sends the bare query "/api/param.cgi?".
				List<string> responseLines = _request.GetResponse(out catchedException);
				_request = null;
				if (catchedException != null)
					return Error.GetExceptionError(catchedException);

				// Parse response
				return _driver.HandleSpiParamResponseLines(responseLines, results, _includeDefinitions);
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}

		/// <summary>
		/// Wraps a single GET: the request object is created in the constructor and sent by
		/// GetResponse, which can be cancelled through Abort.
		/// </summary>
		private class HttpGetRequest
		{
			private DcDriver _driver;
			private string _function;
			private Obnenex.Http.Request _request;

			public HttpGetRequest(DcDriver driver, string function, Obnenex.Http.Client client, string uri, int timeout = int.MinValue)
			{
				_driver = driver;
				_function = function;

				// The request is only prepared here; nothing is sent until GetResponse is called.
				_request = client.NewRequest(Obnenex.Http.Methods.GET, uri, null, timeout);
			}

			/// <summary>
			/// Turns both a null reply and a body that cannot be split into lines into exceptions
			/// in the out parameter, so callers can treat catchedException as the single failure
			/// signal.
			/// </summary>
			public List<string> GetResponse(out Exception catchedException)
			{
				List<string> responseLines = null;

				// The using block disposes the HTTP response once its lines have been read.
				using (Obnenex.Http.Response response = _request.GetResponse(out catchedException))
				{
					if (catchedException == null)
					{
						if (response == null)
						{
							SystemLog.Error($"DcDriver( {_driver.Device} ).{_function}: No response");
							// A missing reply without a transport exception is reported as a
							// NoResponse error.
							catchedException = new Obnenex.Error.Exception(new Error(Error.Codes.NoResponse));
						}
						else
						{
							responseLines = response.AsStringList();
							if (responseLines == null)
							{
								SystemLog.Error($"DcDriver( {_driver.Device} ).{_function}: Invalid response");
								// A body that cannot be turned into lines is reported as an
								// InvalidResponse error.
								catchedException = new Obnenex.Error.Exception(new Error(Error.Codes.InvalidResponse));
							}
						}
					}
				}
				// Null whenever catchedException is set; otherwise it holds the reply body line by
				// line.
				return responseLines;
			}

			public void Abort()
			{
				// Any exception from aborting is swallowed, including one thrown for a request
				// that has already finished.
				try { _request.Abort(); }
				catch { }
			}
		}
	}
}
