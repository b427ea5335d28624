/*
 * Builds the comma-separated text of a network settings change message with code "03" and passes
 * it to the DcLegacyMessage base constructor, so the text is fixed when the object is created. The
 * field layout matches the one DcLegacyQueryBroadcastResponse writes and decodes; only the leading
 * code differs.
 */
namespace GARTETRO
{
    public class DcLegacyChangeNetworkSettingsCommand : DcLegacyMessage
    {
        private const string Code = "03";


        public DcLegacyChangeNetworkSettingsCommand(string model, string project, string name, System.Net.IPAddress ipAddress, int port, System.Net.IPAddress subnetMask, System.Net.IPAddress defaultGateway, System.Net.IPAddress dnsServer, string macAddress, DcLegacyMessage.DhcpModes dhcpMode)
            : base(GetText(model, project, name, ipAddress, port, subnetMask, defaultGateway, dnsServer, macAddress, dhcpMode))
        {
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
            // Field 10 is always the literal interface name eth0; no parameter supplies it.
            result.Append("eth0");      result.Append(",");
            // The enum name is lower-cased, e.g. Static becomes "static", which is the same form
            // DcLegacyQueryBroadcastResponse.Decode compares against.
            result.Append(dhcpMode.ToString().ToLower());
            return result.ToString();
        }
    }
}
