/*
 * Handles the PTZ commands for this driver by turning each generic command into an HTTP GET on the
 * device's ptz.cgi path, and the device's reply into a response object. Every handler runs the
 * same gate in order: refuse when the driver is not started, refuse when the command is the wrong
 * type, then (except for capabilities) refuse when the PTZ count parameter is zero. Motion
 * handlers convert generic values into device units through the SpiSpace converters and send them
 * as whole numbers. Position queries all send the same GetPTZPosition request and read a
 * PTZ.1.Position line back into generic units. Transport results map the same way everywhere: an
 * exception becomes GeneralFailure, a null reply becomes DeviceFailure, and every request built
 * here names PTZ number 1.
 */
using System;
using System.Collections.Generic;
using System.Text;

using DeviceIO;

namespace GARTETRO
{
    public partial class SpiDriver : Driver
    {
        /// <summary>
        /// Builds the capability set from configuration alone, without contacting the device; a
        /// driver that is offline or receives the wrong command type gets an error response
        /// instead.
        /// </summary>
        private Obnenex.Response PtzGetCapabilities(Obnenex.Command command)
        {
            // The started check comes before the type check in every handler, so an offline driver
            // reports "Device is Offline" even for a malformed command.
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetCapabilities: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            // Only the type matters here because the command carries nothing this method reads, so
            // an `is` test is used instead of a cast.
            if (!(command is DeviceIO.PtzGetCapabilitiesCommand))
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetCapabilities: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            DeviceIO.PtzCapabilities capabilities = new DeviceIO.PtzCapabilities();

            // A PTZ count of zero or less marks the whole PTZ feature as unsupported; any positive
            // count enables it, even though the requests below only ever address PTZ number 1.
            bool enabled = (ParamIntValue(ParamPath_PtzCount, 0, true) > 0);
            capabilities.Supported = enabled;
            // Because `&&` short-circuits, HasService is not consulted at all when PTZ is
            // disabled, and every per-feature flag is then false. With PTZ enabled, each flag
            // follows the matching "Ptz" service entry on its own.
            capabilities.ContinuousMoveSupported = enabled && HasService("Ptz", "ContinuousMove");
            capabilities.AbsoluteMoveSupported = enabled && HasService("Ptz", "AbsoluteMove");
            capabilities.RelativeMoveSupported = enabled && HasService("Ptz", "RelativeMove");
            capabilities.GetStatusSupported = enabled && HasService("Ptz", "GetStatus");
            capabilities.GetPanPositionSupported = enabled && HasService("Ptz", "GetPanPosition");
            capabilities.GetTiltPositionSupported = enabled && HasService("Ptz", "GetTiltPosition");
            capabilities.GetZoomPositionSupported = enabled && HasService("Ptz", "GetZoomPosition");
            // Preset support is reported from the GotoPreset service alone; the set and clear
            // handlers below do not check any service before sending their requests.
            capabilities.PresetsSupported = enabled && HasService("Ptz", "GotoPreset");
            capabilities.HomePositionSupported = enabled && HasService("Ptz", "GotoHomePosition");
            capabilities.FocusSupported = enabled && HasService("Ptz", "ControlFocus");
            capabilities.IrisSupported = enabled && HasService("Ptz", "ControlIris");
            capabilities.AuxSupported = enabled && HasService("Ptz", "ControlAux");

            // Unlike the other handlers, a zero PTZ count is not refused here; it yields a
            // successful response whose Supported flag is false.
            return new DeviceIO.PtzGetCapabilitiesResponse(capabilities);
        }

        /// <summary>
        /// Starts continuous motion by sending only the speed components that the command actually
        /// carries; an axis without a value is left out of the query rather than sent as zero.
        /// </summary>
        private Obnenex.Response PtzContinuousMove(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzContinuousMove: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            // The `as` cast yields null for any other command type, and that null is what triggers
            // the "Invalid command" refusal.
            PtzContinuousMoveCommand cmd = command as PtzContinuousMoveCommand;
            if (cmd == null)
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzContinuousMove: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            // Motion and query handlers refuse only when the count is exactly zero, while
            // capabilities treat anything not greater than zero as unsupported.
            if (ParamIntValue(ParamPath_PtzCount, 0, true) == 0)
            {
                var s = "PTZ is not supported";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzContinuousMove: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            // Every request in this file targets PTZ number 1, whatever the configured count is.
            int ptzNumber = 1;

            StringBuilder request = new StringBuilder();
            // The base path is written first so each optional parameter below can be appended with
            // a leading `&`.
            request.AppendFormat("/api/ptz.cgi?PTZNumber={0}", ptzNumber);

            // Pan and tilt are guarded twice: the pan-tilt vector must exist before its X or Y
            // flags are read. For example, a command with only a pan speed produces
            // "/api/ptz.cgi?PTZNumber=1&PanSpeed=…" and no TiltSpeed at all.
            if (cmd.Speed.HasPanTilt)
            {
                if (cmd.Speed.PanTilt.HasX)
                {
                    double toApi = Obnenex.SpiSpace.Pan.Speed.ConvertFromGeneric(cmd.Speed.PanTilt.X);
                    // The F0 format rounds the converted speed to a whole number with no decimals;
                    // a converted value of 37.6 is sent as "38".
                    request.AppendFormat("&PanSpeed={0:F0}", toApi);
                }

                if (cmd.Speed.PanTilt.HasY)
                {
                    double toApi = Obnenex.SpiSpace.Tilt.Speed.ConvertFromGeneric(cmd.Speed.PanTilt.Y);
                    request.AppendFormat("&TiltSpeed={0:F0}", toApi);
                }
            }

            // Zoom is a one-dimensional vector, so its value is held in X, and both the vector and
            // its X flag must be present.
            if (cmd.Speed.HasZoom && cmd.Speed.Zoom.HasX)
            {
                double toApi = Obnenex.SpiSpace.Zoom.Speed.ConvertFromGeneric(cmd.Speed.Zoom.X);
                request.AppendFormat("&ZoomSpeed={0:F0}", toApi);
            }

            Exception lastException;
            // HttpGet receives the handler name along with the request path and reports failure
            // through the out exception; the returned list holds the reply lines.
            List<string> response = HttpGet("PtzContinuousMove", request.ToString(), out lastException);
            // The exception is checked before the reply, so a failure that also leaves the reply
            // null is reported as GeneralFailure with the exception message, not as DeviceFailure.
            if (lastException != null)
            {
                string detail = String.Format("Exception: {0}", lastException.Message);
                return command.NewResponse(Obnenex.Response.ErrorCodes.GeneralFailure, detail);
            }

            // A null reply with no exception is treated as a device-side failure. An empty but
            // non-null list still counts as success, because the reply content is never inspected.
            if (response == null)
            {
                string detail = "No response";
                return command.NewResponse(Obnenex.Response.ErrorCodes.DeviceFailure, detail);
            }

            // Success depends only on the transport result; no part of the device reply is
            // checked.
            return NewOkResponse(command);
        }

        /// <summary>
        /// Moves to an absolute position by sending all three axes in one comma-separated triple.
        /// Axes the command leaves out are still sent, as the value 0.
        /// </summary>
        private Obnenex.Response PtzAbsoluteMove(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzAbsoluteMove: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            PtzAbsoluteMoveCommand cmd = command as PtzAbsoluteMoveCommand;
            if (cmd == null)
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzAbsoluteMove: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            if (ParamIntValue(ParamPath_PtzCount, 0, true) == 0)
            {
                var s = "PTZ is not supported";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzAbsoluteMove: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            // These defaults are the values sent for any axis the command does not carry, because
            // the request always includes all three numbers.
            double pan = 0.0, tilt = 0.0, zoom = 0.0;

            if (cmd.Position.HasPanTilt)
            {
                if (cmd.Position.PanTilt.HasX)
                {
                    // Pan and tilt conversions take an extra flag from the driver's ForcePositive…
                    // settings, while zoom conversion takes none.
                    pan = Obnenex.SpiSpace.Pan.Position.ConvertFromGeneric(cmd.Position.PanTilt.X, ForcePositiveAbsolutePanPositions);
                }

                if (cmd.Position.PanTilt.HasY)
                {
                    tilt = Obnenex.SpiSpace.Tilt.Position.ConvertFromGeneric(cmd.Position.PanTilt.Y, ForcePositiveAbsoluteTiltPositions);
                }
            }

            if (cmd.Position.HasZoom && cmd.Position.Zoom.HasX)
            {
                zoom = Obnenex.SpiSpace.Zoom.Position.ConvertFromGeneric(cmd.Position.Zoom.X);
            }

            int ptzNumber = 1;

            StringBuilder request = new StringBuilder();
            request.AppendFormat("/api/ptz.cgi?PTZNumber={0}", ptzNumber);
            // Each value is rounded to a whole number. For example, converted pan 10.2, tilt -4.8
            // and no zoom give "GotoAbsolutePosition=10,-5,0".
            request.AppendFormat("&GotoAbsolutePosition={0:F0},{1:F0},{2:F0}", pan, tilt, zoom);

            Exception lastException;
            List<string> response = HttpGet("PtzAbsoluteMove", request.ToString(), out lastException);
            if (lastException != null)
            {
                string detail = String.Format("Exception: {0}", lastException.Message);
                return command.NewResponse(Obnenex.Response.ErrorCodes.GeneralFailure, detail);
            }

            if (response == null)
            {
                string detail = "No response";
                return command.NewResponse(Obnenex.Response.ErrorCodes.DeviceFailure, detail);
            }

            return NewOkResponse(command);
        }

        /// <summary>
        /// Moves by an offset from the current position, using the Translation converters instead
        /// of the Position ones; the request shape otherwise matches the absolute move.
        /// </summary>
        private Obnenex.Response PtzRelativeMove(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzRelativeMove: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            PtzRelativeMoveCommand cmd = command as PtzRelativeMoveCommand;
            if (cmd == null)
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzRelativeMove: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            if (ParamIntValue(ParamPath_PtzCount, 0, true) == 0)
            {
                var s = "PTZ is not supported";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzRelativeMove: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            // As in the absolute move, an axis the command omits is still sent, as 0 in the
            // triple.
            double pan = 0.0, tilt = 0.0, zoom = 0.0;

            if (cmd.Position.HasPanTilt)
            {
                if (cmd.Position.PanTilt.HasX)
                {
                    // Translation converters take no extra flag, unlike the absolute pan and tilt
                    // position conversions.
                    pan = Obnenex.SpiSpace.Pan.Translation.ConvertFromGeneric(cmd.Position.PanTilt.X);
                }

                if (cmd.Position.PanTilt.HasY)
                {
                    tilt = Obnenex.SpiSpace.Tilt.Translation.ConvertFromGeneric(cmd.Position.PanTilt.Y);
                }
            }

            if (cmd.Position.HasZoom && cmd.Position.Zoom.HasX)
            {
                zoom = Obnenex.SpiSpace.Zoom.Translation.ConvertFromGeneric(cmd.Position.Zoom.X);
            }

            int ptzNumber = 1;

            StringBuilder request = new StringBuilder();
            request.AppendFormat("/api/ptz.cgi?PTZNumber={0}", ptzNumber);
            // For example, converted offsets pan 3.4 and zoom 1.0 with tilt omitted produce
            // "GotoRelativePosition=3,0,1".
            request.AppendFormat("&GotoRelativePosition={0:F0},{1:F0},{2:F0}", pan, tilt, zoom);

            Exception lastException;
            List<string> response = HttpGet("PtzRelativeMove", request.ToString(), out lastException);
            if (lastException != null)
            {
                string detail = String.Format("Exception: {0}", lastException.Message);
                return command.NewResponse(Obnenex.Response.ErrorCodes.GeneralFailure, detail);
            }

            if (response == null)
            {
                string detail = "No response";
                return command.NewResponse(Obnenex.Response.ErrorCodes.DeviceFailure, detail);
            }

            return NewOkResponse(command);
        }

        /// <summary>
        /// Queries the device for its current position and returns pan, tilt and zoom in generic
        /// units. The position is left null when no reply line can be parsed.
        /// </summary>
        private Obnenex.Response PtzGetStatus(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetStatus: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            PtzGetStatusCommand cmd = command as PtzGetStatusCommand;
            if (cmd == null)
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetStatus: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            if (ParamIntValue(ParamPath_PtzCount, 0, true) == 0)
            {
                var s = "PTZ is not supported";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetStatus: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            bool forcedUpdate = cmd.ForcedUpdate;

            int ptzNumber = 1;

            StringBuilder request = new StringBuilder();
            request.AppendFormat("/api/ptz.cgi?PTZNumber={0}", ptzNumber);
            // The same GetPTZPosition query is shared by the status handler and the three
            // single-axis position handlers; each one differs only in which fields it keeps from
            // the reply.
            request.AppendFormat("&GetPTZPosition=do");

            Exception lastException;
            List<string> response = HttpGet("PtzGetStatus", request.ToString(), out lastException);
            if (lastException != null)
            {
                string detail = String.Format("Exception: {0}", lastException.Message);
                return command.NewResponse(Obnenex.Response.ErrorCodes.GeneralFailure, detail);
            }

            if (response == null)
            {
                string detail = "No response";
                return command.NewResponse(Obnenex.Response.ErrorCodes.DeviceFailure, detail);
            }

            // This stays null unless a well-formed position line is found, and in that case the
            // response carries a null position rather than an error.
            Obnenex.PtzVector ptzVector = null;
            // The loop does not stop at the first match, so when several position lines parse, the
            // last one wins.
            foreach (string l in response)
            {
                // Each reply line is treated as key=value. A line with no '=' or with more than
                // one '=' splits into a number of parts other than two and is skipped.
                string[] r = l.Split('=');
                // The key is compared case-insensitively by lowering both sides, so
                // "ptz.1.position" also matches. Only PTZ 1 is looked for, which agrees with the
                // PTZ number used in the request.
                if (r.Length == 2 && r[0].ToLower() == "PTZ.1.Position".ToLower())
                {
                    // For a line such as "PTZ.1.Position=10,20,30", r[1] is "10,20,30" and
                    // splitting on commas gives the three device values; any other part count
                    // skips the line.
                    string[] v = r[1].Split(',');
                    if (v.Length == 3)
                    {
                        double pan = 0.0, tilt = 0.0, zoom = 0.0;
                        // All three fields must parse before any of them is used, because `&&`
                        // stops at the first failure. One bad field therefore discards the whole
                        // line and leaves any earlier parsed vector in place.
                        if (new Obnenex.ValueString(v[0]).TryToDouble(out pan)
                            && new Obnenex.ValueString(v[1]).TryToDouble(out tilt)
                            && new Obnenex.ValueString(v[2]).TryToDouble(out zoom))
                        {
                            // Device values are converted back to generic units with the Position
                            // converters, which reverses the direction used by the absolute move.
                            pan = Obnenex.SpiSpace.Pan.Position.ConvertToGeneric(pan);
                            tilt = Obnenex.SpiSpace.Tilt.Position.ConvertToGeneric(tilt);
                            zoom = Obnenex.SpiSpace.Zoom.Position.ConvertToGeneric(zoom);
                            ptzVector = new Obnenex.PtzVector(new Obnenex.Vector2D(pan, tilt), new Obnenex.Vector1D(zoom));
                        }
                    }
                }
            }

            // A missing or unparseable position is not reported as an error here; the caller
            // receives this response with a null position.
            return new PtzGetStatusResponse(0, null, ptzVector);
        }

        /// <summary>
        /// Reads only the pan position, reusing the full position query. Tilt and zoom must still
        /// parse for the line to be accepted, even though only pan is converted and returned.
        /// </summary>
        private Obnenex.Response PtzGetPanPosition(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetPanPosition: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            PtzGetPanPositionCommand cmd = command as PtzGetPanPositionCommand;
            if (cmd == null)
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetPanPosition: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            if (ParamIntValue(ParamPath_PtzCount, 0, true) == 0)
            {
                var s = "PTZ is not supported";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetPanPosition: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            bool forcedUpdate = cmd.ForcedUpdate;

            int ptzNumber = 1;

            StringBuilder request = new StringBuilder();
            request.AppendFormat("/api/ptz.cgi?PTZNumber={0}", ptzNumber);
            request.AppendFormat("&GetPTZPosition=do");

            Exception lastException;
            List<string> response = HttpGet("PtzGetPanPosition", request.ToString(), out lastException);
            if (lastException != null)
            {
                string detail = String.Format("Exception: {0}", lastException.Message);
                return command.NewResponse(Obnenex.Response.ErrorCodes.GeneralFailure, detail);
            }

            if (response == null)
            {
                string detail = "No response";
                return command.NewResponse(Obnenex.Response.ErrorCodes.DeviceFailure, detail);
            }

            // This stays null when no position line qualifies, and the response then carries no
            // pan value.
            Obnenex.Vector1D theVector = null;
            foreach (string l in response)
            {
                string[] r = l.Split('=');
                // The matching rules are the same as in the status query: exactly one '=', a
                // case-insensitive PTZ.1.Position key, and exactly three comma-separated values.
                if (r.Length == 2 && r[0].ToLower() == "PTZ.1.Position".ToLower())
                {
                    string[] v = r[1].Split(',');
                    if (v.Length == 3)
                    {
                        double pan = 0.0, tilt = 0.0, zoom = 0.0;
                        // The line is rejected if any of the three values fails to parse, so an
                        // unreadable zoom field also prevents a pan reading.
                        if (new Obnenex.ValueString(v[0]).TryToDouble(out pan)
                            && new Obnenex.ValueString(v[1]).TryToDouble(out tilt)
                            && new Obnenex.ValueString(v[2]).TryToDouble(out zoom))
                        {
                            pan = Obnenex.SpiSpace.Pan.Position.ConvertToGeneric(pan);
                            // Only pan is wrapped in a one-dimensional vector; the parsed tilt and
                            // zoom are discarded.
                            theVector = new Obnenex.Vector1D(pan);
                        }
                    }
                }
            }

            return new PtzGetPanPositionResponse(0, null, theVector);
        }

        /// <summary>
        /// Reads only the tilt position from the shared position query, which is the second of the
        /// three comma-separated values.
        /// </summary>
        private Obnenex.Response PtzGetTiltPosition(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetTiltPosition: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            PtzGetTiltPositionCommand cmd = command as PtzGetTiltPositionCommand;
            if (cmd == null)
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetTiltPosition: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            if (ParamIntValue(ParamPath_PtzCount, 0, true) == 0)
            {
                var s = "PTZ is not supported";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetTiltPosition: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            bool forcedUpdate = cmd.ForcedUpdate;

            int ptzNumber = 1;

            StringBuilder request = new StringBuilder();
            request.AppendFormat("/api/ptz.cgi?PTZNumber={0}", ptzNumber);
            request.AppendFormat("&GetPTZPosition=do");

            Exception lastException;
            List<string> response = HttpGet("PtzGetTiltPosition", request.ToString(), out lastException);
            if (lastException != null)
            {
                string detail = String.Format("Exception: {0}", lastException.Message);
                return command.NewResponse(Obnenex.Response.ErrorCodes.GeneralFailure, detail);
            }

            if (response == null)
            {
                string detail = "No response";
                return command.NewResponse(Obnenex.Response.ErrorCodes.DeviceFailure, detail);
            }

            // This stays null when no reply line has a complete, parseable triple.
            Obnenex.Vector1D theVector = null;
            foreach (string l in response)
            {
                string[] r = l.Split('=');
                if (r.Length == 2 && r[0].ToLower() == "PTZ.1.Position".ToLower())
                {
                    string[] v = r[1].Split(',');
                    if (v.Length == 3)
                    {
                        double pan = 0.0, tilt = 0.0, zoom = 0.0;
                        // All three fields still have to parse, so a bad pan or zoom value blocks
                        // the tilt reading.
                        if (new Obnenex.ValueString(v[0]).TryToDouble(out pan)
                            && new Obnenex.ValueString(v[1]).TryToDouble(out tilt)
                            && new Obnenex.ValueString(v[2]).TryToDouble(out zoom))
                        {
                            // Only tilt is converted to generic units; pan and zoom are left
                            // unconverted and unused.
                            tilt = Obnenex.SpiSpace.Tilt.Position.ConvertToGeneric(tilt);
                            theVector = new Obnenex.Vector1D(tilt);
                        }
                    }
                }
            }

            return new PtzGetTiltPositionResponse(0, null, theVector);
        }

        /// <summary>
        /// Reads only the zoom position from the shared position query, which is the third of the
        /// three comma-separated values.
        /// </summary>
        private Obnenex.Response PtzGetZoomPosition(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetZoomPosition: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            PtzGetZoomPositionCommand cmd = command as PtzGetZoomPositionCommand;
            if (cmd == null)
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetZoomPosition: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            if (ParamIntValue(ParamPath_PtzCount, 0, true) == 0)
            {
                var s = "PTZ is not supported";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGetZoomPosition: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            bool forcedUpdate = cmd.ForcedUpdate;

            int ptzNumber = 1;

            StringBuilder request = new StringBuilder();
            request.AppendFormat("/api/ptz.cgi?PTZNumber={0}", ptzNumber);
            request.AppendFormat("&GetPTZPosition=do");

            Exception lastException;
            List<string> response = HttpGet("PtzGetZoomPosition", request.ToString(), out lastException);
            if (lastException != null)
            {
                string detail = String.Format("Exception: {0}", lastException.Message);
                return command.NewResponse(Obnenex.Response.ErrorCodes.GeneralFailure, detail);
            }

            if (response == null)
            {
                string detail = "No response";
                return command.NewResponse(Obnenex.Response.ErrorCodes.DeviceFailure, detail);
            }

            // This stays null unless a matching line with three parseable values is found.
            Obnenex.Vector1D theVector = null;
            foreach (string l in response)
            {
                string[] r = l.Split('=');
                if (r.Length == 2 && r[0].ToLower() == "PTZ.1.Position".ToLower())
                {
                    string[] v = r[1].Split(',');
                    if (v.Length == 3)
                    {
                        double pan = 0.0, tilt = 0.0, zoom = 0.0;
                        // As in the other single-axis queries, the zoom is kept only if pan and
                        // tilt parse too.
                        if (new Obnenex.ValueString(v[0]).TryToDouble(out pan)
                            && new Obnenex.ValueString(v[1]).TryToDouble(out tilt)
                            && new Obnenex.ValueString(v[2]).TryToDouble(out zoom))
                        {
                            // Zoom is converted through the zoom Position converter and returned
                            // on its own as a one-dimensional vector.
                            zoom = Obnenex.SpiSpace.Zoom.Position.ConvertToGeneric(zoom);
                            theVector = new Obnenex.Vector1D(zoom);
                        }
                    }
                }
            }

            return new PtzGetZoomPositionResponse(0, null, theVector);
        }

        /// <summary>
        /// Stores the current position under a preset number on the device. This adds a fourth gate
        /// after the shared three: the command must carry a preset number.
        /// </summary>
        private Obnenex.Response PtzSetPreset(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzSetPreset: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            PtzSetPresetCommand cmd = command as PtzSetPresetCommand;
            if (cmd == null)
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzSetPreset: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            if (ParamIntValue(ParamPath_PtzCount, 0, true) == 0)
            {
                var s = "PTZ is not supported";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzSetPreset: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            // A null preset and a preset without a number are refused the same way, before any
            // request is built, so no HTTP call is made for them.
            if ((cmd.Preset == null) || (cmd.Preset.HasNumber == false))
            {
                var s = "Missing preset number";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzSetPreset: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            int ptzNumber = 1;
            // The number is passed through as given, with no range check in this method.
            int presetNumber = cmd.Preset.Number;

            StringBuilder request = new StringBuilder();
            // For preset 5 the request reads "/api/ptz.cgi?PTZNumber=1&SetPreset=5".
            request.AppendFormat("/api/ptz.cgi?PTZNumber={0}&SetPreset={1}", ptzNumber, presetNumber);

            Exception lastException;
            List<string> response = HttpGet("PtzSetPreset", request.ToString(), out lastException);
            if (lastException != null)
            {
                string detail = String.Format("Exception: {0}", lastException.Message);
                return command.NewResponse(Obnenex.Response.ErrorCodes.GeneralFailure, detail);
            }

            if (response == null)
            {
                string detail = "No response";
                return command.NewResponse(Obnenex.Response.ErrorCodes.DeviceFailure, detail);
            }

            return NewOkResponse(command);
        }

        /// <summary>
        /// Moves to a stored preset; it shares its validation and error mapping with the set and
        /// clear handlers and differs only in the query parameter.
        /// </summary>
        private Obnenex.Response PtzGotoPreset(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGotoPreset: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            PtzGotoPresetCommand cmd = command as PtzGotoPresetCommand;
            if (cmd == null)
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGotoPreset: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            if (ParamIntValue(ParamPath_PtzCount, 0, true) == 0)
            {
                var s = "PTZ is not supported";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGotoPreset: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            // The preset must be present and numbered, or the command is refused without
            // contacting the device.
            if ((cmd.Preset == null) || (cmd.Preset.HasNumber == false))
            {
                var s = "Missing preset number";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGotoPreset: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            int ptzNumber = 1;
            int presetNumber = cmd.Preset.Number;

            StringBuilder request = new StringBuilder();
            // For preset 5 the request reads "/api/ptz.cgi?PTZNumber=1&GotoPreset=5".
            request.AppendFormat("/api/ptz.cgi?PTZNumber={0}&GotoPreset={1}", ptzNumber, presetNumber);

            Exception lastException;
            List<string> response = HttpGet("PtzGotoPreset", request.ToString(), out lastException);
            if (lastException != null)
            {
                string detail = String.Format("Exception: {0}", lastException.Message);
                return command.NewResponse(Obnenex.Response.ErrorCodes.GeneralFailure, detail);
            }

            if (response == null)
            {
                string detail = "No response";
                return command.NewResponse(Obnenex.Response.ErrorCodes.DeviceFailure, detail);
            }

            // The success reply only means the request went through, since the reply lines are not
            // read.
            return NewOkResponse(command);
        }

        /// <summary>
        /// Removes a stored preset, using the same preset-number checks as the set and goto
        /// handlers.
        /// </summary>
        private Obnenex.Response PtzClearPreset(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzClearPreset: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            PtzClearPresetCommand cmd = command as PtzClearPresetCommand;
            if (cmd == null)
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzClearPreset: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            if (ParamIntValue(ParamPath_PtzCount, 0, true) == 0)
            {
                var s = "PTZ is not supported";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzClearPreset: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            // Clearing requires a numbered preset just as setting and moving to one do.
            if ((cmd.Preset == null) || (cmd.Preset.HasNumber == false))
            {
                var s = "Missing preset number";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzClearPreset: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            int ptzNumber = 1;
            int presetNumber = cmd.Preset.Number;

            StringBuilder request = new StringBuilder();
            // For preset 5 the request reads "/api/ptz.cgi?PTZNumber=1&ClearPreset=5".
            request.AppendFormat("/api/ptz.cgi?PTZNumber={0}&ClearPreset={1}", ptzNumber, presetNumber);

            Exception lastException;
            List<string> response = HttpGet("PtzClearPreset", request.ToString(), out lastException);
            if (lastException != null)
            {
                string detail = String.Format("Exception: {0}", lastException.Message);
                return command.NewResponse(Obnenex.Response.ErrorCodes.GeneralFailure, detail);
            }

            if (response == null)
            {
                string detail = "No response";
                return command.NewResponse(Obnenex.Response.ErrorCodes.DeviceFailure, detail);
            }

            return NewOkResponse(command);
        }

        /// <summary>
        /// Sends the home-position request. It needs nothing from the command beyond its type, so
        /// the type is tested with `is` and never cast.
        /// </summary>
        private Obnenex.Response PtzGotoHomePosition(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGotoHomePosition: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            if (!(command is PtzGotoHomePositionCommand))
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGotoHomePosition: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            if (ParamIntValue(ParamPath_PtzCount, 0, true) == 0)
            {
                var s = "PTZ is not supported";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzGotoHomePosition: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            int ptzNumber = 1;

            StringBuilder request = new StringBuilder();
            // The request always reads "/api/ptz.cgi?PTZNumber=1&GoHome=do".
            request.AppendFormat("/api/ptz.cgi?PTZNumber={0}&GoHome=do", ptzNumber);

            Exception lastException;
            List<string> response = HttpGet("PtzGotoHomePosition", request.ToString(), out lastException);
            if (lastException != null)
            {
                string detail = String.Format("Exception: {0}", lastException.Message);
                return command.NewResponse(Obnenex.Response.ErrorCodes.GeneralFailure, detail);
            }

            if (response == null)
            {
                string detail = "No response";
                return command.NewResponse(Obnenex.Response.ErrorCodes.DeviceFailure, detail);
            }

            return NewOkResponse(command);
        }

        /// <summary>
        /// Switches an auxiliary output on or off. Auxiliary control values other than On and Off
        /// are refused before any request is sent.
        /// </summary>
        private Obnenex.Response PtzControlAux(Obnenex.Command command)
        {
            if (!IsStarted())
            {
                var s = "Device is Offline";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzControlAux: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            PtzControlAuxCommand cmd = command as PtzControlAuxCommand;
            if (cmd == null)
            {
                var s = "Invalid command";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzControlAux: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            if (ParamIntValue(ParamPath_PtzCount, 0, true) == 0)
            {
                var s = "PTZ is not supported";
                Obnenex.SystemLog.Warning(String.Format("{0}.PtzControlAux: Refused: {1}", this, s));
                return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            // The aux number is passed through unchecked; only the control value is validated, and
            // that happens in the switch below.
            int auxNumber = cmd.AuxNumber;
            AuxControls auxControl = cmd.AuxControl;

            int ptzNumber = 1;

            StringBuilder request = new StringBuilder();
            request.AppendFormat("/api/ptz.cgi?PTZNumber={0}", ptzNumber);
            // The switch chooses the query parameter: Off with aux 2 appends "&SetAuxOff=2" and On
            // appends "&SetAuxOn=2".
            switch (auxControl)
            {
                case AuxControls.Off:
                    request.AppendFormat("&SetAuxOff={0}", auxNumber);
                    break;
                case AuxControls.On:
                    request.AppendFormat("&SetAuxOn={0}", auxNumber);
                    break;
                // Any other enum value, including one cast from an undefined integer, ends the
                // handler here with an error response and a logged warning, and no HTTP call is
                // made.
                default:
                    string s = String.Format("Invalid aux control {0}", auxControl);
                    Obnenex.SystemLog.Warning(String.Format("{0}.PtzControlAux: Refused: {1}", this, s));
                    return NewResponse(command, Obnenex.Response.ErrorLevels.Error, s);
            }

            Exception lastException;
            // The transport failure mapping matches the other handlers: an exception becomes
            // GeneralFailure and a null reply becomes DeviceFailure.
            List<string> response = HttpGet("PtzControlAux", request.ToString(), out lastException);
            if (lastException != null)
            {
                string detail = String.Format("Exception: {0}", lastException.Message);
                return command.NewResponse(Obnenex.Response.ErrorCodes.GeneralFailure, detail);
            }

            if (response == null)
            {
                string detail = "No response";
                return command.NewResponse(Obnenex.Response.ErrorCodes.DeviceFailure, detail);
            }

            return NewOkResponse(command);
        }
    }
}
