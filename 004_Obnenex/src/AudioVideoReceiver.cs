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
		//
		// Summary:
		//     Names the viewer uses for the same values
		MPEG4 = ratioAutoMPEG,
		Stretch = ratioStretch,
		AspectRatio_AsInputStretch = ratioStretch,
		Obnenex_Square = ratioSquare,
		Obnenex_43 = ratio4x3,
		Obnenex_169 = ratio16x9,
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
		//
		// Summary:
		//     Name the viewer uses: with AspectRatio_AsInputStretch (ratioStretch) the whole
		//     picture is kept visible and stretched to the window
		ScalingMode_Stretched = scaleFillInside,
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
		//     Controls output of video from the media stream
		[DispId(10)]
		public virtual extern bool VideoEnable {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(10)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(10)] set;
		}
		//
		// Summary:
		//     Video port this receiver will listen to (-1: any)
		[DispId(11)]
		public virtual extern int VideoSourcePort {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(11)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(11)] set;
		}
		//
		// Summary:
		//     Source of the video feed
		[DispId(12)]
		public virtual extern string VideoSourceIPAddress {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(12)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(12)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     Time-To-Live of multicasted video packets
		[DispId(13)]
		public virtual extern int VideoMulticastTTL {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(13)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(13)] set;
		}
		//
		// Summary:
		//     Time-To-Live of video packets unicast from the partner
		[DispId(14)]
		public virtual extern int VideoUnicastTTL {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(14)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(14)] set;
		}
		//
		// Summary:
		//     Controls output of audio from the media stream
		[DispId(15)]
		public virtual extern bool AudioEnable {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(15)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(15)] set;
		}
		//
		// Summary:
		//     Audio port this receiver will listen to (-1: any)
		[DispId(16)]
		public virtual extern int AudioSourcePort {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(16)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(16)] set;
		}
		//
		// Summary:
		//     Source of the audio feed
		[DispId(17)]
		public virtual extern string AudioSourceIPAddress {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(17)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(17)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     Time-To-Live of multicasted audio packets
		[DispId(18)]
		public virtual extern int AudioMulticastTTL {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(18)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(18)] set;
		}
		//
		// Summary:
		//     Time-To-Live of audio packets unicast from the partner
		[DispId(19)]
		public virtual extern int AudioUnicastTTL {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(19)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(19)] set;
		}
		//
		// Summary:
		//     Requested video graph (0: default graph)
		[DispId(20)]
		public virtual extern int VideoGraphNumber {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(20)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(20)] set;
		}
		//
		// Summary:
		//     Video graph in use (read-only)
		[DispId(21)]
		public virtual extern int VideoActualGraphNumber {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(21)] get;
		}
		//
		// Summary:
		//     Current video stream state (read-only)
		[DispId(22)]
		public virtual extern RxStreamState StreamStateVideo {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(22)] get;
		}
		//
		// Summary:
		//     TRUE if the link to the video source has been lost (read-only)
		[DispId(23)]
		public virtual extern bool StateLinkLostVideo {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(23)] get;
		}
		//
		// Summary:
		//     TRUE if no video has been detected (read-only)
		[DispId(24)]
		public virtual extern bool StateNoVideo {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(24)] get;
		}
		//
		// Summary:
		//     Current audio stream state (read-only)
		[DispId(25)]
		public virtual extern RxStreamState StreamStateAudio {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(25)] get;
		}
		//
		// Summary:
		//     TRUE if the link to the audio source has been lost (read-only)
		[DispId(26)]
		public virtual extern bool StateLinkLostAudio {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(26)] get;
		}
		//
		// Summary:
		//     Video media subtype as used in RTP setup
		[DispId(27)]
		public virtual extern VideoMediaSubTypes VideoMediaSubType {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(27)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(27)] set;
		}
		//
		// Summary:
		//     Available RTP video media subtypes (read-only)
		[DispId(28)]
		public virtual extern IMediaSubTypes SupportedVideoMediaSubTypes {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(28)][return: MarshalAs(UnmanagedType.Interface)] get;
		}
		//
		// Summary:
		//     TRUE if no audio has been detected (read-only)
		[DispId(29)]
		public virtual extern bool StateNoAudio {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(29)] get;
		}
		//
		// Summary:
		//     Pixels to crop along each edge of the image before rendering
		[DispId(30)]
		public virtual extern short Overscan {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(30)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(30)] set;
		}
		//
		// Summary:
		//     Pixels to crop along the left and right edge of the image
		[DispId(31)]
		public virtual extern int ShiftHorizontal {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(31)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(31)] set;
		}
		//
		// Summary:
		//     Pixels to crop along the top and bottom edge of the image
		[DispId(32)]
		public virtual extern int ShiftVertical {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(32)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(32)] set;
		}
		//
		// Summary:
		//     De-interlacer mode
		[DispId(33)]
		public virtual extern VideoDeInterlaceMode DeinterlacingMode {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(33)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(33)] set;
		}
		//
		// Summary:
		//     Aspect ratio correction
		[DispId(34)]
		public virtual extern AspectRatios AspectRatio {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(34)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(34)] set;
		}
		//
		// Summary:
		//     Scaling mode
		[DispId(35)]
		public virtual extern ScalingModes ScalingMode {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(35)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(35)] set;
		}
		//
		// Summary:
		//     Level of decoder load reduction when CPU is insufficient
		[DispId(36)]
		public virtual extern int LoadReductionPriority {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(36)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(36)] set;
		}
		//
		// Summary:
		//     Show image at all
		[DispId(37)]
		public virtual extern bool DisplayVisible {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(37)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(37)] set;
		}
		//
		// Summary:
		//     Receive every n-th I frame only
		[DispId(38)]
		public virtual extern short IFrameRateDivider {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(38)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(38)] set;
		}
		//
		// Summary:
		//     Decoding mode
		[DispId(39)]
		public virtual extern DecodingModes VideoDecodingMode {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(39)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(39)] set;
		}
		//
		// Summary:
		//     Play the live layer of an H264 stream only
		[DispId(40)]
		public virtual extern bool VideoDisableDecoding {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(40)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(40)] set;
		}
		//
		// Summary:
		//     Disables over-sampling over the top/bottom edges
		[DispId(41)]
		public virtual extern bool EnableBranding {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(41)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(41)] set;
		}
		//
		// Summary:
		//     Audio media subtype as used in RTP setup
		[DispId(42)]
		public virtual extern AudioMediaSubTypes AudioMediaSubType {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(42)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(42)] set;
		}
		//
		// Summary:
		//     Available RTP audio media subtypes (read-only)
		[DispId(43)]
		public virtual extern IMediaSubTypes SupportedAudioMediaSubTypes {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(43)][return: MarshalAs(UnmanagedType.Interface)] get;
		}
		//
		// Summary:
		//     Current video recording mode (read-only)
		[DispId(46)]
		public virtual extern RecordingModes VideoRecordingMode {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(46)] get;
		}
		//
		// Summary:
		//     Number of seconds to record before the record command is received
		[DispId(47)]
		public virtual extern short PreCaptureBufferSize {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(47)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(47)] set;
		}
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
		//     Number appended to the filename when auto-numbering
		[DispId(50)]
		public virtual extern int FileIndexNumber {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(50)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(50)] set;
		}
		//
		// Summary:
		//     Append FileIndexNumber to SaveFrameFilename
		[DispId(51)]
		public virtual extern bool AutoNumberingEnable {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(51)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(51)] set;
		}
		//
		// Summary:
		//     Save current frame to file.
		[DispId(52)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SaveFrame();
		//
		// Summary:
		//     Filename for saving images (write-only)
		[DispId(53)]
		public virtual extern string SaveFrameFilename {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(53)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     String shown in the top middle of the video area
		[DispId(54)]
		public virtual extern string OSDTopText {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(54)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(54)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     String shown in the bottom middle of the video area
		[DispId(55)]
		public virtual extern string OSDBottomText {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(55)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(55)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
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
		//     Apply the alpha channel when drawing OSD graphics
		[DispId(57)]
		public virtual extern bool OSDBitmapAlphaValueEnable {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(57)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(57)] set;
		}
		//
		// Summary:
		//     Interpret a specific RGB value as transparent
		[DispId(58)]
		public virtual extern bool OSDBitmapColorKeyEnable {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(58)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(58)] set;
		}
		//
		// Summary:
		//     Alpha level (0-1)
		[DispId(59)]
		public virtual extern float OSDBitmapAlphaValue {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(59)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(59)] set;
		}
		//
		// Summary:
		//     RGB value to use for color keying
		[DispId(60)]
		public virtual extern int OSDBitmapColorKey {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(60)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(60)] set;
		}
		//
		// Summary:
		//     Remove a bitmap off from display
		[DispId(61)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void OSDRemoveBitmap();
		//
		// Summary:
		//     Turn OSD on/off
		[DispId(62)]
		public virtual extern bool EnableOSD {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(62)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(62)] set;
		}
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
		//     X-coordinate of the current center of the zoom
		[DispId(71)]
		public virtual extern double CenterX {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(71)] get;
		}
		//
		// Summary:
		//     Y-coordinate of the current center of the zoom
		[DispId(72)]
		public virtual extern double CenterY {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(72)] get;
		}
		//
		// Summary:
		//     Current zoom factor in the horizontal direction
		[DispId(73)]
		public virtual extern double ZoomFactorX {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(73)] get;
		}
		//
		// Summary:
		//     Current zoom factor in the vertical direction
		[DispId(74)]
		public virtual extern double ZoomFactorY {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(74)] get;
		}
		//
		// Summary:
		//     Requested audio graph (0: default graph)
		[DispId(75)]
		public virtual extern int AudioGraphNumber {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(75)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(75)] set;
		}
		//
		// Summary:
		//     Audio graph in use (read-only, deprecated)
		[DispId(76)]
		public virtual extern int AudioActualGraphNumber {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(76)] get;
		}
		//
		// Summary:
		//     Stream control protocol used when starting the connection
		[DispId(77)]
		public virtual extern StreamControlProtocols StreamControlProtocol {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(77)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(77)] set;
		}
		//
		// Summary:
		//     Mute state (on/off)
		[DispId(79)]
		public virtual extern bool AudioOutputMute {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(79)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(79)] set;
		}
		//
		// Summary:
		//     Interface IP address to use when receiving multicasted video
		[DispId(80)]
		public virtual extern string VideoMulticastInterfaceAddress {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(80)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(80)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     Interface IP address to use when receiving multicasted audio
		[DispId(81)]
		public virtual extern string AudioMulticastInterfaceAddress {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(81)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(81)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     Restore a dropped RTSP connection automatically
		[DispId(82)]
		public virtual extern bool EnableAutoReconnectRtsp {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(82)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(82)] set;
		}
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
		//     Target buffer size preloaded on an RTSP OpenStream
		[DispId(91)]
		public virtual extern float TargetBufferSize {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(91)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(91)] set;
		}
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
		//
		// Summary:
		//     Audio device to be used
		[DispId(93)]
		public virtual extern string DirectSoundDevice {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(93)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(93)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     Available audio devices (read-only)
		[DispId(94)]
		public virtual extern DirectSoundDevices DirectSoundDevices {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(94)][return: MarshalAs(UnmanagedType.Interface)] get;
		}
		//
		// Summary:
		//     Font size of the message shown in the OSD area
		[DispId(95)]
		public virtual extern int OsdFontSize {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(95)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(95)] set;
		}
		//
		// Summary:
		//     Events of _IAudioVideoReceiverEvents
		public virtual extern event _IAudioVideoReceiverEvents_OnVideoLinkLostEventHandler OnVideoLinkLost;
		public virtual extern event _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEventHandler OnVideoStreamStateChanged;
		public virtual extern event _IAudioVideoReceiverEvents_OnNoVideoEventHandler OnNoVideo;
		public virtual extern event _IAudioVideoReceiverEvents_OnAudioLinkLostEventHandler OnAudioLinkLost;
		public virtual extern event _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEventHandler OnAudioStreamStateChanged;
		public virtual extern event _IAudioVideoReceiverEvents_OnNoAudioEventHandler OnNoAudio;
		public virtual extern event _IAudioVideoReceiverEvents_OnClickEventHandler OnClick;
		public virtual extern event _IAudioVideoReceiverEvents_OnDoubleClickEventHandler OnDoubleClick;
		public virtual extern event _IAudioVideoReceiverEvents_OnMouseUpEventHandler OnMouseUp;
		public virtual extern event _IAudioVideoReceiverEvents_OnMouseDownEventHandler OnMouseDown;
		public virtual extern event _IAudioVideoReceiverEvents_OnMouseMoveEventHandler OnMouseMove;
		public virtual extern event _IAudioVideoReceiverEvents_OnMouseWheelEventHandler OnMouseWheel;
		public virtual extern event _IAudioVideoReceiverEvents_OnAsyncJobFinishedEventHandler OnAsyncJobFinished;
		public virtual extern event _IAudioVideoReceiverEvents_OnFirstFrameRenderedEventHandler OnFirstFrameRendered;
		public virtual extern event _IAudioVideoReceiverEvents_OnVideoDecodingFailedEventHandler OnVideoDecodingFailed;
		public virtual extern event _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEventHandler OnUnexpectedPayloadTypeReceived;
		public virtual extern event _IAudioVideoReceiverEvents_OnPacketLostEventHandler OnPacketLost;
	}
}
