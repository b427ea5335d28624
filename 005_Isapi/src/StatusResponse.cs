/*
 * An Isapi response that carries a parsed ResponseStatus and has an error set whenever the status
 * code is not OK. DecodeResponseStatus is the step write requests use to turn a raw HTTP reply
 * into one.
 */
namespace Isapi {
    public class StatusResponse : Response {
        private ResponseStatus _responseStatus;

        public StatusResponse(ResponseStatus responseStatus)
            : base(ResponseStatusToError(responseStatus)) {
            _responseStatus = responseStatus;
            }

        public ResponseStatus Data { get { return _responseStatus; } }

        private static Obnenex.Error ResponseStatusToError(ResponseStatus responseStatus) {
            // The status must not be null, since IsOK is called on it; ResponseStatus.Decode never
            // returns null.
            if (responseStatus.IsOK()) {
                return null;
                }
            else {
                return new Obnenex.Error(Obnenex.Error.Codes.DeviceRequestFailed);
                }
            }

        public static Response DecodeResponseStatus(Response httpResponse) {
            if (!httpResponse.IsOK()) {
                return new Response(httpResponse.Error);
                }
            else {
                // An OK response is expected to be an HttpResponse, which is what
                // Request.GetResponse returns on success.
                return new StatusResponse(ResponseStatus.Decode((httpResponse as HttpResponse).Data.AsString()));
                }
            }

        public override string ToString() { return string.Format("StatusResponse( {0}, {1} )", Obnenex.Error.GetMessageEx(Error), ResponseStatus.GetErrorString(_responseStatus)); }
        }
    }
