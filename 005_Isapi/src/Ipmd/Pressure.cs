/*
 * Decodes a Pressure element into a sensor description and an integer reading. The class has no
 * Encode.
 */
using Obnenex;

namespace Isapi.Ipmd
{
  public class Pressure
  {
    public const string XmlTag = "Pressure";
    private const string XmlTag_pressureSensorDescription = "pressureSensorDescription";
    private const string XmlTag_pressure = "pressure";
    public static Pressure Decode(MyXmlNode node)
    {
      Pressure data = null;
      if ((node != null) && (node.Name == Pressure.XmlTag))
      {
        data = new Pressure();

        node.TryGetString('/' + XmlTag_pressureSensorDescription, out data.pressureSensorDescription);
        // The TryGetInt result is ignored, so nothing marks a missing or non-integer pressure.
        node.TryGetInt('/' + XmlTag_pressure, out data.pressure);
      }
      return data;
    }

    public string pressureSensorDescription;
    public int pressure;
  } // class Pressure
}
