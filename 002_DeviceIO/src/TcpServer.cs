/*
 * Provides a server-side Port that listens on a local address and port and turns each accepted
 * client into its own TerminalConnection. Open starts a TcpListener and a MyThread that runs
 * ListenerThread. Each ListenerThread call accepts at most one waiting client, wraps its socket in
 * a TcpServerConnectionChannel and registers it with AddConnection. Close stops the thread before
 * the listener. Disposing closes the port, and the finalizer only logs when disposal was skipped.
 */
using System;
using Obnenex;
using System.Net;

namespace DeviceIO
{
    /// <summary>
    /// TCP Server port
    /// </summary>
    public class TcpServer : Port
    {
        public static bool Debug = false;

        private IPAddress m_localaddr;
        private int m_port;
        private System.Net.Sockets.TcpListener m_tcpListener = null;
        private MyThread m_listenerThread = null;
        /// <summary>
        /// Makes Dispose act only once even if it is called repeatedly, and tells the finalizer
        /// whether disposal happened.
        /// </summary>
        private bool _disposed = false;

        public TcpServer( string name, CommunicationProcessFactory communicationProcessFactory, IPAddress localaddr, int port)
            : base(name, communicationProcessFactory)
        {
            if ( Debug ) SystemLog.Debug(string.Format("TcpServer.Constructor( {0}, {1} )", localaddr, port) );
             m_localaddr= localaddr;
             m_port= port;
         }

        public override string ToString()
		{
			return ThisString;
		}

		private string ThisString
		{
			get
			{
                return string.Format("TcpServer( {0}:{1} )", m_localaddr, m_port);
			}
		}

        /// <summary>
        /// Only an explicit dispose (disposing true) closes the port; base.Dispose runs on every
        /// call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
               {
                    Close();
                }
                _disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Closes nothing; it only logs an error if the object was never disposed.
        /// </summary>
        ~TcpServer()
        {
            if (!_disposed)
            {
                SystemLog.Error(string.Format("DeviceIO.~TcpServer: not disposed!" ));
            }
        }

        public IPAddress LocalAddr
        {
            get
            {
                return m_localaddr;
            }
        }

        public int Port
        {
            get
            {
                return m_port;
            }
        }

        public override bool Open()
        {
            bool result = false;

              if ( Debug ) SystemLog.Debug(string.Format("{0}.Open()", ThisString));
            if ( !IsOpened())
            {
                // An exception from the listener, such as the address or port already being in
                // use, is logged, and the base port is closed again so Open returns false.
                if (base.Open())
                {
                    try
                    {
                        m_tcpListener = new System.Net.Sockets.TcpListener(m_localaddr, m_port);
                        m_tcpListener.Start();

                        m_listenerThread = new MyThread(string.Format("{0}.ConnectListener", ThisString), null,
                            ListenerThread, null, null, -1);
                        m_listenerThread.Start();
                        result = true;

                        SystemLog.Info(string.Format("{0} is Opened", ThisString));
                    }
                    catch (Exception ex)
                    {
                        SystemLog.Error(string.Format("{0}: Exception: {1}", string.Format("{0}.Open()", ThisString), ex.Message));
                        m_tcpListener = null;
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
            // The listener thread is stopped before the listener is stopped and cleared, because
            // ListenerThread dereferences m_tcpListener and would fail on null. Each step swallows
            // its own exception so the remaining steps still run.
            if (IsOpened())
            {
                try
                {
                    m_listenerThread.Stop(-1);
                }
                catch( Exception)
                {
                }

                try
                {
                    m_listenerThread.Dispose();
                }
                catch (Exception)
                {
                }
                m_listenerThread = null;

                try
                {
                    m_tcpListener.Stop();
                }
                catch (Exception)
                {
                }
                m_tcpListener = null;

                SystemLog.Info(string.Format("{0} is Closed", ThisString));

                base.Close();
            }
            else
            {
            }
        }

        /// <summary>
        /// Open state depends on the listener alone.
        /// </summary>
        private bool IsOpened()
        {
            return m_tcpListener != null;
        }

        private void ListenerThread(MyThread thread)
        {
            // Pending does not block, so AcceptTcpClient below returns at once. With no client
            // waiting, the call sleeps 100 ms instead of spinning.
            if (m_tcpListener.Pending())
            {
                System.Net.Sockets.TcpClient tcpClient = m_tcpListener.AcceptTcpClient();

                Channel channel = new TcpServerConnectionChannel(tcpClient.Client.RemoteEndPoint.ToString(), new TcpServerConnectionChannelSettings(tcpClient));

                Connection connection = new TerminalConnection(this, channel);
                // A rejected connection is closed together with its channel.
                if (!AddConnection(connection))
                {
                    connection.Close();
                    channel.Close();
                    channel = null;
                }
            }
            else
            {
                System.Threading.Thread.Sleep(100);
            }
        }
    }
}
