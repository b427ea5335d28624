/*
 * Reads and writes one network interface's IP configuration as XML over HTTP. Get and Write wrap
 * GetRequest (GET) and WriteRequest (PUT) against the interface-specific ipAddress path. The
 * request classes turn the reply text into an object or the object into body text, and the static
 * Encode/Decode pairs map between MyXmlNode trees and the public fields. Nested classes for the
 * gateway, the two DNS entries and the IPv6 mode repeat the same Encode/Decode pattern, and
 * Ipv6Mode holds a V6Addresses list of V6Address items. Every Decode returns null when its node is
 * absent or has another name, and Encode skips optional members that are empty, null or not
 * flagged present.
 */
using System;
using System.Collections.Generic;
using Obnenex;
using static Obnenex.Http;

namespace Isapi.Ipmd.Network
{
    public class IPAddress
    {
        #region Element Description

        // /ISAPI/System/Network/interfaces/<ID>/ipAddress

        public static readonly List<string> AddressingType_EnumList = new List<string>() { "static", "dynamic", "apipa" };

        #endregion

        #region Response

        /// <summary>
        /// Issues a GET for one interface's address settings. The reply body is parsed into an
        /// IPAddress and wrapped in the nested Response; if that fails, an error response is
        /// returned instead.
        /// </summary>
        public class GetRequest : Isapi.Request
        {
            /// <summary>
            /// Success result of GetRequest. It passes null as the error to the base, and Data
            /// carries the decoded settings.
            /// </summary>
            public class Response : Isapi.Response
            {
                private IPAddress _data;

                public Response(IPAddress data)
                    : base(null)
                {
                    _data = data;
                }

                public IPAddress Data { get { return _data; } }
            }

            #region Request

            /// <summary>
            /// The interface id fills {0}, so id "1" gives
            /// /ISAPI/System/Network/interfaces/1/ipAddress. string.Format inserts the id as given,
            /// with no escaping.
            /// </summary>
            private const string UriX = "/ISAPI/System/Network/interfaces/{0}/ipAddress";

            public GetRequest(Client client, string id)
                : base(client, client.NewHttpRequest(Methods.GET, string.Format(UriX, id), null))
            {
            }

            #endregion

            #region Response

            /// <summary>
            /// There are three outcomes. A non-OK reply yields a plain Isapi.Response carrying its
            /// error. A body that cannot be parsed, or whose root is not IPAddress, yields
            /// ReadError. Otherwise the result is a GetRequest.Response with the data. The using
            /// block disposes the base response on every path, after the returned response has been
            /// built.
            /// </summary>
            public override Isapi.Response GetResponse(out Exception catchedException)
            {
                using (Isapi.Response response = base.GetResponse(out catchedException))
                {
                    if (!response.IsOK())
                    {
                        return new Isapi.Response(response.Error);
                    }

                    // The body is read as text and decoded here, while the using block still holds
                    // the base response open.
                    var data = Decode((response as HttpResponse).Data.AsString());
                    // Null covers both unreadable XML and a root element with another name,
                    // because both Decode steps report failure that way.
                    if (data == null)
                    {
                        return new Isapi.Response(new Error(Error.Codes.ReadError));
                    }

                    return new Response(data);
                }
            }

            /// <summary>
            /// Parses the text into MyXml and hands its root to the static IPAddress.Decode, which
            /// performs the root-name check.
            /// </summary>
            private static IPAddress Decode(string text)
            {
                var xml = new MyXml();
                if (!xml.ReadText(text))
                {
                    return null;
                }

                return IPAddress.Decode(xml.Root);
            }

            #endregion
        }

        /// <summary>
        /// Sends an IPAddress as XML in a PUT to the same interface path and reports the device's
        /// status reply.
        /// </summary>
        public class WriteRequest : Isapi.Request
        {
            #region Request

            private const string UriX = "/ISAPI/System/Network/interfaces/{0}/ipAddress";

            /// <summary>
            /// The body is encoded to text while the request is being built, so changes made to
            /// ipAddress afterwards are not sent by this request.
            /// </summary>
            public WriteRequest(Client client, string id, IPAddress ipAddress)
                : base(client, client.NewHttpRequest(Methods.PUT, string.Format(UriX, id), new Obnenex.Http.Client.TextContent(Encode(ipAddress))))
            {
            }

            #endregion

            #region Response

            public override Isapi.Response GetResponse(out Exception catchedException)
            {
                using (Isapi.Response response = base.GetResponse(out catchedException))
                {
                    // StatusResponse.DecodeResponseStatus builds the result from the reply. The
                    // call sits inside the using block so the response is still open while it is
                    // read.
                    return StatusResponse.DecodeResponseStatus(response);
                }
            }

            /// <summary>
            /// Encodes into the document root, which IPAddress.Encode renames to IPAddress. A null
            /// ipAddress still produces an empty IPAddress element as the body.
            /// </summary>
            private static string Encode(IPAddress ipAddress)
            {
                var xml = new MyXml();
                IPAddress.Encode(ipAddress, xml.Root);

                return xml.WriteText();
            }

            #endregion
        }

        /// <summary>
        /// Builds and sends a GetRequest in one call. On success the result is a
        /// GetRequest.Response whose Data holds the settings.
        /// </summary>
        public static Isapi.Response Get(Client client, string id)
        {
            return new GetRequest(client, id).GetResponse();
        }

        /// <summary>
        /// Builds and sends a WriteRequest for the given interface id. The result comes from the
        /// device's status reply.
        /// </summary>
        public static Isapi.Response Write(Client client, string id, IPAddress ipAddress)
        {
            return new WriteRequest(client, id, ipAddress).GetResponse();
        }

        #endregion

        #region Xml Schema, Getter and Setter

        public const string XmlTag = "IPAddress";

        private const string XmlTag_ipVersion = "ipVersion";
        private const string XmlTag_addressingType = "addressingType";
        private const string XmlTag_ipAddress = "ipAddress";
        private const string XmlTag_subnetMask = "subnetMask";
        private const string XmlTag_ipv6Address = "ipv6Address";
        private const string XmlTag_bitMask = "bitMask";

        /// <summary>
        /// Fills the given node, or a new one, with the fields as child elements and returns it. A
        /// supplied node is renamed to IPAddress, which lets callers pass a document root.
        /// ipVersion and addressingType are always written, even when null. The other strings are
        /// written only when non-empty, bitMask only when hasBitMask is set, and each nested object
        /// only when non-null.
        /// </summary>
        public static MyXmlNode Encode(IPAddress data, MyXmlNode node = null)
        {
            if (node == null)
            {
                node = new MyXmlNode(XmlTag);
            }
            else
            {
                node.Name = XmlTag;
            }

            // A null IPAddress still yields a correctly named, empty element rather than null.
            if (data == null)
            {
                return node;
            }

            node.WriteString(string.Format("/{0}", XmlTag_ipVersion), data.ipVersion);
            node.WriteString(string.Format("/{0}", XmlTag_addressingType), data.addressingType);
            if (!string.IsNullOrEmpty(data.ipAddress)) node.WriteString(string.Format("/{0}", XmlTag_ipAddress), data.ipAddress);
            if (!string.IsNullOrEmpty(data.subnetMask)) node.WriteString(string.Format("/{0}", XmlTag_subnetMask), data.subnetMask);
            if (!string.IsNullOrEmpty(data.ipv6Address)) node.WriteString(string.Format("/{0}", XmlTag_ipv6Address), data.ipv6Address);
            // Presence is decided by hasBitMask, not by the value. A bitMask of 0 with hasBitMask
            // true is written as 0, while a bitMask of 64 with hasBitMask false is left out.
            if (data.hasBitMask) node.WriteInt(string.Format("/{0}", XmlTag_bitMask), data.bitMask);
            // Nested objects are built as fresh nodes by their own Encode and appended as children
            // of this node.
            if (data.defaultGateway != null) node.AddChild(IPAddress.DefaultGateway.Encode(data.defaultGateway));
            if (data.primaryDNS != null) node.AddChild(IPAddress.PrimaryDNS.Encode(data.primaryDNS));
            if (data.secondaryDNS != null) node.AddChild(IPAddress.SecondaryDNS.Encode(data.secondaryDNS));
            if (data.ipv6Mode != null) node.AddChild(IPAddress.Ipv6Mode.Encode(data.ipv6Mode));

            return node;
        }

        /// <summary>
        /// Returns null unless the node exists and is named IPAddress. Otherwise each field is read
        /// from its matching child path.
        /// </summary>
        public static IPAddress Decode(MyXmlNode node)
        {
            IPAddress data = null;

            if (node != null && node.Name == XmlTag)
            {
                data = new IPAddress();

                node.TryGetString(string.Format("/{0}", XmlTag_ipVersion), out data.ipVersion);
                node.TryGetString(string.Format("/{0}", XmlTag_addressingType), out data.addressingType);
                node.TryGetString(string.Format("/{0}", XmlTag_ipAddress), out data.ipAddress);
                node.TryGetString(string.Format("/{0}", XmlTag_subnetMask), out data.subnetMask);
                node.TryGetString(string.Format("/{0}", XmlTag_ipv6Address), out data.ipv6Address);
                // The TryGetInt result records whether bitMask came from the reply, so a later
                // Encode writes it back only if it was present.
                data.hasBitMask = node.TryGetInt(string.Format("/{0}", XmlTag_bitMask), out data.bitMask);
                // Each nested Decode receives whatever GetChild returns for its tag. It yields
                // null when that child is missing or misnamed, so absent sections stay null.
                data.defaultGateway = IPAddress.DefaultGateway.Decode(node.GetChild(IPAddress.DefaultGateway.XmlTag));
                data.primaryDNS = IPAddress.PrimaryDNS.Decode(node.GetChild(IPAddress.PrimaryDNS.XmlTag));
                data.secondaryDNS = IPAddress.SecondaryDNS.Decode(node.GetChild(IPAddress.SecondaryDNS.XmlTag));
                data.ipv6Mode = IPAddress.Ipv6Mode.Decode(node.GetChild(Ipv6Mode.XmlTag));
            }

            return data;
        }

        #endregion

        #region Element

        /// <summary>
        /// IP Version
        /// </summary>
        public string ipVersion;

        /// <summary>
        /// IP Addressing Type
        /// </summary>
        public string addressingType;

        /// <summary>
        /// IP Address
        /// </summary>
        public string ipAddress = null;

        /// <summary>
        /// IP Subnet mask
        /// </summary>
        public string subnetMask = null;

        /// <summary>
        /// IPv6
        /// </summary>
        public string ipv6Address = null;

        /// <summary>
        /// Marks bitMask as present. Decode sets it from TryGetInt, and Encode writes bitMask only
        /// when it is true.
        /// </summary>
        public bool hasBitMask = false;

        /// <summary>
        /// Meaningful only when hasBitMask is true; otherwise Encode ignores it.
        /// </summary>
        public int bitMask = 0;

        public DefaultGateway defaultGateway = null;

        public PrimaryDNS primaryDNS = null;

        public SecondaryDNS secondaryDNS = null;

        public Ipv6Mode ipv6Mode = null;

        #endregion

        #region

        /// <summary>
        /// Gateway entry holding an IPv4 and an IPv6 address. Each address is written only when
        /// non-empty, and Decode returns null unless the node is named DefaultGateway.
        /// </summary>
        public class DefaultGateway
        {
            public const string XmlTag = "DefaultGateway";

            public static MyXmlNode Encode(DefaultGateway data, MyXmlNode node = null)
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

                // These tag names resolve to the nested class's own private constants declared
                // below, not the outer class's constants of the same name.
                if (!string.IsNullOrEmpty(data.ipAddress)) node.WriteString(string.Format("/{0}", XmlTag_ipAddress), data.ipAddress);
                if (!string.IsNullOrEmpty(data.ipv6Address)) node.WriteString(string.Format("/{0}", XmlTag_ipv6Address), data.ipv6Address);

                return node;
            }

            public static DefaultGateway Decode(MyXmlNode node)
            {
                DefaultGateway data = null;

                if (node != null && node.Name == XmlTag)
                {
                    data = new DefaultGateway();

                    node.TryGetString(string.Format("/{0}", XmlTag_ipAddress), out data.ipAddress);
                    node.TryGetString(string.Format("/{0}", XmlTag_ipv6Address), out data.ipv6Address);
                }

                return data;
            }

            private const string XmlTag_ipAddress = "ipAddress";
            private const string XmlTag_ipv6Address = "ipv6Address";

            public string ipAddress;
            public string ipv6Address;
        }

        /// <summary>
        /// Same shape and rules as DefaultGateway, under the PrimaryDNS tag.
        /// </summary>
        public class PrimaryDNS
        {
            public const string XmlTag = "PrimaryDNS";

            public static MyXmlNode Encode(PrimaryDNS data, MyXmlNode node = null)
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

                if (!string.IsNullOrEmpty(data.ipAddress)) node.WriteString(string.Format("/{0}", XmlTag_ipAddress), data.ipAddress);
                if (!string.IsNullOrEmpty(data.ipv6Address)) node.WriteString(string.Format("/{0}", XmlTag_ipv6Address), data.ipv6Address);

                return node;
            }

            public static PrimaryDNS Decode(MyXmlNode node)
            {
                PrimaryDNS data = null;

                if (node != null && node.Name == XmlTag)
                {
                    data = new PrimaryDNS();

                    node.TryGetString(string.Format("/{0}", XmlTag_ipAddress), out data.ipAddress);
                    node.TryGetString(string.Format("/{0}", XmlTag_ipv6Address), out data.ipv6Address);
                }

                return data;
            }

            private const string XmlTag_ipAddress = "ipAddress";
            private const string XmlTag_ipv6Address = "ipv6Address";

            public string ipAddress;
            public string ipv6Address;
        }

        /// <summary>
        /// Same shape and rules as DefaultGateway, under the SecondaryDNS tag.
        /// </summary>
        public class SecondaryDNS
        {
            public const string XmlTag = "SecondaryDNS";

            public static MyXmlNode Encode(SecondaryDNS data, MyXmlNode node = null)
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

                if (!string.IsNullOrEmpty(data.ipAddress)) node.WriteString(string.Format("/{0}", XmlTag_ipAddress), data.ipAddress);
                if (!string.IsNullOrEmpty(data.ipv6Address)) node.WriteString(string.Format("/{0}", XmlTag_ipv6Address), data.ipv6Address);

                return node;
            }

            public static SecondaryDNS Decode(MyXmlNode node)
            {
                SecondaryDNS data = null;

                if (node != null && node.Name == XmlTag)
                {
                    data = new SecondaryDNS();

                    node.TryGetString(string.Format("/{0}", XmlTag_ipAddress), out data.ipAddress);
                    node.TryGetString(string.Format("/{0}", XmlTag_ipv6Address), out data.ipv6Address);
                }

                return data;
            }

            private const string XmlTag_ipAddress = "ipAddress";
            private const string XmlTag_ipv6Address = "ipv6Address";

            public string ipAddress;
            public string ipv6Address;
        }

        /// <summary>
        /// One IPv6 address entry inside ipv6AddressList. Each string is written only when
        /// non-empty, and bitMask follows the same hasBitMask presence rule as the outer class.
        /// </summary>
        public class V6Address
        {
            public const string XmlTag = "v6Address";

            public static MyXmlNode Encode(V6Address data, MyXmlNode node = null)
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

                if (!string.IsNullOrEmpty(data.id)) node.WriteString(string.Format("/{0}", XmlTag_id), data.id);
                if (!string.IsNullOrEmpty(data.type)) node.WriteString(string.Format("/{0}", XmlTag_type), data.type);
                if (!string.IsNullOrEmpty(data.address)) node.WriteString(string.Format("/{0}", XmlTag_address), data.address);
                if (data.hasBitMask) node.WriteInt(string.Format("/{0}", XmlTag_bitMask), data.bitMask);

                return node;
            }

            public static V6Address Decode(MyXmlNode node)
            {
                V6Address data = null;

                if (node != null && node.Name == XmlTag)
                {
                    data = new V6Address();

                    node.TryGetString(string.Format("/{0}", XmlTag_id), out data.id);
                    node.TryGetString(string.Format("/{0}", XmlTag_type), out data.type);
                    node.TryGetString(string.Format("/{0}", XmlTag_address), out data.address);
                    data.hasBitMask = node.TryGetInt(string.Format("/{0}", XmlTag_bitMask), out data.bitMask);
                }

                return data;
            }

            #region XML Schema, Getter and Setter

            private const string XmlTag_id = "id";
            private const string XmlTag_type = "type";
            private const string XmlTag_address = "address";
            private const string XmlTag_bitMask = "bitMask";

            #endregion

            #region

            /// <summary>
            /// Lists the type values ra, manual and dhcp. Encode and Decode store type as given and
            /// do not check it against this list.
            /// </summary>
            public static readonly List<string> Type_EnumList = new List<string>() { "ra", "manual", "dhcp" };

            #endregion

            #region Element

            public string id = null;

            public string type = null;

            public string address = null;

            public bool hasBitMask = false;

            public int bitMask = 0;

            #endregion
        }

        /// <summary>
        /// List of V6Address entries. It encodes as an ipv6AddressList element with one v6Address
        /// child per item, in list order.
        /// </summary>
        public class V6Addresses : List<V6Address>
        {
            public const string XmlTag = "ipv6AddressList";

            public static MyXmlNode Encode(V6Addresses data, MyXmlNode node = null)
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

                // A null item is still encoded, as an empty v6Address element, because
                // V6Address.Encode returns a named node for null data.
                foreach (var item in data)
                {
                    node.AddChild(V6Address.Encode(item));
                }

                return node;
            }

            public static V6Addresses Decode(MyXmlNode node)
            {
                V6Addresses data = null;

                if (node != null && node.Name == XmlTag)
                {
                    data = new V6Addresses();

                    // Only children with the v6Address tag are read. The null check drops any
                    // entry that V6Address.Decode rejects.
                    foreach (var item in node.GetChildren(V6Address.XmlTag))
                    {
                        var v6Address = V6Address.Decode(item);
                        if (v6Address != null)
                        {
                            data.Add(v6Address);
                        }
                    }
                }

                return data;
            }
        }

        /// <summary>
        /// IPv6 mode section holding the addressing type and an optional address list. If GetChild
        /// finds no ipv6AddressList, v6Addresses stays null; an empty list element yields an empty
        /// list.
        /// </summary>
        public class Ipv6Mode
        {
            public const string XmlTag = "Ipv6Mode";

            public static MyXmlNode Encode(Ipv6Mode data, MyXmlNode node = null)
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

                if (!string.IsNullOrEmpty(data.ipV6AddressingType)) node.WriteString(string.Format("/{0}", XmlTag_ipV6AddressingType), data.ipV6AddressingType);
                // The list is appended only when non-null. An empty list is still written, as an
                // empty ipv6AddressList element.
                if (data.v6Addresses != null) node.AddChild(IPAddress.V6Addresses.Encode(data.v6Addresses));

                return node;
            }

            public static Ipv6Mode Decode(MyXmlNode node)
            {
                Ipv6Mode data = null;

                if (node != null && node.Name == XmlTag)
                {
                    data = new Ipv6Mode();

                    node.TryGetString(string.Format("/{0}", XmlTag_ipV6AddressingType), out data.ipV6AddressingType);
                    data.v6Addresses = IPAddress.V6Addresses.Decode(node.GetChild(V6Addresses.XmlTag));
                }

                return data;
            }

            private const string XmlTag_ipV6AddressingType = "ipV6AddressingType";

            public string ipV6AddressingType = null;
            public V6Addresses v6Addresses = null;
        }

        #endregion
    }
}
