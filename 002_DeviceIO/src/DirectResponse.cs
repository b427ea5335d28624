/*
 * Builds responses for the Direct service. Decoding returns a plain Response for any nonzero error
 * code, whatever the function. A successful SendData gives a DirectResponse, and any other
 * function gives null.
 */
using Obnenex;

namespace DeviceIO
{
  public class DirectResponse : Response
  {
    public DirectResponse(string function, int errorCode, string errorMessage) : base(DirectMessage.Service, function, errorCode, errorMessage) {
    }

    public static Response DecodeDirectResponse(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog = null) {
      if (errorCode != 0) {
        return new Response(DirectMessage.Service, function, errorCode, errorMessage);
      }
      if (function == DirectMessage.SendDataFunction) {
        return new DirectResponse(function, errorCode, errorMessage);
      }
      return null;
    }
  }
}
