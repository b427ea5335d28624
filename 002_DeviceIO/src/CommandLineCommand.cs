/*
 * Base for CommandLine service commands: DecodeCommandLineCommand maps a function name to its
 * decoder and returns null for unknown functions, and NewResponse builds a CommandLineResponse
 * carrying this command's function.
 */
using Obnenex;

namespace DeviceIO
{
    public class CommandLineCommand : Command
    {
        public const string Service = "CommandLine";

        public CommandLineCommand(string function) : base(CommandLineMessage.Service, function) { }

        public static Command DecodeCommandLineCommand(MyXmlNode commandNode, string function)
        {
            if (function == CommandLineExecuteCommand.Function) return CommandLineExecuteCommand.Decode(commandNode);
            else                                                return null;
        }

        public override Response NewResponse(int errorCode, string errorMessage)
        {
            return new CommandLineResponse(Function, errorCode, errorMessage);
        }
    }
}
