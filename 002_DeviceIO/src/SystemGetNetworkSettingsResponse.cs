/*
 * Carries the network settings a device reports: the DHCP flag plus an optional address, subnet
 * mask and default gateway, under the GetNetworkSettings function name with error code 0. Encode
 * writes Dhcp always and each address only when it is set; Decode reads them back and leaves any
 * missing or unparseable address null. The address properties never return null but substitute a
 * zero address, so HasIPAddress, HasSubnetMask and HasDefaultGateway are the way to tell a
 * reported value from an absent one. The tag strings match those of
 * SystemChangeNetworkSettingsCommand apart from Reboot.
 */
using Obnenex;
using System.Net;

namespace DeviceIO
{
    /// <summary>
    /// Class to describe SystemGetNetworkSettings response.
    /// </summary>
    public class SystemGetNetworkSettingsResponse : SystemResponse
    {
        public const string TagDhcp = "Dhcp";
        public const string TagIPAddress = "IPAddress";
        public const string TagSubnetMask = "SubnetMask";
        public const string TagDefaultGateway = "DefaultGateway";

        /// <summary>
        /// Error codes a driver answers with; the numbers are those of Error.Codes, so they read
        /// back as the same codes in any Response.
        /// </summary>
        public enum Type
        {
            Refused = (int)Obnenex.Error.Codes.Refused,
            Error = (int)Obnenex.Error.Codes.Failed
        }

        bool _dhcp;
        IPAddress _ipAddress;
        IPAddress _subnetMask;
        IPAddress _defaultGateway;

        /// <summary>
        /// Null addresses are allowed and mean the value was not reported.
        /// </summary>
        public SystemGetNetworkSettingsResponse(bool dhcp, IPAddress ipAddress, IPAddress subnetMask, IPAddress defaultGateway) : base(SystemGetNetworkSettingsCommand.Function, 0, null, null)
        {
            _dhcp = dhcp;
            _ipAddress = ipAddress;
            _subnetMask = subnetMask;
            _defaultGateway = defaultGateway;
        }

        /// <summary>
        /// Generate a string to represent the arguments to the response.
        /// </summary>
        public override string ArgumentsString
        {
            get
            {
                return string.Format("{0}, {1}, {2}, {3}", _dhcp, _ipAddress, _subnetMask, _defaultGateway);
            }
        }

        public bool Dhcp
        {
            get { return _dhcp; }
        }

        public IPAddress IPAddress
        {
            get { return HasIPAddress() ? _ipAddress : new IPAddress(new byte[4]); }
        }

        public bool HasIPAddress()
        {
            return _ipAddress != null;
        }

        public IPAddress SubnetMask
        {
            get { return HasSubnetMask() ? _subnetMask : new IPAddress(new byte[4]); }
        }

        public bool HasSubnetMask()
        {
            return _subnetMask != null;
        }

        public IPAddress DefaultGateway
        {
            get { return HasDefaultGateway() ? _defaultGateway : new IPAddress(new byte[4]); }
        }

        public bool HasDefaultGateway()
        {
            return _defaultGateway != null;
        }

        /// <summary>
        /// Return the response in XML format.
        /// </summary>
        public override MyXmlNode Encode(Log log = null)
        {
            MyXmlNode node = base.Encode(log);
            {
                node.AddChild(new MyXmlNode(TagDhcp, _dhcp.ToString()));
                // Skipping null addresses instead of writing empty text is what lets Decode
                // restore them as null.
                if (_ipAddress != null)
                {
                    node.AddChild(new MyXmlNode(TagIPAddress, _ipAddress.ToString()));
                }
                if (_subnetMask != null)
                {
                    node.AddChild(new MyXmlNode(TagSubnetMask, _subnetMask.ToString()));
                }
                if (_defaultGateway != null)
                {
                    node.AddChild(new MyXmlNode(TagDefaultGateway, _defaultGateway.ToString()));
                }
            }
            return node;
        }

        public static Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog)
        {
            bool dhcp = false;
            MyXmlNode dhcpNode = responseNode.GetChild(TagDhcp);
            if (dhcpNode != null)
            {
                // A missing or unparseable Dhcp child reads as false, that is, DHCP off.
                if (!bool.TryParse(dhcpNode.Value, out dhcp))
                {
                    dhcp = false;
                }
            }

            IPAddress ipAddress = null;
            MyXmlNode ipAddressNode = responseNode.GetChild(TagIPAddress);
            if (ipAddressNode != null)
            {
                // TryParse never throws; text that is not an address, such as abc, leaves the
                // field null rather than failing the whole response.
                if (!IPAddress.TryParse(ipAddressNode.Value, out ipAddress))
                {
                    ipAddress = null;
                }
            }

            IPAddress subnetMask = null;
            MyXmlNode subnetMaskNode = responseNode.GetChild(TagSubnetMask);
            if (subnetMaskNode != null)
            {
                if (!IPAddress.TryParse(subnetMaskNode.Value, out subnetMask))
                {
                    subnetMask = null;
                }
            }

            IPAddress defaultGateway = null;
            MyXmlNode defaultGatewayNode = responseNode.GetChild(TagDefaultGateway);
            if (defaultGatewayNode != null)
            {
                if (!IPAddress.TryParse(defaultGatewayNode.Value, out defaultGateway))
                {
                    defaultGateway = null;
                }
            }

            return new SystemGetNetworkSettingsResponse(dhcp, ipAddress, subnetMask, defaultGateway);
        }
    }
}
