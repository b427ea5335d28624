/*
 * Wraps one prepared Obnenex HTTP request for a client and turns its outcome into an Isapi
 * response; subclasses override GetResponse to decode the body.
 */
using System;

namespace Isapi {
    public class Request {
        private Client _client;
        private Obnenex.Http.Request _httpRequest = null;

        //--- Public -----------------------------------------------------------

        public Request(Client client, Obnenex.Http.Request httpRequest) {
            _client = client;
            _httpRequest = httpRequest;
        }

        public Client Client { get { return _client; } }
        public Obnenex.Http.Request HttpRequest { get { return _httpRequest; } }

        public Response GetResponse() {
            Exception dummy;

            return GetResponse(out dummy);
        }
        
        /// <summary>
        /// A null HTTP response means failure. An Obnenex error exception keeps its own error, and
        /// any other exception becomes DeviceRequestFailed with its message. Otherwise the result
        /// is an HttpResponse that owns the raw response, so callers must dispose it.
        /// </summary>
        public virtual Response GetResponse(out Exception catchedException) {
            Obnenex.Http.Response response = _httpRequest.GetResponse(out catchedException);

            if (response == null) {
                if (catchedException is Obnenex.Error.Exception) {
                    return new Response((catchedException as Obnenex.Error.Exception).Error);
                    }
                else {
                    return new Response(new Obnenex.Error(Obnenex.Error.Codes.DeviceRequestFailed, catchedException.Message, catchedException));
                    }
                }
            else {
                return new HttpResponse(response);
                }
            }

        public void Abort() {
            // Any exception from aborting is swallowed.
            try {
                _httpRequest.Abort();
                }
            catch {
                }
            }
        }
    }
