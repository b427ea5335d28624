/*
 * Base for MxSocket messages. Decode checks the XML envelope, then picks the subclass decoder by
 * the Function attribute and returns null for anything it cannot match. Handle has a server-side
 * and a client-side overload, and both do nothing unless a subclass overrides them.
 */
using System;
using Obnenex;

namespace MxSocket
{
	public class RcMessage : Message
	{
		public const string ServiceName = "MxSocket";
	
		public RcMessage(string function)
			: base( ServiceName, function )
		{
		}

		#region Static functions
		
		public static RcMessage Decode( MyXml xml )
		{
			string service, function;
		
			// A root not named Message, a Service other than ServiceName, or a missing or empty
			// Function rejects the document before any subclass is tried.
			if( xml.Root.Name != "Message"
				|| !xml.Root.TryGetStringAttribute ("Service", out service ) || String.IsNullOrEmpty( service ) || service != ServiceName
				|| !xml.Root.TryGetStringAttribute ("Function", out function ) || String.IsNullOrEmpty( function) )
			{
				return null;
			}
			
			if( function == RcSendPduMessage.FunctionName )
			{
				return RcSendPduMessage.Decode( xml.Root );
			}
			else if( function == RcReceivedPduMessage.FunctionName )
			{
				return RcReceivedPduMessage.Decode( xml.Root );
			}
			
			// An unrecognised Function value also yields null.
			return null;
		}
		
		#endregion Static functions
		
		#region Virtuals

		public virtual void Handle( Connection connection, Server server, RcServer rcServer )
		{
		}

		public virtual void Handle( Connection connection, Client client, RcClient rcClient )
		{
		}
		
		#endregion Virtuals
		
		public override string ToString()
		{
			return String.Format( "{0}.RcMessage( {1} )", ServiceName, Function );
		}
	}
}
