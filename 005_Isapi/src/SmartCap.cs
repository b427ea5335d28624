/*
 * Keeps a SmartCap capability element as an opaque node. Decode stores node.Clone() in xmlNode,
 * and Encode writes only the element name, without content.
 */
namespace Isapi
{
	namespace Ipmd
	{
		public class SmartCap
		{
			public const string XmlTag = "SmartCap";

			public static Obnenex.MyXmlNode Encode(SmartCap data, Obnenex.MyXmlNode node = null)
			{
				// Renames a node that was passed in, otherwise creates a new one.
				if (node == null) {
					node = new Obnenex.MyXmlNode(XmlTag);
				}
				else {
					node.Name = XmlTag;
				}

				if (data == null) {
					return node;
				}

				return node;
			}

			public static SmartCap Decode(Obnenex.MyXmlNode node)
			{
				SmartCap data = null;

				if (node != null && node.Name == XmlTag) {
					data = new SmartCap();
					data.xmlNode = node.Clone();
				}

				return data;
			}

			public Obnenex.MyXmlNode xmlNode = null;
		}
	}
}
