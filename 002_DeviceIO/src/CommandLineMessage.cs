/*
 * Registers the CommandLine service with ServiceManager, pairing its name with the command and
 * response decoders so messages for it can be decoded; UnregisterService removes that
 * registration.
 */
using Obnenex;

namespace DeviceIO
{
    public class CommandLineMessage
    {
        public const string Service = CommandLineCommand.Service; // Service name for CommandLine messages

        public static bool RegisterService()
        {
            return ServiceManager.RegisterService(Service,
              new DecodeCommand(CommandLineCommand.DecodeCommandLineCommand),
              new DecodeResponse(CommandLineResponse.DecodeCommandLineResponse));
        }

        public static void UnregisterService() { ServiceManager.UnregisterService(Service); }
    }
}
