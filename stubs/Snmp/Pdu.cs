// Small stand-in SNMP client for the program's SnmpDriver (own code, written from the driver's calls):
// the request and response PDUs, their variable bindings, the agent parameters (version, community)
// and the SNMP v1/v2c message that carries a PDU, with its BER encoding and decoding.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Snmp
{
	/// <summary>
	/// The requests the driver makes.
	/// </summary>
	public enum PduType
	{
		Get,
		GetNext,
		GetBulk,
	}

	/// <summary>
	/// Ver1 is SNMP v1, Ver2 is SNMP v2c (community based); Ver3 is refused by UdpTarget.Request.
	/// </summary>
	public enum SnmpVersion
	{
		Ver1,
		Ver2,
		Ver3,
	}

	/// <summary>
	/// A variable binding: an object identifier and its value (Null in a request).
	/// </summary>
	public class Vb
	{
		private readonly Oid _oid;
		private readonly SnmpValue _value;

		internal Vb( Oid oid, SnmpValue value )
		{
			_oid = oid;
			_value = value;
		}

		public Oid Oid
		{
			get { return _oid; }
		}

		public SnmpValue Value
		{
			get { return _value; }
		}

		public override string ToString()
		{
			return string.Format( "{0} = {1}", _oid, _value );
		}
	}

	/// <summary>
	/// The variable bindings of a PDU, in order.
	/// </summary>
	public class VbCollection : IEnumerable<Vb>
	{
		private readonly List<Vb> _vbs = new List<Vb>();

		/// <summary>
		/// Adds a binding for <paramref name="oid"/> with a Null value, as a request carries it.
		/// </summary>
		public void Add( Oid oid )
		{
			if ( (object)oid == null ) throw new ArgumentNullException( "oid" );
			_vbs.Add( new Vb( oid, new NullValue() ) );
		}

		internal void Add( Vb vb )
		{
			_vbs.Add( vb );
		}

		public int Count
		{
			get { return _vbs.Count; }
		}

		public IEnumerator<Vb> GetEnumerator()
		{
			return _vbs.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// A request PDU (made by the caller) or a response PDU (made by UdpTarget.Request); enumerating
	/// it gives its variable bindings. A GetBulk asks for up to MaxRepetitions following objects
	/// for each binding (no non-repeaters).
	/// </summary>
	public class Pdu : IEnumerable<Vb>
	{
		internal const int MaxRepetitions = 10;

		private readonly VbCollection _vbList = new VbCollection();

		public Pdu( PduType type )
		{
			Type = type;
		}

		internal Pdu()
		{
		}

		internal PduType Type { get; private set; }

		internal int RequestId { get; set; }

		public VbCollection VbList
		{
			get { return _vbList; }
		}

		/// <summary>
		/// The agent's error-status (0 = noError, 2 = noSuchName, 5 = genErr ...).
		/// </summary>
		public int ErrorStatus { get; internal set; }

		/// <summary>
		/// The index (from 1) of the binding that caused ErrorStatus, 0 when none.
		/// </summary>
		public int ErrorIndex { get; internal set; }

		public IEnumerator<Vb> GetEnumerator()
		{
			return _vbList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		internal byte[] Encode()
		{
			byte tag;
			int second = 0, third = 0;	// error-status and error-index, or non-repeaters and max-repetitions
			switch ( Type )
			{
				case PduType.Get:		tag = BerTag.GetRequest; break;
				case PduType.GetNext:	tag = BerTag.GetNextRequest; break;
				case PduType.GetBulk:	tag = BerTag.GetBulkRequest; third = MaxRepetitions; break;
				default:				throw new ArgumentException( "Pdu: unknown type " + Type );
			}

			var bindings = new BerWriter();
			foreach ( Vb vb in _vbList )
			{
				var binding = new BerWriter();
				binding.Write( BerTag.ObjectIdentifier, vb.Oid.Encode() );
				binding.WriteNull();
				bindings.Write( BerTag.Sequence, binding.ToArray() );
			}

			var pdu = new BerWriter();
			pdu.WriteInteger( RequestId );
			pdu.WriteInteger( second );
			pdu.WriteInteger( third );
			pdu.Write( BerTag.Sequence, bindings.ToArray() );

			var writer = new BerWriter();
			writer.Write( tag, pdu.ToArray() );
			return writer.ToArray();
		}

		/// <summary>
		/// Decodes a Response PDU (the content under tag 0xA2).
		/// </summary>
		internal static Pdu DecodeResponse( BerReader reader )
		{
			var pdu = new Pdu();
			pdu.RequestId = (int)reader.ReadInteger();
			pdu.ErrorStatus = (int)reader.ReadInteger();
			pdu.ErrorIndex = (int)reader.ReadInteger();
			BerReader bindings = reader.ReadConstructed( BerTag.Sequence );
			while ( ! bindings.AtEnd )
			{
				BerReader binding = bindings.ReadConstructed( BerTag.Sequence );
				Oid oid = Oid.Decode( binding.Read( BerTag.ObjectIdentifier ) );
				byte tag;
				byte[] content = binding.Read( out tag );
				pdu._vbList.Add( new Vb( oid, SnmpValue.Decode( tag, content ) ) );
			}
			return pdu;
		}
	}

	/// <summary>
	/// The version and the community a request is sent with.
	/// </summary>
	public class AgentParameters
	{
		private readonly SnmpVersion _version;
		private readonly OctetString _community;

		public AgentParameters( SnmpVersion version, OctetString community )
		{
			_version = version;
			_community = community;
		}

		internal SnmpVersion Version
		{
			get { return _version; }
		}

		internal OctetString Community
		{
			get { return _community; }
		}
	}

	/// <summary>
	/// An SNMP v1/v2c message: version, community and one PDU.
	/// </summary>
	public class SnmpPacket
	{
		private readonly int _version;
		private readonly Pdu _pdu;

		private SnmpPacket( int version, Pdu pdu )
		{
			_version = version;
			_pdu = pdu;
		}

		public Pdu Pdu
		{
			get { return _pdu; }
		}

		/// <summary>
		/// The version number on the wire: 0 for v1, 1 for v2c.
		/// </summary>
		internal int Version
		{
			get { return _version; }
		}

		internal static byte[] Encode( int version, OctetString community, Pdu pdu )
		{
			var message = new BerWriter();
			message.WriteInteger( version );
			message.WriteOctetString( community.Bytes );
			byte[] pduBytes = pdu.Encode();

			var content = new List<byte>( message.ToArray() );
			content.AddRange( pduBytes );
			var writer = new BerWriter();
			writer.Write( BerTag.Sequence, content.ToArray() );
			return writer.ToArray();
		}

		/// <summary>
		/// Decodes a received message; null when it is not a Response (a v1 trap, a v2c report...).
		/// Throws FormatException when the bytes are no SNMP message.
		/// </summary>
		internal static SnmpPacket DecodeResponse( byte[] data, int count )
		{
			var reader = new BerReader( data, 0, count );
			BerReader message = reader.ReadConstructed( BerTag.Sequence );
			int version = (int)message.ReadInteger();
			message.Read( BerTag.OctetString );	// community
			byte tag;
			byte[] pduContent = message.Read( out tag );
			if ( tag != BerTag.Response ) return null;
			return new SnmpPacket( version, Pdu.DecodeResponse( new BerReader( pduContent ) ) );
		}
	}
}
