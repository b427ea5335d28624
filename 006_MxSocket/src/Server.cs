/*
 * Runs the network side of a Connection: a UDP socket bound to the network's interface address on
 * the MX port sends PDUs and receives them on a thread of its own. Each decoded PDU from another
 * address goes to the owner as an IncomingPdu, and on Unix extra sockets also read the broadcasts
 * on that port. When the owner enables it, an RC server is started as well, whose messages the
 * owner drains by calling HandleReceivedRcMessages and to which received PDUs can be passed on.
 * Start opens the MX socket and then the RC server, and Stop undoes this in reverse order. A
 * non-null MX socket is what counts as started.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace MxSocket
{
    public class Server : IDisposable
    {
    #region === (constants) ============================================================

        /// <summary>
        /// These are mutable statics shared by every Server. A change only affects sockets opened
        /// and sends made afterwards. They start at the Default_ constants and can be set back to
        /// them.
        /// </summary>
        public static int MxSocket_LocalPort = Default_MxSocket_LocalPort;
        public static int MxSocket_RemotePort = Default_MxSocket_RemotePort;
        public static int RcServer_LocalPort = Default_RcServer_LocalPort;
        public const int Default_MxSocket_LocalPort = 8655;
        public const int Default_MxSocket_RemotePort = 8655;
        /// <summary>
        /// RcServer_LocalPort is the port of the RC server, and ToString shows it.
        /// </summary>
        public const int Default_RcServer_LocalPort = 8654;

    #endregion


    #region === (static properties) ==========================================================

        /// <summary>
        /// Each debug flag needs both the global switch and its own switch; methods read it once
        /// into bDebug so one call logs consistently.
        /// </summary>
        private static bool Debug { get { return (Adapter.Debug && Adapter.DebugServer); } }
        private static bool DebugSendPdu { get { return (Adapter.Debug && Adapter.DebugServerSendPdu); } }
        private static bool DebugServerRcMessages { get { return (Adapter.Debug && Adapter.DebugServerRcMessages); } }

    #endregion

        
    #region === (constructor) ==========================================================

        /// <summary>
        /// The owner supplies the network, the log and the RC settings; the properties below read
        /// them from it on every access.
        /// </summary>
        public Server(Connection owner)
        {
            this._owner = owner;
        }

    #endregion

        
    #region === IDisposable ============================================================

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeated calls do nothing; only the disposing path stops the server.
        /// </summary>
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
        /// Only logs when Dispose was never called; it closes no socket or thread itself.
        /// </summary>
        ~Server()
        {
            if (!this._disposed)
            {
                Obnenex.SystemLog.Error(string.Format("MxSocket.~Server: not disposed!"), false);
            }
        }

        #endregion


        #region === infoObject ===================================================================

        /// <summary>
        /// Pass-through values from the owner; StartRcServer reads the RC values once, at start.
        /// </summary>
        public NetUtils.Network         Network         { get { return this._owner.Network; } }
        public Obnenex.Log               Log             { get { return this._owner.Log; } }

        public bool
            RemoteControlServerEnabled                  { get { return this._owner.RemoteControlServerEnabled; } }
        
        public int
            MaxServerConnectionsCount                   { get { return this._owner.MaxServerConnectionsCount; } }
        
        public bool
            RemoteServerConnectionsAllowed              { get { return this._owner.RemoteServerConnectionsAllowed; } }
        
        public int
            ServerConnectionIdleTimeMilliseconds        { get { return this._owner.ServerConnectionIdleTimeMilliseconds; } }

        #endregion


        // === (data) =============================================================================
        
        private Connection _owner;
        
        /// <summary>
        /// Non-null exactly while the server is started, because IsStarted checks only this field.
        /// </summary>
        private Socket _mxSocket = null;
        private Obnenex.MyThread _mxSocketReceiverThread = null;

        // Sockets and threads receiving the broadcasts on the MX port (see OpenBroadcastSockets).
        private System.Collections.Generic.List<Socket> _broadcastSockets = new System.Collections.Generic.List<Socket>();
        private System.Collections.Generic.List<Obnenex.MyThread> _broadcastReceiverThreads = new System.Collections.Generic.List<Obnenex.MyThread>();

        /// <summary>
        /// Null when the RC server is disabled or stopped; the RC methods then do nothing.
        /// </summary>
        private Obnenex.RcServer _rcServer = null;
        
        private bool _disposed = false;

        // === (util) =============================================================================

        public override string ToString()
        {
            return string.Format("MxSocket.Server( {0}, {1} )", this._owner, RcServer_LocalPort);
        }


        #region === Start / Stop ===================================================================

        /// <summary>
        /// Returns null on success. If the RC server fails, the MX socket is closed again, so a
        /// failed Start leaves the server stopped rather than half started.
        /// </summary>
        public Obnenex.Error Start()
        {
            bool bDebug = Debug;
            string me = bDebug ? string.Format("{0}.Start", this) : string.Empty;
            if (bDebug) Obnenex.Log.Debug(this.Log, me);

            if (this.IsStarted())
            {
                if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: Already started", me));
                return new Obnenex.Error(Obnenex.Error.Codes.ProgramError, string.Format("Already started"), null);
            }

            Obnenex.Error error = this.OpenMxSocket();
            if (Obnenex.Error.IsError(error))
            {
                if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: OpenMxSocket: {1}", me, error.GetMessageEx()));
                return error;
            }

            error = this.StartRcServer();
            if (Obnenex.Error.IsError(error))
            {
                if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: StartRcServer: {1}", me, error.GetMessageEx()));
                this.CloseMxSocket();
                return error;
            }

            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0} ready", me));
            return null;
        }

        /// <summary>
        /// Does nothing when not started. The RC server only exists while the MX socket is open, so
        /// checking the socket covers both.
        /// </summary>
        public void Stop()
        {
            bool bDebug = Debug;
            string me = bDebug ? string.Format("{0}.Stop", this) : string.Empty;
            if (bDebug) Obnenex.Log.Debug(this.Log, me);

            if (this.IsStarted())
            {
                this.StopRcServer();
                this.CloseMxSocket();
            }

            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0} ready", me));
        }

        public bool IsStarted()
        {
            return this.IsSocketOpened();
        }

        #endregion


        #region === MxSocket ===================================================================

        /// <summary>
        /// The socket is stored in the field before binding so that CloseMxSocket can close it on
        /// each failure path.
        /// </summary>
        private Obnenex.Error OpenMxSocket()
        {
            this._mxSocket = new System.Net.Sockets.Socket(
                AddressFamily.InterNetwork,
                SocketType.Dgram,
                ProtocolType.Udp);

            try
            {
                // Binding to the interface address ties both sending and receiving to that one
                // network. The port is this program's alone, so that a second instance fails here
                // (it uses ConnectionType Client instead); Mono sets ReuseAddress on new sockets,
                // so it is cleared first.
                this._mxSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                this._mxSocket.Bind(new IPEndPoint(this.Network.InterfaceAddress, MxSocket_LocalPort));
            }
            catch (Exception exception)
            {
                this.CloseMxSocket();
                return new Obnenex.Error(Obnenex.Error.Codes.Failed, "Failed to bind socket", exception);
            }

            try
            {
                // Sockets may only send to a broadcast address with this option set, so SendPdu
                // needs it for broadcast targets.
                this._mxSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
            }
            catch (Exception exception)
            {
                this.CloseMxSocket();
                return new Obnenex.Error(Obnenex.Error.Codes.Failed, "Failed to set socket broadcast option", exception);
            }

            // Started only after binding and options have succeeded, so its ReceiveFrom always
            // runs on a bound socket.
            this.StartMxSocketReceiverThread();

            // Broadcast sockets that fail are left out without failing Start.
            this.OpenBroadcastSockets();

            return null;
        }

        /// <summary>
        /// Sockets are closed before threads are stopped: closing makes the blocked ReceiveFrom
        /// return or throw, and the thread then ends its loop. After a failed bind no receiver
        /// thread exists yet; the calls on the null field throw and are swallowed.
        /// </summary>
        private void CloseMxSocket()
        {
            this.CloseBroadcastSockets();

            try
            {
                this._mxSocket.Close();
            }
            catch(Exception)
            {
            }
            try
            {
                this._mxSocket.Dispose();
            }
            catch(Exception)
            {
            }
            // Cleared before the thread is stopped, so the receive loop sees the socket as closed.
            this._mxSocket = null;

            this.StopMxSocketReceiverThread();
        }

        private bool IsSocketOpened()
        {
            return (this._mxSocket != null);
        }


        private void StartMxSocketReceiverThread()
        {
            // The idle callback handles at most one datagram per call.
            this._mxSocketReceiverThread = new Obnenex.MyThread(
                "MxSocketReceiver",
                null,
                this.MxSocketReceiverThreadIdle,
                null,
                null,
                -1);

            this._mxSocketReceiverThread.Start();
        }

        private void StopMxSocketReceiverThread()
        {
            try
            {
                this._mxSocketReceiverThread.Stop(-1);
            }
            catch (Exception)
            {
            }
            try
            {
                this._mxSocketReceiverThread.Dispose();
            }
            catch (Exception)
            {
            }
            this._mxSocketReceiverThread = null;
        }


        /// <summary>
        /// Blocks in ReceiveFrom until a datagram arrives or the socket is closed.
        /// </summary>
        private void MxSocketReceiverThreadIdle(Obnenex.MyThread thread)
        {
            try
            {
                byte[] buffer = new byte[65536];
                EndPoint ep = new IPEndPoint(IPAddress.Any, 0);

                int bytes = this._mxSocket.ReceiveFrom(buffer, ref ep);

                if (bytes > 0)
                {
                    if (ep is IPEndPoint)
                    {
                        // Datagrams whose sender is this interface's own address are dropped, so
                        // the server's own broadcasts aren't handed back to the owner.
                        if (Obnenex.IPUtils.CompareIPAddresses((ep as IPEndPoint).Address, this._owner.Network.InterfaceAddress) != 0)
                        {
                            // Data that Pdu.DecodeFromBuffer can't decode is dropped without
                            // notice.
                            Pdu pdu = Pdu.DecodeFromBuffer(buffer, 0, bytes);
                            if (pdu != null)
                            {
                                this._owner.ReceivedPdu(new IncomingPdu(pdu, (ep as IPEndPoint).Address));
                            }
                        }
                    }
                }
                else if (!this.IsSocketOpened())
                {
                    // A zero-byte result, which for UDP also comes from an empty datagram, ends
                    // the receive loop only once the socket is closed.
                    thread.StopRequest();
                }
            }
            catch
            {
                // Any exception, such as the one a closed socket or the cleared field causes, ends
                // the receive loop.
                thread.StopRequest();
            }
        }


        /// <summary>
        /// On Linux (and other Unix systems) a socket bound to a unicast address receives no
        /// broadcast datagram, while on Windows the MX socket above receives the broadcasts that
        /// arrive on its interface. So on Unix the broadcasts on the MX port are read by sockets of
        /// their own, bound to the network's broadcast address and to the limited broadcast
        /// address. They share those addresses with the other networks and programs (ReuseAddress)
        /// and only receive: sending stays with the MX socket. A broadcast address that cannot be
        /// bound is left out; the MX socket works without it.
        /// </summary>
        private void OpenBroadcastSockets()
        {
            // On other platforms the lists stay empty, and CloseBroadcastSockets then has nothing
            // to do.
            if (Environment.OSVersion.Platform != PlatformID.Unix && Environment.OSVersion.Platform != PlatformID.MacOSX)
            {
                return;
            }

            IPAddress[] addresses = new IPAddress[] { this.Network.BroadcastAddress, NetUtils.Network.LimitedBroadcastAddress };
            foreach (IPAddress address in addresses)
            {
                // A missing broadcast address is skipped, and so is one equal to the interface
                // address, where the MX socket is already bound.
                if (address == null || Obnenex.IPUtils.CompareIPAddresses(address, this.Network.InterfaceAddress) == 0)
                {
                    continue;
                }

                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                try
                {
                    // Set before Bind, since the option only affects binding done after it.
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    socket.Bind(new IPEndPoint(address, MxSocket_LocalPort));
                }
                catch (Exception exception)
                {
                    if (Debug) Obnenex.Log.Debug(this.Log, string.Format("{0}.OpenBroadcastSockets: can't bind {1}: {2}", this, address, exception.Message));
                    try
                    {
                        socket.Close();
                    }
                    catch (Exception)
                    {
                    }
                    continue;
                }

                // The socket variable is declared inside the loop body, so each thread's delegate
                // captures its own socket.
                Obnenex.MyThread thread = new Obnenex.MyThread(
                    "MxSocketBroadcastReceiver",
                    null,
                    delegate (Obnenex.MyThread t) { this.BroadcastSocketReceiverThreadIdle(t, socket); },
                    null,
                    null,
                    -1);

                // Added to the list before the thread starts, because the thread treats a socket
                // missing from the list as closed.
                this._broadcastSockets.Add(socket);
                this._broadcastReceiverThreads.Add(thread);
                thread.Start();
            }
        }

        /// <summary>
        /// As CloseMxSocket: the sockets are closed first, which ends the blocking receives, and
        /// then the threads are stopped.
        /// </summary>
        private void CloseBroadcastSockets()
        {
            foreach (Socket socket in this._broadcastSockets)
            {
                try
                {
                    socket.Close();
                }
                catch (Exception)
                {
                }
            }
            // Cleared before the threads are stopped, so a zero-byte return on a removed socket
            // stops its thread.
            this._broadcastSockets.Clear();

            foreach (Obnenex.MyThread thread in this._broadcastReceiverThreads)
            {
                try
                {
                    thread.Stop(-1);
                }
                catch (Exception)
                {
                }
                try
                {
                    thread.Dispose();
                }
                catch (Exception)
                {
                }
            }
            this._broadcastReceiverThreads.Clear();
        }

        /// <summary>
        /// Like MxSocketReceiverThreadIdle, for one broadcast socket. Every network of this host
        /// has such sockets, and the limited broadcasts reach all of them, so a datagram is taken
        /// only when it comes from this network or from no network of this host, as on Windows
        /// only the socket of the interface it arrived on would take it.
        /// </summary>
        private void BroadcastSocketReceiverThreadIdle(Obnenex.MyThread thread, Socket socket)
        {
            try
            {
                byte[] buffer = new byte[65536];
                EndPoint ep = new IPEndPoint(IPAddress.Any, 0);

                int bytes = socket.ReceiveFrom(buffer, ref ep);

                if (bytes > 0)
                {
                    IPAddress from = (ep as IPEndPoint).Address;
                    // From a host on this network: taken. From this interface's own address:
                    // dropped. From a host on another network of this machine: dropped, since that
                    // network's socket takes it. From an address on no local network: taken.
                    if (Obnenex.IPUtils.CompareIPAddresses(from, this._owner.Network.InterfaceAddress) != 0
                        && (this._owner.Network.HasHostAddress(from) || NetUtils.Network.Adapters.FindNetworkByHostAddress(from) == null))
                    {
                        Pdu pdu = Pdu.DecodeFromBuffer(buffer, 0, bytes);
                        if (pdu != null)
                        {
                            this._owner.ReceivedPdu(new IncomingPdu(pdu, from));
                        }
                    }
                }
                else if (!this._broadcastSockets.Contains(socket))
                {
                    thread.StopRequest();
                }
            }
            catch
            {
                thread.StopRequest();
            }
        }

        #endregion
        
        
        #region === RC server ===================================================================

        /// <summary>
        /// Returns null without creating anything when the RC server is disabled. Connection
        /// limits, remote access and idle time are copied once here, so later changes in the owner
        /// need a restart.
        /// </summary>
        private Obnenex.Error StartRcServer()
        {
            if (this.RemoteControlServerEnabled)
            {
                this._rcServer = new Obnenex.RcServer(
                    this.Network.InterfaceAddress,
                    RcServer_LocalPort,
                    new Obnenex.RcXmlConnectionFactory(),
                    this.Log);
                this._rcServer.MaxServerConnectionsCount = this.MaxServerConnectionsCount;
                this._rcServer.RemoteServerConnectionsAllowed = this.RemoteServerConnectionsAllowed;
                this._rcServer.ConnectionIdleTimeMilliseconds = this.ServerConnectionIdleTimeMilliseconds;

                if (!this._rcServer.Start())
                {
                    // Disposes the server that failed to start and resets the field, so
                    // IsRcServerStarted is false again.
                    this.StopRcServer();
                    return new Obnenex.Error(Obnenex.Error.Codes.Failed, string.Format("Failed to start RC server"), null);
                }
            }

            return null;
        }

        /// <summary>
        /// Errors from Stop and Dispose are swallowed so that the field is always reset to null.
        /// </summary>
        private void StopRcServer()
        {
            if (this.IsRcServerStarted())
            {
                try
                {
                    this._rcServer.Stop();
                }
                catch
                {
                }

                try
                {
                    this._rcServer.Dispose();
                }
                catch
                {
                }
                this._rcServer = null;
            }
        }

        private bool IsRcServerStarted()
        {
            return (this._rcServer != null);
        }
        #endregion


        #region === SendPdu ===================================================================

        /// <summary>
        /// Returns null on success. When the server isn't started nothing is sent and null is
        /// returned as well. The remote port is read at each send, and a send shorter than the
        /// buffer counts as a failure.
        /// </summary>
        public Obnenex.Error SendPdu(OutgoingPdu outgoingPdu)
        {
            bool bDebug = DebugSendPdu;
            string me = bDebug ? string.Format("{0}.SendPdu( {1} )", this, outgoingPdu) : string.Empty;
            if (bDebug) Obnenex.Log.Debug(this.Log, me);

            Obnenex.Error error = null;

            if (this.IsStarted())
            {
                try
                {
                    byte[] buffer = outgoingPdu.Pdu.EncodeToBuffer();

                    int bytes = this._mxSocket.SendTo(buffer, new IPEndPoint(outgoingPdu.To, MxSocket_RemotePort));

                    if (bytes != buffer.Length)
                    {
                        error = new Obnenex.Error(Obnenex.Error.Codes.Failed, string.Format("Failed to send Pdu"), null);
                    }

                }
                catch (Exception exception)
                {
                    error = new Obnenex.Error(Obnenex.Error.Codes.Failed, string.Format("Failed to send Pdu"), exception);
                }
            }

            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0} ready: error = {1}", me, (error != null) ? error.GetMessageEx() : "null"));
            return error;
        }

        #endregion


        #region === rc server messages ===================================================================

        /// <summary>
        /// Handles up to operationsToGo messages per call; the count is compared before it is
        /// decremented, so 3 allows three reads and 0 or less allows none. With 3 and two messages
        /// waiting, both are handled, the third read gives null, the count is set to 0 and the loop
        /// ends. An exception also ends the loop. Each RcData is disposed after use.
        /// </summary>
        public void HandleReceivedRcMessages(int operationsToGo)
        {
            if (this.IsStarted() && this.IsRcServerStarted())
            {
                while ((operationsToGo--) > 0)
                {
                    try
                    {
                        using (Obnenex.RcData rcData = this._rcServer.Read(0))
                        {
                            if (rcData != null)
                            {
                                bool bDebug = DebugSendPdu;
                                string me = bDebug ? string.Format("{0}.HandleReceivedRcMessages( {1} )", this, rcData) : string.Empty;

                                Obnenex.RcXmlData rcXmlData = rcData as Obnenex.RcXmlData;
                                if (rcXmlData != null)
                                {
                                    Obnenex.RcXmlConnection rcXmlConnection = rcXmlData.Connection as Obnenex.RcXmlConnection;
                                    if (rcXmlConnection != null)
                                    {
                                        // Only data that arrived as XML on an XML connection and
                                        // decodes as an RcMessage is handled; other data is only
                                        // logged in debug mode.
                                        RcMessage rcMessage = RcMessage.Decode(rcXmlData.Data);
                                        if (rcMessage != null)
                                        {
                                            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: handle message {1}", me, rcMessage));
                                            rcMessage.Handle(this._owner, this, this._rcServer);
                                        }
                                        else
                                        {
                                            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: can't decode", me));
                                        }
                                    }
                                    else
                                    {
                                        if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: no connection", me));
                                    }
                                }
                                else
                                {
                                    if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: not xml data", me));
                                }
                            }
                            else
                            {
                                operationsToGo = 0;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        bool bDebug = DebugSendPdu;
                        string me = bDebug ? string.Format("{0}.HandleReceivedRcMessages", this) : string.Empty;
                        if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: exception: {1}", me, exception.Message));
                        operationsToGo = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless both the MX socket and the RC server are running.
        /// </summary>
        public void DispatchReceivedPduOverRcClients(IncomingPdu incomingPdu)
        {
            if (this.IsStarted() && this.IsRcServerStarted())
            {
                RcReceivedPduMessage rcReceivedPduMessage = new RcReceivedPduMessage(incomingPdu);
                // Encode has to run before Xml is read, because it builds the XML that is written.
                rcReceivedPduMessage.Encode(null);
                using (Obnenex.RcData rcData = new Obnenex.RcXmlData(null, rcReceivedPduMessage.Xml))
                {
                    // The wrapper is disposed when Write returns.
                    this._rcServer.Write(rcData);
                }
            }
        }
                
        
        #endregion
    }
}
