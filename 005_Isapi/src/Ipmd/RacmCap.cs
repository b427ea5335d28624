/*
 * Keeps a RacmCap element as an unparsed node. Decode stores node.Clone() only when the name
 * matches and otherwise returns null. Encode creates or renames the element without writing any
 * content.
 */
using Obnenex;

namespace Isapi.Ipmd
{
  public class RacmCap
  {
    public const string XmlTag = "RacmCap";

    public static MyXmlNode Encode(RacmCap data, MyXmlNode node = null)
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

    public static RacmCap Decode(MyXmlNode node)
    {
      RacmCap data = null;
      if ((node != null) && (node.Name == XmlTag))
      {
        data = new RacmCap();
        data.xmlNode = node.Clone();
      }
      return data;
    }

    public MyXmlNode xmlNode = null;
  } // class RacmCap
}
