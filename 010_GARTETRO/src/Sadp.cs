/*
 * Discovers devices on each usable local network by multicasting an XML probe over UDP and turning
 * the XML replies into detected-device reports. Each Sadp instance owns one MyThread and one UDP
 * socket bound to its network's interface address on port 37020. When the thread starts, it opens
 * the socket and begins a chain of asynchronous calls: each completed send triggers the next until
 * three have gone out, and then each completed receive parses one reply and posts the next
 * receive. Closing the socket in the thread's stopped callback ends that chain. The nested Manager
 * singleton creates one Sadp per enabled usable network, starts them all, and restarts them every
 * RunSeconds from its own timer thread so that the probe is repeated.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

using NetUtils;
using Obnenex;

namespace GARTETRO
{
    /// <summary>
    /// SADP(Search Active Device Protocol) implementation 
    /// References to this class must be released via Dispose
    /// </summary>
    public class Sadp : IDisposable
    {
    #region Static
        /// <summary>
        /// Passed as the first argument of every DetectedDevice that HandleResponse reports.
        /// </summary>
        public const string DetectionType = "ISAPI"; // DetectionType string constant
        /// <summary>
        /// Used as the MyThread name and as the prefix of both ToString results, so it appears in
        /// every log line of Sadp and Manager.
        /// </summary>
        public const string Name = "1000-series"; // SADP name
        /// <summary>
        /// Static, so it switches debug logging for all Sadp instances at once; Manager has its own
        /// separate switch.
        /// </summary>
        public static bool Debug = false; // debug switch

    #endregion

    #region Protocol constants

        /// <summary>
        /// Destination of every probe; the socket sends to this group but never joins it.
        /// </summary>
        private const string MulticastIP = "239.255.255.250"; // SADP multicast address
        /// <summary>
        /// Local and remote port share one value: the socket binds to LocalPort on the interface
        /// address and sends to MulticastPort, and replies are read on the same socket that sent
        /// the probe.
        /// </summary>
        private const int LocalPort = 37020; // UDP ports used for requests and responses
        private const int MulticastPort = 37020; // UDP ports used for requests and responses
        /// <summary>
        /// Written into each probe and required verbatim in each reply's Uuid element; the
        /// comparison is an ordinal string match, so a reply differing only in letter case is
        /// dropped.
        /// </summary>
        private const string Uuid = "9BF3114E-5D8A-4F96-B7B8-0D2142F11105";

        /// <summary>
        /// OpenSocket loads this into _sendCount, and SocketSendCompleted decrements it once per
        /// successful send, so a value of 3 gives three probes before the receive loop begins.
        /// </summary>
        private const int SendCount = 3; // SADP search requests are sent 3 times in a row (UDP)
        /// <summary>
        /// Sizes both the socket's receive buffer and the buffer of each receive; a reply must fit
        /// in this many bytes to be read whole.
        /// </summary>
        private const int MaxResultSize = 32768; // maximum size of SADP search reply packet (UDP)
    #endregion

    #region Fields

        /// <summary>
        /// Set once in the constructor; it supplies the interface address and is passed on with
        /// every detected device.
        /// </summary>
        private Network _network; // network for which this instance is created
        private IPAddress _localIPAddress; // network interface local IP address
        /// <summary>
        /// Interface address plus port 37020; OpenSocket binds to it, so each instance listens only
        /// on its own network's address.
        /// </summary>
        private EndPoint _localEndPoint;

        /// <summary>
        /// Non-null from StartThread until StopThread, and IsStarted reports exactly this, so an
        /// instance still counts as started after its thread has asked itself to stop on a socket
        /// failure.
        /// </summary>
        private MyThread _thread; // SADP polling thread
        /// <summary>
        /// Created by OpenSocket and set to null by CloseSocket, including when binding fails; Send
        /// and Receive use it from socket completion threads as well as from the worker thread.
        /// </summary>
        private Socket _socket; // socket for sending search packets and receiving search replies
        /// <summary>
        /// Reset on every OpenSocket, so each restart sends a fresh burst.
        /// </summary>
        private int _sendCount; // counter used to send search packets 3 times in a row

        /// <summary>
        /// Set once; after it is set, further Dispose calls do nothing.
        /// </summary>
        private bool _disposed; // signals disposal status
    #endregion

    #region Constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="network"> network </param>
        public Sadp(Network network)
        {
            // Only captures addresses; no socket or thread exists until Start.
            _network = network;
            _localIPAddress = _network.InterfaceAddress;
            _localEndPoint = new IPEndPoint(_localIPAddress, LocalPort);

            if (Debug)
            {
                SystemLog.Debug($"{this} Constructed");
            }
        }
    #endregion

    #region IDisposable

        /// <summary>
        /// release SADP instance.
        /// </summary>
        public void Dispose()
        {
            // Stops the thread and closes the socket through Stop, then suppresses the finalizer,
            // whose only job is the not-disposed log.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// protected dispose called from both Dispose() and finallizer
        /// </summary>
        /// <param name="disposing"> true: from Dispose(); false: from finalizer </param>
        protected virtual void Dispose(bool disposing)
        {
            // The guard makes repeated calls harmless; Stop runs only when disposing is true.
            if (!_disposed)
            {
                if (disposing)
                {
                    Stop();
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// finalizer; used to check whether Dispose has been called.
        /// </summary>
        ~Sadp()
        {
            // Only logs; it releases nothing.
            if (!_disposed)
            {
                SystemLog.Error($"GARTETRO.~Sadp: not disposed!");
            }
        }

        #endregion
    #region Public Methods

        /// <summary>
        /// start SADP instance operation
        /// </summary>
        /// <returns> success flag </returns>
        public bool Start()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.Start");
            }
            
            bool ok = false;
            // A second Start on a running instance returns false and leaves the running thread
            // alone; Restart is the call that reruns the probe.
            if (!IsStarted())
            {
                // Success means only that the thread was created; socket or send failures show up
                // later in ThreadStartedCallback and are not reflected here.
                ok = StartThread();
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.Start: Ready, success = {ok}");
            }
            return ok;
        }

        /// <summary>
        /// stop SADP instance operation
        /// </summary>
        public void Stop()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.Stop");
            }

            // Stopping an instance that was never started, or is already stopped, is a no-op.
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
        /// restart SADP instance
        /// </summary>
        /// <returns> success flag </returns>
        public bool Restart()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.Start");
            }

            bool ok = false;
            // Restart acts only on a started instance and returns false otherwise, so it never
            // starts a stopped one; Manager calls it on each timer tick to rerun the probe burst.
            if (IsStarted())
            {
                // The old thread is stopped first, and its stopped callback closes the old socket,
                // so the new OpenSocket binds the same endpoint afresh.
                StopThread();
                ok = StartThread();
            }
            
            if (Debug)
            {
                SystemLog.Debug($"{this}.Start: Ready, success = {ok}");
            }
            return ok;
        }

        /// <summary>
        /// check if SADP instance is started
        /// </summary>
        /// <returns> started flag </returns>
        public bool IsStarted()
        {
            return IsThreadStarted();
        }

        public override string ToString()
        {
            // Name followed by the interface address in parentheses; this is the prefix of every
            // log line from this instance.
            return $"{Name}( {_localIPAddress} )";
        }
        #endregion
    #region Private Methods

        private bool StartThread()
        {
            bool ok = false;
            if (Debug)
            {
                SystemLog.Debug($"{this}.StartThread");
            }
            
            // Registers the started, idle and stopped callbacks on a new thread named after Name;
            // socket work begins in the started callback, not here.
            _thread = new MyThread(
                                    Name,
                                    new MyThread.Callback(ThreadStartedCallback),
                                    new MyThread.Callback(ThreadIdleCallback),
                                    null,
                                    new MyThread.Callback(ThreadStoppedCallback)
                                   );

            _thread.Start();
            // Always true once the thread object is started; StartThread has no failure path of
            // its own.
            ok = true;

            if (Debug)
            {
                SystemLog.Debug($"{this}.StartThread: Ready, success = {ok}");
            }
            return ok;
        }

        private void StopThread()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.StopThread");
            }
            
            _thread.Stop(100);
            _thread.Dispose();
            // Clearing the field is what makes IsStarted false and makes later Send or Receive
            // calls skip their work.
            _thread = null;

            if (Debug)
            {
                SystemLog.Debug($"{this}.StopThread: Ready");
            }
        }

        private bool IsThreadStarted()
        {
            return _thread != null;
        }

        private void ThreadStartedCallback(MyThread thread)
        {
            bool ok = false;
            if (Debug)
            {
                SystemLog.Debug($"{this}.ThreadStartedCallback");
            }

            // Short-circuit: Send runs only after the socket is bound. If either step fails, the
            // thread is asked to stop, but _thread stays set, so the instance still counts as
            // started and the next Restart retries.
            if (OpenSocket() && Send())
            {
                ok = true;
            }
            else
            {
                try
                {
                    // Exceptions from the stop request are swallowed, so a failed start never
                    // throws out of the thread callback.
                    thread.StopRequest();
                }
                catch (Exception) { }
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.ThreadStartedCallback: Ready, success = {ok}");
            }
        }

        private void ThreadIdleCallback(MyThread thread)
        {
            // The thread does no socket work after start, because sends and receives run on socket
            // completion threads; idling only sleeps in 50 ms steps.
            System.Threading.Thread.Sleep(50);
        }

        private void ThreadStoppedCallback(MyThread thread)
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.ThreadStoppedCallback");
            }
            // Closing the socket ends any pending send or receive; their completions report
            // OperationAborted, and the chain stops without posting another operation.
            CloseSocket();
        }
        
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
                // ReuseAddress is set before Bind because it only affects later binds; it lets
                // this bind share port 37020 with another socket on the same address.
                _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _socket.Bind(_localEndPoint);
            }
            catch (Exception ex)
            {
                // CloseSocket nulls _socket, which is how the check below learns that binding
                // failed.
                CloseSocket();
                if (Debug)
                {
                    SystemLog.Debug($"{this}.OpenSocket: Could not bind socket: {ex.Message}");
                }
            }

            if (_socket != null)
            {
                // Each successful open resets the counter, so every start or restart begins a new
                // burst of SendCount probes.
                _sendCount = SendCount;
                success = true;
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.OpenSocket: Ready, success = {success}");
            }
            return success;
        }

        private void CloseSocket()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.CloseSocket");
            }

            try
            {
                // Close and Dispose are tried separately, so a failure in one still runs the
                // other; the catch blocks also absorb the case where _socket is already null.
                _socket.Close();
            }
            catch (Exception) { }
            try
            {
                _socket.Dispose();
            }
            catch (Exception) { }
            
            _socket = null;
            if (Debug)
            {
                SystemLog.Debug($"{this}.CloseSocket: Ready");
            }
        }
        /// <summary>
        /// Builds the probe body shown below from the fixed Uuid and the type inquiry;
        /// HandleResponse requires the same two values back in each reply.
        /// </summary>
        private string GetSearchRequest()
        {
            /* Format:
                <Probe>
                  <Uuid>9BF3114E-5D8A-4F96-B7B8-0D2142F11105</Uuid>
                  <Types>inquiry</Types>
                </Probe>
            */
            MyXml xml = new MyXml("Probe");
            MyXmlNode node = xml.Root;

            node.AddChild(new MyXmlNode("Uuid", Uuid));
            node.AddChild(new MyXmlNode("Types", "inquiry"));
            return xml.WriteText(true);
        }

        private bool Send()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.Send");
            }

            bool ok = false;
            // Skipped once the instance has been stopped, so a late completion after Stop sends
            // nothing.
            if (IsStarted())
            {
                SocketAsyncEventArgs eventArgs = null;
                try
                {
                    string searchRequest = GetSearchRequest();
                    // The XML text is encoded as UTF-8, and the datagram consists of exactly these
                    // bytes.
                    byte[] buffer = Encoding.UTF8.GetBytes(searchRequest);

                    _socket.SendBufferSize = buffer.Length;
                    eventArgs = new SocketAsyncEventArgs();
                    // A new endpoint is parsed from MulticastIP for each send; every probe in a
                    // burst goes to the same group and port.
                    eventArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(MulticastIP), MulticastPort);
                    eventArgs.SetBuffer(buffer, 0, buffer.Length);
                    // Completed fires only when SendToAsync returns true; the false branch below
                    // calls the handler directly so the count still advances.
                    eventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(SocketSendCompleted);
                    if (!_socket.SendToAsync(eventArgs))
                    {
                        if (Debug)
                        {
                            SystemLog.Debug($"{this}.Send: SendToAsync operation completed synchronously");
                        }
                        // This direct call runs SocketSendCompleted on the current thread, which
                        // may call Send again; with SendCount 3, sends nest at most three deep
                        // before Receive is reached.
                        SocketSendCompleted(null, eventArgs);
                    }
                    else
                    {
                        if (Debug)
                        {
                            SystemLog.Debug($"{this}.Send: SendToAsync operation pending");
                        }
                    }

                    // True means the send was issued, not that it finished; the outcome is handled
                    // in SocketSendCompleted.
                    ok = true;
                }
                catch (Exception ex)
                {
                    SystemLog.Error($"{this}.Send: Exception: {ex.Message}");
                    // eventArgs is still null if the exception came before it was created; the
                    // empty catch absorbs that case.
                    try { eventArgs.Dispose(); } catch { }
                    eventArgs = null;

                    try
                    {
                        // A send that cannot be issued asks the worker thread to stop; the
                        // instance stays started, so the next Restart retries.
                        _thread.StopRequest();
                    }
                    catch (Exception) { }
                }
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.Send: Ready, success = {ok}");
            }
            return ok;
        }

        private bool Receive()
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.Receive");
            }

            bool ok = false;
            if (IsStarted())
            {
                SocketAsyncEventArgs eventArgs = null;
                try
                {
                    eventArgs = new SocketAsyncEventArgs();
                    // ReceiveFromAsync needs RemoteEndPoint set; on completion it holds the
                    // sender's address, which is passed to HandleResponse.
                    eventArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
                    _socket.ReceiveBufferSize = MaxResultSize;
                    // Each receive allocates its own buffer, so a reply being parsed is never
                    // overwritten by the next receive.
                    byte[] buffer = new byte[MaxResultSize];
                    eventArgs.SetBuffer(buffer, 0, MaxResultSize);
                    eventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(SocketReceiveCompleted);
                    // As with sending, a synchronous completion raises no Completed event, so the
                    // handler is started here, on a thread-pool thread so that receives do not
                    // nest. Otherwise the receive loop would end after a datagram that was
                    // already waiting.
                    if (!(_socket.ReceiveFromAsync(eventArgs)))
                    {
                        if (Debug)
                        {
                            SystemLog.Debug($"{this}.Send: ReceiveFromAsync operation completed synchronously");
                        }
                        // The work item captures this copy, and SocketReceiveCompleted disposes it
                        // through its using block.
                        SocketAsyncEventArgs completedArgs = eventArgs;
                        System.Threading.ThreadPool.QueueUserWorkItem(state => SocketReceiveCompleted(null, completedArgs));
                    }
                    else
                    {
                        if (Debug)
                        {
                            SystemLog.Debug($"{this}.Send: ReceiveFromAsync operation pending");
                        }
                    }

                    // As with Send, true means the receive was posted; a reply may arrive much
                    // later or never.
                    ok = true;
                }
                catch (Exception ex)
                {
                    SystemLog.Error($"{this}.Receive: Exception: {ex.Message}");
                    try { eventArgs.Dispose(); } catch { }
                    eventArgs = null;

                    try
                    {
                        _thread.StopRequest();
                    }
                    catch (Exception) { }
                }
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.Receive: Ready, success = {ok}");
            }
            return ok;
        }

        void SocketSendCompleted(object sender, SocketAsyncEventArgs e)
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.SocketSendCompleted");
            }

            // The event args are disposed after handling; Send and Receive create new ones each
            // time, so none is reused.
            using (e)
            {
                if (e.SocketError == SocketError.Success)
                {
                    // Pre-decrement: starting from 3, successful completions leave 2 and 1, which
                    // send again, and then 0, which starts Receive. Only a successful send
                    // advances the chain.
                    if (--_sendCount > 0)
                    {
                        Send();
                    }
                    else
                    {
                        Receive();
                    }
                }
                else if (e.SocketError == SocketError.OperationAborted)
                {
                    // An aborted send is the outcome when CloseSocket runs while a send is
                    // pending; it is logged only in debug mode and ends the chain.
                    if (Debug)
                    {
                        SystemLog.Debug($"{this}: Aborted");
                    }
                }
                else
                {
                    // Any other error ends the chain without reaching Receive; the instance waits
                    // for the next Restart.
                    SystemLog.Error($"{this}.SocketSendCompleted: Failed: SocketError={e.SocketError}");
                }
            }
            if (Debug)
            {
                SystemLog.Debug($"{this}.SocketSendCompleted: Ready");
            }
        }

        void SocketReceiveCompleted(object sender, SocketAsyncEventArgs e)
        {
            if (Debug)
            {
                SystemLog.Debug($"{this}.SocketReceiveCompleted");
            }

            using (e)
            {
                if (e.SocketError == SocketError.Success)
                {
                    // Only BytesTransferred bytes are decoded; the rest of the buffer is ignored.
                    string response = Encoding.UTF8.GetString(e.Buffer, 0, e.BytesTransferred);
                    // A null result from the as-cast makes HandleResponse drop the reply.
                    HandleResponse(response, e.RemoteEndPoint as IPEndPoint);
                    // The next receive is posted only after parsing, so one receive is outstanding
                    // at a time; the loop runs until the socket closes or a receive fails.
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
                    // A non-abort error ends the receive loop until the next Restart opens a new
                    // socket.
                    SystemLog.Error($"{this}.SocketCompleted: Failed: SocketError={e.SocketError}");
                }
            }
            if (Debug)
            {
                SystemLog.Debug($"{this}.SocketReceiveCompleted: Ready");
            }
        }

        private void HandleResponse(string response, IPEndPoint endPoint)
        {
            // Replies are checked in this order: endpoint, XML syntax, root name, Uuid, Types,
            // then IPv4Address. Failing any of these drops the reply, while every other missing or
            // malformed field falls back to a default.
            if (endPoint == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: invalid remote endpoint");
                }
                return;
            }

            if (Debug)
            {
                SystemLog.Debug($"{this}.HandleResponse: from {endPoint.Address}, response = {response}");
            }

            // <ProbeMatch>
            // <Uuid>9BF3114E-5D8A-4F96-B7B8-0D2142F11105</Uuid>
            // <Types>inquiry</Types>
            // <DeviceDescription>iDS-7208HWI-M1/SXXXXXXXXXXXXXXXXXXXX</DeviceDescription>
            // <DeviceSN>XXXXXXXXXXXXXXXXXXXX</DeviceSN>
            // <CommandPort>8000</CommandPort>
            // <HttpPort>80</HttpPort>
            // <MAC>00-00-00-00-00-00</MAC>
            // <IPv4Address>192.168.11.7</IPv4Address>
            // <IPv4SubnetMask>255.255.255.0</IPv4SubnetMask>
            // <IPv4Gateway>192.168.11.1</IPv4Gateway>
            // <DHCP>false</DHCP>
            // <SoftwareVersion>v5.2.0build 170313</SoftwareVersion>
            // <DSPVersion>v7.2build 160622</DSPVersion>
            // <BootTime>2017-03-13 14:00:14</BootTime>
            // <OEMCode>1</OEMCode><OEMInfo>3rd_DS-1605ZJ-001</OEMInfo></ProbeMatch>

            MyXml xml = new MyXml(null);
            // ReadText returning false means the payload did not parse as XML, and the reply is
            // dropped.
            if (!xml.ReadText(response))
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: invalid xml");
                }
                return;
            }
            MyXmlNode rootNode = xml.Root;

            // The name match is exact, so a root with different letter case is rejected.
            if (rootNode.Name != "ProbeMatch")
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (rootNode.Name != ProbeMatch)");
                }
                return;
            }

            // Uuid
            MyXmlNode uuidNode = rootNode.GetChild("Uuid");
            // The reply must echo the probe's Uuid and the inquiry type, which ties it to the
            // request built by GetSearchRequest.
            if (uuidNode == null || uuidNode.Value != Uuid)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (uuidNode == null || uuidNode.Value != Uuid)");
                }
                return;
            }

            // Types
            MyXmlNode typesNode = rootNode.GetChild("Types");
            if (typesNode == null || typesNode.Value != "inquiry")
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (typesNode == null || typesNode.Value != inquiry)");
                }
                return;
            }

            // DeviceDescription
            string deviceDescription = null;
            // Optional text fields such as this one stay null when their element is missing and
            // are passed on as they are.
            MyXmlNode deviceDescriptionNode = rootNode.GetChild("DeviceDescription");
            if (deviceDescriptionNode == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (deviceDescriptionNode == null)");
                }
            }
            else
            {
                deviceDescription = deviceDescriptionNode.Value;
            }

            // DeviceSN
            string deviceSN = null;
            MyXmlNode deviceSNNode = rootNode.GetChild("DeviceSN");
            if (deviceSNNode == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (deviceSNNode == null)");
                }
            }
            else
            {
                deviceSN = deviceSNNode.Value;
            }

            // HttpPort
            int httpPort = 80;
            // Defaults to 80 when the element is missing, and also when int.Parse rejects its
            // value as non-numeric; a value such as 8080 replaces the default.
            MyXmlNode httpPortNode = rootNode.GetChild("HttpPort");
            if (httpPortNode == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (httpPortNode == null)");
                }
            }
            else
            {
                try
                {
                    // Any value that fits an int is kept as the port.
                    httpPort = int.Parse(httpPortNode.Value);
                }
                catch (Exception) { }
            }

            // MAC
            string deviceMAC = null;
            MyXmlNode macNode = rootNode.GetChild("MAC");
            if (macNode == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (macNode == null)");
                }
            }
            else
            {
                deviceMAC = macNode.Value;
            }

            // IPv4Address
            IPAddress ipAddress = null;
            MyXmlNode IPv4AddressNode = rootNode.GetChild("IPv4Address");
            // IPv4Address is the one required data field: without it, or when it does not parse,
            // nothing is reported.
            if (IPv4AddressNode == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (IPv4AddressNode == null)");
                }
                return;
            }
            try
            {
                // The device address comes from the payload, not from endPoint, so a device is
                // reported at the address it states.
                ipAddress = IPAddress.Parse(IPv4AddressNode.Value);
            }
            catch (Exception) { }
            if (ipAddress == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (ipAddress == null)");
                }
                return;
            }

            // IPv4SubnetMask
            IPAddress ipAddressMask = null;
            // Mask and gateway stay null when missing or unparsable; a bad value here does not
            // drop the reply.
            MyXmlNode IPv4SubnetMaskNode = rootNode.GetChild("IPv4SubnetMask");
            if (IPv4SubnetMaskNode == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (IPv4SubnetMaskNode == null)");
                }
            }
            else
            {
                try
                {
                    ipAddressMask = IPAddress.Parse(IPv4SubnetMaskNode.Value);
                }
                catch (Exception) { }
            }

            // IPv4Gateway
            IPAddress ipGatewayAddress = null;
            MyXmlNode IPv4GatewayNode = rootNode.GetChild("IPv4Gateway");
            if (IPv4GatewayNode == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (IPv4GatewayNode == null)");
                }
            }
            else
            {
                try
                {
                    ipGatewayAddress = IPAddress.Parse(IPv4GatewayNode.Value);
                }
                catch (Exception) { }
            }

            // DHCP
            bool dhcp = false;
            MyXmlNode DHCPNode = rootNode.GetChild("DHCP");
            if (DHCPNode == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (DHCPNode == null)");
                }
            }
            else
            {
                try
                {
                    // bool.Parse accepts true or false in any letter case; anything else,
                    // including 1, leaves dhcp false.
                    dhcp = bool.Parse(DHCPNode.Value);
                }
                catch (Exception) { }
            }

            // SoftwareVersion
            string softwareVersion = null;
            MyXmlNode SoftwareVersionNode = rootNode.GetChild("SoftwareVersion");
            if (SoftwareVersionNode == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (SoftwareVersionNode == null)");
                }
            }
            else
            {
                softwareVersion = SoftwareVersionNode.Value;
            }

            // OEMCode
            bool OEM = false;
            // OEM defaults to false, so OEMInfo is reported only when an OEMCode element is
            // present and reads as true.
            MyXmlNode OEMCodeNode = rootNode.GetChild("OEMCode");
            if (OEMCodeNode == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (OEMCodeNode == null)");
                }
            }
            else
            {
                try
                {
                    // A numeric code counts as OEM when nonzero; otherwise only the text true or
                    // false parses, and any other value leaves OEM false. OEMInfo is then not passed on.
                    OEM = int.TryParse(OEMCodeNode.Value, out int oemCode) ? oemCode != 0 : bool.Parse(OEMCodeNode.Value);
                }
                catch (Exception) { }
            }

            // OEMInfo
            string OEMInfo = null;
            // OEMInfo is read regardless of OEM; whether it or null is passed on is decided at the
            // report call.
            MyXmlNode OEMInfoNode = rootNode.GetChild("OEMInfo");
            if (OEMInfoNode == null)
            {
                if (Debug)
                {
                    SystemLog.Error($"{this}.HandleResponse: (OEMInfoNode == null)");
                }
            }
            else
            {
                OEMInfo = OEMInfoNode.Value;
            }


            // Each valid reply is reported on receipt, together with this instance's network, so a
            // device that answers every burst is reported again after each restart.
            DeviceDetector.DeviceDetected(
                                          new DeviceDetector.DetectedDevice(
                                                                            DetectionType,
                                                                            _network,
                                                                            ipAddress,
                                                                            ipAddressMask,
                                                                            ipGatewayAddress,
                                                                            true,
                                                                            dhcp,
                                                                            httpPort,
                                                                            httpPort, /* no https info is available */
                                                                            null,
                                                                            null,
                                                                            null,
                                                                            OEM ? OEMInfo : null,
                                                                            null,
                                                                            deviceDescription,
                                                                            deviceSN,
                                                                            deviceMAC,
                                                                            softwareVersion,
                                                                            null
                                                                           )
                                         );
        }
    #endregion


    #region Manager

        /// <summary>
        /// Starts discovery on every enabled usable network: Start creates one Sadp per such
        /// network plus a timer thread that restarts them all every RunSeconds, and Stop halts the
        /// timer before disposing the instances.
        /// </summary>
        public class Manager : IDisposable
        {
        #region Static
            /// <summary>
            /// Read each time the next restart is scheduled, so a change takes effect after the
            /// current period ends.
            /// </summary>
            public static int RunSeconds = DefaultRunSeconds; // SADP request run time (seconds)
            /// <summary>
            /// Created by the static initializer; the constructor is private, so this is the only
            /// instance and every static method acts on it.
            /// </summary>
            public static Manager TheOne = new Manager(); // singleton instance of this class
            public static bool Debug = false; // debug switch
        #endregion

        #region Constants
            /// <summary>
            /// With 60, each Sadp reruns its probe burst about once a minute, give or take the 50
            /// ms poll step.
            /// </summary>
            public const int DefaultRunSeconds = 60; // SADP request run time (seconds)
        #endregion

        #region Fields
            /// <summary>
            /// Set before the Sadp instances start and cleared before they stop; IsStarted reports
            /// only this flag.
            /// </summary>
            private bool _started; // SADP manager started flag
            /// <summary>
            /// Fixed at Start, so networks that appear or become enabled later are not covered
            /// until a Stop and a new Start.
            /// </summary>
            private List<Sadp> _sadps; // SADP instances (one for each network adapter)
            private MyThread _thread; // timer thread
            /// <summary>
            /// Read and written only by the timer thread's callbacks.
            /// </summary>
            private DateTime _nextRestartTime; // next restart time
            private bool _disposed; // signals disposal status
        #endregion

        #region Constructor
            private Manager()
            {
            }
        #endregion

        #region IDisposable

            /// <summary>
            /// release SADP manager.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// protected dispose called from both Dispose() and finallizer
            /// </summary>
            /// <param name="disposing"> true: from Dispose(); false: from finalizer </param>
            protected virtual void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        // Stop is static and acts on TheOne, which is this instance.
                        Stop();
                    }
                    _disposed = true;
                }
            }

            /// <summary>
            /// finalizer; used to check whether Dispose has been called.
            /// </summary>
            ~Manager()
            {
                if (!_disposed)
                {
                    SystemLog.Error($"GARTETRO.Sadp.~Manager: not disposed!");
                }
            }
        #endregion

        #region Public Methods

            /// <summary>
            /// start SADP manager
            /// </summary>
            /// <returns> success flag </returns>
            public static bool Start()
            {
                return TheOne._Start();
            }

            private bool _Start()
            {
                bool ok = false;
                // A second Start while running returns false and builds nothing.
                if (!IsStarted())
                {
                    _sadps = new List<Sadp>();
                    foreach (Network network in Network.Adapters.Networks)
                    {
                        // Networks that fail either test get no Sadp; if no network qualifies, the
                        // manager still starts with an empty list.
                        if (network.IsUsable() && network.Enabled)
                        {
                            Sadp sadp = new Sadp(network);
                            _sadps.Add(sadp);
                        }
                    }

                    _started = true;
                    // StartSadps ignores each instance's result, so the manager reports success
                    // even if some instances fail to start.
                    StartSadps();

                    // The timer thread has only started and idle callbacks and owns no socket.
                    _thread = new MyThread(
                                            $"{Name}.Manager",
                                            new MyThread.Callback(ThreadStartedCallback),
                                            new MyThread.Callback(ThreadIdleCallback),
                                            null,
                                            null
                                           );
                    _thread.Start();
                    ok = true;
                }
                return ok;
            }

            /// <summary>
            /// stop SADP manager
            /// </summary>
            public static void Stop()
            {
                TheOne._Stop();
            }

            private void _Stop()
            {
                if (IsStarted())
                {
                    // These two log lines are written even when Debug is false.
                    SystemLog.Debug($"{this}.Stop: Begin");

                    _started = false;
                    try
                    {
                        // The timer thread is stopped first, so RestartSadps cannot run while the
                        // instances below are being stopped and disposed.
                        _thread.Stop(-1);
                    }
                    catch (Exception) { }
                    try
                    {
                        _thread.Dispose();
                    }
                    catch (Exception) { }
                    _thread = null;

                    foreach (Sadp sadp in _sadps)
                    {
                        try
                        {
                            // Stop then Dispose; Dispose's own Stop finds the instance stopped and
                            // does nothing. Exceptions are swallowed per instance, so one failure
                            // does not leave the rest running.
                            sadp.Stop();
                        }
                        catch (Exception) { }
                        try
                        {
                            sadp.Dispose();
                        }
                        catch (Exception) { }
                    }

                    // Dropping the list means a later Start builds a fresh set from the current
                    // adapters.
                    _sadps = null;

                    SystemLog.Debug($"{this}.Stop: End");
                }
            }

            /// <summary>
            /// check if SADP manager is started
            /// </summary>
            /// <returns> started flag </returns>
            public static bool IsStarted()
            {
                return TheOne._IsStarted();
            }

            private bool _IsStarted()
            {
                return _started;
            }

            private void ThreadStartedCallback(MyThread thread)
            {
                // The first restart is due RunSeconds after the timer thread starts; the initial
                // burst was already sent by StartSadps.
                _nextRestartTime = DateTime.Now + TimeSpan.FromSeconds(RunSeconds);
            }

            private void ThreadIdleCallback(MyThread thread)
            {
                System.Threading.Thread.Sleep(50);

                // Checked every 50 ms. With RunSeconds 60, a restart fires on the first poll more
                // than 60 s after the scheduled time, and the next time is then set from the
                // moment the restarts finish.
                if (DateTime.Now > _nextRestartTime)
                {
                    RestartSadps();
                    _nextRestartTime = DateTime.Now + TimeSpan.FromSeconds(RunSeconds);
                }
            }

            private void StartSadps()
            {
                foreach (Sadp sadp in _sadps)
                {
                    if (Debug)
                    {
                        SystemLog.Debug($"Start {sadp}");
                    }
                    // The returned flag is ignored.
                    sadp.Start();
                }
            }

            private void RestartSadps()
            {
                foreach (Sadp sadp in _sadps)
                {
                    if (Debug)
                    {
                        SystemLog.Debug($"Restart {sadp}");
                    }
                    // Instances are restarted one after another on the timer thread, and each
                    // closes its old socket before opening a new one.
                    sadp.Restart();
                }
            }

            public override string ToString()
            {
                return $"{Name}.Manager";
            }
        #endregion
        }

    #endregion
    }
}
