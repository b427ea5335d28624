using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Obnenex {
	// Summary:
	//     Proxy for interface IRenderDiagnostics
	[Guid("FBFCA2EA-DF93-4F92-9A8A-D0259C6EB902")]
	[TypeLibType((Int16)(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual))]
	[ComImport]
	public interface IRenderDiagnostics {
		// Summary:
		//     Width of the decoded input picture in pixels (dispatch ids 1 and 2 are assumed:
		//     they are the ones free before InputAspectRatio)
		[DispId(1)]
		long InputWidth {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(1)] get;
		}
		//
		// Summary:
		//     Height of the decoded input picture in pixels
		[DispId(2)]
		long InputHeight {
			[MethodImpl(MethodImplOptions.InternalCall)][DispId(2)] get;
		}
		//
		// Summary:
		//     Input Aspect Ratio
		//
		// Parameters:
		//   width:
		//     VT_I4|VT_BYREF
		//
		//   height:
		//     VT_I4|VT_BYREF
		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void InputAspectRatio(out int width, out int height);
		//
		// Summary:
		//     Output Aspect Ratio
		//
		// Parameters:
		//   width:
		//     VT_I4|VT_BYREF
		//
		//   height:
		//     VT_I4|VT_BYREF
		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OutputAspectRatio(out int width, out int height);
		//
		// Summary:
		//     Codec Information
		//
		// Parameters:
		//   codecName:
		//     VT_BSTR|VT_BYREF
		//
		//   level:
		//     VT_I4|VT_BYREF
		//
		//   profile:
		//     VT_BSTR|VT_BYREF
		//
		//   usingBFrames:
		//     VT_BOOL|VT_BYREF
		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CodecInformation([MarshalAs(UnmanagedType.BStr)] out string codecName, out int level, [MarshalAs(UnmanagedType.BStr)] out string profile, out bool usingBFrames);
	}
}
