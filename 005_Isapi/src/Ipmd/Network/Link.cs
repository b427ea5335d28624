/*
 * Reads and writes an interface's link settings: MAC address, auto-negotiation, speed, duplex and
 * MTU. Get and Write send a GET or a PUT to the interface's link path. The static Encode/Decode
 * pair maps between the Link XML node and the public fields. Unlike the optional members in the
 * other network classes, every field is written on encode, and no presence flags are kept on
 * decode.
 */
using System;
using System.Collections.Generic;
using Obnenex;
using static Obnenex.Http;

namespace Isapi.Ipmd.Network
{
    public class Link
    {
        #region

        /// <summary>
        /// Speed values here are strings while the speed field is an int, so matching against them
        /// needs speed.ToString(); for example, 100 gives "100". Neither list is consulted by
        /// Encode or Decode.
        /// </summary>
        public static readonly List<string> Speed_EnumList = new List<string>() {"10", "100", "1000"};
        public static readonly List<string> Duplex_EnumList = new List<string>() {"half", "full"};

        #endregion

        #region Response

        public class GetRequest : Isapi.Request
        {
            public class Response : Isapi.Response
            {
                private Link _data;

                public Response(Link data)
                    : base(null)
                {
                    _data = data;
                }

                public Link Data { get { return _data; } }
            }

            #region Request

            private const string UriX = "/ISAPI/System/Network/interfaces/{0}/link";

            public GetRequest(Client client, string id)
                : base(client, client.NewHttpRequest(Methods.GET, string.Format(UriX, id), null))
            {
            }

            #endregion

            #region Response

            /// <summary>
            /// A non-OK reply keeps the device error. Unreadable text, or a root other than Link,
            /// gives ReadError. Success returns GetRequest.Response with the decoded Link.
            /// </summary>
            public override Isapi.Response GetResponse(out Exception catchedException)
            {
                using (var response = base.GetResponse(out catchedException))
                {
                    if (!response.IsOK())
                    {
                        return new Isapi.Response(response.Error);
                    }

                    var data = Decode((response as HttpResponse).Data.AsString());
                    if (data == null)
                    {
                        return new Isapi.Response(new Error(Error.Codes.ReadError));
                    }

                    return new Response(data);
                }
            }

            private static Link Decode(string text)
            {
                var xml = new MyXml();
                if (!xml.ReadText(text))
                {
                    return null;
                }

                return Link.Decode(xml.Root);
            }

            #endregion
        }

        public class WriteRequest : Isapi.Request
        {
            #region Request

            private const string UriX = "/ISAPI/System/Network/interfaces/{0}/link";

            /// <summary>
            /// The Link is encoded to text while the request is being built, so edits made
            /// afterwards are not sent.
            /// </summary>
            public WriteRequest(Client client, string id, Link link)
                : base(client, client.NewHttpRequest(Methods.PUT, string.Format(UriX, id), new Obnenex.Http.Client.TextContent(Encode(link))))
            {
            }

            #endregion

            #region Response

            public override Isapi.Response GetResponse(out Exception catchedException)
            {
                using (var response = base.GetResponse(out catchedException))
                {
                    return StatusResponse.DecodeResponseStatus(response);
                }
            }

            private static string Encode(Link link)
            {
                var xml = new MyXml();
                Link.Encode(link, xml.Root);

                return xml.WriteText();
            }

            #endregion
        }

        public static Isapi.Response Get(Client client, string id)
        {
            return new GetRequest(client, id).GetResponse();
        }

        public static Isapi.Response Write(Client client, string id, Link link)
        {
            return new WriteRequest(client, id, link).GetResponse();
        }

        #endregion

        #region Xml Schema, Getter and Setter

        public const string XmlTag = "Link";

        private const string XmlTag_MACAddress = "MACAddress";
        private const string XmlTag_autoNegotiation = "autoNegotiation";
        private const string XmlTag_speed = "speed";
        private const string XmlTag_duplex = "duplex";
        private const string XmlTag_MTU = "MTU";

        /// <summary>
        /// Every element is written unconditionally, including a null MACAddress or duplex and a
        /// zero speed or MTU. All fields must therefore hold intended values before a write.
        /// </summary>
        public static MyXmlNode Encode(Link data, MyXmlNode node = null)
        {
            if (node == null)
            {
                node = new MyXmlNode(XmlTag);
            }
            else
            {
                node.Name = XmlTag;
            }

            if (data == null)
            {
                return node;
            }

            node.WriteString(string.Format("/{0}", XmlTag_MACAddress), data.MACAddress);
            // bool.ToString gives True or False, and ToLower turns that into true or false.
            node.WriteString(string.Format("/{0}", XmlTag_autoNegotiation), data.autoNegotiation.ToString().ToLower());
            node.WriteInt(string.Format("/{0}", XmlTag_speed), data.speed);
            node.WriteString(string.Format("/{0}", XmlTag_duplex), data.duplex);
            node.WriteInt(string.Format("/{0}", XmlTag_MTU), data.MTU);

            return node;
        }

        /// <summary>
        /// Returns null unless the node exists and is named Link.
        /// </summary>
        public static Link Decode(MyXmlNode node)
        {
            Link data = null;

            if (node != null && node.Name == XmlTag)
            {
                data = new Link();

                node.TryGetString(string.Format("/{0}", XmlTag_MACAddress), out data.MACAddress);
                // The TryGet results are discarded, so Link keeps no record of which elements were
                // present in the reply.
                node.TryGetBool(string.Format("/{0}", XmlTag_autoNegotiation), out data.autoNegotiation);
                node.TryGetInt(string.Format("/{0}", XmlTag_speed), out data.speed);
                node.TryGetString(string.Format("/{0}", XmlTag_duplex), out data.duplex);
                node.TryGetInt(string.Format("/{0}", XmlTag_MTU), out data.MTU);
            }

            return data;
        }

        #endregion

        #region Element

        public string MACAddress;
        public bool autoNegotiation;
        public int speed;
        public string duplex;
        public int MTU;

        #endregion
    }
}
