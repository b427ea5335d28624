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
		//     Save current frame to file.
		[DispId(52)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SaveFrame();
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
		//     Remove a bitmap off from display
		[DispId(61)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OSDRemoveBitmap();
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
		//     Render Diagnostics
		//
		// Returns:
		//     RenderDiagnostics
		[DispId(92)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		RenderDiagnostics RenderDiagnostics();
	}
}
