/*
 * Handles PTZ and imaging commands for a device reached over ISAPI, turning each generic Command
 * into one ISAPI call and a Response. Every handler runs the same guard chain: device started,
 * then command of the expected type, then command-specific arguments and, for PTZ, the supported
 * flag after UpdatePtzCapabilities. The first guard that fails logs a warning and returns Refused
 * without touching the device. The position getters read one status snapshot and convert a single
 * axis to generic units, while the preset, home and picture commands send a write and map its
 * reply. All calls share one lazily built Isapi.Client from GetClient, and the PTZ calls always
 * address video input 1.
 */
using System;
using System.Net;
using System.Reflection;
using Obnenex;
using static Obnenex.HvSpace;
using DeviceIO;

namespace GARTETRO
{
    public partial class IsapiDriver : Driver
    {
        #region PTZ commands

        /// <summary>
        /// Reports the current pan angle as a generic Vector1D. It asks the device for the full PTZ
        /// status of input 1 and keeps only the azimuth, so the tilt and zoom getters each make
        /// their own separate status request.
        /// </summary>
        Response PtzGetPanPosition(Command command)
        {
            // Offline is checked first, so a stopped driver refuses even a command of the wrong
            // type instead of reporting it as invalid.
            if (!IsStarted())
            {
                const String message = "Device is Offline";
                SystemLog.Warning($"{this}.PtzGetPanPosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            // The as-cast turns a command of another type into null, which is refused as Invalid
            // command rather than throwing.
            var cmd = command as PtzGetPanPositionCommand;
            if (cmd == null)
            {
                const String message = "Invalid command";
                SystemLog.Warning($"{this}.PtzGetPanPosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            // UpdatePtzCapabilities runs before _ptzCapabilities is read, so the Supported check
            // sees whatever state that call leaves in the shared field.
            UpdatePtzCapabilities();
            if (!_ptzCapabilities.Supported)
            {
                const String message = "PTZ is not supported";
                SystemLog.Warning($"{this}.PtzGetPanPosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            // PTZ status is always read from video input 1; this command carries no input number.
            var videoInput = 1;

            // Get PTZ status from encoder
            Isapi.PtzCtrl.Status status;
            // GetStatus fills status through the out parameter, and status is read only after both
            // the null check and the error check have passed.
            var response = Isapi.PtzCtrl.Commands.GetStatus(GetClient(), videoInput, out status);
            // A null reply maps to NotSupported with "No response", which is distinct from Fail,
            // the result that carries the device's own error message.
            if (response == null)
                return command.NewResponse(Response.CommandResultCodes.NotSupported, "No response");
            if (response.IsError())
            {
                var message = response.Error.GetMessageEx();
                return command.NewResponse(Response.CommandResultCodes.Fail, message);
            }

            // When the status has no azimuth the getter does not fail: it substitutes 0 and
            // reports the converted value of 0 as the pan position.
            var azimuth = status.hasAzimuth ? status.azimuth : 0d;

            // Pan.Position.ConvertToGeneric maps the device azimuth into the generic scale carried
            // by the Vector1D.
            var position = Pan.Position.ConvertToGeneric(azimuth, false);

            // Success returns Response.Ok with a null second argument and a one-component
            // position.
            return new PtzGetPanPositionResponse(
                Response.Ok, null,
                new Vector1D(position)
                );
        }

        /// <summary>
        /// Same flow as the pan getter, but it keeps the elevation field of the status.
        /// </summary>
        Response PtzGetTiltPosition(Command command)
        {
            if (!IsStarted())
            {
                const String message = "Device is Offline";
                SystemLog.Warning($"{this}.PtzGetTiltPosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            var cmd = command as PtzGetTiltPositionCommand;
            if (cmd == null)
            {
                const String message = "Invalid command";
                SystemLog.Warning($"{this}.PtzGetTiltPosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            UpdatePtzCapabilities();
            if (!_ptzCapabilities.Supported)
            {
                const String message = "PTZ is not supported";
                SystemLog.Warning($"{this}.PtzGetTiltPosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            var videoInput = 1;

            // Get PTZ status from encoder
            Isapi.PtzCtrl.Status status;
            var response = Isapi.PtzCtrl.Commands.GetStatus(GetClient(), videoInput, out status);
            if (response == null)
                return command.NewResponse(Response.CommandResultCodes.NotSupported, "No response");
            if (response.IsError())
            {
                var message = response.Error.GetMessageEx();
                return command.NewResponse(Response.CommandResultCodes.Fail, message);
            }

            // A missing elevation falls back to 0 before conversion, so an absent value and a real
            // 0 look the same to the caller.
            var elevation = status.hasElevation ? status.elevation : 0d;

            var position = Tilt.Position.ConvertToGeneric(elevation, false);

            return new PtzGetTiltPositionResponse(
                Response.Ok, null,
                new Vector1D(position)
                );
        }

        /// <summary>
        /// Same flow again for zoom, using the absoluteZoom field of the status.
        /// </summary>
        Response PtzGetZoomPosition(Command command)
        {
            if (!IsStarted())
            {
                const String message = "Device is Offline";
                SystemLog.Warning($"{this}.PtzGetZoomPosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            var cmd = command as PtzGetZoomPositionCommand;
            if (cmd == null)
            {
                const String message = "Invalid command";
                SystemLog.Warning($"{this}.PtzGetZoomPosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            UpdatePtzCapabilities();
            if (!_ptzCapabilities.Supported)
            {
                const String message = "PTZ is not supported";
                SystemLog.Warning($"{this}.PtzGetZoomPosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            var videoInput = 1;

            // Get PTZ status from encoder
            Isapi.PtzCtrl.Status status;
            var response = Isapi.PtzCtrl.Commands.GetStatus(GetClient(), videoInput, out status);
            if (response == null)
                return command.NewResponse(Response.CommandResultCodes.NotSupported, "No response");
            if (response.IsError())
            {
                var message = response.Error.GetMessageEx();
                return command.NewResponse(Response.CommandResultCodes.Fail, message);
            }

            // Without absoluteZoom, the zoom that is reported is the conversion of 0.
            var zoom = status.hasAbsoluteZoom ? status.absoluteZoom : 0d;

            // Unlike the pan and tilt conversions, the zoom conversion takes only the raw value.
            var position = Zoom.Position.ConvertToGeneric(zoom);

            return new PtzGetZoomPositionResponse(
                Response.Ok, null,
                new Vector1D(position)
                );
        }

        /// <summary>
        /// Stores the current position of input 1 as a preset under the command's preset number.
        /// </summary>
        Response PtzSetPreset(Command command)
        {
            if (!IsStarted())
            {
                const String message = "Device is Offline";
                SystemLog.Warning($"{this}.PtzSetPreset: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            var cmd = command as PtzSetPresetCommand;
            if (cmd == null)
            {
                const String message = "Invalid command";
                SystemLog.Warning($"{this}.PtzSetPreset: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            // The preset check comes before the capability update, so a command without a number
            // is refused without calling UpdatePtzCapabilities. A null Preset and a Preset without
            // a number are both refused, and Number is read only once HasNumber is true.
            if ((cmd.Preset == null) || (!cmd.Preset.HasNumber))
            {
                const String message = "Missing preset number";
                SystemLog.Warning($"{this}.PtzSetPreset: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            UpdatePtzCapabilities();
            if (!_ptzCapabilities.Supported)
            {
                const String message = "PTZ is not supported";
                SystemLog.Warning($"{this}.PtzSetPreset: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            const int videoInput = 1;
            int presetId = cmd.Preset.Number;

            // The number is sent as a plain decimal string: preset 12 becomes "12", and a negative
            // number such as -3 becomes "-3", since nothing here limits its range.
            var response = Isapi.PtzCtrl.Commands.SetPreset(GetClient(), videoInput, presetId.ToString("D"));
            // With the default rebootRequiredIsOK of false, a RebootRequired status is judged by
            // CheckResponseStatus like any other status.
            return GetResponseFromIsapiStatusResponse(command, response);
        }

        /// <summary>
        /// Moves input 1 to a stored preset, with the same guards and reply mapping as
        /// PtzSetPreset.
        /// </summary>
        Response PtzGotoPreset(Command command)
        {
            if (!IsStarted())
            {
                const String message = "Device is Offline";
                SystemLog.Warning($"{this}.PtzGotoPreset: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            var cmd = command as PtzGotoPresetCommand;
            if (cmd == null)
            {
                const String message = "Invalid command";
                SystemLog.Warning($"{this}.PtzGotoPreset: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            if ((cmd.Preset == null) || (!cmd.Preset.HasNumber))
            {
                const String message = "Missing preset number";
                SystemLog.Warning($"{this}.PtzGotoPreset: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            UpdatePtzCapabilities();
            if (!_ptzCapabilities.Supported)
            {
                const String message = "PTZ is not supported";
                SystemLog.Warning($"{this}.PtzGotoPreset: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            const int videoInput = 1;
            int presetId = cmd.Preset.Number;

            var response = Isapi.PtzCtrl.Commands.GotoPreset(GetClient(), videoInput, presetId.ToString("D"));
            return GetResponseFromIsapiStatusResponse(command, response);
        }

        /// <summary>
        /// Deletes a preset on input 1 by number, with the same guards and reply mapping as
        /// PtzSetPreset.
        /// </summary>
        Response PtzClearPreset(Command command)
        {
            if (!IsStarted())
            {
                const String message = "Device is Offline";
                SystemLog.Warning($"{this}.PtzClearPreset: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            var cmd = command as PtzClearPresetCommand;
            if (cmd == null)
            {
                const String message = "Invalid command";
                SystemLog.Warning($"{this}.PtzClearPreset: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            if ((cmd.Preset == null) || (!cmd.Preset.HasNumber))
            {
                const String message = "Missing preset number";
                SystemLog.Warning($"{this}.PtzClearPreset: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            UpdatePtzCapabilities();
            if (!_ptzCapabilities.Supported)
            {
                const String message = "PTZ is not supported";
                SystemLog.Warning($"{this}.PtzClearPreset: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            const int videoInput = 1;
            int presetId = cmd.Preset.Number;

            var response = Isapi.PtzCtrl.Commands.ClearPreset(GetClient(), videoInput, presetId.ToString("D"));
            return GetResponseFromIsapiStatusResponse(command, response);
        }

        /// <summary>
        /// Moves input 1 to its home position; nothing beyond the command type is needed, so there
        /// is no preset check.
        /// </summary>
        Response PtzGotoHomePosition(Command command)
        {
            if (!IsStarted())
            {
                const String message = "Device is Offline";
                SystemLog.Warning($"{this}.PtzGotoHomePosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            var cmd = command as PtzGotoHomePositionCommand;
            if (cmd == null)
            {
                const String message = "Invalid command";
                SystemLog.Warning($"{this}.PtzGotoHomePosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            UpdatePtzCapabilities();
            if (!_ptzCapabilities.Supported)
            {
                const String message = "PTZ is not supported";
                SystemLog.Warning($"{this}.PtzGotoHomePosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            const int videoInput = 1;

            var response = Isapi.PtzCtrl.Commands.GotoHomePosition(GetClient(), videoInput);
            return GetResponseFromIsapiStatusResponse(command, response);
        }

        /// <summary>
        /// Makes the current position of input 1 the home position, with the same guards as
        /// PtzGotoHomePosition.
        /// </summary>
        Response PtzSetHomePosition(Command command)
        {
            if (!IsStarted())
            {
                const String message = "Device is Offline";
                SystemLog.Warning($"{this}.PtzSetHomePosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            // Any command passed here must be a PtzSetHomePositionCommand or it is refused as invalid.
            var cmd = command as PtzSetHomePositionCommand;
            if (cmd == null)
            {
                const String message = "Invalid command";
                SystemLog.Warning($"{this}.PtzSetHomePosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            UpdatePtzCapabilities();
            if (!_ptzCapabilities.Supported)
            {
                const String message = "PTZ is not supported";
                SystemLog.Warning($"{this}.PtzSetHomePosition: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            const int videoInput = 1;

            var response = Isapi.PtzCtrl.Commands.SetHomePosition(GetClient(), videoInput);
            return GetResponseFromIsapiStatusResponse(command, response);
        }

        #endregion

        #region Imaging

        /// <summary>
        /// Sends a picture file to the device for the video input named in the command. Unlike the
        /// PTZ handlers it checks no capability and takes its input number from the command instead
        /// of fixing it to 1.
        /// </summary>
        Response UploadPicture(Command command)
        {
            if (!IsStarted())
            {
                const String message = "Device is Offline";
                SystemLog.Warning($"{this}.UploadPicture: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            var cmd = command as ImagingUploadPictureCommand;
            if (cmd == null)
            {
                const String message = "Invalid command";
                SystemLog.Warning($"{this}.UploadPicture: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            int videoInput = cmd.VideoInput;
            string filename = cmd.Filename;

            // A null or empty filename is refused before any device call; any other value is
            // passed to Upload as given.
            if (string.IsNullOrEmpty(filename))
            {
                const String message = "Invalid arguments";
                SystemLog.Warning($"{this}.UploadPicture: Refused: {message}");
                return NewResponse(command, Response.CommandResultCodes.Refused, message);
            }

            var response = Isapi.Ipmd.Video.Input.ImagePicture.Upload(GetClient(), videoInput, filename);
            // Only an error reply changes the outcome; any other reply from Upload counts as
            // success.
            if (response.IsError())
            {
                return NewResponse(command, Response.CommandResultCodes.Fail, response.Error.GetMessageEx());
            }

            return NewOkResponse(command);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Turns the device's ResponseStatus reply into the command's response: OK for status OK,
        /// the status check's error otherwise. With rebootRequiredIsOK, status RebootRequired
        /// (7) also counts as OK: the device took the request and applies it at its next reboot,
        /// as reboot, factory reset and network writes answer.
        /// </summary>
        Response GetResponseFromIsapiStatusResponse(Command command, Isapi.Response response, bool rebootRequiredIsOK = false)
        {
            if (rebootRequiredIsOK && Isapi.ResponseStatus.IsRebootRequired(response))
                return NewOkResponse(command);

            // CheckResponseStatus yields the result that NewResponse attaches to the command: OK,
            // or the device's error.
            return NewResponse(command, Isapi.ResponseStatus.CheckResponseStatus(response));
        }

        /// <summary>
        /// Returns the single Isapi.Client this driver uses, creating it on the first call.
        /// </summary>
        Isapi.Client GetClient()
        {
            // The address, port and credentials are read from Device only when the client is
            // created. After that every call reuses the same client, which keeps the values that
            // were passed to its constructor.
            if (_client == null)
            {
                _client = new Isapi.Client(Device.IPAddress, Device.Port, Device.Username, Device.Password);
            }
            return _client;
        }
        #endregion
    }
}
