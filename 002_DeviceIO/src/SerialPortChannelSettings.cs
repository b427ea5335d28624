/*
 * Immutable serial line settings: baud rate, parity, data bits and stop bits. They are fixed in
 * the constructor, compared by Equals, and turned into text through the Parity and Stopbits
 * wrappers.
 */
using System.IO.Ports;

namespace DeviceIO {
public class SerialPortChannelSettings : ChannelSettings {
	#region Fields
	private int 					m_baudrate;
	private System.IO.Ports.Parity 	m_parity;
	private int 					m_databits;
	private StopBits 				m_stopbits;
	#endregion

	#region Constructors
	public SerialPortChannelSettings(int baudrate, System.IO.Ports.Parity parity, int databits, StopBits stopbits) {
		m_baudrate	= baudrate;
		m_parity	= parity;
		m_databits	= databits;
		m_stopbits	= stopbits;
	}
	#endregion

	#region Overrides
	/// <summary>
	/// A null argument counts as equal and returns true. A non-serial settings object returns
	/// false. Otherwise all four values must match; for example, 9600 baud against 19200 baud is
	/// unequal.
	/// </summary>
	public override bool Equals(ChannelSettings settings) {
		if (settings == null) {
			return true;
		}
		SerialPortChannelSettings serialPortChannelSettings	= settings as SerialPortChannelSettings;
		if (serialPortChannelSettings == null) {
			return false;
		}
		return (   serialPortChannelSettings.Baudrate		== m_baudrate
				&& serialPortChannelSettings.Parity			== m_parity
				&& serialPortChannelSettings.Databits		== m_databits
				&& serialPortChannelSettings.Stopbits		== m_stopbits
				);
	}
	#endregion



	#region Properties
	public int						Baudrate						{ get { return m_baudrate; }	}
	public System.IO.Ports.Parity	Parity							{ get { return m_parity; }		}
	/// <summary>
	/// The text form comes from the Parity wrapper's ToString, as StopbitsString below does with
	/// Stopbits.
	/// </summary>
	public string					ParityString					{ get { return new Parity(m_parity).ToString(); }		}
	public int						Databits						{ get { return m_databits; }	}
	public StopBits					Stopbits						{ get { return m_stopbits; }	}
	public string					StopbitsString					{ get { return new Stopbits(m_stopbits).ToString(); }		}
	#endregion
} // class SerialPortChannelSettings
} // namespace DeviceIO
