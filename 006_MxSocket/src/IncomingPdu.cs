using NetUtils;
using Obnenex;
using System.Net;

/* Depends on:
 * MxSocket.Pdu
 * MyXmlNode
 */


namespace MxSocket {

    /// <summary>Represent an incoming pdu with information about the sender</summary>
    public class IncomingPdu {
        
        /// <summary>Defines the xml tag for this class in a MyXmlDocument</summary>
        public const string Tag = "IncomingPdu";
        
        /// <summary>
        /// Child tag names must match between Encode and Decode, since Decode looks children up by
        /// these exact names.
        /// </summary>
        private const string Tag_Pdu = "Pdu";
        private const string Tag_From = "From";

        private Pdu _pdu;
        private IPAddress _from;
        
        /// <summary>Holds: pdu and from</summary>
        public IncomingPdu ( Pdu pdu, IPAddress from ) {
            _pdu = pdu;
            _from = from;
        }
        
        /// <summary>The pdu</summary>
        public Pdu Pdu {
            get { return _pdu; }
        }
        
        /// <summary>The address from which this pdu originated</summary>
        public IPAddress From {
            get { return _from; }
        }
        
        /// <summary>Creates a node with XML encoded data and adds it to the specified <paramref name="parentNode"/></summary>
        public MyXmlNode Encode ( MyXmlNode parentNode ) {
            // A null value makes this a pure container node whose only content is the two children
            // added below.
            MyXmlNode result = new MyXmlNode ( Tag, null );
            
            result.AddChild ( new MyXmlNode(Tag_Pdu, _pdu.EncodeToString()));
            result.AddChild ( new MyXmlNode(Tag_From, _from.ToString()));
            
            // The node is attached to the parent before returning, so callers get it already in
            // the tree.
            parentNode.AddChild ( result );
            return result;
        }
        
        /// <summary>Reconstructs an incoming pdu from an xml node <paramref name="incomingPduNode"/></summary>
        public static IncomingPdu Decode ( MyXmlNode incomingPduNode ) {
            
            
            MyXmlNode pduNode = incomingPduNode.GetChild(Tag_Pdu);
            if (pduNode == null)
                return null;
            
            // Pdu text that cannot be decoded gives null here, and the whole decode then gives
            // null.
            Pdu pdu = Pdu.DecodeFromString ( pduNode.Value );
            if (pdu == null)
                return null;
            
            MyXmlNode fromNode = incomingPduNode.GetChild(Tag_From);
            if (fromNode == null)
                return null;
            
            IPAddress from = null;
            
            // IPAddress.Parse throws on malformed text or a null value rather than returning null;
            // the catch turns either case into a null result.
            try {
                from = IPAddress.Parse(fromNode.Value);
            } catch {} // will yield null in this case
            
            // The sender is mandatory, so a missing or unparsable address rejects the node just
            // like a bad pdu.
            if (from == null)
                return null;

            return new IncomingPdu(pdu, from);
        }
        
        /// <summary>Convert to human-readable string</summary>
        public override string ToString () {
            return $"MxSocket.IncomingPdu( {new PduString(_pdu)}, {_from} )";
        }
    }
}
