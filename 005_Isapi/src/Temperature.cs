/*
 * Decodes one Temperature element, with its sensor description and reading as a double, as used by
 * DeviceStatus.TemperatureList.
 */
namespace Isapi
{
	namespace Ipmd
	{
		public class Temperature
		{
			public const string XmlTag = "Temperature";
			private const string XmlTag_tempSensorDescription = "tempSensorDescription";
			private const string XmlTag_temperature = "temperature";

			public string tempSensorDescription;
			public double temperature;

			public static Temperature Decode(Obnenex.MyXmlNode node)
			{
				Temperature data = null;

				if (node != null && node.Name == XmlTag) {
					data = new Temperature();

					node.TryGetString(string.Format("/{0}", XmlTag_tempSensorDescription), out data.tempSensorDescription);

					string text;
					// Because of short-circuiting, TryToDouble runs only if the temperature
					// element was found; otherwise temperature keeps the 0.0 it got when the
					// object was created.
					var parsed = node.TryGetString(string.Format("/{0}", XmlTag_temperature), out text) && new Obnenex.ValueString(text).TryToDouble(out data.temperature);
				}

				return data;
			}
		}
	}
}
