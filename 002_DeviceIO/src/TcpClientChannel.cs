/*
 * Provides a Channel backed by a client socket. Open connects to the host and port taken from
 * TcpClientChannelSettings, and Close releases the socket. The socket's network stream is supplied
 * through the protected GetStream override.
 */
using System;
using Obnenex;
using System.IO;

namespace DeviceIO
{
    public class TcpClientChannel : Channel
    {
        public static bool Debug = false;

        private System.Net.Sockets.TcpClient m_tcpClient = null;

        public TcpClientChannel(string id, ChannelSettings settings)
            : base(id, settings)
        {
        }

        public override string ToString()
		{
			return ThisString;
		}

		private string ThisString
		{
			get
			{
                return string.Format("TcpClientChannel( {0} )", Id);
			}
		}

		public override bool Open()
		{
            if ( Debug ) SystemLog.Debug(string.Format("{0}.Open", ThisString) );

            bool res = false;
			if( !IsOpened() )
			{
				try
				{
					// The socket constructor connects synchronously. An unknown host, a refused
					// connection, or settings of another type (where the cast yields null) all
					// throw; the exception is logged and Open returns false.
					m_tcpClient = new System.Net.Sockets.TcpClient((Settings as TcpClientChannelSettings).Hostname, (Settings as TcpClientChannelSettings).Port);
					SystemLog.Info(string.Format("{0} is Opened", ThisString));

					if( base.Open() )
					{
						res= true;
					}
					else
					{
						// If base.Open refuses, the new socket is closed so no connection is left
						// open.
						m_tcpClient.Close();
						m_tcpClient= null;
					}
				}
				catch( Exception ex )
				{
						SystemLog.Error(string.Format("{0}: Exception: {1}", string.Format("{0}.Open", ThisString), ex.Message));
				}
			}
            else 
            {
                res= base.Open();
            }

			return res;
		}

		public override bool Close()
		{
            if ( Debug ) SystemLog.Debug(string.Format("{0}.Close", ThisString) );

            bool res = false;
			if( IsOpened() )
			{
                // The socket is closed only after base.Close succeeds; if base.Close fails, the
                // socket stays and Close returns false.
                if ( base.Close() )
                {
                    try
                    {
                        m_tcpClient.Close();
                    }
                    catch( Exception )
                    {
                    }
                    m_tcpClient= null;
					SystemLog.Info(string.Format("{0} is Closed", ThisString));

                    res= true;
                }
			}
			else
			{
			}

            return res;
		}

		protected override Stream GetStream()
		{
            return m_tcpClient!=null? m_tcpClient.GetStream() : null;
		}
	}
}
