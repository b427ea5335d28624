namespace AxObnenex
{
    using System;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Diagnostics;
    using Obnenex;

    /// <summary>
    /// Support for the AudioVideoReceiver .ocx contained in 'AXAudioVideoReceiver ActiveX Control Module' 
    /// self-registering component. This Axtive-X Control allows you to receive a typical IPTV site's video and/or audio 
    /// feeds using industry-standard RTP and RSTP with no proprietary protocols.
    /// </summary>
    [
        DesignTimeVisible(true),
        AxHost.ClsidAttribute("{f543b75e-5784-42b5-9213-11d84ba7d626}"),
        DefaultEvent("OnVideoLinkLost")
    ]
    public class AxAudioVideoReceiver : AxHost
    {
        /// <summary>
        /// Stays null until AttachInterfaces casts the hosted control. Every property and method
        /// below checks it first and throws InvalidActiveXStateException instead of calling through
        /// a null reference.
        /// </summary>
        private IAudioVideoReceiver ocx = null;
        /// <summary>
        /// Kept in a field so the sink object that receives the control's events stays referenced
        /// for as long as the connection point holds it.
        /// </summary>
        private AxAudioVideoReceiverEventMulticaster eventMulticaster;
        /// <summary>
        /// The connection-point cookie from CreateSink. DetachSink disconnects through it, so it
        /// must be set before DetachSink can succeed.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie;

        /// <summary>
        /// Instantiates the component and hosts the Ocx.
        /// </summary>
        public AxAudioVideoReceiver() : base("f543b75e-5784-42b5-9213-11d84ba7d626")
        {
        }

        ///<summary>Occurs on notification of video link lost.</summary>
        public event _IAudioVideoReceiverEvents_OnVideoLinkLostEventHandler OnVideoLinkLost;

        ///<summary>Occurs on notification of video stream state change.</summary>
        public event _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEventHandler OnVideoStreamStateChanged;

        ///<summary>Occurs on notification of no video.</summary>
        public event _IAudioVideoReceiverEvents_OnNoVideoEventHandler OnNoVideo;

        ///<summary>Occurs on notification of audio link lost.</summary>
        public event _IAudioVideoReceiverEvents_OnAudioLinkLostEventHandler OnAudioLinkLost;

        ///<summary>Occurs on notification of audio stream state change.</summary>
        public event _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEventHandler OnAudioStreamStateChanged;

        ///<summary>Occurs on notification of no audio.</summary>
        public event _IAudioVideoReceiverEvents_OnNoAudioEventHandler OnNoAudio;

        ///<summary>Occurs when the Ocx fires the Click event.</summary>
        public event EventHandler OnClick;

        ///<summary>Occurs when the Ocx fires the DoubleClick event.</summary>
        public event EventHandler OnDoubleClick;

        ///<summary>Occurs when the Ocx fires the MouseUp event.</summary>
        public event _IAudioVideoReceiverEvents_OnMouseUpEventHandler OnMouseUp;

        ///<summary>Occurs when the Ocx fires the MouseDown event.</summary>
        public event _IAudioVideoReceiverEvents_OnMouseDownEventHandler OnMouseDown;

        ///<summary>Occurs when the Ocx fires the MouseMove event.</summary>
        public event _IAudioVideoReceiverEvents_OnMouseMoveEventHandler OnMouseMove;

        ///<summary>Occurs when the Ocx fires the MouseWheel event.</summary>
        public event _IAudioVideoReceiverEvents_OnMouseWheelEventHandler OnMouseWheel;

        ///<summary>Occurs on notification of asynchronous job completion.</summary>
        public event _IAudioVideoReceiverEvents_OnAsyncJobFinishedEventHandler OnAsyncJobFinished;

        ///<summary>Occurs when an RTSP OpenStream has completed with no error. The SDK will attempt to decode the 
        /// H264 stream and only when the first frame has been sent to the graphics device will this event be triggered.</summary>
        public event EventHandler OnFirstFrameRendered;

        ///<summary>Notifies of H264 video decoding failure.</summary>
        public event EventHandler OnVideoDecodingFailed;

        ///<summary>Unexpected RTP payload type received.</summary>
        public event _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEventHandler OnUnexpectedPayloadTypeReceived;

        ///<summary>Rtp packet loss occurred.</summary>
        public event _IAudioVideoReceiverEvents_OnPacketLostEventHandler OnPacketLost;

        /// <summary>
        /// Controls output of video from the media stream.
        /// Notes: On H264 streams, if the video stream is disabled, decoding 
        /// (and deinterlacing and scaling) will not occur, lowering CPU usage.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(10)
        ]
        public virtual bool VideoEnable
        {
            get
            {
                // This null check appears in every accessor and method. It covers the window
                // before the control is created and the time after it is torn down, and it reports
                // the member name and invoke kind so the failing call can be identified.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoEnable", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.VideoEnable;
            }
            set
            {
                // Setters use PropertySet rather than PropertyGet so the exception states which
                // direction of access failed.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoEnable", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.VideoEnable = value;
            }
        }

        /// <summary>
        /// Video port this receiver will listen to. Default value is -1, ie any.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(11)
        ]
        public virtual int VideoSourcePort
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoSourcePort", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.VideoSourcePort;
            }
            set
            {
                // Per the summary, -1 means any port. The wrapper passes the value on without
                // checking its range.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoSourcePort", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.VideoSourcePort = value;
            }
        }

        /// <summary>
        /// Gets/sets source of video feed. Default value is "ff1e::1" assuming IPv6 is being used,
        /// otherwise it is "231.1.1.1".
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(12)
        ]
        public virtual string VideoSourceIPAddress
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoSourceIPAddress", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.VideoSourceIPAddress;
            }
            set
            {
                // The string is passed to the control unchanged. No address parsing happens at
                // this level.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoSourceIPAddress", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.VideoSourceIPAddress = value;
            }
        }

        /// <summary>
        /// Time-To-Live of multicasted video packets. Set the scope of the multicast e.g. 32 restricts
        /// delivery to a single subnet.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(13)
        ]
        public virtual int VideoMulticastTTL
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoMulticastTTL", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.VideoMulticastTTL;
            }
            set
            {
                // The TTL is not range-checked here. The control decides what values it accepts.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoMulticastTTL", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.VideoMulticastTTL = value;
            }
        }

        /// <summary>
        /// Time-To-Live of video packets unicast from the partner. Controls hop-count.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(14)
        ]
        public virtual int VideoUnicastTTL
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoUnicastTTL", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.VideoUnicastTTL;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoUnicastTTL", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.VideoUnicastTTL = value;
            }
        }

        /// <summary>
        /// Controls output of audio from media stream.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(15)
        ]
        public virtual bool AudioEnable
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioEnable", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.AudioEnable;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioEnable", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.AudioEnable = value;
            }
        }

        /// <summary>
        /// Mute state (on/off).
        /// Notes:
        /// DirectSound only.
        /// If 'EnableSoftFX' key is present in the registry the impact of muting and unmuting is reduced
        /// when using Soright FX audio renderer.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(79)
        ]
        public virtual bool AudioOutputMute
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioOutputMute", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.AudioOutputMute;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioOutputMute", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.AudioOutputMute = value;
            }
        }

        /// <summary>
        /// Gets/sets audio port this receiver will listen to. Default value is -1, ie any.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(16)
        ]
        public virtual int AudioSourcePort
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioSourcePort", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.AudioSourcePort;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioSourcePort", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.AudioSourcePort = value;
            }
        }

        /// <summary>
        /// Source of audio feed. Value will always be valid, participants enter audio ip address.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(17)
        ]
        public virtual string AudioSourceIPAddress
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioSourceIPAddress", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.AudioSourceIPAddress;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioSourceIPAddress", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.AudioSourceIPAddress = value;
            }
        }

        /// <summary>
        /// Time To Live of multicasted audio packets.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(18)
        ]
        public virtual int AudioMulticastTTL
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioMulticastTTL", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.AudioMulticastTTL;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioMulticastTTL", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.AudioMulticastTTL = value;
            }
        }

        /// <summary>
        /// Time to live of audio packets unicast from the partner.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(19)
        ]
        public virtual int AudioUnicastTTL
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioUnicastTTL", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.AudioUnicastTTL;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioUnicastTTL", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.AudioUnicastTTL = value;
            }
        }

        /// <summary>
        /// 0: default graph
        /// 1: no loss-prone render-buffer, always restart from live point and never go out
        /// off sync due to processing delays in downstream graph
        /// 2: minimum latency (ULTRA LOW LATENCY), but is loss-prone (small frames is often
        /// dropped when graph cant deliver without draining buffers first).
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(20)
        ]
        public virtual int VideoGraphNumber
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoGraphNumber", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.VideoGraphNumber;
            }
            set
            {
                // The wrapper does not limit the value to 0, 1 or 2. Any other number reaches the
                // control unchanged.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoGraphNumber", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.VideoGraphNumber = value;
            }
        }

        /// <summary>
        /// 0: default graph
        /// 1: no loss-prone render-buffer, always restart from live point and never go out
        /// off sync due to processing delays in downstream graph
        /// 2: minimum latency (ULTRA LOW LATENCY), but is loss-prone (small frames is often
        /// dropped when graph cant deliver without draining buffers first).
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(75)
        ]
        public virtual int AudioGraphNumber
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioGraphNumber", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.AudioGraphNumber;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioGraphNumber", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.AudioGraphNumber = value;
            }
        }

        /// <summary>
        /// note: Read-only!
        /// 0: default graph
        /// 1: no loss-prone render-buffer, always restart from live point and never go out
        /// off sync due to processing delays in downstream graph
        /// 2: minimum latency (ULTRA LOW LATENCY), but is loss-prone (small frames is often
        /// dropped when graph cant deliver without draining buffers first)
        /// 3: set automatically if the video codec used does not support the requested 
        /// graph and there is not enough memory (or not wanted) to use
        /// a decoder with internal frame buffers.
        /// From SDK >= 5.11
        /// Notes: 0: in buffered mode.
        /// 1: in buffered mode.
        /// 2: in buffer less mode.
        /// 3: in buffer less mode where downstream renderer stalls.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(21)
        ]
        public virtual int VideoActualGraphNumber
        {
            get
            {
                // There is no setter, so the actual graph can only be read. It can differ from
                // VideoGraphNumber, which is the requested graph.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoActualGraphNumber", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.VideoActualGraphNumber;
            }
        }

        /// <summary>
        /// deprecated.
        /// note: Read-only!
        /// 0: default graph
        /// 1: no loss-prone render-buffer, always restart from live point and never go out
        /// off sync due to processing delays in downstream graph
        /// 2: minimum latency (ULTRA LOW LATENCY), but is loss-prone (small frames is often
        /// dropped when graph cant deliver without draining buffers first)
        /// 3: set automatically if the video codec used does not support the requested 
        /// graph and there is not enough memory (or not wanted) to use
        /// a decoder with internal frame buffers.
        /// From SDK >= 5.11
        /// Notes: 0: in buffered mode.
        /// 1: in buffered mode.
        /// 2: in buffer less mode.
        /// 3: in buffer less mode where downstream renderer stalls.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(76)
        ]
        public virtual int AudioActualGraphNumber
        {
            get
            {
                // This read-only counterpart of AudioGraphNumber reports the graph in effect, not
                // the one requested.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioActualGraphNumber", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.AudioActualGraphNumber;
            }
        }

        /// <summary>
        /// Read-only current video stream state. 
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(22)
        ]
        public virtual Obnenex.RxStreamState StreamStateVideo
        {
            get
            {
                // The value comes straight from the control on each read. Nothing is cached in the
                // wrapper.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("StreamStateVideo", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.StreamStateVideo;
            }
        }

        /// <summary>
        /// Read-only video link lost state. TRUE if link to source has been lost, FALSE otherwise.
        /// Example: if buffering is on an the input stream is interrupted for a short while, 
        /// buffering will commence as seen in event OnNoVideo. If buffering is too low and the
        /// buffer starts to bounce between media time 0 and partially full causing
        /// lipsync and drop-outs, link lost should be set to TRUE at this point.
        /// Note: also observable in event OnVideoLinkLost 
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(23)
        ]
        public virtual bool StateLinkLostVideo
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("StateLinkLostVideo", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.StateLinkLostVideo;
            }
        }

        /// <summary>
        /// Read-only state. TRUE if no video has been detected, FALSE otherwise.
        /// Note: also observable in events OnNoVideo
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(24)
        ]
        public virtual bool StateNoVideo
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("StateNoVideo", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.StateNoVideo;
            }
        }

        /// <summary>
        /// Read-only current audio stream state.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(25)
        ]
        public virtual Obnenex.RxStreamState StreamStateAudio
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("StreamStateAudio", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.StreamStateAudio;
            }
        }

        /// <summary>
        /// Read-only audio link lost state. TRUE if link to source has been lost, FALSE otherwise.
        /// Example: if buffering is on an the input stream is interrupted for a short while, 
        /// buffering will commence as seen in event OnNoVideo. If buffering is too low and the
        /// buffer starts to bounce between media time 0 and partially full causing
        /// lipsync and drop-outs, link lost should be set to TRUE at this point.
        /// Note: also observable in event OnAudioLinkLost 
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(26)
        ]
        public virtual bool StateLinkLostAudio
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("StateLinkLostAudio", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.StateLinkLostAudio;
            }
        }

        /// <summary>
        /// Read-only state. TRUE if no audio has been detected, FALSE otherwise.
        /// Note: also observable in events OnNoVideo.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(29)
        ]
        public virtual bool StateNoAudio
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("StateNoAudio", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.StateNoAudio;
            }
        }

        /// <summary>
        /// Video Media Subtype as used in RTPSetup.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(27)
        ]
        public virtual Obnenex.VideoMediaSubTypes VideoMediaSubType
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoMediaSubType", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.VideoMediaSubType;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoMediaSubType", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.VideoMediaSubType = value;
            }
        }

        /// <summary>
        /// readonly. Available RTP video media subtypes formatted as needed for VideoMediaSubTypes property.
        /// </summary>
        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(28)
        ]
        public virtual IMediaSubTypes SupportedVideoMediaSubTypes
        {
            get
            {
                // The returned collection is a COM object owned by the control. It is handed out
                // as is.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("SupportedVideoMediaSubTypes", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.SupportedVideoMediaSubTypes;
            }
        }

        /// <summary>
        /// Gets/sets the number of pixels to crop along each edge of the image before 
        /// deinterlacing, scaling and rendering.
        /// Notes: Currently there is no way to trim along the edges of MPEG4/H264 content because 
        /// it is row aligned, which means that each rows contain gray 'filler' pixels which I 
        /// dont know how to crop.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(30)
        ]
        public virtual short Overscan
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("Overscan", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.Overscan;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("Overscan", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.Overscan = value;
            }
        }

        /// <summary>
        /// Gets/sets the number of pixels to crop along the left and right edge of the image before 
        /// deinterlacing, scaling and rendering. A positive value represents the number to crop,
        /// a negative value represent the number to pad with gray pixels.
        /// Notes: Currently there is no way to trim along the edges of MPEG4/H264 content because 
        /// it is row aligned, which means that each rows contain gray 'filler' pixels which I 
        /// dont know how to crop.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(31)
        ]
        public virtual int ShiftHorizontal
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("ShiftHorizontal", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.ShiftHorizontal;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("ShiftHorizontal", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.ShiftHorizontal = value;
            }
        }

        /// <summary>
        /// Gets/sets the number of pixels to crop along the top and bottom edge of the image before 
        /// deinterlacing, scaling and rendering. A positive value represents the number to crop,
        /// a negative value represent the number to pad with gray pixels.
        /// Notes: Currently there is no way to trim along the edges of MPEG4/H264 content because 
        /// it is row aligned, which means that each rows contain gray 'filler' pixels which I 
        /// dont know how to crop.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(32)
        ]
        public virtual int ShiftVertical
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("ShiftVertical", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.ShiftVertical;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("ShiftVertical", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.ShiftVertical = value;
            }
        }

        /// <summary>
        /// Do not change if not needed, as this can cause 'artifacts' to be visible at the interlace line.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(33)
        ]
        public virtual Obnenex.VideoDeInterlaceMode DeinterlacingMode
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("DeinterlacingMode", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.DeinterlacingMode;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("DeinterlacingMode", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.DeinterlacingMode = value;
            }
        }

        /// <summary>
        /// Notes:
        /// Changing this property will trigger a stream reconnect.
        /// When deinterlacing Simple, the aspect ratio will be restored to the expected values,
        /// ie height is doubled etc.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(34)
        ]
        public virtual Obnenex.AspectRatios AspectRatio
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AspectRatio", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.AspectRatio;
            }
            set
            {
                // Per the summary, setting this triggers a stream reconnect, so an assignment can
                // interrupt a running stream.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AspectRatio", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.AspectRatio = value;
            }
        }

        /// <summary>
        /// Example: If the source image is 4CIF and rendered in a 640 x 480 window, 4CIF pictures will
        /// be skipped to let SQLoader2 catch up display delay. Changing to BilinearScaling in this
        /// case will make the image soft but skip no frames. BestQualityScaling will also skip no frames
        /// since it do not have to keep up the real-time deadlines.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(35)
        ]
        public virtual Obnenex.ScalingModes ScalingMode
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("ScalingMode", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.ScalingMode;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("ScalingMode", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.ScalingMode = value;
            }
        }

        /// <summary>
        /// Sets the level of decoder load reduction by which the spatial resolution of the decoded image is
        /// reduced if insufficient CPU has been detected.
        /// Notes:
        /// The priority values 1-4 refer to the brackets determined by min-/max buffersize. The levels are:
        /// 1: full resolution CIF and 4CIF
        /// 2: 1/2 resolution QCIF and CIF
        /// 3: 1/4 resolution QCIF, 1/8 resolution 4CIF
        /// 4: 1/16 resolution 4CIF
        /// 0: no load reduction
        /// From SDK >= 5.11
        /// 5: no load reduction (bypass system load)
        /// 6: reduce to QCIF
        /// 7: reduce to SQIF
        /// 8: reduce to SQIF, but drop zig-zag DCT scan (lower quality).
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(36)
        ]
        public virtual int LoadReductionPriority
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("LoadReductionPriority", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.LoadReductionPriority;
            }
            set
            {
                // The level is passed through unvalidated. The meanings of 0 to 8 are listed in
                // the summary.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("LoadReductionPriority", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.LoadReductionPriority = value;
            }
        }

        /// <summary>
        /// Show image at all.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(37)
        ]
        public virtual bool DisplayVisible
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("DisplayVisible", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.DisplayVisible;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("DisplayVisible", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.DisplayVisible = value;
            }
        }

        /// <summary>
        /// Example: set to 2 to receive every other I frame only.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(38)
        ]
        public virtual short IFrameRateDivider
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("IFrameRateDivider", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.IFrameRateDivider;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("IFrameRateDivider", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.IFrameRateDivider = value;
            }
        }

        /// <summary>
        /// Controls which H264 NAL headers should be processed before decoding frame.
        /// Notes:
        /// Changing this property will trigger a stream reconnect.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(39)
        ]
        public virtual Obnenex.DecodingModes VideoDecodingMode
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoDecodingMode", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.VideoDecodingMode;
            }
            set
            {
                // Per the summary, changing this triggers a stream reconnect.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoDecodingMode", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.VideoDecodingMode = value;
            }
        }

        /// <summary>
        /// Play the live layer of an H264 stream only. Decoded SVC streams will show
        /// a green 'artifacts denied' image with slowly moving text. No Nals are decoded. If the stream
        /// is not an SVC stream no image will be displayed at all (except green).
        /// Notes:
        /// Changing this property will trigger a stream reconnect.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(40)
        ]
        public virtual bool VideoDisableDecoding
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoDisableDecoding", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.VideoDisableDecoding;
            }
            set
            {
                // Per the summary, changing this triggers a stream reconnect.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoDisableDecoding", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.VideoDisableDecoding = value;
            }
        }

        /// <summary>
        /// If TRUE, over-sampling over top/bottom edges will be disabled, resulting in a thin
        /// green line above and below image.
        /// Furthermore the gray area to the right of the image will be colored black.
        /// This feature should not be used manually but in order to display proper meta-data
        /// services supporting the Obnenex Branding SDK (SQBranding).
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(41)
        ]
        public virtual bool EnableBranding
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("EnableBranding", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.EnableBranding;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("EnableBranding", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.EnableBranding = value;
            }
        }

        /// <summary>
        /// Audio Media Subtype as used in RTPSetup.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(42)
        ]
        public virtual Obnenex.AudioMediaSubTypes AudioMediaSubType
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioMediaSubType", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.AudioMediaSubType;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioMediaSubType", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.AudioMediaSubType = value;
            }
        }

        /// <summary>
        /// readonly. Available RTP Audio media subtypes formatted as needed for AudioMediaSubTypes property.
        /// </summary>
        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(43)
        ]
        public virtual IMediaSubTypes SupportedAudioMediaSubTypes
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("SupportedAudioMediaSubTypes", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.SupportedAudioMediaSubTypes;
            }
        }

        /// <summary>
        /// Current video recording mode. Determines how the video 'photo-album' is updated. 
        /// The actual recording is started and stopped by setting Zapper property Record part.
        /// Is readonly, but can optionally be set in Control Panel. If the requested
        /// completely bufferless modes are requested (ie 'RealTimeHighNoDraining' and  
        /// 'RealTimeMediumNoDraining'), the actual mode will be readable in property ActualVideoRecordingMode
        /// from SDK 4.38 that is
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(46)
        ]
        public virtual Obnenex.RecordingModes VideoRecordingMode
        {
            get
            {
                // There is only a getter, so the recording mode cannot be changed through this
                // wrapper.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoRecordingMode", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.VideoRecordingMode;
            }
        }

        /// <summary>
        /// Number of seconds to record before record command is received. 
        /// Note: some renderers will trigger playback immediately.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(47)
        ]
        public virtual short PreCaptureBufferSize
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("PreCaptureBufferSize", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.PreCaptureBufferSize;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("PreCaptureBufferSize", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.PreCaptureBufferSize = value;
            }
        }

        /// <summary>
        /// Number appended the filename when appending sequence number 
        /// (SQFrame or SQPhoto auto-numbering). 
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(50)
        ]
        public virtual int FileIndexNumber
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("FileIndexNumber", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.FileIndexNumber;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("FileIndexNumber", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.FileIndexNumber = value;
            }
        }

        /// <summary>
        /// When this property is true, the current FileIndexNumber affects the setting of
        /// property SaveFrameFilename. The actual filename used is property ActualSaveFrameFilename.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(51)
        ]
        public virtual bool AutoNumberingEnable
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AutoNumberingEnable", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.AutoNumberingEnable;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AutoNumberingEnable", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.AutoNumberingEnable = value;
            }
        }

        /// <summary>
        /// writeonly. Property for setting a new filename for saving images.
        /// Setting SaveFrameFileName resets FileIndex to SaveIndex.
        /// NOTES: If property AutoNumberingEnable is true, the FileIndexNumber 
        /// is appended the filename.
        /// If filename does not end in '.bmp' or '.jpg' the file format is not known and an error is issued.
        /// If no path in supplied, the default save directory is assumed.
        /// Supported formats:-
        /// .bmp
        /// .jpg
        /// </summary>
        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(53)
        ]
        public virtual string SaveFrameFilename
        {
            // The property is write-only. It has no getter, so the current filename cannot be read
            // back through this wrapper.
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("SaveFrameFilename", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.SaveFrameFilename = value;
            }
        }

        /// <summary>
        ///  Set or retrieve string shown in top middle of video area.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(54)
        ]
        public virtual string OSDTopText
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDTopText", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.OSDTopText;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDTopText", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.OSDTopText = value;
            }
        }

        /// <summary>
        ///  Set or retrieve string shown in bottom middle of video area.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(55)
        ]
        public virtual string OSDBottomText
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDBottomText", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.OSDBottomText;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDBottomText", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.OSDBottomText = value;
            }
        }

        /// <summary>
        ///  True if alpha channel should be applied when drawing OSD graphics.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(57)
        ]
        public virtual bool OSDBitmapAlphaValueEnable
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDBitmapAlphaValueEnable", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.OSDBitmapAlphaValueEnable;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDBitmapAlphaValueEnable", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.OSDBitmapAlphaValueEnable = value;
            }
        }

        /// <summary>
        ///  True if a specific RGB value should be interpereted as transparent.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(58)
        ]
        public virtual bool OSDBitmapColorKeyEnable
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDBitmapColorKeyEnable", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.OSDBitmapColorKeyEnable;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDBitmapColorKeyEnable", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.OSDBitmapColorKeyEnable = value;
            }
        }

        /// <summary>
        ///  Set or retrieve alpha level (0-1).
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(59)
        ]
        public virtual float OSDBitmapAlphaValue
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDBitmapAlphaValue", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.OSDBitmapAlphaValue;
            }
            set
            {
                // Per the summary, the range is 0 to 1. The wrapper does not clamp the float.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDBitmapAlphaValue", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.OSDBitmapAlphaValue = value;
            }
        }

        /// <summary>
        ///  Set or retrieve RGB value to use for color keying.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(60)
        ]
        public virtual int OSDBitmapColorKey
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDBitmapColorKey", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.OSDBitmapColorKey;
            }
            set
            {
                // The int is forwarded as the RGB key without any conversion.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDBitmapColorKey", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.OSDBitmapColorKey = value;
            }
        }

        /// <summary>
        ///  Turn OSD on/off.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(62)
        ]
        public virtual bool EnableOSD
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("EnableOSD", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.EnableOSD;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("EnableOSD", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.EnableOSD = value;
            }
        }

        /// <summary>
        /// Returns the x-coordinate of the currently set center of the zoom.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(71)
        ]
        public virtual double CenterX
        {
            get
            {
                // This getter only reports the zoom centre. The centre is changed through
                // ZoomToRegion and ZoomToTruePixels.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("CenterX", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.CenterX;
            }
        }

        /// <summary>
        /// Returns the y-coordinate of the currently set center of the zoom.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(72)
        ]
        public virtual double CenterY
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("CenterY", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.CenterY;
            }
        }

        /// <summary>
        /// Returns the currently set zoom factor in the horizontal direction.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(73)
        ]
        public virtual double ZoomFactorX
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("ZoomFactorX", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.ZoomFactorX;
            }
        }

        /// <summary>
        /// Returns the currently set zoom factor in the vertical direction.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(74)
        ]
        public virtual double ZoomFactorY
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("ZoomFactorY", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.ZoomFactorY;
            }
        }

        /// <summary>
        /// This property can be used to set the stream control protocol (RSTP or ERSTP) to be used when starting the connection.
        /// By default and when the ERSTP maximum bit rate is zero (see MX_ERSTP_MAX_BIT_RATE) ERSTP is used.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(77)
        ]
        public virtual Obnenex.StreamControlProtocols StreamControlProtocol
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("StreamControlProtocol", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.StreamControlProtocol;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("StreamControlProtocol", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.StreamControlProtocol = value;
            }
        }

        /// <summary>
        /// SDK: "Interface IP address to use when receiving multicasted video." The following meaning 
        /// in the base class is silly to say the least:
        /// If an end-user has multiple IP interfaces, and a true multicast stream is set for this component, 
        /// it should to be able to set which interface it should receive messages from and deliver messages 
        /// to, respectively. This property controls which interface it should listen to for messages. 
        /// Valid values are:
        /// - a formatted string representation of an IP address;
        /// - the string '0.0.0.0', which means that the component bind the first inactive network interface 
        /// to  to use as multicast interface;
        /// - the string  'NONE', which  means that the component should not bind any interface at all. Use this to use the
        /// interface selection tables in the Windows Routing Table.
        /// The component was updated to support this feature from codebase 3.35, the 'NONE'
        /// value is allowed from codebase 3.37.
        /// The properties VideoMulticastInterfaceAddress / AudioMulticastInterfaceAddress comes to use 
        /// on hosts with multiple Ethernet cards. You can specify on which NIC you want to receive the incoming 
        /// streams.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(80)
        ]
        public virtual string VideoMulticastInterfaceAddress
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoMulticastInterfaceAddress", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.VideoMulticastInterfaceAddress;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("VideoMulticastInterfaceAddress", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.VideoMulticastInterfaceAddress = value;
            }
        }

        /// <summary>
        /// SDK: "Interface IP address to use when receiving multicasted audio." 
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(81)
        ]
        public virtual string AudioMulticastInterfaceAddress
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioMulticastInterfaceAddress", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.AudioMulticastInterfaceAddress;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AudioMulticastInterfaceAddress", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.AudioMulticastInterfaceAddress = value;
            }
        }

        /// <summary>
        /// Client RTSP connection auto-reconnect feature. If the RTSP connection to the video delivery platform
        /// is dropped and the flag is TRUE, a background feature tries to restore the stream automatically.
        ///</summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(82)
        ]
        public virtual bool EnableAutoReconnectRtsp
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("EnableAutoReconnectRtsp", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.EnableAutoReconnectRtsp;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("EnableAutoReconnectRtsp", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.EnableAutoReconnectRtsp = value;
            }
        }

        /// <summary>
        /// Upon a RTSP OpenStream, SQReceiver preloads the given graph to the requested target buffer size. 
        /// Most users wont need to change this value from its default at all, however if you experience frequent
        /// drops in the video and link lost events appear in the trace, you can increase this property
        /// with a small (less than 1 value is recommended).
        /// A value of 1.5, will give this SQReceiver instance a full second extra jitter protection thus minimizing playback interruptions causing rebufferings.
        /// Note: the property is also respected in a renewal during a stream session.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(91)
        ]
        public virtual float TargetBufferSize
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("TargetBufferSize", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.TargetBufferSize;
            }
            set
            {
                // Per the summary, this is also honoured when a stream session is renewed, not
                // only at open.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("TargetBufferSize", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.TargetBufferSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the audio device to be used.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(93)
        ]
        public virtual string DirectSoundDevice
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("DirectSoundDevice", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.DirectSoundDevice;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("DirectSoundDevice", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.DirectSoundDevice = value;
            }
        }

        /// <summary>
        /// User Interface hint. 
        /// </summary>
        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(94)
        ]
        public virtual Obnenex.DirectSoundDevices DirectSoundDevices
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("DirectSoundDevices", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.DirectSoundDevices;
            }
        }

        /// <summary>
        /// Gets or sets the font size of the current message shown in OSD area.
        /// </summary>
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            DispId(95)
        ]
        public virtual int OsdFontSize
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OsdFontSize", AxHost.ActiveXInvokeKind.PropertyGet);
                return this.ocx.OsdFontSize;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("OsdFontSize", AxHost.ActiveXInvokeKind.PropertySet);
                this.ocx.OsdFontSize = value;
            }
        }

        /// <summary>
        /// Removes image from OSD area.
        /// </summary>
        public virtual void OSDRemoveBitmap()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDRemoveBitmap", AxHost.ActiveXInvokeKind.MethodInvoke);
            this.ocx.OSDRemoveBitmap();
        }

        /// <summary>
        /// Set up and start playback immediately in one asynchronous call. Two-thread model. When either connection succeeds, an event OnAsyncJobFinished is fired. If timeout expires before both connections are established, another event will collect any left overs for you. Set timeout to 0 for blocking operation, then no background thread is used.
        /// </summary>
        public virtual IAsyncJobResult AsyncConnectByRTSP(RTSPConnectionParams videoParams /* [in] */, RTSPConnectionParams audioParams /* [in] */, int timeoutInMillisec /* [in] */)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("AsyncConnectByRTSP", AxHost.ActiveXInvokeKind.MethodInvoke);
            // A timeout of 0 makes the call blocking with no background thread, per the summary.
            // Otherwise completion is reported through OnAsyncJobFinished.
            IAsyncJobResult pRetVal = this.ocx.AsyncConnectByRTSP(videoParams, audioParams, timeoutInMillisec);
            return pRetVal;
        }

        /// <summary>
        /// Disconnect from server. Only RTSP connections. Two-thread model. When disconnect has completed an event OnAsyncJobFinished is fired. Timeout is 0 if used AsyncConnectByRTSP() with 0 specified as argument for timeoutInMillisec.
        /// </summary>
        public virtual IAsyncJobResult AsyncDisconnectByRTSP(int timeoutInMillisec /* [in] */)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("AsyncDisconnectByRTSP", AxHost.ActiveXInvokeKind.MethodInvoke);
            // Per the summary, use 0 here if the connect was made with a timeout of 0.
            IAsyncJobResult pRetVal = this.ocx.AsyncDisconnectByRTSP(timeoutInMillisec);
            return pRetVal;
        }

        /// <summary>
        /// Zooms the currently displayed part of the image to the region specified by the given parameters.
        /// Invoke this method after a connection have been established and before
        /// the rendering has stopped.
        /// Available From SDK codebase 5.0!
        /// </summary>
        public virtual void ZoomToRegion(double x1 /* [in] */, double y1 /* [in] */, double x2 /* [in] */, double y2 /* [in] */)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("ZoomToRegion", AxHost.ActiveXInvokeKind.MethodInvoke);
            // Per the summary, this is valid only between connection and the stop of rendering.
            // The coordinates are forwarded without checks.
            this.ocx.ZoomToRegion(x1, y1, x2, y2);
        }

        /// <summary>
        /// Restore zooming and panning to its default state showing the entire image.
        /// Invoke this method after a connection have been established and before
        /// the renderer is stopped.
        /// Available From SDK codebase 5.0!
        /// </summary>
        public virtual void ZoomToTruePixels()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("ZoomToTruePixels", AxHost.ActiveXInvokeKind.MethodInvoke);
            // This has the same timing precondition as ZoomToRegion: after connecting and before
            // the renderer stops.
            this.ocx.ZoomToTruePixels();
        }

        /// <summary>
        /// Fetch stream diagnostics from the receiver. But if your pipeline uses muxers with WM sink, this function will not return any values! Instead perform GetInfo on the WM sink.
        /// </summary>
        public virtual StreamDiagnostics StreamDiagnostics()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("StreamDiagnostics", AxHost.ActiveXInvokeKind.MethodInvoke);
            // Per the summary, this may return no values when the pipeline uses a WM sink muxer.
            Obnenex.StreamDiagnostics pRetVal = this.ocx.StreamDiagnostics();
            return pRetVal;
        }

        /// <summary>
        /// Fetch rendering information from the video or audio decoder.
        /// </summary>
        public virtual RenderDiagnostics RenderDiagnostics()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("RenderDiagnostics", AxHost.ActiveXInvokeKind.MethodInvoke);
            Obnenex.RenderDiagnostics pRetVal = this.ocx.RenderDiagnostics();
            return pRetVal;
        }

        /// <summary>
        /// Start playback. Start sending RTSP PLAY RTSP_METHOD. Only after PLAY response, the media starts flowing and all graphs are internally set to state running.
        /// Note: PAUSE is not supported within the SDK.
        /// </summary>
        public virtual void Start()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("Start", AxHost.ActiveXInvokeKind.MethodInvoke);
            // Per the summary, media flows only after the PLAY response, so the stream is not
            // running yet when this call returns.
            this.ocx.Start();
        }

        /// <summary>
        /// READ THIS! Stop graphs. Only when all graphs are stopped does your application have full control. Logically, you want to stop all graphs using this method when you are further dealing with the media streams, so that you will be informed by events when media stops to flow. When all graphs have stopped, the component is ready to receive another RTSP_METHOD_PLAY setup or other configuration changes.
        /// NOTE1:
        /// There are 4 different levels of 'Stop':
        /// Controls level of 'stop' that should be applied. 0 stop all ComponentKind, 1 stop video output only, 2 stop audio output only. v5.14 or later: 3 mute audio output only, 4 mute video ouput only.
        /// NOTE2:
        /// When stopping the renderer to avoid presentation, REMEMBER to stream MPEG4 AU NAL-"stop" message. If you dont instruct the media server to go IDLE, it will keep streaming video and you will have 'uncontrolled' lost packet indications on your media server admin GUI. So its important to tell the media server to stop streaming too. This is done by specifying Stop Flushing = false  while the media server is streaming. The MP4 AU NAL-stop is sent to the media server on your behalf.
        /// </summary>
        public virtual void Stop()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("Stop", AxHost.ActiveXInvokeKind.MethodInvoke);
            // Per the summary, the component is ready for another PLAY setup or configuration
            // change only once all graphs have stopped.
            this.ocx.Stop();
        }

        /// <summary>
        /// Start recording or stop recording. The graph type should be set prior to stop/start.
        /// </summary>
        public virtual void StartVideoRecording(string filename /* [in] */, bool preCapture /* [in] */)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("StartVideoRecording", AxHost.ActiveXInvokeKind.MethodInvoke);
            // Per the summary, the graph type should be set before recording starts or stops.
            this.ocx.StartVideoRecording(filename, preCapture);
        }

        ///<summary>
        /// SDK: "Stops video recording to a mixed AV MP4 or a video-only MP4 file on a Client."
        ///</summary>        
        public virtual void StopVideoRecording()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("StopVideoRecording", AxHost.ActiveXInvokeKind.MethodInvoke);
            this.ocx.StopVideoRecording();
        }

        /// <summary>
        /// NOTE: reality is that two threads are involved in this operation. See the 'Autonumbering feature' for further comments.
        /// Save frame in the buffered image of the rendered video. To use this feature, you should note the recommended buffer size (by default saved quality) which is set to approx 5.0 to avoid drops.
        /// </summary>
        public virtual void SaveFrame()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("SaveFrame", AxHost.ActiveXInvokeKind.MethodInvoke);
            // Per the summary, the save involves two threads, so the file may not exist yet when
            // this call returns.
            this.ocx.SaveFrame();
        }

        /// <summary>
        /// Load JPG/BMP image to the OSD plane of this AVReceiver instance.
        /// </summary>
        public virtual void OSDLoadBitmap(string filename /* [in] */)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("OSDLoadBitmap", AxHost.ActiveXInvokeKind.MethodInvoke);
            // Per the summary, only JPG and BMP images are expected. The filename is passed
            // through unchanged.
            this.ocx.OSDLoadBitmap(filename);
        }

        /// <summary>
        /// Create an eventlink from the client to a sinc that implements eventink interface if exists
        /// </summary>
        protected override void CreateSink()
        {
            // AxHost calls this after AttachInterfaces, so ocx is expected to be set by the time
            // the cookie is created here.
            try
            {
                // The multicaster has to exist before the cookie is made, because the connection
                // point is given this exact object as the sink for _IAudioVideoReceiverEvents.
                eventMulticaster = new AxAudioVideoReceiverEventMulticaster(this);
                cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(Obnenex._IAudioVideoReceiverEvents));
            }
            catch (Exception e)
            {
                // Any failure is only reported through Debug.Fail. Release builds carry on with no
                // event link, so none of the On* events below will fire.
                Debug.Fail("Unable to create eventlink: " + e.ToString());
            }
        }

        /// <summary>
        /// tear down sink for eventlink
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                // Disconnecting the cookie stops the control from calling into the multicaster
                // after the sink is detached.
                cookie.Disconnect();
            }
            catch (Exception e)
            {
                // As in CreateSink, errors are only surfaced in debug builds.
                Debug.Fail("Unable to detach events: " + e.ToString());
            }
        }


        /// <summary>
        /// callback for the AxHost class. Used to identify specific com interfaces.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                // GetOcx returns the hosted COM object. The cast fails if that object does not
                // implement IAudioVideoReceiver.
                ocx = (IAudioVideoReceiver)GetOcx();
            }
            catch (Exception e)
            {
                // If the cast fails, ocx stays null, and every later member access throws
                // InvalidActiveXStateException.
                Debug.Fail("Unable to create interface: " + e.ToString());
            }
        }

        /// <summary>
        /// Raises the OnVideoLinkLost event
        /// </summary>
        internal void RaiseOnOnVideoLinkLost(object sender, _IAudioVideoReceiverEvents_OnVideoLinkLostEvent e)
        {
            // The null check means events with no subscribers are dropped without error. The
            // sender passed in is forwarded unchanged rather than replaced with this control.
            if (OnVideoLinkLost != null)
                OnVideoLinkLost(sender, e);
        }

        /// <summary>
        /// Raises the OnVideoStreamStateChanged event
        /// </summary>
        internal void RaiseOnOnVideoStreamStateChanged(object sender, _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEvent e)
        {
            if (OnVideoStreamStateChanged != null)
                OnVideoStreamStateChanged(sender, e);
        }

        /// <summary>
        /// Raises the OnNoVideo event
        /// </summary>
        internal void RaiseOnOnNoVideo(object sender, _IAudioVideoReceiverEvents_OnNoVideoEvent e)
        {
            if (OnNoVideo != null)
                OnNoVideo(sender, e);
        }

        /// <summary>
        /// Raises the OnAudioLinkLost event
        /// </summary>
        internal void RaiseOnOnAudioLinkLost(object sender, _IAudioVideoReceiverEvents_OnAudioLinkLostEvent e)
        {
            if (OnAudioLinkLost != null)
                OnAudioLinkLost(sender, e);
        }

        /// <summary>
        /// Raises the OnAudioStreamStateChanged event
        /// </summary>
        internal void RaiseOnOnAudioStreamStateChanged(object sender, _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEvent e)
        {
            if (OnAudioStreamStateChanged != null)
                OnAudioStreamStateChanged(sender, e);
        }

        /// <summary>
        /// Raises the OnNoAudio event
        /// </summary>
        internal void RaiseOnOnNoAudio(object sender, _IAudioVideoReceiverEvents_OnNoAudioEvent e)
        {
            if (OnNoAudio != null)
                OnNoAudio(sender, e);
        }

        /// <summary>
        /// Raises the OnClick event
        /// </summary>
        internal void RaiseOnOnClick(object sender, System.EventArgs e)
        {
            // Click is exposed as OnClick with plain EventArgs. It is forwarded from the control's
            // event, not from the WinForms Click.
            if (OnClick != null)
                OnClick(sender, e);
        }

        /// <summary>
        /// Raises the OnDoubleClick event
        /// </summary>
        internal void RaiseOnOnDoubleClick(object sender, System.EventArgs e)
        {
            if (OnDoubleClick != null)
                OnDoubleClick(sender, e);
        }

        /// <summary>
        /// Raises the OnMouseUp event
        /// </summary>
        internal void RaiseOnOnMouseUp(object sender, _IAudioVideoReceiverEvents_OnMouseUpEvent e)
        {
            if (OnMouseUp != null)
                OnMouseUp(sender, e);
        }

        /// <summary>
        /// Raises the OnMouseDown event
        /// </summary>
        internal void RaiseOnOnMouseDown(object sender, _IAudioVideoReceiverEvents_OnMouseDownEvent e)
        {
            if (OnMouseDown != null)
                OnMouseDown(sender, e);
        }

        /// <summary>
        /// Raises the OnMouseMove event
        /// </summary>
        internal void RaiseOnOnMouseMove(object sender, _IAudioVideoReceiverEvents_OnMouseMoveEvent e)
        {
            if (OnMouseMove != null)
                OnMouseMove(sender, e);
        }

        /// <summary>
        /// Raises the OnMouseWheel event
        /// </summary>
        internal void RaiseOnOnMouseWheel(object sender, _IAudioVideoReceiverEvents_OnMouseWheelEvent e)
        {
            if (OnMouseWheel != null)
                OnMouseWheel(sender, e);
        }

        /// <summary>
        /// Raises the OnAsyncJobFinished event
        /// </summary>
        internal void RaiseOnOnAsyncJobFinished(object sender, _IAudioVideoReceiverEvents_OnAsyncJobFinishedEvent e)
        {
            // This is the completion signal for AsyncConnectByRTSP and AsyncDisconnectByRTSP when
            // they are called with a non-zero timeout.
            if (OnAsyncJobFinished != null)
                OnAsyncJobFinished(sender, e);
        }

        /// <summary>
        /// Raises the OnFirstFrameRendered event
        /// </summary>
        internal void RaiseOnOnFirstFrameRendered(object sender, System.EventArgs e)
        {
            // Per the event's summary, this fires only after an RTSP OpenStream succeeds and the
            // first decoded frame reaches the graphics device.
            if (OnFirstFrameRendered != null)
                OnFirstFrameRendered(sender, e);
        }

        /// <summary>
        /// Raises the OnVideoDecodingFailed event
        /// </summary>
        internal void RaiseOnOnVideoDecodingFailed(object sender, System.EventArgs e)
        {
            if (OnVideoDecodingFailed != null)
                OnVideoDecodingFailed(sender, e);
        }

        /// <summary>
        /// Raises the OnUnexpectedPayloadTypeReceived event
        /// </summary>
        internal void RaiseOnOnUnexpectedPayloadTypeReceived(object sender, _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEvent e)
        {
            if (OnUnexpectedPayloadTypeReceived != null)
                OnUnexpectedPayloadTypeReceived(sender, e);
        }

        /// <summary>
        /// Raises the OnPacketLost event
        /// </summary>
        internal void RaiseOnOnPacketLost(object sender, _IAudioVideoReceiverEvents_OnPacketLostEvent e)
        {
            if (OnPacketLost != null)
                OnPacketLost(sender, e);
        }
    }
}
