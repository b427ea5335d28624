/*
 * Passes a SecurityCap element through without parsing it. Decode saves node.Clone() in xmlNode,
 * and Encode produces an element named SecurityCap, renaming a given node or making a new one.
 */
using Obnenex;

namespace Isapi.Ipmd
{
  public class SecurityCap
  {
    public const string XmlTag = "SecurityCap";

    public static MyXmlNode Encode(SecurityCap data, MyXmlNode node = null)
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

    public static SecurityCap Decode(MyXmlNode node)
    {
      SecurityCap data = null;
      if ((node != null) && (node.Name == XmlTag))
      {
        data = new SecurityCap();
        data.xmlNode = node.Clone();
       }
      return data;
    }

    public MyXmlNode xmlNode = null;
  } // class SecurityCap
}
