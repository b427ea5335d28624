/*
 * Handles the whole set of PTZ channels as a list that maps to a PTZChannelList element whose
 * children are PTZChannel elements. Encode and Decode walk the list and hand each item to
 * Channel's Encode and Decode, so per-channel rules, such as optional values written only when
 * flagged, apply here unchanged. Get reads the full list, Write sends the whole list with PUT, Add
 * posts one Channel to the same collection URI, and Delete issues a DELETE there. Each works
 * through a request object built in its constructor and sent by GetResponse.
 */
using System;
using System.Collections.Generic;
using Obnenex;
using static Obnenex.Http;
using static Obnenex.Http.Client;
using HttpResponse = Obnenex.Http.Client.Response;

namespace Isapi.PtzCtrl {
    /// <summary>
    /// Being a List&lt;Channel&gt;, the object is itself the collection and holds no other fields.
    /// </summary>
    public class Channels : List<Channel> {
        /// <summary>
        /// Returns all PTZ control channels resource in a list.
        /// </summary>
        /// <remarks>
        /// These methods allow user to get, set and delete channels information.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        // URI definition
        private const string Uri = "/ISAPI/PTZCtrl/channels";

        // structure definition
        public const string XmlTag = "PTZChannelList";

        //*********
        #region DO NOT MODIFY ANY CODE IN THIS REGION.

        //
        // Encodes/decodes xml data structure.
        //
        public static Obnenex.MyXmlNode Encode(Channels data, Obnenex.MyXmlNode node = null) {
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

            // Each item gets its own new node from Channel.Encode, and a null entry becomes an
            // empty PTZChannel child.
            foreach (Channel item in data) {
                node.AddChild(Channel.Encode(item));
            }
            //
            return node;
        }
        /// <summary>
        /// Returns null only for a null node or a root not named PTZChannelList. A list element
        /// with no channel children gives an empty list, which Get reports as success.
        /// </summary>
        public static Channels Decode(Obnenex.MyXmlNode node) {
            Channels data = null;
            //
            if ((node != null) && (node.Name == XmlTag)) {
                data = new Channels();
                // Children are fetched by the PTZChannel tag.
                List<MyXmlNode> children = node.GetChildren(Channel.XmlTag);
                // A null from GetChildren is handled the same as no channels.
                if (children != null) {
                    foreach (MyXmlNode item in children) {
                        Channel value = Channel.Decode(item);
                        // A child that fails to decode is dropped, so the list can be shorter than
                        // the number of elements.
                        if (value != null) {
                            data.Add(value);
                        }
                    }
                }
            }
            return data;
        }
        //
        #endregion
        //*********
        //
        // << GET XML FROM DEVICE FUNCTIONS >>
        //
        public static Response Get(Client client) {
            return (new GetRequest(client)).GetResponse();
        }

        public class GetRequest : Request {
            public GetRequest(Client client)
                            : base(client, client.NewHttpRequest(Methods.Get, Uri)) {
            }
            public override Isapi.Response GetResponse(out Exception catchedException) {
                // As with a single channel, the raw reply is disposed at the end of this block,
                // and only the error or the decoded list is carried out.
                using (Isapi.Response response = base.GetResponse(out catchedException)) {
                    if (!response.IsOK()) {
                        return new Isapi.Response(response.Error);
                    }
                    Channels value = Decode((response as HttpResponse).Data.AsString());
                    // Bad XML or a root with the wrong name becomes a General error.
                    if (value == null) {
                        return new Isapi.Response(new Error(Error.Codes.General, null, null));
                    }
                    //
                    return new Response(value);
                }
            }
            //
            private static Channels Decode(string text) {
                MyXml xml = new MyXml();
                if (!xml.ReadText(text)) {
                    return null;
                }
                // The Channels qualifier is needed because the nested string Decode hides the
                // outer name.
                return Channels.Decode(xml.Root);
            }
            //
            public new class Response : Isapi.Response {
                private Channels _data;
                public Response(Channels data) : base(null) {
                    _data = data;
                }
                public Channels Data {
                    get { return _data; }
                }
            }
        }

        //
        // << WRITE XML TO DEVICE FUNCTIONS >>
        //
        public static Response Write(Client client, Channels data) {
            return (new WriteRequest(client, data)).GetResponse();
        }
        /// <summary>
        /// Sends the whole list as one PTZChannelList body with PUT to the collection URI; the body
        /// is encoded at construction.
        /// </summary>
        public class WriteRequest : Request {
            public WriteRequest(Client client, Channels data)
                                : base(client, client.NewHttpRequest(Methods.Put, Uri, new TextContent(Encode(data)))) {
            }
            public override Response GetResponse(out Exception catchedException) {
                using (Response response = base.GetResponse(out catchedException)) {
                    return StatusResponse.DecodeResponseStatus(response);
                }
            }
            private static string Encode(Channels data) {
                MyXml xml = new MyXml();
                Channels.Encode(data, xml.Root);
                return xml.WriteText(false);
            }
        }

        //
        // << POST XML TO DEVICE FUNCTIONS >>
        //
        public static Response Add(Client client, Channel data) {
            return (new AddRequest(client, data)).GetResponse();
        }
        /// <summary>
        /// POSTs a single PTZChannel body, not a list, to the collection URI.
        /// </summary>
        public class AddRequest : Request {
            public AddRequest(Client client, Channel data)
                                : base(client, client.NewHttpRequest(Methods.Post, Uri, new TextContent(Encode(data)))) {
            }
            public override Response GetResponse(out Exception catchedException) {
                using (Response response = base.GetResponse(out catchedException)) {
                    return StatusResponse.DecodeResponseStatus(response);
                }
            }
            /// <summary>
            /// This nested Encode takes a Channel, so the list's Encode is not involved here.
            /// </summary>
            private static string Encode(Channel data) {
                MyXml xml = new MyXml();
                Channel.Encode(data, xml.Root);
                return xml.WriteText(false);
            }
        }
        //
        // << DELETE ON DEVICE FUNCTIONS >>
        //
        public static Response Delete(Client client) {
            return (new DeleteRequest(client)).GetResponse();
        }
        /// <summary>
        /// DELETE on the collection URI with no body; the reply is reduced to a status result.
        /// </summary>
        public class DeleteRequest : Request {
            public DeleteRequest(Client client)
                                : base(client, client.NewHttpRequest(Methods.Delete, Uri)) {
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
