using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Obnenex {
	// Summary:
	//     Proxy for interface IMediaSubTypes
	[Guid("AFE45749-5764-443B-B066-9BAF9826F2F5")]
	[TypeLibType((Int16)(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual))]
	[ComImport]
	public interface IMediaSubTypes : IEnumerable { 
		// Summary:
		//     Declaration of IEnumerable::GetEnumerator. COM Enumerator propertries with
		//     DISPID_NEWENUM=DISP_IDMEMBER -1 This method should only be used via the IDispatch
		//     interface
		[DispId(-4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
		//
		// Summary:
		//     Default property: the media subtype at the given index
		[DispId(0)]
		string this[[In] int Index] {
			// Index is passed to the control as is, with no bounds check on the managed side;
			// valid positions are expected to run from zero to Count minus one, so with a Count of
			// 3 the indexes 0, 1 and 2 apply.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
		//
		// Summary:
		//     Count Total Number
		[DispId(1)]
		int Count {
			// Count can be zero, in which case no index is valid; it describes the same items that
			// GetEnumerator walks, so a loop over either one sees the same set.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			get;
		}
	}
}
