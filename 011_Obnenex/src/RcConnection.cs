/*
 * Accepts and opens TCP connections for the RcConnections base, and maps service names to decoders
 * for commands and responses. RcServer runs a listener thread that polls for pending clients,
 * filters them in CanAcceptConnection, and wraps each accepted socket in a connection built by the
 * factory. RcClient connects out either blocking (Start) or through StartAsync, whose returned
 * handle the caller polls with CheckFinished. Both call base.Start before opening a socket and
 * undo it with base.Stop if the socket step fails; each new connection is added with AddConnection
 * before it is started. ServiceManager keeps a single static instance whose service table is
 * guarded by one mutex.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Threading;
using System.Net;
using System.Xml.Schema;

namespace Obnenex
{
    /// <summary>
    /// Server side: owns a TcpListener and a table of resources that stays alive while the listener
    /// runs and is released on Stop.
    /// </summary>
    public class RcServer : RcConnections
    {
        readonly IPAddress _localaddr;
        readonly int _port;
        readonly RcConnectionFactory _connectionFactory;
        public override string ToString()
        {
            return ThisString;
        }
        string ThisString
        {
            get { return string.Format("RcServer( {0}, {1} )", _localaddr, _port); }
        }
        public IPAddress Localaddr
        {
            get { return _localaddr; }
        }
        public int Port
        {
            get { return _port; }
        }
        /// <summary>
        /// The limit only applies when the value is 0 or more, so any negative value means no
        /// limit. A value of 0 rejects every client.
        /// </summary>
        int _maxServerConnectionsCount = -1; // -1 : unlimited
        public int MaxServerConnectionsCount
        {
            get { return _maxServerConnectionsCount;
            }
            set { _maxServerConnectionsCount = value; }
        }
        bool _remoteServerConnectionsAllowed = true;
        public bool RemoteServerConnectionsAllowed
        {
            get { return _remoteServerConnectionsAllowed;
            }
            set { _remoteServerConnectionsAllowed = value; }
        }
        public RcServer(IPAddress localAddr, int port, RcConnectionFactory connectionFactory, Log log = null)
            : base(log)
        {
            _localaddr = localAddr;
            _port = port;
            _connectionFactory = connectionFactory;
        }
        public RcServer(IPAddress localAddr, int port, RcConnectionFactory connectionFactory, User.Manager userManager, Log log = null)
            : base(userManager, log)
        {
            _localaddr = localAddr;
            _port = port;
            _connectionFactory = connectionFactory;
        }
        bool _disposed = false;
        /// <summary>
        /// On explicit disposal the server stops listening and frees its resources before the base
        /// class is disposed. The _disposed flag keeps a second call from disposing the resource
        /// manager again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Stop();
                    try { _resourceManager.Dispose(); }
                    catch { }
                    _resourceManager = null;
                }
                _disposed = true;
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The finalizer calls StopThis directly instead of the virtual Stop, so an override in a
        /// subclass is not run during finalization.
        /// </summary>
        ~RcServer()
        {
            if (!_disposed)
            {
                SystemLog.Warning(string.Format("Obnenex.~RcServer: not disposed!"), false);
                StopThis();
                try { _resourceManager.Dispose(); }
                catch { }
                _resourceManager = null;
            }
        }
        TcpListener _tcpListener = null;
        MyThread _listenerThread = null;
        /// <summary>
        /// Returns false if the server is already started, if base.Start refuses, or if the
        /// listener or its thread fails to start. In the last case _tcpListener is cleared so
        /// IsStarted reports false, and the base start is rolled back.
        /// </summary>
        public override bool Start()
        {
            bool retVal = false;
            if (!IsStarted())
            {
                if (base.Start())
                {
                    try
                    {
                        _tcpListener = new TcpListener(_localaddr, _port);
                        _tcpListener.Start();
                        // ListenerThread handles at most one pending client per call and sleeps
                        // 100 ms when no client is waiting.
                        _listenerThread = new MyThread("RcServer.Listener", null, ListenerThread, null, null, -1);
                        _listenerThread.Start();
                        retVal = true;
                    }
                    catch (Exception e)
                    {
                        SystemLog.Error(string.Format("{0}.Start: Exception: {1}", this, e.Message), false);
                        _tcpListener = null;
                        base.Stop();
                    }
                }
            }
            else
            {
                SystemLog.Error(string.Format("{0}.Start: already started", this), false);
            }
            return retVal;
        }
        public override void Stop()
        {
            StopThis();
        }
        /// <summary>
        /// Registered resources are released first. The listener thread is stopped before the
        /// listener itself, so the thread does not use _tcpListener after it is set to null. Each
        /// step has its own try, so one failure does not skip the steps after it.
        /// </summary>
        void StopThis()
        {
            if (IsStarted())
            {
                try { _resourceManager.DisposeResources(); }
                catch (Exception) { }
                try { _listenerThread.Stop(-1); }
                catch (Exception) { }
                try { _listenerThread.Dispose(); }
                catch (Exception) { }
                _listenerThread = null;
                try { _tcpListener.Stop(); }
                catch (Exception) { }
                _tcpListener = null;
                base.Stop();
            }
        }
        /// <summary>
        /// Being started is defined only by the listener reference, which Start sets and StopThis
        /// clears.
        /// </summary>
        public bool IsStarted()
        {
            return _tcpListener != null;
        }
        /// <summary>
        /// Calling Pending first keeps AcceptTcpClient from blocking, so the thread can stop
        /// without waiting for a client to arrive. A client that fails CanAcceptConnection is
        /// closed at once and never reaches the factory.
        /// </summary>
        void ListenerThread(MyThread thread)
        {
            if (_tcpListener.Pending())
            {
                TcpClient tcpClient = _tcpListener.AcceptTcpClient();
                if (CanAcceptConnection(tcpClient))
                {
                    RcConnection rcConnection = _connectionFactory.NewConnection(this, tcpClient);
                    AddConnection(rcConnection);
                    rcConnection.Start();
                }
                else { tcpClient.Close(); }
            }
            else { Thread.Sleep(100); }
        }
        /// <summary>
        /// Subclasses can override this to add their own checks. With a maximum of 2 and 2 open
        /// connections, 2 &lt; 2 is false, so the client is refused. When remote clients are not
        /// allowed, an endpoint that is not an IPEndPoint is also refused.
        /// </summary>
        protected virtual bool CanAcceptConnection(TcpClient tcpClient)
        {
            if (_maxServerConnectionsCount >= 0)
            {
                if (!(GetConnectionCount() < _maxServerConnectionsCount)) { return false; }
            }
            if (!_remoteServerConnectionsAllowed)
            {
                if (tcpClient.Client.RemoteEndPoint is IPEndPoint)
                {
                    if (_localaddr.ToString() != ((IPEndPoint)tcpClient.Client.RemoteEndPoint).Address.ToString()) { return false; }
                }
                else { return false; }
            }
            return true;
        }
        /// <summary>
        /// Resources are stored under integer handles. The table is cleared by StopThis and
        /// disposed with the server.
        /// </summary>
        ResourceManager _resourceManager = new ResourceManager(1, int.MaxValue);
        public int RegisterResource(Resource resource)
        {
            return _resourceManager.Register(resource);
        }
        /// <summary>
        /// Any exception from the manager is swallowed, so an unknown handle is ignored silently.
        /// </summary>
        public void UnregisterResource(int handle)
        {
            try { _resourceManager.Unregister(handle); }
            catch (Exception) { }
        }
        public Resource FindResource(int handle)
        {
            return _resourceManager.Find(handle);
        }
    }
    /// <summary>
    /// Client side: each successful start adds one outgoing connection to the base collection.
    /// </summary>
    public class RcClient : RcConnections
    {
        string _hostname;
        int _port;
        RcConnectionFactory _connectionFactory;
        public override string ToString()
        {
            return ThisString;
        }
        string ThisString
        {
            get { return string.Format("RcClient( {0}, {1} )", _hostname, _port ); }
        }
        public string Hostname
        {
            get { return _hostname; }
        }
        /// <summary>
        /// Compares case-insensitively by lowering both strings. A null argument throws.
        /// </summary>
        public bool HasHostname(string hostname)
        {
            return _hostname.ToLower() == hostname.ToLower();
        }
        public int Port
        {
            get { return _port; }
        }
        public bool HasPort(int port)
        {
            return _port == port;
        }
        public RcClient(string hostname, int port, RcConnectionFactory connectionFactory, Log log = null)
            : base( log )
        {
            _hostname = hostname;
            _port = port;
            _connectionFactory = connectionFactory;
        }
        /// <summary>
        /// Blocks until the connection succeeds or fails. If connecting, the factory or starting
        /// the connection throws, the base start is rolled back and the socket is closed, and the
        /// method returns false.
        /// </summary>
        public override bool Start()
        {
            bool retVal = false;
            if (base.Start())
            {
                TcpClient tcpClient = new TcpClient();
                try
                {
                    tcpClient.Connect(_hostname, _port);
                    RcConnection rcConnection = _connectionFactory.NewConnection(this, tcpClient);
                    AddConnection(rcConnection);
                    rcConnection.Start();
                    retVal = true;
                }
                catch { base.Stop(); try { tcpClient.Close(); } catch { } }
            }
            return retVal;
        }
        /// <summary>
        /// Tracks one non-blocking connect started by StartAsync and finishes it on the client's
        /// behalf once the task has ended.
        /// </summary>
        public class StartAsyncTask
        {
            RcClient _client;
            TcpClient _tcpClient;
            System.Threading.Tasks.Task _task;
            public StartAsyncTask(RcClient client, TcpClient tcpClient, System.Threading.Tasks.Task task)
            {
                _client = client;
                _tcpClient = tcpClient;
                _task = task;
            }
            /// <summary>
            /// Returns false, with success set to false, while the task is still pending. When the
            /// task ends, the client is told whether it succeeded, which either adds a connection
            /// or stops the base, and the method returns true. Canceled and Faulted both count as
            /// failure.
            /// </summary>
            public bool CheckFinished(out bool success)
            {
                switch (_task.Status)
                {
                    case TaskStatus.Created:
                    case TaskStatus.WaitingForActivation:
                    case TaskStatus.WaitingToRun:
                    case TaskStatus.Running:
                    case TaskStatus.WaitingForChildrenToComplete:
                        break;
                    case TaskStatus.RanToCompletion:
                        success = true;
                        _client.StartAsyncCompleted(_tcpClient, success);
                        return true;
                    case TaskStatus.Canceled:
                    case TaskStatus.Faulted:
                        success = false;
                        _client.StartAsyncCompleted(_tcpClient, success);
                        return true;
                    default:
                        break;
                }
                success = false;
                return false;
            }
            /// <summary>
            /// Closes the socket and reports failure, so the client's base start is rolled back
            /// through StartAsyncCompleted.
            /// </summary>
            public void Abort()
            {
                try { _tcpClient.Close(); }
                catch { }
                _tcpClient = null;
                try { _client.StartAsyncCompleted(_tcpClient, false); }
                catch { }
            }
        }
        /// <summary>
        /// Returns null if base.Start refuses or if ConnectAsync throws or returns no task; in the
        /// last two cases the base is stopped first. Otherwise the caller has to poll the returned
        /// handle, because nothing else finishes the connect.
        /// </summary>
        public StartAsyncTask StartAsync()
        {
            StartAsyncTask retVal = null;
            if (base.Start())
            {
                TcpClient tcpClient = new TcpClient();
                try
                {
                    System.Threading.Tasks.Task task = tcpClient.ConnectAsync(_hostname, _port);
                    if (task != null) { retVal = new StartAsyncTask(this, tcpClient, task); }
                    else { base.Stop(); }
                }
                catch (Exception) { base.Stop(); }
            }
            return retVal;
        }
        /// <summary>
        /// Called only from StartAsyncTask. On success the connected socket goes to the factory,
        /// exactly as in the blocking Start.
        /// </summary>
        void StartAsyncCompleted(TcpClient tcpClient, bool success)
        {
            if (success)
            {
                RcConnection rcConnection = _connectionFactory.NewConnection(this, tcpClient);
                AddConnection(rcConnection);
                rcConnection.Start();
            }
            else { base.Stop(); }
        }
    }
    /// <summary>
    /// Binds a service name to its pair of decoding delegates. The delegates are called as given,
    /// with no checks added here.
    /// </summary>
    public class Service
    {
        string _name;
        DecodeCommand _decodeCommand;
        DecodeResponse _decodeResponse;
        public Service(string name, DecodeCommand decodeCommand, DecodeResponse decodeResponse)
        {
            _name = name;
            _decodeCommand = decodeCommand;
            _decodeResponse = decodeResponse;
        }
        public string Name
        {
            get { return _name; }
        }
        public Command DecodeCommand(MyXmlNode commandNode, string function)
        {
            return _decodeCommand(commandNode, function);
        }
        public Response DecodeResponse(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog)
        {
            return _decodeResponse(responseNode, function, errorCode, errorMessage, responseLog);
        }
    }
    /// <summary>
    /// Process-wide registry of services. The constructor is private, so all use goes through the
    /// static methods. Each static method forwards to the underscore-prefixed method of the same
    /// name on TheOne, which does the work while holding the mutex.
    /// </summary>
    public class ServiceManager : IDisposable
    {
        Dictionary<string, Service> _services = new Dictionary<string, Service>();
        Mutex _servicesMutex = new Mutex();
        bool _disposed = false;
        ServiceManager()
        {
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    try { _servicesMutex.Dispose(); }
                    catch (Exception) { }
                    _servicesMutex = null;
                }
                _disposed = true;
            }
        }
        ~ServiceManager()
        {
            if (!_disposed)
            {
                SystemLog.Error(string.Format("Obnenex.~ServiceManager: not disposed!"), false);
            }
        }
        static ServiceManager TheOne = new ServiceManager();
        public static bool RegisterService( string name, DecodeCommand decodeCommand, DecodeResponse decodeResponse )
        {
            return TheOne._RegisterService( name, decodeCommand, decodeResponse );
        }
        public bool _RegisterService( string name, DecodeCommand decodeCommand, DecodeResponse decodeResponse )
        {
            return _RegisterService( new Service( name, decodeCommand, decodeResponse ) );
        }
        public static bool RegisterService(Service service)
        {
            return TheOne._RegisterService(service);
        }
        /// <summary>
        /// A second service registered under the same name replaces the first one. The mutex is
        /// released whether or not the assignment throws.
        /// </summary>
        public bool _RegisterService(Service service)
        {
            bool retVal = false;
            _servicesMutex.WaitOne();
            try
            {
                _services[service.Name] = service;
                retVal = true;
            }
            catch (Exception) { }
            _servicesMutex.ReleaseMutex();
            return retVal;
        }
        public static void UnregisterService(Service service)
        {
            TheOne._UnregisterService(service);
        }
        public void _UnregisterService(Service service)
        {
            _UnregisterService(service.Name);
        }
        public static void UnregisterService( string name )
        {
            TheOne._UnregisterService( name );
        }
        /// <summary>
        /// Removing a name that is not registered is a no-op.
        /// </summary>
        public void _UnregisterService( string name )
        {
            _servicesMutex.WaitOne();
            try { _services.Remove(name); }
            catch (Exception) { }
            _servicesMutex.ReleaseMutex();
        }
        public static Command DecodeServiceCommand(MyXmlNode commandNode, string service, string function)
        {
            return TheOne._DecodeServiceCommand(commandNode, service, function);
        }
        /// <summary>
        /// The mutex is held while the decoder runs, so decodes for all services run one after
        /// another. An unknown service (KeyNotFoundException), a decoder that throws, and a decoder
        /// that returns null all end in the same fallback: a plain Command built from the service
        /// and function names.
        /// </summary>
        public Command _DecodeServiceCommand(MyXmlNode commandNode, string service, string function)
        {
            Command command = null;
            _servicesMutex.WaitOne();
            try
            {
                command = _services[service].DecodeCommand(commandNode, function);
            }
            catch (Exception) { }
            _servicesMutex.ReleaseMutex();
            if (command == null) { command = new Command(service, function); }
            return command;
        }
        public static Response DecodeServiceResponse(MyXmlNode responseNode, string service, string function, int errorCode, string errorMessage, Log responseLog)
        {
            return TheOne._DecodeServiceResponse(responseNode, service, function, errorCode, errorMessage, responseLog);
        }
        /// <summary>
        /// Follows the same locking and fallback rules as command decoding. The fallback Response
        /// keeps the given error code and message but carries no response log.
        /// </summary>
        public Response _DecodeServiceResponse(MyXmlNode responseNode, string service, string function, int errorCode, string errorMessage, Log responseLog)
        {
            Response response = null;
            _servicesMutex.WaitOne();
            try
            {
                response = _services[service].DecodeResponse(responseNode, function, errorCode, errorMessage, responseLog);
            }
            catch (Exception) { }
            _servicesMutex.ReleaseMutex();
            if (response == null) { response = new Response(service, function, errorCode, errorMessage, null); }
            return response;
        }

    }
}
