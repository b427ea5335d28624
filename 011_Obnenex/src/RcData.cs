/*
 * Wraps a payload received on an RcConnection so it can be passed on and written back out. WriteTo
 * sends the payload to whichever connection it is given, which need not be the one the payload
 * arrived on.
 */
namespace Obnenex {
    /*
     * Truly raw data
     */
    public class RcBinaryData : RcData
    {
        private BinaryData m_data;

        public RcBinaryData( RcConnection connection, BinaryData data): base( connection)
        {
            m_data = data;
        }

        public BinaryData Data
        {
            get 
            { return m_data; }
        }

        public override string ToString()
        {
            return string.Format( "RcBinaryData( {0}, {1} )", Connection, Data);
        }

        public override bool WriteTo(RcConnection connection)
        {
            // Sends the stored bytes unchanged, from offset 0 for Length bytes.
            return connection.Write( m_data.Data, 0, m_data.Length);
        }
    }


    /*
     * XML data as returned by REST API
     */
    public class RcXmlData : RcData
    {
        private MyXml _data;

        public RcXmlData( RcConnection connection, MyXml data): base( connection)
        {
            _data = data;
        }

        public MyXml Data
        {
            get 
            { return _data; }
        }

        public override string ToString()
        {
            return string.Format( "RcXmlData( {0}, {1} )", Connection, Data);
        }

        public override bool WriteTo(RcConnection connection)
        {
            // Serializes the XML to text with WriteText(false), converts the text to bytes, then
            // writes them in one call.
            BinaryData data = new BinaryData( _data.WriteText( false));
            return connection.Write( data.Data, 0, data.Length);
        }
    }

}
