using System;
using System.Net;

namespace MxSocket
{
    /// <summary>
    /// The MX socket of one network, as the program uses it: Start opens it, SendPdu sends a Pdu
    /// to an address, and ReceivedPdu is raised for every Pdu received.
    /// ConnectionType None and Server open the UDP port (MxSocket_LocalPort) on the network's
    /// interface address; Server also starts the RC server (RcServer_LocalPort) through which other
    /// program instances, which cannot open the same UDP port, send and receive their PDUs. Client
    /// opens no UDP port: every Pdu goes through the RC server of such an instance at
    /// ClientConnectionServerAddress.
    /// The settings are read when Start runs, so they must be set before it.
    /// The port can be opened only once, so all the started Adapters of one network in this process
    /// (the MX detector's and the MX channel's) share one Connection: the first opens it, with its
    /// own settings, the last one stopped closes it, and every one of them raises ReceivedPdu for
    /// every Pdu received.
    /// </summary>
    public class Adapter : IDisposable
    {
    #region === (types) ===================================================================

        public enum ConnectionTypes
        {
            None,
            Client,
            Server
        }

    #endregion


    #region === (static data) =============================================================

        /// <summary>
        /// Debug flags. Each part logs only when Debug and its own flag are both set; they are
        /// read on every use, so a change takes effect at once.
        /// </summary>
        public static bool Debug = false;
        public static bool DebugConnection = false;
        public static bool DebugConnectionSendPdu = false;
        public static bool DebugConnectionReceivedPdu = false;
        public static bool DebugServer = false;
        public static bool DebugServerSendPdu = false;
        public static bool DebugServerRcMessages = false;
        public static bool DebugClient = false;
        public static bool DebugClientSendPdu = false;
        public static bool DebugClientRcMessages = false;

        /// <summary>
        /// The started Adapters, replaced as a whole under StartedAdaptersLock, so that the receiver
        /// threads read it without a lock (a Stop holding the lock waits for those threads).
        /// </summary>
        private static volatile Adapter[] StartedAdapters = new Adapter[0];
        private static readonly object StartedAdaptersLock = new object();

    #endregion


    #region === (constructor) =============================================================

        public Adapter(NetUtils.Network network, Obnenex.Log log = null)
        {
            this._network = network;
            this._log = log;
        }

    #endregion


    #region === IDisposable ===============================================================

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    this.Stop();
                }
                this._disposed = true;
            }
        }

        /// <summary>
        /// Only logs a missing Dispose.
        /// </summary>
        ~Adapter()
        {
            if (!this._disposed)
            {
                Obnenex.SystemLog.Error(string.Format("MxSocket.~Adapter: not disposed!"), false);
            }
        }

    #endregion


    #region === (properties) ==============================================================

        public NetUtils.Network Network { get { return this._network; } }
        public Obnenex.Log Log { get { return this._log; } }

        public ConnectionTypes ConnectionType
        {
            get { return this._connectionType; }
            set { this._connectionType = value; }
        }

        /// <summary>
        /// Used only with ConnectionType Server.
        /// </summary>
        public bool RemoteControlServerEnabled
        {
            get { return this._remoteControlServerEnabled; }
            set { this._remoteControlServerEnabled = value; }
        }

        /// <summary>
        /// When false, the RC server accepts only connections from this host's own address on the
        /// network. Used only with ConnectionType Server.
        /// </summary>
        public bool RemoteServerConnectionsAllowed
        {
            get { return this._remoteServerConnectionsAllowed; }
            set { this._remoteServerConnectionsAllowed = value; }
        }

        /// <summary>
        /// A negative value means no limit. Used only with ConnectionType Server.
        /// </summary>
        public int MaxServerConnectionsCount
        {
            get { return this._maxServerConnectionsCount; }
            set { this._maxServerConnectionsCount = value; }
        }

        /// <summary>
        /// A negative value means no limit. Used only with ConnectionType Server.
        /// </summary>
        public int ServerConnectionIdleTimeMilliseconds
        {
            get { return this._serverConnectionIdleTimeMilliseconds; }
            set { this._serverConnectionIdleTimeMilliseconds = value; }
        }

        /// <summary>
        /// The address of the instance whose RC server relays the PDUs. Null means the network's
        /// own interface address, that is an instance on this host. Used only with ConnectionType
        /// Client.
        /// </summary>
        public IPAddress ClientConnectionServerAddress
        {
            get { return this._clientConnectionServerAddress; }
            set { this._clientConnectionServerAddress = value; }
        }

    #endregion


    #region === (data) ====================================================================

        private NetUtils.Network _network;
        private Obnenex.Log _log;

        private ConnectionTypes _connectionType = ConnectionTypes.None;
        private bool _remoteControlServerEnabled = true;
        private bool _remoteServerConnectionsAllowed = false;
        private int _maxServerConnectionsCount = 10;
        private int _serverConnectionIdleTimeMilliseconds = 180000;
        private IPAddress _clientConnectionServerAddress = null;

        private Connection _connection = null;

        private bool _disposed = false;

    #endregion


    #region === (util) ====================================================================

        public override string ToString()
        {
            return string.Format("MxSocket.Adapter( {0}, {1} )", (this._network != null) ? this._network.InterfaceAddress : null, this._connectionType);
        }

    #endregion


    #region === Start / Stop ==============================================================

        /// <summary>
        /// Returns false when already started or when the connection cannot start (for example
        /// when the UDP port is taken, or no RC server answers in Client mode); the reason is
        /// logged.
        /// </summary>
        public bool Start()
        {
            if (this.IsStarted())
            {
                Obnenex.Log.Warning(this._log, string.Format("{0}.Start: already started", this));
                return false;
            }

            lock (StartedAdaptersLock)
            {
                Adapter started = Array.Find(StartedAdapters, x => x._network.HasInterfaceAddress(this._network.InterfaceAddress));
                Connection connection = (started != null) ? started._connection : new Connection(this);
                if (started == null)
                {
                    Obnenex.Error error = connection.Start();
                    if (Obnenex.Error.IsError(error))
                    {
                        Obnenex.Log.Error(this._log, string.Format("{0}.Start: {1}", this, error.GetMessageEx()));
                        connection.Dispose();
                        return false;
                    }
                }

                this._connection = connection;
                StartedAdapters = new System.Collections.Generic.List<Adapter>(StartedAdapters) { this }.ToArray();
                return true;
            }
        }

        /// <summary>
        /// Does nothing when not started.
        /// </summary>
        public void Stop()
        {
            lock (StartedAdaptersLock)
            {
                Connection connection = this._connection;
                StartedAdapters = Array.FindAll(StartedAdapters, x => x != this);
                this._connection = null;
                // The connection stays open while another Adapter shares it.
                if (connection != null && !Array.Exists(StartedAdapters, x => x._connection == connection))
                {
                    try
                    {
                        connection.Stop();
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        connection.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public bool IsStarted()
        {
            return (this._connection != null);
        }

    #endregion


    #region === Send / Receive ============================================================

        /// <summary>
        /// Raised on the thread that received the Pdu: the socket's receiver thread, or in Client
        /// mode the thread that handles the RC messages.
        /// </summary>
        public event ReceivedPduEventHandler ReceivedPdu;

        /// <summary>
        /// Returns null when sent, else the error.
        /// </summary>
        public Obnenex.Error SendPdu(Pdu pdu, IPAddress remoteIPAddress)
        {
            Connection connection = this._connection;
            if (connection == null)
            {
                return new Obnenex.Error(Obnenex.Error.Codes.Failed, string.Format("{0}.SendPdu: not started", this), null);
            }
            return connection.SendPdu(new OutgoingPdu(pdu, remoteIPAddress));
        }

        /// <summary>
        /// Called by the connection for every Pdu received; raised on every Adapter sharing it. A
        /// handler's exception goes no further, so it cannot end the receiving of the others.
        /// </summary>
        internal static void OnReceivedPdu(Connection connection, IncomingPdu incomingPdu)
        {
            foreach (Adapter adapter in StartedAdapters)
            {
                ReceivedPduEventHandler handler = adapter.ReceivedPdu;
                if (adapter._connection == connection && handler != null)
                {
                    try
                    {
                        handler(adapter, new ReceivedPduEventArgs(incomingPdu.Pdu, incomingPdu.From));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

    #endregion
    }
}
