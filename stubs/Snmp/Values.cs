// Small stand-in SNMP client for the program's SnmpDriver (own code, written from the driver's calls):
// the values a variable binding carries (Oid, OctetString, IpAddress and the other SNMP v1/v2c types),
// decoded from BER, and the text that the driver stores as a parameter value (ToString).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Snmp
{
	/// <summary>
	/// A value of a variable binding. ToString gives the text of the value.
	/// </summary>
	public abstract class SnmpValue
	{
		public abstract override string ToString();

		/// <summary>
		/// Decodes one value of a received variable binding.
		/// </summary>
		internal static SnmpValue Decode( byte tag, byte[] content )
		{
			switch ( tag )
			{
				case BerTag.Integer:			return new IntegerValue( BerReader.DecodeInteger( content ) );
				case BerTag.OctetString:		return new OctetString( content );
				case BerTag.Null:				return new NullValue();
				case BerTag.ObjectIdentifier:	return Oid.Decode( content );
				case BerTag.IpAddress:			return new IpAddress( content );
				case BerTag.Counter32:
				case BerTag.Gauge32:
				case BerTag.UInteger32:			return new UnsignedValue( BerReader.DecodeUnsigned( content, 4 ) );
				case BerTag.TimeTicks:			return new TimeTicksValue( (uint)BerReader.DecodeUnsigned( content, 4 ) );
				case BerTag.Counter64:			return new UnsignedValue( BerReader.DecodeUnsigned( content, 8 ) );
				case BerTag.NoSuchObject:
				case BerTag.NoSuchInstance:
				case BerTag.EndOfMibView:		return new ExceptionValue( tag );
				default:						return new RawValue( content );
			}
		}

		internal static string ToHex( byte[] bytes )
		{
			var sb = new StringBuilder();
			foreach ( byte b in bytes )
			{
				if ( sb.Length > 0 ) sb.Append( ' ' );
				sb.Append( b.ToString( "X2" ) );
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// An OBJECT IDENTIFIER, written as "n.n.n" (no leading dot). Two Oids are equal when their
	/// numbers are.
	/// </summary>
	public class Oid : SnmpValue
	{
		private readonly uint[] _arcs;

		public Oid( string oid )
		{
			if ( oid == null ) throw new ArgumentNullException( "oid" );
			string[] parts = oid.Split( '.' );
			var arcs = new uint[ parts.Length ];
			for ( int i = 0; i < parts.Length; i++ )
			{
				if ( parts[ i ].Length == 0 || ! uint.TryParse( parts[ i ], NumberStyles.None, CultureInfo.InvariantCulture, out arcs[ i ] ) )
				{
					throw new ArgumentException( string.Format( "Oid: \"{0}\" is not in n.n.n form", oid ), "oid" );
				}
			}
			Check( arcs, oid );
			_arcs = arcs;
		}

		public Oid( Oid oid )
		{
			if ( oid == null ) throw new ArgumentNullException( "oid" );
			_arcs = (uint[])oid._arcs.Clone();
		}

		private Oid( uint[] arcs )
		{
			_arcs = arcs;
		}

		private static void Check( uint[] arcs, string text )
		{
			// BER joins the first two numbers into one (40 * first + second)
			if ( arcs.Length < 2 || arcs[ 0 ] > 2 || ( arcs[ 0 ] < 2 && arcs[ 1 ] >= 40 ) || ( arcs[ 0 ] == 2 && arcs[ 1 ] > uint.MaxValue - 80 ) )
			{
				throw new ArgumentException( string.Format( "Oid: \"{0}\" is not a valid object identifier", text ), "oid" );
			}
		}

		internal byte[] Encode()
		{
			var bytes = new List<byte>();
			AppendArc( bytes, _arcs[ 0 ] * 40 + _arcs[ 1 ] );
			for ( int i = 2; i < _arcs.Length; i++ ) AppendArc( bytes, _arcs[ i ] );
			return bytes.ToArray();
		}

		private static void AppendArc( List<byte> bytes, uint arc )
		{
			// base 128, most significant group first, bit 8 set on all but the last byte
			var groups = new List<byte>();
			groups.Add( (byte)( arc & 0x7F ) );
			for ( arc >>= 7; arc != 0; arc >>= 7 ) groups.Insert( 0, (byte)( 0x80 | ( arc & 0x7F ) ) );
			bytes.AddRange( groups );
		}

		internal static Oid Decode( byte[] content )
		{
			if ( content.Length == 0 ) throw new FormatException( "BER: empty OBJECT IDENTIFIER" );
			var numbers = new List<uint>();
			ulong value = 0;
			int groupCount = 0;
			foreach ( byte b in content )
			{
				value = ( value << 7 ) | (uint)( b & 0x7F );
				if ( ++groupCount > 5 || value > uint.MaxValue ) throw new FormatException( "BER: OBJECT IDENTIFIER number too large" );
				if ( ( b & 0x80 ) == 0 )
				{
					numbers.Add( (uint)value );
					value = 0;
					groupCount = 0;
				}
			}
			if ( groupCount != 0 ) throw new FormatException( "BER: OBJECT IDENTIFIER cut short" );

			var arcs = new List<uint>();
			uint first = numbers[ 0 ];
			if ( first < 40 ) { arcs.Add( 0 ); arcs.Add( first ); }
			else if ( first < 80 ) { arcs.Add( 1 ); arcs.Add( first - 40 ); }
			else { arcs.Add( 2 ); arcs.Add( first - 80 ); }
			for ( int i = 1; i < numbers.Count; i++ ) arcs.Add( numbers[ i ] );
			return new Oid( arcs.ToArray() );
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			foreach ( uint arc in _arcs )
			{
				if ( sb.Length > 0 ) sb.Append( '.' );
				sb.Append( arc.ToString( CultureInfo.InvariantCulture ) );
			}
			return sb.ToString();
		}

		public override bool Equals( object obj )
		{
			var other = obj as Oid;
			if ( (object)other == null || other._arcs.Length != _arcs.Length ) return false;
			for ( int i = 0; i < _arcs.Length; i++ )
			{
				if ( _arcs[ i ] != other._arcs[ i ] ) return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			int hash = 17;
			foreach ( uint arc in _arcs ) hash = hash * 31 + (int)arc;
			return hash;
		}

		public static bool operator ==( Oid a, Oid b )
		{
			if ( (object)a == null ) return (object)b == null;
			return a.Equals( b );
		}

		public static bool operator !=( Oid a, Oid b )
		{
			return ! ( a == b );
		}
	}

	/// <summary>
	/// An OCTET STRING. ToString gives the text when the bytes are readable (UTF-8 without control
	/// characters other than tab, CR and LF, a trailing NUL ignored), else the bytes in hex ("00 1A 2B").
	/// </summary>
	public class OctetString : SnmpValue
	{
		private static readonly Encoding StrictUtf8 = new UTF8Encoding( false, true );

		private readonly byte[] _bytes;

		public OctetString( string value )
		{
			_bytes = Encoding.UTF8.GetBytes( value ?? "" );
		}

		internal OctetString( byte[] bytes )
		{
			_bytes = bytes;
		}

		internal byte[] Bytes
		{
			get { return _bytes; }
		}

		public override string ToString()
		{
			int count = _bytes.Length;
			if ( count > 0 && _bytes[ count - 1 ] == 0 ) count--;
			string text;
			try
			{
				text = StrictUtf8.GetString( _bytes, 0, count );
			}
			catch ( ArgumentException )
			{
				return ToHex( _bytes );
			}
			foreach ( char c in text )
			{
				if ( char.IsControl( c ) && c != '\t' && c != '\r' && c != '\n' ) return ToHex( _bytes );
			}
			return text;
		}
	}

	/// <summary>
	/// An IPv4 address: the address of the agent a UdpTarget talks to, and the SNMP IpAddress value.
	/// Made from a dotted address, or from a host name that is looked up when the target first sends.
	/// </summary>
	public class IpAddress : SnmpValue
	{
		private readonly string _hostName;
		private IPAddress _address;

		public IpAddress( string address )
		{
			if ( string.IsNullOrEmpty( address ) ) throw new ArgumentException( "IpAddress: no address given", "address" );
			IPAddress parsed;
			if ( IPAddress.TryParse( address, out parsed ) )
			{
				if ( parsed.AddressFamily != AddressFamily.InterNetwork ) throw new ArgumentException( string.Format( "IpAddress: \"{0}\" is not an IPv4 address", address ), "address" );
				_address = parsed;
			}
			else
			{
				_hostName = address;
			}
		}

		internal IpAddress( byte[] content )
		{
			if ( content.Length != 4 ) throw new FormatException( "BER: IpAddress of " + content.Length + " bytes" );
			_address = new IPAddress( content );
		}

		/// <summary>
		/// The address, looked up first for a host name (IPv4 only).
		/// </summary>
		internal IPAddress Resolve()
		{
			if ( _address == null )
			{
				foreach ( var a in Dns.GetHostAddresses( _hostName ) )
				{
					if ( a.AddressFamily == AddressFamily.InterNetwork )
					{
						_address = a;
						break;
					}
				}
				if ( _address == null ) throw new SocketException( (int)SocketError.HostNotFound );
			}
			return _address;
		}

		public override string ToString()
		{
			return _address != null ? _address.ToString() : _hostName;
		}
	}

	/// <summary>
	/// INTEGER (Integer32): decimal.
	/// </summary>
	internal class IntegerValue : SnmpValue
	{
		private readonly long _value;

		public IntegerValue( long value )
		{
			_value = value;
		}

		public override string ToString()
		{
			return _value.ToString( CultureInfo.InvariantCulture );
		}
	}

	/// <summary>
	/// Counter32, Gauge32, UInteger32 and Counter64: decimal.
	/// </summary>
	internal class UnsignedValue : SnmpValue
	{
		private readonly ulong _value;

		public UnsignedValue( ulong value )
		{
			_value = value;
		}

		public override string ToString()
		{
			return _value.ToString( CultureInfo.InvariantCulture );
		}
	}

	/// <summary>
	/// TimeTicks (hundredths of a second): "2d 3h 4m 5s 60ms".
	/// </summary>
	internal class TimeTicksValue : SnmpValue
	{
		private readonly uint _ticks;

		public TimeTicksValue( uint ticks )
		{
			_ticks = ticks;
		}

		public override string ToString()
		{
			var t = TimeSpan.FromMilliseconds( _ticks * 10.0 );
			return string.Format( CultureInfo.InvariantCulture, "{0}d {1}h {2}m {3}s {4}ms", (int)t.TotalDays, t.Hours, t.Minutes, t.Seconds, t.Milliseconds );
		}
	}

	/// <summary>
	/// NULL, the value of every binding in a request.
	/// </summary>
	internal class NullValue : SnmpValue
	{
		public override string ToString()
		{
			return "Null";
		}
	}

	/// <summary>
	/// The SNMP v2c exceptions noSuchObject, noSuchInstance and endOfMibView. Their texts are the
	/// ones the driver compares with ("SNMP End-of-MIB-View" ends a walk, "{SNMP No-Such-Object}").
	/// </summary>
	internal class ExceptionValue : SnmpValue
	{
		private readonly byte _tag;

		public ExceptionValue( byte tag )
		{
			_tag = tag;
		}

		public override string ToString()
		{
			switch ( _tag )
			{
				case BerTag.NoSuchObject:	return "{SNMP No-Such-Object}";
				case BerTag.NoSuchInstance:	return "{SNMP No-Such-Instance}";
				default:					return "SNMP End-of-MIB-View";
			}
		}
	}

	/// <summary>
	/// Opaque and any other type: the bytes in hex.
	/// </summary>
	internal class RawValue : SnmpValue
	{
		private readonly byte[] _content;

		public RawValue( byte[] content )
		{
			_content = content;
		}

		public override string ToString()
		{
			return ToHex( _content );
		}
	}
}
