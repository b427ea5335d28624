/*
 * Maps an NTPTestDescription element to and from an object that names an NTP server to test: an
 * addressing format plus an optional host name, IPv4 address, IPv6 address and port. It mirrors
 * NtpServer without the id and the sync interval. Decode sets the has-flags, declared among the
 * tag constants, from each lookup result, and Encode reads them to choose which elements to write.
 */
using Obnenex;

namespace Isapi.Ipmd
{
  public class NtpTestDescription
  {
    public const string XmlTag = "NTPTestDescription";
    private const string XmlTag_addressingFormatType = "addressingFormatType";
    private const string XmlTag_hostName = "hostName";
    public bool hasHostName = false;
    private const string XmlTag_ipAddress = "ipAddress";
    public bool hasIpAddress = false;
    private const string XmlTag_ipv6Address = "ipv6Address";
    public bool hasIpv6Address = false;
    private const string XmlTag_portNo = "portNo";
    public bool hasPortNo = false;

    public static MyXmlNode Encode(NtpTestDescription data, MyXmlNode node = null)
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

      // addressingFormatType is always written. The address fields follow in a fixed order, each
      // only when its flag is set.
      node.WriteString('/' + XmlTag_addressingFormatType, data.addressingFormatType);
      if (data.hasHostName)
      {
        node.WriteString('/' + XmlTag_hostName, data.hostName);
      }
      if (data.hasIpAddress)
      {
        node.WriteString('/' + XmlTag_ipAddress, data.ipAddress);
      }
      if (data.hasIpv6Address)
      {
        node.WriteString('/' + XmlTag_ipv6Address, data.ipv6Address);
      }
      if (data.hasPortNo)
      {
        node.WriteInt('/' + XmlTag_portNo, data.portNo);
      }
   
      return node;
    }

    public static NtpTestDescription Decode(MyXmlNode node)
    {
      NtpTestDescription data = null;
      if ((node != null) && (node.Name == XmlTag))
      {
        data = new NtpTestDescription();
        node.TryGetString('/' + XmlTag_addressingFormatType, out data.addressingFormatType);
        data.hasHostName = node.TryGetString('/' + XmlTag_hostName, out data.hostName);
        data.hasIpAddress = node.TryGetString('/' + XmlTag_ipAddress, out data.ipAddress);
        data.hasIpv6Address = node.TryGetString('/' + XmlTag_ipv6Address, out data.ipv6Address);
        string text;
        // The port is parsed from text, so a present but non-integer value clears hasPortNo, and
        // Encode then leaves the port out.
        data.hasPortNo = (node.TryGetString('/' + XmlTag_portNo, out text) == true) &&
          int.TryParse(text, out data.portNo);

      }
      return data;
    }

    public string addressingFormatType;
    public string hostName;
    public string ipAddress;
    public string ipv6Address;
    public int portNo;
  } // class NtpTestDescription
}
