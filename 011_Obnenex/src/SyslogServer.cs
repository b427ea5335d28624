/*
 * Receives UDP syslog datagrams on one local IPv4 address and port, 514 by default, and writes
 * each one to SystemLog as an Info entry that is prefixed with the sender address. Start binds the
 * socket first and then starts a listener thread, closing the socket again if the thread fails. A
 * socket that is not null is what marks the server as started. Methods that return Error return
 * null on success.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace Obnenex
{
	public class SyslogServer // NOTE: SyslogServer runs inside SystemLog.exe
	{
		public const int DefaultPort = 514;
		public SyslogServer(IPAddress localIPAddress, int listenPort = DefaultPort)
		{
			_localIPAddress = localIPAddress;
			_listenPort = listenPort;
		}

		private IPAddress _localIPAddress;

		public IPAddress LocalIPAddress
		{
			get { return _localIPAddress; }
		}

		private int _listenPort;

		public int ListenPort
		{
			get { return _listenPort; }
		}

		public override string ToString()
		{
			return string.Format("SyslogServer( {0}, {1} )", _localIPAddress, _listenPort);
		}

		public Error Start()
		{
			// A second Start is refused rather than opening another socket on the same port.
			if (IsStarted())
			{
				string errorText = string.Format("{0}.Start: already started", this);
				SystemLog.Warning(errorText, false);
				return new Error(Error.Codes.Refused, errorText, null);
			}

			Error error = OpenSocket();
			if (Error.IsError(error))
			{
				string errorText = string.Format("{0}.Start: failed to open socket: {1}", this, error.GetMessageEx());
				SystemLog.Error(errorText, false);
				return new Error(Error.Codes.Failed, errorText, null);
			}

			error = StartListenThread();
			if (Error.IsError(error))
			{
				// Closing the socket here sets it back to null, so IsStarted reports false after a
				// failed start.
				CloseSocket();
				string errorText = string.Format("{0}.Start: failed to start listener thread: {1}", this, error.GetMessageEx());
				SystemLog.Error(errorText, false);
				return new Error(Error.Codes.Failed, errorText, null);
			}

			return null; // ok
		}

		public void Stop()
		{
			if (!IsStarted())
			{
				return;
			}

			// Closing first makes a ReceiveFrom blocked on the listener thread throw, which lets
			// that thread request its own stop.
			CloseSocket();
			StopListenThread();
		}

		public bool IsStarted()
		{
			return (_socket != null);
		}

		private Socket _socket = null;

		private Error OpenSocket()
		{
			// InterNetwork means IPv4 only. An IPv6 local address makes Bind throw, which is
			// caught below.
			_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

			try
			{
				EndPoint endPoint = new IPEndPoint(_localIPAddress, _listenPort);
				_socket.Bind(endPoint);
			}
			catch (Exception exception)
			{
				// Resets _socket to null so the server is not counted as started.
				CloseSocket();

				return new Error(Error.Codes.Failed, String.Format("Failed to bind socket"), exception);
			}

			return null; // ok
		}

		private void CloseSocket()
		{
			// Errors are swallowed so _socket is always cleared.
			try { _socket.Close(); }
			catch { }
			try { _socket.Dispose(); }
			catch { }
			_socket = null;
		}

		private MyThread _listenThread = null;

		private Error StartListenThread()
		{
			_listenThread = new MyThread("SyslogServer", null, ListenThreadIdle, null, null, -1);
			_listenThread.Start();
			return null; // ok
		}

		private void StopListenThread()
		{
			try { _listenThread.Stop(-1); }
			catch { }
			_listenThread = null;
		}

		private void ListenThreadIdle(MyThread thread)
		{
			try
			{
				// 65536 bytes covers the largest possible UDP payload, so a datagram is not cut
				// off.
				byte[] buffer = new byte[65536]; // ~ 64k
				// Only a placeholder. ReceiveFrom replaces it with the sender's endpoint.
				EndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
				int size = _socket.ReceiveFrom(buffer, ref remoteEndPoint);
				if (size <= 0) // no data
				{
					if (_socket == null)
					{
						thread.StopRequest();
					}
					return;
				}

				ReceivedData(new BinaryData(buffer, 0, size), remoteEndPoint);
			}
			catch
			{
				// Any exception ends listening, including the one from the socket closed by Stop.
				thread.StopRequest();
			}
		}

		private void ReceivedData(BinaryData data, EndPoint remoteEndPoint)
		{
			try
			{
				var text = new StringBuilder();
				// Encoding.ASCII turns bytes above 0x7F into '?'.
				foreach (char c in Encoding.ASCII.GetChars(data.Data)) { text.Append(c); }

				string remoteAddress = null;
				if (remoteEndPoint != null)
				{
					if (remoteEndPoint is IPEndPoint)
					{
						// Only the address is logged, without the sender's port.
						remoteAddress = (remoteEndPoint as IPEndPoint).Address.ToString();
					}
					else
					{
						remoteAddress = remoteEndPoint.ToString();
					}
				}

				if (string.IsNullOrEmpty(remoteAddress))
				{
					SystemLog.Info(string.Format("Syslog: {0}", text), false);
				}
				else
				{
					SystemLog.Info(string.Format("Syslog: {0}: {1}", remoteAddress, text), false);
				}
			}
			catch
			{
			}
		}
	}
}
