using System;
using Obnenex;
using static Obnenex.Http;
using static Obnenex.Http.Client;
using HttpResponse = Obnenex.Http.Client.Response;

namespace Isapi.PtzCtrl {
    /// <summary>
    /// Stores or removes the home position; it has no XML body of its own.
    /// </summary>
    public class HomePosition {
        /// <summary>Sets the home position of the PTZ device.</summary>
        /// <remarks>
        /// This request needs to be used together with the unique ID of PTZ channel.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        // URI definition
        private const string UriX = "/ISAPI/PTZCtrl/channels/{0}/homeposition";
        //
        // << WRITE XML TO DEVICE FUNCTIONS >>
        //
        public static Response Write(Client client, int channelId) {
            return (new WriteRequest(client, channelId)).GetResponse();
        }
        public class WriteRequest : Request {
            public WriteRequest(Client client, int channelId)
                                : base(client, client.NewHttpRequest(Methods.Put, string.Format(HomePosition.UriX, channelId), null)) {
            }
            public override Response GetResponse(out Exception catchedException) {
                using (Response response = base.GetResponse(out catchedException)) {
                    return StatusResponse.DecodeResponseStatus(response);
                }
            }
        }
        //
        // << DELETE ON DEVICE FUNCTIONS >>
        //
        public static Response Delete(Client client, int channelId) {
            return (new DeleteRequest(client, channelId)).GetResponse();
        }
        public class DeleteRequest : Request {
            /// <summary>
            /// A DELETE on the same URI removes the stored home position.
            /// </summary>
            public DeleteRequest(Client client, int channelId)
                                : base(client, client.NewHttpRequest(Methods.Delete, string.Format(HomePosition.UriX, channelId))) {
            }
            public override Response GetResponse(out Exception catchedException) {
                using (Response response = base.GetResponse(out catchedException)) {
                    return StatusResponse.DecodeResponseStatus(response);
                }
            }
        }
        //
    }
}
