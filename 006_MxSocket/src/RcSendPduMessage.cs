/*
 * Wraps an outgoing PDU as an MxSocket message. Encode adds the PDU to the node the base class
 * builds, and Decode rebuilds it from the OutgoingPdu child. Only the server side acts on it,
 * sending the PDU on the connection.
 */
using System;
using Obnenex;

namespace MxSocket
{
	public class RcSendPduMessage : RcMessage
	{
		public const string FunctionName = "SendPdu";
		
		public RcSendPduMessage( OutgoingPdu outgoingPdu )
			: base( FunctionName )
		{
			_outgoingPdu = outgoingPdu;
		}

		#region Virtuals
		
		/// <summary>
		/// The client overload is not overridden, so a client receiving this message ignores it.
		/// </summary>
		public override void Handle( Connection connection, Server server, RcServer rcServer )
		{
			connection.SendPdu( _outgoingPdu );
		}
		
		#endregion Virtuals

		public override MyXmlNode Encode( Log log = null )
		{
			MyXmlNode node = base.Encode( log );
			
			#region OutgoingPdu
			
			_outgoingPdu.Encode( node );
			
			#endregion OutgoingPdu
			
			return node;
		}
	
		public static RcMessage Decode( MyXmlNode rootNode )
		{
			#region OutgoingPdu
			
			MyXmlNode child = rootNode.GetChild( "OutgoingPdu" );
			
			// A missing child or an undecodable PDU gives null instead of a message.
			if( child == null )
			{
				return null;
			}
		
			OutgoingPdu outgoingPdu = OutgoingPdu.Decode( child );
			
			if( outgoingPdu == null )
			{
				return null;
			}
			
			#endregion OutgoingPdu
			
			return new RcSendPduMessage( outgoingPdu );
		}

		public override string ToString()
		{
			return String.Format( "{0}.RcSendPduMessage( {1} )", RcMessage.ServiceName, _outgoingPdu );
		}
		
		#region Fields

		OutgoingPdu _outgoingPdu;
		
		#endregion Fields
	}
}
