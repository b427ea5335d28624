/*
 * Decodes one Fan element, with its description and integer speed, as used by
 * DeviceStatus.FanList.
 */
namespace Isapi
{
	namespace Ipmd
	{
		public class Fan
		{
			public const string XmlTag = "Fan";
			private const string XmlTag_fanDescription = "fanDescription";
			private const string XmlTag_speed = "speed";

			public string fanDescription;
			public int speed;

			/// <summary>
			/// Returns null when the node is missing or not named Fan; a missing child element does
			/// not make decoding fail.
			/// </summary>
			public static Fan Decode(Obnenex.MyXmlNode node)
			{
				Fan data = null;

				if (node != null && node.Name == XmlTag) {
					data = new Fan();

					node.TryGetString(string.Format("/{0}", XmlTag_fanDescription), out data.fanDescription);
					node.TryGetInt(string.Format("/{0}", XmlTag_speed), out data.speed);
				}

				return data;
			}
		}
	}
}
