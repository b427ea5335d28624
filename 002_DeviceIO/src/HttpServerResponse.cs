/*
 * Builds a minimal HTTP/1.0 reply on a StreamWriter supplied by the caller. Body lines are
 * buffered with WriteContentLine and written only when SendSuccess emits the 200 status line,
 * Content-Type and Connection headers, a blank line and then the buffer; SendFailed writes a
 * status line and Connection header with no body. Every write and the final flush go through
 * helpers that log exceptions instead of throwing, so a broken stream never stops the send.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DeviceIO
{
    public class HttpServerResponse
    {
        private const string httpProtocolVersionString = "HTTP/1.0";
        private const int okStatus = 200;
        private const string okStatusString = "OK";

        private const string contentTypeHeader = "Content-Type";
        private const string connectionHeader = "Connection";
        private const string textContentType = "text/plain";

        private StreamWriter m_outputStream;
        private string m_connection;
        private string m_contentType;

        /// <summary>
        /// Never cleared, so calling SendSuccess twice writes the same body lines again.
        /// </summary>
        private List<string> m_content = new List<string>();

        /// <summary>
        /// Defaults give "Connection: close" and a text/plain body unless the caller overrides
        /// them.
        /// </summary>
        public HttpServerResponse(StreamWriter outputStream, string connection = "close", string contentType = textContentType)
        {
            m_outputStream = outputStream;
            m_connection = connection;
            m_contentType = contentType;
        }

        public void WriteContentLine(string line)
        {
            m_content.Add(line);
        }

        public void SendSuccess()
        {
            if (HttpServerConnection.Debug) Obnenex.SystemLog.Debug(string.Format("HttpServerResponse.SendSuccess()"));

            WriteLineToStream(string.Format("{0} {1} {2}", httpProtocolVersionString, okStatus, okStatusString));
            WriteLineToStream(string.Format("{0}: {1}", contentTypeHeader, m_contentType));
            WriteLineToStream(string.Format("{0}: {1}", connectionHeader, m_connection));
            // The empty line ends the header block; each line ends with the writer's NewLine
            // string, and no Content-Length header is sent.
            WriteLineToStream("");

            foreach (string s in m_content)
            {
                WriteLineToStream(s);
            }
            Flush();
        }

        public void SendFailed(int error, string message)
        {
            if (HttpServerConnection.Debug) Obnenex.SystemLog.Debug(string.Format("HttpServerResponse.SendFailed( {0}, {1} )", error, message == null ? "(null)" : message));

            // For example SendFailed(404, "Not Found") writes "HTTP/1.0 404 Not Found",
            // "Connection: close" and a blank line; buffered content lines are not sent.
            WriteLineToStream(string.Format("{0} {1} {2}", httpProtocolVersionString, error, message));
            WriteLineToStream(string.Format("{0}: {1}", connectionHeader, m_connection));
            WriteLineToStream("");
            Flush();
        }

        /// <summary>
        /// Errors are logged by message and swallowed, so the remaining lines and the flush are
        /// still attempted after a failed write.
        /// </summary>
        private void WriteLineToStream(string line)
        {
            try
            {
                m_outputStream.WriteLine(line);
            }
            catch (Exception e)
            {
                Obnenex.SystemLog.Error(string.Format("HttpServerResponse.WriteLineToStream: Exception: {0}", e.Message));
            }
        }
        private void Flush()
        {
            try
            {
                m_outputStream.Flush();
            }
            catch (Exception e)
            {
                Obnenex.SystemLog.Error(string.Format("HttpServerResponse.Flush: Exception: {0}", e.Message));
            }
        }
    }
}
