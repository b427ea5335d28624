using System;
using System.Net;

namespace MxSocket
{
    /// <summary>
    /// The working part of the started Adapters of one network (see Adapter). With ConnectionType
    /// None or Server it owns the Server (the UDP socket, and in Server mode the RC server), with
    /// Client it owns the Client (the RC connection to another instance). A thread hands the RC
    /// messages that arrive at the RC server or client to their handlers. The settings are read
    /// from the owning Adapter, the one that started it.
    /// </summary>
    public class Connection : IDisposable
    {
    #region === (constants) ===============================================================

        /// <summary>
        /// At most this many RC messages are handled per pass of the RC thread, which then sleeps
        /// RcThreadSleepMilliseconds.
        /// </summary>
        public const int RcMessagesPerPass = 100;
        public const int RcThreadSleepMilliseconds = 10;

    #endregion


    #region === (static properties) =======================================================

        private static bool Debug { get { return (Adapter.Debug && Adapter.DebugConnection); } }
        private static bool DebugSendPdu { get { return (Adapter.Debug && Adapter.DebugConnectionSendPdu); } }
        private static bool DebugReceivedPdu { get { return (Adapter.Debug && Adapter.DebugConnectionReceivedPdu); } }

    #endregion


    #region === (constructor) =============================================================

        public Connection(Adapter owner)
        {
            this._owner = owner;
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

        ~Connection()
        {
            if (!this._disposed)
            {
                Obnenex.SystemLog.Error(string.Format("MxSocket.~Connection: not disposed!"), false);
            }
        }

    #endregion


    #region === (properties) ==============================================================

        public NetUtils.Network Network { get { return this._owner.Network; } }
        public Obnenex.Log Log { get { return this._owner.Log; } }

        public Adapter.ConnectionTypes ConnectionType { get { return this._owner.ConnectionType; } }

        /// <summary>
        /// The RC server runs only in Server mode.
        /// </summary>
        public bool RemoteControlServerEnabled
        {
            get { return (this._owner.ConnectionType == Adapter.ConnectionTypes.Server) && this._owner.RemoteControlServerEnabled; }
        }

        public int MaxServerConnectionsCount { get { return this._owner.MaxServerConnectionsCount; } }
        public bool RemoteServerConnectionsAllowed { get { return this._owner.RemoteServerConnectionsAllowed; } }
        public int ServerConnectionIdleTimeMilliseconds { get { return this._owner.ServerConnectionIdleTimeMilliseconds; } }

        /// <summary>
        /// Without an address set, the instance on this host is asked: its RC server listens on
        /// the same interface address.
        /// </summary>
        public IPAddress ClientConnectionServerAddress
        {
            get { return (this._owner.ClientConnectionServerAddress != null) ? this._owner.ClientConnectionServerAddress : this.Network.InterfaceAddress; }
        }

    #endregion


    #region === (data) ====================================================================

        private Adapter _owner;

        private Server _server = null;
        private Client _client = null;
        private Obnenex.MyThread _rcThread = null;

        private bool _disposed = false;

    #endregion


    #region === (util) ====================================================================

        public override string ToString()
        {
            return string.Format("MxSocket.Connection( {0}, {1} )", this.Network.InterfaceAddress, this.ConnectionType);
        }

    #endregion


    #region === Start / Stop ==============================================================

        /// <summary>
        /// Returns null on success, else the error; a failed start leaves nothing open.
        /// </summary>
        public Obnenex.Error Start()
        {
            bool bDebug = Debug;
            string me = bDebug ? string.Format("{0}.Start", this) : string.Empty;
            if (bDebug) Obnenex.Log.Debug(this.Log, me);

            if (this.IsStarted())
            {
                return new Obnenex.Error(Obnenex.Error.Codes.ProgrammingError, string.Format("Already started"), null);
            }

            Obnenex.Error error;
            if (this.ConnectionType == Adapter.ConnectionTypes.Client)
            {
                Client client = new Client(this);
                error = client.Start();
                if (Obnenex.Error.IsError(error))
                {
                    client.Dispose();
                }
                else
                {
                    this._client = client;
                }
            }
            else
            {
                Server server = new Server(this);
                error = server.Start();
                if (Obnenex.Error.IsError(error))
                {
                    server.Dispose();
                }
                else
                {
                    this._server = server;
                }
            }

            if (Obnenex.Error.IsOK(error) && (this._client != null || this.RemoteControlServerEnabled))
            {
                this._rcThread = new Obnenex.MyThread("MxSocketRcMessages", null, this.RcThreadIdle, null, null, -1);
                this._rcThread.Start();
            }

            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0} ready: error = {1}", me, (error != null) ? error.GetMessageEx() : "null"));
            return error;
        }

        /// <summary>
        /// The RC thread is stopped first, so no RC message is handled while the server or client
        /// goes down. Does nothing when not started.
        /// </summary>
        public void Stop()
        {
            bool bDebug = Debug;
            string me = bDebug ? string.Format("{0}.Stop", this) : string.Empty;
            if (bDebug) Obnenex.Log.Debug(this.Log, me);

            if (this._rcThread != null)
            {
                try
                {
                    this._rcThread.Stop(-1);
                }
                catch (Exception)
                {
                }
                try
                {
                    this._rcThread.Dispose();
                }
                catch (Exception)
                {
                }
                this._rcThread = null;
            }

            if (this._server != null)
            {
                try
                {
                    this._server.Dispose();
                }
                catch (Exception)
                {
                }
                this._server = null;
            }

            if (this._client != null)
            {
                try
                {
                    this._client.Dispose();
                }
                catch (Exception)
                {
                }
                this._client = null;
            }

            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0} ready", me));
        }

        public bool IsStarted()
        {
            return (this._server != null) || (this._client != null);
        }

        private void RcThreadIdle(Obnenex.MyThread thread)
        {
            Server server = this._server;
            if (server != null)
            {
                server.HandleReceivedRcMessages(RcMessagesPerPass);
            }

            Client client = this._client;
            if (client != null)
            {
                client.HandleReceivedRcMessages(RcMessagesPerPass);
            }

            System.Threading.Thread.Sleep(RcThreadSleepMilliseconds);
        }

    #endregion


    #region === Send / Receive ============================================================

        /// <summary>
        /// Sends through the UDP socket, or in Client mode through the RC server of the other
        /// instance. Also called by RcSendPduMessage for the PDUs that RC clients send. Returns
        /// null when sent, else the error.
        /// </summary>
        public Obnenex.Error SendPdu(OutgoingPdu outgoingPdu)
        {
            bool bDebug = DebugSendPdu;
            string me = bDebug ? string.Format("{0}.SendPdu( {1} )", this, outgoingPdu) : string.Empty;
            if (bDebug) Obnenex.Log.Debug(this.Log, me);

            Obnenex.Error error;

            Server server = this._server;
            Client client = this._client;
            if (server != null)
            {
                error = server.SendPdu(outgoingPdu);
            }
            else if (client != null)
            {
                error = client.SendPdu(outgoingPdu);
            }
            else
            {
                error = new Obnenex.Error(Obnenex.Error.Codes.Failed, string.Format("Not started"), null);
            }

            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0} ready: error = {1}", me, (error != null) ? error.GetMessageEx() : "null"));
            return error;
        }

        /// <summary>
        /// Called for every Pdu received: by the Server's receiver thread, and in Client mode by
        /// RcReceivedPduMessage. In Server mode the Pdu also goes to every RC client.
        /// </summary>
        public void ReceivedPdu(IncomingPdu incomingPdu)
        {
            bool bDebug = DebugReceivedPdu;
            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}.ReceivedPdu( {1} )", this, incomingPdu));

            Server server = this._server;
            if (server != null)
            {
                server.DispatchReceivedPduOverRcClients(incomingPdu);
            }

            Adapter.OnReceivedPdu(this, incomingPdu);
        }

    #endregion
    }
}
