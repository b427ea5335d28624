// Small stand-in Telnet client for the program's XSNetDriver.Terminal (own code, written from the
// driver's calls): a TCP connection with Telnet option negotiation (RFC 854/855; window size by NAWS,
// RFC 1073), every received data byte handed to DataByteReceived, and waits for a text or a regular
// expression in what was received, each ending on a match, on the timeout or when the connection closes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Telnet
{
	/// <summary>
	/// A Telnet terminal connected to one host and port. Received text is kept (the last
	/// width x height characters, one virtual screen) for WaitForString and WaitForRegEx; a match
	/// consumes the text up to its end, so the next wait looks only at what came after it.
	/// </summary>
	public class Terminal : IDisposable
	{
		// Telnet commands and options
		private const byte SE = 240, SB = 250, WILL = 251, WONT = 252, DO = 253, DONT = 254, IAC = 255;
		private const byte OptionEcho = 1, OptionSuppressGoAhead = 3, OptionLogout = 18, OptionNaws = 31;
		private const byte CR = 13, NUL = 0;

		private readonly string _host;
		private readonly int _port;
		private readonly int _timeoutMilliseconds;
		private readonly int _width;
		private readonly int _height;

		private readonly object _connectLock = new object();
		private readonly object _sendLock = new object();
		private readonly object _receivedLock = new object();	// guards _received; waiters wait on it
		private readonly StringBuilder _received = new StringBuilder();
		private Connection _connection;

		/// <summary>
		/// A terminal for <paramref name="host"/>:<paramref name="port"/>. <paramref name="timeoutSeconds"/>
		/// limits connecting and sending; <paramref name="width"/> x <paramref name="height"/> is the
		/// window size told to the host.
		/// </summary>
		public Terminal( string host, int port, int timeoutSeconds, int width, int height )
		{
			_host = host;
			_port = port;
			_timeoutMilliseconds = Math.Max( 1, timeoutSeconds ) * 1000;
			_width = width;
			_height = height;
		}

		/// <summary>
		/// Opens the TCP connection (closing one that is still open) and starts receiving. False when
		/// the host cannot be reached within the timeout or refuses the connection.
		/// </summary>
		public bool Connect()
		{
			lock ( _connectLock )
			{
				Close();
				lock ( _receivedLock ) _received.Length = 0;

				var client = new TcpClient();
				try
				{
					IAsyncResult result = client.BeginConnect( _host, _port, null, null );
					if ( ! result.AsyncWaitHandle.WaitOne( _timeoutMilliseconds ) )
					{
						client.Close();
						return false;
					}
					client.EndConnect( result );
					client.NoDelay = true;
					client.SendTimeout = _timeoutMilliseconds;
				}
				catch ( Exception e )
				{
					if ( ! ( e is SocketException || e is ArgumentException || e is ObjectDisposedException ) ) throw;
					client.Close();
					return false;
				}

				var connection = new Connection( client );
				_connection = connection;
				connection.Thread = new Thread( () => Receive( connection ) );
				connection.Thread.IsBackground = true;
				connection.Thread.Name = string.Format( "Telnet {0}:{1}", _host, _port );
				connection.Thread.Start();
				return true;
			}
		}

		/// <summary>
		/// Closes the connection, if any; waits that are running end with null.
		/// </summary>
		public void Close()
		{
			Connection connection = Interlocked.Exchange( ref _connection, null );
			if ( connection == null ) return;
			connection.Closed = true;
			try { connection.Client.Close(); } catch ( Exception ) { }
			lock ( _receivedLock ) Monitor.PulseAll( _receivedLock );
			if ( connection.Thread != null && connection.Thread != Thread.CurrentThread ) connection.Thread.Join( 1000 );
		}

		public bool IsOpenConnection()
		{
			Connection connection = _connection;
			return connection != null && ! connection.Closed && connection.Socket.Connected;
		}

		/// <summary>
		/// Sends <paramref name="text"/>, followed by CR LF when <paramref name="endLine"/> is true.
		/// False when not connected or when sending fails (the connection is then closed).
		/// </summary>
		public bool SendResponse( string text, bool endLine )
		{
			var bytes = new List<byte>();
			foreach ( byte b in Encoding.UTF8.GetBytes( text ?? "" ) )
			{
				bytes.Add( b );
				if ( b == IAC ) bytes.Add( IAC );	// a data byte 255 is sent twice
			}
			if ( endLine )
			{
				bytes.Add( CR );
				bytes.Add( (byte)'\n' );
			}
			return Send( _connection, bytes.ToArray() );
		}

		/// <summary>
		/// Asks the host to end the session (IAC DO LOGOUT, RFC 727). The connection stays open
		/// until the host closes it or Close is called.
		/// </summary>
		public bool SendLogout()
		{
			return Send( _connection, new byte[] { IAC, DO, OptionLogout } );
		}

		/// <summary>
		/// Waits until <paramref name="matchString"/> has been received and returns it as received
		/// (its case may differ when <paramref name="caseSensitive"/> is false); null when it did not
		/// come within <paramref name="timeoutSeconds"/> or the connection closed first.
		/// </summary>
		public string WaitForString( string matchString, bool caseSensitive, int timeoutSeconds )
		{
			if ( matchString == null ) throw new ArgumentNullException( "matchString" );
			StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			return Wait( timeoutSeconds, text =>
			{
				int index = text.IndexOf( matchString, comparison );
				return index < 0 ? null : new Found( index, matchString.Length );
			} );
		}

		/// <summary>
		/// Waits until text matching the regular expression <paramref name="regEx"/> has been received
		/// and returns the matched text; null on timeout or when the connection closed first.
		/// </summary>
		public string WaitForRegEx( string regEx, int timeoutSeconds )
		{
			var regex = new Regex( regEx );
			return Wait( timeoutSeconds, text =>
			{
				Match match = regex.Match( text );
				return match.Success ? new Found( match.Index, match.Length ) : null;
			} );
		}

		/// <summary>
		/// Called on the receiving thread for every data byte (Telnet commands removed). The base
		/// keeps it for the waits; returns true.
		/// </summary>
		protected virtual bool DataByteReceived( byte receivedByte )
		{
			lock ( _receivedLock )
			{
				_received.Append( (char)receivedByte );
				int screen = Math.Max( 1, _width ) * Math.Max( 1, _height );
				if ( _received.Length > screen ) _received.Remove( 0, _received.Length - screen );
				Monitor.PulseAll( _receivedLock );
			}
			return true;
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing )
		{
			if ( disposing ) Close();
		}

		private class Found
		{
			public readonly int Index;
			public readonly int Length;

			public Found( int index, int length )
			{
				Index = index;
				Length = length;
			}
		}

		private string Wait( int timeoutSeconds, Func<string, Found> find )
		{
			DateTime deadline = DateTime.UtcNow.AddSeconds( Math.Max( 0, timeoutSeconds ) );
			lock ( _receivedLock )
			{
				while ( true )
				{
					string text = _received.ToString();
					Found found = find( text );
					if ( found != null )
					{
						_received.Remove( 0, found.Index + found.Length );
						return text.Substring( found.Index, found.Length );
					}
					if ( ! IsOpenConnection() ) return null;
					int remaining = (int)( deadline - DateTime.UtcNow ).TotalMilliseconds;
					if ( remaining <= 0 ) return null;
					Monitor.Wait( _receivedLock, remaining );
				}
			}
		}

		private bool Send( Connection connection, byte[] bytes )
		{
			if ( connection == null || connection.Closed ) return false;
			try
			{
				lock ( _sendLock ) connection.Stream.Write( bytes, 0, bytes.Length );
				return true;
			}
			catch ( Exception e )
			{
				if ( ! ( e is IOException || e is SocketException || e is ObjectDisposedException ) ) throw;
				MarkClosed( connection );
				return false;
			}
		}

		private void MarkClosed( Connection connection )
		{
			connection.Closed = true;
			try { connection.Client.Close(); } catch ( Exception ) { }
			lock ( _receivedLock ) Monitor.PulseAll( _receivedLock );
		}

		/// <summary>
		/// The receiving thread of one connection: reads until the host closes it or Close is called.
		/// </summary>
		private void Receive( Connection connection )
		{
			var buffer = new byte[ 4096 ];
			try
			{
				while ( ! connection.Closed )
				{
					int count = connection.Stream.Read( buffer, 0, buffer.Length );
					if ( count <= 0 ) break;
					for ( int i = 0; i < count && ! connection.Closed; i++ ) Process( connection, buffer[ i ] );
				}
			}
			catch ( IOException ) { }
			catch ( SocketException ) { }
			catch ( ObjectDisposedException ) { }
			MarkClosed( connection );
		}

		/// <summary>
		/// The Telnet receive state machine: data bytes go to DataByteReceived, commands are answered.
		/// </summary>
		private void Process( Connection c, byte b )
		{
			switch ( c.State )
			{
				case ReceiveState.Data:
					if ( b == IAC ) { c.State = ReceiveState.Iac; return; }
					// CR NUL stands for a bare CR: the NUL is not data
					if ( b == NUL && c.LastDataByte == CR ) { c.LastDataByte = b; return; }
					c.LastDataByte = b;
					Deliver( b );
					return;

				case ReceiveState.Iac:
					switch ( b )
					{
						case IAC:	c.State = ReceiveState.Data; c.LastDataByte = b; Deliver( b ); return;	// escaped 255
						case WILL:
						case WONT:
						case DO:
						case DONT:	c.Command = b; c.State = ReceiveState.Option; return;
						case SB:	c.SubOption.Clear(); c.State = ReceiveState.Sub; return;
						default:	c.State = ReceiveState.Data; return;	// NOP, GA, AYT ...: nothing to do
					}

				case ReceiveState.Option:
					c.State = ReceiveState.Data;
					Negotiate( c, c.Command, b );
					return;

				case ReceiveState.Sub:
					if ( b == IAC ) c.State = ReceiveState.SubIac;
					else c.SubOption.Add( b );
					return;

				case ReceiveState.SubIac:
					if ( b == IAC ) { c.SubOption.Add( b ); c.State = ReceiveState.Sub; }
					else c.State = b == SE ? ReceiveState.Data : ReceiveState.Sub;
					// no option this terminal agrees to has sub-negotiation sent by the host
					return;
			}
		}

		private void Deliver( byte b )
		{
			try
			{
				DataByteReceived( b );
			}
			catch ( Exception )
			{
				// a failing handler must not end the receiving thread (and with it the process)
			}
		}

		/// <summary>
		/// Answers WILL/WONT/DO/DONT. This terminal does NAWS itself and lets the host ECHO and
		/// SUPPRESS-GO-AHEAD; every other option is refused. A request that does not change an
		/// option's state gets no answer, so negotiation cannot loop.
		/// </summary>
		private void Negotiate( Connection c, byte command, byte option )
		{
			switch ( command )
			{
				case DO:
					if ( option == OptionNaws )
					{
						if ( ! c.LocalEnabled.Contains( option ) )
						{
							c.LocalEnabled.Add( option );
							Send( c, new byte[] { IAC, WILL, option } );
						}
						SendWindowSize( c );
					}
					else if ( ! c.LocalEnabled.Contains( option ) ) Send( c, new byte[] { IAC, WONT, option } );
					return;

				case DONT:
					if ( c.LocalEnabled.Remove( option ) ) Send( c, new byte[] { IAC, WONT, option } );
					return;

				case WILL:
					if ( option == OptionEcho || option == OptionSuppressGoAhead )
					{
						if ( c.RemoteEnabled.Add( option ) ) Send( c, new byte[] { IAC, DO, option } );
					}
					else Send( c, new byte[] { IAC, DONT, option } );
					return;

				case WONT:
					if ( c.RemoteEnabled.Remove( option ) ) Send( c, new byte[] { IAC, DONT, option } );
					return;
			}
		}

		/// <summary>
		/// IAC SB NAWS width(16 bit) height(16 bit) IAC SE, a byte 255 doubled.
		/// </summary>
		private void SendWindowSize( Connection c )
		{
			var bytes = new List<byte> { IAC, SB, OptionNaws };
			foreach ( int value in new[] { _width, _height } )
			{
				foreach ( byte b in new[] { (byte)( ( value >> 8 ) & 0xFF ), (byte)( value & 0xFF ) } )
				{
					bytes.Add( b );
					if ( b == IAC ) bytes.Add( IAC );
				}
			}
			bytes.Add( IAC );
			bytes.Add( SE );
			Send( c, bytes.ToArray() );
		}

		private enum ReceiveState { Data, Iac, Option, Sub, SubIac }

		/// <summary>
		/// One TCP connection and its Telnet state; a reconnect makes a new one.
		/// </summary>
		private class Connection
		{
			public readonly TcpClient Client;
			public readonly Socket Socket;
			public readonly NetworkStream Stream;
			public Thread Thread;
			public volatile bool Closed;
			public ReceiveState State = ReceiveState.Data;
			public byte Command;
			public byte LastDataByte;
			public readonly List<byte> SubOption = new List<byte>();
			public readonly HashSet<byte> LocalEnabled = new HashSet<byte>();	// options this terminal does (WILL)
			public readonly HashSet<byte> RemoteEnabled = new HashSet<byte>();	// options the host does (DO)

			public Connection( TcpClient client )
			{
				Client = client;
				Socket = client.Client;
				Stream = client.GetStream();
			}
		}
	}
}
