/*
 * Carries raw bytes over a TCP client. Each successful read wraps whatever bytes arrived into an
 * RcBinaryData and hands it to DataReceived. Outgoing BinaryData goes out through the base Write.
 */
using System;
using System.IO;
using System.Net.Sockets;


namespace Obnenex
{
    public class RcBinaryConnection : RcConnection
    {
        public const string UrlSchema = "RcBinary";


        public RcBinaryConnection( RcConnections owner, TcpClient tcpClient) : base( owner, tcpClient)
        {
        }

        public override string ToString()
        {
            System.Net.EndPoint endPoint = null;
            // RemoteEndPoint can throw once the socket is closed or disposed; the empty catch
            // leaves endPoint null, which string.Format renders as empty text.
            try { endPoint = TcpClient.Client.RemoteEndPoint; }
            catch { }
            return string.Format( "{0}.RcBinaryConnection( {1} )", Owner, endPoint);
        }

        public bool Write(BinaryData binaryData)
        {
            // A null or empty payload returns false without touching the socket.
            if ( binaryData == null
            || binaryData.Length == 0)
                return false;

            return Write( binaryData.Data, 0, binaryData.Length);
        }

        protected override bool Read(Stream stream)
        {
            bool         success = false;
            byte[]       buffer  = new Byte[4096];
            try
            {
                // One call reads at most 4096 bytes, so a sender's message may arrive split over
                // several reads or merged with the next; no framing is applied.
                int nRead = stream.Read( buffer, 0, 4096);
                if ( nRead > 0)
                {
                    if ( Debug && DebugReadWrite)
                        SystemLog.Debug( string.Format( "{0}.Read: RX {1}", 
                                                        this, 
                                                        new BinaryData( buffer, 0, nRead)));
                    DataReceived( new RcBinaryData( this, new BinaryData( buffer, 0, nRead)));
                    success = true;
                }
                else
                {
                    // Stream.Read returning 0 means the peer closed its side, so success stays
                    // false.
                    SystemLog.Debug( "RcBinaryConnection.Read: gracefully closed");
                }
            }

            catch( Exception ex)
            {
                SystemLog.Error( string.Format( "RcBinaryConnection.Read: Exception: {0}", 
                                                ex.Message));
            }
            return success;
        }
    }

}
