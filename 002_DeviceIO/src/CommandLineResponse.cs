/*
 * Builds responses for the CommandLine service. DecodeCommandLineResponse returns a plain Response
 * for any nonzero error code, a CommandLineResponse for a successful Execute, and null for any
 * other function.
 */
using Obnenex;

namespace DeviceIO
{
    public class CommandLineResponse : Response
    {
        public CommandLineResponse(string function, int errorCode, string errorMessage) : base(
          CommandLineMessage.Service, function, errorCode, errorMessage) { }

        public static Response DecodeCommandLineResponse(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog = null)
        {
            if (errorCode != 0) // Is response an error response?
            {
                return new Response(CommandLineMessage.Service, function, errorCode, errorMessage);
            }
            if (function == CommandLineExecuteCommand.Function) return new CommandLineResponse(function, errorCode, errorMessage);
            else return null;
        }
    }
}
