using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
namespace Obnenex {
	// Summary:
	//     Stream states
	public enum __MIDL___MIDL_itf_obnenex_controls_0000_0000_0001 {
		// Summary:
		//     No stream
		rxsIdle = 0,
		//
		// Summary:
		//     Link lost
		rxsTimeout = 1,
		//
		// Summary:
		//     Link Ok
		rxsOk = 2,
	}
	// Summary:
	//     Aspect ratios
	public enum __MIDL___MIDL_itf_obnenex_controls_0000_0000_0004 {
		// Summary:
		//     Automatic aspect ratio correction for MPEG
		ratioAutoMPEG = 0,
		//
		// Summary:
		//     Stretch to fill (don't keep aspect ratio)
		ratioStretch = 1,
		//
		// Summary:
		//     1:1 pixel mode
		ratioSquare = 2,
		//
		// Summary:
		//     4:3 mode
		ratio4x3 = 3,
		//
		// Summary:
		//     16:9 mode
		ratio16x9 = 4,
	}
	// Summary:
	//     De-interlacer modes
	public enum __MIDL___MIDL_itf_obnenex_controls_0000_0000_0002 {
		// Summary:
		//     No de-interlacing
		vdimNone = 0,
		//
		// Summary:
		//     Use bob de-interlacing
		vdimBob = 1,
		//
		// Summary:
		//     Use weave de-interlacing (not recommended)
		vdimWeave = 2,
		//
		// Summary:
		//     Use software Automatic de-interlacing
		vdimAuto = 3,
		//
		// Summary:
		//     Drop one field from video input (as you would for HDMI->SD scaling)
		vdimDropField = 4,
		//
		// Summary:
		//     Synonym for vdimAuto
		vdimSoftware = 5,
	}
	// Summary:
	//     The different decoding modes
	public enum __MIDL___MIDL_itf_obnenex_controls_0000_0000_0003 {
		// Summary:
		//     Low latency decoding mode
		dmLowLatency = 0,
		//
		// Summary:
		//     Normal decoding mode
		dmNormal = 1,
		//
		// Summary:
		//     High quality decoding mode
		dmHighQuality = 2,
		//
		// Summary:
		//     Custom decoding mode (see the DecodingOptions property)
		dmCustom = 3,
	}
	// Summary:
	//     Scaling modes control the vertical centering of the picture when the video
	//     is resized (i.e. if VideoDeInterlaceMode = vdimDropField and decodingMode =
	//     dmHighQuality)
	public enum __MIDL___MIDL_itf_obnenex_controls_0000_0000_0005 {
		// Summary:
		//     When aspect ratio is adjusted picture will be fully visible If there are
		//     black bars on the top and bottom of the picture this means that the
		//     picture is full width and the centered vertically. This mode is also called
		//     letterboxing. Similarly, if there are black bars on the left and right of
		//     the picture it means that the picture is full height but centered
		//     horizontally. This mode is also called pillarboxing.
		scaleFillInside = 0,
		//
		// Summary:
		//     When aspect ratio is adjusted the picture will fill out the screen in the
		//     smallest dimension While full height and full width is not guaranteed,
		//     height or width (whichever fills the screen first) is visible. If aspect
		//     ratio is not adjusted and the source aspect ratio is different from the screen
		//     aspect ratio, the display device will still fill out the screen but some
		//     lines or columns may be discarded.
		scaleFillOutside = 1,
		//
		// Summary:
		//     When aspect ratio is adjusted height is adjusted to fit the screen in the
		//     larger dimension Full width is guaranteed but part of the picture may not
		//     be visible. If aspect ratio is not adjusted, picture width is guaranteed
		//     and the display will try to adjust height, resulting in squeezed pictures.
		scaleFillHorizontally = 2,
		//
		// Summary:
		//     When aspect ratio is adjusted width is adjusted to fit the screen in the
		//     larger direction Full height is guaranteed but part of the picture may not
		//     be visible. If aspect ratio is not adjusted, picture height is guaranteed
		//     and the display will try to adjust width, resulting in squeezed pictures.
		scaleFillVertically = 3,
		//
		// Summary:
		//     No adjustment is performed. (Undefined behaviour).
		scaleOriginal = 4,
	}
	// Summary:
	//     The different media subtypes
	public enum __MIDL___MIDL_itf_obnenex_controls_0000_0000_0006 {
		// Summary:
		//     MPEG-2 (Transport stream)
		mediaTypeMPEG2 = 0,
		//
		// Summary:
		//     MPEG-4 (Elementary stream)
		mediaTypeMPEG4 = 1,
		//
		// Summary:
		//     Motion JPEG (Elementary stream)
		mediaTypeMJPEG = 2,
		//
		// Summary:
		//     H264 (Elementary stream)
		mediaTypeH264 = 3,
		//
		// Summary:
		//     MPEG-2 (Elementary stream)
		mediaTypeMPEG2_ES = 4,
	}
	// Summary:
	//     The available audio media subtypes
	public enum __MIDL___MIDL_itf_obnenex_controls_0000_0000_0007 {
		// Summary:
		//     PCM-16
		audioMediaTypePCM = 0,
		//
		// Summary:
		//     A-law
		audioMediaTypeALaw = 1,
		//
		// Summary:
		//     µ-law
		audioMediaTypeULaw = 2,
		//
		// Summary:
		//     PCM-24
		audioMediaTypePCM_L24 = 3,
	}
	// Summary:
	//     The different stream control protocols
	public enum __MIDL___MIDL_itf_obnenex_controls_0000_0000_0008 {
		// Summary:
		//     No control
		controlNone = 0,
		//
		// Summary:
		//     Flood guard control. (Auto sends a burst of six images after 7 seconds)
		controlFloodGuard = 1,
		//
		// Summary:
		//     RTP Control Protocol (the default RTCP port range is 40500-41000)
		controlRTCP = 2,
		//
		// Summary:
		//     Automatically choose the first valid alternative in order: RTCP, Floodguard, None
		controlAuto = 3,
	}
	// Summary:
	//     Event interface of the AudioVideoReceiver Activex Control (not exposed by
	//     the actual controls)
	[Guid("E5C31B21-9D32-44BD-A401-F06A590297DA")]
	[TypeLibType((Int16)(TypeLibTypeFlags.FDispatchable))]
	[InterfaceType((Int16)(ComInterfaceType.InterfaceIsIDispatch))]
	[ComImport]
	public interface _IAudioVideoReceiverEvents { 
		// Summary:
		//     Receiver's video link has timed out.
		//
		// Parameters:
		//   linkLost:
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnVideoLinkLost([In] bool linkLost);
		//
		// Summary:
		//     Video stream state changed
		//
		// Parameters:
		//   State:
		//     RxStreamState
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnVideoStreamStateChanged([In][ComAliasName("Obnenex.RxStreamState")] RxStreamState State);
		//
		// Summary:
		//     VideoMediaType does not contain a video stream
		//
		// Parameters:
		//   noVideo:
		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnNoVideo([In] bool noVideo);
		//
		// Summary:
		//     Receiver's audio link has timed out.
		//
		// Parameters:
		//   linkLost:
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnAudioLinkLost([In] bool linkLost);
		//
		// Summary:
		//     Audio stream state changed
		//
		// Parameters:
		//   State:
		//     RxStreamState
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnAudioStreamStateChanged([In][ComAliasName("Obnenex.RxStreamState")] RxStreamState State);
		//
		// Summary:
		//     AudioMediaType does not contain an audio stream
		//
		// Parameters:
		//   noAudio:
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnNoAudio([In] bool noAudio);
		//
		// Summary:
		//     User clicked left mouse button
		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnClick();
		//
		// Summary:
		//     User double clicked left mouse button
		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnDoubleClick();
		//
		// Summary:
		//     User released a button pressed with MouseDown
		//
		// Parameters:
		//   flags:
		//
		//   x:
		//
		//   y:
		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnMouseUp([In] int flags, [In] float x, [In] float y);
		//
		// Summary:
		//     User pressed a mouse button down
		//
		// Parameters:
		//   flags:
		//
		//   x:
		//
		//   y:
		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnMouseDown([In] int flags, [In] float x, [In] float y);
		//
		// Summary:
		//     User moved the mouse cursor inside the control
		//
		// Parameters:
		//   flags:
		//
		//   x:
		//
		//   y:
		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnMouseMove([In] int flags, [In] float x, [In] float y);
		//
		// Summary:
		//     User rotated the mouse wheel.
		//
		// Parameters:
		//   zDelta:
		[DispId(12)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnMouseWheel([In] int zDelta);
		//
		// Summary:
		//     Occurs when an asynchronous job finished
		//
		// Parameters:
		//   AsyncJobResult:
		//     IAsyncJobResult
		[DispId(13)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnAsyncJobFinished([In][MarshalAs(UnmanagedType.Interface)] IAsyncJobResult AsyncJobResult);
		//
		// Summary:
		//     This event is called when the FirstFrameRendered event is fired for the first
		//     time.
		[DispId(14)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnFirstFrameRendered();
		//
		// Summary:
		//     This event is called when the decoding has failed into bad quality video.
		[DispId(15)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnVideoDecodingFailed();
		//
		// Summary:
		//     Called when an unexpected payload type was received.
		//
		// Parameters:
		//   received:
		//
		//   expected:
		[DispId(16)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnUnexpectedPayloadTypeReceived([In] int received, [In] int expected);
		//
		// Summary:
		//     This event is called when packet loss occurred
		//
		// Parameters:
		//   packetDiagnostics:
		//     StreamDiagnostics
		[DispId(17)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnPacketLost([In][MarshalAs(UnmanagedType.Interface)] StreamDiagnostics packetDiagnostics);
	}
	/// <summary>
	/// Raised with the same IAsyncJobResult that AsyncConnectByRTSP or AsyncDisconnectByRTSP
	/// returned, so a handler can match the finished job to its caller; ComVisible false keeps
	/// these handler delegates out of the exported type library.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     Occurs when an asynchronous job finished
	//  AsyncJobResult: [in] IAsyncJobResult 
	public delegate void _IAudioVideoReceiverEvents_OnAsyncJobFinishedEventHandler([In][MarshalAs(UnmanagedType.Interface)] IAsyncJobResult AsyncJobResult);
	/// <summary>
	/// The flag carries the link state itself, so a handler should read linkLost rather than assume
	/// that every call reports a loss.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     Receiver's audio link has timed out.
	//  linkLost: [in] VARIANT_BOOL 
	public delegate void _IAudioVideoReceiverEvents_OnAudioLinkLostEventHandler([In] bool linkLost);
	/// <summary>
	/// State takes only the RxStreamState values; rxsTimeout means the link was lost and rxsOk
	/// means it is back, so a handler can use the pair to track recovery.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     Audio stream state changed
	//  State: [in] RxStreamState 
	public delegate void _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEventHandler([In][ComAliasName("Obnenex.RxStreamState")] RxStreamState State);
	/// <summary>
	/// Takes no arguments, so a handler that needs the click position must capture it from
	/// OnMouseDown or OnMouseUp.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     User clicked left mouse button
	public delegate void _IAudioVideoReceiverEvents_OnClickEventHandler();
	/// <summary>
	/// A double click may come on top of the single click event, so a handler that acts on both
	/// should tell them apart.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     User double clicked left mouse button
	public delegate void _IAudioVideoReceiverEvents_OnDoubleClickEventHandler();
	/// <summary>
	/// Fires once per stream, when the first frame is rendered, which makes it the point at which
	/// frame grabs and render diagnostics can first return picture data.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     This event is called when the FirstFrameRendered event is fired for the first
	//     time.
	public delegate void _IAudioVideoReceiverEvents_OnFirstFrameRenderedEventHandler();
	/// <summary>
	/// x and y are floats in the control's coordinate space, and flags carries the button and key
	/// state as an int passed through from the control unchanged.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     User pressed a mouse button down
	//  flags: [in] int 
	//   x: [in] real 
	//   y: [in] real 
	public delegate void _IAudioVideoReceiverEvents_OnMouseDownEventHandler([In] int flags, [In] float x, [In] float y);
	/// <summary>
	/// Can fire at a high rate while the cursor moves, so a handler should return quickly to avoid
	/// holding up the control's event delivery.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     User moved the mouse cursor inside the control
	//  flags: [in] int 
	//   x: [in] real 
	//   y: [in] real 
	public delegate void _IAudioVideoReceiverEvents_OnMouseMoveEventHandler([In] int flags, [In] float x, [In] float y);
	/// <summary>
	/// Pairs with OnMouseDown; the flags and coordinates use the same meaning, so a drag can be
	/// measured as the difference between the down and up positions.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     User released a button pressed with MouseDown
	//  flags: [in] int 
	//   x: [in] real 
	//   y: [in] real 
	public delegate void _IAudioVideoReceiverEvents_OnMouseUpEventHandler([In] int flags, [In] float x, [In] float y);
	/// <summary>
	/// zDelta is signed, and its sign gives the direction of the wheel turn; a handler should add
	/// up the deltas rather than treat each call as a single step.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     User rotated the mouse wheel.
	//  zDelta: [in] int 
	public delegate void _IAudioVideoReceiverEvents_OnMouseWheelEventHandler([In] int zDelta);
	/// <summary>
	/// The flag says whether AudioMediaType lacks an audio stream, so the same event can report
	/// that the condition has ended when the flag is false.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     AudioMediaType does not contain an audio stream
	//  noAudio: [in] VARIANT_BOOL 
	public delegate void _IAudioVideoReceiverEvents_OnNoAudioEventHandler([In] bool noAudio);
	/// <summary>
	/// The flag says whether VideoMediaType lacks a video stream, so the same event can report that
	/// the condition has ended when the flag is false.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     VideoMediaType does not contain a video stream
	//  noVideo: [in] VARIANT_BOOL 
	public delegate void _IAudioVideoReceiverEvents_OnNoVideoEventHandler([In] bool noVideo);
	/// <summary>
	/// The StreamDiagnostics object is supplied by the control at the moment of loss; a handler
	/// should read what it needs during the call rather than keep the object for later.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     This event is called when packet loss occurred
	//  packetDiagnostics: [in] StreamDiagnostics 
	public delegate void _IAudioVideoReceiverEvents_OnPacketLostEventHandler([In][MarshalAs(UnmanagedType.Interface)] StreamDiagnostics packetDiagnostics);
	/// <summary>
	/// Both values are the RTP payload type numbers, the one that arrived and the one configured,
	/// passed as plain ints; comparing them shows which payload type setting does not match.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     Called when an unexpected payload type was received.
	//  received: [in] int 
	//   expected: [in] int 
	public delegate void _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEventHandler([In] int received, [In] int expected);
	/// <summary>
	/// Reports bad decoded output rather than a lost link, so the stream can still be in the rxsOk
	/// state while this event fires.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     This event is called when the decoding has failed into bad quality video.
	public delegate void _IAudioVideoReceiverEvents_OnVideoDecodingFailedEventHandler();
	/// <summary>
	/// The flag carries the link state itself, mirroring OnAudioLinkLost for the video link, so a
	/// handler should read linkLost rather than assume every call reports a loss.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     Receiver's video link has timed out.
	//  linkLost: [in] VARIANT_BOOL 
	public delegate void _IAudioVideoReceiverEvents_OnVideoLinkLostEventHandler([In] bool linkLost);
	/// <summary>
	/// Uses the same RxStreamState values as the audio event; the video and audio states are
	/// reported on their own, so one can be rxsOk while the other is rxsTimeout.
	/// </summary>
	[ComVisible(false)]
	// Summary:
	//     Video stream state changed
	//  State: [in] RxStreamState 
	public delegate void _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEventHandler([In][ComAliasName("Obnenex.RxStreamState")] RxStreamState State);
}
