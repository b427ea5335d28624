/*
 * Manages TCP remote-control sessions: RcConnections owns a list of RcConnection objects and one
 * request-handler thread, and each RcConnection owns a TcpClient and a receiver thread. Received
 * RcData reaches the owner's queue through DataReceived and is taken out by RcConnections.Read.
 * Outgoing RcData goes either to its own connection or to every connection; RcConnection.Read and
 * RcData.WriteTo do no work in these base classes. Closing runs through the request queue: a
 * finished receiver thread or an idle timeout enqueues a CloseConnectionRequest, the handler
 * thread runs it, and RcConnection.Close reports back through ConnectionClosed so the connection
 * leaves the list. Start must run first, because adding, removing and writing all require the
 * handler thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Obnenex
{
	/// <summary>
	/// A message optionally bound to a connection; when unbound, RcConnections.Write offers it to
	/// every connection.
	/// </summary>
	public class RcData : IDisposable
	{
		private RcConnection _connection;

		public RcData ( RcConnection connection )
		{
			_connection = connection;
		}

		public void Dispose ()
		{
			Dispose ( true );
			GC.SuppressFinalize ( this );
		}

		protected virtual void Dispose ( bool disposing )
		{
		}

		public RcConnection Connection
		{
			get
			{
				return _connection;
			}
		}

		public bool HasConnection ()
		{
			return _connection != null;
		}

		public override string ToString ()
		{
			return string.Format ( "RcData( {0} )", _connection );
		}

		/// <summary>
		/// Each link from connection to TcpClient to socket is checked, so data without a
		/// connection, or one whose connection was closed and its TcpClient set to null, gives
		/// null.
		/// </summary>
		public EndPoint RemoteEndPoint
		{
			get
			{
				if ( _connection != null )
				{
					TcpClient tcpClient = _connection.TcpClient;
					if ( tcpClient != null )
					{
						Socket socket = tcpClient.Client;
						if ( socket != null )
						{
							return socket.RemoteEndPoint;
						}
					}
				}
				return null;
			}
		}

		public IPEndPoint RemoteIPEndPoint
		{
			get
			{
				return RemoteEndPoint as IPEndPoint;
			}
		}

		/// <summary>
		/// RemoteIPEndPoint is null when there is no endpoint or it is not an IP endpoint. The
		/// catch turns the resulting exception into null here, 0 in RemotePort and null in
		/// RemoteEndPointString.
		/// </summary>
		public IPAddress RemoteIPAddress
		{
			get
			{
				try { return RemoteIPEndPoint.Address; }
				catch { return null; }
			}
		}

		public int RemotePort
		{
			get
			{
				try { return RemoteIPEndPoint.Port; }
				catch { return 0; }
			}
		}

		public string RemoteEndPointString
		{
			get
			{
				try { return RemoteEndPoint.ToString (); }
				catch { return null; }
			}
		}

		/// <summary>
		/// WriteTo returns false in this class, so only overrides send anything.
		/// </summary>
		public virtual bool Write ()
		{
			return WriteTo ( Connection );
		}

		public virtual bool WriteTo ( RcConnection connection )
		{
			return false;
		}
	}

	/// <summary>
	/// One client socket plus its receiver thread. The owner supplies the idle timeout and the user
	/// manager, and receives data and close notifications.
	/// </summary>
	public class RcConnection : IDisposable
	{
		public static bool Debug = false;
		public static bool DebugReadWrite = false;

		private RcConnections _owner;
		private TcpClient _tcpClient;
		private MyThread _receiverThread = null;
		private User _user = null;
		/// <summary>
		/// Restarted by every Write and every receiver pass; once it runs out, IsIdle is true and
		/// the owner's handler thread queues a close.
		/// </summary>
		private Timer _timer = new Timer ();
		private bool _disposed = false;

		public RcConnection ( RcConnections owner, TcpClient tcpClient )
		{
			_owner = owner;
			_tcpClient = tcpClient;
			// Created here but started only in Start. ReceiverThreadFinished is registered as the
			// finish callback.
			_receiverThread = new MyThread ( "RcConnection.Receiver", null, new MyThread.Callback ( ReceiverThread ), new MyThread.Callback ( ReceiverThreadFinished ), null, -1 );
		}

		public void Dispose ()
		{
			Dispose ( true );
			GC.SuppressFinalize ( this );
		}

		protected virtual void Dispose ( bool disposing )
		{
			if ( !_disposed )
			{
				if ( disposing )
				{
					Close ();
				}
				_disposed = true;
			}
		}

		/// <summary>
		/// Logs a warning, then closes, which still notifies the owner.
		/// </summary>
		~RcConnection ()
		{
			if ( !_disposed )
			{
				SystemLog.Warning ( "Obnenex.~RcConnection: not disposed!" );
				CloseThis ();
			}
		}

		public RcConnections Owner
		{
			get
			{
				return _owner;
			}
		}

		public TcpClient TcpClient
		{
			get
			{
				return _tcpClient;
			}
		}

		public override string ToString ()
		{
			EndPoint endPoint = null;
			try { endPoint = _tcpClient.Client.RemoteEndPoint; }
			catch { }
			return string.Format ( "{0}.RcConnection( {1} )", _owner, endPoint );
		}

		/// <summary>
		/// The idle timer is armed before receiving starts, so a client that never sends still
		/// times out.
		/// </summary>
		public virtual void Start ()
		{
			Trigger ();
			_receiverThread.Start ();
		}

		public virtual void Close ()
		{
			CloseThis ();
		}

		/// <summary>
		/// IsOpen is the guard, so a second call finds _tcpClient null and does nothing. The owner
		/// is notified last, and that notification removes this connection from its list.
		/// </summary>
		private void CloseThis ()
		{
			if ( IsOpen () )
			{
				try { _tcpClient.Close (); }
				catch ( Exception ) { }
				try { _receiverThread.Stop ( -1 ); }
				catch ( Exception ) { }
				try { _receiverThread.Dispose (); }
				catch ( Exception ) { }
				_receiverThread = null;
				_tcpClient = null;
				try { _owner.ConnectionClosed ( this ); }
				catch { }
			}
		}

		public bool IsOpen ()
		{
			return _tcpClient != null;
		}

		private void Trigger ()
		{
			// Restarts the countdown with the owner's ConnectionIdleTimeMilliseconds, read at each
			// call.
			_timer.Start ( _owner.ConnectionIdleTimeMilliseconds );
		}

		public bool IsIdle ()
		{
			return _timer.IsTimeout ();
		}

		/// <summary>
		/// lock(this) keeps writes from different threads from interleaving on the stream. Any
		/// failure, including a closed connection whose TcpClient is null, is logged and returns
		/// false.
		/// </summary>
		public bool Write ( byte[] buffer, int offset, int count )
		{
			bool result = false;
			lock ( this )
			{
				try
				{
					Trigger ();
					if ( Debug && DebugReadWrite ) SystemLog.Debug ( string.Format ( "{0}.Write( {1} )", this, new BinaryData ( buffer, offset, count ) ) );
					_tcpClient.GetStream ().Write ( buffer, offset, count );
					_tcpClient.GetStream ().Flush ();
					result = true;
				}
				catch ( Exception ex )
				{
					SystemLog.Error ( string.Format ( "RcConnection.Write(): Exception: {0}", ex.Message ) );
				}
			}
			return result;
		}

		/// <summary>
		/// Restarts the idle timer and lets Read consume the stream. A false return or any
		/// exception, such as one from a null TcpClient after Close, requests the thread to stop.
		/// </summary>
		private void ReceiverThread ( MyThread thread )
		{
			bool stop = false;
			try
			{
				Trigger ();
				Stream stream = _tcpClient.GetStream ();
				stop = !Read ( stream );
			}
			catch ( Exception )
			{
				stop = true;
			}
			if ( stop )
			{
				thread.StopRequest ();
			}
		}

		/// <summary>
		/// Returns false here, so a base RcConnection stops receiving at once.
		/// </summary>
		protected virtual bool Read ( Stream stream ) // return false when stop requested
		{
			return false;
		}

		/// <summary>
		/// Does not close on this thread; ConnectionFinished only queues a request for the handler
		/// thread.
		/// </summary>
		private void ReceiverThreadFinished ( MyThread thread )
		{
			_owner.ConnectionFinished ( this );
		}

		protected virtual void DataReceived ( RcData data )
		{
			_owner.DataReceived ( data );
		}

		/// <summary>
		/// With no user manager on the owner, every login fails. A failed login also clears any
		/// earlier user.
		/// </summary>
		public bool Login ( string username, string password )
		{
			_user = _owner.HasUserManager () ? _owner.UserManager.Login ( username, password ) : null;
			return _user != null;
		}

		public void Logout ()
		{
			_user = null;
		}

		/// <summary>
		/// A null right is always granted; otherwise a logged-in user must hold the right by name.
		/// </summary>
		public bool HasRight ( User.Right right )
		{
			return right == null || ( _user != null ? _user.HasRight ( right.Name ) : false );
		}
	}

	public class RcConnections : IDisposable
	{
		/// <summary>
		/// Unit of work run one at a time on the request-handler thread.
		/// </summary>
		public class Request
		{
			public virtual void Run ()
			{
			}
		}

		public class CloseConnectionRequest : Request
		{
			private RcConnection _connection;

			public CloseConnectionRequest ( RcConnection connection )
			{
				_connection = connection;
			}

			/// <summary>
			/// Exceptions from Close are swallowed here.
			/// </summary>
			public override void Run ()
			{
				try { _connection.Close (); }
				catch ( Exception ) { }
			}
		}

		private ThreadSafeList<RcConnection> _connections = new ThreadSafeList<RcConnection> ();
		private MyThread _requestHandlerThread = null;
		private ThreadSafeQueue<Request> _requestQueue = new ThreadSafeQueue<Request> ();
		private ThreadSafeQueue<RcData> _receivedData = new ThreadSafeQueue<RcData> ();
		private User.Manager _userManager = null;
		private Log _log = null;
		/// <summary>
		/// -1 until set; passed as-is to each connection's timer.
		/// </summary>
		private int _connectionIdleTimeMilliseconds = -1;
		private bool _disposed = false;

		public RcConnections ( Log log = null )
		{
			_log = log;
		}

		public RcConnections ( User.Manager userManager, Log log = null )
		{
			_userManager = userManager;
			_log = log;
		}

		public void Dispose ()
		{
			Dispose ( true );
			GC.SuppressFinalize ( this );
		}

		/// <summary>
		/// Stops first so connections are closed while the list still exists, then disposes and
		/// drops the containers.
		/// </summary>
		protected virtual void Dispose ( bool disposing )
		{
			if ( !_disposed )
			{
				if ( disposing )
				{
					Stop ();
					try { _connections.Dispose (); }
					catch ( Exception ) { }
					_connections = null;
					try { _requestQueue.Dispose (); }
					catch ( Exception ) { }
					_requestQueue = null;
					try { _receivedData.Dispose (); }
					catch ( Exception ) { }
					_receivedData = null;
				}
				_disposed = true;
			}
		}

		~RcConnections ()
		{
			if ( !_disposed )
			{
				SystemLog.Warning ( "Obnenex.~RcConnections: not disposed!" );
				StopThis ();
				try { _connections.Dispose (); }
				catch ( Exception ) { }
				_connections = null;
				try { _requestQueue.Dispose (); }
				catch ( Exception ) { }
				_requestQueue = null;
				try { _receivedData.Dispose (); }
				catch ( Exception ) { }
				_receivedData = null;
			}
		}

		public Log Log
		{
			get
			{
				return _log;
			}
			set
			{
				_log = value;
			}
		}

		public int ConnectionIdleTimeMilliseconds
		{
			get
			{
				return _connectionIdleTimeMilliseconds;
			}
			set
			{
				_connectionIdleTimeMilliseconds = value;
			}
		}

		public void LogDebug ( string line ) // can call from non-GUI thread
		{
			if ( _log != null ) _log.Debug ( line );
		}

		public void LogInfo ( string line ) // can call from non-GUI thread
		{
			if ( _log != null ) _log.Info ( line );
		}

		public void LogWarning ( string line ) // can call from non-GUI thread
		{
			if ( _log != null ) _log.Warning ( line );
		}

		public void LogError ( string line ) // can call from non-GUI thread
		{
			if ( _log != null ) _log.Error ( line );
		}

		public void LogLine ( string line ) // can call from non-GUI thread
		{
			if ( _log != null ) _log.WriteLine ( line );
		}

		public void LogLine ( string line, bool noTimeStamp ) // can call from non-GUI thread
		{
			if ( _log != null ) _log.WriteLine ( line, noTimeStamp );
		}

		public void LogUpdate ()
		{
			if ( _log != null ) _log.UpdateViews ();
		}

		public override string ToString ()
		{
			return ThisString;
		}

		private string ThisString
		{
			get
			{
				return "RcConnections";
			}
		}

		/// <summary>
		/// IsStarted only checks whether the handler thread exists; a second Start logs an error
		/// and returns false.
		/// </summary>
		public virtual bool Start ()
		{
			bool result = false;
			if ( !IsStarted () )
			{
				_requestHandlerThread = new MyThread ( "RcConnections.RequestHandler", null, new MyThread.Callback ( RequestHandlerThread ), null, null, -1 );
				_requestHandlerThread.Start ();

				LogInfo ( string.Format ( "{0} Started", this ) );
				result = true;
			}
			else
			{
				SystemLog.Error ( string.Format ( "{0}.Start: already started", ThisString ) );
			}
			return result;
		}

		public virtual void Stop ()
		{
			StopThis ();
		}

		/// <summary>
		/// Connections are closed before the handler thread is dropped. Each Close calls
		/// ConnectionClosed and then RemoveConnection, which removes only while IsStarted is true.
		/// </summary>
		private void StopThis ()
		{
			if ( IsStarted () )
			{
				try { CloseConnections (); }
				catch ( Exception ) { }
				try { _requestHandlerThread.Stop ( -1 ); }
				catch ( Exception ) { }
				try { _requestHandlerThread.Dispose (); }
				catch ( Exception ) { }
				_requestHandlerThread = null;
				try
				{
					LogInfo ( string.Format ( "{0} Stopped", this ) );
				}
				catch
				{
				}
			}
		}

		public bool IsStarted ()
		{
			return _requestHandlerThread != null;
		}

		/// <summary>
		/// Added only while started; otherwise the call is logged and ignored.
		/// </summary>
		protected void AddConnection ( RcConnection connection )
		{
			if ( IsStarted () )
			{
				_connections.Add ( connection );
			}
			else
			{
				SystemLog.Error ( string.Format ( "{0}.AddConnection: not started", this ) );
			}
		}

		protected void RemoveConnection ( RcConnection connection )
		{
			if ( IsStarted () )
			{
				_connections.Remove ( connection );
			}
			else
			{
				SystemLog.Error ( string.Format ( "{0}.RemoveConnection: not started", this ) );
			}
		}

		/// <summary>
		/// Copies the list under Claim, then closes outside it. Each Close removes its connection
		/// from _connections through ConnectionClosed, which would shift the indices of a loop over
		/// the live list.
		/// </summary>
		private void CloseConnections ()
		{
			if ( IsStarted () )
			{
				List<RcConnection> connectionList = new List<RcConnection> ();
				_connections.Claim ();
				for ( int i = 0; i < _connections.Count; i++ )
				{
					connectionList.Add ( _connections.GetAt ( i ) );
				}
				_connections.Release ();
				foreach ( RcConnection connection in connectionList )
				{
					try { connection.Close (); }
					catch ( Exception ) { }
				}
			}
		}

		/// <summary>
		/// Only for a single-connection setup: with zero or several connections it logs and returns
		/// null.
		/// </summary>
		protected RcConnection GetConnection ()
		{
			RcConnection result = null;
			if ( IsStarted () )
			{
				_connections.Claim ();
				if ( _connections.Count == 1 )
				{
					result = _connections.GetAt ( 0 );
				}
				else
				{
					SystemLog.Error ( string.Format ( "{0}.GetConnection: connections count is {1}, unequal to 1", this, _connections.Count ) );
				}
				_connections.Release ();
			}
			else
			{
				SystemLog.Error ( string.Format ( "{0}.GetConnection: not started", this ) );
			}
			return result;
		}

		public bool HasConnection ()
		{
			return GetConnectionCount () == 1;
		}

		public int GetConnectionCount ()
		{
			int result = 0;
			if ( IsStarted () )
			{
				_connections.Claim ();
				result = _connections.Count;
				_connections.Release ();
			}
			return result;
		}

		/// <summary>
		/// Bound data goes only to its own connection. Unbound data is offered to each connection
		/// in turn, and the results are ignored.
		/// </summary>
		public void Write ( RcData data )
		{
			if ( IsStarted () )
			{
				if ( data.HasConnection () )
				{
					data.Write ();
				}
				else
				{
					_connections.Claim ();
					for ( int i = 0; i < _connections.Count; i++ )
					{
						data.WriteTo ( _connections.GetAt ( i ) );
					}
					_connections.Release ();
				}
			}
			else
			{
				SystemLog.Error ( string.Format ( "{0}.Write: not started", this ) );
			}
		}

		/// <summary>
		/// A timeout of 0 dequeues without waiting; otherwise it waits up to the timeout and
		/// returns null if nothing arrived.
		/// </summary>
		public RcData Read ( int millisecondsTimeout = 0 )
		{
			if ( millisecondsTimeout == 0 )
			{
				return _receivedData.Dequeue ();
			}
			else if ( _receivedData.WaitForNotEmpty ( millisecondsTimeout ) )
			{
				return _receivedData.Dequeue ();
			}
			else
				return null;
		}

		/// <summary>
		/// Called from receiver threads through RcConnection.DataReceived.
		/// </summary>
		public void DataReceived ( RcData data )
		{
			_receivedData.Enqueue ( data );
		}

		/// <summary>
		/// Waits up to 10 ms for a request and runs it. Idle connections are checked only on passes
		/// where no request arrived in that time.
		/// </summary>
		private void RequestHandlerThread ( MyThread thread )
		{
			if ( _requestQueue.WaitForNotEmpty ( 10 ) )
			{
				Request request = _requestQueue.Dequeue ();
				request.Run ();
			}
			else
			{
				CloseIdleConnections ();
			}
		}

		/// <summary>
		/// Queues close requests instead of closing, because Close would remove items from
		/// _connections while this loop holds and iterates it. A connection still idle on a later
		/// pass, before its request runs, is queued again; the extra Close finds it closed and does
		/// nothing.
		/// </summary>
		private void CloseIdleConnections ()
		{
			_connections.Claim ();
			for ( int i = 0; i < _connections.Count; i++ )
			{
				RcConnection connection = _connections.GetAt ( i );
				if ( connection.IsIdle () )
				{
					RequestCloseConnection ( connection ); // calls Close()
				}
			}
			_connections.Release ();
		}

		/// <summary>
		/// Ignored when not started.
		/// </summary>
		protected void RequestCloseConnection ( RcConnection connection )
		{
			if ( IsStarted () )
			{
				_requestQueue.Enqueue ( new CloseConnectionRequest ( connection ) );
			}
		}

		public virtual void ConnectionFinished ( RcConnection connection )
		{
			RequestCloseConnection ( connection ); // calls Close()
		}

		/// <summary>
		/// An override that skips RemoveConnection leaves the closed connection in the list, where
		/// idle scans still reach it.
		/// </summary>
		public virtual void ConnectionClosed ( RcConnection connection )
		{
			RemoveConnection ( connection );
		}

		public User.Manager UserManager
		{
			get
			{
				return _userManager;
			}
		}

		public bool HasUserManager ()
		{
			return _userManager != null;
		}
	}
}
