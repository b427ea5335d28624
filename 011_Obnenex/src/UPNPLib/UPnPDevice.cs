using System.Runtime.InteropServices;

namespace UPNPLib
{
    /// <summary>
    /// COM interop interface of a device that the UPnP device finder reports to IUPnPDeviceFinderCallback:
    /// the properties that the program reads from it.
    /// </summary>
    [ComImport]
    [Guid("3D44D0D1-98C9-4889-ACD1-F9D674BF2221")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface UPnPDevice
    {
        bool IsRootDevice { get; }
        string FriendlyName { get; }
        string ManufacturerName { get; }
        string ModelName { get; }
        string Description { get; }
        string SerialNumber { get; }
        string PresentationURL { get; }
    }
}
