/*
 * Chooses the concrete connection type for each TcpClient. The base factory builds a plain
 * RcConnection, and the two subclasses override NewConnection to build the binary or XML variant,
 * passing owner and client through unchanged.
 */
using System.Net.Sockets;


namespace Obnenex
{
    public class RcConnectionFactory
    {
        public virtual RcConnection NewConnection( RcConnections owner, TcpClient tcpClient)
        {
            return new RcConnection( owner, tcpClient);
        }
    }


    public class RcBinaryConnectionFactory : RcConnectionFactory
    {
        public override RcConnection NewConnection( RcConnections owner, TcpClient tcpClient)
        {
            return new RcBinaryConnection( owner, tcpClient);
        }
    }


    public class RcXmlConnectionFactory : RcConnectionFactory
    {
        public override RcConnection NewConnection( RcConnections owner, TcpClient tcpClient)
        {
            return new RcXmlConnection( owner, tcpClient);
        }
    }

}
