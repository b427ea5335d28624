using Obnenex;

namespace DeviceIO
{
  /// <summary>
  /// Names the Direct service and its functions, and hooks their XML decoders into the service
  /// manager.
  /// </summary>
  public class DirectMessage
  {
    public const string Service = "Direct";

    public const string DataFunction = "Data";
    public const string SendDataFunction = "SendData";

    // Register this process, so we can handle XML messages for it
    //
    public static bool RegisterService() {
      // Registration must happen before Direct commands or responses can be decoded from XML.
      return ServiceManager.RegisterService(Service, DirectCommand.DecodeDirectCommand, DirectResponse.DecodeDirectResponse);
    }

    // Unregister this process
    //
    public static void UnregisterService() {
      ServiceManager.UnregisterService(Service);
    }
  }
}
