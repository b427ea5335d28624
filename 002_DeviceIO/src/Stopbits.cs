/*
 * Maps StopBits enum values to and from the text forms "0", "1", "1.5" and "2". Any text or value
 * outside these four falls back to StopBits.None or "0".
 */
using System.IO.Ports;

namespace DeviceIO {
public class Stopbits {
	const string noneString				= "0";
	const string oneString				= "1";
	const string onePointFiveString		= "1.5";
	const string twoString				= "2";



	#region Fields
	private StopBits m_stopbits;
	#endregion



	#region Constructors
	public Stopbits(StopBits stopbits) {
		m_stopbits	= stopbits;
	}
	/// <summary>
	/// Only exact matches count. "1.5" gives OnePointFive, but "1.50", " 1", null and empty all
	/// give None.
	/// </summary>
	public Stopbits(string stopbitsString) {
		if (string.IsNullOrEmpty(stopbitsString)) {					m_stopbits	= StopBits.None; }
		else if (stopbitsString == noneString) {					m_stopbits	= StopBits.None; }
		else if (stopbitsString == oneString) {						m_stopbits	= StopBits.One; }
		else if (stopbitsString == onePointFiveString) {			m_stopbits	= StopBits.OnePointFive; }
		else if (stopbitsString == twoString) {						m_stopbits	= StopBits.Two; }
		else {														m_stopbits	= StopBits.None; }
	}
	#endregion

	#region ToString
	/// <summary>
	/// The reverse of the string constructor, so the four known values survive a round trip. An
	/// undefined enum value returns "0".
	/// </summary>
	public override string ToString() {
		switch (m_stopbits) {
			case StopBits.None:										return noneString;
			case StopBits.One:										return oneString;
			case StopBits.OnePointFive:								return onePointFiveString;
			case StopBits.Two:										return twoString;
		}
		return noneString;
	}
	#endregion
} // class Stopbits
} // namespace DeviceIO
