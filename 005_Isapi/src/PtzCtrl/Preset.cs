/*
 * Maps one PTZ preset to a PTZPreset element holding enabled, id and presetName, and reads, writes
 * or deletes it on the device at a URI built from both the channel number and the preset id.
 * Unlike Channel, Encode has no optional parts, so all three values are written every time.
 * Commands.SetPreset fills a Preset and sends it through WriteRequest, and Commands.ClearPreset
 * uses DeleteRequest. Get returns a GetRequest.Response whose Data holds the decoded preset.
 */
using System;
using Obnenex;
using static Obnenex.Http;
using static Obnenex.Http.Client;
using HttpResponse = Obnenex.Http.Client.Response;

namespace Isapi.PtzCtrl {
    public class Preset {
        /// <summary>Calls a PTZ preset defined.</summary>
        /// <remarks>
        /// This request needs to be used together with the unique ID of PTZ channel, and the unique ID of PTZ preset.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        // URI definition
        private const string UriXY = "/ISAPI/PTZCtrl/channels/{0}/presets/{1}";

        // structure definition
        public const string XmlTag = "PTZPreset";

        // member definition
        private const string XmlTag_enabled = "enabled";
        private const string XmlTag_id = "id";
        private const string XmlTag_presetName = "presetName";

        // Optional, boolean
        public bool enabled;

        // Optional, string
        public string id;

        // Required, string, preset names in English
        public string presetName;
        //*********
        #region DO NOT MODIFY ANY CODE IN THIS REGION.

        //
        // Encodes/decodes xml data structure.
        //
        public static Obnenex.MyXmlNode Encode(Preset data, Obnenex.MyXmlNode node = null) {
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

            // All three elements are written unconditionally, so a Preset with some fields unset
            // still sends all three, with enabled as lowercase false.
            node.WriteString(string.Format("/{0}", XmlTag_enabled), data.enabled.ToString().ToLower());
            node.WriteString(string.Format("/{0}", XmlTag_id), data.id);
            node.WriteString(string.Format("/{0}", XmlTag_presetName), data.presetName);
            //
            return node;
        }
        /// <summary>
        /// Returns null for a null node or a root not named PTZPreset. Missing elements do not fail
        /// decoding, because the TryGet results are ignored.
        /// </summary>
        public static Preset Decode(Obnenex.MyXmlNode node) {
            Preset data = null;
            //
            if ((node != null) && (node.Name == XmlTag)) {
                data = new Preset();
                //
                node.TryGetBool(string.Format("/{0}", XmlTag_enabled), out data.enabled);
                node.TryGetString(string.Format("/{0}", XmlTag_id), out data.id);
                node.TryGetString(string.Format("/{0}", XmlTag_presetName), out data.presetName);
            }
            return data;
        }
        //
        #endregion
        //*********
        //
        // << GET XML FROM DEVICE FUNCTIONS >>
        //
        public static Response Get(Client client, int channelId, string presetId) {
            return (new GetRequest(client, channelId, presetId)).GetResponse();
        }
        public class GetRequest : Request {
            /// <summary>
            /// Both ids are put into the path as given, so channel 1 and preset "3" give
            /// /ISAPI/PTZCtrl/channels/1/presets/3.
            /// </summary>
            public GetRequest(Client client, int channelId, string presetId) : base(client, client.NewHttpRequest(Methods.Get, string.Format(Preset.UriXY, channelId, presetId), null)) {
            }
            public override Isapi.Response GetResponse(out Exception catchedException) {
                // The raw reply is disposed when this block ends, so only its error or the decoded
                // Preset is carried into the result.
                using (Isapi.Response response = base.GetResponse(out catchedException)) {
                    if (!response.IsOK()) {
                        return new Isapi.Response(response.Error);
                    }
                    Preset value = Decode((response as HttpResponse).Data.AsString());
                    // Unparsable XML or a root other than PTZPreset becomes a General error.
                    if (value == null) {
                        return new Isapi.Response(new Error(Error.Codes.General, null, null));
                    }
                    //
                    return new Response(value);
                }
            }
            //
            private static Preset Decode(string text) {
                MyXml xml = new MyXml();
                if (!xml.ReadText(text)) {
                    return null;
                }
                // The Preset qualifier is needed because the nested string Decode hides the outer
                // name.
                return Preset.Decode(xml.Root);
            }
            //
            public new class Response : Isapi.Response {
                private Preset _data;
                public Response(Preset data) : base(null) {
                    _data = data;
                }
                public Preset Data {
                    get { return _data; }
                }
            }
        }
        //
        // << WRITE XML TO DEVICE FUNCTIONS >>
        //
        public static Response Write(Client client, int channelId, string presetId, Preset data) {
            return (new WriteRequest(client, channelId, presetId, data)).GetResponse();
        }
        /// <summary>
        /// The preset id in the path and the id inside the body are separate arguments.
        /// Commands.SetPreset passes the same value to both and names the preset Preset followed by
        /// that id, so "3" gives Preset3.
        /// </summary>
        public class WriteRequest : Request {
            public WriteRequest(Client client, int channelId, string presetId, Preset data)
                                : base(client, client.NewHttpRequest(Methods.Put, string.Format(Preset.UriXY, channelId, presetId), new TextContent(Encode(data)))) {
            }
            /// <summary>
            /// The reply is reduced to a status result, and no preset is read back.
            /// </summary>
            public override Response GetResponse(out Exception catchedException) {
                using (Response response = base.GetResponse(out catchedException)) {
                    return StatusResponse.DecodeResponseStatus(response);
                }
            }
            /// <summary>
            /// Encodes at construction time through the XML overload, reached by the Preset
            /// qualifier.
            /// </summary>
            private static string Encode(Preset data) {
                MyXml xml = new MyXml();
                Preset.Encode(data, xml.Root);
                return xml.WriteText(false);
            }
        }
        //
        // << DELETE ON DEVICE FUNCTIONS >>
        //
        public static Response Delete(Client client, int channelId, string presetId) {
            return (new DeleteRequest(client, channelId, presetId)).GetResponse();
        }
        /// <summary>
        /// DELETE with no body on the preset path; Commands.ClearPreset uses this request.
        /// </summary>
        public class DeleteRequest : Request {
            public DeleteRequest(Client client, int channelId, string presetId)
                                : base(client, client.NewHttpRequest(Methods.Delete, string.Format(Preset.UriXY, channelId, presetId))) {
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
