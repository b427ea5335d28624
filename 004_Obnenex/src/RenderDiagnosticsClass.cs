using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Obnenex {
	// Summary:
	//     Proxy for class RenderDiagnostics
	[ClassInterface((Int16)0)]
	[Guid("540D5F03-3025-4E39-8E05-51A9A075FC9F")]
	[ComImport]
	public class RenderDiagnosticsClass : IRenderDiagnostics, global::Obnenex.RenderDiagnostics { 
		// Summary:
		//     Input width and height
		[DispId(1)]
		public virtual extern long InputWidth {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get;
		}
		[DispId(2)]
		public virtual extern long InputHeight {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(2)] get;
		}
		//
		// Summary:
		//     Input Aspect Ratio
		//   width: VT_I4|VT_BYREF
		//   height: VT_I4|VT_BYREF
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(9)]
		public virtual extern void InputAspectRatio(out int width, out int height);
		//
		// Summary:
		//     Output Aspect Ratio
		//   width: VT_I4|VT_BYREF
		//   height: VT_I4|VT_BYREF
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(10)]
		public virtual extern void OutputAspectRatio(out int width, out int height);
		//
		// Summary:
		//     Codec Information
		//   codecName: VT_BSTR|VT_BYREF
		//   level: VT_I4|VT_BYREF
		//   profile: VT_BSTR|VT_BYREF
		//   usingBFrames: VT_BOOL|VT_BYREF
		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void CodecInformation([MarshalAs(UnmanagedType.BStr)] out string codecName, out int level, [MarshalAs(UnmanagedType.BStr)] out string profile, out bool usingBFrames);
	}
}
