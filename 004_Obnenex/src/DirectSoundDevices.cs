using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Obnenex {
	// Summary:
	//     Proxy for class DirectSoundDevices
	[ComImport]
	[Guid("385D97B4-87E2-4AC7-8F6F-27A9A9B0F698")]
	[ClassInterface((Int16)0)]
	public class DirectSoundDevicesClass : IDirectSoundDevices, DirectSoundDevices, IEnumerable { 
		// Summary:
		//     Declaration of IEnumerable::GetEnumerator. COM Enumerator propertries with
		//     DISPID_NEWENUM=DISP_IDMEMBER -1 This method should only be used via the IDispatch
		//     interface
		[DispId(-4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public virtual extern IEnumerator GetEnumerator();
	}
}
