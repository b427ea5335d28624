/*
 * Wraps an Obnenex.Http.Client as a Connection bound to a Port, so device code can send HTTP GET,
 * PUT, POST and DELETE requests through the connection object. The constructor builds the client
 * from host, port and credentials, and the read-only properties report those values back from it.
 * Start and Stop keep a local started flag alongside the base class, so a repeated Start only logs
 * a warning and a Stop before Start does nothing. Requests pass straight to the client, and the
 * ReadResponse overloads turn a returned response into a string, list or XML and then dispose it.
 */
using System;
using System.Collections.Generic;

namespace DeviceIO
{
    public class HttpClientConnection : Connection
    {
        /// <summary>
        /// Static, so setting it turns debug logging on or off for every instance at once; the
        /// already-started warning is logged whatever its value.
        /// </summary>
        public static bool Debug = false;

        private Obnenex.Http.Client _client;
        /// <summary>
        /// Set only after base.Start reports success and cleared only after base.Stop, so it tells
        /// whether this instance currently holds a started base connection.
        /// </summary>
        private bool _started = false;

        public HttpClientConnection(Port port, string hostname, int httpPort, string username, string password) :
            base(port)
        {
            // The client is created once here and never replaced, so the connection always targets
            // the host, port and credentials given at construction.
            _client = new Obnenex.Http.Client(hostname, httpPort, username, password);
        }

        public override string ToString()
        {
            return ThisString;
        }
        /// <summary>
        /// Shared by ToString and the log messages; for example hostname "dev" on port 80 gives
        /// "HttpClientConnection( dev:80 )".
        /// </summary>
        private string ThisString
        {
            get
            {
                return string.Format("HttpClientConnection( {0}:{1} )",
                    Hostname,
                    HttpPort
                    );
            }
        }
        public string Hostname
        {
            get
            {
                return _client.Hostname;
            }
        }
        public int HttpPort
        {
            get
            {
                return _client.HttpPort;
            }
        }
        public string Username
        {
            get
            {
                return _client.Username;
            }
        }
        /// <summary>
        /// Hands back the password exactly as the client stores it.
        /// </summary>
        public string Password
        {
            get
            {
                return _client.Password;
            }
        }

        /// <summary>
        /// Returns true only when this call moved the connection from stopped to started; a call
        /// while already started, or a false result from base.Start, returns false and leaves the
        /// flag unchanged.
        /// </summary>
        public override bool Start(CommunicationProcessFactory factory)
        {
            bool result = false;

            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Start( {1} )", ThisString, factory));
            if (!IsStarted())
            {
                if (Debug) Obnenex.SystemLog.Debug(string.Format("{0} is Started", ThisString));
                if (base.Start(factory))
                {
                    //  call Start of super class
                    _started = true;

                    result = true;
                }
            }
            else
            {
                // The warning repeats the Start call text so the log shows which connection and
                // factory were involved.
                Obnenex.SystemLog.Warning(string.Format("{0}: already started", string.Format("{0}.Start( {1} )", ThisString, factory)));
            }
            return result;
        }

        /// <summary>
        /// The guard means base.Stop runs at most once per successful Start; calling Stop while
        /// stopped changes nothing and logs only the debug entry.
        /// </summary>
        public override void Stop()
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Stop()", ThisString));
            if (IsStarted())
            {
                //  call Stop of super class
                base.Stop();

                // Cleared only after base.Stop returns, so if base.Stop throws the flag stays set
                // and a later Stop will call it again.
                _started = false;
                if (Debug) Obnenex.SystemLog.Debug(string.Format("{0} is Stopped", ThisString));
            }
            else
            {
            }
        }

        private bool IsStarted()
        {
            return _started;
        }

        public Obnenex.Http.Response HttpGet(string uri)
        {
            return _client.Get(uri);
        }
        /// <summary>
        /// Overloads with an out Exception parameter pass through whatever exception the client
        /// reports; the others return the client's result directly.
        /// </summary>
        public Obnenex.Http.Response HttpGet(string uri, out Exception catchedException)
        {
            return _client.Get(uri, out catchedException);
        }
        public Obnenex.Http.Response HttpPut(string uri)
        {
            return _client.Put(uri);
        }
        public Obnenex.Http.Response HttpPut(string uri, out Exception catchedException)
        {
            return _client.Put(uri, out catchedException);
        }
        public Obnenex.Http.Response HttpPut(string uri, string content)
        {
            return _client.Put(uri, content);
        }
        public Obnenex.Http.Response HttpPut(string uri, string content, out Exception catchedException)
        {
            return _client.Put(uri, content, out catchedException);
        }
        public Obnenex.Http.Response HttpPut(string uri, byte[] content)
        {
            return _client.Put(uri, content);
        }
        public Obnenex.Http.Response HttpPut(string uri, byte[] content, out Exception catchedException)
        {
            return _client.Put(uri, content, out catchedException);
        }
        public Obnenex.Http.Response HttpPost(string uri)
        {
            return _client.Post(uri);
        }
        public Obnenex.Http.Response HttpPost(string uri, out Exception catchedException)
        {
            return _client.Post(uri, out catchedException);
        }
        public Obnenex.Http.Response HttpPost(string uri, string content)
        {
            return _client.Post(uri, content);
        }
        public Obnenex.Http.Response HttpPost(string uri, string content, out Exception catchedException)
        {
            return _client.Post(uri, content, out catchedException);
        }
        public Obnenex.Http.Response HttpPost(string uri, byte[] content)
        {
            return _client.Post(uri, content);
        }
        public Obnenex.Http.Response HttpPost(string uri, byte[] content, out Exception catchedException)
        {
            return _client.Post(uri, content, out catchedException);
        }

        public Obnenex.Http.Response HttpDelete(string uri)
        {
            return _client.Delete(uri);
        }
        public Obnenex.Http.Response HttpDelete(string uri, out Exception catchedException)
        {
            return _client.Delete(uri, out catchedException);
        }

        /// <summary>
        /// Every ReadResponse overload consumes the response: after reading it is disposed, so the
        /// caller must not use httpResponse again. A null response returns false with the out value
        /// left null.
        /// </summary>
        public bool ReadResponse(Obnenex.Http.Response httpResponse, out string response)
        {
            response = null;
            if (httpResponse == null)
            {
                return false;
            }
            response = httpResponse.AsString();
            httpResponse.Dispose();
            return true;
        }
        public bool ReadResponse(Obnenex.Http.Response httpResponse, out List<string> response)
        {
            response = null;
            if (httpResponse == null)
            {
                return false;
            }
            response = httpResponse.AsStringList();
            httpResponse.Dispose();
            return true;
        }
        public bool ReadResponse(Obnenex.Http.Response httpResponse, out Obnenex.MyXml response)
        {
            response = null;
            if (httpResponse == null)
            {
                return false;
            }
            // Here the result also depends on parsing: the response is disposed either way, and
            // false is returned when AsXml gives null.
            response = httpResponse.AsXml();
            httpResponse.Dispose();
            return response != null;
        }
        /// <summary>
        /// Only disposes the response, for callers that need the null check but not the body.
        /// </summary>
        public bool ReadResponse(Obnenex.Http.Response httpResponse)
        {
            if (httpResponse == null)
            {
                return false;
            }
            httpResponse.Dispose();
            return true;
        }
    }
}
