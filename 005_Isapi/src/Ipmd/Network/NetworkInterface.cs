/*
 * Maps one network interface between its XML form and fields, and reads or replaces it on a device
 * over HTTP at a path built from the interface id. Encode and Decode convert between the object
 * and a MyXmlNode, and the nested requests pass through them: GetRequest parses the reply body
 * into an object, and WriteRequest serializes an object into the PUT body. Optional parts stay
 * null when absent, and defaultConnection is kept with a separate presence flag.
 */
using Obnenex;
using static Obnenex.Http.Client;
using System;

namespace Isapi.Ipmd.Network {
    public class NetworkInterface {
        /// <summary>
        /// The id is inserted as given with no escaping, so id "1" yields
        /// "/ISAPI/System/Network/interfaces/1".
        /// </summary>
        private const string UriX = "/ISAPI/System/Network/interfaces/{0}";

        public const string XmlTag = "NetworkInterface";
        private const string XmlTag_id = "id";
        private const string XmlTag_defaultConnection = "defaultConnection";

        public string id;
        public IPAddress ipAddress;
        public Wireless wireless = null;
        public Discovery discovery = null;
        public Link link = null;
        /// <summary>
        /// True only when defaultConnection was read from XML or should be written; otherwise the
        /// element is left out on encode.
        /// </summary>
        public bool hasDefaultConnection = false;
        public bool defaultConnection = false;

        /// <summary>
        /// A supplied node is renamed to the element tag and filled in place, so a caller can pass
        /// a document root. A null data yields an empty element.
        /// </summary>
        public static MyXmlNode Encode(NetworkInterface data, MyXmlNode node = null) {
            if (node == null) {
                node = new MyXmlNode(XmlTag);
            } else {
                node.Name = XmlTag;
            }
            if (data == null) {
                return node;
            }
            node.WriteString("/" + XmlTag_id, data.id);
            node.AddChild(IPAddress.Encode(data.ipAddress));
            if (data.wireless != null) node.AddChild(Wireless.Encode(data.wireless));
            if (data.discovery != null) node.AddChild(Discovery.Encode(data.discovery));
            if (data.link != null) node.AddChild(Link.Encode(data.link));
            // Writes "true" or "false" in lower case, because bool.ToString gives "True" or
            // "False".
            if (data.hasDefaultConnection) node.WriteString("/" + XmlTag_defaultConnection, data.defaultConnection.ToString().ToLower());
            return node;
        }

        /// <summary>
        /// Returns null when the node is missing or has another name, so callers can tell a wrong
        /// document from an empty interface.
        /// </summary>
        public static NetworkInterface Decode(MyXmlNode node) {
            var data = new NetworkInterface();
            if (node != null && node.Name == XmlTag) {
                node.TryGetString("/" + XmlTag_id, out data.id);
                data.ipAddress = IPAddress.Decode(node.GetChild("IPAddress"));
                data.wireless = Wireless.Decode(node.GetChild("Wireless"));
                data.discovery = Discovery.Decode(node.GetChild("Discovery"));
                data.link = Link.Decode(node.GetChild("Link"));
                // The result of TryGetBool becomes the presence flag, so a decoded interface
                // writes defaultConnection back only if it was present.
                data.hasDefaultConnection = node.TryGetBool("/" + XmlTag_defaultConnection, out data.defaultConnection);
            } else {
                data = null;
            }
            return data;
        }

        public static Response Get(Client client, string id) {
            return new GetRequest(client, id).GetResponse();
        }

        public static Response Write(Client client, string id, NetworkInterface networkInterface) {
            return new WriteRequest(client, id, networkInterface).GetResponse();
        }

        public class GetRequest : Request {
            public GetRequest(Client client, string id) : base(client,
                    client.NewHttpRequest(Obnenex.Http.Methods.Get, string.Format(UriX, id), null)) { }

            /// <summary>
            /// A non-OK reply returns its own error. A body that does not parse, or whose root is
            /// not NetworkInterface, gives FormatError. Only success returns the nested Response
            /// carrying Data.
            /// </summary>
            public override Isapi.Response GetResponse(out Exception catchedException) {
                using (var response = base.GetResponse(out catchedException)) {
                    if (!response.IsOK()) {
                        return new Isapi.Response(response.Error);
                    }
                    // The data is decoded into objects before the using block disposes the
                    // response.
                    var data = Decode(((HttpResponse)response).Data.AsString());
                    if (data == null) {
                        return new Isapi.Response(new Error(Error.Codes.FormatError));
                    }
                    return new Response(data);
                }
            }

            private static NetworkInterface Decode(String text) {
                var xml = new MyXml(null);
                if (!xml.ReadText(text)) {
                    return null;
                }
                return NetworkInterface.Decode(xml.Root);
            }

            /// <summary>
            /// Hides the inherited Response name, so a caller must cast the returned Isapi.Response
            /// to this type to reach Data.
            /// </summary>
            new public class Response : Isapi.Response {
                private NetworkInterface _data;

                public Response(NetworkInterface data) : base(null) { _data = data; }
                public NetworkInterface Data { get { return _data; } }
            }
        }

        public class WriteRequest : Request {
            public WriteRequest(Client client, string id, NetworkInterface networkInterface) : base(client,
                    client.NewHttpRequest(Obnenex.Http.Methods.Put, string.Format(UriX, id),
                        new TextContent(Encode(networkInterface)))) { }

            /// <summary>
            /// The reply body is not parsed; only its status is turned into the result.
            /// </summary>
            public override Response GetResponse(out Exception catchedException) {
                using (var response = base.GetResponse(out catchedException)) {
                    return StatusResponse.DecodeResponseStatus(response);
                }
            }

            /// <summary>
            /// Encoding into xml.Root renames that root to NetworkInterface, making it the document
            /// element of the PUT body.
            /// </summary>
            private static String Encode(NetworkInterface networkInterface) {
                var xml = new MyXml(null);
                NetworkInterface.Encode(networkInterface, xml.Root);
                return xml.WriteText(false);
            }
        }
    }
}
