/*
 * Listens for TCP connections on a given address and port and hands each accepted client to the
 * base Port as an HttpServerConnection. Open starts a TcpListener and then a background MyThread
 * whose callback checks for a pending connection on each call. Close stops that thread before
 * stopping the listener and then closes the base. Whether the server is open is judged only by
 * whether _tcpListener is non-null, so Open and Close keep that field in step with the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Obnenex;

namespace DeviceIO
{
    public class HttpServer : Port
    {
        /// <summary>
        /// Static, so turning it on makes every instance log its constructor, Open, Close and each
        /// accepted connection.
        /// </summary>
        public static bool Debug = false;

        private IPAddress    _localaddr;
        private int          _port;

        /// <summary>
        /// Non-null exactly while the server is open; IsOpened depends on this.
        /// </summary>
        private TcpListener  _tcpListener    = null;
        private MyThread     _listenerThread = null;

        private bool         _disposed = false;

        public HttpServer(string name, CommunicationProcessFactory communicationProcessFactory, IPAddress localaddr, int port) : base(name, communicationProcessFactory)
        {
            if (Debug) SystemLog.Debug(string.Format("HttpServer.Constructor( {0}, {1} )", localaddr, port), false);

            _localaddr = localaddr;
            _port = port;
        }

        /// <summary>
        /// The disposing path calls Close, which releases the thread and listener; once _disposed
        /// is set, later calls skip Close but still reach base.Dispose.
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
        /// Only logs an error for an instance that was never disposed; it closes nothing.
        /// </summary>
        ~HttpServer()
        {
            if (!_disposed) SystemLog.Error(string.Format("DeviceIO.~HttpServer: not disposed!"), false);
        }

        public override string ToString()
        {
            return ThisString;
        }

        private string ThisString
        {
            get
            {
                return string.Format("HttpServer( {0}:{1} )", _localaddr, _port);
            }
        }

        public IPAddress LocalAddr
        {
            get
            {
                return _localaddr;
            }
        }

        public int Port
        {
            get
            {
                return _port;
            }
        }

        public override bool Open()
        {
            bool result = false;

            if (Debug) SystemLog.Debug(string.Format("{0}.Open()", ThisString), false);

            if (!IsOpened())
            {      
                // The base must open first; on any exception the listener field is reset to null
                // and the base closed, so IsOpened reports closed and Open can be tried again.
                if (base.Open())
                {
                    try
                    {
                        _tcpListener = new TcpListener(_localaddr, _port);
                        _tcpListener.Start();

                        // Started only after the listener is running, because the callback
                        // dereferences _tcpListener.
                        _listenerThread = new MyThread(string.Format("{0}.Listener", ThisString), null, ListenerThread, null, null, -1);
                        _listenerThread.Start();

                        result = true;

                        SystemLog.Info(string.Format("{0} is Opened", ThisString), false);
                    }
                    catch (Exception e)
                    {
                        SystemLog.Error(string.Format("{0}: Exception: {1}", string.Format("{0}.Open()", ThisString), e.Message), false);

                        _tcpListener = null;
                        base.Close();
                    }
                }
            }
            else
            {
                SystemLog.Warning(string.Format("{0}: already opened", string.Format("{0}.Open()", ThisString)), false);
            }

            return result;
        }

        public override void Close()
        {
            if (Debug) SystemLog.Debug(string.Format("{0}.Close()", ThisString), false);

            // On a server that is not open, Close does nothing beyond the debug log.
            if (IsOpened())
            {
                try
                {
                    // The thread is stopped before the listener so its callback stops using the
                    // listener first; each step has its own try so one failure does not skip the
                    // rest.
                    _listenerThread.Stop(-1);
                }
                catch (Exception) { }

                try
                {
                    _listenerThread.Dispose();
                }
                catch (Exception) { }

                _listenerThread = null;


                try
                {
                    _tcpListener.Stop();
                }
                catch (Exception) { }

                _tcpListener = null;

                SystemLog.Info(string.Format("{0} is Closed", ThisString), false);

                base.Close();
            }
        }

        private bool IsOpened()
        {
            return _tcpListener != null;
        }

        private void ListenerThread(MyThread thread)
        {
            // Checking Pending keeps AcceptTcpClient from blocking, so each call accepts at most
            // one client or sleeps 100 ms.
            if (_tcpListener.Pending())
            {
                System.Net.Sockets.TcpClient tcpClient = _tcpListener.AcceptTcpClient();

                if (Debug) SystemLog.Debug(string.Format("{0}: Incoming TCP connection from {1}", ThisString, tcpClient.Client.RemoteEndPoint.ToString()), false);

                Connection connection = new HttpServerConnection(this, tcpClient);

                // When the base refuses the connection, closing it here keeps the client socket
                // from staying open.
                if (!AddConnection(connection))
                {
                    connection.Close();
                }
            }
            else
            {
                Thread.Sleep(100);
            }
        }
    }
}
