/*
 * Holds an ImageCap element as the node from Clone, set by Decode when the name matches. Encode
 * yields a bare ImageCap element, creating one if none is passed or renaming the node it is given.
 */
using Obnenex;

namespace Isapi.Ipmd
{
  public class ImageCap
  {
    public const string XmlTag = "ImageCap";

    public static MyXmlNode Encode(ImageCap data, MyXmlNode node = null)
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

    public static ImageCap Decode(MyXmlNode node)
    {
      ImageCap data = null;
      if ((node != null) && (node.Name == XmlTag))
      {
        data = new ImageCap();
        data.xmlNode = node.Clone();
      }
      return data;
    }

    public MyXmlNode xmlNode = null;
  } // class ImageCap
}
