/*
 * Pushes configuration changes from driver parameters to a managed network device as command-line
 * text, then mirrors each accepted value back into the driver's parameter tree. Most settings
 * follow the same path: a static handler recovers the driver from the variable's root tag and
 * casts the incoming value, an instance writer checks the argument, sends one command through
 * ExecuteCommand in configuration or interface-configuration mode, and calls AddParam only when
 * the command returns non-null. The subnet mask is different: it is held in shared fields with a
 * timestamp and sent only together with a pending IP address inside a time window. DHCP range
 * writes combine the new end with the other end read from the current parameters.
 */
#region Using directives

using System;
using Obnenex;
using T = GARTETRO.XSNetDriver.Terminal;

#endregion

namespace GARTETRO {
	//
    // CLASS: XSNetDriver
	//
	public partial class XSNetDriver : Driver {
        #region Methods -> Driver properties

        #region Methods -> Driver properties -> IP address and subnet mask

        #region Methods -> Driver properties -> IP address and subnet mask -> SubnetMask

        /// <summary>
        /// Convenience overload for callers that do not need the exception result.
        /// </summary>
        private bool WriteSubnetMask(IPAddressValue subnetMaskValue) {
            Exception catchedException;
            return WriteSubnetMask(subnetMaskValue, out catchedException);
        } // End of WriteSubnetMask

        /// <summary>
        /// Stores the mask as the pending half of an address/mask pair and tries to send the pair;
        /// the mask alone is never sent.
        /// </summary>
        private bool WriteSubnetMask(IPAddressValue subnetMaskValue, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteSubnetMask", subnetMaskValue));
            }
            catchedException = null;
            // A null mask is refused with false, and nothing is stored or sent.
            if ((subnetMaskValue == null)
             ) {
                return false;
            }
            // The timestamp goes with the value so WriteIpAddressAndSubnet can drop the mask once
            // it is older than the pairing window.
            _writeSubnetMaskValue = subnetMaskValue;
            _writeSubnetMaskValueTime = DateTime.Now;
            // Returns true while the address half is still missing, so a caller cannot tell
            // "queued" from "written".
            return WriteIpAddressAndSubnet(out catchedException);
        } // End of WriteSubnetMask

        /// <summary>
        /// Joins the pending address and mask into one command once both are present and fresh.
        /// Returns true without sending anything while either half is missing or expired. Example
        /// with a window of 5 seconds: a mask written at t=0 and an address at t=3 are sent
        /// together at t=3. If the address arrives at t=6, the mask has expired and is cleared, so
        /// the address waits for a new mask.
        /// </summary>
        private bool WriteIpAddressAndSubnet(out Exception catchedException) {
            // A value set more than the window ago is discarded, so a stale half is never paired
            // with a new one.
            if (_writeIpAddressValueTime < (DateTime.Now - _writeIpAddressAndSubnetInterTime)) {
                _writeIpAddressValue = null;
            }
            if (_writeSubnetMaskValueTime < (DateTime.Now - _writeIpAddressAndSubnetInterTime)) {
                _writeSubnetMaskValue = null;
            }
            // Waiting for the other half counts as success, and the out exception is still
            // assigned because every return path must set it.
            if ((_writeIpAddressValue == null) || (_writeSubnetMaskValue == null)) {
                catchedException = null;
                return true;
            }
            // IPAddressAndSubnet builds the single combined string that the device write takes.
            string ipAddressAndSubnet = new IPAddressAndSubnet(_writeIpAddressValue, _writeSubnetMaskValue).IpAddressAndSubnet;
            // Both halves are cleared before the send, so a failed write does not leave a pair
            // behind that a later call would send again.
            _writeIpAddressValue = null;
            _writeSubnetMaskValue = null;
            // Calls the overload that takes the combined string; its result becomes the result of
            // the mask write.
            return WriteIpAddressAndSubnet(ipAddressAndSubnet, out catchedException);
        } // End of WriteIpAddressAndSubnet

        /// <summary>
        /// Guards text that is pasted into a device command line. Any control character, such as
        /// CR, LF or tab, rejects the text, so one argument cannot end the current command and
        /// start another. Null and empty strings pass here, and callers that need a value check for
        /// that themselves.
        /// </summary>
        private static bool IsSingleLineArgument(string text) {
            // Null is accepted; callers such as WriteNtpServer reject it separately with
            // string.IsNullOrEmpty.
            if (text == null) {
                return true;
            }
            // Checks every character. Printable characters, including spaces, are allowed.
            foreach (char c in text) {
                if (char.IsControl(c)) {
                    return false;
                }
            }
            return true;
        } // End of IsSingleLineArgument

        #endregion

        #region Methods -> Driver properties -> IP address and subnet mask -> DefaultGateway

        /// <summary>
        /// Write handler for the default-gateway variable, using the shared (Variable, Value, out
        /// Exception) signature. It finds the owning driver through the variable's root tag and
        /// passes the value on as a string.
        /// </summary>
        private static Boolean Write_IpDefaultGateway(Obnenex.Variable
         param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                // The try/catch turns a variable with no reachable root into a null driver, and
                // the null check below turns that into a false result.
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            string data = value.CastToString().Value;
            // The out parameter is already assigned above, so this early return is valid.
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteIpDefaultGateway(data, out catchedException);
        } // End of Write_IpDefaultGateway

        private bool WriteIpDefaultGateway(string defaultGateway) {
            Exception catchedException;
            return WriteIpDefaultGateway(defaultGateway, out catchedException);
        } // End of WriteIpDefaultGateway

        /// <summary>
        /// Sets or removes the device's default gateway in configuration mode. On success it
        /// updates both the current and static gateway parameters and both device-info gateway
        /// fields.
        /// </summary>
        private bool WriteIpDefaultGateway(string defaultGateway, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteIpDefaultGateway", defaultGateway));
            }
            catchedException = null;
            // Null and empty pass this check on purpose, because below they mean "remove the
            // gateway".
            if (!IsSingleLineArgument(defaultGateway)) {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid arguments", "WriteIpDefaultGateway"));
                return false;
            }
            string command = "ip default-gateway";
            if (string.IsNullOrEmpty(defaultGateway) || (defaultGateway == "0.0.0.0")) {
                command = "no " + command;
            }
            else {
                command = command + " " + defaultGateway;
            }
            // A null result from ExecuteCommand means the device write failed. The method returns
            // before any cached value changes, so parameters keep their previous values.
            if (ExecuteCommand("WriteIpDefaultGateway", command, T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_CurrentDefaultGateway, new IPAddressValue(defaultGateway), VarDef_CurrentDefaultGateway);
            AddParam(ParamPath_StaticDefaultGateway, new IPAddressValue(defaultGateway), VarDef_StaticDefaultGateway);
            // The device-info record is updated as well, so its configured and actual gateway stay
            // in step with the parameters.
            GetDeviceInfo(false).ConfigDefaultGateway = defaultGateway;
            GetDeviceInfo(false).ActualDefaultGateway = defaultGateway;
            return true;
        } // End of WriteIpDefaultGateway

        #endregion

        #endregion

        #region Methods -> Driver properties -> NTP

        /// <summary>
        /// Write handler for the NTP server variable. It recovers the driver from the root tag and
        /// forwards the value as a string.
        /// </summary>
        private static Boolean Write_NtpServer(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            string data = value.CastToString().Value;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteNtpServer(data, out catchedException);
        } // End of Write_NtpServer

        private bool WriteNtpServer(string ntpServer) {
            Exception catchedException;
            return WriteNtpServer(ntpServer, out catchedException);
        } // End of WriteNtpServer

        /// <summary>
        /// Sends "ntp server &lt;name&gt;" in configuration mode and caches the name in the NTP
        /// server parameter on success.
        /// </summary>
        private bool WriteNtpServer(string ntpServer, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteNtpServer", ntpServer));
            }
            catchedException = null;
            // An NTP server is required, unlike the gateway, so null or empty is logged as an
            // error. Control characters are rejected too.
            if (string.IsNullOrEmpty(ntpServer) || !IsSingleLineArgument(ntpServer)) {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid arguments", "WriteNtpServer"));
                return false;
            }
            // Example: "pool" becomes "ntp server pool". A null command result leaves the
            // parameter unchanged.
            if (ExecuteCommand("WriteNtpServer", "ntp server " + ntpServer, T.Mode.Configuration, null, null) == null) {
                return false;
            }
            // The parameter mirrors the device only after the command is accepted.
            AddParam(ParamPath_NtpServer, new StringValue(ntpServer), VarDef_NtpServer);
            return true;
        } // End of WriteNtpServer

        /// <summary>
        /// Write handler for the NTP polling interval. It casts the value to int before finding the
        /// driver's writer.
        /// </summary>
        private static Boolean Write_NtpPollingInterval(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            // If the cast throws, the interval stays 0, and 0 is sent to the device.
            int data = 0;
            try {
                data = value.CastToInt().Value;
            } catch (Exception) {
            }
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteNtpPollingInterval(data, out catchedException);
        } // End of Write_NtpPollingInterval

        private bool WriteNtpPollingInterval(int ntpPollingInterval) {
            Exception catchedException;
            return WriteNtpPollingInterval(ntpPollingInterval, out catchedException);
        } // End of WriteNtpPollingInterval

        /// <summary>
        /// Sends "ntp polling-interval N" with no range check, so any int, including 0 or a
        /// negative value, goes to the device as-is.
        /// </summary>
        private bool WriteNtpPollingInterval(int ntpPollingInterval, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteNtpPollingInterval", ntpPollingInterval));
            }
            catchedException = null;
            // The int is formatted with ToString, so it cannot contain control characters and
            // needs no single-line check.
            if (ExecuteCommand("WriteNtpPollingInterval", "ntp polling-interval " + ntpPollingInterval.ToString(), T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_NtpPollingInterval, new IntValue(ntpPollingInterval), VarDef_NtpPollingInterval);
            return true;
        } // End of WriteNtpPollingInterval

        /// <summary>
        /// Write handler for the NTP enable flag. A value that cannot be cast to bool falls back to
        /// false, which disables NTP.
        /// </summary>
        private static Boolean Write_NtpEnable(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            // The default false matters: a failed cast sends the "no" form of the command.
            bool data = false;
            try {
                data = value.CastToBool().Value;
            } catch (Exception) {
            }
            catchedException = null;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteNtpEnable(data, out catchedException);
        } // End of Write_NtpEnable

        private bool WriteNtpEnable(bool enable) {
            Exception catchedException;
            return WriteNtpEnable(enable, out catchedException);
        } // End of WriteNtpEnable

        /// <summary>
        /// Turns NTP on or off with one command and mirrors the flag in the NTP enable parameter.
        /// </summary>
        private bool WriteNtpEnable(bool enable, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteNtpEnable", enable));
            }
            catchedException = null;
            // true sends "ntp enable" and false sends "no ntp enable".
            if (ExecuteCommand("WriteNtpEnable", (enable ? "" : "no ") + "ntp enable", T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_NtpEnable, new BoolValue(enable), VarDef_NtpEnable);
            return true;
        } // End of WriteNtpEnable

        #endregion

        #region Methods -> Driver properties -> SNMP

        #region Methods -> Driver properties -> SNMP -> server

        /// <summary>
        /// Write handler for the SNMP get community string; forwards the value to the instance
        /// writer as text.
        /// </summary>
        private static Boolean Write_SnmpServerGetCommunityString(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            string data = value.CastToString().Value;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteSnmpServerGetCommunityString(data, out catchedException);
        } // End of Write_SnmpServerGetCommunityString

        private bool WriteSnmpServerGetCommunityString(string communityString) {
            Exception catchedException;
            return WriteSnmpServerGetCommunityString(communityString, out catchedException);
        } // End of WriteSnmpServerGetCommunityString

        /// <summary>
        /// Sets the read community with "snmp-server community get &lt;text&gt;" and caches it in
        /// the parameter on success.
        /// </summary>
        private bool WriteSnmpServerGetCommunityString(string communityString, out Exception catchedException) {
            if (Debug) {
                // The community string is logged as "***" so debug output does not show its value.
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteSnmpServerGetCommunityString", "***"));
            }
            catchedException = null;
            if (!IsSingleLineArgument(communityString)) {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid arguments", "WriteSnmpServerGetCommunityString"));
                return false;
            }
            // An empty string passes the single-line check, and the command is then sent with
            // nothing after "get".
            if (ExecuteCommand("WriteSnmpServerGetCommunityString", "snmp-server community get " + communityString, T.Mode.Configuration, null, null) == null) {
                return false;
            }
            // The real string, not the mask, is stored in the parameter tree.
            AddParam(ParamPath_SnmpServerGetCommunityString, new StringValue(communityString), VarDef_SnmpServerGetCommunityString);
            return true;
        } // End of WriteSnmpServerGetCommunityString

        /// <summary>
        /// Write handler for the SNMP set community string; it mirrors the get handler above.
        /// </summary>
        private static Boolean Write_SnmpServerSetCommunityString(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            string data = value.CastToString().Value;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteSnmpServerSetCommunityString(data, out catchedException);
        } // End of Write_SnmpServerSetCommunityString

        private bool WriteSnmpServerSetCommunityString(string communityString) {
            Exception catchedException;
            return WriteSnmpServerSetCommunityString(communityString, out catchedException);
        } // End of WriteSnmpServerSetCommunityString

        /// <summary>
        /// Same flow as the get community writer, using "snmp-server community set &lt;text&gt;".
        /// The value is masked in the debug log.
        /// </summary>
        private bool WriteSnmpServerSetCommunityString(string communityString, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteSnmpServerSetCommunityString", "***"));
            }
            catchedException = null;
            if (!IsSingleLineArgument(communityString)) {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid arguments", "WriteSnmpServerSetCommunityString"));
                return false;
            }
            if (ExecuteCommand("WriteSnmpServerSetCommunityString", "snmp-server community set " + communityString, T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_SnmpServerSetCommunityString, new StringValue(communityString), VarDef_SnmpServerSetCommunityString);
            return true;
        } // End of WriteSnmpServerSetCommunityString

        /// <summary>
        /// Write handler for the SNMP contact text.
        /// </summary>
        private static Boolean Write_SnmpServerContact(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            string data = value.CastToString().Value;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteSnmpServerContact(data, out catchedException);
        } // End of Write_SnmpServerContact

        private bool WriteSnmpServerContact(string contact) {
            Exception catchedException;
            return WriteSnmpServerContact(contact, out catchedException);
        } // End of WriteSnmpServerContact

        /// <summary>
        /// Sends "snmp-server contact &lt;text&gt;". Spaces inside the text are passed on as they
        /// are, because only control characters are refused.
        /// </summary>
        private bool WriteSnmpServerContact(string contact, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteSnmpServerContact", contact));
            }
            catchedException = null;
            if (!IsSingleLineArgument(contact)) {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid arguments", "WriteSnmpServerContact"));
                return false;
            }
            if (ExecuteCommand("WriteSnmpServerContact", "snmp-server contact " + contact, T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_SnmpServerContact, new StringValue(contact), VarDef_SnmpServerContact);
            return true;
        } // End of WriteSnmpServerContact

        /// <summary>
        /// Write handler for the SNMP description text.
        /// </summary>
        private static Boolean Write_SnmpServerDescription(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            string data = value.CastToString().Value;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteSnmpServerDescription(data, out catchedException);
        } // End of Write_SnmpServerDescription

        private bool WriteSnmpServerDescription(string description) {
            Exception catchedException;
            return WriteSnmpServerDescription(description, out catchedException);
        } // End of WriteSnmpServerDescription

        /// <summary>
        /// Sends "snmp-server description &lt;text&gt;" and caches the text on success.
        /// </summary>
        private bool WriteSnmpServerDescription(string description, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteSnmpServerDescription", description));
            }
            catchedException = null;
            if (!IsSingleLineArgument(description)) {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid arguments", "WriteSnmpServerDescription"));
                return false;
            }
            if (ExecuteCommand("WriteSnmpServerDescription", "snmp-server description " + description, T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_SnmpServerDescription, new StringValue(description), VarDef_SnmpServerDescription);
            return true;
        } // End of WriteSnmpServerDescription

        /// <summary>
        /// Write handler for the SNMP server enable flag. A failed bool cast becomes false and
        /// disables the server.
        /// </summary>
        private static Boolean Write_SnmpServerEnable(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            bool data = false;
            try {
                data = value.CastToBool().Value;
            } catch (Exception) {
            }
            catchedException = null;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteSnmpServerEnable(data, out catchedException);
        } // End of Write_SnmpServerEnable

        private bool WriteSnmpServerEnable(bool enable) {
            Exception catchedException;
            return WriteSnmpServerEnable(enable, out catchedException);
        } // End of WriteSnmpServerEnable

        /// <summary>
        /// Sends "snmp-server enable" for true and "no snmp-server enable" for false, then stores
        /// the flag.
        /// </summary>
        private bool WriteSnmpServerEnable(bool enable, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteSnmpServerEnable", enable));
            }
            catchedException = null;
            if (ExecuteCommand("WriteSnmpServerEnable", (enable ? "" : "no ") + "snmp-server enable", T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_SnmpServerEnable, new BoolValue(enable), VarDef_SnmpServerEnable);
            return true;
        } // End of WriteSnmpServerEnable

        /// <summary>
        /// Write handler for the SNMP location text.
        /// </summary>
        private static Boolean Write_SnmpServerLocation(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            string data = value.CastToString().Value;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteSnmpServerLocation(data, out catchedException);
        } // End of Write_SnmpServerLocation

        private bool WriteSnmpServerLocation(string location) {
            Exception catchedException;
            return WriteSnmpServerLocation(location, out catchedException);
        } // End of WriteSnmpServerLocation

        /// <summary>
        /// Sends "snmp-server location &lt;text&gt;" and caches the text on success.
        /// </summary>
        private bool WriteSnmpServerLocation(string location, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteSnmpServerLocation", location));
            }
            catchedException = null;
            if (!IsSingleLineArgument(location)) {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid arguments", "WriteSnmpServerLocation"));
                return false;
            }
            if (ExecuteCommand("WriteSnmpServerLocation", "snmp-server location " + location, T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_SnmpServerLocation, new StringValue(location), VarDef_SnmpServerLocation);
            return true;
        } // End of WriteSnmpServerLocation

        /// <summary>
        /// Write handler for a numbered trap receiver's community string. The trap number comes
        /// from the variable itself, so one handler serves every trap slot.
        /// </summary>
        private static Boolean Write_SnmpServerTrapsXCommunityString(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            // The trap number is read before the driver null check, so it is computed even when
            // the write ends up returning false.
            int trapNumber = GetSnmpServerTrapNumberFromParam(param);
            string data = value.CastToString().Value;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteSnmpServerTrapsXCommunityString(trapNumber, data, out catchedException);
        } // End of Write_SnmpServerTrapsXCommunityString

        private bool WriteSnmpServerTrapsXCommunityString(int trapNumber, string trapCommunityString) {
            Exception catchedException;
            return WriteSnmpServerTrapsXCommunityString(trapNumber, trapCommunityString, out catchedException);
        } // End of WriteSnmpServerTrapsXCommunityString

        /// <summary>
        /// Sets the community of one trap receiver. Example: trap 2 with "c" sends "snmp-server
        /// trap-community 2 c".
        /// </summary>
        private bool WriteSnmpServerTrapsXCommunityString(int trapNumber, string trapCommunityString, out Exception catchedException) {
            if (Debug) {
                // Only the trap number is logged in clear; the community string is masked.
                Obnenex.SystemLog.Debug(string.Format("{0}( {1}, {2} )", "WriteSnmpServerTrapsXCommunityString", trapNumber, "***"));
            }
            catchedException = null;
            if (!IsSingleLineArgument(trapCommunityString)) {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid arguments", "WriteSnmpServerTrapsXCommunityString"));
                return false;
            }
            // The trap number is an int and needs no single-line check; only the community text is
            // checked above.
            if (ExecuteCommand("WriteSnmpServerTrapsXCommunityString", "snmp-server trap-community " + trapNumber.ToString() + " " + trapCommunityString, T.Mode.Configuration, null, null) == null) {
                return false;
            }
            // The parameter path is a format pattern filled with the trap number, so each trap
            // slot keeps its own cached value.
            AddParam(string.Format(ParamPath_SnmpServerTrapsXCommunityString, trapNumber), new StringValue(trapCommunityString), VarDef_SnmpServerTrapsXCommunityString);
            return true;
        } // End of WriteSnmpServerTrapsXCommunityString

        #endregion

        #region Methods -> Driver properties -> SNMP -> trap

        #region Methods -> Driver properties -> SNMP -> trap -> IpAddress

        /// <summary>
        /// Write handler for a numbered trap receiver's IP address; the slot number comes from the
        /// variable.
        /// </summary>
        private static Boolean Write_SnmpServerTrapsXIPAddress(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            int trapNumber = GetSnmpServerTrapNumberFromParam(param);
            string data = value.CastToString().Value;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteSnmpServerTrapsXIPAddress(trapNumber, data, out catchedException);
        } // End of Write_SnmpServerTrapsXIPAddress

        private bool WriteSnmpServerTrapsXIPAddress(int trapNumber, string trapCommunityString) {
            Exception catchedException;
            return WriteSnmpServerTrapsXIPAddress(trapNumber, trapCommunityString, out catchedException);
        } // End of WriteSnmpServerTrapsXIPAddress

        /// <summary>
        /// Sets the trap receiver address with "snmp-server trap-ipaddress &lt;n&gt;
        /// &lt;address&gt;". The address is checked only for control characters, not for IP syntax,
        /// and is cached as a string value.
        /// </summary>
        private bool WriteSnmpServerTrapsXIPAddress(int trapNumber, string ipAddress, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1}, {2} )", "WriteSnmpServerTrapsXIPAddress", trapNumber, ipAddress));
            }
            catchedException = null;
            if (!IsSingleLineArgument(ipAddress)) {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid arguments", "WriteSnmpServerTrapsXIPAddress"));
                return false;
            }
            // Example: trap 1 with address A sends "snmp-server trap-ipaddress 1 A" in
            // configuration mode.
            if (ExecuteCommand("WriteSnmpServerTrapsXIPAddress", "snmp-server trap-ipaddress " + trapNumber.ToString() + " " + ipAddress, T.Mode.Configuration, null, null) == null) {
                return false;
            }
            // The cached value is a StringValue, unlike the gateway, which uses IPAddressValue.
            AddParam(string.Format(ParamPath_SnmpServerTrapsXIPAddress, trapNumber), new StringValue(ipAddress), VarDef_SnmpServerTrapsXIPAddress);
            return true;
        } // End of WriteSnmpServerTrapsXIPAddress

        #endregion

        #region Methods -> Driver properties -> SNMP -> trap -> type

        /// <summary>
        /// Write handler for the link-down trap flag. Here the bool cast is not wrapped in a try,
        /// so a cast exception propagates to the caller.
        /// </summary>
        private static Boolean Write_SnmpServerTrapTypeLinkDown(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            // Unlike the enable handlers above, there is no false default here.
            bool data = value.CastToBool().Value;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteSnmpServerTrapTypeLinkDown(data, out catchedException);
        } // End of Write_SnmpServerTrapTypeLinkDown

        private bool WriteSnmpServerTrapTypeLinkDown(bool enable) {
            Exception catchedException;
            return WriteSnmpServerTrapTypeLinkDown(enable, out catchedException);
        } // End of WriteSnmpServerTrapTypeLinkDown

        /// <summary>
        /// Enables or disables link-down traps with "snmp-server trap-type enable linkDown",
        /// prefixed by "no " when disabling.
        /// </summary>
        private bool WriteSnmpServerTrapTypeLinkDown(bool enable, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteSnmpServerTrapTypeLinkDown", enable));
            }
            catchedException = null;
            // Example: false sends "no snmp-server trap-type enable linkDown".
            if (ExecuteCommand("WriteSnmpServerTrapTypeLinkDown", (enable ? "" : "no ") + "snmp-server trap-type enable linkDown", T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_SnmpServerTrapTypeLinkDown, new BoolValue(enable), VarDef_SnmpServerTrapTypeLinkDown);
            return true;
        } // End of WriteSnmpServerTrapTypeLinkDown

        /// <summary>
        /// Write handler for the link-up trap flag. As with link-down, a cast exception is not
        /// caught here.
        /// </summary>
        private static Boolean Write_SnmpServerTrapTypeLinkUp(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            bool data = value.CastToBool().Value;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteSnmpServerTrapTypeLinkUp(data, out catchedException);
        } // End of Write_SnmpServerTrapTypeLinkUp

        private bool WriteSnmpServerTrapTypeLinkUp(bool enable) {
            Exception catchedException;
            return WriteSnmpServerTrapTypeLinkUp(enable, out catchedException);
        } // End of WriteSnmpServerTrapTypeLinkUp

        /// <summary>
        /// Enables or disables link-up traps with "snmp-server trap-type enable linkUp", prefixed
        /// by "no " when disabling.
        /// </summary>
        private bool WriteSnmpServerTrapTypeLinkUp(bool enable, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteSnmpServerTrapTypeLinkUp", enable));
            }
            catchedException = null;
            if (ExecuteCommand("WriteSnmpServerTrapTypeLinkUp", (enable ? "" : "no ") + "snmp-server trap-type enable linkUp", T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_SnmpServerTrapTypeLinkUp, new BoolValue(enable), VarDef_SnmpServerTrapTypeLinkUp);
            return true;
        } // End of WriteSnmpServerTrapTypeLinkUp

        #endregion

        #endregion

        #region Methods -> Driver properties -> SNMP -> v3

        /// <summary>
        /// Write handler for the SNMPv3 user name.
        /// </summary>
        private static Boolean Write_SnmpServerV3User(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            string data = value.CastToString().Value;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteSnmpServerV3User(data, out catchedException);
        } // End of Write_SnmpServerV3User

        private bool WriteSnmpServerV3User(string name) {
            Exception catchedException;
            return WriteSnmpServerV3User(name, out catchedException);
        } // End of WriteSnmpServerV3User

        /// <summary>
        /// Sends "snmp-server v3-user &lt;name&gt;" and caches the name. Empty names pass the
        /// single-line check.
        /// </summary>
        private bool WriteSnmpServerV3User(string name, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteSnmpServerV3User", name));
            }
            catchedException = null;
            if (!IsSingleLineArgument(name)) {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid arguments", "WriteSnmpServerV3User"));
                return false;
            }
            if (ExecuteCommand("WriteSnmpServerV3User", "snmp-server v3-user " + name, T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_SnmpServerV3User, new StringValue(name), VarDef_SnmpServerV3User);
            return true;
        } // End of WriteSnmpServerV3User

        #endregion

        #endregion

        #region Methods -> Driver properties -> DHCP server

        #region Methods -> Driver properties -> DHCP server -> Range

        /// <summary>
        /// Write handler for the lower end of the DHCP range. The device takes both ends in one
        /// command, so the current upper end is read from the driver's parameters and sent with the
        /// new lower end.
        /// </summary>
        private static Boolean Write_DhcpServerRangeMin(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            // This cast is not inside a try, so a failing cast throws out of the handler.
            string valueMinString = value.CastToString().Value;
            // The fallback uses the new lower end as the upper end too. Example: writing min M
            // when no max parameter can be read sends "dhcp-server range M M".
            string valueMaxString = valueMinString;
            try {
                // If the driver is null or the parameter lookup fails, the exception is caught and
                // the fallback above stays.
                valueMaxString = xSNetDriver.GetParameterByPath(ParamPath_DhcpServerRangeMax).Value.CastToString().Value;
            } catch (Exception) {
            }
            // The null check comes after the lookup; a null driver has only produced a caught
            // exception in the try above.
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteDhcpServerRange(valueMinString, valueMaxString, out catchedException);
        } // End of Write_DhcpServerRangeMin

        /// <summary>
        /// Write handler for the upper end of the DHCP range. It reads the current lower end from
        /// the driver's parameters so both ends are sent together.
        /// </summary>
        private static Boolean Write_DhcpServerRangeMax(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            string valueMaxString = value.CastToString().Value;
            // If the lower end cannot be read, the new upper end is used for both ends.
            string valueMinString = valueMaxString;
            try {
                valueMinString = xSNetDriver.GetParameterByPath(ParamPath_DhcpServerRangeMin).Value.CastToString().Value;
            } catch (Exception) {
            }
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteDhcpServerRange(valueMinString, valueMaxString, out catchedException);
        } // End of Write_DhcpServerRangeMax

        private bool WriteDhcpServerRange(string rangeMin, string rangeMax) {
            Exception catchedException;
            return WriteDhcpServerRange(rangeMin, rangeMax, out catchedException);
        } // End of WriteDhcpServerRange

        /// <summary>
        /// Writes both ends of the DHCP range in one command and, on success, stores both end
        /// parameters. This keeps the lower and upper parameters in step with what was sent.
        /// </summary>
        private bool WriteDhcpServerRange(string rangeMin, string rangeMax, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1}, {2} )", "WriteDhcpServerRangeMax", rangeMin, rangeMax));
            }
            catchedException = null;
            // Each end is checked separately. Either one with a control character rejects the
            // whole write.
            if (!IsSingleLineArgument(rangeMin) || !IsSingleLineArgument(rangeMax)) {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid arguments", "WriteDhcpServerRangeMax"));
                return false;
            }
            // Example: min A and max B send "dhcp-server range A B" in configuration mode.
            if (ExecuteCommand("WriteDhcpServerRangeMax", "dhcp-server range " + rangeMin + " " + rangeMax, T.Mode.Configuration, null, null) == null) {
                return false;
            }
            // Both ends are stored even though only one of them changed, so the fallback value
            // (min equal to max) also becomes the cached state.
            AddParam(ParamPath_DhcpServerRangeMin, new StringValue(rangeMin), VarDef_DhcpServerRangeMin);
            AddParam(ParamPath_DhcpServerRangeMax, new StringValue(rangeMax), VarDef_DhcpServerRangeMax);
            return true;
        } // End of WriteDhcpServerRange

        #endregion

        /// <summary>
        /// Write handler for the DHCP server subnet mask, passed on as text.
        /// </summary>
        private static Boolean Write_DhcpServerSubnetMask(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            string data = value.CastToString().Value;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteDhcpServerSubnetMask(data, out catchedException);
        } // End of Write_DhcpServerSubnetMask

        private bool WriteDhcpServerSubnetMask(string subnetMask) {
            Exception catchedException;
            return WriteDhcpServerSubnetMask(subnetMask, out catchedException);
        } // End of WriteDhcpServerSubnetMask

        /// <summary>
        /// Sends "dhcp-server subnet-mask &lt;text&gt;". This mask is stored only as a string
        /// parameter and does not use the address/mask pairing of WriteSubnetMask.
        /// </summary>
        private bool WriteDhcpServerSubnetMask(string subnetMask, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteDhcpServerSubnetMask", subnetMask));
            }
            catchedException = null;
            if (!IsSingleLineArgument(subnetMask)) {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid arguments", "WriteDhcpServerSubnetMask"));
                return false;
            }
            if (ExecuteCommand("WriteDhcpServerSubnetMask", "dhcp-server subnet-mask " + subnetMask, T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_DhcpServerSubnetMask, new StringValue(subnetMask), VarDef_DhcpServerSubnetMask);
            return true;
        } // End of WriteDhcpServerSubnetMask

        /// <summary>
        /// Write handler for the DHCP lease time. A failed int cast becomes 0.
        /// </summary>
        private static Boolean Write_DhcpServerLeaseTime(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            // The default 0 is what gets sent when the value cannot be cast to int.
            int data = 0;
            try {
                data = value.CastToInt().Value;
            } catch (Exception) {
            }
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteDhcpServerLeaseTime(data, out catchedException);
        } // End of Write_DhcpServerLeaseTime

        private bool WriteDhcpServerLeaseTime(int leaseTime) {
            Exception catchedException;
            return WriteDhcpServerLeaseTime(leaseTime, out catchedException);
        } // End of WriteDhcpServerLeaseTime

        /// <summary>
        /// Sends "dhcp-server lease-time N" with no range check and caches N as an int on success.
        /// </summary>
        private bool WriteDhcpServerLeaseTime(int leaseTime, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteDhcpServerLeaseTime", leaseTime));
            }
            catchedException = null;
            // Example: 3600 sends "dhcp-server lease-time 3600".
            if (ExecuteCommand("WriteDhcpServerLeaseTime", "dhcp-server lease-time " + leaseTime.ToString(), T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_DhcpServerLeaseTime, new IntValue(leaseTime), VarDef_DhcpServerLeaseTime);
            return true;
        } // End of WriteDhcpServerLeaseTime

        #endregion

        #region Methods -> Driver properties -> LLDP

        /// <summary>
        /// Write handler for the LLDP enable flag. A failed bool cast becomes false and disables
        /// LLDP.
        /// </summary>
        private static Boolean Write_LldpEnable(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            bool data = false;
            try {
                data = value.CastToBool().Value;
            } catch (Exception) {
            }
            catchedException = null;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteLldpEnable(data, out catchedException);
        } // End of Write_LldpEnable

        private bool WriteLldpEnable(bool enable) {
            Exception catchedException;
            return WriteLldpEnable(enable, out catchedException);
        } // End of WriteLldpEnable

        /// <summary>
        /// Sends "lldp enable" or "no lldp enable" in configuration mode, then mirrors the flag.
        /// </summary>
        private bool WriteLldpEnable(bool enable, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1} )", "WriteLldpEnable", enable));
            }
            catchedException = null;
            if (ExecuteCommand("WriteLldpEnable", (enable ? "" : "no ") + "lldp enable", T.Mode.Configuration, null, null) == null) {
                return false;
            }
            AddParam(ParamPath_LldpEnable, new BoolValue(enable), VarDef_LldpEnable);
            return true;
        } // End of WriteLldpEnable

        #endregion

        #region Methods -> Driver properties -> IfXTable

        #region Methods -> Driver properties -> IfXTable -> ifMtu

        /// <summary>
        /// Write handler for one interface's MTU. The interface name comes from the variable, so
        /// one handler serves every interface entry.
        /// </summary>
        private static Boolean Write_InterfaceMtu(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            // The name is taken before the cast; a null or empty name is rejected by the writer,
            // not here.
            string interfaceName = GetInterfaceNameFromParam(param);
            int data = 0;
            try {
                data = value.CastToInt().Value;
            } catch (Exception) {
            }
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteInterfaceMtu(interfaceName, data, out catchedException);
        } // End of Write_InterfaceMtu

        private bool WriteInterfaceMtu(string interfaceName, int mtu) {
            Exception catchedException;
            return WriteInterfaceMtu(interfaceName, mtu, out catchedException);
        } // End of WriteInterfaceMtu

        /// <summary>
        /// Sets the MTU of one interface by running "mtu N" in interface-configuration mode for
        /// that interface. On success it stores the value under that interface's parameter path.
        /// </summary>
        private bool WriteInterfaceMtu(string interfaceName, int mtu, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1}, {2} )", "WriteInterfaceMtu", interfaceName, mtu));
            }
            catchedException = null;
            // The interface name must be non-empty and a single line, and the MTU must be
            // positive. A failed cast upstream gives 0 and is rejected here.
            if (string.IsNullOrEmpty(interfaceName) || !IsSingleLineArgument(interfaceName) || (mtu <= 0)) {
                SystemLog.Error(string.Format("{0}: invalid arguments", "WriteInterfaceMtu"));
                return false;
            }
            // Unlike the global settings, this command runs in interface-configuration mode, and
            // the interface name is passed as the fourth argument.
            if (ExecuteCommand("WriteInterfaceMtu", "mtu " + mtu.ToString(), T.Mode.InterfaceConfiguration, interfaceName, null) == null) {
                return false;
            }
            AddParam(string.Format(ParamPath_InterfaceXMtu, interfaceName), new IntValue(mtu), VarDef_InterfaceXMtu);
            return true;
        } // End of WriteInterfaceMtu

        #endregion

        /// <summary>
        /// Write handler for one interface's flow-control setting. A failed string cast leaves it
        /// empty, and the writer then rejects it.
        /// </summary>
        private static Boolean Write_InterfaceFlowControl(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            catchedException = null;
            string interfaceName = GetInterfaceNameFromParam(param);
            // Starting from "" rather than null still fails the writer's non-empty check.
            string data = "";
            try {
                data = value.CastToString().Value;
            } catch (Exception) {
            }
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteInterfaceFlowControl(interfaceName, data, out catchedException);
        } // End of Write_InterfaceFlowControl

        private bool WriteInterfaceFlowControl(string interfaceName, string flowControlString) {
            Exception catchedException;
            return WriteInterfaceFlowControl(interfaceName, flowControlString, out catchedException);
        } // End of WriteInterfaceFlowControl

        /// <summary>
        /// Sets flow control on one interface with "flowcontrol &lt;text&gt;" in
        /// interface-configuration mode. The text is passed as-is, with no check against a fixed
        /// set of words.
        /// </summary>
        private bool WriteInterfaceFlowControl(string interfaceName, string flowControlString, out Exception catchedException) {
            if (Debug) {
                Obnenex.SystemLog.Debug(string.Format("{0}( {1}, {2} )", "WriteInterfaceFlowControl", interfaceName, flowControlString));
            }
            catchedException = null;
            // Both the interface name and the setting must be non-empty and free of control
            // characters.
            if (string.IsNullOrEmpty(interfaceName) || string.IsNullOrEmpty(flowControlString)
             || !IsSingleLineArgument(interfaceName) || !IsSingleLineArgument(flowControlString)) {
                SystemLog.Error(string.Format("{0}: invalid arguments", "WriteInterfaceFlowControl"));
                return false;
            }
            if (ExecuteCommand("WriteInterfaceFlowControl", "flowcontrol " + flowControlString, T.Mode.InterfaceConfiguration, interfaceName, null) == null) {
                return false;
            }
            AddParam(string.Format(ParamPath_InterfaceXFlowControl, interfaceName), new StringValue(flowControlString), VarDef_InterfaceXFlowControl);
            return true;
        } // End of WriteInterfaceFlowControl

        #endregion

        #region Methods -> Driver properties -> VLAN

        /// <summary>
        /// Write handler for the VLAN mode. A failed int cast becomes 0, which is then passed to
        /// the writer.
        /// </summary>
        private static Boolean Write_VlanMode(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException) {
            XSNetDriver xSNetDriver = null;
            try {
                xSNetDriver = param.Root.Tag as XSNetDriver;
            } catch (Exception) {
            }
            // The default 0 is what reaches the writer when the cast fails.
            int data = 0;
            try {
                data = value.CastToInt().Value;
            } catch (Exception) {
            }
            catchedException = null;
            if (xSNetDriver == null) {
                return false;
            }
            return xSNetDriver.WriteVlanMode(data, out catchedException);
        } // End of Write_VlanMode

        /// <summary>
        /// Convenience overload that discards the out exception, like the other single-argument
        /// writers.
        /// </summary>
        private bool WriteVlanMode(int vlanMode) {
            Exception catchedException;
            return WriteVlanMode(vlanMode, out catchedException);
        }
		#endregion

		#endregion
	} // End of XSNetDriver
}
