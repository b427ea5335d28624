/*
 * Wraps the serial port parity enum and converts it to and from its name as text.
 */
using System.IO.Ports;

namespace DeviceIO
{
  public class Parity
  {
    public Parity(System.IO.Ports.Parity parity)
    {
      m_parity = parity;
    }

    /// <summary>
    /// Matching is exact and case-sensitive: "Even" gives Even, but "even", null, empty or any
    /// unknown text falls back to None.
    /// </summary>
    public Parity(string parityString)
    {
      if (string.IsNullOrEmpty(parityString))
        m_parity = System.IO.Ports.Parity.None;
      else
      if (parityString == noneString)
        m_parity = System.IO.Ports.Parity.None;
      else
      if (parityString == markString)
        m_parity = System.IO.Ports.Parity.Mark;
      else
      if (parityString == evenString)
        m_parity = System.IO.Ports.Parity.Even;
      else
      if (parityString == oddString)
        m_parity = System.IO.Ports.Parity.Odd;
      else
      if (parityString == spaceString)
        m_parity = System.IO.Ports.Parity.Space;
      else
        m_parity = System.IO.Ports.Parity.None;
    }

    public override string ToString()
    {
      // Each enum value maps back to the same name that the string constructor accepts, so
      // ToString output parses back unchanged.
      switch (m_parity)
      {
        case System.IO.Ports.Parity.Even: return evenString;
        case System.IO.Ports.Parity.Mark: return markString;
        case System.IO.Ports.Parity.None: return noneString;
        case System.IO.Ports.Parity.Odd: return oddString;
        case System.IO.Ports.Parity.Space: return spaceString;
        default: return noneString;
      }
    }

    private System.IO.Ports.Parity m_parity;

    private const string evenString = "Even";
    private const string markString = "Mark";
    private const string noneString = "None";
    private const string oddString = "Odd";
    private const string spaceString = "Space";
  }
}
