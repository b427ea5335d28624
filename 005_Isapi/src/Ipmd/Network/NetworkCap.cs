/*
 * Fetches the device's network capability list and maps it to boolean flags. Get sends a GET to
 * the fixed capabilities path, GetRequest decodes the reply text, and the static Decode reads each
 * flag into a field. Four flags are always expected. The others are optional, each paired with a
 * has-flag that Decode sets from the TryGetBool result and Encode checks before writing. There is
 * no write request here; Encode only builds XML from a NetworkCap object.
 */
using System;
using Obnenex;
using static Obnenex.Http;

namespace Isapi.Ipmd.Network
{
    public class NetworkCap
    {
        #region Response

        /// <summary>
        /// GET with no parameters; the path is fixed rather than per interface.
        /// </summary>
        public class GetRequest : Isapi.Request
        {
            public class Response : Isapi.Response
            {
                private NetworkCap _data;

                public Response(NetworkCap data)
                    : base(null)
                {
                    _data = data;
                }

                public NetworkCap Data { get { return _data; } }
            }

            #region Request

            private const string Uri = "/ISAPI/System/Network/capabilities";

            public GetRequest(Client client)
                : base(client, client.NewHttpRequest(Methods.GET, Uri, null))
            {
            }

            #endregion

            #region Response

            /// <summary>
            /// A non-OK reply carries the device error. Text that fails to parse, or whose root is
            /// not NetworkCap, gives ReadError. Otherwise the decoded capabilities come back in
            /// GetRequest.Response.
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

            /// <summary>
            /// Parses the reply and delegates to the static Decode, whose name check rejects any
            /// other root.
            /// </summary>
            private static NetworkCap Decode(string text)
            {
                var xml = new MyXml();
                if (!xml.ReadText(text))
                {
                    return null;
                }

                return NetworkCap.Decode(xml.Root);
            }

            #endregion
        }

        public static Isapi.Response Get(Client client)
        {
            return new GetRequest(client).GetResponse();
        }

        #endregion

        #region Xml Schema and Getter and Setter

        public const string XmlTag = "NetworkCap";

        private const string XmlTag_IsSupportWireless = "isSupportWireless";
        private const string XmlTag_IsSupportPPPoE = "isSupportPPPoE";
        private const string XmlTag_IsSupportBond = "isSupportBond";
        private const string XmlTag_IsSupport802_1x = "isSupport802_1x";
        private const string XmlTag_IsSupportNtp = "isSupportNtp";
        private const string XmlTag_IsSupportFtp = "isSupportFtp";
        private const string XmlTag_IsSupportUpnp = "isSupportUpnp";
        private const string XmlTag_IsSupportPNP = "isSupportPNP";
        private const string XmlTag_IsSupportDdns = "isSupportDdns";
        private const string XmlTag_IsSupportHttps = "isSupportHttps";
        private const string XmlTag_IsSupportExtNetCfg = "isSupportExtNetCfg";
        private const string XmlTag_IsSupportIPFilter = "isSupportIPFilter";
        private const string XmlTag_IsSupportEZVIZ = "isSupportEZVIZ";
        private const string XmlTag_IsSupportEhome = "isSupportEhome";

        /// <summary>
        /// Renames a supplied node to NetworkCap or creates a new one, and returns it empty when
        /// data is null. Booleans are written as lowercase text, so true becomes "true".
        /// </summary>
        public static MyXmlNode Encode(NetworkCap data, MyXmlNode node = null)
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

            // These four flags have no has-flag and are always written, including when they are
            // false.
            node.WriteString(string.Format("/{0}", XmlTag_IsSupportWireless), data.isSupportWireless.ToString().ToLower());
            node.WriteString(string.Format("/{0}", XmlTag_IsSupportPPPoE), data.isSupportPPPoE.ToString().ToLower());
            node.WriteString(string.Format("/{0}", XmlTag_IsSupportBond), data.isSupportBond.ToString().ToLower());
            node.WriteString(string.Format("/{0}", XmlTag_IsSupport802_1x), data.isSupport802_1x.ToString().ToLower());

            // An optional flag is written only when its has-flag is set. For example, with
            // hasIsSupportNtp false and isSupportNtp true, no isSupportNtp element is produced.
            if (data.hasIsSupportNtp)
            {
                node.WriteString(string.Format("/{0}", XmlTag_IsSupportNtp), data.isSupportNtp.ToString().ToLower());
            }

            if (data.hasIsSupportFtp)
            {
                node.WriteString(string.Format("/{0}", XmlTag_IsSupportFtp), data.isSupportFtp.ToString().ToLower());
            }

            if (data.hasIsSupportUpnp)
            {
                node.WriteString(string.Format("/{0}", XmlTag_IsSupportUpnp), data.isSupportUpnp.ToString().ToLower());
            }

            if (data.hasIsSupportPNP)
            {
                node.WriteString(string.Format("/{0}", XmlTag_IsSupportPNP), data.isSupportPNP.ToString().ToLower());
            }

            if (data.hasIsSupportDdns)
            {
                node.WriteString(string.Format("/{0}", XmlTag_IsSupportDdns), data.isSupportDdns.ToString().ToLower());
            }

            if (data.hasIsSupportHttps)
            {
                node.WriteString(string.Format("/{0}", XmlTag_IsSupportHttps), data.isSupportHttps.ToString().ToLower());
            }

            // The SNMP section is a child node built by SnmpCap.Encode and added only when
            // non-null. Its position in this sequence matches the field order and the order of
            // Decode's reads.
            if (data.snmpCap != null)
            {
                node.AddChild(SnmpCap.Encode(data.snmpCap));
            }

            if (data.hasIsSupportExtNetCfg)
            {
                node.WriteString(string.Format("/{0}", XmlTag_IsSupportExtNetCfg), data.isSupportExtNetCfg.ToString().ToLower());
            }

            if (data.hasIsSupportIPFilter)
            {
                node.WriteString(string.Format("/{0}", XmlTag_IsSupportIPFilter), data.isSupportIPFilter.ToString().ToLower());
            }

            if (data.hasIsSupportEZVIZ)
            {
                node.WriteString(string.Format("/{0}", XmlTag_IsSupportEZVIZ), data.isSupportEZVIZ.ToString().ToLower());
            }

            if (data.hasIsSupportEhome)
            {
                node.WriteString(string.Format("/{0}", XmlTag_IsSupportEhome), data.isSupportEhome.ToString().ToLower());
            }

            return node;
        }

        /// <summary>
        /// Returns null unless the node exists and is named NetworkCap.
        /// </summary>
        public static NetworkCap Decode(MyXmlNode node)
        {
            NetworkCap data = null;

            if (node != null && node.Name == XmlTag)
            {
                data = new NetworkCap();

                // The return values for these four are ignored, so a missing element cannot be
                // told apart from one that was read.
                node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportWireless), out data.isSupportWireless);
                node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportPPPoE), out data.isSupportPPPoE);
                node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportBond), out data.isSupportBond);
                node.TryGetBool(string.Format("/{0}", XmlTag_IsSupport802_1x), out data.isSupport802_1x);
                // Each has-flag records whether TryGetBool found and read its element. A reply
                // with isSupportNtp set to true gives hasIsSupportNtp true and isSupportNtp true;
                // a reply without that element leaves hasIsSupportNtp false.
                data.hasIsSupportNtp = node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportNtp), out data.isSupportNtp);
                data.hasIsSupportFtp = node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportFtp), out data.isSupportFtp);
                data.hasIsSupportUpnp = node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportUpnp), out data.isSupportUpnp);
                data.hasIsSupportPNP = node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportPNP), out data.isSupportPNP);
                data.hasIsSupportDdns = node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportDdns), out data.isSupportDdns);
                data.hasIsSupportHttps = node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportHttps), out data.isSupportHttps);
                // snmpCap stays null when SnmpCap.Decode rejects what GetChild returns for its
                // tag.
                data.snmpCap = SnmpCap.Decode(node.GetChild(SnmpCap.XmlTag));
                data.hasIsSupportExtNetCfg = node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportExtNetCfg), out data.isSupportExtNetCfg);
                data.hasIsSupportIPFilter = node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportIPFilter), out data.isSupportIPFilter);
                data.hasIsSupportEZVIZ = node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportEZVIZ), out data.isSupportEZVIZ);
                data.hasIsSupportEhome = node.TryGetBool(string.Format("/{0}", XmlTag_IsSupportEhome), out data.isSupportEhome);
            }

            return data;
        }

        #endregion

        #region Element

        public bool isSupportWireless = false;
        public bool isSupportPPPoE = false;
        public bool isSupportBond = false;
        public bool isSupport802_1x = false;
        /// <summary>
        /// Each has-flag pairs with the field after it. Decode sets it, and it controls whether
        /// Encode writes that field.
        /// </summary>
        public bool hasIsSupportNtp = false;
        public bool isSupportNtp = false;
        public bool hasIsSupportFtp = false;
        public bool isSupportFtp = false;
        public bool hasIsSupportUpnp = false;
        public bool isSupportUpnp = false;
        public bool hasIsSupportPNP = false;
        public bool isSupportPNP = false;
        public bool hasIsSupportDdns = false;
        public bool isSupportDdns = false;
        public bool hasIsSupportHttps = false;
        public bool isSupportHttps = false;
        public SnmpCap snmpCap = null;
        public bool hasIsSupportExtNetCfg = false;
        public bool isSupportExtNetCfg = false;
        public bool hasIsSupportIPFilter = false;
        public bool isSupportIPFilter = false;
        public bool hasIsSupportEZVIZ = false;
        public bool isSupportEZVIZ = false;
        public bool hasIsSupportEhome = false;
        public bool isSupportEhome = false;

        #endregion
    }
}
