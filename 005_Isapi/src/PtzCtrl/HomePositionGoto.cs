using System;
using Obnenex;
using static Obnenex.Http;
using static Obnenex.Http.Client;
using HttpResponse = Obnenex.Http.Client.Response;

namespace Isapi.PtzCtrl {
    /// <summary>
    /// Moves the camera to the stored home position.
    /// </summary>
    public class HomePositionGoto {
        /// <summary>Calls the home position of the PTZ device.</summary>
        /// <remarks>
        /// This request needs to be used together with the unique ID of PTZ channel.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        // URI definition
        private const string UriX = "/ISAPI/PTZCtrl/channels/{0}/homeposition/goto";
        //
        // << WRITE XML TO DEVICE FUNCTIONS >>
        //
        public static Response Write(Client client, int channelId) {
            return (new WriteRequest(client, channelId)).GetResponse();
        }
        public class WriteRequest : Request {
            public WriteRequest(Client client, int channelId)
                                : base(client, client.NewHttpRequest(Methods.Put, string.Format(HomePositionGoto.UriX, channelId), null)) {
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
