/*
 * Discovers UPnP devices with SSDP on each usable, enabled network adapter and reports them to
 * DeviceDetector. Manager is a process-wide singleton that builds one MyUPnP per adapter, starts
 * them, and every RunSeconds restarts them so the search is repeated. Each MyUPnP runs its own
 * thread whose start callback binds a UDP socket to the adapter address and multicasts an M-SEARCH
 * three times. After that, the asynchronous completion handlers keep receiving replies until the
 * socket is closed. Replies that carry a Location header are queued to the Manager, whose thread
 * fetches each location over HTTP, reads the device description XML and passes the result to
 * DeviceDetector.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using Obnenex;

using NetUtils;

namespace GARTETRO
{
    /// <summary>
    /// One SSDP searcher tied to a single adapter; its socket, send counter and thread belong to
    /// that adapter and are rebuilt on each Start or Restart.
    /// </summary>
    public class MyUPnP : IDisposable
    {
        /// <summary>
        /// Static switch shared by every instance and by Manager; when false, all the
        /// SystemLog.Debug tracing in this class is skipped.
        /// </summary>
        public static bool Debug = false;

        // min/max search timeout to include in the m-Search message (in seconds) (see: https://tools.ietf.org/html/draft-cai-ssdp-v1-03)
        private const int MinSearchTimeout = 1;
        private const int MaxSearchTimeout = 4; //excessive search may flood the network

        // the default search timeout to include in the m-Search message (in seconds)
        private const int DefaultSearchTimeout = 4;

        // the M-SEARCH request to send
        private const string SearchRequest = "M-SEARCH * HTTP/1.1\r\nHOST: {0}:{1}\r\nMAN: \"ssdp:discover\"\r\nMX: {2}\r\nST: {3}\r\n\r\n";

        // the multicast address and IP to use
        private const string MulticastIP = "239.255.255.250";
        private const int MulticastPort = 1900;

        // the multicast TTL to use (see: https://tools.ietf.org/html/draft-cai-ssdp-v1-03)
        private const int MulticastTTL = 4;

        // the unicast port to listen to
        private const int UnicastPort = 1901;

        // our max response length
        private const int MaxResultSize = 8096;

        // the default search ST header value to search for
        private const string DefaultDeviceType = "ssdp:all";

        // how many datagrams we want to send
        private const int SendCount = 3;

        // our network
        private Network _network;

        // our local IP address
        private IPAddress _localIPAddress;

        // our local IP endpoint
        private EndPoint _localEndPoint;

        // the device type to search for
        private string _deviceType;

        // the search timeout to incolude in the m-Search message (in seconds) (see: https://tools.ietf.org/html/draft-cai-ssdp-v1-03)
        private int _searchTimeOut;

        // our thread
        private MyThread _thread;

        // our socket
        private Socket _socket;

        // keep track of how many times we want to send (multiple times, since it's a datagram)
        private int _sendCount;

        private bool _disposed;

        /// <summary>
        /// Coordinates all per-adapter searchers and turns their replies into detected devices;
        /// callers use its static methods, which forward to the single TheOne instance.
        /// </summary>
        public class Manager : IDisposable
        {
            public const int DefaultRunSeconds = 60;

            /// <summary>
            /// Interval between forced restarts of every searcher; it is read each time a restart
            /// time is computed, so a change applies from the next scheduling on.
            /// </summary>
            public static int RunSeconds = DefaultRunSeconds;

            /// <summary>
            /// Created when the type is first used; the constructor is private, so this is the only
            /// Manager.
            /// </summary>
            public static Manager TheOne = new Manager();

            private bool _started;
            private List<MyUPnP> _myUpnps;
            private MyThread _thread;
            private DateTime _nextRestartTime;

            /// <summary>
            /// Hand-off between the socket completion handlers, which enqueue (searcher, location
            /// URL) pairs from whatever thread completes a receive, and the Manager thread, which
            /// dequeues them one at a time.
            /// </summary>
            private ThreadSafeQueue<KeyValuePair<MyUPnP,string>> _foundLocationUrls = new ThreadSafeQueue<KeyValuePair<MyUPnP, string>>();

            private bool _disposed;

            private Manager()
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Everything is stopped first, so no searcher can still be enqueueing when the queue
            /// is disposed; the flag makes repeated calls do nothing, and the finalizer path does
            /// no cleanup at all.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        Stop();
                        try
                        {
                            _foundLocationUrls.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                        _foundLocationUrls = null;
                    }
                    _disposed = true;
                }
            }

            /// <summary>
            /// Only logs an error when Dispose was never called; it releases nothing.
            /// </summary>
            ~Manager()
            {
                if (!_disposed)
                {
                    SystemLog.Error("GARTETRO.MyUPnP.~Manager: not disposed!");
                }
            }

            public static bool Start()
            {
                return TheOne._Start();
            }

            /// <summary>
            /// Returns false without doing anything when already started. Adapters are enumerated
            /// only here, so an adapter that appears later is not searched until a Stop and a new
            /// Start.
            /// </summary>
            private bool _Start()
            {
                bool success = false;

                if (!IsStarted())
                {
                    _myUpnps = new List<MyUPnP>();

                    foreach (Network network in Network.Adapters.Networks)
                    {
                        if (network.IsUsable() && network.Enabled)
                        {
                            MyUPnP myUpnp = new MyUPnP(network);
                            _myUpnps.Add(myUpnp);
                        }
                    }

                    _started = true;

                    // Each searcher's Start only creates its thread; socket setup and the first
                    // search happen on that searcher's own thread.
                    StartMyUPnPs();

                    _thread = new MyThread("MyUPnP.Manager", ThreadStartedCallback, ThreadIdleCallback, null, null);
                    _thread.Start();

                    success = true;
                }

                return success;
            }

            public static void Stop()
            {
                TheOne._Stop();
            }

            /// <summary>
            /// The Manager thread is stopped before the searchers are torn down; every call sits in
            /// its own try, so one searcher that throws does not leave the rest running.
            /// </summary>
            private void _Stop()
            {
                if (IsStarted())
                {
                    _started = false;


                    try
                    {
                        _thread.Stop(-1);
                    }
                    catch(Exception)
                    {
                    }

                    try
                    {
                        _thread.Dispose();
                    }
                    catch(Exception)
                    {
                    }

                    _thread = null;

                    foreach (var myUpnp in _myUpnps)
                    {
                        try
                        {
                            myUpnp.Stop();
                        }
                        catch(Exception)
                        {
                        }
                        try
                        {
                            myUpnp.Dispose();
                        }
                        catch(Exception)
                        {
                        }
                    }
                    _myUpnps = null;
                }
            }

            public static bool IsStarted()
            {
                return TheOne._IsStarted();
            }

            private bool _IsStarted()
            {
                return _started;
            }

            public static void DeviceDetected(MyUPnP myUpnp, string info)
            {
                TheOne._DeviceDetected(myUpnp, info);
            }

            /// <summary>
            /// Called from searcher receive handlers; it only enqueues, so the HTTP request and XML
            /// parsing run on the Manager thread and not in the socket handler.
            /// </summary>
            private void _DeviceDetected(MyUPnP myUpnp, string locationUrl)
            {
                _foundLocationUrls.Enqueue(new KeyValuePair<MyUPnP, string>(myUpnp, locationUrl));
            }

            private void ThreadStartedCallback(MyThread thread)
            {
                // Schedules the first restart RunSeconds after the thread starts; with the default
                // of 60, searchers started at time T are first restarted at T plus 60 seconds.
                _nextRestartTime = DateTime.Now + TimeSpan.FromSeconds(RunSeconds);
            }

            private void ThreadIdleCallback(MyThread thread)
            {
                // At most one queued URL is handled per idle pass; the restart check below runs on
                // every pass whether or not a URL arrived.
                if (_foundLocationUrls.WaitForNotEmpty(10))
                {
                    HandleNextLocationUrl();
                }

                if (DateTime.Now > _nextRestartTime)
                {
                    // Each searcher closes its socket and opens a new one, which resends the
                    // M-SEARCH three times, so the search repeats every RunSeconds.
                    RestartMyUPnPs();

                    // calculate next restart time
                    _nextRestartTime = DateTime.Now + TimeSpan.FromSeconds(RunSeconds);
                }
            }

            /// <summary>
            /// Steps: dequeue, drop the entry if its searcher is gone or stopped or the URL is
            /// empty, take the host IP from the URL, check it against Filter.Manager, GET the URL,
            /// parse the XML and report the device. A failed dequeue is swallowed, and the next
            /// idle pass tries again.
            /// </summary>
            private void HandleNextLocationUrl()
            {
                KeyValuePair<MyUPnP,string> kv;
                MyUPnP myUpnp;
                string locationUrl;

                try
                {
                    // get next kv
                    kv = _foundLocationUrls.Dequeue();
                    myUpnp = kv.Key;
                    locationUrl = kv.Value;

                    // A searcher stopped after it queued the entry no longer counts, so its entry
                    // is discarded.
                    if ( myUpnp       == null ||
                        !myUpnp.IsStarted() ||
                         string.IsNullOrEmpty(locationUrl) )
                    {
                        // next time
                        return;
                    }
                }
                catch
                {
                    // next time
                    return;
                }

                // get device IP address
                IPAddress hostIPAddress = GetIPAddressFromUrl(locationUrl);
                if (hostIPAddress != null)
                {
                    // Hosts the filter rejects are dropped without any log entry.
                    if (Filter.Manager.IsAllowed(hostIPAddress))
                    {
                        // query device for more information
                        Exception ex;
                        // Failure shows up as a non-null ex or a null response, and both cases are
                        // logged below; the response is disposed when the block ends.
                        using (var response = new Http.Client(locationUrl).Get(out ex))
                        {
                            if (ex == null && response != null)
                            {
                                MyXml xml = response.AsXml();

                                // parse valid XML response (specified by LocationURL)
                                DeviceDetector.DetectedDevice device = GetDeviceFromXml(myUpnp, hostIPAddress, xml);
                                if (device != null)
                                {
                                    DeviceDetector.DeviceDetected(device);
                                }
                                else
                                {
                                    SystemLog.Warning($"{this}: HTTP GET {locationUrl}: Invalid response");
                                }
                            }
                            else
                            {
                                SystemLog.Warning($"{this}: HTTP GET {locationUrl} failed: {(ex != null ? $"Exception: {ex.Message}" : "no response")}");
                            }
                        }
                    }

                }
                else
                {
                    SystemLog.Warning($"{this}: LocationURL {locationUrl} did not evaluate to a host IP address");
                }
            }

            private IPAddress GetIPAddressFromUrl(string url)
            {
                IPAddress iPAddress = null;

                if (!string.IsNullOrEmpty(url))
                {
                    string hostStr = null;
                    string[] parts = url.Split('/');

                    // "LOCATION: http://192.168.0.10:8080/", this HTTP header specifies the HOST DEVICE HTTP URL.
                    // Obviously  not  specified  by  the  SSDP protocol. We can deduce from it wether the SSDP device
                    // has an internal HTTP server or not. If it has one then it SHOULD reply with an XML description
                    if (parts.Length > 2 && parts[0].ToLower() == "http:" && parts[1] == "")
                    {
                        // split host part for '<host>:<port>'-ish
                        string[] subParts = parts[2].Split(':');
                        if (subParts.Length > 0)
                        {
                            hostStr = subParts[0];
                        }
                    }
                    else if (parts.Length > 2 && parts[0].Length > 1 && parts[0].EndsWith(":") && parts[1] == "")
                    {
                        // split host part for '<host>:<port>'-ish
                        string[] subParts = parts[2].Split(':');
                        if (subParts.Length > 0)
                        {
                            hostStr = subParts[0];
                        }
                    }

                    if (!string.IsNullOrEmpty(hostStr) && !IPAddress.TryParse(hostStr, out iPAddress))
                    {
                        iPAddress = null;
                    }
                }

                return iPAddress;
            }

            /// <summary>
            /// Returns null unless the root element is named root and has a device child; each
            /// listed child of device is read when present and left null when absent. The device is
            /// built with ports 80 and 80, the adapter found for the host address, and the friendly
            /// name, manufacturer, model name, model description and serial number.
            /// </summary>
            private DeviceDetector.DetectedDevice GetDeviceFromXml(MyUPnP myUpnp, IPAddress hostIPAddress, MyXml xml)
            {
                DeviceDetector.DetectedDevice detectedDevice = null;

                if (xml != null && xml.Root != null)
                {
                    if (xml.Root.Name == "root")
                    {
                        MyXmlNode deviceNode = xml.Root.GetChild("device");
                        if (deviceNode != null)
                        {
                            string friendlyName = null;
                            MyXmlNode friendlyNameNode = deviceNode.GetChild("friendlyName");
                            if (friendlyNameNode != null)
                            {
                                friendlyName = friendlyNameNode.Value;
                            }

                            string manufacturer = null;
                            MyXmlNode manufacturerNode = deviceNode.GetChild("manufacturer");
                            if (manufacturerNode != null)
                            {
                                manufacturer = manufacturerNode.Value;
                            }

                            string manufacturerURL = null;
                            MyXmlNode manufacturerURLNode = deviceNode.GetChild("manufacturerURL");
                            if (manufacturerURLNode != null)
                            {
                                manufacturerURL = manufacturerURLNode.Value;
                            }

                            string modelDescription = null;
                            MyXmlNode modelDescriptionNode = deviceNode.GetChild("modelDescription");
                            if (modelDescriptionNode != null)
                            {
                                modelDescription = modelDescriptionNode.Value;
                            }

                            string modelName = null;
                            MyXmlNode modelNameNode = deviceNode.GetChild("modelName");
                            if (modelNameNode != null)
                            {
                                modelName = modelNameNode.Value;
                            }

                            string modelNumber = null;
                            MyXmlNode modelNumberNode = deviceNode.GetChild("modelNumber");
                            if (modelNumberNode != null)
                            {
                                modelNumber = modelNumberNode.Value;
                            }

                            string modelURL = null;
                            MyXmlNode modelURLNode = deviceNode.GetChild("modelURL");
                            if (modelURLNode != null)
                            {
                                modelURL = modelURLNode.Value;
                            }

                            string serialNumber = null;
                            MyXmlNode serialNumberNode = deviceNode.GetChild("serialNumber");
                            if (serialNumberNode != null)
                            {
                                serialNumber = serialNumberNode.Value;
                            }

                            string uuid = null;
                            MyXmlNode UDNNode = deviceNode.GetChild("UDN");
                            if (UDNNode != null)
                            {
                                uuid = UDNNode.Value;
                            }

                            string presentationURL = null;
                            MyXmlNode presentationURLNode = deviceNode.GetChild("presentationURL");
                            if (presentationURLNode != null)
                            {
                                presentationURL = presentationURLNode.Value;
                            }

                            detectedDevice =
                                new DeviceDetector.DetectedDevice
                                    ("UPnP",
                                      Network.Adapters.FindNetworkByHostAddress(hostIPAddress),
                                      hostIPAddress,
                                      null, null,
                                      false, false,
                                      80, 80,
                                      null, null,
                                      friendlyName,
                                      manufacturer,
                                      modelName,
                                      modelDescription,
                                      serialNumber,
                                      null,
                                      null,
                                      null);
                        }
                    }
                }

                return detectedDevice;
            }

            /// <summary>
            /// Called once from _Start, after _started has been set.
            /// </summary>
            private void StartMyUPnPs()
            {
                foreach (var myUpnp in _myUpnps)
                {
                    if (Debug)
                    {
                        SystemLog.Debug($"Start {myUpnp}");
                    }
                    myUpnp.Start();
                }
            }

            /// <summary>
            /// Restart acts only on searchers that are started, so one without a thread stays
            /// stopped.
            /// </summary>
            private void RestartMyUPnPs()
            {
                foreach (var myUpnp in _myUpnps)
                {
                    if (Debug)
                    {
                        SystemLog.Debug($"Restart {myUpnp}");
                    }
                    myUpnp.Restart();
                }
            }

            public override string ToString()
            {
                return "UPnP.Manager";
            }
        }

        /// <summary>
        /// Nothing is bound yet; the adapter is recorded and the local endpoint gets port 0, so the
        /// system picks a free port at bind time. Out-of-range timeouts fall back to the default: 0
        /// (the default argument) or 9 become 4, while 2 stays 2. A blank deviceType becomes
        /// ssdp:all.
        /// </summary>
        public MyUPnP(Network network, string deviceType = null, int searchTimeOut = 0)
        {
            _network = network;
            _localIPAddress = network.InterfaceAddress;
            _localEndPoint = new IPEndPoint(_localIPAddress, 0);
            _deviceType = string.IsNullOrWhiteSpace(deviceType) ? DefaultDeviceType : deviceType;
            _searchTimeOut = (searchTimeOut >= MinSearchTimeout) && (searchTimeOut <= MaxSearchTimeout) ? searchTimeOut : DefaultSearchTimeout;

            if (Debug)
            {
                SystemLog.Debug($"{this} Constructed");
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the searcher; the socket itself is closed in ThreadStoppedCallback, which is
        /// registered with the thread.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Stop();
                }
                _disposed = true;
            }
        }

        ~MyUPnP()
        {
            if (!_disposed)
            {
                SystemLog.Error("GARTETRO.~MyUPnP: not disposed!");
            }
        }

        public Network Network
        {
            get
            {
                return _network;
            }
        }

        /// <summary>
        /// Returns false when already started; otherwise it only creates and starts the thread, so
        /// true does not mean the socket opened or the search was sent.
        /// </summary>
        public bool Start()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.Start");
            }
            
            bool success = false;
            if (!IsStarted())
            {
                success = StartThread();
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.Start: Ready, success = {success}");
            }
            return success;
        }

        public void Stop()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.Stop");
            }
            
            if (IsStarted())
            {
                StopThread();
            }
            
            if (Debug)
            {
                SystemLog.Debug($"{this}.Stop: Ready");
            }
        }

        /// <summary>
        /// Does nothing and returns false when not started; otherwise the old thread is stopped and
        /// disposed before a new one is made, which gives a fresh socket and resets the send
        /// counter to three.
        /// </summary>
        public bool Restart()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.Start");
            }

            bool success = false;
            if (IsStarted())
            {
                StopThread();

                success = StartThread();
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.Start: Ready, success = {success}");
            }
            return success;
        }

        /// <summary>
        /// Started means a thread object exists; it stays true after the thread asked to stop on a
        /// failed open or send, until Stop or Restart clears it.
        /// </summary>
        public bool IsStarted()
        {
            return IsThreadStarted();
        }

        public override string ToString()
        {
            return $"UPnP( {_localIPAddress} )";
        }

        private bool StartThread()
        {
            bool success = false;

            if (Debug)
            {
                SystemLog.Debug($"{this}.StartThread");
            }

            _thread = new MyThread("MyUPnP", ThreadStartedCallback, ThreadIdleCallback, null, ThreadStoppedCallback, -1);
            _thread.Start();

            success = true;
            
            if (Debug)
            {
                SystemLog.Debug($"{this}.StartThread: Ready, success = {success}");
            }
            return success;
        }

        private void StopThread()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.StopThread");
            }
            
            // Once _thread is null, IsStarted is false, and Send and Receive called from late
            // completions do nothing, which ends the chain.
            _thread.Stop(100);

            _thread.Dispose();
            _thread = null;

            if (Debug)
            {
                SystemLog.Debug($"{this}.StopThread: Ready");
            }
        }

        private bool IsThreadStarted()
        {
            return (_thread != null);
        }

        /// <summary>
        /// Opens the socket and sends the first M-SEARCH on the searcher's thread; the rest of the
        /// send and receive chain continues in the socket completion handlers. On failure the
        /// socket is closed later in ThreadStoppedCallback.
        /// </summary>
        private void ThreadStartedCallback(MyThread thread)
        {
            bool success = false;

            if (Debug)
            {
                SystemLog.Debug($"{this}.ThreadStartedCallback");
            }

            if (OpenSocket() &&
                Send())
            {
                success = true;
            }
            else
            {
                // stop and dispose the thread (cannot dispose yourself)
                try
                {
                    thread.StopRequest();
                }
                catch (Exception)
                {
                }
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.ThreadStartedCallback: Ready, success = {success}");
            }
        }

        /// <summary>
        /// No work is done here; completions run on other threads while this loop keeps the thread
        /// alive.
        /// </summary>
        private void ThreadIdleCallback(MyThread thread)
        {
            // do sleep, otherwise log is flooded with exceptions
            System.Threading.Thread.Sleep(50);
        }

        /// <summary>
        /// Closing the socket makes any pending send or receive complete with OperationAborted,
        /// which the handlers treat as a quiet end of the chain.
        /// </summary>
        private void ThreadStoppedCallback(MyThread thread)
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.ThreadStoppedCallback");
            }
            
            CloseSocket();
            
            if (Debug)
            {
                SystemLog.Debug($"{this}.ThreadStoppedCallback: Ready");            
            }
        }

        /// <summary>
        /// Creates an IPv4 UDP socket bound to this adapter's address and a system-chosen port, so
        /// replies sent to that address and port arrive here; a multicast TTL of 4 limits how many
        /// router hops the search travels. On a bind or option failure CloseSocket sets _socket to
        /// null, which makes the result false. On success the send counter is reset to three.
        /// </summary>
        private bool OpenSocket()
        {
            bool success = false;

            if (Debug)
            {
                SystemLog.Debug($"{this}.OpenSocket");
            }

            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            
            try
            {
                // bind
                _socket.Bind(_localEndPoint);
                _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, MulticastTTL);
            }
            catch (Exception ex)
            {
                CloseSocket();

                if (Debug)
                {
                    SystemLog.Debug($"{this}.OpenSocket: Could not bind socket: {ex.Message}");
                }
            }


            if (_socket != null)
            {
                _sendCount = SendCount; 
                success = true;
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.OpenSocket: Ready, success = {success}");
            }
            return success;
        }

        /// <summary>
        /// Each step swallows its own exception, so a call with _socket already null, as after a
        /// failed open, just leaves _socket null.
        /// </summary>
        private void CloseSocket()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.CloseSocket");
            }
            
            try
            {
                _socket.Close();
            }
            catch (Exception)
            {
            }
            try
            {
                _socket.Dispose();
            }
            catch (Exception)
            {
            }
            _socket = null;
            
            if (Debug)
            {
                SystemLog.Debug($"{this}.CloseSocket: Ready");
            }
        }

        private bool Send()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.Send");
            }
            
            bool success = false;            

            if (IsStarted())
            {
                SocketAsyncEventArgs sendArgs = null;

                try
                {
                    string searchRequest = string.Format(SearchRequest, MulticastIP, MulticastPort, _searchTimeOut, _deviceType);
                    
                    // encode into UTF-8 format
                    byte[] sendBytes = Encoding.UTF8.GetBytes(searchRequest);
                
                    // Sizes the send buffer to exactly one request datagram.
                    _socket.SendBufferSize = sendBytes.Length;
                
                    sendArgs = new SocketAsyncEventArgs();
                    sendArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(MulticastIP), MulticastPort);
                    sendArgs.SetBuffer(sendBytes, 0, sendBytes.Length);
                    sendArgs.Completed += SocketSendCompleted;
            
                    bool async = _socket.SendToAsync(sendArgs);
                    if (async)
                    {
                        // --> calls: SocketSendCompleted
                        if (Debug)
                        {
                            SystemLog.Debug($"{this}.Send: SendToAsync operation pending");
                        }
                    }
                    else
                    {
                        // --> calls: SocketSendCompleted
                        if (Debug)
                        {
                            SystemLog.Debug($"{this}.Send: SendToAsync operation completed synchronously");
                        }
                        // A synchronous completion raises no Completed event, so the handler is
                        // called directly; this recursion is at most three sends deep because the
                        // counter ends it.
                        SocketSendCompleted(null, sendArgs);
                    }
                    
                    success = true;
                }
                catch (Exception ex)
                {
                    SystemLog.Error($"{this}.Send: Exception: {ex.Message}");
                    
                    try
                    {
                        // sendArgs is still null if the exception came before it was created; the
                        // empty catch covers that.
                        sendArgs.Dispose();
                    }
                    catch
                    {
                    }
                    sendArgs = null;

                    // stop and dispose the thread (cannot dispose yourself)
                    try
                    {
                        _thread.StopRequest();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.Send: Ready, success = {success}");
            }
            return success;
        }

        /// <summary>
        /// Posts one receive for a datagram of up to MaxResultSize bytes from any sender; the
        /// completion handler posts the next one, so there is one receive at a time while started.
        /// </summary>
        private bool Receive()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.Receive");
            }

            bool success = false;

            if (IsStarted())
            {
                SocketAsyncEventArgs receiveArgs = null;

                try
                {
                    receiveArgs = new SocketAsyncEventArgs();
                    // Wildcard endpoint; the completed receive fills in the replying sender's
                    // address.
                    receiveArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);

                    _socket.ReceiveBufferSize = MaxResultSize;
                    byte[] receiveBytes = new byte[MaxResultSize];
                    receiveArgs.SetBuffer(receiveBytes, 0, MaxResultSize);

                    receiveArgs.Completed += SocketReceiveCompleted;

                    bool async = _socket.ReceiveFromAsync(receiveArgs); 
                    if (async)
                    {
                        // --> calls: SocketReceiveCompleted
                        if (Debug)
                        {
                            SystemLog.Debug($"{this}.Send: ReceiveFromAsync operation pending");
                        }
                    }
                    else
                    {
                        // --> calls: SocketReceiveCompleted
                        if (Debug)
                        {
                            SystemLog.Debug($"{this}.Send: ReceiveFromAsync operation completed synchronously");
                        }
                        // As with the send: a synchronous completion raises no event, so the
                        // handler must be started here or listening stops. It runs on a
                        // thread-pool thread, so receives that keep completing do not nest.
                        SocketAsyncEventArgs completedArgs = receiveArgs;
                        ThreadPool.QueueUserWorkItem(state => SocketReceiveCompleted(null, completedArgs));
                    }

                    success = true;
                }
                catch (Exception ex)
                {
                    SystemLog.Error($"{this}.Receive: Exception: {ex.Message}");
                    
                    try
                    {
                        receiveArgs.Dispose();
                    }
                    catch
                    {
                    }
                    receiveArgs = null;

                    // stop and dispose the thread (cannot dispose yourself)
                    try
                    {
                        _thread.StopRequest();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.Receive: Ready, success = {success}");
            }
            return success;
        }

        /// <summary>
        /// Counts down the sends: with _sendCount reset to 3, completions take it to 2 and 1, each
        /// starting another Send, and at 0 the searcher switches to Receive, so three datagrams go
        /// out before listening starts. An aborted send ends the chain quietly; any other error
        /// logs an error and posts no receive.
        /// </summary>
        private void SocketSendCompleted(object sender, SocketAsyncEventArgs e)
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.SocketSendCompleted");
            }

            // Each args object is used once and disposed here, whichever branch runs.
            using (e)
            {
                if (e.SocketError == SocketError.Success)
                {
                    // check number of sends
                    if (--_sendCount > 0)
                    {
                        // send datagram one more time
                        Send();
                    }
                    else
                    {
                        // start receiving
                        Receive();
                    }
                }
                else if (e.SocketError == SocketError.OperationAborted)
                {
                    if (Debug)
                    {
                        SystemLog.Debug($"{this}: Aborted");
                    }
                }
                else
                {
                    SystemLog.Error($"{this}.SocketSendCompleted: Failed: SocketError={e.SocketError}");
                }
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.SocketSendCompleted: Ready");
            }
        }

        /// <summary>
        /// Decodes exactly BytesTransferred bytes as UTF-8 and forwards replies starting with
        /// HTTP/1.1 200 OK, compared without regard to case. Another receive is posted after every
        /// successful one, valid reply or not; only an aborted or failed receive ends listening.
        /// </summary>
        private void SocketReceiveCompleted(object sender, SocketAsyncEventArgs e)
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.SocketReceiveCompleted");
            }

            using (e)
            {
                // check result
                if (e.SocketError == SocketError.Success)
                {
                    string response = Encoding.UTF8.GetString(e.Buffer, 0, e.BytesTransferred);

                    // check the response
                    // eg. HTTP/1.1 200 OK
                    if (response.StartsWith("HTTP/1.1 200 OK", StringComparison.InvariantCultureIgnoreCase))
                    {
                        DeviceDetected(response);
                    }
                    else
                    {
                        SystemLog.Error($"{this}.SocketReceiveCompleted: received invalid response {response}");
                    }

                    // start receiving again
                    Receive();
                }
                else if (e.SocketError == SocketError.OperationAborted)
                {
                    if (Debug)
                    {
                        SystemLog.Debug($"{this}: Aborted");
                    }
                }
                else
                {
                    SystemLog.Error($"{this}.SocketReceiveCompleted: Failed: SocketError={e.SocketError}");
                }
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.SocketReceiveCompleted: Ready");
            }
        }

        private void DeviceDetected(string response)
        {
            string locationUrl = null;
            StringList stringList = new StringList(response);
            foreach (string line in stringList.Lines)
            {
                if (line.StartsWith("ST: "))
                {
                    if (line.Contains("upnp:rootdevice"))
                    {
                        continue;
                    }

                    break;
                }
                else if (line.StartsWith("Location: "))
                {
                    locationUrl = line.Substring("Location: ".Length).Trim();
                    break;
                }
            }

            if (!string.IsNullOrEmpty(locationUrl))
            {
                // Hands the URL to the Manager thread; nothing is fetched on this completion
                // thread.
                Manager.DeviceDetected(this, locationUrl);
            }
        }

    }
}
