/*
 * Keeps a WLAlarmCap capability element as an opaque node. Decode stores node.Clone() in xmlNode,
 * and Encode writes only the element name, without content.
 */
namespace Isapi
{
	namespace Ipmd
	{
		public class WLAlarmCap
		{
			public const string XmlTag = "WLAlarmCap";

			public static Obnenex.MyXmlNode Encode(WLAlarmCap data, Obnenex.MyXmlNode node = null)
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
			/// Returns null unless the node is named WLAlarmCap; the element's content is not
			/// inspected.
			/// </summary>
			public static WLAlarmCap Decode(Obnenex.MyXmlNode node)
			{
				WLAlarmCap data = null;

				if (node != null && node.Name == XmlTag) {
					data = new WLAlarmCap();
					data.xmlNode = node.Clone();
				}

				return data;
			}

			public Obnenex.MyXmlNode xmlNode = null;
		}
	}
}
