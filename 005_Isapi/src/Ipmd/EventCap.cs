/*
 * Wraps an EventCap element without reading its children. Decode keeps the result of node.Clone in
 * xmlNode, and Encode returns an EventCap element that holds none of that content.
 */
using Obnenex;

namespace Isapi.Ipmd
{
  public class EventCap
  {
    public const string XmlTag = "EventCap";

    public static MyXmlNode Encode(EventCap data, MyXmlNode node = null)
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

    public static EventCap Decode(MyXmlNode node)
    {
      EventCap data = null;
      // A missing or misnamed node yields null.
      if ((node != null) && (node.Name == XmlTag))
      {
         data = new EventCap();
         data.xmlNode = node.Clone();
      }
      return data;
    }

    public MyXmlNode xmlNode = null;
  } // class EventCap
}
