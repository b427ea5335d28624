/*
 * A Channel backed by a System.IO.Ports.SerialPort. Open builds the port from the channel Id and
 * the serial settings and opens it. The base class's Open runs only after that, and GetStream
 * hands the port's BaseStream to the base class.
 */
using System;
using System.IO;
using System.IO.Ports;

using Obnenex;

namespace DeviceIO {
public class SerialPortChannel : Channel {
	public static bool Debug = false;
	#region Fields
	System.IO.Ports.SerialPort m_serialPort = null;
	#endregion



	#region Constructors
	public SerialPortChannel(string portName, ChannelSettings settings) : base(portName, settings) {
	}
	#endregion

	#region Object
	public override string ToString() {
		return ThisString;
	}
	string ThisString {
		get {
			return string.Format("SerialPortChannel( {0} )", Id);
		}
	}
	#endregion



	#region Methods
	public override bool Open() {
		if (Debug) SystemLog.Debug(string.Format("{0}.Open", ThisString));
		bool success = false;
		if (!IsOpened()) {
			// Settings must be a SerialPortChannelSettings. With any other type, the as-cast gives
			// null and reading Baudrate throws here, outside the try.
			m_serialPort = new System.IO.Ports.SerialPort(Id, 
											(Settings as SerialPortChannelSettings).Baudrate, 
											(Settings as SerialPortChannelSettings).Parity, 
											(Settings as SerialPortChannelSettings).Databits, 
											(Settings as SerialPortChannelSettings).Stopbits
								 			);
			try {
				m_serialPort.Open();
				SystemLog.Info(string.Format("{0} is Opened", ThisString));
				// base.Open runs only after the port is open, so GetStream already returns a
				// stream. If base.Open fails, the port is closed and dropped, so the next Open
				// starts fresh.
				if (base.Open()) {
					success = true;
				} else {
					m_serialPort.Close();
					m_serialPort = null;
				}
			} catch (Exception e) {
				SystemLog.Error(string.Format("{0}: Exception: {1}", string.Format("{0}.Open", ThisString), e.Message));
				m_serialPort = null;
			}
		} else {
			// When already opened, no new port is made; only the base step is repeated.
			success = base.Open();
		}
		return success;
	}



	public override bool Close() {
		if (Debug) SystemLog.Debug(string.Format("{0}.Close", ThisString));
		bool success = false;
		if (IsOpened()) {
			// The base channel closes first. If that fails, the port is left open and Close
			// returns false.
			if (base.Close()) {
				try {
					m_serialPort.Close();
				} catch (Exception) {
				}
				m_serialPort = null;
				SystemLog.Info(string.Format("{0} is Closed", ThisString));
				success = true;
			}
		} else {
		}
		return success;
	}

	
	
	/// <summary>
	/// Returns null while no port exists, that is, before a successful Open or after Close.
	/// </summary>
	protected override Stream GetStream() {
		return (null != m_serialPort) ? m_serialPort.BaseStream : null;
	}
	#endregion
} // class SerialPortChannel
} // namespace DeviceIO
