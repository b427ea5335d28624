/*
 * Keeps a VideoCap capability element as an opaque node. Decode stores node.Clone() in xmlNode,
 * and Encode writes only the element name, without content.
 */
namespace Isapi
{
	namespace Ipmd
	{
		public class VideoCap
		{
			public const string XmlTag = "VideoCap";

			public static Obnenex.MyXmlNode Encode(VideoCap data, Obnenex.MyXmlNode node = null)
			{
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

			/// <summary>
			/// Returns null unless the node is named VideoCap; the element's content is not
			/// inspected.
			/// </summary>
			public static VideoCap Decode(Obnenex.MyXmlNode node)
			{
				VideoCap data = null;

				if (node != null && node.Name == XmlTag) {
					data = new VideoCap();
					data.xmlNode = node.Clone();
				}

				return data;
			}

			public Obnenex.MyXmlNode xmlNode = null;
		}
	}
}
