/*
 * Builds the GetNetworkSettings command, which carries no arguments, so Decode ignores the node it
 * receives and returns a fresh instance.
 */
using Obnenex;

namespace DeviceIO
{
    /// <summary>
    /// Describes the SystemGetNetworkSettings command.
    /// </summary>
    public class SystemGetNetworkSettingsCommand : SystemCommand
    {
        public const string Function = "GetNetworkSettings";

        public SystemGetNetworkSettingsCommand() : base(Function)
        {

        }

        public static Command Decode(MyXmlNode commandNode)
        {
            return new SystemGetNetworkSettingsCommand();
        }
    }
}
