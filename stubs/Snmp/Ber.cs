// Small stand-in SNMP client for the program's SnmpDriver (own code, written from the driver's calls):
// the BER (ASN.1 basic encoding rules) writer and reader that the SNMP v1/v2c messages are built with.
using System;
using System.Collections.Generic;
using System.IO;

namespace Snmp
{
	/// <summary>
	/// BER tags of the types that SNMP v1 and v2c messages carry.
	/// </summary>
	internal static class BerTag
	{
		public const byte Integer = 0x02;
		public const byte OctetString = 0x04;
		public const byte Null = 0x05;
		public const byte ObjectIdentifier = 0x06;
		public const byte Sequence = 0x30;
		public const byte IpAddress = 0x40;
		public const byte Counter32 = 0x41;
		public const byte Gauge32 = 0x42;
		public const byte TimeTicks = 0x43;
		public const byte Opaque = 0x44;
		public const byte Counter64 = 0x46;
		public const byte UInteger32 = 0x47;
		public const byte NoSuchObject = 0x80;
		public const byte NoSuchInstance = 0x81;
		public const byte EndOfMibView = 0x82;
		public const byte GetRequest = 0xA0;
		public const byte GetNextRequest = 0xA1;
		public const byte Response = 0xA2;
		public const byte SetRequest = 0xA3;
		public const byte GetBulkRequest = 0xA5;
	}

	/// <summary>
	/// Writes BER elements. A constructed element is written by building its content with another
	/// writer and then writing that content under the element's tag.
	/// </summary>
	internal class BerWriter
	{
		private readonly MemoryStream _stream = new MemoryStream();

		public byte[] ToArray()
		{
			return _stream.ToArray();
		}

		public void Write( byte tag, byte[] content )
		{
			_stream.WriteByte( tag );
			WriteLength( content.Length );
			_stream.Write( content, 0, content.Length );
		}

		public void WriteInteger( long value )
		{
			Write( BerTag.Integer, EncodeInteger( value ) );
		}

		public void WriteOctetString( byte[] value )
		{
			Write( BerTag.OctetString, value );
		}

		public void WriteNull()
		{
			Write( BerTag.Null, new byte[ 0 ] );
		}

		private void WriteLength( int length )
		{
			if ( length < 0x80 )
			{
				_stream.WriteByte( (byte)length );
				return;
			}
			// long form: 0x80 | number of length bytes, then the length big-endian
			var bytes = new List<byte>();
			for ( int l = length; l > 0; l >>= 8 ) bytes.Insert( 0, (byte)( l & 0xFF ) );
			_stream.WriteByte( (byte)( 0x80 | bytes.Count ) );
			foreach ( byte b in bytes ) _stream.WriteByte( b );
		}

		/// <summary>
		/// Two's complement, big-endian, in the fewest bytes that keep the sign.
		/// </summary>
		public static byte[] EncodeInteger( long value )
		{
			var bytes = new List<byte>();
			long v = value;
			do
			{
				bytes.Insert( 0, (byte)( v & 0xFF ) );
				v >>= 8;
			}
			while ( ! ( ( v == 0 && ( bytes[ 0 ] & 0x80 ) == 0 ) || ( v == -1 && ( bytes[ 0 ] & 0x80 ) != 0 ) ) );
			return bytes.ToArray();
		}
	}

	/// <summary>
	/// Reads BER elements from a byte range. Each Read returns the tag and the content of the next
	/// element and moves past it; a constructed element's content is read with a new reader.
	/// </summary>
	internal class BerReader
	{
		private readonly byte[] _data;
		private int _position;
		private readonly int _end;

		public BerReader( byte[] data )
		: this( data, 0, data.Length )
		{
		}

		public BerReader( byte[] data, int offset, int count )
		{
			_data = data;
			_position = offset;
			_end = offset + count;
		}

		public bool AtEnd
		{
			get { return _position >= _end; }
		}

		public byte[] Read( out byte tag )
		{
			if ( _position >= _end ) throw new FormatException( "BER: element expected, end of data found" );
			tag = _data[ _position++ ];
			if ( ( tag & 0x1F ) == 0x1F ) throw new FormatException( "BER: multi-byte tags are not used by SNMP" );
			int length = ReadLength();
			if ( length > _end - _position ) throw new FormatException( "BER: element longer than its data" );
			var content = new byte[ length ];
			Array.Copy( _data, _position, content, 0, length );
			_position += length;
			return content;
		}

		public byte[] Read( byte expectedTag )
		{
			byte tag;
			byte[] content = Read( out tag );
			if ( tag != expectedTag ) throw new FormatException( string.Format( "BER: tag 0x{0:X2} expected, 0x{1:X2} found", expectedTag, tag ) );
			return content;
		}

		public BerReader ReadConstructed( byte expectedTag )
		{
			return new BerReader( Read( expectedTag ) );
		}

		public long ReadInteger()
		{
			return DecodeInteger( Read( BerTag.Integer ) );
		}

		private int ReadLength()
		{
			if ( _position >= _end ) throw new FormatException( "BER: length expected, end of data found" );
			int first = _data[ _position++ ];
			if ( first < 0x80 ) return first;
			int count = first & 0x7F;
			if ( count == 0 ) throw new FormatException( "BER: indefinite length is not allowed" );
			if ( count > 4 ) throw new FormatException( "BER: length too large" );
			int length = 0;
			for ( int i = 0; i < count; i++ )
			{
				if ( _position >= _end ) throw new FormatException( "BER: length cut short" );
				length = ( length << 8 ) | _data[ _position++ ];
			}
			if ( length < 0 ) throw new FormatException( "BER: length too large" );
			return length;
		}

		public static long DecodeInteger( byte[] content )
		{
			if ( content.Length == 0 || content.Length > 8 ) throw new FormatException( "BER: bad INTEGER length " + content.Length );
			long value = ( content[ 0 ] & 0x80 ) != 0 ? -1 : 0;
			foreach ( byte b in content ) value = ( value << 8 ) | b;
			return value;
		}

		public static ulong DecodeUnsigned( byte[] content, int maxBytes )
		{
			// a leading zero byte may stand before maxBytes value bytes
			int start = ( content.Length > 1 && content[ 0 ] == 0 ) ? 1 : 0;
			if ( content.Length == 0 || content.Length - start > maxBytes ) throw new FormatException( "BER: bad unsigned length " + content.Length );
			ulong value = 0;
			for ( int i = start; i < content.Length; i++ ) value = ( value << 8 ) | content[ i ];
			return value;
		}
	}
}
