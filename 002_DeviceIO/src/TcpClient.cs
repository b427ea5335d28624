/*
 * Provides a client-side Port that connects to one host and port and exposes the link as a single
 * TerminalConnection. Open runs base.Open, asks ChannelManager for a TcpClientChannel under an id
 * built from host and port, wraps the channel in a connection and registers it with AddConnection.
 * When any step fails, the earlier steps are undone. Close tears everything down in reverse order.
 * The port counts as open exactly while it holds a connection.
 */
using System;
using Obnenex;

namespace DeviceIO
{
    /// <summary>
    /// Tcp Client port
    /// </summary>
    public class TcpClient : Port
    {
        /// <summary>
        /// Shared by all instances; when true, the constructor, Open and Close write debug log
        /// lines.
        /// </summary>
        public static bool Debug = false;

        /// <summary>
        /// The same key opens and later closes the channel through ChannelManager, so it must not
        /// change after construction.
        /// </summary>
        private string m_channelId;
        private TcpClientChannelSettings m_settings;
        private Channel m_channel = null;
        private Connection m_connection= null;

        public TcpClient( string name, CommunicationProcessFactory communicationProcessFactory, string hostname, int port)
            : base(name, communicationProcessFactory)
        {
            if ( Debug ) SystemLog.Debug(string.Format("TcpClient.Constructor( {0}, {1} )", hostname, port) );
            m_channelId= string.Format("TcpClient( {0}:{1} )", hostname, port);
            m_settings= new TcpClientChannelSettings(hostname, port);
         }

        public override string ToString()
		{
			return ThisString;
		}

		private string ThisString
		{
			get
			{
                return string.Format("TcpClient( {0}:{1} )", m_settings.Hostname, m_settings.Port);
			}
		}

        public TcpClientChannelSettings Settings
        {
            get
            {
                return m_settings;
            }
        }

        /// <summary>
        /// Returns false with a warning if the port is already open, and false with no log line
        /// when any later step fails.
        /// </summary>
        public override bool Open()
        {
            bool result = false;

                       if ( Debug ) SystemLog.Debug(string.Format("{0}.Open()", ThisString) );
            if (!IsOpened())
            {
                if (base.Open())
                {
                    m_channel = ChannelManager.OpenChannel(m_channelId, m_settings, new TcpClientChannelFactory());
                    if (m_channel != null)
                    {
                        m_connection = new TerminalConnection(this, m_channel);
                        if (AddConnection(m_connection))
                        {
                            result= true;
                        }
                        else
                        {
                            // Registration failed: release the channel and the base port so that a
                            // later Open starts from a closed state.
                            m_connection= null;
						    ChannelManager.CloseChannel(m_channelId);
                            m_channel = null;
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
                SystemLog.Warning(string.Format("{0}: already opened", string.Format("{0}.Open()", ThisString)));
            }

            return result;
        }

        public override void Close()
        {
                      if ( Debug ) SystemLog.Debug(string.Format("{0}.Close()", ThisString) );
            // Errors from closing the connection and the channel are swallowed, so base.Close
            // always runs once the port is open.
            if (IsOpened())
            {
                try
                {
                    m_connection.Close();
                }
                catch (Exception)
                {
                }

                m_connection = null;
                
                try
                {
                    ChannelManager.CloseChannel(m_channelId);
                }
                catch (Exception)
                {
                }

                m_channel = null;

                SystemLog.Info(string.Format("TcpClient( {0}:{1} ) is Closed", m_settings.Hostname, m_settings.Port));

                base.Close();
            }
            else
            {
            }
        }

        private bool IsOpened()
        {
            return m_connection != null;
        }

        /// <summary>
        /// Null whenever the port is closed.
        /// </summary>
        public Connection GetConnection()
        {
            return m_connection;
        }
    }
}
