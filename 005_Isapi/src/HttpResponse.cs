/*
 * Wraps a raw Obnenex HTTP response as an Isapi response that carries no error of its own, so
 * request code can hand it on and read the body later through Data. The wrapper owns the inner
 * response. Dispose releases it, and the finalizer only logs when disposal was skipped.
 */
using Obnenex;
using static Obnenex.Http;

namespace Isapi {
    public class HttpResponse : Response {
        private Obnenex.Http.Response _httpResponse;

        private bool _disposed = false;

        //--- Public -----------------------------------------------------------

        public HttpResponse(Obnenex.Http.Response httpResponse)
            : base(null) {
            _httpResponse = httpResponse;
            }

        /// <summary>
        /// Disposes the inner response at most once and swallows any exception it throws; after
        /// that, Data returns null.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (!_disposed) {
                if (disposing) {
                    try {
                        _httpResponse.Dispose();
                        }
                    catch {
                        }
                    _httpResponse = null;
                    }
                _disposed = true;
                }
            }

        ~HttpResponse() {
            if (!_disposed) {
                SystemLog.Error("Isapi.~HttpResponse: not disposed!");
                }
            }

        public Obnenex.Http.Response Data { get { return _httpResponse; } }

        public override string ToString() { return string.Format("HttpResponse"); }
        }
    }
