using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Obnenex {
	// Summary:
	//     Proxy for interface IDirectSoundDevices
	[Guid("47E71E32-23F8-4F93-A6E6-265B6892FD66")]
	[TypeLibType((Int16)(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual))]
	[ComImport]
	public interface IDirectSoundDevices : IEnumerable { 
		// Summary:
		//     Declaration of IEnumerable::GetEnumerator. COM Enumerator propertries with
		//     DISPID_NEWENUM=DISP_IDMEMBER -1 This method should only be used via the IDispatch
		//     interface
		[DispId(-4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}
}
