/*
 * Exchanges XML documents over a TCP client. Read parses one document from the stream into a MyXml
 * and delivers it to DataReceived wrapped in RcXmlData. Write serializes a MyXml to text and sends
 * its bytes.
 */
using System;
using System.IO;
using System.Net.Sockets;


namespace Obnenex
{
    public class RcXmlConnection : RcConnection
    {
        public const string UrlSchema = "RcXml";


        public RcXmlConnection( RcConnections owner, TcpClient tcpClient) : base( owner, tcpClient)
        {
        }

        public override string ToString()
        {
            System.Net.EndPoint endPoint = null;
            try { endPoint = TcpClient.Client.RemoteEndPoint; }
            catch { }
            return string.Format( "{0}.RcXmlConnection( {1} )", Owner, endPoint);
        }

        public bool Write(MyXml xml)
        {
            // A null document returns false without writing anything.
            if ( xml == null)
                return false;

            string      text = xml.WriteText( false);
            BinaryData  data = new BinaryData( text);

            return Write( data.Data, 0, data.Length);
        }

        protected override bool Read(Stream stream)
        {
            bool success = false;
            try
            {
                MyXml       xml;
                Exception   exception;

                // A fresh empty MyXml is filled by ReadStream, which reports one of three
                // outcomes: success, a clean end with no exception, or a failure through the out
                // exception.
                xml = new MyXml( (string)null);
                if ( xml.ReadStream( stream, out exception))
                {
                    if ( Debug && DebugReadWrite) SystemLog.Debug( string.Format( "{0}.Read: RX {1}", this, xml));

                    RcData      data = new RcXmlData( this, xml);

                    if ( Debug && DebugReadWrite) SystemLog.Debug( string.Format( "{0}.Read: call DataReceived( {1} )", this, data));
                    DataReceived( data);
                    if ( Debug && DebugReadWrite) SystemLog.Debug( string.Format( "{0}.Read: call DataReceived( {1} ) ready", this, data));

                    success = true;
                }
                else
                {
                    try
                    {
                        // The partly read document is discarded, and any error from Dispose is
                        // ignored.
                        xml.Dispose();
                    }
                    catch {}

                    // A failure is rethrown so the catch below logs it and applies the same result
                    // rule as any other error.
                    if ( exception == null)
                    {
                        SystemLog.Debug( "RcXmlConnection.Read: gracefully closed");
                    }
                    else throw exception;   // will be handled below
                }
            }
            catch( Exception ex)
            {
                SystemLog.Error( string.Format( "RcXmlConnection.Read: Exception: {0}", ex.Message));

                const int xmlExceptionHResult = -2146232000;

                // Only an exception whose HResult equals xmlExceptionHResult returns false; any
                // other exception, including one thrown from DataReceived, still returns true.
                if ( ex.HResult != xmlExceptionHResult)
                    success = true;
            }

            return success;
        }
    }

}
