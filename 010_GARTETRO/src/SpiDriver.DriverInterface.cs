/*
 * Exposes a device over an HTTP parameter endpoint as a driver. The constructor registers named
 * functions under the System, Imaging and Ptz services. Start clears the wildcard-probe state.
 * GetDeviceInfo then runs the probe once per start, reads a fixed batch of network and firmware
 * parameters, and lazily builds a services helper to fill in a missing firmware model.
 * ReadAllParameters uses the probe result to choose between the base wildcard read and a read
 * without wildcards.
 */
using System;
using System.Text;
using System.Collections.Generic;
using log = Obnenex.SystemLog;

using Obnenex;

using Http = Obnenex.Http;

using NetUtils;

namespace GARTETRO {
	// This device driver covers SPI devices.
    public partial class SpiDriver : Driver
    {
		#region constructor/destructor
		/// <summary>
		/// When no details are passed, the manager's default details for DriverName are used. In
		/// the function table, TestConnection is wired through a caller object bound to this
		/// driver, while every other entry is a method group of this class.
		/// </summary>
		public SpiDriver(Device device, Details details = null) : base(device, (details == null) ? Driver.Manager.GetDefaultDriverDetails(DriverName) : details) {
			SetServices (
				new Services() {
					new Service(
						"System",
						new List<Service.Function>() {
							new Service.Function("TestConnection", new TestConnectionCaller(this)),
							new Service.Function("GetParameters", SystemGetParameters),
							new Service.Function("SetParameters", SystemSetParameters),
							new Service.Function("GetAllParameters", SystemGetAllParameters),
							new Service.Function("Reboot", SystemReboot),
							new Service.Function("FactoryDefaults", SystemFactoryDefaults),
							new Service.Function("Identify", SystemIdentify),
							new Service.Function("GetNetworkSettings", GetNetworkSettings),
							new Service.Function("ChangeNetworkSettings", ChangeNetworkSettings),
							new Service.Function("ChangeDeviceName", ChangeDeviceName),
							new Service.Function("ChangePassword", ChangePassword),
							new Service.Function("CanBackupToFolder", CanBackupToFolder),
							new Service.Function("BackupToFolder", BackupToFolder),
							new Service.Function("RestoreFromFolder", RestoreFromFolder),
							new Service.Function("CanUpgradeFirmwareFromFile", CanUpgradeFirmwareFromFile),
							new Service.Function("CanUpgradeFirmwareFromFolder", CanUpgradeFirmwareFromFolder),
							new Service.Function("UpgradeFirmwareFromFile", UpgradeFirmwareFromFile),
							new Service.Function("UpgradeFirmwareFromFolder", UpgradeFirmwareFromFolder),
							new Service.Function("GetProgress", GetProgress)
						}
					),

					new Service(
						"Imaging",
						new List<Service.Function>() {
							new Service.Function("GetVideoInputs", GetVideoInputs),
							new Service.Function("GetRtspUris", GetVideoRtspUris),
						}
					),

					new Service(
						"Ptz",
						new List<Service.Function>() {
							new Service.Function("GetCapabilities", PtzGetCapabilities),
							new Service.Function("ContinuousMove", PtzContinuousMove),
							new Service.Function("AbsoluteMove", PtzAbsoluteMove),
							new Service.Function("RelativeMove", PtzRelativeMove),
							new Service.Function("GetStatus", PtzGetStatus),
							new Service.Function("GetPanPosition", PtzGetPanPosition),
							new Service.Function("GetTiltPosition", PtzGetTiltPosition),
							new Service.Function("GetZoomPosition", PtzGetZoomPosition),
							new Service.Function("SetPreset", PtzSetPreset),
							new Service.Function("GotoPreset", PtzGotoPreset),
							new Service.Function("ClearPreset", PtzClearPreset),
							new Service.Function("GotoHomePosition", PtzGotoHomePosition),
							new Service.Function("ControlAux", PtzControlAux),
							new Service.Function("ControlFocus", PtzControlFocus),
							new Service.Function("ControlIris", PtzControlIris),
						}
					),
				}
			);
		}
		#endregion

		#region implementation of interface "DeviceDriver"
		public override string Name { get { return DriverName; } }

		/// <summary>
		/// Returns true only when the base start succeeds. Both wildcard flags are then reset, so
		/// the next GetDeviceInfo probes the device again and ReadAllParameters avoids the wildcard
		/// path until that probe has run.
		/// </summary>
		public override bool Start(Network network) {
			bool result = false;
			if (base.Start(network)) {
				_isWildcardSupportedTested = false;
				_isWildcardSupported = false;
				result = true; // success
			}
			return result;
		}

		/// <summary>
		/// Does nothing when the driver is not started; otherwise the HTTP client reference is
		/// cleared before the base stop.
		/// </summary>
		public override void Stop() {
			if (IsStarted()) {
				_httpClient = null;
				base.Stop();
			}
		}

		/// <summary>
		/// Returns null when the driver is not started. With noUpdate set, the base device info is
		/// returned without any device request.
		/// </summary>
		public override Driver.DeviceInfo GetDeviceInfo(bool noUpdate = false) {
			if (!IsStarted()) {
                log.Error(string.Format("SpiDriver.GetDeviceInfo: driver is not started"));
				return null; // error
			}
			var deviceInfo = base.GetDeviceInfo();

			if (noUpdate)
				return deviceInfo; // no status update needed, return possibly cached device info

			var varList = new List<Variable>();
			// The tested flag is set even when TestWildcard returns an error, so a failed probe is
			// not retried until the next Start. _isWildcardSupported then keeps the false value
			// set by Start.
			if (!_isWildcardSupportedTested) {
				TestWildcard("General.Brand.*", varList);
				_isWildcardSupportedTested = true;
			}

			// Query many network params at once
			var paramPaths = new List<string>() {
				ParamPath_DeviceName,
				ParamPath_Dhcp,
				ParamPath_StaticIpAddress,
				ParamPath_StaticSubnetMask,
				ParamPath_StaticDefaultGateway,
				ParamPath_CurrentIpAddress,
				ParamPath_CurrentSubnetMask,
				ParamPath_CurrentDefaultGateway,
				ParamPath_FirmwareVersion
			};

			// On a read failure the device info is returned as it stands, and the firmware-model
			// step below is skipped.
			if (Error.IsError(GetParams("GetDeviceInfo", paramPaths, varList))) {
				log.Warning(string.Format("SpiDriver.GetDeviceInfo: failed to update parameters"));
				return deviceInfo; // return with incomplete device info
			}

			// The services helper is created on the first successful update and reused afterwards.
			if (_services == null) {
				_services = new SpiServices(this).GetServices();
			}

			// The firmware model is requested only while the device info lacks one.
			if (!deviceInfo.HasFirmwareModel()) {
				var axErr = _services.GetFirmwareModel();
				deviceInfo.FirmwareModel = axErr;
			}

			return deviceInfo;
		}

		/// <summary>
		/// Each check is independent: the parameter name is compared against every path constant,
		/// and only the matching device-info field is assigned.
		/// </summary>
		private void UpdateDeviceInfo(string parameterName, string parameterValue) {
			if (parameterName == ParamPath_DeviceBrand)
				base.GetDeviceInfo().ManufacturerName = parameterValue;

			if (parameterName == ParamPath_DeviceModel)
				base.GetDeviceInfo().ModelName = parameterValue;

			if (parameterName == ParamPath_ProductType)
				base.GetDeviceInfo().Description = parameterValue;

			if (parameterName == ParamPath_DeviceName)
				base.GetDeviceInfo().FriendlyName = parameterValue;

			if (parameterName == ParamPath_MacAddress)
				base.GetDeviceInfo().MacAddress = parameterValue;

			// bool.Parse accepts only "true" or "false" in any letter case. Any other value, or
			// null, is swallowed, and DHCP is recorded as disabled.
			if (parameterName == ParamPath_Dhcp) {
				bool isDhcpEnabled = false;
				try {
					isDhcpEnabled = bool.Parse(parameterValue);
				} catch (Exception) {
				}
				base.GetDeviceInfo().DhcpEnabled = isDhcpEnabled;
			}

			if (parameterName == ParamPath_StaticIpAddress)
				base.GetDeviceInfo().ConfigIpAddress = parameterValue;

			if (parameterName == ParamPath_StaticSubnetMask)
				base.GetDeviceInfo().ConfigSubnetMask = parameterValue;

			if (parameterName == ParamPath_StaticDefaultGateway)
				base.GetDeviceInfo().ConfigDefaultGateway = parameterValue;

			if (parameterName == ParamPath_CurrentIpAddress)
				base.GetDeviceInfo().ActualIpAddress = parameterValue;

			if (parameterName == ParamPath_CurrentSubnetMask)
				base.GetDeviceInfo().ActualSubnetMask = parameterValue;

			if (parameterName == ParamPath_CurrentDefaultGateway)
				base.GetDeviceInfo().ActualDefaultGateway = parameterValue;

			if (parameterName == ParamPath_FirmwareVersion)
				base.GetDeviceInfo().FirmwareVersion = parameterValue;
		}

		/// <summary>
		/// Sends GET /api/param.cgi?req=&lt;wildcardPath&gt;. An exception, a null response or an
		/// empty line list is returned as an error without changing _isWildcardSupported.
		/// Exceptions thrown while disposing the response are ignored.
		/// </summary>
		private Error TestWildcard(string wildcardPath, List<Variable> results) {
			var httpClient = GetHttpClient();
			var sb = new StringBuilder();
			sb.AppendFormat("/api/param.cgi?req={0}", wildcardPath);
			Exception exception;
			var response = httpClient.Get(sb.ToString(), out exception);
			if (exception != null)
				return Error.GetExceptionError(exception);
			if (response == null) {
				log.Debug(string.Format("SpiDriver( {0} ).TestWildcard: No response", Device));
				return new Error(Error.Codes.ResponseNull);
			}
			var lines = response.AsStringList();
			try {
				response.Dispose();
			} catch (Exception) {
			}
			if (lines == null || lines.Count == 0) {
				log.Debug(string.Format("SpiDriver( {0} ).TestWildcard: Invalid response", Device));
				return new Error(Error.Codes.ResponseInvalid);
			}

			// Example of device error response:
			//
			//<param name=\"#error.General.Brand.*\"
			//   value=\"Invalid parameter. Note that not all parameter types using wildcards are valid. Read available parameters from the schema.\" />

			if (lines.Count == 1) {
				// A single-line reply is either an error line from the device or a single
				// parameter. The parameter name is taken as the text before the first '='.
				string nameValue = lines[0].Trim();
				int equalIndex = nameValue.IndexOf('=');
				// An index of -1 means there is no '=', and 0 means the name is empty; both count
				// as an invalid response.
				if (equalIndex <= 0) {
					log.Debug(string.Format("SpiDriver( {0} ).TestWildcard: Invalid response", Device));
					return new Error(Error.Codes.ResponseInvalid);
				}
				string parameterName = nameValue.Substring(0, equalIndex);
				equalIndex++;
				nameValue.Substring(equalIndex, nameValue.Length - equalIndex);
				// The probe counts as unsupported only when the name carries the error prefix and
				// also ends with the requested path. Any other single name counts as a real
				// parameter.
				if (parameterName.StartsWith(ErrorPrefix) && parameterName.EndsWith(wildcardPath))
					_isWildcardSupported = false; // because THIS device return error, but other device models might support wildcard
				else
					_isWildcardSupported = true;
			} else {
				// More than one line is taken to mean the wildcard expanded to several parameters.
				_isWildcardSupported = true;
			}

			// An unsupported wildcard returns null, meaning no error, and leaves results empty.
			if (!_isWildcardSupported)
				return null; // no error, wildcard param is not supported by this device

			// On success the probe's own lines are parsed into results, so GetDeviceInfo's varList
			// already holds the brand parameters.
			return HandleParamResponseLines(lines, results);
		}
		#endregion

		#region overriding interface "Driver"
		public bool IsWildcardSupported { get { return _isWildcardSupported; } }

		/// <summary>
		/// If the definition database has no entry, the parameter becomes a read/write string using
		/// Read_Param and Write_Param, with a length range of 0 to int.MaxValue, format "{0}" and
		/// an empty default.
		/// </summary>
		protected override Variable.Definition NewDefinition(string parameterPath) {
			Variable.Definition result = VarDefDB.NewDefinition(parameterPath);
			if (result == null) { // define generic variable behaviour
				if (DebugParamDefinitions)
                    log.Debug(string.Format("{0}.NewDefinition: param {1} has no definition, treating as R/W string", this, parameterPath));
				result = new Variable.StringDefinition(Read_Param, Write_Param, 0, int.MaxValue, "{0}", "");
			}
			return result;
		}

		/// <summary>
		/// The first argument is the label GetParams receives for this call site;
		/// includeDefinitions is passed through unchanged.
		/// </summary>
		protected override Error ReadParameters(List<string> parameterPaths, bool includeDefinitions, List<Variable> results) {
			return GetParams("ReadParameters", parameterPaths, results, includeDefinitions);
		}
		/// <summary>
		/// Delegates to WriteParams under the "WriteParameters" label.
		/// </summary>
		protected override Error WriteParameters(List<Variable> parameters, List<Variable> results) {
			return WriteParams("WriteParameters", parameters, results);
		}

		/// <summary>
		/// Until a probe has reported wildcard support, parameters are gathered by the path that
		/// avoids wildcards.
		/// </summary>
		protected override Error ReadAllParameters(bool includeDefinitions, List<Variable> results) {
			if (_isWildcardSupported)
				return base.ReadAllParameters(includeDefinitions, results);
			return UpdateAllParametersWithoutWildcard(results, includeDefinitions);
		}
		#endregion

	}
}
