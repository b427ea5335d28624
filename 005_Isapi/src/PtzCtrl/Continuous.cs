using System;
using System.Linq;
using Obnenex;
using static Obnenex.Http;
using static Obnenex.Http.Client;
using HttpResponse = Obnenex.Http.Client.Response;

namespace Isapi.PtzCtrl {
    /// <summary>
    /// Speeds for a continuous move; each axis is sent only when its has flag is set.
    /// </summary>
    public class Continuous {
        /// <summary>Performs a continuous movement on a PTZ device.</summary>
        /// <remarks>
        /// This request needs to be used together with the unique ID of the PTZ channel, and both pan and tilt moving speed should be specified for more precise PTZ instead of the unique ID only
        /// as specified by the URI.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        // URI definition
        private const string UriX = "/ISAPI/PTZCtrl/channels/{0}/continuous";

        // structure definition
        public const string XmlTag = "PTZData";

        // member definition
        private const string XmlTag_pan = "pan";
        private const string XmlTag_tilt = "tilt";
        private const string XmlTag_zoom = "zoom";

        // Optional, int, [-speed, speed] (1/10 degree per second) To stop the pan movement, just set it as 0.
        public bool hasPan = false;
        /// <summary>
        /// Zero with hasPan set is sent and stops panning; with hasPan false pan is not sent at
        /// all.
        /// </summary>
        public int pan = 0;

        // Optional, int, [-speed, speed] (1/10 degree per second) To stop the pan movement, just set it as 0.
        public bool hasTilt = false;
        /// <summary>
        /// Zero with hasTilt set stops tilting, because the 0 is still sent.
        /// </summary>
        public int tilt = 0;

        // Optional, int, [-speed, speed] (Unit: 10,000 step/second, that is, at or below 10/s, the unit is step/s, while at or above 1,000/s, the unit is 1,000 step/s, while the value ranging from 10 to 999 automatically rounds up.) To stop the zoom movement, just set it as 0.
        public bool hasZoom = false;
        /// <summary>
        /// Zero with hasZoom set stops zooming, for the same reason.
        /// </summary>
        public int zoom = 0;
        //*********
        #region DO NOT MODIFY ANY CODE IN THIS REGION.

        //
        // Encodes/decodes xml data structure.
        //
        public static Obnenex.MyXmlNode Encode(Continuous data, Obnenex.MyXmlNode node = null) {
            //
            if (node == null) {
                node = new Obnenex.MyXmlNode(XmlTag);
            } else {
                node.Name = XmlTag;
            }
            //
            if (data == null) {
                return node;
            }

            // Axes not flagged are left out of the body, so a null or all-false object sends an
            // empty PTZData element.
            if (data.hasPan)
                node.WriteInt(string.Format("/{0}", XmlTag_pan), data.pan);
            if (data.hasTilt)
                node.WriteInt(string.Format("/{0}", XmlTag_tilt), data.tilt);
            if (data.hasZoom)
                node.WriteInt(string.Format("/{0}", XmlTag_zoom), data.zoom);
            //
            return node;
        }
        /// <summary>
        /// Each has flag mirrors whether its tag was present and parsed as an integer.
        /// </summary>
        public static Continuous Decode(Obnenex.MyXmlNode node) {
            Continuous data = null;
            //
            if ((node != null) && (node.Name == XmlTag)) {
                data = new Continuous();
                //
                data.hasPan = node.TryGetInt(string.Format("/{0}", XmlTag_pan), out data.pan);
                data.hasTilt = node.TryGetInt(string.Format("/{0}", XmlTag_tilt), out data.tilt);
                data.hasZoom = node.TryGetInt(string.Format("/{0}", XmlTag_zoom), out data.zoom);
            }
            return data;
        }
        //
        #endregion
        //*********
        //
        // << WRITE XML TO DEVICE FUNCTIONS >>
        //
        public static Response Write(Client client, int channelId, Continuous data) {
            return (new WriteRequest(client, channelId, data)).GetResponse();
        }
        public class WriteRequest : Request {
            /// <summary>
            /// Encodes into the body while the request is built; the move runs only when
            /// GetResponse is called.
            /// </summary>
            public WriteRequest(Client client, int channelId, Continuous data)
                                : base(client, client.NewHttpRequest(Methods.Put, string.Format(Continuous.UriX, channelId), new TextContent(Encode(data)))) {
            }
            public override Response GetResponse(out Exception catchedException) {
                using (Response response = base.GetResponse(out catchedException)) {
                    return StatusResponse.DecodeResponseStatus(response);
                }
            }
            private static string Encode(Continuous data) {
                MyXml xml = new MyXml();
                Continuous.Encode(data, xml.Root);
                return xml.WriteText(false);
            }
        }
        //
    }
}
