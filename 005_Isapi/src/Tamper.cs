/*
 * Decodes one Tamper element, with its sensor description and integer tamper value, as used by
 * DeviceStatus.TamperList.
 */
namespace Isapi
{
	namespace Ipmd
	{
		public class Tamper
		{
			public const string XmlTag = "Tamper";
			private const string XmlTag_tamperSensorDescription = "tamperSensorDescription";
			private const string XmlTag_tamper = "tamper";

			public string tamperSensorDescription;
			public int tamper;

			/// <summary>
			/// Returns null when the node is missing or not named Tamper; missing child elements do
			/// not make decoding fail.
			/// </summary>
			public static Tamper Decode(Obnenex.MyXmlNode node)
			{
				Tamper data = null;

				if (node != null && node.Name == XmlTag) {
					data = new Tamper();

					node.TryGetString(string.Format("/{0}", XmlTag_tamperSensorDescription), out data.tamperSensorDescription);
					node.TryGetInt(string.Format("/{0}", XmlTag_tamper), out data.tamper);
				}

				return data;
			}
		}
	}
}
