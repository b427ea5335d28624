using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Obnenex {
	// Summary:
	//     Receiver mode
	[Guid("B4F3C9A1-E413-4A89-8E5B-A4B4DA198B06")]
	public enum RecordingModes {
		// Summary:
		//     The device is either not recording, or stopped recording
		rmNotRecording = 0,
		//
		// Summary:
		//     Recording started.
		rmRecording = 1,
		//
		// Summary:
		//     Recording started with precapture buffer.
		rmRecordingWithPrecapture = 2,
	}
	// Summary:
	//     Proxy for interface IAudioVideoReceiver
	[ComImport]
	[Guid("EC9A707D-15F4-4108-9F75-1DF68A836F87")]
	[TypeLibType((Int16)(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable))]
	public interface IAudioVideoReceiver { 
		// Summary:
		//     Start Video and Audio
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Start();
		//
		// Summary:
		//     Stop Video and Audio
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Stop();
		//
		// Summary:
		//     Controls output of video from the media stream
		[DispId(10)]
		bool VideoEnable {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(10)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(10)] set;
		}
		//
		// Summary:
		//     Video port this receiver will listen to (-1: any)
		[DispId(11)]
		int VideoSourcePort {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(11)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(11)] set;
		}
		//
		// Summary:
		//     Source of the video feed
		[DispId(12)]
		string VideoSourceIPAddress {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(12)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(12)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     Time-To-Live of multicasted video packets
		[DispId(13)]
		int VideoMulticastTTL {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(13)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(13)] set;
		}
		//
		// Summary:
		//     Time-To-Live of video packets unicast from the partner
		[DispId(14)]
		int VideoUnicastTTL {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(14)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(14)] set;
		}
		//
		// Summary:
		//     Controls output of audio from the media stream
		[DispId(15)]
		bool AudioEnable {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(15)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(15)] set;
		}
		//
		// Summary:
		//     Audio port this receiver will listen to (-1: any)
		[DispId(16)]
		int AudioSourcePort {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(16)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(16)] set;
		}
		//
		// Summary:
		//     Source of the audio feed
		[DispId(17)]
		string AudioSourceIPAddress {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(17)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(17)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     Time-To-Live of multicasted audio packets
		[DispId(18)]
		int AudioMulticastTTL {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(18)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(18)] set;
		}
		//
		// Summary:
		//     Time-To-Live of audio packets unicast from the partner
		[DispId(19)]
		int AudioUnicastTTL {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(19)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(19)] set;
		}
		//
		// Summary:
		//     Requested video graph (0: default graph)
		[DispId(20)]
		int VideoGraphNumber {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(20)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(20)] set;
		}
		//
		// Summary:
		//     Video graph in use (read-only)
		[DispId(21)]
		int VideoActualGraphNumber {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(21)] get;
		}
		//
		// Summary:
		//     Current video stream state (read-only)
		[DispId(22)]
		RxStreamState StreamStateVideo {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(22)] get;
		}
		//
		// Summary:
		//     TRUE if the link to the video source has been lost (read-only)
		[DispId(23)]
		bool StateLinkLostVideo {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(23)] get;
		}
		//
		// Summary:
		//     TRUE if no video has been detected (read-only)
		[DispId(24)]
		bool StateNoVideo {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(24)] get;
		}
		//
		// Summary:
		//     Current audio stream state (read-only)
		[DispId(25)]
		RxStreamState StreamStateAudio {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(25)] get;
		}
		//
		// Summary:
		//     TRUE if the link to the audio source has been lost (read-only)
		[DispId(26)]
		bool StateLinkLostAudio {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(26)] get;
		}
		//
		// Summary:
		//     Video media subtype as used in RTP setup
		[DispId(27)]
		VideoMediaSubTypes VideoMediaSubType {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(27)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(27)] set;
		}
		//
		// Summary:
		//     Available RTP video media subtypes (read-only)
		[DispId(28)]
		IMediaSubTypes SupportedVideoMediaSubTypes {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(28)][return: MarshalAs(UnmanagedType.Interface)] get;
		}
		//
		// Summary:
		//     TRUE if no audio has been detected (read-only)
		[DispId(29)]
		bool StateNoAudio {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(29)] get;
		}
		//
		// Summary:
		//     Pixels to crop along each edge of the image before rendering
		[DispId(30)]
		short Overscan {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(30)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(30)] set;
		}
		//
		// Summary:
		//     Pixels to crop along the left and right edge of the image
		[DispId(31)]
		int ShiftHorizontal {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(31)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(31)] set;
		}
		//
		// Summary:
		//     Pixels to crop along the top and bottom edge of the image
		[DispId(32)]
		int ShiftVertical {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(32)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(32)] set;
		}
		//
		// Summary:
		//     De-interlacer mode
		[DispId(33)]
		VideoDeInterlaceMode DeinterlacingMode {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(33)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(33)] set;
		}
		//
		// Summary:
		//     Aspect ratio correction
		[DispId(34)]
		AspectRatios AspectRatio {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(34)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(34)] set;
		}
		//
		// Summary:
		//     Scaling mode
		[DispId(35)]
		ScalingModes ScalingMode {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(35)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(35)] set;
		}
		//
		// Summary:
		//     Level of decoder load reduction when CPU is insufficient
		[DispId(36)]
		int LoadReductionPriority {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(36)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(36)] set;
		}
		//
		// Summary:
		//     Show image at all
		[DispId(37)]
		bool DisplayVisible {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(37)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(37)] set;
		}
		//
		// Summary:
		//     Receive every n-th I frame only
		[DispId(38)]
		short IFrameRateDivider {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(38)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(38)] set;
		}
		//
		// Summary:
		//     Decoding mode
		[DispId(39)]
		DecodingModes VideoDecodingMode {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(39)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(39)] set;
		}
		//
		// Summary:
		//     Play the live layer of an H264 stream only
		[DispId(40)]
		bool VideoDisableDecoding {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(40)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(40)] set;
		}
		//
		// Summary:
		//     Disables over-sampling over the top/bottom edges
		[DispId(41)]
		bool EnableBranding {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(41)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(41)] set;
		}
		//
		// Summary:
		//     Audio media subtype as used in RTP setup
		[DispId(42)]
		AudioMediaSubTypes AudioMediaSubType {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(42)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(42)] set;
		}
		//
		// Summary:
		//     Available RTP audio media subtypes (read-only)
		[DispId(43)]
		IMediaSubTypes SupportedAudioMediaSubTypes {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(43)][return: MarshalAs(UnmanagedType.Interface)] get;
		}
		//
		// Summary:
		//     Current video recording mode (read-only)
		[DispId(46)]
		RecordingModes VideoRecordingMode {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(46)] get;
		}
		//
		// Summary:
		//     Number of seconds to record before the record command is received
		[DispId(47)]
		short PreCaptureBufferSize {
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
		void StartVideoRecording([In][MarshalAs(UnmanagedType.BStr)] string Filename, [In] bool PreCapture);
		//
		// Summary:
		//     Stop video recordingRecordingModes
		[DispId(49)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void StopVideoRecording();
		//
		// Summary:
		//     Number appended to the filename when auto-numbering
		[DispId(50)]
		int FileIndexNumber {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(50)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(50)] set;
		}
		//
		// Summary:
		//     Append FileIndexNumber to SaveFrameFilename
		[DispId(51)]
		bool AutoNumberingEnable {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(51)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(51)] set;
		}
		//
		// Summary:
		//     Save current frame to file.
		[DispId(52)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SaveFrame();
		//
		// Summary:
		//     Filename for saving images (write-only)
		[DispId(53)]
		string SaveFrameFilename {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(53)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     String shown in the top middle of the video area
		[DispId(54)]
		string OSDTopText {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(54)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(54)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     String shown in the bottom middle of the video area
		[DispId(55)]
		string OSDBottomText {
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
		void OSDLoadBitmap([In][MarshalAs(UnmanagedType.BStr)] string Filename);
		//
		// Summary:
		//     Apply the alpha channel when drawing OSD graphics
		[DispId(57)]
		bool OSDBitmapAlphaValueEnable {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(57)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(57)] set;
		}
		//
		// Summary:
		//     Interpret a specific RGB value as transparent
		[DispId(58)]
		bool OSDBitmapColorKeyEnable {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(58)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(58)] set;
		}
		//
		// Summary:
		//     Alpha level (0-1)
		[DispId(59)]
		float OSDBitmapAlphaValue {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(59)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(59)] set;
		}
		//
		// Summary:
		//     RGB value to use for color keying
		[DispId(60)]
		int OSDBitmapColorKey {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(60)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(60)] set;
		}
		//
		// Summary:
		//     Remove a bitmap off from display
		[DispId(61)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OSDRemoveBitmap();
		//
		// Summary:
		//     Turn OSD on/off
		[DispId(62)]
		bool EnableOSD {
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
		IAsyncJobResult AsyncConnectByRTSP([In][MarshalAs(UnmanagedType.Interface)] RTSPConnectionParams videoParams, [In][MarshalAs(UnmanagedType.Interface)] RTSPConnectionParams audioParams, [In] int timeoutInMillisec);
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
		IAsyncJobResult AsyncDisconnectByRTSP([In] int timeoutInMillisec);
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
		void ZoomToRegion([In] double x1, [In] double y1, [In] double x2, [In] double y2);
		//
		// Summary:
		//     Zoom to native resolution
		[DispId(70)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ZoomToTruePixels();
		//
		// Summary:
		//     X-coordinate of the current center of the zoom
		[DispId(71)]
		double CenterX {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(71)] get;
		}
		//
		// Summary:
		//     Y-coordinate of the current center of the zoom
		[DispId(72)]
		double CenterY {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(72)] get;
		}
		//
		// Summary:
		//     Current zoom factor in the horizontal direction
		[DispId(73)]
		double ZoomFactorX {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(73)] get;
		}
		//
		// Summary:
		//     Current zoom factor in the vertical direction
		[DispId(74)]
		double ZoomFactorY {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(74)] get;
		}
		//
		// Summary:
		//     Requested audio graph (0: default graph)
		[DispId(75)]
		int AudioGraphNumber {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(75)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(75)] set;
		}
		//
		// Summary:
		//     Audio graph in use (read-only, deprecated)
		[DispId(76)]
		int AudioActualGraphNumber {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(76)] get;
		}
		//
		// Summary:
		//     Stream control protocol used when starting the connection
		[DispId(77)]
		StreamControlProtocols StreamControlProtocol {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(77)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(77)] set;
		}
		//
		// Summary:
		//     Mute state (on/off)
		[DispId(79)]
		bool AudioOutputMute {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(79)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(79)] set;
		}
		//
		// Summary:
		//     Interface IP address to use when receiving multicasted video
		[DispId(80)]
		string VideoMulticastInterfaceAddress {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(80)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(80)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     Interface IP address to use when receiving multicasted audio
		[DispId(81)]
		string AudioMulticastInterfaceAddress {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(81)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(81)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     Restore a dropped RTSP connection automatically
		[DispId(82)]
		bool EnableAutoReconnectRtsp {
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
		StreamDiagnostics StreamDiagnostics();
		//
		// Summary:
		//     Target buffer size preloaded on an RTSP OpenStream
		[DispId(91)]
		float TargetBufferSize {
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
		RenderDiagnostics RenderDiagnostics();
		//
		// Summary:
		//     Audio device to be used
		[DispId(93)]
		string DirectSoundDevice {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(93)][return: MarshalAs(UnmanagedType.BStr)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(93)][param: MarshalAs(UnmanagedType.BStr)] set;
		}
		//
		// Summary:
		//     Available audio devices (read-only)
		[DispId(94)]
		DirectSoundDevices DirectSoundDevices {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(94)][return: MarshalAs(UnmanagedType.Interface)] get;
		}
		//
		// Summary:
		//     Font size of the message shown in the OSD area
		[DispId(95)]
		int OsdFontSize {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(95)] get;
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(95)] set;
		}
	}
}
