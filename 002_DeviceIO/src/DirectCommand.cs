/*
 * Base for commands of the Direct service. Decoding dispatches on the function name: only SendData
 * yields a command and any other function gives null. Responses created for these commands are
 * DirectResponse objects with the same function.
 */
using Obnenex;

namespace DeviceIO
{
  public class DirectCommand : Command {
    public DirectCommand(string function) : base(DirectMessage.Service, function) {
    }

    public static Command DecodeDirectCommand(MyXmlNode commandNode, string function) {
      if (function == DirectMessage.SendDataFunction) {
        return DirectSendDataCommand.DecodeDirectSendDataCommand(commandNode);
      }
      return null;
    }

    public override Response NewResponse(int errorCode, string errorMessage) {
      return new DirectResponse(Function, errorCode, errorMessage);
    }
  }
}
