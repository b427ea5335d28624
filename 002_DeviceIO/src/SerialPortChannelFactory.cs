/*
 * Creates SerialPortChannel instances for the ChannelFactory base, passing the port name and
 * settings through unchanged.
 */
using Obnenex;
using System.IO.Ports;

namespace DeviceIO {
public class SerialPortChannelFactory : ChannelFactory {
	#region Constructors
	public SerialPortChannelFactory() : base() {
	}
	#endregion



	#region Overrides
	public override Channel NewChannel(string portName, ChannelSettings settings) {
		return new SerialPortChannel(portName, settings);
	}
	#endregion
} // class SerialPortChannelFactory
} // namespace DeviceIO
