/*
 * Drives one RTSP video view: a polled state machine connects the receiver control, keeps the
 * header and footer captions in step with the state, and turns mouse drags and wheel turns into
 * pan, tilt and zoom. Receiver events only set flags or store mouse positions, so the owner must
 * call TimerPoll repeatedly; each call advances the connection state, refreshes captions, drains
 * pending wheel zoom and steps digital PTZ. PTZ speeds go either to the device as continuous moves
 * or, with digital PTZ on, into speeds that enlarge and shift the receiver inside its container
 * panel so that only part of the picture shows. Snapshot, recording, preset and tour methods
 * forward to the receiver or the device.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obnenex;

namespace GARTETRO
{
    /// <summary>
    /// Every panel, label and the receiver are passed in; this class only subscribes to their
    /// events and sets their properties, text, visibility and bounds.
    /// </summary>
    public class ViewerControl
    {
        /// <summary>
        /// Amount of wheel delta taken off _zoomDistance on each poll; digital PTZ uses ten times
        /// this step.
        /// </summary>
        const int ZoomDistancePerTick = 10;
        /// <summary>
        /// The millisecond values go to the receiver's async connect and disconnect calls, while
        /// the TimeSpan fields below are built from them and set this class's own polling
        /// deadlines.
        /// </summary>
        const int DisconnectedTimeoutMilliseconds = 1000;
        const int ConnectTimeoutMilliseconds = 3000;
        const int DisconnectTimeoutMilliseconds = 3000;
        /// <summary>
        /// Wait in Disconnected before the next connect attempt.
        /// </summary>
        TimeSpan DisconnectedTimeout = new TimeSpan(0, 0, 0, 0, DisconnectedTimeoutMilliseconds);
        TimeSpan ConnectTimeout = new TimeSpan(0, 0, 0, 0, ConnectTimeoutMilliseconds);
        TimeSpan DisconnectTimeout = new TimeSpan(0, 0, 0, 0, DisconnectTimeoutMilliseconds);

        Device _device;
        string _rtspUri;
        Panel _headerPanel;
        Label _headerLabel;
        Panel _footerPanel;
        Label _footerLabel;
        Panel _containerPanel;
        AxObnenex.AxAudioVideoReceiver _axAudioVideoReceiver;

        string _header;
        string _footer;
        /// <summary>
        /// Starts as Idle, the enum's first value, so the StopViewing call made by the first
        /// StartViewing does nothing.
        /// </summary>
        ConnectionState _connectionState;
        Obnenex.RTSPConnectionParams _videoParams;
        DateTime _connectTime;
        DateTime _connectTimeoutTime;
        DateTime _disconnectTimeoutTime;
        /// <summary>
        /// Set by the receiver's first-frame event and read by the next poll; cleared each time
        /// Connecting is entered, so a frame from an earlier attempt cannot count.
        /// </summary>
        bool _isFirstFrameRendered;
        /// <summary>
        /// Set by the receiver's link-lost event; cleared on entering Disconnected.
        /// </summary>
        bool _isVideoLinkLost;
        bool _isLocalRecordingStarted;
        string _recordingFilename;
        long _inputWidth;
        long _inputHeight;
        DeviceIO.PtzCapabilities _ptzCapabilities;
        bool _mouseLeftButtonDown;
        double _mouseDownX;
        double _mouseDownY;
        double _mouseX;
        double _mouseY;
        /// <summary>
        /// Remaining wheel travel for the current zoom: the sign is the zoom direction and the
        /// magnitude is drained per poll until the zoom is stopped.
        /// </summary>
        int _zoomDistance;
        /// <summary>
        /// Next time the Connected state re-reads the input size; reset each time Connected is
        /// entered.
        /// </summary>
        DateTime _updateTime = DateTime.Now;
        TimeSpan _updateInterval = new TimeSpan(0, 0, 3);
        bool _digitalPtzEnabled;
        /// <summary>
        /// Digital zoom stays between MinDigitalZoomFactor and MaxDigitalZoomFactor; pan and tilt
        /// positions are fractions from 0 to 1, with 0.5 the centre.
        /// </summary>
        double _digitalZoomFactor = 1.0;
        double _digitalPanPosition = 0.5;
        double _digitalTiltPosition = 0.5;
        const double MinDigitalZoomFactor = 1.0;
        const double MaxDigitalZoomFactor = 8.0;
        double _digitalPanSpeed;
        double _digitalTiltSpeed;
        double _digitalZoomSpeed;
        /// <summary>
        /// Receiver size and the range of its left and top offsets inside the container panel, in
        /// panel pixels, derived by CalculateDigitalPtzRange.
        /// </summary>
        double _avrWidth;
        double _avrHeight;
        double _avrPanLeftLimit;
        double _avrPanRightLimit;
        double _avrTiltUpLimit;
        double _avrTiltDownLimit;

        enum ConnectionState
        {
            Idle,
            Disconnected,
            Connecting,
            Connected,
            Disconnecting
        }

        /// <summary>
        /// Subscribes to receiver and panel events, sets the digital PTZ range for the current
        /// panel size and enters Disconnected; the first connect attempt only happens from a later
        /// TimerPoll.
        /// </summary>
        public ViewerControl(Device device, string rtspUri, Panel headerPanel, Label headerLabel, Panel footerPanel, Label footerLabel, Panel containerPanel, AxObnenex.AxAudioVideoReceiver axAudioVideoReceiver)
        {
            _device = device;
            _rtspUri = rtspUri;
            _headerPanel = headerPanel;
            _headerLabel = headerLabel;
            _footerPanel = footerPanel;
            _footerLabel = footerLabel;
            _containerPanel = containerPanel;
            _axAudioVideoReceiver = axAudioVideoReceiver;
            _axAudioVideoReceiver.OnFirstFrameRendered += OnFirstFrameRendered;
            _axAudioVideoReceiver.OnVideoLinkLost += OnVideoLinkLost;
            _axAudioVideoReceiver.OnVideoStreamStateChanged += OnVideoStreamStateChanged;
            _axAudioVideoReceiver.OnNoVideo += OnNoVideo;
            _axAudioVideoReceiver.OnVideoDecodingFailed += OnVideoDecodingFailed;
            _axAudioVideoReceiver.OnAudioLinkLost += OnAudioLinkLost;
            _axAudioVideoReceiver.OnAudioStreamStateChanged += OnAudioStreamStateChanged;
            _axAudioVideoReceiver.OnNoAudio += OnNoAudio;
            _axAudioVideoReceiver.OnPacketLost += OnPacketLost;
            _axAudioVideoReceiver.OnUnexpectedPayloadTypeReceived += OnUnexpectedPayloadTypeReceived;
            _axAudioVideoReceiver.OnMouseDown += OnMouseDown;
            _axAudioVideoReceiver.OnMouseMove += OnMouseMove;
            _axAudioVideoReceiver.OnMouseUp += OnMouseUp;
            _axAudioVideoReceiver.OnMouseWheel += OnMouseWheel;

            _containerPanel.SizeChanged += OnContainerPanel_SizeChanged;

            CalculateDigitalPtzRange();
            StartViewing();
        }
        private void OnFirstFrameRendered(object sender, EventArgs e)
        {
            _isFirstFrameRendered = true;
        }
        private void OnVideoLinkLost(object sender, AxObnenex._IAudioVideoReceiverEvents_OnVideoLinkLostEvent e)
        {
            _isVideoLinkLost = true;
        }
        private void OnVideoStreamStateChanged(object sender, AxObnenex._IAudioVideoReceiverEvents_OnVideoStreamStateChangedEvent e)
        {
        }
        private void OnNoVideo(object sender, AxObnenex._IAudioVideoReceiverEvents_OnNoVideoEvent e)
        {
        }
        private void OnVideoDecodingFailed(object sender, EventArgs e)
        {
        }
        private void OnAudioLinkLost(object sender, AxObnenex._IAudioVideoReceiverEvents_OnAudioLinkLostEvent e)
        {
        }
        private void OnAudioStreamStateChanged(object sender, AxObnenex._IAudioVideoReceiverEvents_OnAudioStreamStateChangedEvent e)
        {
        }
        private void OnNoAudio(object sender, AxObnenex._IAudioVideoReceiverEvents_OnNoAudioEvent e)
        {
        }
        private void OnPacketLost(object sender, AxObnenex._IAudioVideoReceiverEvents_OnPacketLostEvent e)
        {
        }
        private void OnUnexpectedPayloadTypeReceived(object sender, AxObnenex._IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEvent e)
        {
        }

        /// <summary>
        /// Forwards to the private overload that takes only the event arguments; move, up and wheel
        /// follow the same pattern.
        /// </summary>
        private void OnMouseDown(object sender, AxObnenex._IAudioVideoReceiverEvents_OnMouseDownEvent e)
        {
            OnMouseDown(e);
        }
        private void OnMouseMove(object sender, AxObnenex._IAudioVideoReceiverEvents_OnMouseMoveEvent e)
        {
            OnMouseMove(e);
        }
        private void OnMouseUp(object sender, AxObnenex._IAudioVideoReceiverEvents_OnMouseUpEvent e)
        {
            OnMouseUp(e);
        }
        private void OnMouseWheel(object sender, AxObnenex._IAudioVideoReceiverEvents_OnMouseWheelEvent e)
        {
            OnMouseWheel(e);
        }

        public void ShowHeader(bool visible = true)
        {
            _headerPanel.Visible = visible;
        }
        /// <summary>
        /// Text set here stays until UpdateCaptions computes a different header, because
        /// UpdateCaptions compares against its own cached value, not the label.
        /// </summary>
        public string HeaderText
        {
            get { return _headerLabel.Text; }
            set { _headerLabel.Text = value; }
        }
        public void ShowFooter(bool visible = true)
        {
            _footerPanel.Visible = visible;
        }
        public string FooterText
        {
            get { return _footerLabel.Text; }
            set { _footerLabel.Text = value; }
        }
        /// <summary>
        /// Builds the header and footer for the current state and writes them to the labels only
        /// when they change, showing each panel only while its text is non-empty.
        /// </summary>
        private void UpdateCaptions()
        {
            string header = "";
            string footer = "";
            switch (_connectionState)
            {
                case ConnectionState.Idle:
                    footer = "Idle";
                    break;

                case ConnectionState.Disconnected:
                    footer = "No connection with " + (_rtspUri != null ? _videoParams.URI : "no RTSP URI");
                    break;

                case ConnectionState.Connecting:
                    footer = "Connecting " + _videoParams.URI;
                    break;

                case ConnectionState.Connected:
                    // For example, with an input of 1920 by 1080 the footer ends in "
                    // (1920x1080)"; both sizes are 0 until Connected has read the receiver
                    // diagnostics.
                    footer = "Connected with " + _videoParams.URI + string.Format(" ({0}x{1})", _inputWidth, _inputHeight);
                    header = (_isLocalRecordingStarted ? string.Format("Recording to file {0}", _recordingFilename) : "");
                    break;
            }
            // _header starts null, so the first call always reaches the label check; later calls
            // touch the label only when the computed header differs from the cached one.
            if (_header == null || _header != header)
            {
                _header = header;
                if (_headerLabel.Text != _header)
                {
                    _headerLabel.Text = _header;
                    // An empty header hides the whole header panel; the footer follows the same
                    // rule below.
                    bool visible = !string.IsNullOrEmpty(_header);
                    if (_headerPanel.Visible != visible)
                    {
                        _headerPanel.Visible = visible;
                    }
                }
            }
            if (_footer == null || _footer != footer)
            {
                _footer = footer;
                if (_footerLabel.Text != _footer)
                {
                    _footerLabel.Text = _footer;
                    bool visible = !string.IsNullOrEmpty(_footer);
                    if (_footerPanel.Visible != visible)
                    {
                        _footerPanel.Visible = visible;
                    }
                }
            }
        }
        /// <summary>
        /// Always ends in Disconnected with fresh connection parameters, even if a connection was
        /// active, so the next attempt starts one DisconnectedTimeout later on a poll.
        /// </summary>
        public void StartViewing()
        {
            StopViewing();
            _videoParams = new Obnenex.RTSPConnectionParamsClass();
            // Without a device the parameters stay empty and HandleConnectionState never leaves
            // Disconnected, since it also requires a device.
            if (_device != null)
            {
                _videoParams.URI = _rtspUri;
                _videoParams.RTPTransportPreference = Obnenex.RTPTransportPreferences.RTPTransportPreference_TCP;
                _videoParams.Username = _device.Username;
                _videoParams.Password = _device.Password;
            }
            EnterConnectionState(ConnectionState.Disconnected);
        }
        /// <summary>
        /// Idle has no case and is left unchanged; Connected goes through Disconnecting so the
        /// receiver gets an async disconnect, while the other states drop straight to Idle.
        /// </summary>
        public void StopViewing()
        {
            switch (_connectionState)
            {
                case ConnectionState.Disconnected:
                    EnterConnectionState(ConnectionState.Idle);
                    break;

                case ConnectionState.Connecting:
                    EnterConnectionState(ConnectionState.Idle);
                    break;

                case ConnectionState.Connected:
                    EnterConnectionState(ConnectionState.Disconnecting);
                    break;

                case ConnectionState.Disconnecting:
                    EnterConnectionState(ConnectionState.Idle);
                    break;
            }
        }
        /// <summary>
        /// Order matters: the state is advanced before the captions are rebuilt, so the footer
        /// shows the state just entered. Any exception ends the whole poll and is only logged, so
        /// the later steps wait for the next call.
        /// </summary>
        public void TimerPoll()
        {
            try
            {
                HandleConnectionState();
                UpdateCaptions();
                HandleMouseWheelZoom();
                HandleDigitalPtz();
            }
            catch (Exception ex)
            {
                SystemLog.Error(string.Format("ViewerControl( {0}, {1} ): Exception: {2}", _device.GetNameAndIPAddress(), _rtspUri, ex.Message), false);
            }
        }
        /// <summary>
        /// Moves between states on flags set by receiver events and on the deadlines set in
        /// EnterConnectionState; nothing else changes state except StartViewing and StopViewing.
        /// </summary>
        void HandleConnectionState()
        {
            switch (_connectionState)
            {
                case ConnectionState.Disconnected:
                    // A failed Start or connect call falls back to Disconnected, which schedules
                    // another attempt one DisconnectedTimeout later.
                    if (DateTime.Now >= _connectTime && _device != null)
                    {
                        try
                        {
                            EnterConnectionState(ConnectionState.Connecting);
                        }
                        catch (Exception)
                        {
                            EnterConnectionState(ConnectionState.Disconnected);
                        }
                    }
                    break;

                case ConnectionState.Connecting:
                    // A rendered frame is the only sign of success; with no frame by the deadline,
                    // the attempt is dropped, so a dead camera is retried roughly every 3 s plus 1
                    // s.
                    if (_isFirstFrameRendered)
                    {
                        EnterConnectionState(ConnectionState.Connected);
                    }
                    else
                    {
                        if (DateTime.Now > _connectTimeoutTime)
                        {
                            EnterConnectionState(ConnectionState.Disconnected);
                        }
                    }
                    break;

                case ConnectionState.Connected:
                    // Link loss is checked first, so a lost link wins over a due periodic refresh.
                    if (_isVideoLinkLost)
                    {
                        EnterConnectionState(ConnectionState.Disconnected);
                    }
                    else
                    {
                        if (DateTime.Now >= _updateTime)
                        {
                            // Re-entering Connected refreshes the input size shown in the footer
                            // every _updateInterval (3 s) and retries the PTZ capability query if
                            // it is still empty.
                            EnterConnectionState(ConnectionState.Connected);
                        }
                    }
                    break;

                case ConnectionState.Disconnecting:
                    // Disconnecting waits the full DisconnectTimeout before Idle, because no event
                    // here reports that the async disconnect has finished.
                    if (DateTime.Now >= _disconnectTimeoutTime)
                    {
                        EnterConnectionState(ConnectionState.Idle);
                    }
                    break;
            }
        }
        bool IsConnected()
        {
            return _connectionState == ConnectionState.Connected;
        }
        /// <summary>
        /// Performs the side effects of entering a state and stores it; re-entering the current
        /// state is allowed and repeats those side effects.
        /// </summary>
        void EnterConnectionState(ConnectionState state)
        {
            switch (state)
            {
                case ConnectionState.Idle:
                    try
                    {
                        // Stop errors are ignored so that leaving a state always completes.
                        _axAudioVideoReceiver.Stop();
                    }
                    catch (Exception)
                    {
                    }
                    // Idle drops the connection parameters; only StartViewing builds new ones.
                    _videoParams = null;
                    _connectionState = ConnectionState.Idle;
                    _isLocalRecordingStarted = false;
                    break;

                case ConnectionState.Disconnected:
                    try
                    {
                        _axAudioVideoReceiver.Stop();
                    }
                    catch (Exception)
                    {
                    }
                    _isVideoLinkLost = false;
                    // Delay before HandleConnectionState tries Connecting again.
                    _connectTime = DateTime.Now + DisconnectedTimeout;
                    _connectionState = ConnectionState.Disconnected;
                    _inputWidth = 0;
                    _inputHeight = 0;
                    // Cleared so that PTZ capabilities are fetched again from the device after the
                    // next successful connect.
                    _ptzCapabilities = null;
                    _isLocalRecordingStarted = false;
                    break;

                case ConnectionState.Connecting:
                    // Start may throw; the caller in HandleConnectionState catches that and
                    // returns to Disconnected. Aspect ratio is reset here, so a value from
                    // SetAspectRatio is overwritten on every connect attempt.
                    _axAudioVideoReceiver.Start();
                    _axAudioVideoReceiver.AspectRatio = Obnenex.AspectRatios.AspectRatio_AsInputStretch;
                    _axAudioVideoReceiver.ScalingMode = Obnenex.ScalingModes.ScalingMode_Stretched;
                    _isFirstFrameRendered = false;
                    _connectTimeoutTime = DateTime.Now + ConnectTimeout;
                    // The flag reset and deadline are set before the async call so that a
                    // first-frame event raised during it is not lost.
                    _axAudioVideoReceiver.AsyncConnectByRTSP(_videoParams, null, ConnectTimeoutMilliseconds);
                    _connectionState = ConnectionState.Connecting;
                    break;

                case ConnectionState.Connected:
                    _connectionState = ConnectionState.Connected;
                    // The diagnostics values are cast to int before being stored in the long
                    // fields.
                    RenderDiagnostics diag = _axAudioVideoReceiver.RenderDiagnostics();
                    _inputWidth = (int)diag.InputWidth;
                    _inputHeight = (int)diag.InputHeight;
                    _updateTime = DateTime.Now + _updateInterval;
                    CheckPtzCapabilities();
                    break;

                case ConnectionState.Disconnecting:
                    _connectionState = ConnectionState.Disconnecting;
                    // Deadline after which HandleConnectionState moves to Idle regardless of the
                    // receiver.
                    _disconnectTimeoutTime = DateTime.Now + DisconnectTimeout;
                    _axAudioVideoReceiver.AsyncDisconnectByRTSP(DisconnectTimeoutMilliseconds);
                    break;
            }
        }
        /// <summary>
        /// Drains the wheel delta left by OnMouseWheel and sends a zero zoom speed once it reaches
        /// zero. For example, a delta of 120 takes 12 polls at the step of 10, but only 2 with
        /// digital PTZ: 120, then 20, then -80, which stops the zoom.
        /// </summary>
        void HandleMouseWheelZoom()
        {
            if (_zoomDistance > 0)
            {
                _zoomDistance -= GetZoomDistancePerTick();
                if (_zoomDistance <= 0)
                {
                    ControlZoom(0);
                    _zoomDistance = 0;
                }
            }
            else if (_zoomDistance < 0)
            {
                _zoomDistance += GetZoomDistancePerTick();
                if (_zoomDistance >= 0)
                {
                    ControlZoom(0);
                    _zoomDistance = 0;
                }
            }
        }
        /// <summary>
        /// Returns 10, or 100 when digital PTZ is enabled.
        /// </summary>
        int GetZoomDistancePerTick()
        {
            if (_digitalPtzEnabled)
            {
                // Use a bigger step for digital PTZ.
                return ZoomDistancePerTick * 10;
            }
            return ZoomDistancePerTick;
        }
        /// <summary>
        /// Stores the press position in panel coordinates even when not connected; drags and the
        /// context menu only start while connected.
        /// </summary>
        void OnMouseDown(AxObnenex._IAudioVideoReceiverEvents_OnMouseDownEvent e)
        {
            // The context menu below uses the raw receiver coordinates, since it converts them to
            // screen coordinates itself.
            Point containerPoint = TranslateAvrPointToContainerPoint(new Point((int)e.x, (int)e.y));
            _mouseDownX = containerPoint.X;
            _mouseDownY = containerPoint.Y;
            _mouseX = _mouseDownX;
            _mouseY = _mouseDownY;
            if (IsConnected())
            {
                if (e.flags == 1) // left mouse button down
                {
                    _mouseLeftButtonDown = true;
                    UpdateCursor();
                }
                else if (e.flags == 2) // right mouse button down
                {
                    OpenContextMenu((int)e.x, (int)e.y);
                }
            }
        }
        /// <summary>
        /// While the left button is held, sends a new pan and tilt speed on every move,
        /// proportional to the distance from the press point.
        /// </summary>
        void OnMouseMove(AxObnenex._IAudioVideoReceiverEvents_OnMouseMoveEvent e)
        {
            Point containerPoint = TranslateAvrPointToContainerPoint(new Point((int)e.x, (int)e.y));
            _mouseX = containerPoint.X;
            _mouseY = containerPoint.Y;
            if (IsConnected())
            {
                if (_mouseLeftButtonDown)
                {
                    if (_digitalPtzEnabled || IsPtzContinuousMoveSupported())
                    {
                        UpdateCursor();
                        // Dragging across the whole panel width gives 200; for example, 100 pixels
                        // on a 400-pixel panel gives 50, then truncated to int.
                        var scaledX = ((((double)_mouseX - _mouseDownX) / (double)_containerPanel.Width) * 200.0);
                        // Negated because screen Y grows downward, so dragging up gives a positive
                        // tilt.
                        var scaledY = (-(((double)_mouseY - _mouseDownY) / (double)_containerPanel.Height) * 200.0);
                        ControlPanTilt((int)scaledX, (int)scaledY);
                    }
                }
            }
        }
        /// <summary>
        /// Sends zero speeds so that motion stops on release; the button flag is cleared even when
        /// not connected, so a later reconnect does not resume a drag.
        /// </summary>
        void OnMouseUp(AxObnenex._IAudioVideoReceiverEvents_OnMouseUpEvent e)
        {
            if (IsConnected())
            {
                if (_mouseLeftButtonDown)
                {
                    if (_digitalPtzEnabled || IsPtzContinuousMoveSupported())
                    {
                        ControlPanTilt(0, 0);
                        UpdateCursor();
                    }
                }
            }
            _mouseLeftButtonDown = false;
        }
        /// <summary>
        /// Maps a point from receiver coordinates to container panel coordinates through the
        /// screen, so drag distances match the panel size used for scaling even when digital PTZ
        /// has moved and enlarged the receiver.
        /// </summary>
        Point TranslateAvrPointToContainerPoint(Point avrPoint)
        {
            // Translate to screen point.
            avrPoint = _axAudioVideoReceiver.PointToScreen(avrPoint);
            // Translate to container point.
            Point containerLocation = _containerPanel.PointToScreen(new Point(_containerPanel.Left, _containerPanel.Top));
            return new Point(avrPoint.X - containerLocation.X, avrPoint.Y - containerLocation.Y);
        }
        /// <summary>
        /// Picks a pan cursor from the drag vector; without digital PTZ or continuous move support
        /// the cursor is left alone, and with the button up it goes back to Default.
        /// </summary>
        void UpdateCursor()
        {
            if (!_digitalPtzEnabled && !IsPtzContinuousMoveSupported())
            {
                return;
            }

            var cursor = Cursors.Default;
            if (_mouseLeftButtonDown)
            {
                var dx = (_mouseX - _mouseDownX);
                var dy = (_mouseY - _mouseDownY);
                // Movement within 10 pixels on an axis counts as none on that axis.
                if (dx > 10)
                {
                    if (dy > 10)
                    {
                        if (dx > dy)
                        {
                            // Within 15 degrees of the horizontal the cursor is cardinal,
                            // otherwise diagonal: dx 100 and dy 20 give about 11 degrees and
                            // PanEast, while dy 40 gives about 22 degrees and PanSE. Positive dy
                            // is downward, so it maps to south.
                            cursor = ((Math.Atan(dy / dx) * 180.0 / Math.PI) < 15 ? Cursors.PanEast : Cursors.PanSE);
                        }
                        else
                        {
                            if (dx < dy)
                            {
                                cursor = ((Math.Atan(dx / dy) * 180.0 / Math.PI) < 15 ? Cursors.PanSouth : Cursors.PanSE);
                            }
                            else
                            {
                                cursor = Cursors.PanSE;
                            }
                        }
                    }
                    else
                    {
                        if (dy < -10)
                        {
                            if (dx > -dy)
                            {
                                cursor = ((Math.Atan(-dy / dx) * 180.0 / Math.PI) < 15 ? Cursors.PanEast : Cursors.PanNE);
                            }
                            else
                            {
                                if (dx < -dy)
                                {
                                    cursor = ((Math.Atan(dx / -dy) * 180.0 / Math.PI) < 15 ? Cursors.PanNorth : Cursors.PanNE);
                                }
                                else
                                {
                                    cursor = Cursors.PanNE;
                                }
                            }
                        }
                        else
                        {
                            cursor = Cursors.PanEast;
                        }
                    }
                }
                else
                {
                    if (dx < -10)
                    {
                        if (dy > 10)
                        {
                            if (-dx > dy)
                            {
                                cursor = ((Math.Atan(dy / -dx) * 180.0 / Math.PI) < 15 ? Cursors.PanWest : Cursors.PanSW);
                            }
                            else
                            {
                                if (-dx < dy)
                                {
                                    cursor = ((Math.Atan(-dx / dy) * 180.0 / Math.PI) < 15 ? Cursors.PanSouth : Cursors.PanSW);
                                }
                                else
                                {
                                    cursor = Cursors.PanSW;
                                }
                            }
                        }
                        else
                        {
                            if (dy < -10)
                            {
                                if (-dx > -dy)
                                {
                                    cursor = ((Math.Atan(-dy / -dx) * 180.0 / Math.PI) < 15 ? Cursors.PanWest : Cursors.PanNW);
                                }
                                else
                                {
                                    if (-dx < -dy)
                                    {
                                        cursor = ((Math.Atan(-dx / -dy) * 180.0 / Math.PI) < 15 ? Cursors.PanNorth : Cursors.PanNW);
                                    }
                                    else
                                    {
                                        cursor = Cursors.PanNW;
                                    }
                                }
                            }
                            else
                            {
                                cursor = Cursors.PanWest;
                            }
                        }
                    }
                    else
                    {
                        if (dy > 10)
                        {
                            cursor = Cursors.PanSouth;
                        }
                        else
                        {
                            if (dy < -10)
                            {
                                cursor = Cursors.PanNorth;
                            }
                            else
                            {
                                // Inside the dead zone on both axes a cross shows that a drag is
                                // held but not yet moving.
                                cursor = Cursors.Cross;
                            }
                        }
                    }
                }
            }
            // Only assigned on change, to avoid resetting the cursor on every move event.
            if (Cursor.Current != cursor)
            {
                Cursor.Current = cursor;
            }
        }
        /// <summary>
        /// Each notch adds its delta to _zoomDistance and starts zooming at speed 99 or -99;
        /// HandleMouseWheelZoom later stops it, so more notches in one direction zoom longer.
        /// </summary>
        void OnMouseWheel(AxObnenex._IAudioVideoReceiverEvents_OnMouseWheelEvent e)
        {
            if (!IsConnected())
            {
                return;
            }

            if (_digitalPtzEnabled || IsPtzContinuousMoveSupported())
            {
                // Make sure the mouse wheel direction does not change the zoom direction.
                if ((e.zDelta > 0 && _zoomDistance < 0) || (e.zDelta < 0 && _zoomDistance > 0))
                {
                    _zoomDistance = 0;
                }
                // Notches in the same direction add up, e.g. two deltas of 120 leave 240 to drain.
                _zoomDistance += e.zDelta;
                if (_zoomDistance > 0)
                {
                    ControlZoom(99);
                }
                else if (_zoomDistance < 0)
                {
                    ControlZoom(-99);
                }
            }
        }

        /// <summary>
        /// Turns mouse-scaled speeds into a PtzSpeed with no zoom part, so only pan and tilt
        /// change.
        /// </summary>
        private void ControlPanTilt(int panSpeed, int tiltSpeed)
        {
            if (_device != null)
            {
                double panTiltX = SpiSpace.Pan.Speed.ConvertToGeneric(panSpeed);
                double panTiltY = SpiSpace.Tilt.Speed.ConvertToGeneric(tiltSpeed);
                PtzSpeed speed = new PtzSpeed(new Vector2D(panTiltX, panTiltY), null);
                ControlPtz(speed);
            }
        }
        private void ControlZoom(int zoomSpeed)
        {
            if (_device != null)
            {
                // The pan and tilt part is null, so a zoom request leaves pan and tilt speeds
                // untouched in digital PTZ.
                Vector1D zoom = new Vector1D(SpiSpace.Zoom.Speed.ConvertToGeneric(zoomSpeed));
                PtzSpeed speed = new PtzSpeed(null, zoom);
                ControlPtz(speed);
            }
        }
        /// <summary>
        /// Any running server-side tour is stopped first, so that manual control is not fought by a
        /// tour; then the speed goes to digital PTZ or to the device as a continuous move.
        /// </summary>
        private void ControlPtz(PtzSpeed speed)
        {
            StopServerSideTours();

            if (_digitalPtzEnabled)
            {
                ControlDigitalPtz(speed);
            }
            else
            {
                _device.PtzContinuousMove(speed);
            }
        }

        /// <summary>
        /// Presets and tours are only sent to the device, even with digital PTZ enabled.
        /// </summary>
        public void SavePreset(int presetNumber)
        {
            StopServerSideTours();

            if (_device != null)
            {
                _device.PtzSetPreset(presetNumber);
            }

        }
        public void GotoPreset(int presetNumber)
        {
            StopServerSideTours();

            if (_device != null)
            {
                _device.PtzGotoPreset(presetNumber);
            }
        }
        public void StartServerSideTour(int tourNumber)
        {
            StopServerSideTours();

            if (_device != null)
            {
                _device.PtzStartServerSideTour(new PtzTour(tourNumber));
            }
        }
        /// <summary>
        /// Asks the device for the started tour each time and stops only when one is reported.
        /// </summary>
        public void StopServerSideTours()
        {
            if (IsServerSideToursStarted())
            {
                _device.PtzStopServerSideTours();
            }
        }
        /// <summary>
        /// False when there is no device, the device cannot report a started tour, or the query
        /// fails.
        /// </summary>
        bool IsServerSideToursStarted()
        {
            bool isStarted = false;
            PtzTour startedTour;
            if (_device != null && _device.CanPtzGetStartedServerSideTour() && _device.PtzGetStartedServerSideTour(out startedTour))
            {
                isStarted = (startedTour != null);
            }
            return isStarted;
        }
        /// <summary>
        /// Passes the device to the main form's tour editor; nothing is done without a device.
        /// </summary>
        public void EditServerSideTours()
        {
            if (_device != null)
            {
                Program.MainForm.EditServerSideTours(_device);
            }
        }


        /// <summary>
        /// Called on each entry to Connected, including the periodic refresh; since Disconnected
        /// clears the cached value, a reconnect fetches capabilities again.
        /// </summary>
        void CheckPtzCapabilities()
        {
            // Only request PTZ capabilities once.
            if (_ptzCapabilities == null)
            {
                _device.PtzGetCapabilities(out _ptzCapabilities);
            }
        }
        /// <summary>
        /// False until capabilities have been fetched after a connect, so dragging does not move a
        /// real camera before then.
        /// </summary>
        public bool IsPtzContinuousMoveSupported()
        {
            return _ptzCapabilities != null && _ptzCapabilities.Supported && _ptzCapabilities.ContinuousMoveSupported;
        }
        public bool IsPtzPresetsSupported()
        {
            return _ptzCapabilities != null && _ptzCapabilities.Supported && _ptzCapabilities.PresetsSupported;
        }
        /// <summary>
        /// Receiver errors are ignored; entering Connecting resets the aspect ratio again.
        /// </summary>
        public void SetAspectRatio(Obnenex.AspectRatios aspectRatio)
        {
            try
            {
                _axAudioVideoReceiver.AspectRatio = aspectRatio;
            }
            catch
            {
            }
        }
        public void SetOverscan(int overscan)
        {
            try
            {
                // Values outside the short range are truncated by the cast.
                _axAudioVideoReceiver.Overscan = (short)overscan;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Takes receiver coordinates; a missing context menu strip throws, and that exception is
        /// ignored like any other.
        /// </summary>
        void OpenContextMenu(int x, int y)
        {
            var point = _axAudioVideoReceiver.PointToScreen(new Point(x, y));
            try
            {
                _axAudioVideoReceiver.ContextMenuStrip.Show(point);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Saves only while Connected and ignores failures; two snapshots taken in the same second
        /// get the same name.
        /// </summary>
        public void TakeSnapshot(string folder)
        {
            if (_connectionState == ConnectionState.Connected)
            {
                try
                {
                    // The name is the local time as "yyyy-MM-dd HHmmss", then the device name and
                    // address, with a .bmp extension.
                    var filename = string.Format("{0} {1}.bmp", DateTime.Now.ToString("yyyy-MM-dd HHmmss"), _device.GetNameAndIPAddress());
                    var path = System.IO.Path.Combine(folder, filename);
                    _axAudioVideoReceiver.SaveFrameFilename = path;
                    _axAudioVideoReceiver.SaveFrame();
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Does nothing if already recording or not Connected; failures are ignored and leave the
        /// flag unset.
        /// </summary>
        public void StartLocalRecording(string folder)
        {
            if (!IsLocalRecordingStarted() && _connectionState == ConnectionState.Connected)
            {
                try
                {
                    _recordingFilename = string.Format("{0} {1}.avi", DateTime.Now.ToString("yyyy-MM-dd HHmmss"), _device.GetNameAndIPAddress());
                    var path = System.IO.Path.Combine(folder, _recordingFilename);
                    var includeGraphics = false;
                    _axAudioVideoReceiver.StartVideoRecording(path, includeGraphics);
                    // Set only after StartVideoRecording returns without throwing; the header then
                    // shows the file name. Entering Disconnected or Idle also clears this flag.
                    _isLocalRecordingStarted = true;
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// The flag is cleared even if StopVideoRecording throws.
        /// </summary>
        public void StopLocalRecording()
        {
            if (IsLocalRecordingStarted())
            {
                try
                {
                    _axAudioVideoReceiver.StopVideoRecording();
                }
                catch (Exception)
                {
                }
                _isLocalRecordingStarted = false;
            }
        }
        public bool IsLocalRecordingStarted()
        {
            return _isLocalRecordingStarted;
        }

        /// <summary>
        /// Changing the value resets digital zoom to 1, centres the view, stops all digital motion
        /// and recomputes the range; setting the current value again does nothing.
        /// </summary>
        public bool DigitalPtzEnabled
        {
            get
            {
                return _digitalPtzEnabled;
            }
            set
            {
                if (_digitalPtzEnabled != value)
                {
                    _digitalZoomFactor = 1.0;
                    _digitalPanPosition = 0.5;
                    _digitalTiltPosition = 0.5;
                    _digitalPanSpeed = 0;
                    _digitalTiltSpeed = 0;
                    _digitalZoomSpeed = 0;
                    _digitalPtzEnabled = value;
                    CalculateDigitalPtzRange();
                    // Turning digital PTZ off makes the receiver fill the panel again; turning it
                    // on needs no move, since zoom factor 1 already makes the receiver the panel's
                    // size.
                    if (!value)
                    {
                        _axAudioVideoReceiver.Bounds = _containerPanel.ClientRectangle;
                    }
                }
            }
        }

        /// <summary>
        /// Only stores speeds; HandleDigitalPtz applies them on each poll, so motion continues
        /// until a zero speed arrives.
        /// </summary>
        void ControlDigitalPtz(PtzSpeed speed)
        {
            if (speed.HasZoom)
            {
                _digitalZoomSpeed = speed.Zoom.X;
            }
            if (speed.HasPanTilt)
            {
                _digitalPanSpeed = speed.PanTilt.X;
                // Tilt is negated so that a positive tilt speed moves the view toward the top of
                // the picture, lowering the tilt position.
                _digitalTiltSpeed = -speed.PanTilt.Y;
            }
        }

        /// <summary>
        /// Keeps the receiver sized to the panel; with digital PTZ the range is recomputed and the
        /// current fractional position re-applied to the new size.
        /// </summary>
        void OnContainerPanel_SizeChanged(object sender, EventArgs e)
        {
            if (_digitalPtzEnabled == false)
            {
                // Outside digital PTZ the receiver fills the panel. The panel's client area is given
                // in its own coordinates.
                _axAudioVideoReceiver.Bounds = _containerPanel.ClientRectangle;
            }
            else
            {
                CalculateDigitalPtzRange();
                RefreshAvrBounds();
            }
        }
        /// <summary>
        /// Makes the receiver panel size times the zoom factor, with offsets from 0 down to the
        /// right and bottom limits. For example, a 400-pixel panel at factor 2 gives a width of 800
        /// and a right limit of -(800 - 401) = -399.
        /// </summary>
        void CalculateDigitalPtzRange()
        {
            var panelWidth = _containerPanel.Width;
            var panelHeight = _containerPanel.Height;
            _avrWidth = panelWidth * _digitalZoomFactor;
            _avrHeight = panelHeight * _digitalZoomFactor;
            _avrPanLeftLimit = 0;
            _avrPanRightLimit = -(_avrWidth - (panelWidth + 1));
            _avrTiltUpLimit = 0;
            _avrTiltDownLimit = -(_avrHeight - (panelHeight + 1));
        }
        /// <summary>
        /// Skips the change while the receiver size is zero, as with a panel of zero size, so the
        /// factor stays as it was.
        /// </summary>
        void ChangeZoomFactor(double newZoomFactor)
        {
            if (_avrWidth <= double.Epsilon || _avrHeight <= double.Epsilon)
            {
                return;
            }

            _digitalZoomFactor = newZoomFactor;
            CalculateDigitalPtzRange();
        }
        /// <summary>
        /// Applies the stored digital speeds once per poll and moves the receiver only when
        /// something changed.
        /// </summary>
        void HandleDigitalPtz()
        {
            if (_digitalPtzEnabled)
            {
                var positionChange = false;

                if (Math.Abs(_digitalZoomSpeed) > double.Epsilon)
                {
                    // Hitting either zoom limit clears the zoom speed, so the zoom stops even
                    // before the wheel delta has drained.
                    if ((_digitalZoomSpeed > double.Epsilon && _digitalZoomFactor >= MaxDigitalZoomFactor) ||
                        (_digitalZoomSpeed < -double.Epsilon && _digitalZoomFactor <= MinDigitalZoomFactor))
                    {
                        _digitalZoomSpeed = 0;
                    }
                    else
                    {
                        // Zoom grows in proportion to the current factor, clamped to 1..8: at
                        // factor 2, a speed of 1 gives 2 + 2 × 1 × 0.25 = 2.5.
                        var newZoomFactor = Math.Min(Math.Max(_digitalZoomFactor + _digitalZoomFactor * _digitalZoomSpeed * 0.25, MinDigitalZoomFactor), MaxDigitalZoomFactor);
                        ChangeZoomFactor(newZoomFactor);
                        positionChange = true;
                    }
                }
                if (Math.Abs(_digitalPanSpeed) > double.Epsilon)
                {
                    // Each poll moves the position by 2% of the speed, clamped to 0..1; a speed of
                    // 0.5 moves it 0.01 per poll.
                    _digitalPanPosition = Math.Min(Math.Max(_digitalPanSpeed * 0.02 + _digitalPanPosition, 0.0), 1.0);
                    positionChange = true;
                }
                if (Math.Abs(_digitalTiltSpeed) > double.Epsilon)
                {
                    _digitalTiltPosition = Math.Min(Math.Max(_digitalTiltSpeed * 0.02 + _digitalTiltPosition, 0.0), 1.0);
                    positionChange = true;
                }
                if (positionChange)
                {
                    RefreshAvrBounds();
                }
            }
        }
        /// <summary>
        /// Sets the receiver's offset from the fractional positions: at pan 0.5 with a right limit
        /// of -399, X = -199.5, cast to -199. At factor 1 the limit is 1 and X comes out as 0.
        /// </summary>
        void RefreshAvrBounds()
        {
            double newAvrX = _avrPanLeftLimit + _avrPanRightLimit * _digitalPanPosition;
            double newAvrY = _avrTiltUpLimit + _avrTiltDownLimit * _digitalTiltPosition;
            _axAudioVideoReceiver.DisplayVisible = true;
            _axAudioVideoReceiver.Bounds = new Rectangle((int)newAvrX, (int)newAvrY, (int)_avrWidth, (int)_avrHeight);
            _axAudioVideoReceiver.DisplayVisible = true;
        }
    }
}
