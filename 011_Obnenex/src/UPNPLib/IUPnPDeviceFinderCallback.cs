/*
 * COM callback interface that a client implements so the Windows UPnP device finder can report the
 * devices it finds, the devices that go away, and the end of the search.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UPNPLib
{
    [Guid("415A984A-88B3-49F3-92AF-0508BEDF0D6C")]
    [ComImport]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUPnPDeviceFinderCallback
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeviceAdded([In] int lFindData, [MarshalAs(UnmanagedType.Interface)][In] UPnPDevice pDevice);

        /// <summary>
        /// A removed device is identified only by its UDN string, not by a device object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeviceRemoved([In] int lFindData, [MarshalAs(UnmanagedType.BStr)][In] string bstrUDN);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SearchComplete([In] int lFindData);
    }
}
