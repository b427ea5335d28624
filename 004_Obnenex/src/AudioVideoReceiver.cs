using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Obnenex {
	// Summary:
	//     The different stream control protocols
	[Guid("B01039E4-AE09-43A0-8CD1-53920C67BF65")]
	public enum StreamControlProtocols {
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
	//     De-interlacer modes
	[Guid("2E08D6A2-66C3-4AE2-84F8-48C68EE5795F")]
	public enum VideoDeInterlaceMode {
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
	[Guid("FBFE5E9F-D373-4DCE-82BB-B9265A0B9565")]
	public enum DecodingModes {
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
	//     Aspect ratios
	[Guid("080D8B82-9518-4862-AC0A-BDE23F89A2BF")]
	public enum AspectRatios {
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
	//     Scaling modes control the vertical centering of the picture when the video
	//     is resized (i.e. if VideoDeInterlaceMode = vdimDropField and decodingMode =
	//     dmHighQuality)
	[Guid("769B2BA6-263B-49A3-BD09-429E10A55AEC")]
	public enum ScalingModes {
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
	[Guid("01264D23-24E3-4DDE-A9E5-214FADEB8F32")]
	public enum VideoMediaSubTypes {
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
	[Guid("AD5542E7-671F-46DE-8C23-52D180650EA1")]
	public enum AudioMediaSubTypes {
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
	//     Proxy for class AudioVideoReceiver
	[ComImport]
	[Guid("F543B75E-5784-42B5-9213-11D84BA7D626")]
	[TypeLibType((Int16)(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl))]
	[ClassInterface((Int16)0)]
	[ComSourceInterfaces("Obnenex._IAudioVideoReceiverEvents\0\0")]
	public class AudioVideoReceiverClass : IAudioVideoReceiver, AudioVideoReceiver, _IAudioVideoReceiverEvents_Event { 
		// Summary:
		//     Start Video and Audio
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Start();
		//
		// Summary:
		//     Stop Video and Audio
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Stop();
		//
		// Summary:
		//     Start recording the video stream to the specified target file. Output
		//     file will contain an elementary video stream with no audio. Filename
		//     can contain channel number with $D, for example "c:\videorecording-$D.dat"
		//
		// Parameters:
		//   Filename:
		//
		//   PreCapture:
		//     boolean - Determines whetter video recording has precapture multiplex (N
		//     sec buffer in the recording) RecordingModes
		[DispId(48)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void StartVideoRecording([In][MarshalAs(UnmanagedType.BStr)] string Filename, [In] bool PreCapture);
		//
		// Summary:
		//     Stop video recordingRecordingModes
		[DispId(49)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void StopVideoRecording();
		//
		// Summary:
		//     Save current frame to file.
		[DispId(52)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SaveFrame();
		//
		// Summary:
		//     Load an OSD bitmap from file OSD can ONLY be inserted, when video
		//     codec is MPEG-4. OSD can be loaded before or during video running.
		//     Usage: AudioVideoReceiver1.OSDLoadBitmap "test.bmp" Visible bitmap
		//     color is defined as 0xFE00FE in the bitmap. OSD can be removed by
		//     calling OSDRemoveBitmap()
		//
		// Parameters:
		//   Filename:
		[DispId(56)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void OSDLoadBitmap([In][MarshalAs(UnmanagedType.BStr)] string Filename);
		//
		// Summary:
		//     Remove a bitmap off from display
		[DispId(61)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void OSDRemoveBitmap();
		//
		// Summary:
		//     Accepting an IAsyncJobResult object that is exposed to the EventParameters
		//     in OnAsyncJobFinished Event
		//
		// Parameters:
		//   videoParams:
		//     set to null if sending audio-only
		//
		//   audioParams:
		//     set to null if sending video-only
		//
		//   timeoutInMillisec:
		//
		// Returns:
		//     IAsyncJobResult
		[DispId(67)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern IAsyncJobResult AsyncConnectByRTSP([In][MarshalAs(UnmanagedType.Interface)] RTSPConnectionParams videoParams, [In][MarshalAs(UnmanagedType.Interface)] RTSPConnectionParams audioParams, [In] int timeoutInMillisec);
		//
		// Summary:
		//     Accepting an IAsyncJobResult object that is exposed to the EventParameters
		//     in OnAsyncJobFinished Event
		//
		// Parameters:
		//   timeoutInMillisec:
		//
		// Returns:
		//     IAsyncJobResult
		[DispId(68)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern IAsyncJobResult AsyncDisconnectByRTSP([In] int timeoutInMillisec);
		//
		// Summary:
		//     Zoom to specified region with corner coordinates x1,y1 and x2,y2
		//     percentages of original image defined in the ranges 0.0 ≤ x1,y1,x2,y2
		//     ≤ 1.0 coordinates that are out of bounds will be ignored.
		//
		// Parameters:
		//   x1:
		//
		//   y1:
		//
		//   x2:
		//
		//   y2:
		[DispId(69)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void ZoomToRegion([In] double x1, [In] double y1, [In] double x2, [In] double y2);
		//
		// Summary:
		//     Zoom to native resolution
		[DispId(70)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void ZoomToTruePixels();
		//
		// Summary:
		//     Stream Diagnostic Method
		//
		// Returns:
		//     StreamDiagnostics
		[DispId(89)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern StreamDiagnostics StreamDiagnostics();
		//
		// Summary:
		//     Render Diagnostics
		//
		// Returns:
		//     RenderDiagnostics
		[DispId(92)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern RenderDiagnostics RenderDiagnostics();
	}
}
