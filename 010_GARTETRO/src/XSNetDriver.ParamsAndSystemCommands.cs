/*
 * Builds and keeps the XSNet switch's parameter database and handles its system commands.
 * InitParams first queries interfaces and running config from the device, then declares each known
 * parameter path with its definition, including per-interface paths and five SNMP trap slots.
 * Reads and writes come in pairs: an Error-returning wrapper around a bool method that walks the
 * matching database variables, keeps the first exception and carries on past failures. The
 * firmware, brand and MAC getters send a CLI command only when their hold-off window has passed or
 * no value is stored. They store the parsed value with AddParam and copy it into the device info,
 * while database changes are made between Parameters.Lock and Release.
 */
using Obnenex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace GARTETRO
{
    /// <summary>
    /// Driver for XSNet switches
    /// </summary>
    public partial class XSNetDriver : Driver
    {
		/// <summary>Initialize database parameters</summary>
		private Error InitParams()
		{
			// The flag is set only at the end of a full pass, so after a failed device query the
			// next call runs the whole sequence again; after success, later calls return null at
			// once without touching the device.
			if (_isParamsInitialized)
				return null;

			if (Debug) SystemLog.Debug("XSNetDriver.InitParams");

			// res chains the two queries: each runs only if the previous one succeeded, and
			// catchedException holds the exception from the one that failed.
			bool res = true;
			Exception catchedException = null;

			// Retrieve interfaces info
			if (res)
				res = GetIpInterfacesBrief(out catchedException);

			// Retrieve switch config
			if (res)
				res = GetRunningConfig(out catchedException);

			// An Error carried inside an Error.Exception is returned as is; any other exception,
			// or none, becomes a generic error that wraps it.
			if (!res)
			{
				if (catchedException is Error.Exception)
					return (catchedException as Error.Exception).Error;
				else
					return new Error(Error.Codes.Generic, "Initialization of parameters failed", catchedException);
			}

			// Define device parameters
			DefineParam(ParamPath_DeviceBrand, VarDef_DeviceBrand);
			DefineParam(ParamPath_FirmwareVersion, VarDef_FirmwareVersion);
			DefineParam(ParamPath_MacAddress, VarDef_MacAddress);

			// Define network parameters
			AddParam(ParamPath_StaticIpAddress, new IPAddressValue(Device.IPAddress), VarDef_StaticIpAddress);
			DefineParam(ParamPath_StaticSubnetMask, VarDef_StaticSubnetMask);
			DefineParam(ParamPath_StaticDefaultGateway, VarDef_StaticDefaultGateway);
			// Static and current IP address are set with AddParam, replacing any stored value with
			// Device.IPAddress, while the DefineParam calls around them only supply the default
			// for a path that is still missing.
			AddParam(ParamPath_CurrentIpAddress, new IPAddressValue(Device.IPAddress), VarDef_CurrentIpAddress);
			DefineParam(ParamPath_CurrentSubnetMask, VarDef_CurrentSubnetMask);
			DefineParam(ParamPath_CurrentDefaultGateway, VarDef_CurrentDefaultGateway);
			DefineParam(ParamPath_DeviceName, VarDef_DeviceName);
			DefineParam(ParamPath_PoeSystemPowerBudget, VarDef_PoeSystemPowerBudget);

			// Retrieve and define interface parameters from running config
			foreach (Variable param in Parameters.Root.Select(ParamPath_Interfaces, false, '.'))
			{
				// Runs once per child found under the interfaces path at this moment, and the
				// child's name, e.g. g3, fills each per-interface path template; interfaces that
				// appear later get no definitions here because the flag stops another pass.
				DefineParam(string.Format(ParamPath_InterfaceXMacAddress, param.Name), VarDef_InterfaceXMacAddress);
				DefineParam(string.Format(ParamPath_InterfaceXIPAddress, param.Name), VarDef_InterfaceXIPAddress);
				DefineParam(string.Format(ParamPath_InterfaceXStatus, param.Name), VarDef_InterfaceXStatus);
				DefineParam(string.Format(ParamPath_InterfaceXProtocol, param.Name), VarDef_InterfaceXProtocol);
				DefineParam(string.Format(ParamPath_InterfaceXMtu, param.Name), VarDef_InterfaceXMtu);

				DefineParam(string.Format(ParamPath_InterfaceXFlowControl, param.Name), VarDef_InterfaceXFlowControl);
				DefineParam(string.Format(ParamPath_InterfaceXSpanningTreeAutoEdge, param.Name), VarDef_InterfaceXSpanningTreeAutoEdge);
				DefineParam(string.Format(ParamPath_InterfaceXSpanningTreeEdgePort, param.Name), VarDef_InterfaceXSpanningTreeEdgePort);
				DefineParam(string.Format(ParamPath_InterfaceXSpanningTreeForceVersion, param.Name), VarDef_InterfaceXSpanningTreeForceVersion);
				DefineParam(string.Format(ParamPath_InterfaceXSpanningTreeGuardRoot, param.Name), VarDef_InterfaceXSpanningTreeGuardRoot);
				DefineParam(string.Format(ParamPath_InterfaceXSpanningTreeLinkType, param.Name), VarDef_InterfaceXSpanningTreeLinkType);
				DefineParam(string.Format(ParamPath_InterfaceXSpanningTreePortFastBpduFilter, param.Name), VarDef_InterfaceXSpanningTreePortFastBpduFilter);
				DefineParam(string.Format(ParamPath_InterfaceXSpanningTreePortFastBpduGuard, param.Name), VarDef_InterfaceXSpanningTreePortFastBpduGuard);

				DefineParam(string.Format(ParamPath_InterfaceXPoeEnable, param.Name), VarDef_InterfaceXPoeEnable);
				DefineParam(string.Format(ParamPath_InterfaceXPoeFixedPowerLimit, param.Name), VarDef_InterfaceXPoeFixedPowerLimit);
				DefineParam(string.Format(ParamPath_InterfaceXPoePowerClassificationEnable, param.Name), VarDef_InterfaceXPoePowerClassificationEnable);
				DefineParam(string.Format(ParamPath_InterfaceXPoePowerDownAlarmEnable, param.Name), VarDef_InterfaceXPoePowerDownAlarmEnable);
				DefineParam(string.Format(ParamPath_InterfaceXPoePowerPriority, param.Name), VarDef_InterfaceXPoePowerPriority);
				DefineParam(string.Format(ParamPath_InterfaceXPoeSchedulingEnable, param.Name), VarDef_InterfaceXPoeSchedulingEnable);
			}

			// Define clock parameters
			DefineParam(ParamPath_NtpServer, VarDef_NtpServer);
			DefineParam(ParamPath_NtpPollingInterval, VarDef_NtpPollingInterval);
			DefineParam(ParamPath_NtpEnable, VarDef_NtpEnable);
			DefineParam(ParamPath_ClockTimezone, VarDef_ClockTimezone);

			// Define other features parameters
			DefineParam(ParamPath_IgmpSnoopingEnable, VarDef_IgmpSnoopingEnable);
			DefineParam(ParamPath_IgmpSnoopingPassiveForward, VarDef_IgmpSnoopingPassiveForward);
			DefineParam(ParamPath_IgmpSnoopingForceForward, VarDef_IgmpSnoopingForceForward);

			// Define SNMP parameters
			DefineParam(ParamPath_SnmpServerEnable, VarDef_SnmpServerEnable);
			DefineParam(ParamPath_SnmpServerMacNotificationInterval, VarDef_SnmpServerMacNotificationInterval);
			DefineParam(ParamPath_SnmpServerMacNotificationHistorySize, VarDef_SnmpServerMacNotificationHistorySize);
			DefineParam(ParamPath_SnmpServerGetCommunityString, VarDef_SnmpServerGetCommunityString);
			DefineParam(ParamPath_SnmpServerSetCommunityString, VarDef_SnmpServerSetCommunityString);
			DefineParam(ParamPath_SnmpServerContact, VarDef_SnmpServerContact);
			DefineParam(ParamPath_SnmpServerDescription, VarDef_SnmpServerDescription);
			DefineParam(ParamPath_SnmpServerLocation, VarDef_SnmpServerLocation);
			// Five fixed trap slots, numbered 1 to 5, each get a community string and an IP
			// address; GetSnmpServerTrapNumberFromParam parses this number back out of a path.
			for (int i = 1; i <= 5; i++)
			{
				DefineParam(string.Format(ParamPath_SnmpServerTrapsXCommunityString, i), VarDef_SnmpServerTrapsXCommunityString);
				DefineParam(string.Format(ParamPath_SnmpServerTrapsXIPAddress, i), VarDef_SnmpServerTrapsXIPAddress);
			}
			DefineParam(ParamPath_SnmpServerTrapTypeLinkDown, VarDef_SnmpServerTrapTypeLinkDown);
			DefineParam(ParamPath_SnmpServerTrapTypeLinkUp, VarDef_SnmpServerTrapTypeLinkUp);
			DefineParam(ParamPath_SnmpServerV3User, VarDef_SnmpServerV3User);

			// Define DHCP Server parameters
			DefineParam(ParamPath_DhcpServerRangeMin, VarDef_DhcpServerRangeMin);
			DefineParam(ParamPath_DhcpServerRangeMax, VarDef_DhcpServerRangeMax);
			DefineParam(ParamPath_DhcpServerSubnetMask, VarDef_DhcpServerSubnetMask);
			DefineParam(ParamPath_DhcpServerLeaseTime, VarDef_DhcpServerLeaseTime);

			// Define LLDP parameters
			DefineParam(ParamPath_LldpEnable, VarDef_LldpEnable);
			DefineParam(ParamPath_LldpTxPkt, VarDef_LldpTxPkt);
			DefineParam(ParamPath_LldpRcvPkt, VarDef_LldpRcvPkt);
			DefineParam(ParamPath_LldpNotification, VarDef_LldpNotification);

			// Define VLAN parameters
			DefineParam(ParamPath_VlanMode, VarDef_VlanMode);

			// Define line parameters
			foreach (Variable param in Parameters.Root.Select(ParamPath_Line, false, '.'))
				DefineParam(string.Format(ParamPath_LineXLogin, param.Name), VarDef_LineXLogin);

			// Define logging parameters
			DefineParam(ParamPath_RemoteLogEnable, VarDef_RemoteLogEnable);

			// Reached only when both device queries succeeded; the results of the DefineParam
			// calls above are not checked.
			_isParamsInitialized = true;
			return null;
		}

		/// <summary>
		/// Looks the parameter up, optionally asking the device for it first, and returns its value
		/// converted to string; a missing parameter or any exception during conversion, including a
		/// cast result that is not a StringValue, leaves defaultValue.
		/// </summary>
		private string GetParamStringValue(string xsnetParamPath, string defaultValue = null, bool updateIfNotFound = false)
		{
			string returnValue = defaultValue;
			Variable param = GetParamByPath(xsnetParamPath, updateIfNotFound);
			if (param != null)
			{
				try { returnValue = (param.Value.CastToString() as StringValue).Value; }
				catch (Exception) { }
			}
			return returnValue;
		}

		/// <summary>
		/// Same lookup as GetParamStringValue but converting to int; with the default of -1 a
		/// caller cannot tell a stored -1 from a missing or unconvertible value.
		/// </summary>
		private int GetParamIntValue(string xsnetParamPath, int defaultValue = -1, bool updateIfNotFound = false)
		{
			int returnValue = defaultValue;
			Variable param = GetParamByPath(xsnetParamPath, updateIfNotFound);
			if (param != null)
			{
				try { returnValue = (param.Value.CastToInt() as IntValue).Value; }
				catch (Exception) { }
			}
			return returnValue;
		}

		/// <summary>
		/// Searches the database and, only when nothing is found and updateIfNotFound is set, runs
		/// a one-path UpdateParams and searches again; a failed update leaves the result null.
		/// </summary>
		private Variable GetParamByPath(string xsnetParamPath, bool updateIfNotFound = false)
		{
			// Search database
			Variable param = GetParameterByPath(xsnetParamPath);
			if (param == null && updateIfNotFound)
			{
				List<Variable> updateResults = new List<Variable>();
				if (Error.IsOK(UpdateParams("Param", new List<string>() { xsnetParamPath }, updateResults, false)))
					param = GetParameterByPath(xsnetParamPath);
			}
			return param;
		}

		/// <summary>
		/// null means success; otherwise the Error inside an Error.Exception is returned, or a
		/// generic error wrapping the kept exception, which is null when the driver was not
		/// started.
		/// </summary>
		private Error UpdateParams(string caller, List<string> paramNames, List<Variable> results, bool includeDefinitions)
		{
			Exception catchedException;
			if (!UpdateParams(caller, paramNames, results, includeDefinitions, out catchedException))
			{
				if (catchedException is Error.Exception)
					return (catchedException as Error.Exception).Error;
				else
					return new Error(Error.Codes.Generic, null, catchedException);
			}
			return null;
		}

		private bool UpdateParams(string caller, List<string> paramNames, List<Variable> results, bool includeDefinitions, out Exception catchedException)
		{
			catchedException = null;
			if (!IsStarted())
			{
				SystemLog.Error(string.Format("XSNetDriver.UpdateParams: driver is not started"));
				return false;
			}
			bool ok = true;
			// Every matching variable is read even after a failure; ok turns false on any failure
			// and only the first exception is passed out.
			foreach (Variable param in Parameters.Root.Select(paramNames, true, '.'))
			{
				Exception paramException;
				if (!UpdateParam(caller, param, results, includeDefinitions, out paramException))
				{
					if (catchedException == null)
						catchedException = paramException;
					ok = false;
				}
			}
			return ok;
		}

		/// <summary>
		/// Reads the parameter from the device through its own Read, then builds a typed copy for
		/// results from the string form of the value.
		/// </summary>
		private bool UpdateParam(string caller, Variable xsnetParam, List<Variable> results, bool includeDefinitions, out Exception catchedException)
		{
			catchedException = null;
			if (xsnetParam == null)
			{
				SystemLog.Error(string.Format("XSNetDriver.UpdateParam( {0} ): not an XSNet parameter", xsnetParam.Name));
				return false;
			}

			// A parameter without read access fails with no exception, which the Error wrapper
			// turns into a generic error.
			if (!xsnetParam.CanRead())
			{
				SystemLog.Error(string.Format("XSNetDriver.UpdateParam( {0} ): param has no read access", xsnetParam.Name));
				return false;
			}

			// The parameter is passed as both target and argument to its own Read; on false the
			// exception it produced goes back to the caller.
			if (!xsnetParam.Read(xsnetParam, out catchedException))
			{
				SystemLog.Error(string.Format("XSNetDriver.UpdateParam( {0} ): update failed", xsnetParam.Name));
				return false;
			}

			string paramPath = xsnetParam.GetPath('.');
			string valueString = xsnetParam.Value.CastToString().Value;

			Variable.Definition paramDef = xsnetParam.GetDefinition();
			Value value;
			if (paramDef != null)
			{
				// A fresh value from the definition parses the string; if parsing throws or there
				// is no definition the copy stays a StringValue, so the value is still reported
				// when its type does not match.
				try { value = paramDef.NewValue().Assign(valueString); }
				catch (Exception) { value = new StringValue(valueString); }
			}
			else value = new StringValue(valueString);

			// Results get a new Variable keyed by the dotted path, not the database object itself;
			// the definition is attached only when includeDefinitions is set.
			results.Add(new Variable(paramPath, value, includeDefinitions ? paramDef : null));
			return true;
		}

		/// <summary>
		/// Wraps one path and value into a single-item list for WriteParams; the value travels as a
		/// string and is converted to the parameter's own type in WriteParam.
		/// </summary>
		private Error WriteParamStringValue(string xsnetParamPath, string newValue)
		{
			List<Variable> parameters = new List<Variable>() { new Variable(xsnetParamPath, new StringValue(newValue), null) };
			List<Variable> results = new List<Variable>();
			return WriteParams("WriteParamStringValue", parameters, results);
		}

		private Error WriteParamIntValue(string xsnetParamPath, int newValue)
		{
			// The int becomes its decimal string, e.g. 42 gives "42", so both single-value writers
			// take the same string path.
			List<Variable> parameters = new List<Variable>() { new Variable(xsnetParamPath, new StringValue(newValue.ToString()), null) };
			List<Variable> results = new List<Variable>();
			return WriteParams("WriteParamStringValue", parameters, results);
		}

		/// <summary>
		/// Same error mapping as the Error-returning UpdateParams.
		/// </summary>
		private Error WriteParams(string caller, List<Variable> parameters, List<Variable> results)
		{
			Exception catchedException;
			if (!WriteParams(caller, parameters, results, out catchedException))
			{
				if (catchedException is Error.Exception)
					return (catchedException as Error.Exception).Error;
				else
					return new Error(Error.Codes.Generic, null, catchedException);
			}
			return null;
		}

		private bool WriteParams(string caller, List<Variable> parameters, List<Variable> results, out Exception catchedException)
		{
			catchedException = null;
			if (!IsStarted())
			{
				SystemLog.Error(string.Format("XSNetDriver.WriteParams: driver is not started"));
				return false;
			}
			bool ok = true;
			List<KeyValuePair<Variable, string>> xsnetParams = new List<KeyValuePair<Variable, string>>();
			// Each requested path is resolved first and may match several database variables or
			// none; a path that matches nothing is dropped without making the call fail, and each
			// match is paired with the requested value as a string.
			foreach (Variable param in parameters)
				foreach (Variable xsnetParam in Parameters.Root.Select(param.GetPath('.'), true, '.'))
					xsnetParams.Add(new KeyValuePair<Variable, string>(xsnetParam, param.Value.CastToString().Value));
			// Writes continue after a failure; the first exception is kept and ok reports whether
			// every write succeeded.
			foreach (KeyValuePair<Variable, string> p in xsnetParams)
			{
				Exception paramException;
				if (!WriteParam(caller, p.Key, p.Value, results, out paramException))
				{
					if (catchedException == null)
						catchedException = paramException;
					ok = false;
				}
			}
			return ok;
		}

		private bool WriteParam(string caller, Variable xsnetParam, string valueString, List<Variable> results, out Exception catchedException)
		{
			catchedException = null;
			if (xsnetParam == null)
			{
				SystemLog.Error(string.Format("XSNetDriver.WriteParam( {0} ): not an XSNet parameter", xsnetParam.Name));
				return false;
			}
			if (!xsnetParam.CanWrite())
			{
				SystemLog.Error(string.Format("XSNetDriver.WriteParam( {0} ): param has no write access", xsnetParam.Name));
				return false;
			}

			// The current value is cloned and the string assigned to the clone, so parsing happens
			// in the parameter's own type before Write; an exception from Assign is not caught
			// here and leaves the method.
			Value value = (xsnetParam.Value.Clone() as Value).Assign(valueString);
			if (!xsnetParam.Write(xsnetParam, value, out catchedException))
			{
				SystemLog.Error(string.Format("XSNetDriver.WriteParam( {0} ): write failed", xsnetParam.Name));
				return false;
			}
			// On success the result carries the parameter's value as it stands after Write.
			results.Add(new Variable(xsnetParam.GetPath('.'), xsnetParam.Value, null));
			return true;
		}

		// Define database parameter from firmware if it is not already in the database
		// Returns database parameter object, or null on error
		private Variable DefineParam(string xsnetParamPath, Variable.Definition definition)
		{
			if (Debug) SystemLog.Debug(string.Format("XSNetDriver.DefineParam( {0}, {1} )", xsnetParamPath, definition));
			if (!IsStarted())
			{
				SystemLog.Error(string.Format("XSNetDriver.DefineParam: driver is not started"));
				return null;
			}
			if (string.IsNullOrEmpty(xsnetParamPath) || definition == null)
			{
				SystemLog.Error(string.Format("XSNetDriver.DefineParam: invalid argument(s)"));
				return null;
			}
			// Lookup and insertion happen between Lock and Release; an existing parameter is left
			// untouched, so its current value survives repeated definition, and a new one starts
			// from a clone of the definition's default.
			Parameters.Lock(string.Format("{0}.DefineParam( {1}, {2} )", this, xsnetParamPath, definition));
			Variable param = GetParameterByPath(xsnetParamPath);
			if (param == null)
			{
				AddParameter(xsnetParamPath, definition.DefaultValue.Clone() as Value, definition, '.');
			}
			Parameters.Release();
			return param;
		}

		// Add or replace database parameter
		// Returns database parameter object, or null on error
		private Variable AddParam(string xsnetParamPath, Value value, Variable.Definition definition)
		{
			if (Debug) SystemLog.Debug(string.Format("XSNetDriver.AddParam( {0}, {1}, {2} )", xsnetParamPath, value, definition));
			if (!IsStarted())
			{
				SystemLog.Error(string.Format("XSNetDriver.AddParam: driver is not started"));
				return null;
			}
			// The getters below call this to store each freshly parsed value; the lock label
			// records the path and the value, with "(null)" for a missing value.
			Parameters.Lock(string.Format("{0}.AddParam( {1}, {2} )", this, xsnetParamPath, (value == null) ? "(null)" : value.ToString()));
			AddParameter(xsnetParamPath, value, definition, '.');
			Parameters.Release();
			return null;
		}

		// Assign value to database parameter
		// Returns database parameter object, or null on error
		private Variable AssignParam(string xsnetParamPath, Value value)
		{
			if (Debug) SystemLog.Debug(string.Format("XSNetDriver.AssignParam( {0}, {1} )", xsnetParamPath, value));
			if (!IsStarted())
			{
				SystemLog.Error(string.Format("XSNetDriver.AssignParam: driver is not started"));
				return null;
			}
			Variable param = null;
			// Assigns into the existing value object; a missing path only logs a warning and
			// returns null, and an exception from Assign is swallowed, so the parameter keeps its
			// old value and is still returned.
			Parameters.Lock(string.Format("{0}.AssignParam( {1}, {2} )", this, xsnetParamPath, (value == null) ? "(null)" : value.ToString()));
			param = GetParameterByPath(xsnetParamPath);
			if (param == null)
				SystemLog.Warning(string.Format("XSNetDriver.AssignParam( {0}, {1} ): parameter not found", xsnetParamPath, value));
			else
				try { param.Value.Assign(value); }
				catch (Exception) { }
			Parameters.Release();
			return param;
		}

		// Retrieve name of the interface the parameter belongs to from the parameter path
		//
		// Param path must be "Device.Interfaces.Interface.xsnet.0"
		// Example: "Device.Interfaces.Interface.xsnet.g3" for interface "g3"
		// Returns null if param is not the child of the interfaces xsnet.
		private static string GetInterfaceNameFromParam(Variable param)
		{
			string interfaceName = null;
			string[] paramPathItems = param.GetPathItems();
			// The path needs at least two items and its first item must equal ParamPath_Interfaces
			// as a whole; the second item is taken as the interface name.
			if (paramPathItems.Length >= 2 && paramPathItems[0] == ParamPath_Interfaces)
				interfaceName = paramPathItems[1];
			return interfaceName;
		}

		// Retrieve number of the SNMP trap the parameter belongs to from the parameter path
		//
		// Param path must be "Device.Services.Service.SNMP.Traps.Trap.xsnet.0"
		// Returns 0 if param is not the child of a server trap xsnet.
		private static int GetSnmpServerTrapNumberFromParam(Variable param)
		{
			int trapNum = 0;
			string[] paramPathItems = param.GetPathItems();
			// The first two items must equal the SNMP server and traps path constants; the third
			// is parsed as the trap number, e.g. "3" gives 3, while a non-numeric item leaves 0.
			if (paramPathItems.Length >= 3 && paramPathItems[0] == ParamPath_SnmpServer && paramPathItems[1] == ParamPath_SnmpServerTraps)
			{
				string trapPathItem = paramPathItems[2];
				try { trapNum = int.Parse(trapPathItem); }
				catch (Exception) { }
			}
			return trapNum;
		}


		////////////////////////////////////////////////////////////////////////


		/// <summary>
		/// Test if connection with the device works
		/// </summary>
		public Response TestConnection(Command command)
		{
			if (Debug) SystemLog.Debug(string.Format("XSNetDriver.TestConnection"));
			if (!IsStarted())
			{
				SystemLog.Error(string.Format("XSNetDriver.TestConnection: driver is not started"));
				return NewResponse(command, GetTestConnectionError(new Error(Error.Codes.GetFaultLog, null, null)));
			}

			// The terminal link is checked first, so a missing connection is reported as
			// DeviceNotConnected rather than as a protocol error.
			if (!_terminal.AssureConnection())
			{
				SystemLog.Debug(string.Format("XSNetDriver.TestConnection: no connection"));
				return NewResponse(command, new Error(Error.Codes.DeviceNotConnected, null, null));
			}

			// Do some random exchange with the device, just to be sure its responding properly
			if (GetFirmwareVersion() == null || GetBrand() == null)
			{
				// Both getters may answer from the database within their hold-off windows without
				// a device exchange, and the brand query runs only if the firmware query returned
				// a value.
				SystemLog.Debug(string.Format("XSNetDriver.TestConnection: protocol error"));
				return NewResponse(command, new Error(Error.Codes.DeviceProtocol, null, null));
			}

			return NewOkResponse(command);
		}

		////////////////////////////////////////////////////////////////////////
		//
		// Commands
		//

		/// <summary>
		/// SystemReboot
		///
		/// Reboot device.
		/// </summary>
		private Response SystemReboot(Command command)
		{
			// When the driver is not started, the command is refused with its Refused type and a
			// reason text rather than an Error.
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning(string.Format("{0}.SystemReboot: Refused: {1}", this, reason));
				return NewResponse(command, (int)DeviceIO.SystemRebootResponse.Type.Refused, reason);
			}

			// A reboot failure is reported with the Error type, distinct from the Refused answer
			// above.
			if (!Reboot())
				return NewResponse(command, (int)DeviceIO.SystemRebootResponse.Type.Error, "Reboot failed");
			return NewOkResponse(command);
		}

		/// <summary>
		/// Get network settings
		/// </summary>
		private Response GetNetworkSettings(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning(string.Format("{0}.GetNetworkSettings: Refused: {1}", this, reason));
				return NewResponse(command, (int)DeviceIO.SystemGetNetworkSettingsResponse.Type.Refused, reason);
			}

			Driver.DeviceInfo driverDeviceInfo = GetDeviceInfo();
			bool respDhcpEnabled = false;
			IPAddress respIpAddress = null;
			IPAddress respSubnetMask = null;
			IPAddress respDefaultGateway = null;
			if (driverDeviceInfo != null)
			{
				// When no network settings are held, GetRunningConfig is called and the settings
				// are checked again; if they are still missing, the response reports DHCP off and
				// null addresses.
				if (driverDeviceInfo.ActualNetworkSettings == null)
					GetRunningConfig();
				if (driverDeviceInfo.ActualNetworkSettings != null)
				{
					respDhcpEnabled = driverDeviceInfo.ActualNetworkSettings.DhcpEnabled;
					// An address string that fails to parse is sent as null instead of failing the
					// command; an empty gateway, for example, gives a null gateway.
					if (!IPAddress.TryParse(driverDeviceInfo.ActualNetworkSettings.IpAddress, out respIpAddress))
						respIpAddress = null;
					if (!IPAddress.TryParse(driverDeviceInfo.ActualNetworkSettings.SubnetMask, out respSubnetMask))
						respSubnetMask = null;
					if (!IPAddress.TryParse(driverDeviceInfo.ActualNetworkSettings.DefaultGateway, out respDefaultGateway))
						respDefaultGateway = null;
				}
			}
			// The settings response object itself is returned rather than one built with
			// NewResponse.
			return new DeviceIO.SystemGetNetworkSettingsResponse(respDhcpEnabled, respIpAddress, respSubnetMask, respDefaultGateway);  // OK
		}

		/// <summary>
		/// Change network settings
		/// </summary>
		private Response ChangeNetworkSettings(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning(string.Format("{0}.ChangeNetworkSettings: Refused: {1}", this, reason));
				return NewResponse(command, (int)DeviceIO.SystemChangeNetworkSettingsResponse.Type.Refused, reason);
			}

			DeviceIO.SystemChangeNetworkSettingsCommand aCommand = command as DeviceIO.SystemChangeNetworkSettingsCommand;
			if (aCommand == null)
				return NewResponse(command, (int)DeviceIO.SystemChangeNetworkSettingsResponse.Type.Refused, "Invalid command");
			// DHCP is refused, as is an IP address without a subnet mask or the reverse; after
			// this check both are present or both are absent.
			if (aCommand.Dhcp || aCommand.HasIPAddress() != aCommand.HasSubnetMask())
				return NewResponse(command, (int)DeviceIO.SystemChangeNetworkSettingsResponse.Type.Refused, "Invalid argument(s)");

			// The gateway is written before address and subnet, and a gateway failure returns
			// before the address is touched.
			if (aCommand.HasDefaultGateway() && !WriteIpDefaultGateway(aCommand.DefaultGateway.ToString()))
				return NewResponse(command, (int)DeviceIO.SystemChangeNetworkSettingsResponse.Type.Error, "Error writing default gateway");
			if (aCommand.HasIPAddress() && aCommand.HasSubnetMask())
			{
				// Address and mask are combined into one value and written in a single call; the
				// exception message, when there is one, is added to the error text.
				IPAddressAndSubnet ipAddressAndSubnet = new IPAddressAndSubnet(new IPAddressValue(aCommand.IPAddress), new IPAddressValue(aCommand.SubnetMask));
				Exception writeIpAddressAndSubnetException;
				if (!WriteIpAddressAndSubnet(ipAddressAndSubnet.IpAddressAndSubnet, out writeIpAddressAndSubnetException))
				{
					if (writeIpAddressAndSubnetException != null)
						return NewResponse(command, (int)DeviceIO.SystemChangeNetworkSettingsResponse.Type.Error, string.Format("Error writing ip address / subnet mask: {0}", writeIpAddressAndSubnetException.Message));
					else
						return NewResponse(command, (int)DeviceIO.SystemChangeNetworkSettingsResponse.Type.Error, "Error writing ip address / subnet mask");
				}
			}
			// The reboot goes through SystemReboot with a new command; a null or non-OK answer
			// turns the whole command into an Error even though the settings were already written.
			if (aCommand.Reboot)
			{
				Response rebootResponse = SystemReboot(new DeviceIO.SystemRebootCommand());
				if (rebootResponse == null || !rebootResponse.IsOK())
				{
					string reason = "Failed to reboot device";
					SystemLog.Error(string.Format("{0}.ChangeNetworkSettings: Failed: {1}", this, reason));
					return NewResponse(command, (int)DeviceIO.SystemChangeNetworkSettingsResponse.Type.Error, reason);
				}
			}

			return NewOkResponse(command);  // OK
		}

		/// <summary>
		/// Change password
		/// </summary>
		private Response ChangePassword(Command command)
		{
			if (!IsStarted())
			{
				string reason = "Device is Offline";
				SystemLog.Warning(string.Format("{0}.ChangePassword: Refused: {1}", this, reason));
				return NewResponse(command, (int)DeviceIO.SystemChangeNetworkSettingsResponse.Type.Refused, reason);
			}

			DeviceIO.SystemChangeNetworkSettingsCommand aCommand = command as DeviceIO.SystemChangeNetworkSettingsCommand;
			if (aCommand == null)
				return NewResponse(command, (int)DeviceIO.SystemChangeNetworkSettingsResponse.Type.Refused, "Invalid command");

			return NewResponse(command, (int)DeviceIO.SystemChangeIpAddressResponse.Type.Error, "Not implemented yet");
		}

		////////////////////////////////////////////////////////////////////////
		//
		// Driver specific methods
		//


		/// <summary>Retrieve firmware version</summary>
		/// <param name="param">Device.FirmwareVersion</param>
		/// <remarks>
		/// @verbatim
		/// Xs-Net#show version
		/// Version 4.04
		/// @endverbatim
		/// </remarks>
		private static bool Read_FirmwareVersion(Variable param, out Exception catchedException)
		{
			XSNetDriver driver = null;
			// The driver is found through the Tag on the parameter tree's root; a failing access
			// or a tag of another type leaves null, and the read then fails with no exception.
			try { driver = param.Root.Tag as XSNetDriver; }
			catch (Exception) { }
			catchedException = null;
			if (driver == null)
				return false;
			// Success means only that a version string was obtained; the getter stores it in the
			// database itself.
			return driver.GetFirmwareVersion(out catchedException) != null;
		}
		private string GetFirmwareVersion()
		{
			Exception catchedException;
			return GetFirmwareVersion(out catchedException);
		}
		private string GetFirmwareVersion(out Exception catchedException)
		{
			String firmwareVersion = null;
			if (Debug) SystemLog.Debug(string.Format("GetFirmwareVersion"));
			catchedException = null;
			// Within the hold-off after the last successful device read the stored parameter is
			// returned; if that value is missing the device is still queried.
			if (DateTime.Now < _last_GetFirmwareVersion + HoldOffTime_GetFirmwareVersion)
			{
				firmwareVersion = GetParamStringValue(ParamPath_FirmwareVersion);
				if (firmwareVersion != null)
					return firmwareVersion;
			}

			if (Debug) SystemLog.Debug(string.Format("XSNetDriver.{0}()", "GetFirmwareVersion"));
			List<string> commandResponse = ExecuteCommand("GetFirmwareVersion", "show version", Terminal.Mode.Exec);
			if (commandResponse == null)
				return null;
			// The first line whose trimmed, lower-cased text starts with "version" is taken; with
			// no such line the response counts as invalid.
			string firmwareLine = commandResponse.Find(x => { return x.Trim().ToLower().StartsWith("version"); });
			if (firmwareLine == null)
			{
				SystemLogErrorInvalidResponse("GetFirmwareVersion");
				return null;
			}
			// Everything after the word is kept and trimmed, e.g. "Version 4.04" gives "4.04".
			firmwareVersion = firmwareLine.Substring("version".Length, firmwareLine.Length - "version".Length).Trim();

			// Update database parameter
			AddParam(ParamPath_FirmwareVersion, new StringValue(firmwareVersion), VarDef_FirmwareVersion);

			// Update device info
			GetDeviceInfo().FirmwareVersion = firmwareVersion;

			// Done
			_last_GetFirmwareVersion = DateTime.Now;
			// The timestamp is advanced only after a successful parse, so failed queries leave the
			// hold-off window where it was.
			return firmwareVersion;
		}

		/// <summary>Retrieve device brand</summary>
		/// <param name="param">Device.Brand</param>
		/// <remarks>
		/// @verbatim
		/// Xs-Net#show brand
		/// Communication Software Ltd
		/// @endverbatim
		/// </remarks>
		private static bool Read_DeviceBrand(Variable param, out Exception catchedException)
		{
			XSNetDriver driver = null;
			try { driver = param.Root.Tag as XSNetDriver; }
			catch (Exception) { }
			catchedException = null;
			if (driver == null)
				return false;
			return driver.GetBrand(out catchedException) != null;
		}
		private string GetBrand()
		{
			Exception catchedException;
			return GetBrand(out catchedException);
		}
		private string GetBrand(out Exception catchedException)
		{
			String brand = null;
			if (Debug) SystemLog.Debug(string.Format("GetBrand"));
			catchedException = null;
			// Same hold-off cache as the firmware version, keyed on _last_GetBrand.
			if (DateTime.Now < _last_GetBrand + HoldOffTime_GetBrand)
			{
				brand = GetParamStringValue(ParamPath_DeviceBrand);
				if (brand != null)
					return brand;
			}

			if (Debug) SystemLog.Debug(string.Format("XSNetDriver.{0}()", "GetBrand"));
			List<string> commandResponse = ExecuteCommand("GetBrand", "show brand", Terminal.Mode.Exec);
			if (commandResponse == null)
				return null;
			// The brand is the first line with non-blank text, trimmed, and blank lines before it
			// are skipped.
			for (int n = 0; n < commandResponse.Count; n++)
			{
				if (commandResponse[n].Trim().Length > 0)
				{
					brand = commandResponse[n].Trim();
					break;
				}
			}
			// An empty or all-blank response is logged as invalid and stores nothing.
			if (string.IsNullOrEmpty(brand))
			{
				SystemLogErrorInvalidResponse("GetBrand");
				return null;
			}

			// Update database parameter
			AddParam(ParamPath_DeviceBrand, new StringValue(brand), VarDef_DeviceBrand);

			// Update device
			GetDeviceInfo().ManufacturerName = brand;

			// Done
			_last_GetBrand = DateTime.Now;
			return brand;
		}

		/// <summary>Retrieve device MAC address</summary>
		/// <param name="param">Device.MacAddress</param>
		/// <remarks>
		/// @verbatim
		/// Xs-Net#show mac
		/// Switch MAC: 00:e0:a7:3a:12:04
		/// Port ge9 MAC: 00:e0:a7:3a:12:0c
		/// Port ge10 MAC: 00:e0:a7:3a:12:0d
		/// Port ge11 MAC: 00:e0:a7:3a:12:0e
		/// Port ge12 MAC: 00:e0:a7:3a:12:0f
		/// Port ge13 MAC: 00:e0:a7:3a:12:10
		/// Port ge14 MAC: 00:e0:a7:3a:12:11
		/// Port ge15 MAC: 00:e0:a7:3a:12:12
		/// Port ge16 MAC: 00:e0:a7:3a:12:13
		/// Port ge17 MAC: 00:e0:a7:3a:12:14
		/// Port ge18 MAC: 
		/// Port ge19 MAC: 
		/// Port ge20 MAC: 
		/// Port ge21 MAC: 
		/// Port g1 MAC: 00:e0:a7:3a:12:06
		/// Port g2 MAC: 00:e0:a7:3a:12:04
		/// Port g3 MAC: 00:e0:a7:3a:12:05
		/// Port g4 MAC: 00:e0:a7:3a:12:06
		/// Port g5 MAC: 00:e0:a7:3a:12:07
		/// Port g6 MAC: 00:e0:a7:3a:12:09
		/// Port g7 MAC: 00:e0:a7:3a:12:0a
		/// Port g8 MAC: 00:e0:a7:3a:12:0b
		/// Xs-Net#
		/// @endverbatim
		/// </remarks>
		private static bool Read_MacAddress(Variable param, out Exception catchedException)
		{
			XSNetDriver driver = null;
			try { driver = param.Root.Tag as XSNetDriver; }
			catch (Exception) { }
			catchedException = null;
			if (driver == null)
				return false;
			return driver.GetMacAddress(out catchedException) != null;
		}
		private string GetMacAddress()
		{
			Exception catchedException;
			return GetMacAddress(out catchedException);
		}
		private string GetMacAddress(out Exception catchedException)
		{
			String switchMacAddress = null;
			if (Debug) SystemLog.Debug(string.Format("GetMacAddress"));
			catchedException = null;
			// Same hold-off cache as the other getters, keyed on _last_GetMacAddress.
			if (DateTime.Now < _last_GetMacAddress + HoldOffTime_GetMacAddress)
			{
				switchMacAddress = GetParamStringValue(ParamPath_MacAddress);
				if (switchMacAddress != null)
					return switchMacAddress;
			}

			// First time this methods runs or update needed
			if (Debug) SystemLog.Debug(string.Format("XSNetDriver.{0}()", "GetMacAddress"));
			List<string> commandResponse = ExecuteCommand("GetMacAddress", "show mac", Terminal.Mode.Exec);
			if (commandResponse == null)
				return null;

			// Pass one, collect macaddresses from response
			List<KeyValuePair<string, string>> interfaceMacAddressList = new List<KeyValuePair<string, string>>();
			// Lines are parsed lower-cased, so interface names and MAC text are stored in lower
			// case.
			foreach (string line in commandResponse)
			{
				string responseLine = line.ToLower().Trim();
				if (responseLine.StartsWith("switch "))  // Switch MAC: 00:e0:a7:3a:12:04
				{
					int macPos = responseLine.IndexOf("mac: ");
					// "mac: " must appear after the "switch " prefix; the text after it goes
					// through FormatMacAddress.
					if (macPos >= "switch ".Length)
						switchMacAddress = FormatMacAddress(responseLine.Substring(macPos + "mac: ".Length));
				}
				else if (responseLine.StartsWith("port "))  // Port ge9 MAC: 00:e0:a7:3a:12:0c
				{
					int macPos = responseLine.IndexOf("mac: ");
					if (macPos >= "port ".Length)
					{
						// The name is cut from position 5 up to the MAC marker; "mac: " and "port
						// " both have five characters, so for "port ge9 mac: ..." macPos is 9 and
						// the trimmed slice is "ge9".
						string interfaceName = responseLine.Substring("mac: ".Length, macPos - "mac: ".Length).Trim();
						if (!string.IsNullOrEmpty(interfaceName))
						{
							string macAddress = FormatMacAddress(responseLine.Substring(macPos + "mac: ".Length));
							interfaceMacAddressList.Add(new KeyValuePair<string, string>(interfaceName, macAddress));
						}
					}
				}
			}
			// Without a switch MAC line nothing is stored, not even the port addresses collected
			// above, and the hold-off timestamp is not advanced.
			if (string.IsNullOrEmpty(switchMacAddress))
				return null;

			// Pass two, update database

			// Device MAC address
			AddParam(ParamPath_MacAddress, new StringValue(switchMacAddress), VarDef_MacAddress);
			// The switch MAC also goes into the device info; each collected port then fills the
			// per-interface MAC template through AddParam, which stores the path even if
			// InitParams never defined it for that interface.
			GetDeviceInfo(true).MacAddress = switchMacAddress;

			// Interface MAC addresses
			foreach (KeyValuePair<string, string> interfaceMacAddress in interfaceMacAddressList)
				AddParam(string.Format(ParamPath_InterfaceXMacAddress, interfaceMacAddress.Key), new StringValue(interfaceMacAddress.Value), VarDef_InterfaceXMacAddress);

			// Done
			_last_GetMacAddress = DateTime.Now;
			return switchMacAddress;
		}
    }
}
