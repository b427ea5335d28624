/*
 * Reads and writes device parameters over HTTP and carries out the driver's system and imaging
 * commands. The typed Param*Value helpers look a parameter up in the local store. When asked, they
 * query the device for a parameter the store lacks, and they fall back to a default when it stays
 * missing or can't be cast. Writes post "path=value" lines to the parameter endpoint. Responses
 * are parsed line by line into the store while it is locked. Each command handler refuses when the
 * device isn't started or the command has the wrong type, then calls a device endpoint, writes
 * parameters, or delegates to _services, turning exceptions into error responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;
using DeviceIO;
using Obnenex;

namespace GARTETRO
{
    /// <summary>
    /// Driver for the device software
    /// </summary>
    public partial class SpiDriver : Driver
    {
        // ************************************
        // Parameter helper functions

        private string ParamStringValue(string spiParamPath, string defaultValue = null, bool updateIfNotFound = false)
        {
            // Starts from the default, so a missing parameter and a failed cast both return it;
            // with the default left at null, the caller gets null in either case.
            var result = defaultValue;
            // With updateIfNotFound true, a parameter absent from the local store costs one device
            // query before the default is used.
            var param = GetParamByPath(spiParamPath, updateIfNotFound);
            if (param != null)
            {
                try
                {
                    result = param.Value.CastToString().Value;
                }
                catch (Exception)
                {
                    // ignored, return defaultValue
                }
            }
            return result;
        }

        /// <summary>
        /// Same pattern as ParamStringValue but casting to int. The -1 default lets callers that
        /// only act on positive values, such as the RTSP port check in GetVideoRtspUris, treat an
        /// unknown value as not set.
        /// </summary>
        private int ParamIntValue(string spiParamPath, int defaultValue = -1, bool updateIfNotFound = false)
        {
            var result = defaultValue;
            var param = GetParamByPath(spiParamPath, updateIfNotFound);
            if (param != null)
            {
                try
                {
                    result = param.Value.CastToInt().Value;
                }
                catch (Exception)
                {
                    // ignored, return defaultValue
                }
            }
            return result;
        }

        /// <summary>
        /// Same pattern with a bool cast. SystemReboot and SystemIdentify pass true as the default,
        /// so an unknown or unreadable support flag does not block those commands.
        /// </summary>
        private bool ParamBoolValue(string spiParamPath, bool defaultValue = false, bool updateIfNotFound = false)
        {
            var result = defaultValue;
            var param = GetParamByPath(spiParamPath, updateIfNotFound);
            if (param != null)
            {
                try
                {
                    result = param.Value.CastToBool().Value;
                }
                catch (Exception)
                {
                    // ignored, return defaultValue
                }
            }
            return result;
        }

        /// <summary>
        /// Reads a comma-separated string parameter as a list. For example, "a,b,c" gives
        /// ["a","b","c"]. Items are not trimmed, so "a, b" gives "a" and " b".
        /// </summary>
        private List<string> ParamListValue(string spiParamPath, List<string> defaultValue = null, bool updateIfNotFound = false)
        {
            // Starts from null rather than the default, so the default is applied only after the
            // parse attempt and is then copied.
            List<string> result = null;
            var param = GetParamByPath(spiParamPath, updateIfNotFound);
            if (param != null)
            {
                try
                {
                    var s = param.Value.CastToString().Value;
                    // A null or empty string gives no list, so it falls through to the default,
                    // the same as a missing parameter or a failed cast.
                    if (!string.IsNullOrEmpty(s))
                    {
                        result = s.Split(',').ToList();
                    }
                }
                catch (Exception)
                {
                    // ignored, return defaultValue
                }
            }
            // The default is copied item by item, so a caller that changes the returned list does
            // not change the list it passed in. If the parse and the default both give nothing,
            // null is returned.
            if (result == null && defaultValue != null)
            {
                result = new List<string>();
                foreach (var item in defaultValue)
                {
                    result.Add(item);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Checks the local parameter store first and asks the device only when the parameter is
        /// missing and updateIfNotFound is set. Each missing parameter triggers its own request.
        /// </summary>
        private Variable GetParamByPath(string spiParamPath, bool updateIfNotFound = false)
        {
            var result = GetParameterByPath(spiParamPath);
            if (result == null && updateIfNotFound)
            {
                // Query device for the parameter
                var results = new List<Variable>();
                // The request's own results list is discarded. The second lookup succeeds only if
                // the query placed the parameter in the store that GetParameterByPath reads. On a
                // failed query, result stays null.
                if (Error.IsOK(GetParams( "Variable", new List<string> { spiParamPath }, results)))
                {
                    result = GetParameterByPath(spiParamPath);
                }
            }
            return result;
        }

        // ************************************

        private Error GetParams(string caller, List<string> paramNames, List<Variable> results, bool includeDefinitions = false)
        {
            // This overload takes the exception from GetResponse and drops it, so only the
            // returned Error shows a failure.
            var request = new GetParamsRequest(this, caller, paramNames, includeDefinitions);
            return request.GetResponse(results, out Exception dummyException);
        }

        /// <summary>
        /// Same request as the overload above, but hands the caught exception back so the caller
        /// can inspect or log it.
        /// </summary>
        private Error GetParams(string caller, List<string> paramNames, List<Variable> results, bool includeDefinitions, out Exception catchedException)
        {
            var request = new GetParamsRequest(this, caller, paramNames, includeDefinitions);
            return request.GetResponse(results, out catchedException);
        }

        private Error WriteParams(string caller, List<Variable> parameters, List<Variable> results)
        {
            // Convenience overload that drops the caught exception; callers see only the returned
            // Error.
            return WriteParams(caller, parameters, results, out Exception dummyException);
        }

        private Error WriteParams(string caller, List<Variable> parameters, List<Variable> results, out Exception catchedException)
        {
            // Cleared first, so the caller sees null whenever every step succeeds.
            catchedException = null;
            var sb = new StringBuilder();
            foreach (var v in parameters)
            {
                // Builds one "path=value" line per parameter, with the path joined by '.'. A value
                // that contains a line break is refused, since it would split into an extra line in
                // the request body.
                var value = v.Value.CastToString().Value;
                if (value != null && value.IndexOfAny(new[] { '\r', '\n' }) >= 0)
                {
                    // The whole write stops at the first bad value, before anything is posted, so
                    // no partial set of parameters reaches the device.
                    catchedException = new ArgumentException(string.Format("Invalid value for parameter {0}", v.GetPath('.')));
                    return new Error(Error.Codes.ErrorProcessing, null, catchedException);
                }
                sb.AppendLine(string.Format("{0}={1}", v.GetPath('.'), value));
            }
            // All parameters go in one POST body. A transport failure comes back through
            // catchedException and becomes an ErrorProcessing error without any response lines
            // being parsed.
            var responseLines = HttpPost(caller, "/api/param.cgi", sb.ToString(), out catchedException);
            if (catchedException != null)
            {
                return new Error(Error.Codes.ErrorProcessing, null, catchedException);
            }
            // The response lines are parsed the same way as a read: each returned parameter is
            // stored and added to results, without definitions attached.
            return HandleParamResponseLines(responseLines, results, false);
        }

        /// <summary>
        /// Always returns null, meaning OK. Malformed lines and per-line exceptions are logged and
        /// skipped, so callers see success even when some lines were dropped.
        /// </summary>
        private Error HandleParamResponseLines(List<string> responseLines, List<Variable> results, bool includeDefinitions = false)
        {
            // A null or empty response leaves the store and results untouched, and returns before
            // the lock is taken.
            if (responseLines == null || responseLines.Count == 0)
            {
                return null; // OK
            }
            // The parameter store stays locked for the whole batch, labelled with this driver and
            // method. Every path after this point goes through the finally block that releases it,
            // including exceptions.
            Parameters.Lock(String.Format("{0}.HandleParamResponseLines", this));
            try
            {
                foreach (var line in responseLines)
                {
                    try
                    {
                        // Trim removes leading and trailing whitespace, including any trailing
                        // carriage return, before the split.
                        var s = line.Trim();
                        // Only the first '=' splits the line. For example, "A.B=x=y" gives the
                        // name "A.B" and the value "x=y". A line without '=' is logged as a
                        // warning and skipped.
                        var equalIndex = s.IndexOf('=');
                        if (equalIndex < 0)
                        {
                            SystemLog.Warning(String.Format("SpiDriver.HandleParamResponseLines: invalid response \"{0}\"", s));
                            continue;
                        }
                        var name = s.Substring(0, equalIndex);
                        var startIndex = equalIndex + 1;
                        var value = s.Substring(startIndex, s.Length - startIndex);

                        // An error line is stored under the parameter name with ErrorPrefix
                        // removed. Only values starting with "501" are dropped. Any other error
                        // value is stored and returned as if it were the parameter's value.
                        if (name.StartsWith(ErrorPrefix))
                        {
                            name = name.Substring(ErrorPrefix.Length, name.Length - ErrorPrefix.Length);
                            // Parameter error
                            if (value.StartsWith("501"))
                            {
                                // NOP since the message has been handled elsewhere, but we don't want
                                // it also in the results
                                continue;
                            }
                        }

                        var definition = NewDefinition(name); // a Definition works for all Values
                        // The raw string is assigned through a fresh value from that definition,
                        // then stored with AddParameter before the result entry is built.
                        var paramValue = definition.NewValue().Assign(value);
                        AddParameter(name, paramValue, definition);

                        // The definition is attached to the returned variable only when
                        // includeDefinitions is set, while AddParameter always receives it.
                        var param = new Variable(name, paramValue, includeDefinitions ? definition : null);
                        results.Add(param);

                        UpdateDeviceInfo(name, value); // maybe we can find updated and important info, like software version and device name
                    }
                    catch (Exception e)
                    {
                        // Don't report errors here, since it will happen each time get params is used.
                        SystemLog.Debug(String.Format("{0}.HandleParamResponseLines: response line {1}: exception: {2}", this, line, e.Message));
                    }
                }
            }
            catch (Exception e)
            {
                // Don't report errors here, since it will happen each time get params is used.
                SystemLog.Debug(String.Format("{0}.HandleParamResponseLines: exception: {1}", this, e.Message));
            }
            finally
            {
                Parameters.Release();
            }
            return null; // OK
        }

        /// <summary>
        /// Reboot device
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private Response SystemReboot(Command command)
        {
            // Each refusal below is logged as a warning and returned as a response; nothing is
            // sent to the device in those cases.
            if (!IsStarted())
            {
                var message = "Device is Offline";
                SystemLog.Warning(String.Format("{0}.SystemReboot: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            // Uses a default of true and queries the device if the flag isn't stored yet. The
            // reboot is refused only when the flag is found and reads false.
            if (!ParamBoolValue(ParamPath_RebootSupported, true, true) /*true = update param now*/)
            {
                // This check is not strictly needed here, due the client side has checked this already,
                // but it can help detecting issues in the check client side
                var message = "Reboot is not supported by this device";
                SystemLog.Warning(String.Format("{0}.SystemReboot: NotSupported: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.NotSupported, "Reboot is not supported by this device");
            }
            // The send REBOOT to the device, which will give a HTTP response, followed by a close connection.
            // The reboot will start about 500 milliseconds after the response has been sent.
            // The device also sends an SNMP trap just before reboot.
            HttpGet("SystemReboot", "/api/reboot.cgi", out Exception catchedException, SystemRebootTimeout);
            if (catchedException != null)
            {
                // Hack: GetResponse doesn't support a HTTP response with no message body
                if (catchedException is Error.Exception)
                {
                    // If the device did not send a response body before reboot
                    if ((catchedException as Error.Exception).Error.HasInnerException() && (catchedException as Error.Exception).Error.InnerException.HResult == -2146233079)
                    {
                        catchedException = null;
                        // Timeout error is not an error
                    }
                    else if (Error.IsTimeout((catchedException as Error.Exception).Error))
                    {
                        catchedException = null;
                    }
                }
                if (catchedException != null)
                {
                    return NewResponse(command, Error.GetExceptionError(catchedException));
                }
            }

            // Success means only that the request was accepted. The device then goes offline while
            // it restarts.
            return NewOkResponse(command);
        }

        /// <summary>
        /// Restore factory defaults (returns Response later)
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private Response SystemFactoryDefaults(Command command)
        {
            // The Log collects this command's messages and is handed to NewResponse inside the
            // using block, before it is disposed.
            using (var log = new Log())
            {
                // Needs both a started device and _services, since the reset itself is delegated
                // to _services.
                if (!IsStarted() || _services == null)
                {
                    var message = "Device is Offline";
                    SystemLog.Warning(String.Format("{0}.SystemFactoryDefaults: Refused: {1}", this, message));
                    return NewResponse(command, Response.ResultCodes.Offline, message);
                }
                var cmd = command as SystemFactoryDefaultsCommand;
                if (cmd == null)
                {
                    var message = "Invalid command";
                    SystemLog.Warning(String.Format("{0}.SystemFactoryDefaults: Refused: {1}", this, message));
                    return NewResponse(command, Response.ResultCodes.Offline, message);
                }
                // With keepNetworkSettings set, the flag is passed to _services unchanged; this
                // handler does no other processing of it.
                var keepNetworkSettings = cmd.KeepNetworkSettings;
                Error caughtError;
                try
                {
                    // Will activate the device automatic rescan
                    caughtError = _services.FactoryDefaults(keepNetworkSettings, log);
                }
                catch (Exception e)
                {
                    // Exceptions from the services call are wrapped as ErrorProcessing, so the
                    // handler returns a response instead of throwing.
                    caughtError = new Error(Error.Codes.ErrorProcessing, null, e);
                }
                return NewResponse(command, caughtError, log);
            }
        }

        /// <summary>
        /// Make the device visual identify itself
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private Response SystemIdentify(Command command)
        {
            if (!IsStarted())
            {
                var message = "Device is Offline";
                SystemLog.Warning(String.Format("{0}.SystemIdentify: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            // As in SystemReboot, an unknown or unreadable flag counts as supported, and the
            // device is queried if the flag isn't stored yet.
            if(!ParamBoolValue(ParamPath_IdentifySupported, true, true) /*true = update param now*/)
            {
                // This check is not strictly needed here, due the client side has checked this already,
                // but it can help detecting issues in the check client side
                var message = "Identify is not supported by this device";
                SystemLog.Warning(String.Format("{0}.SystemIdentify: NotSupported: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.NotSupported, "Identify is not supported by this device");
            }
            // Device flashes with a LED
            HttpGet("SystemIdentify", "/api/identify.cgi", out Exception catchedException);
            if (catchedException != null)
            {
                return NewResponse(command, Error.GetExceptionError(catchedException));
            }
            return NewOkResponse(command);
        }

        /// <summary>
        /// Answer with information about primary network interface
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private Response GetNetworkSettings(Command command)
        {
            if (!IsStarted())
            {
                var message = "Device is Offline";
                SystemLog.Warning(String.Format("{0}.GetNetworkSettings: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }

            // Only interface 1 is supported from this driver, since the parameter API don't support more than 1.
            var deviceInfo = GetDeviceInfo();
            var dhcp = false;
            System.Net.IPAddress ipAddress = null;
            System.Net.IPAddress subnetMask = null;
            System.Net.IPAddress defaultGateway = null;
            // Without device info or actual settings, the response reports DHCP off and null for
            // all three addresses.
            if (deviceInfo != null && deviceInfo.ActualNetworkSettings != null)
            {
                // Use the actual settings, not the changed settings (which requires a reboot to apply)
                dhcp = deviceInfo.ActualNetworkSettings.DhcpEnabled;
                // Each address is parsed on its own. A string that isn't a valid address gives
                // null for that field only.
                if (!System.Net.IPAddress.TryParse(deviceInfo.ActualNetworkSettings.IpAddress, out ipAddress))
                {
                    ipAddress = null;
                }
                if (!System.Net.IPAddress.TryParse(deviceInfo.ActualNetworkSettings.SubnetMask, out subnetMask))
                {
                    subnetMask = null;
                }
                if (!System.Net.IPAddress.TryParse(deviceInfo.ActualNetworkSettings.DefaultGateway, out defaultGateway))
                {
                    defaultGateway = null;
                }
            }
            return new SystemGetNetworkSettingsResponse(dhcp, ipAddress, subnetMask, defaultGateway);            
        }

        /// <summary>
        /// Change network configuration (device has to reboot first)
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private Response ChangeNetworkSettings(Command command)
        {
            if (!IsStarted())
            {
                var message = "Device is Offline";
                SystemLog.Warning(String.Format("{0}.ChangeNetworkSettings: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            // Refusals follow the same pattern as the other handlers, and nothing is written when
            // the command is not a SystemChangeNetworkSettingsCommand.
            var cmd = command as SystemChangeNetworkSettingsCommand;
            if(cmd == null)
            {
                var message = "Invalid command";
                SystemLog.Warning(String.Format("{0}.ChangeNetworkSettings: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            var vars = new List<Variable>();
            // Index 1 fills the interface number in each path format. DHCP is always written,
            // while the address, mask and gateway are added only when the command carries them, so
            // absent ones are not sent.
            vars.Add(new Variable(String.Format(ParamPath_NetworkXDhcp, 1), new BoolValue(cmd.Dhcp)));
            if (cmd.HasIPAddress())
            {
                vars.Add(new Variable(String.Format(ParamPath_NetworkXStaticIpAddress, 1), new IPAddressValue(cmd.IPAddress)));
            }
            if (cmd.HasSubnetMask())
            {
                vars.Add(new Variable(String.Format(ParamPath_NetworkXStaticSubnetMask, 1), new IPAddressValue(cmd.SubnetMask)));
            }
            if (cmd.HasDefaultGateway())
            {
                vars.Add(new Variable(String.Format(ParamPath_NetworkXStaticDefaultGateway, 1), new IPAddressValue(cmd.DefaultGateway)));
            }
            var results = new List<Variable>();
            // All settings go in one WriteParameters call. Any error there stops the handler
            // before a reboot is attempted.
            if (Error.IsError(WriteParameters(vars, results)))
            {
                var message = "Failed to change network settings";
                SystemLog.Error(String.Format("{0}.ChangeNetworkSettings: Failed: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.SystemError, message);
            }
            // The reboot goes through SystemReboot with a new command, so that method's started
            // and support checks apply. If the reboot fails, the parameters already written stay
            // written and the command reports SystemError.
            if(cmd.Reboot)
            {
                // Reboot now to make the change take effect
                var rebootResponse = SystemReboot(new SystemRebootCommand());
                if(rebootResponse == null || !rebootResponse.IsOK())
                {
                    var message = "Failed to reboot device";
                    SystemLog.Error(String.Format("{0}.ChangeNetworkSettings: Failed: {1}", this, message));
                    return NewResponse(command, Response.ResultCodes.SystemError, message);
                }
            }
            // A Device Offline is also supposed to occur
            return NewOkResponse(command);
        }

        /// <summary>
        /// Change name of this device
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private Response ChangeDeviceName(Command command)
        {
            if (!IsStarted())
            {
                var message = "Device is Offline";
                SystemLog.Warning(String.Format("{0}.ChangeDeviceName: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            var cmd = command as SystemChangeDeviceNameCommand;
            if (cmd == null)
            {
                var message = "Invalid command";
                SystemLog.Warning(String.Format("{0}.ChangeDeviceName: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            var vars = new List<Variable>();
            // The name is sent as a single string parameter. The results of the write are used
            // only for the error check.
            vars.Add(new Variable(ParamPath_DeviceName, new StringValue(cmd.Name)));
            var results = new List<Variable>();
            if (Error.IsError(WriteParameters(vars, results)))
            {
                var message = "Failed to change device name";
                SystemLog.Error(String.Format("{0}.ChangeDeviceName: Failed: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.SystemError, message);
            }
            return NewOkResponse(command);
        }

        /// <summary>
        /// Change user's password
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private Response ChangePassword(Command command)
        {
            // Unlike the handlers without a Log, refusals here go both to the system log and to
            // the command's log, which is returned with the response.
            using (var log = new Log())
            {
                if (!IsStarted() || _services == null)
                {
                    var message = "Device is Offline";
                    var warning = String.Format("{0}.ChangePassword: Refused: {1}", this, message);
                    SystemLog.Warning(warning);
                    log.Warning(warning);
                    return NewResponse(command, Response.ResultCodes.Offline, message, log);
                }
                var cmd = command as SystemChangePasswordCommand;
                if (cmd == null)
                {
                    var message = "Invalid command";
                    var warning = String.Format("{0}.ChangePassword: Refused: {1}", this, message);
                    SystemLog.Warning(warning);
                    log.Warning(warning);
                    return NewResponse(command, Response.ResultCodes.Offline, message, log);
                }
                var newPassword = cmd.NewPassword;
                Error caughtError;
                try
                {
                    // The new password is passed straight to _services. Any exception becomes an
                    // ErrorProcessing error carried in the response together with the log.
                    caughtError = _services.ChangePassword(newPassword, log);
                }
                catch (Exception e)
                {
                    caughtError = new Error(Error.Codes.ErrorProcessing, null, e);
                }
                return NewResponse(command, caughtError, log);
            }
        }

        /// <summary>
        /// Answers a yes/no check. Only the offline and wrong-type cases give an error response;
        /// every other outcome is a SystemCanBackupToFolderResponse.
        /// </summary>
        private Response CanBackupToFolder(Command command)
        {
            if (!IsStarted() || _services == null)
            {
                var message = "Device is Offline";
                SystemLog.Warning(String.Format("{0}.CanBackupToFolder: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            var cmd = command as SystemCanBackupToFolderCommand;
            if (cmd == null)
            {
                var message = "Invalid command";
                SystemLog.Warning(String.Format("{0}.CanBackupToFolder: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            var folder = cmd.Folder;
            var result = false;
            try
            {
                // Check is just meant for client side validation, and ideally don't share much implementation 
                // with BackupToFolder.
                result = _services.CanBackupToFolder(folder);
            }
            catch (Exception)
            {
                // NOP
            }
            return new SystemCanBackupToFolderResponse(result);
        }

        /// <summary>
        /// Follows the same shape as ChangePassword: it refuses when offline or given the wrong
        /// command type, delegates to _services with the log, and wraps exceptions as
        /// ErrorProcessing.
        /// </summary>
        private Response BackupToFolder(Command command)
        {
            using (var log = new Log())
            {
                if (!IsStarted() || _services == null)
                {
                    var message = "Device is Offline";
                    var warning = String.Format("{0}.BackupToFolder: Refused: {1}", this, message);
                    SystemLog.Warning(warning);
                    log.Warning(warning);
                    return NewResponse(command, Response.ResultCodes.Offline, message, log);
                }
                var cmd = command as SystemBackupToFolderCommand;
                if (cmd == null)
                {
                    var message = "Invalid command";
                    var warning = String.Format("{0}.BackupToFolder: Refused: {1}", this, message);
                    SystemLog.Warning(warning);
                    log.Warning(warning);
                    return NewResponse(command, Response.ResultCodes.Offline, message, log);
                }
                var folder = cmd.Folder;
                Error caughtError;
                try
                {
                    caughtError = _services.BackupToFolder(folder, log);
                }
                catch (Exception e)
                {
                    caughtError = new Error(Error.Codes.ErrorProcessing, null, e);
                }
                return NewResponse(command, caughtError, log);
            }
        }

        /// <summary>
        /// Follows the same shape as BackupToFolder. The folder and both keep flags go to _services
        /// unchanged.
        /// </summary>
        private Response RestoreFromFolder(Command command)
        {
            using (var log = new Log())
            {
                if (!IsStarted() || _services == null)
                {
                    var message = "Device is Offline";
                    var warning = String.Format("{0}.RestoreFromFolder: Refused: {1}", this, message);
                    SystemLog.Warning(warning);
                    log.Warning(warning);
                    return NewResponse(command, Response.ResultCodes.Offline, message, log);
                }
                var cmd = command as SystemRestoreFromFolderCommand;
                if (cmd == null)
                {
                    var message = "Invalid command";
                    var warning = String.Format("{0}.RestoreFromFolder: Refused: {1}", this, message);
                    SystemLog.Warning(warning);
                    log.Warning(warning);
                    return NewResponse(command, Response.ResultCodes.Offline, message, log);
                }
                var folder = cmd.Folder;
                var keepNetworkSettings = cmd.KeepNetworkSettings;
                var keepSslCertificates = cmd.KeepSslCertificates;
                Error caughtError;
                try
                {
                    // Will return response before the device is restarted and potentially new network address
                    caughtError = _services.RestoreFromFolder(folder, keepNetworkSettings, keepSslCertificates, log);
                }
                catch (Exception e)
                {
                    caughtError = new Error(Error.Codes.ErrorProcessing, null, e);
                }
                return NewResponse(command, caughtError, log);
            }
        }

        /// <summary>
        /// Yes/no check like CanBackupToFolder. Exceptions from _services give false, not an error
        /// response.
        /// </summary>
        private Response CanUpgradeFirmwareFromFile(Command command)
        {
            if (!IsStarted() || _services == null)
            {
                var message = "Device is Offline";
                SystemLog.Warning(String.Format("{0}.CanUpgradeFirmwareFromFile: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            var cmd = command as SystemCanUpgradeFirmwareFromFileCommand;
            if (cmd == null)
            {
                var message = "Invalid command";
                SystemLog.Warning(String.Format("{0}.CanUpgradeFirmwareFromFile: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            var filename = cmd.Filename;
            var result = false;
            try
            {
                // Check is just meant for client side validation, and ideally don't share much implementation 
                // with UpgradeFirmwareFromFile
                result = _services.CanUpgradeFirmwareFromFile(filename);
            }
            catch (Exception)
            {
                // NOP
            }
            return new SystemCanUpgradeFirmwareFromFileResponse(result);
        }

        /// <summary>
        /// Yes/no check like CanUpgradeFirmwareFromFile but for a folder, with the same handling:
        /// exceptions give false.
        /// </summary>
        private Response CanUpgradeFirmwareFromFolder(Command command)
        {
            if (!IsStarted() || _services == null)
            {
                var message = "Device is Offline";
                SystemLog.Warning(String.Format("{0}.CanUpgradeFirmwareFromFolder: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            var cmd = command as SystemCanUpgradeFirmwareFromFolderCommand;
            if (cmd == null)
            {
                var message = "Invalid command";
                SystemLog.Warning(String.Format("{0}.CanUpgradeFirmwareFromFolder: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            var folder = cmd.Folder;
            var result = false;
            try
            {
                // Check is just meant for client side validation, and ideally don't share much implementation 
                // with UpgradeFirmwareFromFolder
                result = _services.CanUpgradeFirmwareFromFolder(folder);
            }
            catch (Exception)
            {
                // NOP
            }
            return new SystemCanUpgradeFirmwareFromFolderResponse(result);
        }

        private Response UpgradeFirmwareFromFile(Command command)
        {
            using (var log = new Log())
            {
                if (!IsStarted() || _services == null)
                {
                    var message = "Device is Offline";
                    var warning = String.Format("{0}.UpgradeFirmwareFromFile: Refused: {1}", this, message);
                    SystemLog.Warning(warning);
                    log.Warning(warning);
                    return NewResponse(command, Response.ResultCodes.Offline, message, log);
                }
                var cmd = command as SystemUpgradeFirmwareFromFileCommand;
                if (cmd == null)
                {
                    var message = "Invalid command";
                    var warning = String.Format("{0}.UpgradeFirmwareFromFile: Refused: {1}", this, message);
                    SystemLog.Warning(warning);
                    log.Warning(warning);
                    return NewResponse(command, Response.ResultCodes.Offline, message, log);
                }
                var filename = cmd.Filename;
                Error caughtError;
                try
                {
                    // The progress callback is registered only for the duration of the upgrade
                    // call.
                    _services.SetProgressDelegate(SetProgress);
                    caughtError = _services.UpgradeFirmwareFromFile(filename, log);
                }
                catch (Exception e)
                {
                    caughtError = new Error(Error.Codes.ErrorProcessing, null, e);
                }
                finally
                {
                    // The finally block clears the callback and the cached firmware version on
                    // success, error and exception alike, so no version from before the upgrade
                    // stays cached.
                    _services.SetProgressDelegate(null);
                    GetDeviceInfo().FirmwareVersion = null;
                }
                return NewResponse(command, caughtError, log);
            }
        }

        private Response UpgradeFirmwareFromFolder(Command command)
        {
            using (var log = new Log())
            {
                if (!IsStarted() || _services == null)
                {
                    var message = "Device is Offline";
                    var warning = String.Format("{0}.UpgradeFirmwareFromFolder: Refused: {1}", this, message);
                    SystemLog.Warning(warning);
                    log.Warning(warning);
                    return NewResponse(command, Response.ResultCodes.Offline, message, log);
                }
                var cmd = command as SystemUpgradeFirmwareFromFolderCommand;
                if (cmd == null)
                {
                    var message = "Invalid command";
                    var warning = String.Format("{0}.UpgradeFirmwareFromFolder: Refused: {1}", this, message);
                    SystemLog.Warning(warning);
                    log.Warning(warning);
                    return NewResponse(command, Response.ResultCodes.Offline, message, log);
                }
                var folder = cmd.Folder;
                Error caughtError;
                try
                {
                    // Registers SetProgress just before the upgrade; the finally block below
                    // removes it again.
                    _services.SetProgressDelegate(SetProgress);
                    // Keep this thread alive until progress is done, which the client side is aware of due the Response
                    caughtError = _services.UpgradeFirmwareFromFolder(folder, log);
                }
                catch (Exception e)
                {
                    caughtError = new Error(Error.Codes.ErrorProcessing, null, e);
                }
                finally
                {
                    _services.SetProgressDelegate(null);
                    // Clears the cached firmware version after every outcome, as in
                    // UpgradeFirmwareFromFile.
                    GetDeviceInfo().FirmwareVersion = null;
                }
                return NewResponse(command, caughtError, log);
            }
        }

        /// <summary>
        /// Get video inputs
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private Response GetVideoInputs(Command command)
        {
            if (!IsStarted())
            {
                var message = "Device is Offline";
                SystemLog.Warning(String.Format("{0}.GetVideoInputs: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            if (!(command is ImagingGetVideoInputsCommand))
            {
                var message = "Invalid command";
                SystemLog.Warning(String.Format("{0}.GetVideoInputs: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            List<VideoInput> videoInputs = null;

            // The input count is fetched from the device if it isn't stored. A count of 0 or an
            // unreadable count leaves videoInputs null, so the response carries null rather than
            // an empty list.
            var count = ParamIntValue(ParamPath_VideoInputCount, 0, true);
            if (count > 0)
            {
                videoInputs = new List<VideoInput>();

                // Inputs are numbered from 1 and named by that number as a string; the same index
                // fills the parameter path formats.
                for (int i = 1; i <= count; i++)
                {
                    var videoInput = i.ToString();
                    List<VideoInput.Encoder> encoders = null;
                    var codecs = ParamStringValue(String.Format(ParamPath_VideoInputXCodecList, i), null, true);
                    // An input with no codec list gets a null encoder list but is still added to
                    // the result.
                    if (!string.IsNullOrEmpty(codecs))
                    {
                        encoders = new List<VideoInput.Encoder>();
                        foreach (var codec in codecs.Split(','))
                        {
                            List<VideoInput.Stream> streams = null;
                            // For example, input 1 with codecs "H264,MJPEG", 2 H264 streams and 0
                            // MJPEG streams gives encoder H264 with streams "1" and "2", and
                            // encoder MJPEG with a null stream list.
                            var streamCount = ParamIntValue(String.Format(ParamPath_VideoInputXYStreamCount, i, codec), 0, true);
                            if (streamCount > 0)
                            {
                                streams = new List<VideoInput.Stream>();
                                for (int j = 1; j <= streamCount; j++)
                                {
                                    var stream = new VideoInput.Stream(j.ToString());
                                    streams.Add(stream);
                                }
                            }
                            var encoder = new VideoInput.Encoder(codec, streams);
                            encoders.Add(encoder);
                        }
                    }
                    var input = new VideoInput(videoInput, encoders);
                    videoInputs.Add(input);
                }
            }
            return new ImagingGetVideoInputsResponse(videoInputs);
        }

        /// <summary>
        /// Get video RTSP URIs
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private Response GetVideoRtspUris(Command command)
        {
            if (!IsStarted())
            {
                var message = "Device is Offline";
                SystemLog.Warning(String.Format("{0}.GetVideoRtspUris: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            var cmd = command as ImagingGetRtspUrisCommand;
            if (cmd == null)
            {
                var message = "Invalid command";
                SystemLog.Warning(String.Format("{0}.GetVideoRtspUris: Refused: {1}", this, message));
                return NewResponse(command, Response.ResultCodes.Offline, message);
            }
            var videoInput = cmd.VideoInput; // if 0 then all video inputs, else 1, 2, 3, ...
            var codecs = cmd.Codecs; // if null then all codecs

            var videoInputs = new List<int>(); // 1, 2, 3, ...
            // A positive VideoInput selects only that input, without checking it against the
            // stored count.
            if (videoInput > 0)
            {
                videoInputs.Add(videoInput);
            }
            else
            {
                // With 0 or a negative VideoInput, every input from 1 to the stored count is used.
                // An unreadable count gives no inputs and an empty URI list.
                var videoInputCount = ParamIntValue(ParamPath_VideoInputCount, 0, true);
                for (int i = 1; i <= videoInputCount; i++)
                {
                    videoInputs.Add(i);
                }
            }
            var rtspUris = new List<string>();

            foreach (var vi in videoInputs)
            {
                var codecList = ParamStringValue(String.Format(ParamPath_VideoInputXCodecList, vi), null, true);
                if (String.IsNullOrEmpty(codecList))
                {
                    // Inputs without a codec list add no URIs.
                    continue; // no codecs on this video input
                }
                var codecArray = codecList.Split(',');
                for (int ci = 0; ci < codecArray.Length; ci++)
                {
                    var codec = codecArray[ci];
                    // Codecs are matched without regard to case by comparing lowercased strings,
                    // and a null Codecs list accepts every codec. The codec keeps the spelling
                    // from the device's list in the parameter paths and in the fallback URI.
                    if (codecs == null || codecs.Find((x) => { return (codec.ToLower() == x.ToLower()); }) != null)
                    {
                        var streamCount = ParamIntValue(String.Format(ParamPath_VideoInputXYStreamCount, vi, codec), 0, true);
                        for (int si = 1; si <= streamCount; si++)
                        {
                            // Each stream can store its own host, port and path. The port default
                            // of -1 and empty strings mean "not set", and each missing one may
                            // trigger its own device query.
                            var port = ParamIntValue(String.Format(ParamPath_VideoInputXYZRtspPort, vi, codec, si), -1, true);
                            var ipAddress = ParamStringValue(String.Format(ParamPath_VideoInputXYZRtspIpAddress, vi, codec, si), null, true);
                            var absolutePath = ParamStringValue(String.Format(ParamPath_VideoInputXYZRtspAbsolutePath, vi, codec, si), null, true);

                            var rtspUri = new StringBuilder();
                            rtspUri.Append("rtsp://");
                            // Falls back to the device's own address when no stream address is
                            // stored.
                            if (!String.IsNullOrEmpty(ipAddress))
                            {
                                rtspUri.Append(ipAddress);
                            }
                            else
                            {
                                rtspUri.Append(Device.IPAddress.ToString());
                            }
                            // A port of 0 or less leaves the port out of the URI, so the scheme's
                            // default port applies.
                            if (port > 0)
                            {
                                rtspUri.AppendFormat(":{0}", port);
                            }
                            if (!string.IsNullOrEmpty(absolutePath))
                            {
                                // A path without a leading slash gets one, so the path doesn't run
                                // into the host or port.
                                if (!absolutePath.StartsWith("/"))
                                {
                                    absolutePath = "/" + absolutePath;
                                }
                                rtspUri.Append(absolutePath);
                            }
                            else
                            {
                                rtspUri.AppendFormat("/VideoInput/{0}/{1}/{2}", vi, codec, si);
                            }
                            rtspUris.Add(rtspUri.ToString());
                        }
                    }
                }
            }
            // URIs are listed by input, then by codec in the device's list order, then by stream
            // number.
            return new ImagingGetRtspUrisResponse(rtspUris);
        }
    }
}
