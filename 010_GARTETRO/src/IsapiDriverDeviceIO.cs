/*
 * Handles system, imaging and PTZ commands for the ISAPI driver by turning each command into
 * device requests and a Response. Most handlers first refuse when the driver is not started and
 * when the command is not of the expected subtype. They then call an Isapi helper with GetClient()
 * and convert the reply through GetResponseFromIsapiStatusResponse or NewResponse. Two pieces of
 * state are shared between handlers. _isapiRequest holds a running firmware upgrade so that
 * GetProgress can read it. _ptzCapabilities is a cache that UpdatePtzCapabilities rebuilds when
 * missing or older than ten seconds, before any PTZ command uses it.
 */
using System;
using System.Collections.Generic;
using DeviceIO;
using Obnenex;

namespace GARTETRO
{
    partial class IsapiDriver
    {
        /// <summary>
        /// Refuses with FailedPhysically while the driver is not started; otherwise sends the
        /// reboot request and maps its status reply. ChangeNetworkSettings also calls this with a
        /// new SystemRebootCommand, so that path goes through the same started check.
        /// </summary>
        Response SystemReboot(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.SystemReboot: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            return GetResponseFromIsapiStatusResponse(command,
                Isapi.Ipmd.Commands.Reboot(GetClient()),
                true);
        }

        /// <summary>
        /// The command's KeepNetworkSettings value is passed through to the factory reset request
        /// unchanged.
        /// </summary>
        Response SystemFactoryDefaults(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.SystemFactoryDefaults: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            SystemFactoryDefaultsCommand cmd = command as SystemFactoryDefaultsCommand;
            if (cmd == null)
            {
                string message = "Invalid command";
                SystemLog.Warning(string.Format("{0}.SystemFactoryDefaults: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            bool keepNetworkSettings = cmd.KeepNetworkSettings;

            return GetResponseFromIsapiStatusResponse(command,
                Isapi.Ipmd.Commands.FactoryReset(GetClient(), keepNetworkSettings),
                true);
        }

        /// <summary>
        /// Takes no typed arguments, so the command subtype is not checked. Values come from device
        /// info rather than a fresh network request.
        /// </summary>
        Response GetNetworkSettings(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.GetNetworkSettings: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            Driver.DeviceInfo deviceInfo = GetDeviceInfo(false);

            bool dhcpEnabled = false;
            System.Net.IPAddress ipAddress = null;
            System.Net.IPAddress subnetMask = null;
            System.Net.IPAddress defaultGateway = null;

            // Without device info or network settings, the response reports DHCP off and all three
            // addresses as null.
            if (deviceInfo != null && deviceInfo.ActualNetworkSettings != null)
            {
                dhcpEnabled = deviceInfo.ActualNetworkSettings.DhcpEnabled;

                // Each address is parsed on its own, so one unparseable string, such as an empty
                // gateway, nulls only that field.
                if (!System.Net.IPAddress.TryParse(deviceInfo.ActualNetworkSettings.IpAddress, out ipAddress))
                    ipAddress = null;

                if (!System.Net.IPAddress.TryParse(deviceInfo.ActualNetworkSettings.SubnetMask, out subnetMask))
                    subnetMask = null;

                if (!System.Net.IPAddress.TryParse(deviceInfo.ActualNetworkSettings.DefaultGateway, out defaultGateway))
                    defaultGateway = null;
            }

            return new SystemGetNetworkSettingsResponse(dhcpEnabled, ipAddress, subnetMask, defaultGateway);
        }

        /// <summary>
        /// Builds an IPv4 address record for interface id "1" and writes it to the device, then
        /// reboots only if the command asks for it.
        /// </summary>
        Response ChangeNetworkSettings(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.ChangeNetworkSettings: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            SystemChangeNetworkSettingsCommand cmd = command as SystemChangeNetworkSettingsCommand;
            if (cmd == null)
            {
                string message = "Invalid command";
                SystemLog.Warning(string.Format("{0}.ChangeNetworkSettings: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }
            
            string id = "1";
            Isapi.Ipmd.Network.IPAddress isapiIPAddress = new Isapi.Ipmd.Network.IPAddress();
            isapiIPAddress.ipVersion = "v4";

            // DHCP sends only the addressing type. Static addressing needs an IP address and a
            // subnet mask; the gateway is optional.
            if (cmd.Dhcp)
            {
                isapiIPAddress.addressingType = "dynamic";
            }
            else
            {
                isapiIPAddress.addressingType = "static";

                // A missing static argument ends the command before anything is written, so the
                // device keeps its old settings.
                if (!cmd.HasIPAddress())
                    return NewResponse(command, Response.FailedPhysically, "missing argument Static IP address");
                isapiIPAddress.ipAddress = cmd.IPAddress.ToString();

                if (!cmd.HasSubnetMask())
                    return NewResponse(command, Response.FailedPhysically, "missing argument Static subnet mask");
                isapiIPAddress.subnetMask = cmd.SubnetMask.ToString();

                if (cmd.HasDefaultGateway())
                {
                    Isapi.Ipmd.Network.IPAddress.DefaultGateway isapiDefaultGateway = new Isapi.Ipmd.Network.IPAddress.DefaultGateway();
                    isapiDefaultGateway.ipAddress = cmd.DefaultGateway.ToString();
                    isapiIPAddress.defaultGateway = isapiDefaultGateway;
                }
            }

            Response response = GetResponseFromIsapiStatusResponse(command,
                Isapi.Ipmd.Network.IPAddress.Write(GetClient(), id, isapiIPAddress),
                true);

            // A failed write returns the write's own response, and no reboot is tried.
            if (response.IsError())
            {
                string message = "Failed to change network settings";
                SystemLog.Error(string.Format("{0}.ChangeNetworkSettings: Failed: {1}", this, message));
                return response;
            }

            // The reboot runs only after a successful write. If the reboot fails, the result is an
            // Error even though the new settings were already written.
            if (cmd.Reboot)
            {
                Response resp = SystemReboot(new SystemRebootCommand());
                if (resp == null || !resp.IsOK())
                {
                    string message = "Failed to reboot device";
                    SystemLog.Error(string.Format("{0}.ChangeNetworkSettings: Failed: {1}", this, message));
                    return NewResponse(command, Response.Error, message);
                }
            }


            return NewOkResponse(command);
        }

        /// <summary>
        /// Once the started and type checks pass, this always reports that backup to a folder is
        /// possible.
        /// </summary>
        Response CanBackupToFolder(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.CanBackupToFolder: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            SystemCanBackupToFolderCommand cmd = command as SystemCanBackupToFolderCommand;
            if (cmd == null)
            {
                string message = "Invalid command";
                SystemLog.Warning(string.Format("{0}.CanBackupToFolder: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            return new SystemCanBackupToFolderResponse(true);
        }

        /// <summary>
        /// eventLog gathers the warnings, and NewResponse receives it with the result. The using
        /// block disposes it after the response is built.
        /// </summary>
        Response BackupToFolder(Command command)
        {
            using (Log eventLog = new Log())
            {
                if (!IsStarted())
                {
                    string message = "Device is Offline";
                    string logMessage = string.Format("{0}.BackupToFolder: Refused: {1}", this, message);
                    SystemLog.Warning(logMessage);
                    eventLog.Warning(logMessage);
                    return NewResponse(command, Response.FailedPhysically, message, eventLog);
                }

                SystemBackupToFolderCommand backupCommand = command as SystemBackupToFolderCommand;
                if (backupCommand == null)
                {
                    string message = "Invalid command";
                    string logMessage = string.Format("{0}.BackupToFolder: Refused: {1}", this, message);
                    SystemLog.Warning(logMessage);
                    eventLog.Warning(logMessage);
                    return NewResponse(command, Response.FailedPhysically, message, eventLog);
                }

                // The backup file name is fixed, so each folder holds one backup.
                // RestoreFromFolder reads that same name from its folder.
                string filename = System.IO.Path.Combine(backupCommand.Folder, BackupFilename);

                Isapi.Response isapiResponse = Isapi.Ipmd.Commands.BackupConfiguration(GetClient(), filename);

                // A null device reply becomes a NoResponse error. Otherwise the reply's own Error
                // is passed on unchanged.
                Error error = isapiResponse == null ? new Error(Error.Codes.NoResponse) : isapiResponse.Error;

                return NewResponse(command, error, eventLog);
            }
        }

        Response RestoreFromFolder(Command command)
        {
            using (Log eventLog = new Log())
            {
                if (!IsStarted())
                {
                    string message = "Device is Offline";
                    string logMessage = string.Format("{0}.RestoreFromFolder: Refused: {1}", this, message);
                    SystemLog.Warning(logMessage);
                    eventLog.Warning(logMessage);
                    return NewResponse(command, Response.FailedPhysically, message, eventLog);
                }

                SystemRestoreFromFolderCommand restoreCommand = command as SystemRestoreFromFolderCommand;
                if (restoreCommand == null)
                {
                    string message = "Invalid command";
                    string logMessage = string.Format("{0}.RestoreFromFolder: Refused: {1}", this, message);
                    SystemLog.Warning(logMessage);
                    eventLog.Warning(logMessage);
                    return NewResponse(command, Response.FailedPhysically, message, eventLog);
                }

                string filename = System.IO.Path.Combine(restoreCommand.Folder, BackupFilename);
                
                // Restoring with KeepNetworkSettings set is refused before any device request.
                // This check comes after the path is built, but the path is not used on this
                // branch.
                if (restoreCommand.KeepNetworkSettings)
                {
                    string message = "Can't restore and keep the network settings";
                    string logMessage = string.Format("{0}.RestoreFromFolder: Refused: {1}", this, message);
                    SystemLog.Warning(logMessage);
                    eventLog.Warning(logMessage);
                    return NewResponse(command, Response.FailedPhysically, message, eventLog);
                }

                Isapi.Response isapiResponse = Isapi.Ipmd.Commands.RestoreConfiguration(GetClient(), filename);

                Error error = isapiResponse == null ? new Error(Error.Codes.NoResponse) : isapiResponse.Error;

                return NewResponse(command, error, eventLog);
            }
        }

        /// <summary>
        /// Once the checks pass, this always reports that an upgrade from a single file is
        /// supported.
        /// </summary>
        Response CanUpgradeFirmwareFromFile(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.CanUpgradeFirmwareFromFile: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            SystemCanUpgradeFirmwareFromFileCommand cmd = command as SystemCanUpgradeFirmwareFromFileCommand;
            if (cmd == null)
            {
                string message = "Invalid command";
                SystemLog.Warning(string.Format("{0}.CanUpgradeFirmwareFromFile: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            return new SystemCanUpgradeFirmwareFromFileResponse(true);
        }

        /// <summary>
        /// Always reports false, which matches UpgradeFirmwareFromFolder answering NotSupported.
        /// </summary>
        Response CanUpgradeFirmwareFromFolder(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.CanUpgradeFirmwareFromFolder: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            SystemCanUpgradeFirmwareFromFolderCommand cmd = command as SystemCanUpgradeFirmwareFromFolderCommand;
            if (cmd == null)
            {
                string message = "Invalid command";
                SystemLog.Warning(string.Format("{0}.CanUpgradeFirmwareFromFolder: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            return new SystemCanUpgradeFirmwareFromFolderResponse(false);
        }
        
        /// <summary>
        /// Sends the firmware file named by the command and waits for the device's answer, logging
        /// into eventLog.
        /// </summary>
        Response UpgradeFirmwareFromFile(Command command)
        {
            using (Log eventLog = new Log())
            {
                if (!IsStarted())
                {
                    string message = "Device is Offline";
                    string logMessage = string.Format("{0}.UpgradeFirmwareFromFile: Refused: {1}", this, message);
                    SystemLog.Warning(logMessage);
                    eventLog.Warning(logMessage);
                    return NewResponse(command, Response.FailedPhysically, message, eventLog);
                }

                SystemUpgradeFirmwareFromFileCommand upgradeCommand = command as SystemUpgradeFirmwareFromFileCommand;
                if (upgradeCommand == null)
                {
                    string message = "Invalid command";
                    string logMessage = string.Format("{0}.UpgradeFirmwareFromFile: Refused: {1}", this, message);
                    SystemLog.Warning(logMessage);
                    eventLog.Warning(logMessage);
                    return NewResponse(command, Response.FailedPhysically, message, eventLog);
                }

                string filename = upgradeCommand.Filename;


                // The request is kept in _isapiRequest while GetResponse waits, so GetProgress can
                // report its progress. It is cleared once the answer arrives.
                _isapiRequest = new Isapi.Ipmd.Commands.UpdateFirmwareRequest(GetClient(), filename);
                Isapi.Response isapiResponse = _isapiRequest.GetResponse(eventLog);
                _isapiRequest = null;

                if (isapiResponse == null)
                {
                    return NewResponse(command, new Error(Error.Codes.NoResponse), eventLog);
                }
                else if (Error.IsError(isapiResponse.Error))
                {
                    return NewResponse(command, isapiResponse.Error, eventLog);
                }
                else
                {
                    // After a successful upgrade, the firmware version in the base device info is
                    // set to null, so the pre-upgrade value is no longer reported.
                    base.GetDeviceInfo(false).FirmwareVersion = null;
                }

                // A null error here gives the response for a completed upgrade.
                return NewResponse(command, null, eventLog);
            }
        }

        /// <summary>
        /// After the same started and type checks as the other handlers, this always answers
        /// NotSupported without contacting the device.
        /// </summary>
        Response UpgradeFirmwareFromFolder(Command command)
        {
            using (Log eventLog = new Log())
            {
                if (!IsStarted())
                {
                    string message = "Device is Offline";
                    string logMessage = string.Format("{0}.UpgradeFirmwareFromFolder: Refused: {1}", this, message);
                    SystemLog.Warning(logMessage);
                    eventLog.Warning(logMessage);
                    return NewResponse(command, Response.FailedPhysically, message, eventLog);
                }

                SystemUpgradeFirmwareFromFolderCommand upgradeCommand = command as SystemUpgradeFirmwareFromFolderCommand;
                if (upgradeCommand == null)
                {
                    string message = "Invalid command";
                    string logMessage = string.Format("{0}.UpgradeFirmwareFromFolder: Refused: {1}", this, message);
                    SystemLog.Warning(logMessage);
                    eventLog.Warning(logMessage);
                    return NewResponse(command, Response.FailedPhysically, message, eventLog);
                }

                return NewResponse(command, new Error(Error.Codes.NotSupported), eventLog);
            }
        }

        /// <summary>
        /// Not gated by the started or type checks. When no upgrade is running, _isapiRequest is
        /// null, the access throws and is swallowed, and the reported progress stays at 0.
        /// </summary>
        Response GetProgress(Command command)
        {
            int percentage = 0;
            try
            {
                percentage = _isapiRequest.Progress;
            }
            catch { }

            return new SystemGetProgressResponse(percentage);
        }

        Response GetVideoInputs(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.GetVideoInputs: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            ImagingGetVideoInputsCommand cmd = command as ImagingGetVideoInputsCommand;
            if (cmd == null)
            {
                string message = "Invalid command";
                SystemLog.Warning(string.Format("{0}.GetVideoInputs: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }
            
            return new ImagingGetVideoInputsResponse(GetImagingVideoInputs());
        }

        /// <summary>
        /// Groups streaming channels under video inputs by the numeric channel name divided by 100,
        /// using integer division. For example, channels "101" and "102" both land on input 1, and
        /// "201" lands on input 2.
        /// </summary>
        List<VideoInput> GetImagingVideoInputs()
        {
            List<KeyValuePair<int, VideoInput.Encoder>> inputEncoders = new List<KeyValuePair<int, VideoInput.Encoder>>();
            foreach (Variable channel in GetStreamingChannels())
            {
                string streamingChannelId = channel.Name;
                int id;
                // Channels whose names are not integers are skipped. Each kept channel becomes an
                // encoder named after the channel with one stream "1".
                if (int.TryParse(streamingChannelId, out id))
                {
                    int inputIndex = id / 100;
                    KeyValuePair<int, VideoInput.Encoder> inputEncoder = new KeyValuePair<int, VideoInput.Encoder> (inputIndex, new VideoInput.Encoder(streamingChannelId, new List<VideoInput.Stream>() { new VideoInput.Stream("1") }));

                    inputEncoders.Add(inputEncoder);
                }
            }

            List<VideoInput> videoInputs = new List<VideoInput>();
            foreach (Variable videoInput in GetVideoInputs())
            {
                string videoInputId = videoInput.Name;
                int id;
                // Inputs with non-numeric names are left out. An input with no matching channels
                // is still listed, with an empty encoder list.
                if (int.TryParse(videoInputId, out id))
                {
                    List<VideoInput.Encoder> encoders = new List<VideoInput.Encoder>();
                    // Linear scan of all collected encoders for each input, keeping the order in
                    // which the channels were returned.
                    foreach (KeyValuePair<int, VideoInput.Encoder> inputEncoder in inputEncoders)
                    {
                        if (inputEncoder.Key == id)
                        {
                            encoders.Add(inputEncoder.Value);
                        }
                    }
                    videoInputs.Add(new VideoInput(videoInputId, encoders));
                }
            }

            return videoInputs;
        }

        Response GetVideoRtspUris(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.GetVideoRtspUris: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            ImagingGetRtspUrisCommand cmd = command as ImagingGetRtspUrisCommand;
            if (cmd == null)
            {
                string message = "Invalid command";
                SystemLog.Warning(string.Format("{0}.GetVideoRtspUris: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            // The URIs come from the parameterless GetVideoRtspUris overload; this method only
            // adds the started and type checks.
            return new ImagingGetRtspUrisResponse(GetVideoRtspUris());
        }

        /// <summary>
        /// Setting the cache to null makes the next UpdatePtzCapabilities rebuild it, whatever the
        /// timer says.
        /// </summary>
        void ResetPtzCapabilities()
        {
            _ptzCapabilities = null;
        }

        /// <summary>
        /// Rebuilds the capability cache. PTZ counts as supported only when the channel count is
        /// above 0.
        /// </summary>
        void RefreshPtzCapabilities()
        {
            _ptzCapabilities = new PtzCapabilities();

            int ptzCount = ParamIntValue(ParamPath_PtzCapabilitiesChannelsCount, 0, true);
            bool ptzSupported = ptzCount > 0;

            _ptzCapabilities.Supported = ptzSupported;
            _ptzCapabilities.PtzCount = ptzCount;

            // Each feature needs both PTZ support and the matching "Ptz" service. Because &&
            // short-circuits, a count of 0 makes every flag false without calling HasService.
            _ptzCapabilities.ContinuousMoveSupported = ptzSupported && HasService("Ptz", "ContinuousMove");
            _ptzCapabilities.AbsoluteMoveSupported = ptzSupported && HasService("Ptz", "AbsoluteMove");
            _ptzCapabilities.RelativeMoveSupported = ptzSupported && HasService("Ptz", "RelativeMove");
            _ptzCapabilities.GetStatusSupported = ptzSupported && HasService("Ptz", "GetStatus");
            _ptzCapabilities.GetPanPositionSupported = ptzSupported && HasService("Ptz", "GetPanPosition");
            _ptzCapabilities.GetTiltPositionSupported = ptzSupported && HasService("Ptz", "GetTiltPosition");
            _ptzCapabilities.GetZoomPositionSupported = ptzSupported && HasService("Ptz", "GetZoomPosition");
            _ptzCapabilities.PresetsSupported = ptzSupported && HasService("Ptz", "GotoPreset");
            _ptzCapabilities.HomePositionSupported = ptzSupported && HasService("Ptz", "GotoHomePosition");
            _ptzCapabilities.FocusSupported = ptzSupported && HasService("Ptz", "ControlFocus");
            _ptzCapabilities.IrisSupported = ptzSupported && HasService("Ptz", "ControlIris");
            _ptzCapabilities.AuxSupported = ptzSupported && HasService("Ptz", "ControlAux");

            // Schedules the next rebuild 10000 ms, ten seconds, after this refresh.
            _ptzCapabilitiesNextRefreshTime = DateTime.Now + TimeSpan.FromMilliseconds(10000);
        }

        void UpdatePtzCapabilities()
        {
            // Rebuilds when there is no cache yet or once the current time passes the scheduled
            // refresh time. Otherwise the existing object is reused.
            if (_ptzCapabilities == null || DateTime.Now > _ptzCapabilitiesNextRefreshTime)
            {
                RefreshPtzCapabilities();
            }
        }

        Response PtzGetCapabilities(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.PtzGetCapabilities: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            PtzGetCapabilitiesCommand cmd = command as PtzGetCapabilitiesCommand;
            if (cmd == null)
            {
                string message = "Invalid command";
                SystemLog.Warning(string.Format("{0}.PtzGetCapabilities: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            UpdatePtzCapabilities();
            // Returns the cached capability object itself, after refreshing it if needed.
            return new PtzGetCapabilitiesResponse(_ptzCapabilities);
        }

        Response PtzContinuousMove(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.PtzContinuousMove: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            PtzContinuousMoveCommand cmd = command as PtzContinuousMoveCommand;
            if (cmd == null)
            {
                string message = "Invalid command";
                SystemLog.Warning(string.Format("{0}.PtzContinuousMove: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            UpdatePtzCapabilities();
            // After UpdatePtzCapabilities the cache is never null, so checking Supported here is
            // safe from a null reference.
            if (!_ptzCapabilities.Supported)
            {
                string message = "PTZ is not supported";
                SystemLog.Warning(string.Format("{0}.PtzContinuousMove: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            // Moves always go to PTZ channel 1, whatever the number of channels counted in the
            // capabilities.
            int id = 1;

            Isapi.PtzCtrl.Continuous isapiContinuousMove = new Isapi.PtzCtrl.Continuous();
            // Only the axes present in the command are sent, each marked with its has-flag. The
            // HvSpace conversion result is truncated toward zero by the int cast, for example 37.9
            // becomes 37.
            if (cmd.Speed.HasPanTilt)
            {
                if (cmd.Speed.PanTilt.HasX)
                {
                    double panSpeed = HvSpace.Pan.Speed.ConvertFromGeneric(cmd.Speed.PanTilt.X);
                    isapiContinuousMove.pan = (int)panSpeed;
                    isapiContinuousMove.hasPan = true;
                }
                if (cmd.Speed.PanTilt.HasY)
                {
                    double tiltSpeed = HvSpace.Tilt.Speed.ConvertFromGeneric(cmd.Speed.PanTilt.Y);
                    isapiContinuousMove.tilt = (int)tiltSpeed;
                    isapiContinuousMove.hasTilt = true;
                }
            }
            // Zoom is sent only when the command has a zoom vector and that vector has an X value.
            if (cmd.Speed.HasZoom && cmd.Speed.Zoom.HasX)
            {
                double zoomSpeed = HvSpace.Zoom.Speed.ConvertFromGeneric(cmd.Speed.Zoom.X);
                isapiContinuousMove.zoom = (int)zoomSpeed;
                isapiContinuousMove.hasZoom = true;
            }

            Isapi.Response isapiResponse = Isapi.PtzCtrl.Commands.ContinuousMove(GetClient(), id, isapiContinuousMove);

            return GetResponseFromIsapiStatusResponse(command,
                isapiResponse,
                false);
        }

        Response PtzAbsoluteMove(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.PtzAbsoluteMove: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            PtzAbsoluteMoveCommand cmd = command as PtzAbsoluteMoveCommand;
            if (cmd == null)
            {
                string message = "Invalid command";
                SystemLog.Warning(string.Format("{0}.PtzAbsoluteMove: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            UpdatePtzCapabilities();
            if (!_ptzCapabilities.Supported)
            {
                string message = "PTZ is not supported";
                SystemLog.Warning(string.Format("{0}.PtzAbsoluteMove: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            int id = 1;

            // Positions follow the same truncating conversion as continuous moves. Pan passes
            // ForcePositiveAbsolutePanPositions to its conversion, while tilt always passes false.
            Isapi.PtzCtrl.Absolute isapiAbsolute = new Isapi.PtzCtrl.Absolute();
            if (cmd.Position.HasPanTilt)
            {
                if (cmd.Position.PanTilt.HasX)
                {
                    double azimuth = HvSpace.Pan.Position.ConvertFromGeneric(cmd.Position.PanTilt.X, ForcePositiveAbsolutePanPositions);
                    isapiAbsolute.azimuth = (int)azimuth;
                    isapiAbsolute.hasAzimuth = true;
                }
                if (cmd.Position.PanTilt.HasY)
                {
                    double elevation = HvSpace.Tilt.Position.ConvertFromGeneric(cmd.Position.PanTilt.Y, false);
                    isapiAbsolute.elevation = (int)elevation;
                    isapiAbsolute.hasElevation = true;
                }
            }
            if (cmd.Position.HasZoom && cmd.Position.Zoom.HasX)
            {
                double absoluteZoom = HvSpace.Zoom.Position.ConvertFromGeneric(cmd.Position.Zoom.X);
                isapiAbsolute.absoluteZoom = (int)absoluteZoom;
                isapiAbsolute.hasAbsoluteZoom = true;
            }

            Isapi.Response isapiResponse = Isapi.PtzCtrl.Commands.AbsoluteMove(GetClient(), id, isapiAbsolute);

            return GetResponseFromIsapiStatusResponse(command,
                isapiResponse,
                false);
        }

        Response PtzGetStatus(Command command)
        {
            if (!IsStarted())
            {
                string message = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.PtzGetStatus: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            PtzGetStatusCommand cmd = command as PtzGetStatusCommand;
            if (cmd == null)
            {
                string message = "Invalid command";
                SystemLog.Warning(string.Format("{0}.PtzGetStatus: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            UpdatePtzCapabilities();
            if (!_ptzCapabilities.Supported)
            {
                string message = "PTZ is not supported";
                SystemLog.Warning(string.Format("{0}.PtzGetStatus: Refused: {1}", this, message));
                return NewResponse(command,
                    Response.FailedPhysically,
                    message);
            }

            int id = 1;

            Isapi.PtzCtrl.Status isapiStatus;
            // isapiStatus is read only after the null and error checks below have both passed.
            Isapi.Response isapiResponse = Isapi.PtzCtrl.Commands.GetStatus(GetClient(), id, out isapiStatus);
            
            // A missing reply maps to NoResponse and a device error maps to Error with its
            // message. Both are built with command.NewResponse.
            if (isapiResponse == null)
            {
                string statusMessage = "No response";
                return command.NewResponse(Response.NoResponse, statusMessage);
            }
            else if(isapiResponse.IsError())
            {
                string statusMessage = isapiResponse.Error.GetMessageEx();
                return command.NewResponse(Response.Error, statusMessage);
            }

            Vector2D position = null;
            // A position is built when either angle is present. A missing angle is converted from
            // device value 0, so a status with only an azimuth still gives a two-axis vector.
            if (isapiStatus.hasAzimuth || isapiStatus.hasElevation)
            {
                position = new Vector2D(
                    HvSpace.Pan.Position.ConvertToGeneric(isapiStatus.hasAzimuth ? isapiStatus.azimuth : 0, false),
                    HvSpace.Tilt.Position.ConvertToGeneric(isapiStatus.hasElevation ? isapiStatus.elevation : 0, false));
            }

            Vector1D zoom = null;
            if (isapiStatus.hasAbsoluteZoom)
            {
                zoom = new Vector1D(HvSpace.Zoom.Position.ConvertToGeneric(isapiStatus.absoluteZoom));
            }
            
            // Either part may be null, for example position is null when the status has neither
            // azimuth nor elevation.
            PtzVector ptzPosition = new PtzVector(position, zoom);

            return new PtzGetStatusResponse(Response.OK, null, ptzPosition);
        }
    }
}
