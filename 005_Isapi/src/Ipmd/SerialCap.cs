/*
 * Treats a SerialCap element as opaque. Decode keeps the node returned by Clone when the name
 * matches, and Encode returns a SerialCap element with no children, renaming the node passed in if
 * there is one.
 */
using Obnenex;

namespace Isapi.Ipmd
{
  public class SerialCap
  {
    public const string XmlTag = "SerialCap";

    public static MyXmlNode Encode(SerialCap data, MyXmlNode node = null)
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

      return node;
    }

    public static SerialCap Decode(MyXmlNode node)
    {
      SerialCap data = null;
      if ((node != null) && (node.Name == XmlTag))
      {
        data = new SerialCap();
        data.xmlNode = node.Clone();
    }
      return data;
    }

    public MyXmlNode xmlNode = null;
  } // class SerialCap
}
