/*
 * Binds a named serial device to a terminal connection as a Port. The constructor only stores the
 * device name and line settings. Open takes a channel from ChannelManager, wraps it in a
 * TerminalConnection and registers it with AddConnection, undoing the earlier steps if a later one
 * fails. Close tears these down in reverse order and ignores errors, and the port counts as open
 * exactly while _connection is non-null.
 */
using System;
using Obnenex;

namespace DeviceIO
{
    public class SerialPort : Port
    {
        /// <summary>
        /// Static, so one switch covers every instance; it gates the Debug trace calls in the
        /// constructor, Open and Close.
        /// </summary>
        public static bool Debug = false;

        private string _portName;
        private SerialPortChannelSettings _settings;

        private Channel _channel = null;
        /// <summary>
        /// IsOpened reads only this field, so Open sets it back to null when registration fails,
        /// and a failed open never looks opened.
        /// </summary>
        private Connection _connection = null;

        public SerialPort(
            string name,
            CommunicationProcessFactory communicationProcessFactory,
            string portName,
            int baudrate,
            System.IO.Ports.Parity parity,
            int databits,
            System.IO.Ports.StopBits stopbits
        )
            : base(name, communicationProcessFactory)
        {
            if (Debug) SystemLog.Debug(String.Format("SerialPort.Constructor( {0} )", portName));

            _portName = portName;
            _settings = new SerialPortChannelSettings(baudrate, parity, databits, stopbits);
        }

        override public String ToString()
        {
            return ThisString;
        }

        private String ThisString
        {
            get
            {
                if (SystemLog.LogLevel < SystemLog.LogLevels.Debug)
                {
                    return $"SerialPort( {_portName} )";
                }
                else
                {
                    return String.Format("SerialPort( {0} )", _portName);
                }
            }
        }

        public String PortName
        {
            get
            {
                return _portName;
            }
        }

        public SerialPortChannelSettings Settings
        {
            get
            {
                return _settings;
            }
        }

        public override bool Open()
        {
            bool success = false;

            if (Debug) SystemLog.Debug(String.Format("{0}.Open()", ThisString));    

            if (!IsOpened())
            {
                // base.Open must succeed before a channel is taken; each later failure calls
                // base.Close so the base state matches again.
                if (base.Open())
                {
                    _channel = ChannelManager.OpenChannel(_portName, _settings, new SerialPortChannelFactory());
                    if (_channel != null)
                    {
                        _connection = new TerminalConnection(this, _channel);
                        if (AddConnection(_connection))
                        {
                            success = true;
                        }
                        else
                        {
                            // Rollback runs in reverse order: drop the connection, release the
                            // channel by port name, then close the base port.
                            _connection = null;
                            ChannelManager.CloseChannel(_portName);
                            _channel = null;
                            base.Close();
                        }
                    }
                    else
                    {
                        base.Close();
                    }
                }
            }
            else
            {
                // A second Open on an opened port only warns and returns false, leaving the
                // existing connection in place.
                SystemLog.Warning(String.Format("{0}: already opened", String.Format("{0}.Open()", ThisString)));
            }

            return success;
        }

        public override void Close()
        {
            if (Debug) SystemLog.Debug(String.Format("{0}.Close()", ThisString));

            if (IsOpened())
            {
                // Each teardown step is wrapped on its own, so a failing connection close still
                // lets the channel be released and base.Close run.
                try
                {
                    _connection.Close();
                }
                catch (Exception)
                {
                    // ignore;
                }
                _connection = null;
                try
                {
                    ChannelManager.CloseChannel(_portName);
                }
                catch (Exception)
                {
                    // ignore;
                }
                _channel = null;

                SystemLog.Info($"SerialPort( {_portName} ) is Closed");
                base.Close();
            }
        }

        private bool IsOpened()
        {
            return _connection != null;
        }

        /// <summary>
        /// Returns null while the port is closed.
        /// </summary>
        public Connection GetConnection()
        {
            return _connection;
        }
    }
}
