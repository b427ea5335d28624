/*
 * Maps one NTPServer element to and from an object holding an id, an addressing format, and
 * optional host name, IPv4, IPv6, port and sync-interval fields. Decode sets each optional field's
 * has-flag from the lookup result, and Encode reads the flag to decide whether to write the
 * element, so a round trip keeps absent values absent. The values in AddressingFormatType_EnumList
 * are offered to callers, and neither method checks addressingFormatType against them.
 */
using System.Collections.Generic;
using Obnenex;

namespace Isapi.Ipmd
{
  public class NtpServer
  {
    public const string XmlTag = "NTPServer";
    private const string XmlTag_id = "id";
    private const string XmlTag_addressingFormatType = "addressingFormatType";
    public static readonly List<string> AddressingFormatType_EnumList = new List<string>()
    {
      "ipaddress",
      "hostname"
    };
    private const string XmlTag_hostName = "hostName";
    private const string XmlTag_ipAddress = "ipAddress";
    private const string XmlTag_ipv6Address = "ipv6Address";
    private const string XmlTag_portNo = "portNo";
    private const string XmlTag_synchronizeInterval = "synchronizeInterval";
    public const string SynchronizeInterval_Unit = "minutes";

    public static MyXmlNode Encode(NtpServer data, MyXmlNode node = null)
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

      // id and addressingFormatType are written unconditionally. Only the fields after them are
      // guarded by has-flags.
      node.WriteString('/' + XmlTag_id, data.id);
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
      if (data.hasSynchronizeInterval)
      {
        // The interval is written as an integer in the unit named by SynchronizeInterval_Unit.
        node.WriteInt('/' + XmlTag_synchronizeInterval, data.synchronizeInterval);
      }

      return node;
    }

    public static NtpServer Decode(MyXmlNode node)
    {
      NtpServer data = null;
      if ((node != null) && (node.Name == NtpServer.XmlTag))
      {
        data = new NtpServer();

        node.TryGetString('/' + XmlTag_id, out data.id);
        node.TryGetString('/' + XmlTag_addressingFormatType, out data.addressingFormatType); 
        data.hasHostName = node.TryGetString('/' + XmlTag_hostName, out data.hostName);
        data.hasIpAddress = node.TryGetString('/' + XmlTag_ipAddress, out data.ipAddress);
        data.hasIpv6Address = node.TryGetString('/' + XmlTag_ipv6Address, out data.ipv6Address);
        string text;
        // The port and interval are read as text and parsed with int.TryParse. A present but
        // non-numeric value such as "abc" leaves the has-flag false and the number 0, so the next
        // Encode drops that element.
        data.hasPortNo = (node.TryGetString('/' + XmlTag_portNo, out text) == true) &&
          int.TryParse(text, out data.portNo);
        data.hasSynchronizeInterval = (node.TryGetString('/' + XmlTag_synchronizeInterval, out text) == true) &&
          int.TryParse(text, out data.synchronizeInterval);
      }
      return data;
    }

    public string id;
    public string addressingFormatType;
    public bool hasHostName = false;
    public string hostName;
    public bool hasIpAddress = false;
    public string ipAddress;
    public bool hasIpv6Address = false;
    public string ipv6Address;
    public bool hasPortNo = false;
    public int portNo;
    public bool hasSynchronizeInterval = false;
    public int synchronizeInterval;
  } // class NtpServer
}
