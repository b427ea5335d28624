/*
 * Wraps an incoming PDU as an MxSocket message. Encode adds the PDU to the node the base class
 * builds, and Decode rebuilds it from the IncomingPdu child. Only the client side acts on it,
 * handing the PDU to the connection.
 */
using System;
using Obnenex;

namespace MxSocket
{
	public class RcReceivedPduMessage : RcMessage
	{
		public const string FunctionName = "ReceivedPdu";
		
		public RcReceivedPduMessage( IncomingPdu incomingPdu )
			: base( FunctionName )
		{
			_incomingPdu = incomingPdu;
		}

		#region Virtuals

		/// <summary>
		/// The server overload is not overridden, so a server receiving this message does nothing.
		/// </summary>
		public override void Handle( Connection connection, Client client, RcClient rcClient )
		{
			connection.ReceivedPdu( _incomingPdu );
		}
		
		#endregion Virtuals

		public override MyXmlNode Encode( Log log = null )
		{
			MyXmlNode node = base.Encode( log );
			
			#region IncomingPdu
			
			_incomingPdu.Encode( node );
			
			#endregion IncomingPdu
			
			return node;
		}

		public static RcMessage Decode( MyXmlNode rootNode )
		{
			#region IncomingPdu
			
			MyXmlNode child = rootNode.GetChild( "IncomingPdu" );
			
			// A missing child or an undecodable PDU gives null, which RcMessage.Decode passes on
			// to its caller.
			if( child == null )
			{
				return null;
			}
		
			IncomingPdu incomingPdu = IncomingPdu.Decode( child );
			
			if( incomingPdu == null )
			{
				return null;
			}
			
			#endregion IncomingPdu
			
			return new RcReceivedPduMessage( incomingPdu );
		}
		
		public override string ToString()
		{
			return String.Format( "MxSocket.RcReceivedPduMessage( {0} )", _incomingPdu );
		}
		
		#region Fields

		IncomingPdu _incomingPdu;
		
		#endregion Fields
	}
}
