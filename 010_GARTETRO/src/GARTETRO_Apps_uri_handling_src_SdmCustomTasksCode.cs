/*
 * Wraps camera pan-tilt-zoom commands, system-log actions, message boxes and file dialogs as
 * AppTask subclasses, plus a driver factory. Each task takes its arguments in the constructor,
 * does its work in Run, and reports problems through Failed or by setting Error. Each Run calls
 * base.Run after its try/catch rather than inside the try. Device tasks look up their device by
 * handle through Program.MainForm.Document on every Run, then check the matching Can... capability
 * before issuing the command. Query tasks clear their result field at the start of Run, so a
 * refused or failed run never exposes an earlier value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Obnenex;
using Error = Obnenex.Error;

namespace GARTETRO
{
	#region Pan-Tilt-Zoom commands
	/// <summary>
	/// Moves a device by relative pan, tilt and zoom offsets given as strings in GUI units. An
	/// empty or null string leaves that axis out of the request.
	/// </summary>
	public class PtzRelativeMoveTask : AppTask
	{
		private int _deviceHandle;
		/// <summary>
		/// Raw text as received; it is parsed and converted to generic units only when Run
		/// executes, not in the constructor.
		/// </summary>
		private string _panTranslation;
		private string _tiltTranslation;
		private string _zoomTranslation;
		/// <summary>
		/// Set on each Run and used by ToString, so log and error text can show the resolved
		/// device; it stays null until Run and when the handle does not resolve.
		/// </summary>
		private Device _device;

        public PtzRelativeMoveTask(int deviceHandle, string panTranslation, string tiltTranslation, string zoomTranslation)
		{
			_deviceHandle = deviceHandle;
			_panTranslation = panTranslation;
            _tiltTranslation = tiltTranslation;
            _zoomTranslation = zoomTranslation;
		}

		public override void Run()
		{
            try
            {
                // The handle is resolved at execution time rather than construction time, so a
                // device that was removed in between is reported through InvalidDeviceHandle
                // instead of being used.
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzRelativeMove())
                    {
                        Vector2D translationPanTilt = null;
                        // Pan and tilt travel together in one Vector2D, so giving either one sends
                        // both. For example, pan "10" with tilt "" still builds a vector, and tilt
                        // takes whatever TryToDouble writes for the empty string.
                        if ((!String.IsNullOrEmpty(_panTranslation)) || (!String.IsNullOrEmpty(_tiltTranslation)))
                        {
                            double panTranslation = 0.0;
                            double tiltTranslation = 0.0;
                            // The boolean results of TryToDouble are ignored. The 0.0 initialisers
                            // are overwritten by the out parameters, so they do not guarantee a
                            // zero for text that cannot be parsed.
                            new ValueString(_panTranslation).TryToDouble(out panTranslation);
                            new ValueString(_tiltTranslation).TryToDouble(out tiltTranslation);
                            // Values are converted from GUI units to the generic units the device
                            // layer expects before the vector is built. Without this step the
                            // device would receive GUI-unit numbers.
                            panTranslation = GuiSpace.Pan.Translation.ConvertToGeneric(panTranslation);
                            tiltTranslation = GuiSpace.Tilt.Translation.ConvertToGeneric(tiltTranslation);
                            translationPanTilt = new Vector2D(panTranslation, tiltTranslation);
                        }

                        // Stays null when no zoom text is given, so the PtzVector carries only the
                        // axes that were requested.
                        Vector1D translationZoom = null;
                        if (!String.IsNullOrEmpty(_zoomTranslation))
                        {
                            double zoomTranslation = 0.0;
                            new ValueString(_zoomTranslation).TryToDouble(out zoomTranslation);
                            zoomTranslation = GuiSpace.Zoom.Translation.ConvertToGeneric(zoomTranslation);
                            translationZoom = new Vector1D(zoomTranslation);
                        }
                        PtzVector translation = new PtzVector(translationPanTilt, translationZoom);

                        // No speed is supplied; null is passed straight to PtzRelativeMove.
                        PtzSpeed speed = null;

                        // A false return from the device is recorded through Failed with no
                        // exception. An exception from the call is caught below and passed to
                        // Failed(ex) instead.
                        if (!_device.PtzRelativeMove(translation, speed))
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        // A device that lacks the capability is recorded as a Refused error, not
                        // as a failure, and the command is never sent. The message embeds this
                        // task's ToString text.
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzRelativeMove", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
			base.Run();
		}

		public override string ToString()
		{
			// Can be called before Run or after a handle that did not resolve, so DeviceString
			// receives both the handle and the possibly null device.
			return String.Format("PtzRelativeMoveTask( {0}, {1}, {2}, {3} )", DeviceString(_deviceHandle, _device), _panTranslation, _tiltTranslation, _zoomTranslation);
		}
	}

    /// <summary>
    /// Reads the device's combined pan-tilt-zoom position and publishes it as one "pan;tilt;zoom"
    /// string in GUI units.
    /// </summary>
    public class PtzGetStatusTask : AppTask
    {
        private int _deviceHandle;
        private bool _forcedUpdate;
        private Device _device;
        string _ptzStatus;

        /// <summary>
        /// Null until a Run succeeds, and reset to null at the start of every Run. Refusal, an
        /// invalid handle, a device failure or an exception all leave it null.
        /// </summary>
        public string PtzStatus { get { return _ptzStatus; } }

        public PtzGetStatusTask(int deviceHandle, bool forcedUpdate)
        {
            _deviceHandle = deviceHandle;
            _forcedUpdate = forcedUpdate;
        }

        public override void Run()
        {
            try
            {
                _ptzStatus = null;
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzGetStatus())
                    {                        
                        PtzVector status;
                        // _forcedUpdate is passed through unchanged; what it changes inside the
                        // device is decided by PtzGetStatus.
                        if (_device.PtzGetStatus(_forcedUpdate, out status))
                        {
                            // Axes the status lacks stay as empty strings, so the result always
                            // has three fields. For example, pan 10, tilt -5 and no zoom give
                            // "10;-5;".
                            String pStr = "", tStr = "", zStr = "";
                            if (status.HasPanTilt)
                            {
                                // Pan and tilt conversions pass false as a second argument, while
                                // the zoom conversion below uses the one-argument form; these
                                // calls match the single-axis tasks further down.
                                pStr = GuiSpace.Pan.Position.ConvertFromGeneric(status.PanTilt.X, false).ToString();
                                tStr = GuiSpace.Tilt.Position.ConvertFromGeneric(status.PanTilt.Y, false).ToString();
                            }
                            if (status.HasZoom)
                            {
                                zStr = GuiSpace.Zoom.Position.ConvertFromGeneric(status.Zoom.X).ToString();
                            }
                            // double.ToString uses the current culture, so the decimal separator
                            // can be a comma; the fields themselves are separated by semicolons.
                            _ptzStatus = String.Format("{0};{1};{2}", pStr, tStr, zStr);
                        }
                        else
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzGetStatus", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
        }

        public override string ToString()
        {
            return String.Format("PtzGetStatusTask( {0}, {1} )", DeviceString(_deviceHandle, _device), _forcedUpdate);
        }
    }

    /// <summary>
    /// Reads the pan position in GUI units, with NaN marking "no value".
    /// </summary>
    public class PtzGetPanPositionTask : AppTask
    {
        private int _deviceHandle;
        private bool _forcedUpdate;
        private Device _device;
        /// <summary>
        /// NaN rather than 0 is the empty marker, because 0 is a valid position; callers should
        /// test with double.IsNaN.
        /// </summary>
        private double _panPosition = double.NaN;

        public double PanPosition { get { return _panPosition; } }

        public PtzGetPanPositionTask(int deviceHandle, bool forcedUpdate)
        {
            _deviceHandle = deviceHandle;
            _forcedUpdate = forcedUpdate;
        }

        public override void Run()
        {
            try
            {
                // Reset on each Run so a value from an earlier Run is never reported after a later
                // refusal or failure.
                _panPosition = double.NaN;
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {                    
                    if (_device.CanPtzGetPanPosition())
                    {                        
                        Vector1D pan;
                        // _forcedUpdate is handed to the device unchanged.
                        if (_device.PtzGetPanPosition(_forcedUpdate, out pan))
                        {
                            // A successful call whose vector is null or has no X leaves NaN
                            // without calling Failed. The task then looks successful while
                            // PanPosition is NaN.
                            if ((pan != null) && (pan.HasX))
                            {
                                _panPosition = GuiSpace.Pan.Position.ConvertFromGeneric(pan.X, false);
                            }
                        }
                        else
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzGetPanPosition", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
        }

        public override string ToString()
        {
            return String.Format("PtzGetPanPositionTask( {0}, {1} )", DeviceString(_deviceHandle, _device), _forcedUpdate);
        }
    }

    /// <summary>
    /// Reads the tilt position in GUI units, with NaN marking "no value", in the same way as the
    /// pan task.
    /// </summary>
    public class PtzGetTiltPositionTask : AppTask
    {
        private int _deviceHandle;
        private bool _forcedUpdate;
        private Device _device;
        private double _tiltPosition = double.NaN;

        public double TiltPosition { get { return _tiltPosition; } }

        public PtzGetTiltPositionTask(int deviceHandle, bool forcedUpdate)
        {
            _deviceHandle = deviceHandle;
            _forcedUpdate = forcedUpdate;
        }

        public override void Run()
        {
            try
            {
                // Cleared before the lookup so that every early exit leaves NaN.
                _tiltPosition = double.NaN;
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzGetTiltPosition())
                    {                        
                        Vector1D tilt;
                        if (_device.PtzGetTiltPosition(_forcedUpdate, out tilt))
                        {
                            // A missing or empty vector after a successful call leaves NaN, and no
                            // failure is recorded.
                            if ((tilt != null) && (tilt.HasX))
                            {
                                _tiltPosition = GuiSpace.Tilt.Position.ConvertFromGeneric(tilt.X, false);
                            }
                        }
                        else
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzGetTiltPosition", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
        }

        public override string ToString()
        {
            return String.Format("PtzGetTiltPositionTask( {0}, {1} )", DeviceString(_deviceHandle, _device), _forcedUpdate);
        }
    }

    /// <summary>
    /// Reads the zoom position in GUI units, with NaN marking "no value".
    /// </summary>
    public class PtzGetZoomPositionTask : AppTask
    {
        private int _deviceHandle;
        private bool _forcedUpdate;
        private Device _device;
        private double _zoomPosition = double.NaN;

        public double ZoomPosition { get { return _zoomPosition; } }

        public PtzGetZoomPositionTask(int deviceHandle, bool forcedUpdate)
        {
            _deviceHandle = deviceHandle;
            _forcedUpdate = forcedUpdate;
        }

        public override void Run()
        {
            try
            {
                // Cleared first, as in the pan and tilt tasks, so a stale value cannot survive a
                // failed Run.
                _zoomPosition = double.NaN;
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzGetZoomPosition())
                    {
                        Vector1D zoom;
                        if (_device.PtzGetZoomPosition(_forcedUpdate, out zoom))
                        {
                            if ((zoom != null) && (zoom.HasX))
                            {
                                // Zoom uses the one-argument ConvertFromGeneric, unlike the pan
                                // and tilt conversions.
                                _zoomPosition = GuiSpace.Zoom.Position.ConvertFromGeneric(zoom.X);
                            }
                        }
                        else
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzGetZoomPosition", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
        }

        public override string ToString()
        {
            return String.Format("PtzGetZoomPositionTask( {0}, {1} )", DeviceString(_deviceHandle, _device), _forcedUpdate);
        }
    }

    /// <summary>
    /// Asks the device to store its current position under the given preset number.
    /// </summary>
    public class PtzSetPresetTask : AppTask
    {
        private int _deviceHandle;
        /// <summary>
        /// Passed to the device unchanged; any range check on preset numbers happens inside the
        /// device call.
        /// </summary>
        private int _presetNumber;
        private Device _device;

        public PtzSetPresetTask(int deviceHandle, int presetNumber)
		{
			_deviceHandle = deviceHandle;
            _presetNumber = presetNumber;
		}

		public override void Run()
		{
            try
            {
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzSetPreset())
                    {
                        // A false return is recorded through Failed; the device's own reason is
                        // not captured here.
                        if (!_device.PtzSetPreset(_presetNumber))
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzSavePreset", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
		}

		public override string ToString()
		{
            return String.Format("PtzSetPresetTask( {0}, {1} )", DeviceString(_deviceHandle, _device), _presetNumber);
		}
	}

    /// <summary>
    /// Sends the device to a stored preset. The number is passed through unchanged, and the device
    /// decides what an unknown preset means.
    /// </summary>
    public class PtzGotoPresetTask : AppTask
    {
        private int _deviceHandle;
        private int _presetNumber;
        private Device _device;

        public PtzGotoPresetTask(int deviceHandle, int presetNumber)
		{
			_deviceHandle = deviceHandle;
            _presetNumber = presetNumber;
		}

		public override void Run()
		{
            try
            {
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzGotoPreset())
                    {
                        // A false return marks the task failed.
                        if (!_device.PtzGotoPreset(_presetNumber))
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzGotoPreset", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
		}

		public override string ToString()
		{
            return String.Format("PtzGotoPresetTask( {0}, {1} )", DeviceString(_deviceHandle, _device), _presetNumber);
		}
	}

    /// <summary>
    /// Removes a single preset by number on the device.
    /// </summary>
    public class PtzClearPresetTask : AppTask
    {
        private int _deviceHandle;
        private int _presetNumber;
        private Device _device;

        public PtzClearPresetTask(int deviceHandle, int presetNumber)
		{
			_deviceHandle = deviceHandle;
            _presetNumber = presetNumber;
		}

		public override void Run()
		{
            try
            {
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzClearPreset())
                    {
                        if (!_device.PtzClearPreset(_presetNumber))
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzClearPreset", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
		}

		public override string ToString()
		{
            return String.Format("PtzClearPresetTask( {0}, {1} )", DeviceString(_deviceHandle, _device), _presetNumber);
		}
	}

    /// <summary>
    /// Removes every preset on the device in one call. It takes only a device handle.
    /// </summary>
    public class PtzClearPresetsTask : AppTask
    {
        private int _deviceHandle;
        private Device _device;

        public PtzClearPresetsTask(int deviceHandle)
        {
            _deviceHandle = deviceHandle;
        }

        public override void Run()
        {
            try
            {
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzClearPresets())
                    {
                        if (!_device.PtzClearPresets())
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzClearPresets", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
        }

        public override string ToString()
        {
            return String.Format("PtzClearPresetsTask( {0} )", DeviceString(_deviceHandle, _device));
        }
    }

    /// <summary>
    /// Fetches the device's preset list and exposes it through Presets.
    /// </summary>
    public class PtzGetPresetsTask : AppTask
    {
        private int _deviceHandle;
        private Device _device;
        private List<PtzPreset> _presets;

        public PtzGetPresetsTask(int deviceHandle)
        {
            _deviceHandle = deviceHandle;
        }

        /// <summary>
        /// Null before Run, after a refusal and when the handle is invalid. Otherwise it is the
        /// list the device returned.
        /// </summary>
        public List<PtzPreset> Presets { get { return _presets; } }

        public override void Run()
        {
            try
            {
                // Cleared before the lookup so that early exits leave null and not an earlier
                // list.
                _presets = null;
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzGetPresets())
                    {
                        // The device writes straight into _presets through the out parameter.
                        // After a false return the field holds whatever the device assigned, and
                        // Failed is recorded.
                        if (!_device.PtzGetPresets(out _presets))
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzGetPresets", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
        }

        public override string ToString()
        {
            return String.Format("PtzGetPresetsTask( {0} )", DeviceString(_deviceHandle, _device));
        }
    }

    /// <summary>
    /// Sends the device to its home position; it takes no arguments other than the handle.
    /// </summary>
    public class PtzGotoHomePositionTask : AppTask
    {
        private int _deviceHandle;
        private Device _device;

        public PtzGotoHomePositionTask(int deviceHandle)
        {
            _deviceHandle = deviceHandle;
        }

        public override void Run()
        {
            try
            {
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzGotoHomePosition())
                    {
                        if (!_device.PtzGotoHomePosition())
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzGotoHomePosition", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
        }

        public override string ToString()
        {
            return String.Format("PtzGotoHomePositionTask( {0} )", DeviceString(_deviceHandle, _device));
        }
    }

    /// <summary>
    /// Asks the device to record its current position as home.
    /// </summary>
    public class PtzSetHomePositionTask : AppTask
    {
        private int _deviceHandle;
        private Device _device;

        public PtzSetHomePositionTask(int deviceHandle)
        {
            _deviceHandle = deviceHandle;
        }

        public override void Run()
        {
            try
            {
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzSetHomePosition())
                    {
                        if (!_device.PtzSetHomePosition())
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzSetHomePosition", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
        }

        public override string ToString()
        {
            return String.Format("PtzSetHomePositionTask( {0} )", DeviceString(_deviceHandle, _device));
        }
    }

    /// <summary>
    /// Switches a numbered auxiliary output on or off from a text command.
    /// </summary>
    public class PtzControlAuxTask : AppTask
    {
        private int _deviceHandle;
        private int _auxNumber;
        private string _auxControl;
        private Device _device;

        /// <summary>
        /// auxControl is kept as text so ToString shows what the caller passed; it is parsed only
        /// in Run.
        /// </summary>
        public PtzControlAuxTask(int deviceHandle, int auxNumber, string auxControl)
		{
			_deviceHandle = deviceHandle;
            _auxNumber = auxNumber;
            _auxControl = auxControl;
		}

		public override void Run()
		{
            try
            {
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzControlAux())
                    {
                        // The text is mapped to an AuxControls value just before the call, so an
                        // unknown word still reaches the device, as Off.
                        if (!_device.PtzControlAux(_auxNumber, StringToAuxControl(_auxControl)))
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzControlAux", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
		}

        /// <summary>
        /// Matches case-insensitively through ToLower, so "ON" and "On" both give On. Null, empty
        /// and any other word, such as "toggle", fall through to Off.
        /// </summary>
        private static DeviceIO.AuxControls StringToAuxControl(string auxControlString)
        {
            if (!String.IsNullOrEmpty(auxControlString))
            {
                if (auxControlString.ToLower() == "on") return DeviceIO.AuxControls.On;
                if (auxControlString.ToLower() == "off") return DeviceIO.AuxControls.Off;
            }
            return DeviceIO.AuxControls.Off;
        }

		public override string ToString()
		{
            return String.Format("PtzControlAuxTask( {0}, {1}, {2} )", DeviceString(_deviceHandle, _device), _auxNumber, _auxControl);
		}
	}

    /// <summary>
    /// Sends a focus command named by text to the device.
    /// </summary>
    public class PtzControlFocusTask : AppTask
    {
        private int _deviceHandle;
        private string _focusControl;
        private Device _device;

        public PtzControlFocusTask(int deviceHandle, string focusControl)
        {
            _deviceHandle = deviceHandle;
            _focusControl = focusControl;
        }

        public override void Run()
        {
            try
            {
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzControlFocus())
                    {
                        // Unknown focus text is not rejected; it is sent as Stop.
                        if (!_device.PtzControlFocus(StringToFocusControl(_focusControl)))
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzControlFocus", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
        }

        /// <summary>
        /// Comparison ignores case, so "NEAR" gives Near. Null, empty and unrecognised words such
        /// as "fast" all give Stop.
        /// </summary>
        private static DeviceIO.FocusControls StringToFocusControl(string focusControlString)
        {
            if (!String.IsNullOrEmpty(focusControlString))
            {
                if (focusControlString.ToLower() == "auto") return DeviceIO.FocusControls.Auto;
                if (focusControlString.ToLower() == "manual") return DeviceIO.FocusControls.Manual;
                if (focusControlString.ToLower() == "near") return DeviceIO.FocusControls.Near;
                if (focusControlString.ToLower() == "far") return DeviceIO.FocusControls.Far;
                if (focusControlString.ToLower() == "stop") return DeviceIO.FocusControls.Stop;
            }
            return DeviceIO.FocusControls.Stop;
        }

        public override string ToString()
        {
            return String.Format("PtzControlFocusTask( {0}, {1} )", DeviceString(_deviceHandle, _device), _focusControl);
        }
    }

    /// <summary>
    /// Sends an iris command named by text to the device.
    /// </summary>
    public class PtzControlIrisTask : AppTask
    {
        private int _deviceHandle;
        private string _irisControl;
        private Device _device;

        public PtzControlIrisTask(int deviceHandle, string irisControl)
        {
            _deviceHandle = deviceHandle;
            _irisControl = irisControl;
        }

        public override void Run()
        {
            try
            {
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzControlIris())
                    {
                        // As with focus, unknown text reaches the device as Stop rather than being
                        // refused.
                        if (!_device.PtzControlIris(StringToIrisControl(_irisControl)))
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzControlIris", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
        }

        /// <summary>
        /// Matches "auto", "manual", "open", "close" and "stop" regardless of case. Anything else,
        /// including null, gives Stop.
        /// </summary>
        private static DeviceIO.IrisControls StringToIrisControl(string irisControlString)
        {
            if (!String.IsNullOrEmpty(irisControlString))
            {
                if (irisControlString.ToLower() == "auto") return DeviceIO.IrisControls.Auto;
                if (irisControlString.ToLower() == "manual") return DeviceIO.IrisControls.Manual;
                if (irisControlString.ToLower() == "open") return DeviceIO.IrisControls.Open;
                if (irisControlString.ToLower() == "close") return DeviceIO.IrisControls.Close;
                if (irisControlString.ToLower() == "stop") return DeviceIO.IrisControls.Stop;
            }
            return DeviceIO.IrisControls.Stop;
        }

        public override string ToString()
        {
            return String.Format("PtzControlIrisTask( {0}, {1} )", DeviceString(_deviceHandle, _device), _irisControl);
        }
    }

    /// <summary>
    /// Halts any ongoing pan, tilt or zoom motion on the device.
    /// </summary>
    public class PtzStopTask : AppTask
    {
        private int _deviceHandle;
        private Device _device;

        public PtzStopTask(int deviceHandle)
        {
            _deviceHandle = deviceHandle;
        }

        public override void Run()
        {
            try
            {
                _device = Program.MainForm.Document.GetDeviceByHandle(_deviceHandle);
                if (_device != null)
                {
                    if (_device.CanPtzStop())
                    {
                        // A false return from PtzStop is recorded as a failure.
                        if (!_device.PtzStop())
                        {
                            Failed();
                        }
                    }
                    else
                    {
                        Error = new Error(Error.Codes.Refused, String.Format("{0} refused: this device can't PtzStop", this), null);
                    }
                }
                else InvalidDeviceHandle();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
        }

        public override string ToString()
        {
            return String.Format("PtzStopTask( {0} )", DeviceString(_deviceHandle, _device));
        }
    }
    #endregion

    /// <summary>
    /// Shows or hides the system log through the main form; no device is involved.
    /// </summary>
    public class ShowSystemLogTask : AppTask
	{
		private bool _show;

		public ShowSystemLogTask(bool show)
		{
			_show = show;
		}

		public override void Run()
		{
            try
			{
                // Exceptions from the form call are caught and recorded through Failed(ex).
                Program.MainForm.ShowSystemLog(_show); 
			}
            catch (Exception ex)
			{
				Failed(ex);
			}
			base.Run();
		}

		public override string ToString()
		{
			return String.Format("ShowSystemLogTask( {0} )", _show);
		}
	}

    /// <summary>
    /// Empties the system log held by the main form.
    /// </summary>
    public class ClearSystemLogTask : AppTask
    {
        public ClearSystemLogTask()
        {
        }

        public override void Run()
        {
            try
            {
                Program.MainForm.ClearSystemLog();
            }
            catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
        }

        public override string ToString()
        {
            return String.Format("ClearSystemLogTask()");
        }
    }

	/// <summary>
	/// Writes the system log to the given file through the main form.
	/// </summary>
	public class SaveSystemLogTask : AppTask
	{
		private string _filename;

		public SaveSystemLogTask(string filename)
		{
			_filename = filename;
		}

		public override void Run()
		{
			try
			{
				// SaveSystemLog reports problems through its boolean result, which becomes
				// Failed(); thrown exceptions become Failed(ex) below.
				if (!Program.MainForm.SaveSystemLog(_filename))
				{
					Failed();
				}
			}
			catch (Exception ex)
			{
				Failed(ex);
			}
			base.Run();
		}

		public override string ToString()
		{
			return String.Format("SaveSystemLogTask( {0} )", _filename);
		}
	}

	/// <summary>
	/// Sets the system log level from text.
	/// </summary>
	public class SetSystemLogLevelTask : AppTask
	{
		private string _logLevelString;

		public SetSystemLogLevelTask(string logLevelString)
		{
			_logLevelString = logLevelString;
		}

		public override void Run()
		{
			try
			{
				// The string goes straight to the form's property; parsing and any rejection
				// happen in that setter, and a throw there is recorded through Failed(ex).
				Program.MainForm.SystemLogLevelString = _logLevelString;
			}
			catch (Exception ex)
			{
				Failed(ex);
			}
			base.Run();
		}

		public override string ToString()
		{
			return String.Format("SetSystemLogLevelTask( {0} )", _logLevelString);
		}
	}

	/// <summary>
	/// Reads the current system log level as text through LogLevelString.
	/// </summary>
	public class GetSystemLogLevelTask : AppTask
	{
		private string _logLevelString;

		public GetSystemLogLevelTask()
		{
		}

		/// <summary>
		/// Null until Run has read the level successfully.
		/// </summary>
		public string LogLevelString
		{
			get
			{
				return _logLevelString;
			}
		}

		public override void Run()
		{
			try
			{
				_logLevelString = Program.MainForm.SystemLogLevelString;
			}
			catch (Exception ex)
			{
				Failed(ex);
			}
			base.Run();
		}

		public override string ToString()
		{
			return String.Format("GetSystemLogLevelTask()");
		}
	}

    /// <summary>
    /// Shows a message box through the main form and keeps the button the user chose.
    /// </summary>
    public class ShowMessageBoxTask : AppTask
	{
		private string _text;
		private string _caption;
		private MessageBoxButtons _buttons;
		private MessageBoxIcon _icon;
		/// <summary>
		/// Starts as Cancel, so a task that never ran or whose form call threw reports Cancel.
		/// </summary>
		private DialogResult _dialogResult = DialogResult.Cancel;

        public ShowMessageBoxTask(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            _text = text;
            _caption = caption;
            _buttons = buttons;
            _icon = icon;
        }

		public DialogResult DialogResult
		{
			get { return _dialogResult; }
		}

        public override void Run()
		{
            try
            {
                // The result is assigned only when DoShowMessageBox returns normally.
                _dialogResult = Program.MainForm.DoShowMessageBox(_text, _caption, _buttons, _icon);
            }
			catch (Exception ex)
            {
                Failed(ex);
            }
            base.Run();
		}

		public override string ToString()
		{
            // The description leaves out the text and caption, so log lines stay short whatever
            // the message contains.
            return String.Format("ShowMessageBoxTask");
		}
	}

    /// <summary>
    /// Shows an open-file dialog through the main form and keeps the chosen path.
    /// </summary>
    public class ShowOpenFileDialogTask : AppTask
	{
		private string _title;
		private string _defaultExt;
		private string _filter;
        private string _defaultFilename;
		/// <summary>
		/// Starts as an empty string, not null, so callers can test for an empty value after a
		/// failed Run.
		/// </summary>
		private string _filename = "";

		public ShowOpenFileDialogTask(string title, string defaultExt, string filter, string defaultFilename)
		{
			_title = title;
			_defaultExt = defaultExt;
			_filter = filter;
            _defaultFilename = defaultFilename;
		}

		public string Filename
		{
			get { return _filename; }
		}

		public override void Run()
		{
			try
			{
				// Whatever DoShowOpenFileDialog returns replaces the empty default.
				_filename = Program.MainForm.DoShowOpenFileDialog(_title, _defaultExt, _filter, _defaultFilename);
			}
			catch (Exception ex)
			{
				Failed(ex);
			}
			base.Run();
		}

		public override string ToString()
		{
			return String.Format("ShowOpenFileDialogTask");
		}
	}

    /// <summary>
    /// Shows a save-file dialog through the main form and keeps the chosen path; it mirrors the
    /// open-file task.
    /// </summary>
    public class ShowSaveFileDialogTask : AppTask
	{
		private string _title;
		private string _defaultExt;
		private string _filter;
        private string _defaultFilename;
		private string _filename = "";

        public ShowSaveFileDialogTask(string title, string defaultExt, string filter, string defaultFilename)
		{
			_title = title;
			_defaultExt = defaultExt;
			_filter = filter;
            _defaultFilename = defaultFilename;
		}

		public string Filename
		{
			get { return _filename; }
		}

		public override void Run()
		{
			try
			{
                // The dialog result replaces the empty default only if the call returns normally.
                _filename = Program.MainForm.DoShowSaveFileDialog(_title, _defaultExt, _filter, _defaultFilename);
			}
			catch (Exception ex)
			{
				Failed(ex);
			}
			base.Run();
		}

		public override string ToString()
		{
			return String.Format("ShowSaveFileDialogTask");
		}
	}

    /// <summary>
    /// Factory that gives each device its own new MapiDriver built from the device and the driver
    /// details.
    /// </summary>
    public class MapiDriverFactory : Driver.Factory
    {
        public override Driver New(Device device, Driver.Details details)
        {
            // A new driver is created on every call; nothing is cached or shared between devices.
            return new MapiDriver(device, details);
        }
    }
}
