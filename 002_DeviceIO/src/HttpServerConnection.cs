/*
 * Serves one HTTP request per accepted TCP client. Start wraps the client's network stream in
 * buffered input and output streams and launches a parse thread. That thread reads the request
 * line, the headers and, for POST, a body sized by Content-Length, then queues an
 * HttpServerRequest that carries the shared output stream for the reply. Callers take that request
 * with GetHttpRequest, which blocks on the queue, while malformed or cut-off input gets a 404
 * reply from the thread instead. Stop and Dispose tear down the base connection first, then the
 * streams and socket, then the thread; the thread field doubles as the started flag.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections.Generic;

namespace DeviceIO
{
    public class HttpServerConnection : Connection
    {
        /// <summary>
        /// Shared by every instance; when set, Start and Stop trace their steps to the system log.
        /// </summary>
        public static bool Debug = false;

        public enum HttpMethod
        {
            GET, PUT, POST
        };

        /// <summary>
        /// Set to null by CloseStreams, so the TcpClient property returns null once the connection
        /// has been stopped or its start rolled back.
        /// </summary>
        private System.Net.Sockets.TcpClient m_tcpClient;
        /// <summary>
        /// Captured once here so ToString and log messages still name the peer after CloseStreams
        /// has dropped the client.
        /// </summary>
        private string m_remoteEndPointString;
        /// <summary>
        /// Created by OpenStreams; the parse thread reads it one byte at a time for lines and in
        /// blocks for a POST body.
        /// </summary>
        private Stream m_inputStream = null;
        /// <summary>
        /// Handed to the queued request and to error replies; it is buffered, so output reaches the
        /// socket only on a flush, which CloseStreams does before closing the client.
        /// </summary>
        private StreamWriter m_outputStream = null;
        /// <summary>
        /// Non-null exactly while the connection is started; IsStarted tests only this field.
        /// </summary>
        private Obnenex.MyThread m_parseThread = null;
        /// <summary>
        /// Filled by the parse thread and drained by GetHttpRequest; disposed and nulled in Dispose
        /// after Stop has ended the thread.
        /// </summary>
        private Obnenex.ThreadSafeQueue<HttpServerRequest> m_requestQueue = new Obnenex.ThreadSafeQueue<HttpServerRequest>();

        public HttpServerConnection(Port port, System.Net.Sockets.TcpClient tcpClient) :
            base(port)
        {
            m_tcpClient = tcpClient;
            m_remoteEndPointString = m_tcpClient.Client.RemoteEndPoint.ToString();
        }

        private bool _disposed = false;
        /// <summary>
        /// The _disposed guard makes repeated calls harmless for this class's part, but
        /// base.Dispose is reached on every call. Stop runs before the queue is disposed so the
        /// parse thread can no longer enqueue into it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Stop();
                    try { m_requestQueue.Dispose(); }
                    catch (Exception) { }
                    m_requestQueue = null;
                }
                _disposed = true;                
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Only logs: it releases nothing, so a connection that was never disposed is reported
        /// rather than cleaned up.
        /// </summary>
        ~HttpServerConnection()
        {
            if (!_disposed)
            {
                Obnenex.SystemLog.Error(string.Format("DeviceIO.~HttpServerConnection: not disposed!"));
            }
        }
        public System.Net.Sockets.TcpClient TcpClient
        {
            get
            {
                return m_tcpClient;
            }
        }
        public string RemoteEndPointString
        {
            get
            {
                return m_remoteEndPointString;
            }
        }
        public override string ToString()
        {
            return ThisString;
        }
        private string ThisString
        {
            get
            {
                return string.Format("HttpServerConnection( {0} )",
                    m_remoteEndPointString
                    );
            }
        }

        public override bool Start(CommunicationProcessFactory factory)
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Start( {1} )", ThisString, factory));

            bool result = false;

            if (!IsStarted())
            {
                //  open in and out streams
                OpenStreams();

                //  start the main thread
                m_parseThread = new Obnenex.MyThread(string.Format("{0}.Parse", ThisString), null, ParseThread, null, null, -1);
                // The thread is already running when base.Start is called, so if the base refuses,
                // the branch below must undo both the streams and the thread.
                m_parseThread.Start();

                if (Debug) Obnenex.SystemLog.Debug(string.Format("{0} is Started", ThisString));
                if (base.Start(factory))
                {
                    result = true;
                }
                else
                {
                    //  close streams first: that ends a read the thread waits in
                    CloseStreams();

                    //  stop and remove thread
                    m_parseThread.Stop(-1);
                    m_parseThread.Dispose();
                    m_parseThread = null;
                }
            }
            else
            {
                Obnenex.SystemLog.Warning(string.Format("{0}: already started", string.Format("{0}.Start( {1} )", ThisString, factory)));
            }

            return result;
        }

        public override void Stop()
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Stop()", ThisString));
            // Each teardown step swallows its own exception so the later steps still run and
            // m_parseThread is always cleared.
            if (IsStarted())
            {
                //  call stop of super class
                base.Stop();

                //  close streams first: that ends a read the thread waits in
                try { CloseStreams(); } catch (Exception) { }

                //  disable, stop and remove main thread
                try { m_parseThread.Stop(-1); } catch (Exception) { }
                try { m_parseThread.Dispose(); } catch (Exception) { }
                m_parseThread = null;

                if (Debug) Obnenex.SystemLog.Debug(string.Format("{0} is Stopped", ThisString));
            }
            else
            {
            }
        }

        private bool IsStarted()
        {
            return m_parseThread != null;
        }
        private bool IsAlive()
        {
            return IsStarted() && m_parseThread.IsStarted() && m_parseThread.IsAlive();
        }

        /// <summary>
        /// Blocks until the parse thread has queued a request or the timeout passes, returning null
        /// on timeout; with the default of -1 it waits as WaitForNotEmpty does for that value. The
        /// thread queues at most one request per start, so a second call finds nothing more to
        /// take.
        /// </summary>
        public HttpServerRequest GetHttpRequest(int millisecondsTimeout = -1)
        {
            HttpServerRequest result = null;
            if (m_requestQueue.WaitForNotEmpty(millisecondsTimeout))
            {
                result = m_requestQueue.Dequeue();
            }
            return result;
        }
        
        /// <summary>
        /// Handles exactly one request and then asks its own thread to stop; every early exit first
        /// writes a 404 reply through m_outputStream.
        /// </summary>
        private void ParseThread(Obnenex.MyThread thread)
        {
            HttpMethod httpMethod = HttpMethod.GET;
            string httpUrl = null;
            string httpProtocolVersionString = null;
            Dictionary<string, string> httpHeaders = null;
            StreamReader contentStream = null;

            //  read first line
            string line0 = ReadLineFromInputStream();

            // Splits on single spaces, so "GET /a HTTP/1.1" gives three pieces. A doubled space,
            // or the empty line returned at end of stream, gives a different count and is
            // rejected.
            string[] line0Pieces = line0.Split(' ');
            if (line0Pieces.Length != 3)
            {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid request", string.Format("{0}.ParseThread", ThisString)));
                HttpServerResponse response = new HttpServerResponse(m_outputStream);
                response.SendFailed(404, "File not found");

                thread.StopRequest();
                return;
            }

            // The method is matched case-insensitively through ToUpper, so "post" counts as POST;
            // anything but GET, PUT or POST is rejected.
            string httpMethodString = line0Pieces[0];
            httpUrl = line0Pieces[1];
            httpProtocolVersionString = line0Pieces[2];

            //  collect http method
            if (httpMethodString.ToUpper().Equals("GET"))
            {
                httpMethod = HttpMethod.GET;
            }
            else if (httpMethodString.ToUpper().Equals("PUT"))
            {
                httpMethod = HttpMethod.PUT;
            }
            else if (httpMethodString.ToUpper().Equals("POST"))
            {
                httpMethod = HttpMethod.POST;
            }
            else
            {
                Obnenex.SystemLog.Error(string.Format("{0}: invalid http method {1}", string.Format("{0}.ParseThread", ThisString), httpMethodString));
                HttpServerResponse response = new HttpServerResponse(m_outputStream);
                response.SendFailed(404, "File not found");

                thread.StopRequest();
                return;
            }

            //  read headers
            httpHeaders = new Dictionary<string,string>();

            // An empty line ends the headers; ReadLineFromInputStream also returns empty at end of
            // stream or on a read error, so a connection cut here ends the header block the same
            // way.
            string line = ReadLineFromInputStream();
            while (line.Length > 0)
            {
                int pos = line.IndexOf(':');
                // pos > 0 rejects both a line with no colon and one starting with a colon, since a
                // header needs a non-empty name.
                if (pos > 0)
                {
                    string name = line.Substring(0, pos);
                    // Steps past the colon and any spaces after it: for "Host:  x" the colon is at
                    // 4, pos stops at 7 and the value is "x", while "Name:" leaves pos at 5 and
                    // yields an empty value.
                    do
                    {
                        pos++;
                    }
                    while (pos < line.Length && line[pos] == ' ');

                    string value = line.Substring(pos, line.Length-pos);

                    try
                    {
                        // The indexer overwrites, so for a repeated header name only the last
                        // value is kept; names are compared case-sensitively with the dictionary's
                        // default comparer.
                        httpHeaders[name] = value;
                    }
                    catch (Exception)
                    {
                    }
                    line = ReadLineFromInputStream();
                }
                else
                {
                    Obnenex.SystemLog.Error(string.Format("{0}: invalid http header line: {1}", string.Format("{0}.ParseThread", ThisString), line));
                    HttpServerResponse response = new HttpServerResponse(m_outputStream);
                    response.SendFailed(404, "File not found");

                    thread.StopRequest();
                    return;
                }
            }

            //  collect post data
            if (httpMethod == HttpMethod.POST)
            {
                // Because of the case-sensitive dictionary this needs the exact spelling; a POST
                // without it, or with a length of zero or less, gets a null content stream.
                if (httpHeaders.ContainsKey("Content-Length"))
                {
                    int postCount;
                    if (!int.TryParse(httpHeaders["Content-Length"], out postCount))
                    {
                        Obnenex.SystemLog.Error(string.Format("{0}: invalid content length: {1}", string.Format("{0}.ParseThread", ThisString), httpHeaders["Content-Length"]));
                        HttpServerResponse response = new HttpServerResponse(m_outputStream);
                        response.SendFailed(404, "File not found");

                        thread.StopRequest();
                        return;
                    }

                    if (postCount > 0)
                    {
                        MemoryStream tempStream = new MemoryStream();

                        byte[] tempBuffer = new byte[4096];
                        while (postCount > 0)
                        {
                            try
                            {
                                // Reads at most the 4096-byte buffer or what is still owed: a
                                // Content-Length of 10000 takes at least three reads, such as
                                // 4096, 4096 and 1808, and a short read just loops again.
                                int ReadSize = m_inputStream.Read(tempBuffer, 0, Math.Min(4096, postCount));
                                // A read of 0 means the stream ended before the announced length
                                // arrived.
                                if (ReadSize > 0)
                                {
                                    postCount -= ReadSize;
                                    tempStream.Write(tempBuffer, 0, ReadSize);
                                }
                                else if(postCount > 0)
                                {
                                    Obnenex.SystemLog.Error(string.Format("{0}: client disconnected during post", string.Format("{0}.ParseThread", ThisString)));
                                    HttpServerResponse response = new HttpServerResponse(m_outputStream);
                                    response.SendFailed(404, "File not found");

                                    thread.StopRequest();
                                    return;
                                }
                            }
                            catch (Exception)
                            {
                                Obnenex.SystemLog.Error(string.Format("{0}: client disconnected during post", string.Format("{0}.ParseThread", ThisString)));
                                HttpServerResponse response = new HttpServerResponse(m_outputStream);
                                response.SendFailed(404, "File not found");

                                thread.StopRequest();
                                return;
                            }
                        }
                        // Rewinds so the StreamReader starts at the first body byte rather than at
                        // the end just written.
                        tempStream.Seek(0, SeekOrigin.Begin);

                        //  construct stream reader for received data
                        contentStream = new StreamReader(tempStream);
                    }
                }
            }

            //  pass request to the upper level
            HttpServerRequest request = new HttpServerRequest(this, m_tcpClient, httpMethod, httpUrl, httpProtocolVersionString, httpHeaders, contentStream, m_outputStream);
            // The request carries the shared output stream, so whoever takes it from the queue
            // writes the reply; that stream stays open until Stop.
            m_requestQueue.Enqueue(request);
            thread.StopRequest();
        }

        /// <summary>
        /// Reading single bytes from the same buffered stream that later serves the body keeps the
        /// body bytes there for the block reads. LF ends a line and CR is dropped wherever it
        /// appears. Each byte becomes one char with the same code, so a multi-byte UTF-8 character
        /// turns into several chars.
        /// </summary>
        private string ReadLineFromInputStream()
        {
            string result = "";
            bool run = true;
            while (run)
            {
                try
                {
                    int ic = m_inputStream.ReadByte();

                    if (ic == 0x0A)
                    {
                        break;
                    }
                    if (ic == 0x0D)
                    {
                        continue;
                    }
                    // Any partial line is discarded and the result is empty, the same as a blank
                    // line, so callers cannot tell end of stream from the end of the headers.
                    if (ic == -1)
                    {
                        //  end of stream: the client closed the connection
                        run = false;
                        result = "";
                        continue;
                    }

                    result += System.Convert.ToChar(ic);
                }
                catch (Exception)
                {
                    //  error reading from the tcp socket
                    run = false;
                    result = "";
                }
            }
            return result;
        }

        private void InvalidRequest(string message)
        {
        }

        private void OpenStreams()
        {
            // Two separate BufferedStreams over one network stream, so input and output buffer
            // independently.
            m_inputStream = new BufferedStream(m_tcpClient.GetStream());
            m_outputStream = new StreamWriter(new BufferedStream(m_tcpClient.GetStream()));
        }
        /// <summary>
        /// The output is flushed before the client is closed so a reply still sitting in its buffer
        /// reaches the peer; the input stream is only dropped, not closed.
        /// </summary>
        private void CloseStreams()
        {
            m_inputStream = null;

            try { m_outputStream.Flush(); }
            catch (Exception e) { Obnenex.SystemLog.Warning(string.Format("{0}: Exception while flushing: {1}", string.Format("{0}.CloseStreams", ThisString), e)); }
            m_outputStream = null;

            try { m_tcpClient.Close(); }
            catch (Exception e) { Obnenex.SystemLog.Warning(string.Format("{0}: Exception while closing TCP client: {1}", string.Format("{0}.CloseStreams", ThisString), e)); }
            m_tcpClient = null;
        }
    }
}
