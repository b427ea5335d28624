/*
 * Holds the host name and port that a TcpClientChannel connects to, and decides when two channel
 * settings describe the same endpoint.
 */
using System;
using Obnenex;

namespace DeviceIO
{
    public class TcpClientChannelSettings : ChannelSettings
    {
        private string m_hostname;
        private int m_port;

        public TcpClientChannelSettings(string hostname, int port)
        {
            m_hostname = hostname;
            m_port = port;
        }

        /// <summary>
        /// A null argument counts as equal and any other settings type as unequal. Otherwise host
        /// names are compared ignoring case and ports exactly, so "Host":80 equals "host":80 but
        /// not "host":81.
        /// </summary>
        public override bool Equals(ChannelSettings settings)
        {
            if (settings == null)
            {
                return true;
            }
            else
            {
                TcpClientChannelSettings tcpClientChannelSettings = settings as TcpClientChannelSettings;
                if (tcpClientChannelSettings == null)
                {
                    return false;
                }
                else return tcpClientChannelSettings.Hostname.ToLower() == m_hostname.ToLower() && tcpClientChannelSettings.Port == m_port;
            }
        }

        public string Hostname
        {
            get
            {
                return m_hostname;
            }
        }

        public int Port
        {
            get
            {
                return m_port;
            }
        }
    }
}
