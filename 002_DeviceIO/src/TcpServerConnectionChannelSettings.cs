/*
 * Carries an already accepted socket from TcpServer to the TcpServerConnectionChannel that reads
 * and writes through it.
 */
using Obnenex;

namespace DeviceIO
{
    public class TcpServerConnectionChannelSettings : ChannelSettings
    {
        private System.Net.Sockets.TcpClient m_tcpClient;

        public TcpServerConnectionChannelSettings(System.Net.Sockets.TcpClient tcpClient)
        {
            m_tcpClient = tcpClient;
        }

        public System.Net.Sockets.TcpClient TcpClient
        {
            get
            {
                return m_tcpClient;
            }
        }
    }
}
