/*
 * Holds a device reply with code "01" that carries identity and network settings. It can be built
 * directly from values, or from received bytes through Decode. Decode turns the bytes into text
 * with DcLegacyMessage.GetDecodedText, splits that text into fields and checks each field by
 * position. It returns null on the first problem, and on success it calls the constructor. The
 * constructor stores the values for the read-only properties and rebuilds the message text with
 * GetText. Decode reads fields at the same positions that GetText writes them.
 */
using System;

namespace GARTETRO
{
    public class DcLegacyQueryBroadcastResponse : DcLegacyMessage
    {
        /// <summary>
        /// Decode accepts the text only if field 0 equals this code exactly.
        /// </summary>
        private const string Code = "01";

        /// <summary>
        /// These fields are copies of the constructor arguments and are exposed unchanged by the
        /// read-only properties below. For a Decode result they hold the parsed values.
        /// </summary>
        private string _model;
        private string _project;
        private string _name;
        private System.Net.IPAddress _ipAddress;
        private int _port;
        private System.Net.IPAddress _subnetMask;
        private System.Net.IPAddress _defaultGateway;
        private System.Net.IPAddress _dnsServer;
        private string _macAddress;
        private DcLegacyMessage.DhcpModes _dhcpMode;


        /// <summary>
        /// GetText runs in the base call before the body, so a null address argument throws before
        /// any field is stored.
        /// </summary>
        public DcLegacyQueryBroadcastResponse(string model, string project, string name, System.Net.IPAddress ipAddress, int port, System.Net.IPAddress subnetMask, System.Net.IPAddress defaultGateway, System.Net.IPAddress dnsServer, string macAddress, DcLegacyMessage.DhcpModes dhcpMode)
            : base(GetText(model, project, name, ipAddress, port, subnetMask, defaultGateway, dnsServer, macAddress, dhcpMode))
        {
            _model = model;
            _project = project;
            _name = name;
            _ipAddress = ipAddress;
            _port = port;
            _subnetMask = subnetMask;
            _defaultGateway = defaultGateway;
            _dnsServer = dnsServer;
            _macAddress = macAddress;
            _dhcpMode = dhcpMode;
        }


        public string Model
        {
            get { return _model; }
        }

        public string Project
        {
            get { return _project; }
        }

        public string Name
        {
            get { return _name; }
        }

        public System.Net.IPAddress IPAddress
        {
            get { return _ipAddress; }
        }

        public int Port
        {
            get { return _port; }
        }

        public System.Net.IPAddress SubnetMask
        {
            get { return _subnetMask; }
        }

        public System.Net.IPAddress DefaultGateway
        {
            get { return _defaultGateway; }
        }

        public System.Net.IPAddress DnsServer
        {
            get { return _dnsServer; }
        }

        public string MacAddress
        {
            get { return _macAddress; }
        }

        public DcLegacyMessage.DhcpModes DhcpMode
        {
            get { return _dhcpMode; }
        }


        /// <summary>
        /// Returns null instead of throwing on every failure: undecodable bytes, too few fields, an
        /// empty field, a wrong code, or an unparsable address, port or DHCP mode. The reason is
        /// written to the debug log only when DcLegacy.Debug is set.
        /// </summary>
        public static DcLegacyQueryBroadcastResponse Decode(byte[] encoded)
        {
            string decodedText = DcLegacyMessage.GetDecodedText(encoded);
            if (decodedText == null)
            {
                if (DcLegacy.Debug) { Obnenex.SystemLog.Debug(string.Format("DcLegacyQueryBroadcastResponse.Decode: error: decodedText == null")); }
                return null;
            }

            // These defaults never reach a result. A successful decode runs every index from 0 to
            // 11, so each variable is overwritten from the text first.
            string model = null;
            string project = null;
            string name = null;
            System.Net.IPAddress ipAddress = null;
            int port = -1;
            System.Net.IPAddress subnetMask = null;
            System.Net.IPAddress defaultGateway = null;
            System.Net.IPAddress dnsServer = null;
            string macAddress = null;
            DcLegacyMessage.DhcpModes dhcpMode = DcLegacyMessage.DhcpModes.Unknown;
            // The flag is set by any failed check. It stops the loop and makes the method return
            // null.
            bool terminate = false;

            // Semicolons also separate fields, so "01,M;P,..." gives model "M" and project "P",
            // which shifts every later position.
            string[] items = decodedText.Split(new char[] { ',', ';' });
            int itemsLength = items.Length;
            // Fewer than 12 fields means rejection. Beyond 12, only the first 12 are read, so with
            // 13 items the 13th is ignored.
            if (itemsLength < 12)
            {
                if (DcLegacy.Debug) { Obnenex.SystemLog.Debug(string.Format("DcLegacyQueryBroadcastResponse.Decode: error: itemsLength != 12")); }
                terminate = true;
            }
            else if (itemsLength > 12) { itemsLength = 12; }

            // Each index maps to one field. The loop ends at the first failure, so later fields
            // are never examined.
            for (int i = 0; (!terminate) && (i < itemsLength); i++)
            {
                string item = items[i];

                // An empty field such as the one in "01,,P,..." rejects the whole message,
                // including the interface field at index 10, which is otherwise unchecked.
                if (string.IsNullOrEmpty(item))
                {
                    if (DcLegacy.Debug) { Obnenex.SystemLog.Debug(string.Format("DcLegacyQueryBroadcastResponse.Decode: error: string.IsNullOrEmpty(item)")); }
                    terminate = true;
                    break;
                }

                switch (i)
                {
                    case 0:
                        // The comparison is ordinal, so "1" or " 01" does not match "01".
                        if (item != Code)
                        {
                            if (DcLegacy.Debug) { Obnenex.SystemLog.Debug(string.Format("DcLegacyQueryBroadcastResponse.Decode: error: item != Code")); }
                            terminate = true;
                        }
                        break;
                    case 1:
                        model = item;
                        break;
                    case 2:
                        project = item;
                        break;
                    case 3:
                        name = item;
                        break;
                    case 4:
                        // IPAddress.Parse throws on malformed input. The catch turns that into
                        // rejection rather than letting the exception escape Decode.
                        try { ipAddress = System.Net.IPAddress.Parse(item); }
                        catch
                        {
                            if (DcLegacy.Debug) { Obnenex.SystemLog.Debug(string.Format("DcLegacyQueryBroadcastResponse.Decode: item {0} is not a ipAddress", item)); }
                            terminate = true;
                        }
                        break;
                    case 5:
                        // int.Parse uses the current culture and does no range check, so "-5" or
                        // "70000" is accepted as the port. Non-numeric text or a value outside the
                        // int range throws and is rejected.
                        try { port = int.Parse(item); }
                        catch
                        {
                            if (DcLegacy.Debug) { Obnenex.SystemLog.Debug(string.Format("DcLegacyQueryBroadcastResponse.Decode: item {0} is not a port", item)); }
                            terminate = true;
                        }
                        break;
                    case 6:
                        try { subnetMask = System.Net.IPAddress.Parse(item); }
                        catch
                        {
                            if (DcLegacy.Debug) { Obnenex.SystemLog.Debug(string.Format("DcLegacyQueryBroadcastResponse.Decode: item {0} is not a subnetMask", item)); }
                            terminate = true;
                        }
                        break;
                    case 7:
                        try { defaultGateway = System.Net.IPAddress.Parse(item); }
                        catch
                        {
                            if (DcLegacy.Debug) { Obnenex.SystemLog.Debug(string.Format("DcLegacyQueryBroadcastResponse.Decode: item {0} is not a defaultGateway", item)); }
                            terminate = true;
                        }
                        break;
                    case 8:
                        try { dnsServer = System.Net.IPAddress.Parse(item); }
                        catch
                        {
                            if (DcLegacy.Debug) { Obnenex.SystemLog.Debug(string.Format("DcLegacyQueryBroadcastResponse.Decode: item {0} is not a dnsServer", item)); }
                            terminate = true;
                        }
                        break;
                    // The MAC address is kept as raw text; nothing here checks its format.
                    case 9:
                        macAddress = item;
                        break;
                    // Index 10, the interface name, has no case: it only has to be non-empty and
                    // its value is discarded. The DHCP mode must match a lower-cased enum name
                    // exactly, so "static" is accepted and "Static" is rejected.
                    case 11:
                        if (item == DcLegacyMessage.DhcpModes.Dhcp.ToString().ToLower()) { dhcpMode = DcLegacyMessage.DhcpModes.Dhcp; }
                        else if (item == DcLegacyMessage.DhcpModes.Static.ToString().ToLower()) { dhcpMode = DcLegacyMessage.DhcpModes.Static; }
                        else if (item == DcLegacyMessage.DhcpModes.Unknown.ToString().ToLower()) { dhcpMode = DcLegacyMessage.DhcpModes.Unknown; }
                        else
                        {
                            if (DcLegacy.Debug) { Obnenex.SystemLog.Debug(string.Format("DcLegacyQueryBroadcastResponse.Decode: item {0} is not a dhcpMode", item)); }
                            terminate = true;
                        }
                        break;
                }
            }

            // On any failure no partial object is returned.
            if (terminate) { return null; }

            // The text passed to the base is regenerated by GetText from the parsed values. A
            // received interface name other than eth0, ';' separators or fields beyond 12
            // therefore do not carry over.
            return new DcLegacyQueryBroadcastResponse(model, project, name, ipAddress, port, subnetMask, defaultGateway, dnsServer, macAddress, dhcpMode);
        }


        private static string GetText(string model, string project, string name, System.Net.IPAddress ipAddress, int port, System.Net.IPAddress subnetMask, System.Net.IPAddress defaultGateway, System.Net.IPAddress dnsServer, string macAddress, DcLegacyMessage.DhcpModes dhcpMode)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder("");
            result.Append(Code);            result.Append(",");
            result.Append(model);           result.Append(",");
            result.Append(project);         result.Append(",");
            result.Append(name);            result.Append(",");
            result.Append(ipAddress.ToString());    result.Append(",");
            result.Append(port.ToString());         result.Append(",");
            result.Append(subnetMask.ToString());   result.Append(",");
            result.Append(defaultGateway.ToString());  result.Append(",");
            result.Append(dnsServer.ToString());    result.Append(",");
            result.Append(macAddress);      result.Append(",");
            result.Append("eth0");      result.Append(",");
            result.Append(dhcpMode.ToString().ToLower());
            return result.ToString();
        }
    }
}
