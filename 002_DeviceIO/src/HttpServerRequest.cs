/*
 * Carries one incoming HTTP request: the server connection it arrived on, the TCP client, the
 * parsed method, URL, protocol version string and headers, plus a reader for the request body and
 * a writer for the reply. All values are fixed in the constructor and handed out unchanged by the
 * getters, so the object is a read-only bundle passed to whatever handles the request.
 */
using System.IO;
using System.Net.Sockets;
using System.Collections.Generic;

namespace DeviceIO
{
    public class HttpServerRequest
    {
        private HttpServerConnection m_connection;
        private System.Net.Sockets.TcpClient m_tcpClient;
        private HttpServerConnection.HttpMethod m_httpMethod;
        private string m_httpUrl;
        private string m_httpProtocolVersionString;
        private Dictionary<string, string> m_httpHeaders;
        private StreamReader m_contentStream;
        private StreamWriter m_outputStream;

        public HttpServerRequest(HttpServerConnection connection, System.Net.Sockets.TcpClient tcpClient, HttpServerConnection.HttpMethod httpMethod, string httpUrl, string httpProtocolVersionString, Dictionary<string, string> httpHeaders, StreamReader contentStream, StreamWriter outputStream)
        {
            // Reading tcpClient.Client.RemoteEndPoint here means tcpClient must be non-null
            // whenever HttpServerConnection.Debug is on.
            if (HttpServerConnection.Debug) Obnenex.SystemLog.Debug(string.Format("HttpServerRequest.Constructor( {0}, {1}, {2} {3} )", connection, tcpClient.Client.RemoteEndPoint, httpMethod, httpUrl));
            m_connection = connection;
            m_tcpClient = tcpClient;
            m_httpMethod = httpMethod;
            m_httpUrl = httpUrl;
            m_httpProtocolVersionString = httpProtocolVersionString;
            m_httpHeaders = httpHeaders;
            m_contentStream = contentStream;
            m_outputStream = outputStream;
        }

        public HttpServerConnection GetConnection()
        {
            return m_connection;
        }
        public System.Net.Sockets.TcpClient GetTcpClient()
        {
            return m_tcpClient;
        }
        public HttpServerConnection.HttpMethod GetHttpMethod()
        {
            return m_httpMethod;
        }
        public string GetHttpUrl()
        {
            return m_httpUrl;
        }
        public string GetProtocolVersionString()
        {
            return m_httpProtocolVersionString;
        }
        /// <summary>
        /// Returns the stored dictionary itself, so changes made by one caller are seen by every
        /// later caller on this request.
        /// </summary>
        public Dictionary<string, string> GetHttpHeaders()
        {
            return m_httpHeaders;
        }
        /// <summary>
        /// The reader is for the request body; the writer returned below has the type
        /// HttpServerResponse takes in its constructor, so a reply can be built directly on it.
        /// </summary>
        public StreamReader GetContentStream()
        {
            return m_contentStream;
        }
        public StreamWriter GetOutputStream()
        {
            return m_outputStream;
        }
        /// <summary>
        /// Dereferences the TCP client unconditionally, so it needs a non-null client with a live
        /// socket.
        /// </summary>
        public override string ToString()
        {
            return string.Format("HttpServerRequest( {0} ): {1} {2} {3}",
                m_tcpClient.Client.RemoteEndPoint,
                m_httpMethod,
                m_httpUrl,
                m_httpProtocolVersionString);
        }
    }
}
