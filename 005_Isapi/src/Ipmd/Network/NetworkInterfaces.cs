/*
 * Holds the device's list of network interfaces, read with one GET and parsed from a
 * NetworkInterfaceList element. Each child element is handled by NetworkInterface.Encode or
 * Decode, so the list adds only the wrapping element and the request plumbing. The nested
 * GetRequest uses the same error rules as the single-interface request.
 */
using Obnenex;
using System;
using System.Collections.Generic;

namespace Isapi.Ipmd.Network {
    /// <summary>
    /// Derives from List, so the decoded collection is the result itself, with no wrapper field.
    /// </summary>
    public class NetworkInterfaces : List<NetworkInterface> {
        private const string Uri = "/ISAPI/System/Network/interfaces";

        public const string XmlTag = "NetworkInterfaceList";

        /// <summary>
        /// A null element in the list is still written, as an empty NetworkInterface element,
        /// because NetworkInterface.Encode(null) returns the bare node.
        /// </summary>
        public static MyXmlNode Encode(NetworkInterfaces data, MyXmlNode node = null) {
            if (node == null) {
                node = new MyXmlNode(XmlTag);
            } else {
                node.Name = XmlTag;
            }
            if (data == null) {
                return node;
            }
            foreach (var te in data) {
                node.AddChild(NetworkInterface.Encode(te));
            }
            return node;
        }

        /// <summary>
        /// Returns null for a missing or misnamed root but an empty list for a root with no
        /// interface children, which lets GetResponse treat only the first case as FormatError.
        /// </summary>
        public static NetworkInterfaces Decode(MyXmlNode node) {
            NetworkInterfaces data = null;
            if (node != null && node.Name == XmlTag) {
                data = new NetworkInterfaces();
                // Only children named NetworkInterface are read; other children of the list
                // element are ignored.
                foreach (MyXmlNode child in node.GetChildren(NetworkInterface.XmlTag)) {
                    NetworkInterface networkInterface = NetworkInterface.Decode(child);
                    if (networkInterface != null)
                        data.Add(networkInterface);
                }
            }
            return data;
        }

        public static Response Get(Client client) {
            return new GetRequest(client).GetResponse();
        }

        public class GetRequest : Request {
            public GetRequest(Client client) : base(client, client.NewHttpRequest(Obnenex.Http.Methods.Get, Uri, null)) { }

            /// <summary>
            /// A non-OK status returns the reply's error, and unparsable XML or a wrong root gives
            /// FormatError. An empty list is still a success.
            /// </summary>
            public override Isapi.Response GetResponse(out Exception catchedException) {
                using (var response = base.GetResponse(out catchedException)) {
                    if (!response.IsOK()) {
                        return new Isapi.Response(response.Error);
                    }
                    var data = Decode(((HttpResponse)response).Data.AsString());
                    if (data == null) {
                        return new Isapi.Response(new Error(Error.Codes.FormatError));
                    }
                    return new Response(data);
                }
            }

            private static NetworkInterfaces Decode(String text) {
                var xml = new MyXml(null);
                if (!xml.ReadText(text)) {
                    return null;
                }
                return NetworkInterfaces.Decode(xml.Root);
            }

            new public class Response : Isapi.Response {
                private NetworkInterfaces _data;

                public Response(NetworkInterfaces data) : base(null) { _data = data; }
                public NetworkInterfaces Data { get { return _data; } }
            }
        }
    }
}
