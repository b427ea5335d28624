/*
 * Carries an IOCap element without parsing it. Decode stores node.Clone() in xmlNode and returns
 * null for a missing or misnamed node, while Encode only creates or renames the target element.
 */
using Obnenex;

namespace Isapi.Ipmd
{
  public class IOCap
  {
    public const string XmlTag = "IOCap";

    public static MyXmlNode Encode(IOCap data, MyXmlNode node = null)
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

    public static IOCap Decode(MyXmlNode node)
    {
      IOCap data = null;
      if ((node != null) && (node.Name == XmlTag))
      {
        data = new IOCap();
        data.xmlNode = node.Clone();
      }
      return data;
    }

    public MyXmlNode xmlNode = null;
  } // class IOCap
}
