/*
 * Translates between the driver's parameter tree and ISAPI device objects for SNMP settings, video
 * input channels, their image overlays and image modes. Reads run in one direction: a device
 * response is flattened into path/string pairs and handed to ReceivedParamValues. Static callbacks
 * take a tree variable, parse the channel and overlay ids from its path, and issue a request only
 * when the variable is invalidated. Writes run the other way: Collect* methods rebuild a device
 * object from tree variables, and the write methods send it unless the driver is in write-behind
 * mode. All of these methods reach the same driver instance, either as `this` or through the Tag
 * of a variable's root.
 */
using System.Collections.Generic;
using System;
using Obnenex;

namespace GARTETRO
{
    public partial class IsapiDriver : Driver
    {
        #region Reading / Receiving SNMP

        /// <summary>
        /// Builds an SNMP settings object from the tree in four sections: v1c, v2c, Advanced and
        /// the listen port. Each field is read in its own try/catch, so a missing or uncastable
        /// variable leaves only that field at its default. A whole section is attached only when
        /// its required flags are set. With modifiedOnly true and nothing touched, the result is
        /// null, which tells a caller there is nothing to send.
        /// </summary>
        private Isapi.Ipmd.Network.Snmp CollectIsapiSnmp(bool modifiedOnly,
            bool clearModified,
            List<Variable> results = null)
        {
            Isapi.Ipmd.Network.Snmp isapiSnmp = new Isapi.Ipmd.Network.Snmp();
            // Shared by every CollectVariable call in all sections; it is the only thing that
            // decides whether the method returns null.
            bool hasAny = false;
            // Passed for fields whose presence does not decide whether their record or section is
            // kept, such as ids, community strings, keys and passwords.
            bool hasAll = false;

            #region v1c

            // v1c is attached at the end only if notificationEnabled, enabled, writeCommunity and
            // readCommunity all set their flags.
            Isapi.Ipmd.Network.Snmp.V1C sNMPv1c = new Isapi.Ipmd.Network.Snmp.V1C();
            bool hasNotificationEnabled = false;
            bool hasEnabled = false;
            bool hasWriteCommunity = false;
            bool hasReadCommunity = false;

            // If the collect or the cast throws, notificationEnabled keeps its default of false
            // and hasNotificationEnabled stays as it was left before the throw.
            try
            {
                sNMPv1c.notificationEnabled = CollectVariable(
                    ParamPath_SnmpV1_notificationEnabled,
                    ref hasAny, ref hasNotificationEnabled,
                    modifiedOnly, clearModified, results)
                    .CastToBool().Value;
            }
            catch
            {
            }

            // Filled with one entry per child of the v1 group whose address and notification type
            // were both found.
            Isapi.Ipmd.Network.Snmp.TrapReceivers sNMPv1c_SNMPTrapReceiverList =
                new Isapi.Ipmd.Network.Snmp.TrapReceivers();
            // Receiver ids are the child names under the group. A missing group yields an empty
            // list, so no receivers are added and the loop does not run.
            foreach (string trapReceiverId in GetSnmpTrapReceiverIds(GroupPath_SnmpV1))
            {
                Isapi.Ipmd.Network.Snmp.TrapReceiver ipmdTrapReceiver =
                    new Isapi.Ipmd.Network.Snmp.TrapReceiver();
                bool has_ReceiverAddress = false;
                bool has_notificationType = false;
                try
                {
                    // For v1 the id comes from the tree variable, unlike v2 further down, where
                    // the child name itself is used.
                    ipmdTrapReceiver.id = CollectVariable(
                        string.Format(ParamPath_SnmpV1_TrapReceiversX_id, trapReceiverId),
                        ref hasAny, ref hasAll,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                try
                {
                    ipmdTrapReceiver.ReceiverAddress = CollectVariable(
                        string.Format(ParamPath_SnmpV1_TrapReceiversX_ReceiverAddress, trapReceiverId),
                        ref hasAny, ref has_ReceiverAddress,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                try
                {
                    ipmdTrapReceiver.notificationType = CollectVariable(
                        string.Format(ParamPath_SnmpV1_TrapReceiversX_notificationType, trapReceiverId),
                        ref hasAny, ref has_notificationType,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                try
                {
                    ipmdTrapReceiver.communityString = CollectVariable(
                        string.Format(ParamPath_SnmpV1_TrapReceiversX_communityString, trapReceiverId),
                        ref hasAny, ref hasAll,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                // A receiver without both an address and a notification type is dropped. Its id
                // and community string alone do not keep it.
                if (has_ReceiverAddress && has_notificationType)
                    sNMPv1c_SNMPTrapReceiverList.Add(ipmdTrapReceiver);
            }

            // The list is set even when it is empty, but it reaches the result only if the v1c
            // object as a whole passes the check below.
            sNMPv1c.SNMPTrapReceiverList = sNMPv1c_SNMPTrapReceiverList;

            try
            {
                sNMPv1c.enabled = CollectVariable(
                    ParamPath_SnmpV1_enabled,
                    ref hasAny, ref hasEnabled,
                    modifiedOnly, clearModified, results)
                    .CastToBool().Value;
            }
            catch
            {
            }

            try
            {
                sNMPv1c.writeCommunity = CollectVariable(
                    ParamPath_SnmpV1_writeCommunity,
                    ref hasAny, ref hasWriteCommunity,
                    modifiedOnly, clearModified, results)
                    .CastToString().Value;
            }
            catch
            {
            }

            try
            {
                sNMPv1c.readCommunity = CollectVariable(
                    ParamPath_SnmpV1_readCommunity,
                    ref hasAny, ref hasReadCommunity,
                    modifiedOnly, clearModified, results)
                    .CastToString().Value;
            }
            catch
            {
            }

            // Example: if readCommunity fails to collect, hasReadCommunity stays false and SNMPv1c
            // is left unset on the result, even though its receivers were gathered.
            if (hasNotificationEnabled && hasEnabled
                && hasWriteCommunity && hasReadCommunity)
                isapiSnmp.SNMPv1c = sNMPv1c;

            #endregion

            #region v2c

            // The four flags are reused from v1c, so they must be cleared here. Otherwise a field
            // found for v1c would count as found for v2c.
            Isapi.Ipmd.Network.Snmp.V2C sNMPv2c = new Isapi.Ipmd.Network.Snmp.V2C();
            hasNotificationEnabled = false;
            hasEnabled = false;
            hasWriteCommunity = false;
            hasReadCommunity = false;

            try
            {
                sNMPv2c.notificationEnabled = CollectVariable(
                    ParamPath_SnmpV2_notificationEnabled,
                    ref hasAny, ref hasNotificationEnabled,
                    modifiedOnly, clearModified, results)
                    .CastToBool().Value;
            }
            catch
            {
            }

            Isapi.Ipmd.Network.Snmp.TrapReceivers sNMPv2c_SNMPTrapReceiverList = new Isapi.Ipmd.Network.Snmp.TrapReceivers();
            foreach (string trapReceiverId in GetSnmpTrapReceiverIds(GroupPath_SnmpV2))
            {
                Isapi.Ipmd.Network.Snmp.TrapReceiver ipmdTrapReceiver =
                    new Isapi.Ipmd.Network.Snmp.TrapReceiver();
                bool has_ReceiverAddress = false;
                bool has_notificationType = false;

                // The id is the child name from GetSnmpTrapReceiverIds, so it is always set, even
                // when no other field is found.
                ipmdTrapReceiver.id = trapReceiverId;
                try
                {
                    ipmdTrapReceiver.ReceiverAddress = CollectVariable(
                        string.Format(ParamPath_SnmpV2_TrapReceiversX_ReceiverAddress, trapReceiverId),
                        ref hasAny, ref has_ReceiverAddress,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                try
                {
                    ipmdTrapReceiver.notificationType = CollectVariable(
                        string.Format(ParamPath_SnmpV2_TrapReceiversX_notificationType, trapReceiverId),
                        ref hasAny, ref has_notificationType,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                try
                {
                    ipmdTrapReceiver.communityString = CollectVariable(
                        string.Format(ParamPath_SnmpV2_TrapReceiversX_communityString, trapReceiverId),
                        ref hasAny, ref hasAll,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                if (has_ReceiverAddress && has_notificationType)
                    sNMPv2c_SNMPTrapReceiverList.Add(ipmdTrapReceiver);
            }

            sNMPv2c.SNMPTrapReceiverList = sNMPv2c_SNMPTrapReceiverList;

            try
            {
                sNMPv2c.enabled = CollectVariable(
                    ParamPath_SnmpV2_enabled,
                    ref hasAny, ref hasEnabled,
                    modifiedOnly, clearModified, results)
                    .CastToBool().Value;
            }
            catch
            {
            }

            try
            {
                sNMPv2c.writeCommunity = CollectVariable(
                    ParamPath_SnmpV2_writeCommunity,
                    ref hasAny, ref hasWriteCommunity,
                    modifiedOnly, clearModified, results)
                    .CastToString().Value;
            }
            catch
            {
            }

            try
            {
                sNMPv2c.readCommunity = CollectVariable(
                    ParamPath_SnmpV2_readCommunity,
                    ref hasAny, ref hasReadCommunity,
                    modifiedOnly, clearModified, results)
                    .CastToString().Value;
            }
            catch
            {
            }

            if (hasNotificationEnabled && hasEnabled
                && hasWriteCommunity && hasReadCommunity)
                isapiSnmp.SNMPv2c = sNMPv2c;

            #endregion

            #region Advanced

            // Advanced is attached only if localEngineID parsed and enabled was found. Its two
            // notification flags live on the object itself rather than in locals.
            Isapi.Ipmd.Network.Snmp.Advanced sNMPAdvanced =
                new Isapi.Ipmd.Network.Snmp.Advanced();
            bool hasLocalEngineID = false;
            hasEnabled = false;

            try
            {
                // The engine ID is collected as a string and then parsed as hex binary. Both steps
                // must succeed for the value to count.
                sNMPAdvanced.localEngineID = Isapi.Types.HexBinary.Parse(CollectVariable(
                    ParamPath_SnmpAdvanced_localEngineID,
                    ref hasAny, ref hasLocalEngineID,
                    modifiedOnly, clearModified, results)
                    .CastToString().Value);
            }
            catch
            {
                // Clears a flag that CollectVariable may already have set, so a string that fails
                // to parse counts as absent and keeps Advanced off the result.
                hasLocalEngineID = false;
            }

            try
            {
                // The presence flag is written straight into a field of the Advanced object, so it
                // travels with the object instead of gating it.
                sNMPAdvanced.authenticationNotificationEnabled = CollectVariable(
                    ParamPath_SnmpAdvanced_authenticationNotificationEnabled,
                    ref hasAny, ref sNMPAdvanced.hasAuthenticationNotificationEnabled,
                    modifiedOnly, clearModified, results)
                    .CastToBool().Value;
            }
            catch
            {
            }

            Isapi.Ipmd.Network.Snmp.Advanced.Users sNMPAdvanced_SNMPUserList =
                new Isapi.Ipmd.Network.Snmp.Advanced.Users();
            // User ids are the child names of the users group; an empty list when the group is
            // missing.
            foreach (string userId in GetSnmpUserIds())
            {
                Isapi.Ipmd.Network.Snmp.Advanced.User user =
                    new Isapi.Ipmd.Network.Snmp.Advanced.User();
                bool has_userName = false;
                bool has_remoteEngineID = false;
                bool has_snmpAuthenticationMethod = false;
                bool has_snmpPrivacyMethod = false;
                // The id is taken from the child name, so a user always carries its tree id
                // whether or not it is kept.
                user.id = userId;
                try
                {
                    user.userName = CollectVariable(
                        string.Format(ParamPath_SnmpAdvancedUsersX_userName, userId),
                        ref hasAny, ref has_userName,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                try
                {
                    // Parsed from hex the same way as localEngineID; a parse failure is undone by
                    // the catch below.
                    user.remoteEngineID = Isapi.Types.HexBinary.Parse(CollectVariable(
                        string.Format(ParamPath_SnmpAdvancedUsersX_remoteEngineID, userId),
                        ref hasAny, ref has_remoteEngineID,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value);
                }
                catch
                {
                    // Same reset as for localEngineID, so a user whose remote engine ID does not
                    // parse is not added.
                    has_remoteEngineID = false;
                }

                try
                {
                    user.snmpAuthenticationMethod = CollectVariable(
                        string.Format(ParamPath_SnmpAdvancedUsersX_snmpAuthenticationMethod, userId),
                        ref hasAny, ref has_snmpAuthenticationMethod,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                try
                {
                    // Keys and passwords go through hasAll, so their absence never excludes a
                    // user.
                    user.snmpAuthenticationKey = CollectVariable(
                        string.Format(ParamPath_SnmpAdvancedUsersX_snmpAuthenticationKey, userId),
                        ref hasAny, ref hasAll,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                try
                {
                    user.snmpAuthenticationPassword = CollectVariable(
                        string.Format(ParamPath_SnmpAdvancedUsersX_snmpAuthenticationPassword, userId),
                        ref hasAny, ref hasAll,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                try
                {
                    user.snmpPrivacyMethod = CollectVariable(
                        string.Format(ParamPath_SnmpAdvancedUsersX_snmpPrivacyMethod, userId),
                        ref hasAny, ref has_snmpPrivacyMethod,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                try
                {
                    user.snmpPrivacyKey = CollectVariable(
                        string.Format(ParamPath_SnmpAdvancedUsersX_snmpPrivacyKey, userId),
                        ref hasAny, ref hasAll,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                try
                {
                    user.snmpPrivacyPassword = CollectVariable(
                        string.Format(ParamPath_SnmpAdvancedUsersX_snmpPrivacyPassword, userId),
                        ref hasAny, ref hasAll,
                        modifiedOnly, clearModified, results)
                        .CastToString().Value;
                }
                catch
                {
                }

                // A user is kept only with a name, a parsed remote engine ID, an authentication
                // method and a privacy method.
                if (has_userName && has_remoteEngineID
                    && has_snmpAuthenticationMethod && has_snmpPrivacyMethod)
                    sNMPAdvanced_SNMPUserList.Add(user);
            }

            // Set even when empty; it reaches the result only if Advanced is attached below.
            sNMPAdvanced.SNMPUserList = sNMPAdvanced_SNMPUserList;

            try
            {
                sNMPAdvanced.notificationEnabled = CollectVariable(
                    ParamPath_SnmpAdvanced_notificationEnabled,
                    ref hasAny, ref sNMPAdvanced.hasNotificationEnabled,
                    modifiedOnly, clearModified, results)
                    .CastToBool().Value;
            }
            catch
            {
            }

            try
            {
                sNMPAdvanced.enabled = CollectVariable(
                    ParamPath_SnmpAdvanced_enabled,
                    ref hasAny, ref hasEnabled,
                    modifiedOnly, clearModified, results)
                    .CastToBool().Value;
            }
            catch
            {
            }

            // Only these two flags gate Advanced. A missing authentication or notification setting
            // leaves its has-flag false on the attached object instead.
            if (hasLocalEngineID && hasEnabled)
                isapiSnmp.SNMPAdvanced = sNMPAdvanced;

            #endregion

            #region Snmp

            try
            {
                // Top-level port with its presence flag stored on the result object itself.
                isapiSnmp.listenPort = CollectVariable(
                    ParamPath_Snmp_listenPort,
                    ref hasAny, ref isapiSnmp.hasListenPort,
                    modifiedOnly, clearModified, results)
                    .CastToInt().Value;
            }
            catch
            {
                // Clears the flag after a failed int cast, so the object never claims a port it
                // could not read.
                isapiSnmp.hasListenPort = false;
            }

            #endregion

            // Outside modifiedOnly mode the object is returned even if every section was dropped.
            // In modifiedOnly mode, null means no variable was collected.
            return (!modifiedOnly || hasAny) ? isapiSnmp : null;
        }

        /// <summary>
        /// Lists the names of the children of the given group as ids. The result is empty when the
        /// group path is not found, so callers loop zero times.
        /// </summary>
        private List<string> GetSnmpTrapReceiverIds(string groupPath_SnmpVx_TrapReceivers)
        {
            List<string> results = new List<string>();
            Obnenex.Variable trapReceiversParam =
                GetParameterByPath(groupPath_SnmpVx_TrapReceivers);
            if (trapReceiversParam != null)
            {
                foreach (Obnenex.Variable child in trapReceiversParam.Children)
                    results.Add(child.Name);
            }

            return results;
        }

        /// <summary>
        /// Same as GetSnmpTrapReceiverIds for the fixed users group: child names, or an empty list
        /// if the group is absent.
        /// </summary>
        private List<string> GetSnmpUserIds()
        {
            List<string> results = new List<string>();
            Obnenex.Variable snmpAdvancedUsersXParam =
                GetParameterByPath(GroupPath_SnmpAdvancedUsersX);
            if (snmpAdvancedUsersXParam != null)
            {
                foreach (Obnenex.Variable child in snmpAdvancedUsersXParam.Children)
                    results.Add(child.Name);
            }

            return results;
        }
        #endregion

        #region Reading / Receiving Video Inputs

        /// <summary>
        /// Read callback for a video-input variable. A variable that is not invalidated is reported
        /// as read without any request. Otherwise the channel is taken from the path and a channel
        /// read request is run on the owning driver.
        /// </summary>
        private static bool ReadIsapiVideoInputX(Variable variable, out Exception catchedException)
        {
            catchedException = null;

            // A valid cached value needs no device round trip, and success is reported with no
            // exception.
            if (!variable.Invalidated)
                return true;

            string channelId;
            if (!TryParseIsapiVideoInputXVariable(variable, out channelId))
                return false;

            // Static callbacks have no `this`, so the driver is found through the Tag of the
            // variable's root.
            return ReadIsapiVideoInputX((variable.Root.Tag as IsapiDriver), channelId, out catchedException);
        }

        /// <summary>
        /// Takes the channel id from the third path item. Example: path items Video, Input, 1, Name
        /// give channel "1". Fewer than four items fail, so the group node Video.Input.1 itself is
        /// rejected.
        /// </summary>
        private static bool TryParseIsapiVideoInputXVariable(Obnenex.Variable variable,
                out string channelId)
        {
            channelId = null;
            string[] variableNames = variable.GetPathItems();

            if (variableNames.Length < 4)
                return false;

            channelId = variableNames[2];

            return true;
        }

        /// <summary>
        /// Wraps the request object; its success flag and exception are returned unchanged.
        /// </summary>
        private static bool ReadIsapiVideoInputX(IsapiDriver driver, string channelId, out Exception catchedException)
        {
            return
                new IsapiDriver.ReadIsapiVideoInputXRequest(driver, channelId).GetResponse(out catchedException);
        }

        /// <summary>
        /// Fetches all input channels in one request and pushes each one into the tree. A null
        /// response, or one of another type, ends the read quietly with nothing written.
        /// </summary>
        private void ReadIsapiVideoInputs()
        {
            Exception catchedException;
            Isapi.Response response =
                new Isapi.Ipmd.Video.Input.Channels.GetRequest(GetClient()).GetResponse(out catchedException);
            if (response == null)
                return;

            Isapi.Ipmd.Video.Input.Channels.GetRequest.Response typedResponse = response as Isapi.Ipmd.Video.Input.Channels.GetRequest.Response;
            if (typedResponse == null)
                return;

            ReceivedIsapiVideoInputs(typedResponse.Data);
        }

        /// <summary>
        /// A null collection is ignored. Each channel is stored under its own id as reported by the
        /// device.
        /// </summary>
        private void ReceivedIsapiVideoInputs(Isapi.Ipmd.Video.Input.Channels channels)
        {
            if (channels == null)
                return;

            foreach (Isapi.Ipmd.Video.Input.Channel channel in channels)
                ReceivedIsapiVideoInputX(channel.id, channel);
        }

        /// <summary>
        /// Flattens one channel into seven path/value pairs, with channelId filling the path
        /// template. results and includeDefinitions are passed on to ReceivedParamValues unchanged.
        /// </summary>
        private void ReceivedIsapiVideoInputX(
            string channelId, Isapi.Ipmd.Video.Input.Channel channel,
            List<Obnenex.Variable> results = null,
            bool includeDefinitions = false)
        {
            if (channel == null)
                return;

            List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXId, channelId), channel.id));
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXInputPort, channelId), channel.inputPort));
            // The bool is stored through ToString, so it lands as "True" or "False".
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXVideoInputEnabled, channelId), channel.videoInputEnabled.ToString()));
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXName, channelId), channel.name));
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXVideoFormat, channelId), channel.videoFormat));
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXPortType, channelId), channel.portType));
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXResDesc, channelId), channel.resDesc));
            ReceivedParamValues(values, results, includeDefinitions);
        }

        #endregion

        #region Writing Video Inputs

        /// <summary>
        /// Write callback for a video-input variable. The new value is always assigned to the tree
        /// first. In write-behind mode that alone counts as success; otherwise the whole channel is
        /// written to the device at once.
        /// </summary>
        private static bool WriteIsapiVideoInputX(Variable variable, Value value, out Exception catchedException)
        {
            catchedException = null;

            string channelId;
            // An unparseable path fails before anything is assigned, so the tree stays unchanged.
            if (!TryParseIsapiVideoInputXVariable(variable, out channelId))
                return false;

            bool success = false;
            try
            {
                // Assigning before the send lets the collect step in WriteIsapiVideoInputX pick up
                // this value with the other modified fields.
                variable.Value.Assign(value);

                IsapiDriver driver = (variable.Root.Tag as IsapiDriver);
                // Write-behind leaves the value marked in the tree for a later batch write, such
                // as WriteIsapiVideoInputs.
                if (driver.IsWriteBehind())
                {
                    catchedException = null;
                    success = true;
                }
                else
                {
                    // Success depends on the Error returned by the instance write for the channel
                    // parsed from this variable's path.
                    success =
                        Error.IsOK(driver.WriteIsapiVideoInputX(channelId, out catchedException));
                }
            }
            catch (Exception ex)
            {
                // Any throw, including from the assign, is reported through the out parameter and
                // leaves success false.
                catchedException = ex;
            }

            return success;
        }


        /// <summary>
        /// Convenience overload that drops the exception detail.
        /// </summary>
        private Error WriteIsapiVideoInputs(List<Obnenex.Variable> results = null)
        {
            Exception catchedException;
            return WriteIsapiVideoInputs(out catchedException, results);
        }

        /// <summary>
        /// Writes every numeric child of Video.Input as a channel and returns the first error met.
        /// The out exception ends up holding whatever the last channel's write left in it.
        /// </summary>
        private Error WriteIsapiVideoInputs(out Exception catchedException,
            List<Obnenex.Variable> results = null)
        {
            catchedException = null;
            Error error = null;
            foreach (Variable channelParam in GetVideoInputs())
            {
                int channelIdNo;
                // Non-numeric child names are skipped. A numeric name is round-tripped through
                // int, so "01" is written as channel "1".
                if (Int32.TryParse(channelParam.Name, out channelIdNo))
                {
                    Error err = WriteIsapiVideoInputX(
                        channelIdNo.ToString(), out catchedException, results);
                    // Keeps only the first error. Once error holds a failure, later failures are
                    // not recorded.
                    if (Error.IsError(err) && Error.IsOK(error))
                        error = err;
                }
            }

            return error;
        }

        /// <summary>
        /// Collects only the modified fields of one channel and clears their modified marks, then
        /// sends the channel. When nothing was modified, no request is made and the result is null.
        /// </summary>
        private Error WriteIsapiVideoInputX(string channelId,
            out Exception catchedException,
            List<Obnenex.Variable> results = null)
        {
            catchedException = null;
            Error error = null;
            // modifiedOnly makes the collect return null when no variable of this channel changed,
            // which skips the request.
            Isapi.Ipmd.Video.Input.Channel isapiChannel =
                CollectIsapiVideoInputX(channelId, modifiedOnly: true, clearModified: true);
            if (isapiChannel != null)
            {
                Isapi.Response response =
                    new Isapi.Ipmd.Video.Input.Channel.WriteRequest(GetClient(),
                        channelId, isapiChannel).GetResponse(out catchedException);

                try
                {
                    // Reading the error is guarded. If the response cannot be read, null included,
                    // the catch turns that into InvalidResponse.
                    error = response.Error;
                }
                catch
                {
                    error = new Error(Error.Codes.InvalidResponse);
                }

                try
                {
                    // Disposal failures are swallowed so they cannot replace the error already
                    // taken.
                    response.Dispose();
                }
                catch
                {
                }
            }
            return error;
        }

        /// <summary>
        /// Rebuilds a channel from its seven tree variables. Every field shares hasAll, and only
        /// hasAny affects the result: null when modifiedOnly is set and nothing was collected.
        /// </summary>
        private Isapi.Ipmd.Video.Input.Channel CollectIsapiVideoInputX(string channelId,
            bool modifiedOnly, bool clearModified,
            List<Obnenex.Variable> results = null)
        {
            Isapi.Ipmd.Video.Input.Channel isapiChannel = new Isapi.Ipmd.Video.Input.Channel();
            bool hasAny = false;
            bool hasAll = false;

            try
            {
                isapiChannel.id = CollectVariable(
                    String.Format(ParamPath_VideoInputXId, channelId),
                            ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToString().Value;
            }
            catch
            {
            }
            try
            {
                isapiChannel.inputPort = CollectVariable(
                    String.Format(ParamPath_VideoInputXInputPort, channelId),
                            ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToString().Value;
            }
            catch
            {
            }
            try
            {
                isapiChannel.videoInputEnabled = CollectVariable(
                    String.Format(ParamPath_VideoInputXVideoInputEnabled, channelId),
                            ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToBool().Value;
            }
            catch
            {
            }
            try
            {
                isapiChannel.name = CollectVariable(
                    String.Format(ParamPath_VideoInputXName, channelId),
                            ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToString().Value;
            }
            catch
            {
            }
            try
            {
                isapiChannel.videoFormat = CollectVariable(
                    String.Format(ParamPath_VideoInputXVideoFormat, channelId),
                            ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToString().Value;
            }
            catch
            {
            }
            try
            {
                isapiChannel.portType = CollectVariable(
                    String.Format(ParamPath_VideoInputXPortType, channelId),
                            ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToString().Value;
            }
            catch
            {
            }
            try
            {
                isapiChannel.resDesc = CollectVariable(
                    String.Format(ParamPath_VideoInputXResDesc, channelId),
                            ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToString().Value;
            }
            catch
            {
            }
            return (!modifiedOnly || hasAny) ? isapiChannel : null;
        }

        /// <summary>
        /// Selects the parameters matching Video.Input.* with '.' as the path separator. Callers
        /// treat each Name as a channel id and skip names that are not numeric.
        /// </summary>
        private List<Variable> GetVideoInputs()
        {
            return
                SelectParameters(new List<string>() { "Video.Input.*" }, false, '.');
        }
        #endregion Video Inputs

        #region Read / Receiving Video Input Image Overlays

        /// <summary>
        /// Read callback for one overlay variable. It does nothing when the cached value is still
        /// valid; otherwise it parses the channel and overlay ids and runs an overlay read request
        /// on the owning driver.
        /// </summary>
        private static bool ReadIsapiVideoInputXImageOverlayY(Variable variable, out Exception catchedException)
        {
            catchedException = null;

            if (!variable.Invalidated)
                return true;

            int channelId;
            string imageId;
            if (!TryParseIsapiVideoInputXImageOverlayYVariable(variable, out channelId, out imageId))
                return false;

            return ReadIsapiVideoInputXImageOverlayY(
                (variable.Root.Tag as IsapiDriver), channelId, imageId, out catchedException);
        }

        /// <summary>
        /// Needs at least six path items, with an integer third item and a non-empty fifth one.
        /// Example: Video, Input, 2, ImageOverlays, 5, Enabled give channel 2 and overlay "5"; a
        /// non-numeric third item fails.
        /// </summary>
        private static bool TryParseIsapiVideoInputXImageOverlayYVariable(Obnenex.Variable variable,
                out int channelId, out string imageId)
        {
            channelId = 0;
            imageId = "";
            string[] variableNames = variable.GetPathItems();

            // Shorter paths name the overlay group or the overlay node itself, not a field, so
            // they are rejected.
            if (variableNames.Length < 6)
                return false;

            if (!Int32.TryParse(variableNames[2], out channelId))
                return false;

            // The overlay id is kept as a string and is never parsed as a number.
            imageId = variableNames[4];
            if (string.IsNullOrEmpty(imageId))
                return false;

            return true;
        }

        /// <summary>
        /// Wraps the request object and returns its success flag and exception unchanged.
        /// </summary>
        private static bool ReadIsapiVideoInputXImageOverlayY(IsapiDriver driver,
            int channelId, string imageId, out Exception catchedException)
        {
            return new IsapiDriver.ReadIsapiVideoInputXImageOverlayYRequest(driver,
                    channelId, imageId)
                .GetResponse(out catchedException);
        }

        /// <summary>
        /// Fetches all overlays of one channel and writes each into the tree under that channel. A
        /// null or wrongly typed response leaves the tree untouched.
        /// </summary>
        private void ReadIsapiVideoInputImageOverlays(int channelId)
        {
            Exception catchedException;
            Isapi.Response response =
                new Isapi.Ipmd.Video.Input.ImageOverlays.GetRequest(GetClient(), channelId)
                    .GetResponse(out catchedException);
            if (response == null)
                return;

            Isapi.Ipmd.Video.Input.ImageOverlays.GetRequest.Response typedResponse = response as Isapi.Ipmd.Video.Input.ImageOverlays.GetRequest.Response;
            if (typedResponse == null)
                return;

            ReceivedIsapiVideoInputXImageOverlays(channelId, typedResponse.Data);
        }

        /// <summary>
        /// A null list is ignored; each overlay is handled on its own.
        /// </summary>
        private void ReceivedIsapiVideoInputXImageOverlays(
            int channelId, Isapi.Ipmd.Video.Input.ImageOverlays imageOverlays)
        {
            if (imageOverlays == null)
                return;

            foreach (Isapi.Ipmd.Video.Input.ImageOverlay imageOverlay in imageOverlays)
                ReceivedIsapiVideoInputXImageOverlay(channelId, imageOverlay);
        }

        /// <summary>
        /// Flattens one overlay into path/value pairs under channel and overlay id. The two ratios
        /// are added only when the device sent them, so absent ratios leave their tree values as
        /// they were.
        /// </summary>
        private void ReceivedIsapiVideoInputXImageOverlay(
            int channelId, Isapi.Ipmd.Video.Input.ImageOverlay imageOverlay,
            List<Obnenex.Variable> results = null,
            bool includeDefinitions = false)
        {
            if (imageOverlay == null)
                return;

            string imageId = imageOverlay.id;
            // The id is part of every path, so an overlay without one cannot be placed and is
            // skipped.
            if (string.IsNullOrEmpty(imageId))
                return;

            List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXImageOverlayYId,
                        channelId, imageId), imageOverlay.id));
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXImageOverlayYEnabled,
                        channelId, imageId), imageOverlay.enabled.ToString()));
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXImageOverlayYImageName,
                        channelId, imageId), imageOverlay.imageName));
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXImageOverlayYPositionX,
                        channelId, imageId), imageOverlay.positionX.ToString()));
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXImageOverlayYPositionY,
                        channelId, imageId), imageOverlay.positionY.ToString()));
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXImageOverlayYTransparentColorEnabled,
                        channelId, imageId), imageOverlay.transparentColorEnabled.ToString()));
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXImageOverlayYImageWidth,
                        channelId, imageId), imageOverlay.imageWidth.ToString()));
            values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXImageOverlayYImageHeight,
                        channelId, imageId), imageOverlay.imageHeight.ToString()));
            // The has-flags keep a ratio the device left out from being stored as a default value.
            if (imageOverlay.hasWidthRatio)
                values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXImageOverlayYWidthRatio,
                            channelId, imageId), imageOverlay.widthRatio.ToString()));
            if (imageOverlay.hasHeightRatio)
                values.Add(new KeyValuePair<string, string>(String.Format(ParamPath_VideoInputXImageOverlayYHeightRatio,
                            channelId, imageId), imageOverlay.heightRatio.ToString()));
            ReceivedParamValues(values, results, includeDefinitions);
        }

        /// <summary>
        /// Issues one overlay read per numeric channel under Video.Input and ignores other
        /// children.
        /// </summary>
        private void ReadAllIsapiVideoInputImageOverlays()
        {
            foreach (Obnenex.Variable channelParam in GetVideoInputs())
            {
                int channelIdNo;
                if (Int32.TryParse(channelParam.Name, out channelIdNo))
                    ReadIsapiVideoInputImageOverlays(channelIdNo);
            }
        }
        #endregion Video Input Image Overlays

        #region Write Video Input Image Overlays

        /// <summary>
        /// Write callback for one overlay field. It assigns the value first, then either defers in
        /// write-behind mode or collects and sends the modified fields of that overlay. Success
        /// means the response reported OK, or that there was nothing to send.
        /// </summary>
        private static bool WriteIsapiVideoInputXImageOverlayY(Variable variable, Value value, out Exception catchedException)
        {
            catchedException = null;

            int channelId;
            string imageId;
            if (!TryParseIsapiVideoInputXImageOverlayYVariable(variable, out channelId, out imageId))
                return false;

            bool success = false;
            try
            {
                // Assigning first ensures the collect step below sees this field as modified.
                variable.Value.Assign(value);

                IsapiDriver driver = (variable.Root.Tag as IsapiDriver);
                if (driver.IsWriteBehind())
                {
                    catchedException = null;
                    success = true;
                }
                else
                {
                    Isapi.Ipmd.Video.Input.ImageOverlay isapiImageOverlay =
                        driver.CollectIsapiVideoInputXImageOverlayY(
                            channelId, imageId, modifiedOnly: true, clearModified: true);
                    // A null object means no field is marked modified, so there is nothing to send
                    // and the write counts as successful.
                    if (isapiImageOverlay == null)
                    {
                        catchedException = null;
                        success = true;
                    }
                    else
                    {
                        Isapi.Response response =
                            new Isapi.Ipmd.Video.Input.ImageOverlay.WriteRequest(driver.GetClient(),
                                channelId, imageId, isapiImageOverlay)
                            .GetResponse(out catchedException);

                        if (response != null)
                        {
                            // A null response leaves success false, with the reason in the
                            // exception from GetResponse.
                            success = response.IsOK();

                            try
                            {
                                response.Dispose();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                catchedException = ex;
            }

            return success;
        }


        /// <summary>
        /// Convenience overload that drops the exception detail.
        /// </summary>
        private Error WriteIsapiVideoInputXImageOverlayY(
            int channelId, string imageId, List<Obnenex.Variable> results = null)
        {
            Exception catchedException;
            return WriteIsapiVideoInputXImageOverlayY(
                    channelId, imageId, out catchedException, results);
        }

        /// <summary>
        /// Sends the modified fields of one overlay and returns the response's Error. It returns
        /// null in write-behind mode, when nothing was modified, or when no response came back. A
        /// throw becomes InvalidResponse, with the exception passed out.
        /// </summary>
        private Error WriteIsapiVideoInputXImageOverlayY(
            int channelId, string imageId,
            out Exception catchedException, List<Obnenex.Variable> results = null)
        {
            catchedException = null;
            Error error = null;

            try
            {
                // Under write-behind nothing is collected, so modified marks stay set for a later
                // write.
                if (!IsWriteBehind())
                {
                    Isapi.Ipmd.Video.Input.ImageOverlay isapiImageOverlay =
                        CollectIsapiVideoInputXImageOverlayY(
                            channelId, imageId, modifiedOnly: true, clearModified: true, results: results);
                    if (isapiImageOverlay != null)
                    {
                        Isapi.Response response =
                            new Isapi.Ipmd.Video.Input.ImageOverlay.WriteRequest(GetClient(),
                                channelId, imageId, isapiImageOverlay).GetResponse(out catchedException);
                        if(response != null)
                        {
                            error = response.Error;
                            try
                            {
                                response.Dispose();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                catchedException = ex;
                // Any exception during collect, send or reading the error is reported as
                // InvalidResponse.
                error = new Error(Error.Codes.InvalidResponse);
            }

            return error;
        }


        /// <summary>
        /// Writes overlays for every numeric channel and returns the first error met across all
        /// channels.
        /// </summary>
        private Error WriteIsapiVideoInputsImageOverlays(List<Obnenex.Variable> results = null)
        {
            Error error = null;
            foreach (Variable channelParam in GetVideoInputs())
            {
                int channelIdNo;
                if (Int32.TryParse(channelParam.Name, out channelIdNo))
                {
                    Error err = WriteIsapiVideoInputXImageOverlays(channelIdNo, results);
                    if (Error.IsError(err) && Error.IsOK(error))
                        error = err;
                }
            }

            return error;
        }

        /// <summary>
        /// Writes each overlay listed under the channel, skipping empty names, and keeps the first
        /// error.
        /// </summary>
        private Error WriteIsapiVideoInputXImageOverlays(
            int channelId, List<Obnenex.Variable> results = null)
        {
            Error error = null;
            // Overlay ids are the Names of the selected parameters, the same ids the read side
            // uses in the paths.
            foreach (Variable imageOverlayParam in GetVideoInputXImageOverlays(channelId))
            {
                string imageId = imageOverlayParam.Name;
                if (!string.IsNullOrEmpty(imageId))
                {
                    Error err = WriteIsapiVideoInputXImageOverlayY(channelId, imageId, results);
                    if (Error.IsError(err) && Error.IsOK(error))
                        error = err;
                }
            }

            return error;
        }

        /// <summary>
        /// Rebuilds one overlay from its ten tree variables. As with channels, hasAny alone decides
        /// whether a modifiedOnly collect returns null.
        /// </summary>
        private Isapi.Ipmd.Video.Input.ImageOverlay CollectIsapiVideoInputXImageOverlayY(
            int channelId, string imageId,
            bool modifiedOnly, bool clearModified,
            List<Obnenex.Variable> results = null)
        {
            Isapi.Ipmd.Video.Input.ImageOverlay isapiImageOverlay =
                new Isapi.Ipmd.Video.Input.ImageOverlay();
            bool hasAny = false;
            bool hasAll = false;

            try
            {
                isapiImageOverlay.id = CollectVariable(
                    String.Format(ParamPath_VideoInputXImageOverlayYId, channelId, imageId),
                    ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToString().Value;
            }
            catch
            {
            }
            try
            {
                isapiImageOverlay.enabled = CollectVariable(
                    String.Format(ParamPath_VideoInputXImageOverlayYEnabled, channelId, imageId),
                    ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToBool().Value;
            }
            catch
            {
            }
            try
            {
                isapiImageOverlay.imageName = CollectVariable(
                    String.Format(ParamPath_VideoInputXImageOverlayYImageName, channelId, imageId),
                    ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToString().Value;
            }
            catch
            {
            }
            try
            {
                isapiImageOverlay.positionX = CollectVariable(
                    String.Format(ParamPath_VideoInputXImageOverlayYPositionX, channelId, imageId),
                    ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToInt().Value;
            }
            catch
            {
            }
            try
            {
                isapiImageOverlay.positionY = CollectVariable(
                    String.Format(ParamPath_VideoInputXImageOverlayYPositionY, channelId, imageId),
                    ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToInt().Value;
            }
            catch
            {
            }
            try
            {
                // transparentColorEnabled is collected as an int, not a bool, while enabled above
                // is cast to bool.
                isapiImageOverlay.transparentColorEnabled = CollectVariable(
                    String.Format(ParamPath_VideoInputXImageOverlayYTransparentColorEnabled, channelId, imageId),
                    ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToInt().Value;
            }
            catch
            {
            }
            try
            {
                isapiImageOverlay.imageWidth = CollectVariable(
                    String.Format(ParamPath_VideoInputXImageOverlayYImageWidth, channelId, imageId),
                    ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToInt().Value;
            }
            catch
            {
            }
            try
            {
                isapiImageOverlay.imageHeight = CollectVariable(
                    String.Format(ParamPath_VideoInputXImageOverlayYImageHeight, channelId, imageId),
                    ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToInt().Value;
            }
            catch
            {
            }
            try
            {
                // Both ratios are cast to double; a missing ratio just leaves its field at the
                // default.
                isapiImageOverlay.widthRatio = CollectVariable(
                    String.Format(ParamPath_VideoInputXImageOverlayYWidthRatio, channelId, imageId),
                    ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToDouble().Value;
            }
            catch
            {
            }
            try
            {
                isapiImageOverlay.heightRatio = CollectVariable(
                    String.Format(ParamPath_VideoInputXImageOverlayYHeightRatio, channelId, imageId),
                    ref hasAny, ref hasAll, modifiedOnly, clearModified, results)
                    .CastToDouble().Value;
            }
            catch
            {
            }
            // Outside modifiedOnly mode a full object is returned even if every collect failed.
            return (!modifiedOnly || hasAny) ? isapiImageOverlay : null;
        }

        /// <summary>
        /// The channel number goes into the pattern; channel 3 selects
        /// Video.Input.3.ImageOverlays.* with '.' as separator.
        /// </summary>
        private List<Variable> GetVideoInputXImageOverlays(int channelId)
        {
            return
                SelectParameters(new List<string>() {
                    $"Video.Input.{channelId}.ImageOverlays.*"
                }, false, '.');
        }
        #endregion Image Overlays

        #region Image Modes
        /// <summary>
        /// Read callback for image modes. It runs the request only when the variable is
        /// invalidated, using the driver found through the root's Tag.
        /// </summary>
        private static bool ReadIsapiImageModes(Variable variable, out Exception catchedException)
        {
            catchedException = null;

            if (!variable.Invalidated)
                return true;

            return ReadIsapiImageModes((variable.Root.Tag as IsapiDriver), out catchedException);
        }

        /// <summary>
        /// Overload for callers that do not need the exception.
        /// </summary>
        private static bool ReadIsapiImageModes(IsapiDriver driver)
        {
            Exception catchedException;
            return ReadIsapiImageModes(driver, out catchedException);
        }

        /// <summary>
        /// Sends the image-mode read request and returns its success flag, with any exception
        /// passed out.
        /// </summary>
        private static bool ReadIsapiImageModes(IsapiDriver driver,
                out Exception catchedException)
        {
            return new IsapiDriver.ReadIsapiImageModesRequest(driver)
                .GetResponse(out catchedException);
        }

        #endregion
    }
}
