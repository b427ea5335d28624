/*
 * Provides a Channel over a socket that TcpServer has already accepted. Open takes the socket from
 * TcpServerConnectionChannelSettings instead of connecting, Close releases it, and GetStream
 * exposes its network stream.
 */
using System;
using Obnenex;
using System.IO;

namespace DeviceIO
{
    public class TcpServerConnectionChannel : Channel
    {
        public static bool Debug = false;

        private System.Net.Sockets.TcpClient m_tcpClient = null;

        public TcpServerConnectionChannel(string id, ChannelSettings settings)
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
                return string.Format("TcpServerConnectionChannel( {0} )", Id);
			}
		}

		public override bool Open()
		{
            if (Debug) SystemLog.Debug(string.Format("{0}.Open()", ThisString) );

            bool res = false;
			if( !IsOpened() )
			{
				// No connection is made here; settings of another type make the cast null, and
				// this line then throws.
				m_tcpClient = (Settings as TcpServerConnectionChannelSettings).TcpClient;
				SystemLog.Info(string.Format("{0} is Opened", ThisString));

				if( base.Open() )
				{
					res= true;
				}
				else
				{
					 // When base.Open refuses, the accepted socket itself is closed, so this
					 // channel cannot be reopened over it.
					 m_tcpClient.Close();
					m_tcpClient= null;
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
            if (Debug) SystemLog.Debug(string.Format("{0}.Close()", ThisString) );
            bool res = false;
			if( IsOpened() )
			{
                // The socket is released only if base.Close succeeds; otherwise the socket stays
                // and Close returns false.
                if (base.Close())
                {
                    try
                    {
                        m_tcpClient.Close();
                    }
                    catch( Exception )
                    {
                    }
                    m_tcpClient= null;

                    res = true;

					SystemLog.Info(string.Format("{0} is Closed", ThisString));
                }
			}
			else
			{
			}

            return res;
		}

		protected override Stream GetStream()
		{
            // Null before Open and after Close.
            return m_tcpClient!=null? m_tcpClient.GetStream() : null;
		}
	}
}
