/*
 * Maps an AudioCap element to and from an object whose only state is the node that Clone returned
 * during Decode. Encode creates or renames the element but adds no content to it.
 */
using Obnenex;

namespace Isapi.Ipmd
{
  public class AudioCap
  {
    public const string XmlTag = "AudioCap";

    public static MyXmlNode Encode(AudioCap data, MyXmlNode node = null)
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

    public static AudioCap Decode(MyXmlNode node)
    {
      AudioCap data = null;
      // Returns null when the node is missing or has another name.
      if ((node != null) && (node.Name == XmlTag))
      {
        data = new AudioCap();
        data.xmlNode = node.Clone();
      }
      return data;
    }

    public MyXmlNode xmlNode = null;
  } // class AudioCap
}
