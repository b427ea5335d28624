/*
 * Describes a request to change a device's network settings: DHCP on or off, an optional address,
 * subnet mask and gateway, and whether to reboot. Encode always writes Dhcp and Reboot but writes
 * each address only when it is set. Decode turns an absent or unparseable address back into null,
 * so the Has methods report what was actually supplied. The public address properties never return
 * null and substitute a zero address instead, so callers that must tell unset from zero should ask
 * HasIPAddress, HasSubnetMask or HasDefaultGateway first.
 */
using Obnenex;
using System.Net;

namespace DeviceIO
{
    /// <summary>
    /// Describes the SystemChangeNetworkSettings command.
    /// </summary>
    public class SystemChangeNetworkSettingsCommand : SystemCommand
    {
        public const string Function = "ChangeNetworkSettings";
        public const string TagDhcp = "Dhcp";
        public const string TagIPAddress = "IPAddress";
        public const string TagSubnetMask = "SubnetMask";
        public const string TagDefaultGateway = "DefaultGateway";
        public const string TagReboot = "Reboot";

        bool _dhcp;
        IPAddress _ipAddress;
        IPAddress _subnetMask;
        IPAddress _defaultGateway;
        bool _reboot;

        public SystemChangeNetworkSettingsCommand(bool dhcp, IPAddress ipAddress, IPAddress subnetMask, IPAddress defaultGateway, bool reboot) : base(Function)
        {
            _dhcp = dhcp;
            _ipAddress = ipAddress;
            _subnetMask = subnetMask;
            _defaultGateway = defaultGateway;
            _reboot = reboot;
        }

        /// <summary>
        /// Generate a string to represent the arguments to the command.
        /// </summary>
        public override string ArgumentsString
        {
            get
            {
                // The inner Format joins the four settings and the outer one appends Reboot. Null
                // addresses print as empty; for example, DHCP on with no addresses and no reboot
                // gives True, , , , False.
                return string.Format("{0}, {1}", string.Format("{0}, {1}, {2}, {3}", _dhcp, _ipAddress, _subnetMask, _defaultGateway), _reboot);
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

        public bool Reboot
        {
            get { return _reboot; }
        }

        /// <summary>
        /// Return the command in XML format.
        /// </summary>
        public override MyXmlNode Encode(Log log = null)
        {
            MyXmlNode node = base.Encode(log);
            {
                node.AddChild(new MyXmlNode(TagDhcp, _dhcp.ToString()));
                // Leaving out an unset address, rather than writing an empty value, is what lets
                // Decode restore it as null.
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
                node.AddChild(new MyXmlNode(TagReboot, _reboot.ToString()));
            }
            return node;
        }

        public static Command Decode(MyXmlNode commandNode)
        {
            bool dhcp = false;
            MyXmlNode dhcpNode = commandNode.GetChild(TagDhcp);
            if (dhcpNode != null)
            {
                // TryParse already sets false on failure; the explicit reset makes the fallback
                // visible and matches the missing-child case.
                if (!bool.TryParse(dhcpNode.Value, out dhcp))
                {
                    dhcp = false;
                }
            }

            IPAddress ipAddress = null;
            MyXmlNode ipAddressNode = commandNode.GetChild(TagIPAddress);
            if (ipAddressNode != null)
            {
                // IPAddress.TryParse never throws; text that is not an address, such as abc,
                // leaves the address null instead of failing the whole command.
                if (!IPAddress.TryParse(ipAddressNode.Value, out ipAddress))
                {
                    ipAddress = null;
                }
            }

            IPAddress subnetMask = null;
            MyXmlNode subnetMaskNode = commandNode.GetChild(TagSubnetMask);
            if (subnetMaskNode != null)
            {
                if (!IPAddress.TryParse(subnetMaskNode.Value, out subnetMask))
                {
                    subnetMask = null;
                }
            }

            IPAddress defaultGateway = null;
            MyXmlNode defaultGatewayNode = commandNode.GetChild(TagDefaultGateway);
            if (defaultGatewayNode != null)
            {
                if (!IPAddress.TryParse(defaultGatewayNode.Value, out defaultGateway))
                {
                    defaultGateway = null;
                }
            }

            // Reboot falls back to false, so a node that omits it or holds unparseable text never
            // asks for a restart.
            bool reboot = false;
            MyXmlNode rebootNode = commandNode.GetChild(TagReboot);
            if (rebootNode != null)
            {
                if (!bool.TryParse(rebootNode.Value, out reboot))
                {
                    reboot = false;
                }
            }

            return new SystemChangeNetworkSettingsCommand(dhcp, ipAddress, subnetMask, defaultGateway, reboot);
        }
    }
}
