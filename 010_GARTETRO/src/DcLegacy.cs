/*
 * Finds devices on the local networks by broadcasting a UDP query and reporting each decoded reply
 * to DeviceDetector. The nested Manager is a singleton that creates one DcLegacy per usable,
 * enabled network, starts them all, and restarts every started one each RunSeconds from its own
 * polling thread. Each DcLegacy opens a send socket and a receive socket, then its thread runs a
 * small state machine. That state machine posts a receive and sends the query three times at
 * growing intervals. Each completed receive is decoded and reported, then the next receive is
 * posted, until Stop clears the thread reference. Start must open both sockets before the thread
 * runs, and Stop must stop the thread before closing them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NetUtils;
using Obnenex;

namespace GARTETRO
{
    /// <summary>
    /// Handles one network adapter. Its lifetime is owned by Manager, which constructs it in _Start
    /// and stops and disposes it in _Stop.
    /// </summary>
    public class DcLegacy : IDisposable
    {
        public const string DetectionType = "DcLegacy";
        public const string Name = "Legacy2x";
        /// <summary>
        /// Destination port of every query datagram; the send socket itself binds to an ephemeral
        /// port.
        /// </summary>
        private const int TxPort = 6666;
        /// <summary>
        /// Local port the receive socket binds to on the adapter's interface address, so replies
        /// must arrive on this port.
        /// </summary>
        private const int RxPort = 6667;
        public static bool Debug = false;
        /// <summary>
        /// Read only in the DcLegacy constructor, so a change affects only objects built at the
        /// next Manager.Start.
        /// </summary>
        public static bool SendUnlimitedBroadcast = true;
        public const bool DefaultSendUnlimitedBroadcast = true;

        // ----- Manager class ------------------------------------------------

        public class Manager : IDisposable
        {
            public const int DefaultRunSeconds = 60;
            /// <summary>
            /// Read each time a restart time is computed, so a change takes effect at the next
            /// scheduling rather than immediately.
            /// </summary>
            public static int RunSeconds = DefaultRunSeconds;
            /// <summary>
            /// The only instance; every static member of Manager forwards to it, so the static
            /// Start, Stop and IsStarted all share its state.
            /// </summary>
            public static Manager TheOne = new Manager();
            public static bool Debug = false;

            // ----- Data -----
           
            private bool _started = false;
            private List<DcLegacy> _dcLegacys;
            private MyThread _thread;
            /// <summary>
            /// Written only by the manager thread's callbacks; restarts happen on the first poll
            /// after this moment passes.
            /// </summary>
            private DateTime _nextRestartTime;
            private bool _disposed;

            // ----- Public methods -----

            private Manager() // Prevent instantiation
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        // Static Stop acts on TheOne, which is the only Manager, so this stops
                        // this instance.
                        Stop();
                    }

                    _disposed = true;
                }
            }

            ~Manager()
            {
                // Only logs; an undisposed Manager is not stopped from the finalizer.
                if (!_disposed)
                {
                    SystemLog.Error(string.Format("GARTETRO.DcLegacy.~Manager: not disposed!"));
                }
            }

            public static bool Start()
            {
                return TheOne._Start();
            }
            /// <summary>
            /// Returns false without doing anything when already started; a second Start never
            /// creates duplicate detectors.
            /// </summary>
            private bool _Start()
            {
                bool success = false;
                if (!IsStarted())
                {
                    // The list is rebuilt from Network.Adapters on every start, so adapters added
                    // or enabled later are picked up only after a Stop and Start. With no usable
                    // adapter the list is empty and the thread still runs, restarting nothing.
                    _dcLegacys = new List<DcLegacy>();

                    foreach (Network network in Network.Adapters.Networks)
                    {
                        if (network.IsUsable() && network.Enabled)
                        {
                            DcLegacy dcLegacy = new DcLegacy(network);
                            _dcLegacys.Add(dcLegacy);
                        }
                    }

                    // Set before the detectors and thread start so IsStarted already reports true
                    // while they come up.
                    _started = true;

                    StartDcLegacys();
                    // The started callback schedules the first restart; the idle callback polls
                    // for it.
                    _thread = new MyThread(string.Format("{0}.Manager", Name), ThreadStartedCallback,
                        ThreadIdleCallback,  null, null);
                    _thread.Start();

                    success = true;
                }
                return success;
            }

            public static void Stop()
            {
                TheOne._Stop();
            }
            private void _Stop()
            {
                if (IsStarted())
                {
                    SystemLog.Debug(string.Format("{0}.Stop: Begin", this));

                    // Cleared first so IsStarted reports false during teardown and a concurrent
                    // Start can begin a fresh run.
                    _started = false;

                    // Stop and dispose thread.

                    try
                    {
                        // Stop without timeout: Wait until the thread exited!
                        //
                        _thread.Stop(Timeout.Infinite);
                    }
                    catch (Exception)
                    {
                    }

                    // Disposal follows the unbounded wait above, so the idle callback can no
                    // longer be iterating _dcLegacys when it is set to null below.
                    try
                    {
                        _thread.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    _thread = null;

                    // Stop and dispose all dcLegacys.

                    foreach (DcLegacy dcLegacy in _dcLegacys)
                    {
                        // NOTE: Internally we use Stop, not Restart!
                        //
                        try
                        {
                            dcLegacy.Stop();
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            // Dispose calls Stop again; that second call does nothing because
                            // IsStarted is already false.
                            dcLegacy.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Dropping the list means the next _Start builds new DcLegacy objects rather
                    // than reusing these.
                    _dcLegacys = null;

                    SystemLog.Debug(string.Format("{0}.Stop: End", this));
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

            // ----- Thread callbacks -----

            private void ThreadStartedCallback(MyThread thread)
            {
                // The first restart is due RunSeconds after the thread begins; with the default
                // 60, a thread starting at 10:00:00 restarts its detectors just after 10:01:00.
                _nextRestartTime = DateTime.Now + TimeSpan.FromSeconds(RunSeconds);
            }

            private void ThreadIdleCallback(MyThread thread)
            {
                // Sleeping 50 ms per call keeps this a cheap poll, and it limits how late a
                // restart can run to roughly one sleep.
                Thread.Sleep(50);

                if (DateTime.Now > _nextRestartTime)
                {
                    // Restart all dcLegacys.
                    //
                    RestartDcLegacys();

                    // Measured from after the restart finished, so each cycle is RunSeconds plus
                    // the time the restarts took.
                    _nextRestartTime = DateTime.Now + TimeSpan.FromSeconds(RunSeconds);
                }
            }

            // ----- Private methods -----

            // Start all dcLegacys.
            //
            private void StartDcLegacys()
            {
                foreach (DcLegacy dcLegacy in _dcLegacys)
                {
                    if (Debug)
                    {
                        SystemLog.Debug(string.Format("Start {0}", dcLegacy));
                    }

                    // The result of Start is ignored; a detector that fails here stays not
                    // started, and because Restart skips detectors that are not started, it is not
                    // retried until the Manager itself is stopped and started again.
                    dcLegacy.Start();
                }
            }

            // Restart all dcLegacys.
            //
            private void RestartDcLegacys()
            {
                foreach (DcLegacy dcLegacy in _dcLegacys)
                {
                    if (Debug)
                    {
                        SystemLog.Debug(string.Format("Restart {0}", dcLegacy));
                    }

                    // Each restart stops the detector, waiting up to 100 ms for its thread, then
                    // opens new sockets and runs the three-query sequence from the beginning.
                    dcLegacy.Restart();
                }
            }

            public override string ToString()
            {
                return string.Format("{0}.Manager", Name);
            }
        }

        // ----- DcLegacy class -----

        // ----- Data -----

        private Network _network;
        /// <summary>
        /// Fixed at construction: either Network.LimitedBroadcastAddress or this adapter's own
        /// broadcast address, depending on SendUnlimitedBroadcast at that moment.
        /// </summary>
        private IPAddress _broadcastAddress;
        private MyThread _thread;
        private Socket _txSocket, _rxSocket;
        private bool _disposed;
        /// <summary>
        /// Driven only by the thread's idle callback; Start resets it to Start before each run.
        /// </summary>
        private States _state;
        /// <summary>
        /// Delays between steps of one run: the first query goes 500 ms after the receive is
        /// posted, the second 3000 ms after the first, the third 10000 ms after the second. That is
        /// about 0.5 s, 3.5 s and 13.5 s from start, each possibly up to one 50 ms poll late.
        /// </summary>
        private const int DelayFirst = 500;
        private const int DelaySecond = 3000;
        private const int DelayThird = 10000;
        /// <summary>
        /// The moment the next query is due; compared against DateTime.Now on every poll.
        /// </summary>
        private DateTime TimeToSend;
 
        /// <summary>
        /// Start posts the first receive, SendFirst to SendThird each send one query, and Idle
        /// waits for the next restart.
        /// </summary>
        private enum States 
        {
            Idle,
            Start,
            SendFirst,
            SendSecond,
            SendThird
        };

        // ----- Public methods -----
        
        public DcLegacy(Network network)
        {
            _network = network;
            // LimitedBroadcastAddress is a static on Network and is the same for every adapter;
            // otherwise the datagram goes to this adapter's subnet broadcast address.
            _broadcastAddress = SendUnlimitedBroadcast ? Network.LimitedBroadcastAddress : _network.BroadcastAddress;

            if (DcLegacy.Debug)
            {
                SystemLog.Debug(string.Format("{0} Constructed", this));
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Stop is a no-op when not started, so disposing an unstarted or already
                    // stopped object is harmless.
                    Stop();
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Only logs; sockets and thread are not released from the finalizer.
        /// </summary>
        ~DcLegacy()
        {
            if (!_disposed)
            {
                SystemLog.Error(string.Format("GARTETRO.~DcLegacy: not disposed!"));
            }
        }

        public bool Start()
        {
            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.Start", this));
            }

            bool success = false;
            // The send socket opens first; if the receive socket then fails, the send socket is
            // closed again, so a failed Start leaves neither socket open and IsStarted false.
            if (!IsStarted() && OpenTxSocket())
            {
                if (OpenRxSocket())
                {
                    // The idle callback carries all the work; its state must be set before the
                    // thread starts.
                    _thread = new MyThread(Name, null,
                        ThreadIdleCallback);
                    // Set before _thread.Start so the very first poll finds the Start state and
                    // posts a receive.
                    _state = States.Start;
                    
                    _thread.Start();
                    success = true;
                }
                else
                {
                    CloseTxSocket();
                }
            }

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.Start: Ready, success = {1}", this, success));
            }

            return success;
        }
        
        public void Stop()
        {
            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.Stop", this));
            }

            // IsStarted is just _thread != null, so calling Stop twice is harmless.
            if (IsStarted())
            {
                try
                {
                    // Stop with a short timeout: Do not wait until the thread exited!
                    //
                    // Our callbacks, i.e. DcLegacy.ThreadIdleCallback, may call DeviceDetector.DeviceDetected,
                    // which may call invoke back to the GUI and further call Stop at the same time
                    // which may result in a deadlock!
                    //
                    _thread.Stop(100);
                }
                catch (Exception)
                {
                }

                try
                {
                    _thread.Dispose();
                }
                catch (Exception)
                {
                }

                // Clearing this makes IsStarted false, which stops RxSocketCompleted from posting
                // another receive and makes TxSendRequest send nothing.
                _thread = null;
            
                // Sockets are closed only after the thread was asked to stop, so the state machine
                // should not be using a socket that is already gone.
                CloseRxSocket();
                CloseTxSocket();
            }

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.Stop: Ready", this));
            }
        }

        public bool Restart()
        {
            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.Start", this));
            }

            bool success = false;
            // A detector that is not running is left alone, so a detector whose Start failed is
            // never started here.
            if (IsStarted())
            {
                Stop();
                Start();
            }

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.Start: Ready, success = {1}", this, success));
            }

            return success;
        }

        public bool IsStarted()
        {
            // The thread reference is the only running flag; it is set in Start only after both
            // sockets opened and cleared in Stop.
            return _thread != null;
        }

        public override string ToString()
        {
            // Identifies the object in logs by Name and the adapter's interface address.
            return string.Format("{0}( {1} )", Name, _network.InterfaceAddress);
        }
 
        // ----- Private methods -----
        
        
        private void ThreadIdleCallback(MyThread thread)
        {
            // Polling every 50 ms sets the timing resolution of the query delays.
            Thread.Sleep(50);

            switch (_state)
            {
                case States.Start:
                    // Only the first receive is posted here; every later receive is posted by
                    // RxSocketCompleted after each reply, so the state moves on at once.
                    if (RxReceiveReply())
                    {
                        // For example, if the receive is posted at t = 0, the first query is sent
                        // on the first poll after t = 500 ms.
                        TimeToSend = DateTime.Now + TimeSpan.FromMilliseconds(DelayFirst);
                        _state = States.SendFirst;
                    }
                    else
                    {
                        // The request only asks the thread to end; sockets stay open and IsStarted
                        // stays true until Stop or Restart runs.
                        thread.StopRequest();
                    }
                    break;

                case States.SendFirst:
                    if (DateTime.Now > TimeToSend)
                    {
                        if (TxSendRequest())
                        {
                            TimeToSend = DateTime.Now + TimeSpan.FromMilliseconds(DelaySecond);
                            _state = States.SendSecond;
                        }
                        else
                        {
                            thread.StopRequest();
                        }
                    }
                    break;

                case States.SendSecond:
                    if (DateTime.Now > TimeToSend)
                    {
                        if (TxSendRequest())
                        {
                            TimeToSend = DateTime.Now + TimeSpan.FromMilliseconds(DelayThird);
                            _state = States.SendThird;
                        }
                        else
                        {
                            thread.StopRequest();
                        }
                    }
                    break;

                case States.SendThird:
                    if (DateTime.Now > TimeToSend)
                    {
                        if (TxSendRequest())
                        {
                            // After the third query the detector only listens. Replies keep
                            // arriving through the receive chain until the Manager restarts it.
                            _state = States.Idle;
                        }
                        else
                        {
                            thread.StopRequest();
                        }
                    }
                    break;

                // Nothing to do; the thread keeps polling.
                case States.Idle:
                    break;
            }
        }

        private bool OpenTxSocket()
        {
            bool success = false;

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.OpenTxSocket", this));
            }

            _txSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                // Binding to port 0 on the adapter's address lets the system choose the source
                // port, and it makes the datagrams leave through this adapter.
                _txSocket.Bind(new IPEndPoint(_network.InterfaceAddress, 0));
                // The broadcast option is required before a datagram can be sent to a broadcast
                // address.
                _txSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
                success = true;
            }
            catch (Exception e)
            {
                // CloseTxSocket nulls _txSocket, so a failed open leaves no half-configured socket
                // behind.
                CloseTxSocket();

                if (Debug)
                {
                    SystemLog.Debug(string.Format("{0}.OpenTxSocket: Could not bind socket: {1}", this, e.Message));
                }
            }

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.OpenTxSocket: Ready, success = {1}", this, success));
            }

            return success;
        }

        private void CloseTxSocket()
        {
            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.CloseTxSocket", this));
            }

            // With _txSocket already null both calls throw and the empty catches absorb it, so the
            // method can be called more than once.
            try
            {
                _txSocket.Close();
            }
            catch (Exception)
            {
            }

            try
            {
                _txSocket.Dispose();
            }
            catch (Exception)
            {
            }

            _txSocket = null;
            
            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.CloseTxSocket: Ready", this));
            }
        }

        private bool TxSendRequest()
        {
            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.TxSendRequest", this));
            }

            bool success = false;
            if (IsStarted())
            {
                SocketAsyncEventArgs e = null;

                try
                {
                    // A new query is encoded for every send; all three sends in a run carry the
                    // same command.
                    byte[] buffer = new DcLegacyQueryBroadcastCommand().Encode();

                    // The send buffer is sized to exactly one query datagram.
                    _txSocket.SendBufferSize = buffer.Length;

                    // Each send gets its own event args, and TxSocketCompleted disposes them, so
                    // none are reused across sends.
                    e = new SocketAsyncEventArgs();
                    e.RemoteEndPoint = new IPEndPoint(_broadcastAddress, TxPort);
                    e.SetBuffer(buffer, 0, buffer.Length);
                    e.Completed += TxSocketCompleted;

                    // When SendToAsync returns false the operation finished synchronously and
                    // Completed is not raised, so the handler is called directly to log and
                    // dispose.
                    if (_txSocket.SendToAsync(e))
                    {
                        if (Debug)
                        {
                            SystemLog.Debug(string.Format("{0}.TxSendRequest: SendToAsync operation pending", this));
                        }
                    }
                    else
                    {
                        if (Debug)
                        {
                            SystemLog.Debug(string.Format("{0}.TxSendRequest: SendToAsync operation completed synchronously", this));
                        }

                        TxSocketCompleted(null, e);
                    }

                    // True means the send was issued; a failure reported later in
                    // TxSocketCompleted is only logged and does not change the state machine.
                    success = true;
                }
                catch (Exception e2)
                {
                    SystemLog.Error(string.Format("{0}.TxSendRequest: Exception: {1}", this, e2.Message));

                    // If Encode or the buffer size setting threw, e is still null; the empty catch
                    // absorbs the resulting exception.
                    try
                    {
                        e.Dispose();
                    }
                    catch
                    {
                    }

                    e = null;
                }
            }

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.TxSendRequest: Ready, success = {1}", this, success));
            }

            return success;
        }

        private void TxSocketCompleted(object sender, SocketAsyncEventArgs e)
        {
            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.TxSocketCompleted", this));
            }

            // Disposing here releases the per-send event args whether the send succeeded or not.
            using (e)
            {
                if (e.SocketError != SocketError.Success)
                {
                    if (e.SocketError == SocketError.OperationAborted)
                    {
                        // This happens when the network card is turned off.

                        if (Debug)
                        {
                            SystemLog.Debug(string.Format("{0}: Aborted", this));
                        }
                    }
                    else
                    {
                        SystemLog.Error(string.Format("{0}.TxSocketCompleted: Failed: SocketError={1}", this, e.SocketError));
                    }
                }
            }

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.TxSocketCompleted: Ready", this));
            }
        }

        private bool OpenRxSocket()
        {
            bool success = false;

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.OpenRxSocket", this));
            }

            // The receive socket binds to this adapter's address on RxPort, so two detectors on
            // different adapters can each bind that port.
            _rxSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                if (Debug)
                {
                    SystemLog.Debug(string.Format("{0}.OpenRxSocket: bind socket to {1}:{2}", this,
                        _network.InterfaceAddress, RxPort));
                }
                _rxSocket.Bind(new IPEndPoint(_network.InterfaceAddress, RxPort));

                if (Debug)
                {
                    SystemLog.Debug(string.Format("{0}.OpenRxSocket: enable reuse address", this));
                }
                _rxSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.ReuseAddress, true);
            }
            catch (Exception e)
            {
                if (Debug)
                {
                    SystemLog.Debug(string.Format("{0}.OpenRxSocket: Could not bind socket: {1}", this, e.Message));
                }
                // CloseRxSocket sets _rxSocket to null, which is what the null test below turns
                // into false.
                CloseRxSocket();
            }

            // Success is judged by whether the socket survived, not by a flag set inside the try.
            if (_rxSocket != null)
            {
                success = true;
            }

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.OpenRxSocket: Ready, success = {1}", this, success));
            }

            return success;
        }

        private void CloseRxSocket()
        {
            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.CloseRxSocket", this));
            }

            try
            {
                _rxSocket.Close();
            }
            catch (Exception)
            {
            }

            try
            {
                _rxSocket.Dispose();
            }
            catch (Exception)
            {
            }

            _rxSocket = null;

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.CloseRxSocket: Ready", this));
            }
        }

        private bool RxReceiveReply()
        {
            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.RxReceiveReply", this));
            }

            bool success = false;
            if (IsStarted())
            {
                SocketAsyncEventArgs rxEventArgs = null;

                try
                {
                    rxEventArgs = new SocketAsyncEventArgs();
                    rxEventArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);

                    // 32*1024 is 32768 bytes, used both for the socket's receive buffer and for
                    // the per-receive array below.
                    _rxSocket.ReceiveBufferSize = 32*1024;

                    // A fresh 32768-byte array per receive, so one handled reply is never
                    // overwritten by the next.
                    byte[] buffer = new byte[32*1024];
                    rxEventArgs.SetBuffer(buffer, 0, 32*1024);

                    rxEventArgs.Completed += RxSocketCompleted;

                    if (_rxSocket.ReceiveAsync(rxEventArgs))
                    {
                        if (Debug)
                        {
                            SystemLog.Debug(string.Format("{0}.RxReceiveReply: ReceiveAsync operation pending", this));
                        }
                    }
                    else
                    {
                        if (Debug)
                        {
                            SystemLog.Debug(string.Format("{0}.RxReceiveReply: ReceiveAsync operation completed synchronously", this));
                        }

                        // The completion handler posts the next receive itself, so it is run on
                        // a thread-pool thread to keep synchronous completions from nesting.
                        SocketAsyncEventArgs completedArgs = rxEventArgs;
                        ThreadPool.QueueUserWorkItem(state => RxSocketCompleted(null, completedArgs));
                    }

                    // True means a receive was posted, not that a reply arrived.
                    success = true;
                }
                catch (Exception e)
                {
                    SystemLog.Error(string.Format("{0}.RxReceiveReply: Exception: {1}", this, e.Message));

                    try
                    {
                        // rxEventArgs is still null only if its constructor threw; the empty catch
                        // absorbs that case.
                        rxEventArgs.Dispose();
                    }
                    catch
                    {
                    }

                    rxEventArgs = null;
                }
            }

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.RxReceiveReply: Ready, success = {1}", this, success));
            }

            return success;
        }

        private void RxSocketCompleted(object sender, SocketAsyncEventArgs e)
        {
            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.RxSocketCompleted", this));
            }

            using (e)
            {
                // On success the reply is handled first and only then is the next receive posted,
                // so replies on one detector are handled one at a time.
                if (e.SocketError == SocketError.Success)
                {
                    HandleResponse(e.Buffer, e.BytesTransferred, e.RemoteEndPoint as IPEndPoint);
                    // This continues the receive chain; it posts nothing once Stop has cleared
                    // _thread.
                    RxReceiveReply();
                }
                else
                {
                    // An error ends the chain: no further receive is posted until a restart runs
                    // the Start state again.
                    if (e.SocketError == SocketError.OperationAborted)
                    {
                        // This happens when the network card is turned off.

                        if (Debug)
                        {
                            SystemLog.Debug(string.Format("{0}: Aborted", this));
                        }
                    }
                    else
                    {
                        SystemLog.Error(string.Format("{0}.RxSocketCompleted: Failed: SocketError={1}", this, e.SocketError));
                    }
                }
            }

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.RxSocketCompleted: Ready", this));
            }
        }

        private void HandleResponse(byte[] buffer, int count, IPEndPoint endPoint)
        {
            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.HandleResponse: from {1}, buffer = {2}", this,
                    endPoint != null ? endPoint.Address.ToString() : "(null)",
                    new BinaryData(buffer, 0, count).Text));
            }

            // Decode is given the whole 32768-byte array rather than count; count is used only in
            // the debug dump above.
            DcLegacyQueryBroadcastResponse queryResponse = DcLegacyQueryBroadcastResponse.Decode(buffer);
            // A reply that does not decode is dropped; it is logged only when Debug is on.
            if (queryResponse != null)
            {
                HandleResponse(queryResponse, endPoint);
            }
            else
            {
                if (Debug)
                {
                    SystemLog.Debug(string.Format("{0}.HandleResponse: DcLegacyQueryBroadcastResponse.Decode returned null", this));
                }
            }
        }

        /// <summary>
        /// This runs on the socket completion thread, or on a thread-pool thread when a receive
        /// completed synchronously. That is why Stop must not wait long for the thread.
        /// </summary>
        private void HandleResponse(DcLegacyQueryBroadcastResponse response, IPEndPoint endPoint)
        {
            // A reply without a usable IPv4 endpoint is dropped without reporting a device.
            if (endPoint == null)
            {
                if (Debug)
                {
                    SystemLog.Error(string.Format("{0}.HandleResponse: invalid remote endpoint", this));
                }
                return;
            }

            if (Debug)
            {
                SystemLog.Debug(string.Format("{0}.HandleResponse: from {1}, response = {2}",
                    this, endPoint.Address, response.Text));
            }

            // Each decoded reply produces a new DetectedDevice, built from the reply's address,
            // mask, gateway, port, name, model and project. The MAC address is formatted twice,
            // once with no separator and once with colons.
            DeviceDetector.DeviceDetected(new DeviceDetector.DetectedDevice
            (
                DetectionType,
                _network,
                response.IPAddress,
                response.SubnetMask,
                response.DefaultGateway,
                false,
                false,
                response.Port,
                80,
                null,
                null,
                response.Name,
                "Obnenex",
                response.Model,
                response.Project,
                MacAddress.Format(response.MacAddress, ""),
                MacAddress.Format(response.MacAddress, ":"),
                null,
                null
            ));
        }

    }
}
