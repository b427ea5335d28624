using NetUtils;
using Obnenex;
using System.Net;

/* Depends on:
 * MxSocket.Pdu
 * MyXmlNode
 */


namespace MxSocket {

    /// <summary>Represent an outgoing pdu with information about the destination</summary>
    public class OutgoingPdu {
        
        /// <summary>Defines the xml tag for this class in a MyXmlDocument</summary>
        public const string Tag = "OutgoingPdu";
        
        /// <summary>
        /// Child tag names must match between Encode and Decode, since Decode looks children up by
        /// these exact names.
        /// </summary>
        private const string Tag_Pdu = "Pdu";
        private const string Tag_To = "To";

        private Pdu _pdu;
        private IPAddress _to;
        
        /// <summary>Holds: pdu and to</summary>
        public OutgoingPdu ( Pdu pdu, IPAddress to ) {
            _pdu = pdu;
            _to = to;
        }
        
        /// <summary>The pdu</summary>
        public Pdu Pdu {
            get { return _pdu; }
        }
        
        /// <summary>The address to which this pdu is to be sent</summary>
        public IPAddress To {
            get { return _to; }
        }
        
        /// <summary>Creates a node with XML encoded data and adds it to the specified <paramref name="parentNode"/></summary>
        public MyXmlNode Encode ( MyXmlNode parentNode ) {
            // A null value makes this a pure container node whose only content is the two children
            // added below.
            MyXmlNode result = new MyXmlNode (Tag, null);
            
            result.AddChild ( new MyXmlNode(Tag_Pdu, _pdu.EncodeToString()));
            result.AddChild ( new MyXmlNode(Tag_To, _to.ToString()));
            
            // The node is attached to the parent before returning, so callers get it already in
            // the tree.
            parentNode.AddChild ( result );
            return result;
        }
        
        /// <summary>Reconstructs an outgoing pdu from an xml node <paramref name="outgoingPduNode"/></summary>
        public static OutgoingPdu Decode ( MyXmlNode outgoingPduNode ) {
            
            
            MyXmlNode pduNode = outgoingPduNode.GetChild(Tag_Pdu);
            if (pduNode == null)
                return null;
            
            // Pdu text that cannot be decoded gives null here, and the whole decode then gives
            // null.
            Pdu pdu = Pdu.DecodeFromString ( pduNode.Value );
            if (pdu == null)
                return null;
            
            MyXmlNode toNode = outgoingPduNode.GetChild(Tag_To);
            if (toNode == null)
                return null;
            
            IPAddress to = null;
            
            // IPAddress.Parse throws on malformed text or a null value; the catch leaves the
            // address null so the check below rejects the node.
            try {
                to = IPAddress.Parse(toNode.Value);
            } catch {} // will yield null in this case
            
            // The destination is mandatory, so a missing or unparsable address rejects the node
            // just like a bad pdu.
            if (to == null)
                return null;

            return new OutgoingPdu(pdu, to);
        }

        /// <summary>Convert to human-readable string</summary>
        public override string ToString () {
            return $"MxSocket.OutgoingPdu( {new PduString(_pdu)}, {_to} )";
        }
        
    }
}
