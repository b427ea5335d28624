// Small stand-in SNMP client for the program's SnmpDriver (own code, written from the driver's calls):
// the UDP target that sends a request to the agent's port 161 and waits for the matching response,
// with a timeout per try and a number of retries.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Snmp
{
	/// <summary>
	/// Talks to one SNMP agent over UDP. Requests are sent one at a time: Request is safe to call from
	/// several threads, each call waits for the one before it.
	/// </summary>
	public class UdpTarget : IDisposable
	{
		private const int AgentPort = 161;
		private const int TimeoutMilliseconds = 2000;	// wait per try
		private const int Retries = 1;					// tries after the first one
		private const int MaxMessageSize = 65535;

		private static int _nextRequestId = new Random().Next( 1, int.MaxValue / 2 );

		private readonly IpAddress _address;
		private readonly object _lock = new object();
		private Socket _socket;
		private volatile bool _disposed;

		public UdpTarget( IpAddress address )
		{
			if ( address == null ) throw new ArgumentNullException( "address" );
			_address = address;
		}

		/// <summary>
		/// Sends <paramref name="pdu"/> with the version and community of <paramref name="parameters"/>
		/// and returns the agent's response, or null when no response came within the timeout after
		/// all tries. SNMP v3 is not supported, and GetBulk is refused on SNMP v1 (ArgumentException /
		/// NotSupportedException); socket errors other than a missing reply are thrown as SocketException.
		/// </summary>
		public SnmpPacket Request( Pdu pdu, AgentParameters parameters )
		{
			if ( pdu == null ) throw new ArgumentNullException( "pdu" );
			if ( parameters == null ) throw new ArgumentNullException( "parameters" );

			int version;
			switch ( parameters.Version )
			{
				case SnmpVersion.Ver1:	version = 0; break;
				case SnmpVersion.Ver2:	version = 1; break;
				default:				throw new NotSupportedException( "SNMP version 3 is not supported" );
			}
			if ( pdu.Type == PduType.GetBulk && version == 0 ) throw new ArgumentException( "GetBulk needs SNMP version 2c" );
			if ( pdu.VbList.Count == 0 ) throw new ArgumentException( "the request has no variable bindings" );

			lock ( _lock )
			{
				if ( _disposed ) throw new ObjectDisposedException( "UdpTarget" );

				var agent = new IPEndPoint( _address.Resolve(), AgentPort );
				if ( _socket == null )
				{
					_socket = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp );
					_socket.Bind( new IPEndPoint( IPAddress.Any, 0 ) );
				}
				Socket socket = _socket;
				if ( _disposed )
				{
					Dispose();	// disposed while the socket was made
					throw new ObjectDisposedException( "UdpTarget" );
				}

				pdu.RequestId = Interlocked.Increment( ref _nextRequestId ) & int.MaxValue;
				byte[] request = SnmpPacket.Encode( version, parameters.Community ?? new OctetString( "" ), pdu );
				var buffer = new byte[ MaxMessageSize ];

				for ( int attempt = 0; attempt <= Retries; attempt++ )
				{
					socket.SendTo( request, agent );

					DateTime deadline = DateTime.UtcNow.AddMilliseconds( TimeoutMilliseconds );
					while ( true )
					{
						int remaining = (int)( deadline - DateTime.UtcNow ).TotalMilliseconds;
						if ( remaining <= 0 ) break;
						if ( ! socket.Poll( remaining * 1000, SelectMode.SelectRead ) ) break;

						EndPoint from = new IPEndPoint( IPAddress.Any, 0 );
						int count;
						try
						{
							count = socket.ReceiveFrom( buffer, ref from );
						}
						catch ( SocketException e )
						{
							// an ICMP "port unreachable" of an earlier send: no reply on this try
							if ( e.SocketErrorCode == SocketError.ConnectionReset || e.SocketErrorCode == SocketError.ConnectionRefused ) continue;
							throw;
						}

						// only the agent's reply to this very request counts; anything else is dropped
						var sender = (IPEndPoint)from;
						if ( ! sender.Address.Equals( agent.Address ) || sender.Port != AgentPort ) continue;
						SnmpPacket response;
						try
						{
							response = SnmpPacket.DecodeResponse( buffer, count );
						}
						catch ( FormatException )
						{
							continue;
						}
						catch ( OverflowException )
						{
							continue;
						}
						if ( response == null || response.Version != version || response.Pdu.RequestId != pdu.RequestId ) continue;
						return response;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Closes the socket at once; a request still waiting then ends with ObjectDisposedException.
		/// </summary>
		public void Dispose()
		{
			_disposed = true;
			Socket socket = Interlocked.Exchange( ref _socket, null );
			if ( socket != null ) socket.Close();
		}
	}
}
