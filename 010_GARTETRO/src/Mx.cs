/*
 * Discovers devices on each usable, enabled network adapter by regularly broadcasting MX request
 * PDUs and turning the replies into detection records. A single Manager starts one Mx per such
 * network. Each Mx opens a socket adapter whose receive event fills a thread-safe queue. A worker
 * thread sends the broadcasts on a timer and drains that queue. Replies become DetectedDevice
 * objects handed back to the Manager, which drops local, filtered-out and already-seen IP
 * addresses and forwards the rest to DeviceDetector. DetectedDevice also carries its MX fields
 * through XML via Encode and Decode.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using MxSocket;
using NetUtils;
using Obnenex;

namespace GARTETRO
{
    public class Mx : IDisposable
    {
        /// <summary>
        /// Passed as the first base-constructor argument by the constructor that builds records
        /// from live replies, so those records are tagged with this detection type.
        /// </summary>
        public const string DetectionType = "MX";
        public const bool DefaultSendUnlimitedBroadcast = true;

        /// <summary>
        /// Slept at the start of every ThreadIdle call, so the worker polls the broadcast timer and
        /// the reply queue roughly every 50 ms plus the time spent working.
        /// </summary>
        private const int ProcessThreadIdleSleepTime = 50;
        /// <summary>
        /// Milliseconds between broadcast rounds; it only seeds the static IdleTime, which is read
        /// each round.
        /// </summary>
        public const int DefaultIdleTime = 60000;
        /// <summary>
        /// Used in two ways: the delay in milliseconds before the first broadcast after Start, and
        /// the cap on how many queued replies one ThreadIdle call processes.
        /// </summary>
        public const int InitIdleTime = 100;

        /// <summary>
        /// Extends the base detection record with the values read from an MX reply's frames, plus
        /// the reply PDU itself.
        /// </summary>
        public class DetectedDevice : DeviceDetector.DetectedDevice
        {
            private int _mid;
            private int _modAddr;
            private string _articleCode;
            private string _userLabel1;
            private string _userLabel2;
            private string _softwareArticleCode;
            /// <summary>
            /// Unlike _modAddr, which comes from the PDU header, this comes from frame group 1
            /// variable 0x0A. Decode sets it to -1 when the value is absent or unparsable.
            /// </summary>
            private int _moduleAddress;
            private int _parentModuleAddress;
            /// <summary>
            /// The copy constructor and the base-record constructor clone the PDU. The live-reply
            /// constructor stores the reference it is given.
            /// </summary>
            private Pdu _pdu;

            /// <summary>
            /// Deep-copies the PDU through its Clone so the two records do not share one PDU. Clone
            /// relies on this constructor.
            /// </summary>
            public DetectedDevice(DetectedDevice detectedDevice)
                : base(detectedDevice)
            {
                _mid = detectedDevice._mid;
                _modAddr = detectedDevice._modAddr;
                _articleCode = detectedDevice._articleCode;
                _userLabel1 = detectedDevice._userLabel1;
                _userLabel2 = detectedDevice._userLabel2;
                _softwareArticleCode = detectedDevice._softwareArticleCode;
                _moduleAddress = detectedDevice._moduleAddress;
                _parentModuleAddress = detectedDevice._parentModuleAddress;
                _pdu = detectedDevice._pdu != null ? detectedDevice._pdu.Clone() as Pdu : null;
            }

            /// <summary>
            /// Rebuilds a record from a base record that is already decoded plus the MX fields.
            /// Decode uses it, and the PDU passed in is cloned.
            /// </summary>
            public DetectedDevice(DeviceDetector.DetectedDevice baseDetectedDevice, int mid, int modAddr, string articleCode, string userLabel1, string userLabel2, string softwareArticleCode, int moduleAddress, int parentModuleAddress, Pdu pdu) : base(baseDetectedDevice)
            {
                _mid = mid;
                _modAddr = modAddr;
                _articleCode = articleCode;
                _userLabel1 = userLabel1;
                _userLabel2 = userLabel2;
                _softwareArticleCode = softwareArticleCode;
                _moduleAddress = moduleAddress;
                _parentModuleAddress = parentModuleAddress;
                _pdu = pdu != null ? pdu.Clone() as Pdu : null;
            }

            public override object Clone()
            {
                return new DetectedDevice(this);
            }

            /// <summary>
            /// Builds a record from a live reply. The friendly name comes from GetFriendlyName, the
            /// remote port from Server.MxSocket_RemotePort, and the product fields pass straight
            /// through to the base record.
            /// </summary>
            public DetectedDevice(
                Network network,
                IPAddress ipAddress,
                int mid,
                int modAddr,
                string articleCode,
                string productName,
                string productDescription,
                string serialNumber,
                string productVersion,
                string userLabel1,
                string userLabel2,
                string softwareArticleCode,
                int moduleAddress, int parentModuleAddress,
                Pdu pdu) : base(Mx.DetectionType, network, ipAddress, null, null, false, false, Server.MxSocket_RemotePort, 80, null, null, GetFriendlyName(articleCode, serialNumber, userLabel1, userLabel2), "Obnenex", productName, productDescription, serialNumber, null, productVersion, null)
            {
                this._mid = mid;
                this._modAddr = modAddr;
                this._articleCode = articleCode;
                this._userLabel1 = userLabel1;
                this._userLabel2 = userLabel2;
                this._softwareArticleCode = softwareArticleCode;
                this._moduleAddress = moduleAddress;
                this._parentModuleAddress = parentModuleAddress;
                this._pdu = pdu;
            }

            /// <summary>
            /// Picks the first available naming scheme. Example: labels "Hall" and "A" give
            /// "HallA", with no separator. Empty labels with article "X1" and serial "42" give
            /// "X1-42". A userLabel2 without a userLabel1 is ignored. If every input is empty, the
            /// result is "".
            /// </summary>
            internal static string GetFriendlyName(string articleCode, string serialNumber, string userLabel1, string userLabel2)
            {
                if (!string.IsNullOrEmpty(userLabel1))
                {
                    if (!string.IsNullOrEmpty(userLabel2))
                        return userLabel1 + userLabel2;
                    else
                        return userLabel1;
                }
                else if (!string.IsNullOrEmpty(articleCode))
                {
                    if (!string.IsNullOrEmpty(serialNumber))
                        return articleCode + "-" + serialNumber;
                    return articleCode;
                }
                else if (!string.IsNullOrEmpty(serialNumber))
                    return serialNumber;
                return "";
            }

            public bool HasArticleCode()
            {
                return !string.IsNullOrEmpty(_articleCode);
            }

            public int Mid { get { return _mid; } }
            public int ModAddr { get { return _modAddr; } }
            public string ArticleCode { get { return _articleCode; } }
            public string UserLabel1 { get { return _userLabel1; } }
            public string UserLabel2 { get { return _userLabel2; } }
            public string SoftwareArticleCode { get { return _softwareArticleCode; } }
            public bool HasSoftwareArticleCode()
            {
                return !string.IsNullOrEmpty(_softwareArticleCode);
            }
            public int ModuleAddress { get { return _moduleAddress; } }
            public int ParentModuleAddress { get { return _parentModuleAddress; } }
            public Pdu Pdu { get { return _pdu; } }
            public bool HasPdu()
            {
                return _pdu != null;
            }
            /// <summary>
            /// True only when a PDU is stored and it reports frames, so callers can read frames
            /// without a separate null check.
            /// </summary>
            public bool HasPduFrames()
            {
                return HasPdu() && _pdu.HasFrames();
            }

            /// <summary>
            /// Names of the child elements under the base record's XML node. Encode and Decode must
            /// use the same set.
            /// </summary>
            private const string TagMid = "Mid";
            private const string TagModAddr = "ModAddr";
            private const string TagArticleCode = "ArticleCode";
            private const string TagUserLabel1 = "UserLabel1";
            private const string TagUserLabel2 = "UserLabel2";
            private const string TagSoftwareArticleCode = "SoftwareArticleCode";
            private const string TagModuleAddress = "ModuleAddress";
            private const string TagParentModuleAddress = "ParentModuleAddress";
            private const string TagPdu = "Pdu";
            /// <summary>
            /// Appends the MX fields to the node produced by the base Encode. The integer fields
            /// are always written. A string field is written only when it is non-null, so an empty
            /// string is stored but a null one is omitted. The PDU is stored in its string
            /// encoding.
            /// </summary>
            public override MyXmlNode Encode()
            {
                MyXmlNode detectedDeviceNode = base.Encode();
                detectedDeviceNode.AddChild(new MyXmlNode(TagMid, _mid.ToString()));
                detectedDeviceNode.AddChild(new MyXmlNode(TagModAddr, _modAddr.ToString()));
                if (_articleCode != null) detectedDeviceNode.AddChild(new MyXmlNode(TagArticleCode, _articleCode));
                if (_userLabel1 != null) detectedDeviceNode.AddChild(new MyXmlNode(TagUserLabel1, _userLabel1));
                if (_userLabel2 != null) detectedDeviceNode.AddChild(new MyXmlNode(TagUserLabel2, _userLabel2));
                if (_softwareArticleCode != null) detectedDeviceNode.AddChild(new MyXmlNode(TagSoftwareArticleCode, _softwareArticleCode));
                detectedDeviceNode.AddChild(new MyXmlNode(TagModuleAddress, _moduleAddress.ToString()));
                detectedDeviceNode.AddChild(new MyXmlNode(TagParentModuleAddress, _parentModuleAddress.ToString()));
                if (_pdu != null)
                {
                    detectedDeviceNode.AddChild(new MyXmlNode(TagPdu, _pdu.EncodeToString()));
                }
                return detectedDeviceNode;
            }

            /// <summary>
            /// Returns null when Mid or ModAddr is missing or not an integer. Optional strings stay
            /// null when absent. Module addresses fall back to -1. The PDU is rebuilt with
            /// Pdu.DecodeFromString. The caller supplies the base record it has already decoded
            /// from the same node.
            /// </summary>
            public static DetectedDevice Decode(MyXmlNode detectedDeviceNode, DeviceDetector.DetectedDevice baseDetectedDevice)
            {
                MyXmlNode node = detectedDeviceNode.GetChild(TagMid);
                if (node == null)
                    return null;
                int mid;
                if (!int.TryParse(node.Value, out mid))
                    return null;

                node = detectedDeviceNode.GetChild(TagModAddr);
                if (node == null)
                    return null;
                int modAddr;
                if (!int.TryParse(node.Value, out modAddr))
                    return null;

                string articleCode = null;
                node = detectedDeviceNode.GetChild(TagArticleCode);
                if (node != null)
                    articleCode = node.Value;

                string userLabel1 = null;
                node = detectedDeviceNode.GetChild(TagUserLabel1);
                if (node != null)
                    userLabel1 = node.Value;

                string userLabel2 = null;
                node = detectedDeviceNode.GetChild(TagUserLabel2);
                if (node != null)
                    userLabel2 = node.Value;

                string softwareArticleCode = null;
                node = detectedDeviceNode.GetChild(TagSoftwareArticleCode);
                if (node != null)
                    softwareArticleCode = node.Value;

                // -1 marks an absent value here, whereas a live reply without the frame yields 0
                // from GetFrameValueInt.
                int moduleAddress = -1;
                node = detectedDeviceNode.GetChild(TagModuleAddress);
                if (node != null)
                {
                    if (!int.TryParse(node.Value, out moduleAddress))
                        moduleAddress = -1;
                }

                int parentModuleAddress = -1;
                node = detectedDeviceNode.GetChild(TagParentModuleAddress);
                if (node != null)
                {
                    if (!int.TryParse(node.Value, out parentModuleAddress))
                        parentModuleAddress = -1;
                }

                Pdu pdu = null;
                node = detectedDeviceNode.GetChild(TagPdu);
                if (node != null)
                {
                    pdu = Pdu.DecodeFromString(node.Value);
                }

                return new DetectedDevice(baseDetectedDevice, mid, modAddr, articleCode, userLabel1, userLabel2, softwareArticleCode, moduleAddress, parentModuleAddress, pdu);
            }
        }

        /// <summary>
        /// Process-wide coordinator: the public static methods forward to the single private
        /// instance TheOne.
        /// </summary>
        public class Manager : IDisposable
        {
            public static bool Debug = false;

            /// <summary>
            /// Created during type initialization; the private constructor prevents any other
            /// instance.
            /// </summary>
            private static Manager TheOne = new Manager();
            private Manager()
            {

            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private bool _disposed = false;
            /// <summary>
            /// Calls the static Stop, which acts on TheOne, and swallows any exception. After the
            /// first call, later calls do nothing.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        // Protect from being called multiple times.
                        try
                        {
                            Stop();
                        }
                        catch
                        {
                        }
                    }
                    _disposed = true;
                }
            }

            /// <summary>
            /// Only logs an error if Dispose was never called; it releases nothing itself.
            /// </summary>
            ~Manager()
            {
                if (!_disposed)
                {
                    SystemLog.Error(string.Format("GARTETRO.Mx.~Manager: not disposed!"));
                }
            }

            public override string ToString()
            {
                return string.Format("Mx.Manager");
            }

            /// <summary>
            /// Doubles as the started flag: non-null means started. It holds one Mx per network
            /// that was enabled at start time.
            /// </summary>
            private List<Mx> _mxs;
            /// <summary>
            /// Devices already reported, kept to drop repeats by IP. It is recreated on Start and
            /// nulled on Stop, so after a restart every device is reported again.
            /// </summary>
            private List<DetectedDevice> _devices;
            public static bool Start()
            {
                return TheOne._Start();
            }
            /// <summary>
            /// Creates the device list before starting the Mx objects, because their worker threads
            /// may call DeviceDetected as soon as they run. Returns false and logs an error if
            /// already started.
            /// </summary>
            private bool _Start()
            {
                if (Debug) SystemLog.Debug(string.Format("Mx.Manager.Start"));
                bool started = false;
                if (!_IsStarted())
                {
                    _devices = new List<DetectedDevice>();
                    StartMxs();
                    started = true;
                }
                else
                {
                    SystemLog.Error(string.Format("Mx.Manager.Start: already started"));
                }
                return started;
            }

            public static void Stop()
            {
                TheOne._Stop();
            }

            /// <summary>
            /// Stops every Mx before dropping the device list, so no worker is still adding to it.
            /// When not started, it only logs a warning.
            /// </summary>
            private void _Stop()
            {
                if (Debug) SystemLog.Debug(string.Format("Mx.Manager.Stop"));
                if (_IsStarted())
                {
                    SystemLog.Debug(string.Format("{0}.Stop: Begin", this));
                    StopMxs();
                    _devices = null;
                    SystemLog.Debug(string.Format("{0}.Stop: End", this));
                }
                else
                {
                    SystemLog.Warning(string.Format("Mx.Manager.Start: not started"));
                }
            }

            public static bool IsStarted()
            {
                return TheOne._IsStarted();
            }

            private bool _IsStarted()
            {
                return _mxs != null;
            }

            /// <summary>
            /// Adds each Mx to the list before starting it and ignores the Start result, so an Mx
            /// whose socket failed still stays in the list, unstarted. With no usable networks the
            /// list is empty, and the manager still counts as started.
            /// </summary>
            private void StartMxs()
            {
                if (Debug) SystemLog.Debug(string.Format("{0}.StartMxs", this));
                _mxs = new List<Mx>();
                foreach (Network network in Network.Adapters.Networks)
                {
                    if (network.IsUsable() && network.Enabled)
                    {
                        if (Debug) SystemLog.Debug(string.Format("{0}.StartMxs: starting MX on network {1} / {2}", this, network.InterfaceAddress, network.SubnetMask));
                        Mx mx = new Mx(this, network);
                        _mxs.Add(mx);
                        mx.Start();
                    }
                }
            }

            private void StopMxs()
            {
                if (Debug) SystemLog.Debug(string.Format("{0}.StopMxs", this));
                // Stop and Dispose are wrapped separately so one failing Mx does not prevent the
                // others from being shut down.
                foreach (Mx mx in _mxs)
                {
                    try { mx.Stop(); }
                    catch (Exception) { }
                    try { mx.Dispose(); }
                    catch (Exception) { }
                }
                _mxs = null;
            }

            /// <summary>
            /// Called from the worker thread of each Mx; the lock serializes them around the shared
            /// device list. Checks run in order: local address, filter, duplicate IP; then the
            /// device is recorded and forwarded. Any exception is swallowed, including the
            /// NullReferenceException raised if it is called after Stop has nulled the lists.
            /// </summary>
            public void DeviceDetected(DetectedDevice detectedDevice)
            {
                lock (this)
                {
                    try
                    {
                        IPAddress ipAddress = detectedDevice.IPAddress;
                        if (IsLocalAddress(ipAddress))
                        {
                            return;
                        }
                        if (!Filter.Manager.IsAllowed(ipAddress))
                        {
                            return;
                        }

                        // Search the list of already detected mods for a mod with the same IP address.
                        foreach (DetectedDevice device in _devices)
                        {
                            if (IPUtils.CompareIPAddresses(device.IPAddress, ipAddress) == 0)
                                return;
                        }

                        if (Debug) SystemLog.Debug(string.Format("{0}.DeviceDetected( {1}, via {2} )", this, detectedDevice, new PduString(detectedDevice.Pdu)));
                        _devices.Add(detectedDevice);

                        // Notify DeviceDetector
                        DeviceDetector.DeviceDetected(detectedDevice);
                    }
                    catch
                    {
                    }
                }
            }

            /// <summary>
            /// Checks the networks of all Mx objects, not just the one that received the reply, so
            /// a reply from any of this host's own interfaces is discarded.
            /// </summary>
            private bool IsLocalAddress(IPAddress ipAddress)
            {
                foreach (Mx mx in _mxs)
                {
                    if (mx.Network.IsLocalAddress(ipAddress))
                        return true;
                }
                return false;
            }
        } // class Manager

        private Manager _owner;
        private Network _network;
        /// <summary>
        /// Chosen once in the constructor; changing SendUnlimitedBroadcast later affects only Mx
        /// objects created afterwards.
        /// </summary>
        private IPAddress _broadcastAddress;
        private MyThread _thread;
        private Adapter _socket;
        /// <summary>
        /// Request-id and sequence counters, advanced per sent PDU and reset to 0 by Stop.
        /// </summary>
        private int _reqId;
        private int _ns;
        /// <summary>
        /// Written by Start and then only by the worker thread, which compares it with DateTime.Now
        /// on each idle call.
        /// </summary>
        private DateTime _nextBroadcastTime;
        /// <summary>
        /// Filled on the socket adapter's event thread by ReceivedPduEventHandler and drained on
        /// the worker thread by ThreadIdle.
        /// </summary>
        private ThreadSafeQueue<ReceivedPduEventArgs> _receivedPdus;
        public static bool Debug = false;
        public static bool SendUnlimitedBroadcast = true;
        public static int IdleTime = DefaultIdleTime;
        public Mx(Manager owner, Network network)
        {
            _owner = owner;
            _network = network;
            _broadcastAddress = SendUnlimitedBroadcast ? Network.LimitedBroadcastAddress : _network.BroadcastAddress;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Protect from being called multiple times.
                    try
                    {
                        Stop();
                    }
                    catch (Exception)
                    {
                    }
                }
                _disposed = true;
            }
        }

        ~Mx()
        {
            if (!_disposed)
            {
                SystemLog.Error(string.Format("GARTETRO.~Mx: not disposed!"));
            }
        }

        public Network Network { get { return _network; } }

        /// <summary>
        /// The queue is created before the socket opens so the receive handler has somewhere to put
        /// replies. If the socket fails, the queue is disposed again and no thread is created, so
        /// IsStarted stays false. The thread starts last, after the first broadcast time is set.
        /// </summary>
        public bool Start()
        {
            if (Debug) SystemLog.Debug(string.Format("{0}.Start", this));

            bool started = false;
            if (!IsStarted())
            {
                _receivedPdus = new ThreadSafeQueue<ReceivedPduEventArgs>();
                if (OpenSocket())
                {
                    // ThreadIdle is passed as the thread's callback. It paces itself with its own
                    // sleep, so each round's work happens inside that callback.
                    _thread = new MyThread(
                        GetType().Name,
                        null,
                        new MyThread.Callback(ThreadIdle),
                        null,
                        null
                    );
                    // The first broadcast goes out about 100 ms after start instead of after a
                    // full IdleTime.
                    _nextBroadcastTime = DateTime.Now + TimeSpan.FromMilliseconds((double)InitIdleTime);
                    _thread.Start();
                    started = true;
                }
                else
                {
                    try { _receivedPdus.Dispose(); }
                    catch { }
                    _receivedPdus = null;
                }
            }
            else
            {
                SystemLog.Warning(string.Format("Mx.Start: already started"));
            }

            return started;
        }

        /// <summary>
        /// The socket closes first so no more replies are queued, then the thread is stopped and
        /// disposed, the counters are reset and the queue is released. If not started, it does
        /// nothing and logs nothing.
        /// </summary>
        public void Stop()
        {
            if (Debug) SystemLog.Debug(string.Format("{0}.Stop", this));
            if (IsStarted())
            {
                CloseSocket();
                try { _thread.Stop(); }
                catch (Exception) { }
                try { _thread.Dispose(); }
                catch (Exception) { }
                _thread = null;
                _reqId = 0;
                _ns = 0;
                try { _receivedPdus.Dispose(); }
                catch { }
                _receivedPdus = null;
            }
        }

        /// <summary>
        /// Start creates the thread only after the socket opens, and Stop nulls it, so a non-null
        /// thread means fully started.
        /// </summary>
        public bool IsStarted()
        {
            return _thread != null;
        }

        public override string ToString()
        {
            return string.Format("Mx( {0} )", _network.InterfaceAddress);
        }

        /// <summary>
        /// Runs in its own thread: periodically broadcasts the detection requests and processes received replies.
        /// </summary>
        /// <param name="thread"></param>
        private void ThreadIdle(MyThread thread)
        {
            System.Threading.Thread.Sleep(ProcessThreadIdleSleepTime);

            // With the default IdleTime of 60000, a broadcast round runs about once a minute. The
            // next time is set before sending, so send duration does not delay the following
            // round.
            if (DateTime.Now > _nextBroadcastTime)
            {
                _nextBroadcastTime = DateTime.Now + TimeSpan.FromMilliseconds((double)IdleTime);

                // A 1 ms pause before each PDU spaces the broadcasts slightly apart.
                System.Threading.Thread.Sleep(1);
                Frames frames = new Frames();
                // First request: a single Get frame on group 1, variable 0xFF. It uses the same
                // header values as the second request and fresh counter values.
                frames.Add(new Frame(1, 0xFF, Frame.Actions.Get, null));
                Pdu pdu = new Pdu(Pdu.Types.Request, 0xFFFF, GetNextReqId(), GetNextNs(), 0xFFFF, frames);
                SendPdu(pdu, _broadcastAddress);

                System.Threading.Thread.Sleep(1);
                frames = new Frames();
                // Second request: a Set on group 1, variable 0x0B with the string "65535", then
                // Gets for variables 0x01 and 0x03 through 0x0B. Those Gets supply the fields that
                // the reply loop below reads back. Variable 0x02 is not requested.
                frames.Add(new Frame(1, 0x0B, Frame.Actions.Set, Frame.GetStringAsData("65535")));
                frames.Add(new Frame(1, 0x01, Frame.Actions.Get, null));
                frames.Add(new Frame(1, 0x03, Frame.Actions.Get, null));
                frames.Add(new Frame(1, 0x04, Frame.Actions.Get, null));
                frames.Add(new Frame(1, 0x05, Frame.Actions.Get, null));
                frames.Add(new Frame(1, 0x06, Frame.Actions.Get, null));
                frames.Add(new Frame(1, 0x07, Frame.Actions.Get, null));
                frames.Add(new Frame(1, 0x08, Frame.Actions.Get, null));
                frames.Add(new Frame(1, 0x09, Frame.Actions.Get, null));
                frames.Add(new Frame(1, 0x0A, Frame.Actions.Get, null));
                frames.Add(new Frame(1, 0x0B, Frame.Actions.Get, null));
                pdu = new Pdu(Pdu.Types.Request, 0xFFFF, GetNextReqId(), GetNextNs(), 0xFFFF, frames);
                SendPdu(pdu, _broadcastAddress);
            }

            // The loop treats a null result as an empty queue.
            ReceivedPduEventArgs e = _receivedPdus.Dequeue();

            // At most 100 replies are processed per call, so a burst of replies cannot stall the
            // broadcast timer for long.
            int busy = InitIdleTime;
            while (e != null && busy-- > 0)
            {
                try
                {
                    // Replies with any other module address in the header are ignored.
                    if (e.Pdu.ModAddr == 0 || e.Pdu.ModAddr == 0xFFFF)  // Only mod and gateway
                    {
                        // Frame variables of group 1 map in order: 0x01 article code, 0x03 product
                        // name, 0x04 description, 0x05 serial number, 0x06 version, 0x07 and 0x08
                        // user labels, 0x09 software article code, 0x0A module address, 0x0B
                        // parent module address. Missing strings become null and missing integers
                        // become 0.
                        DetectedDevice detectedDevice = new DetectedDevice(_network, e.RemoteIPAddress, e.Pdu.Mid, e.Pdu.ModAddr,
                            GetFrameValueString(e.Pdu, 0x01, 0x01),
                            GetFrameValueString(e.Pdu, 0x01, 0x03),
                            GetFrameValueString(e.Pdu, 0x01, 0x04),
                            GetFrameValueString(e.Pdu, 0x01, 0x05),
                            GetFrameValueString(e.Pdu, 0x01, 0x06),
                            GetFrameValueString(e.Pdu, 0x01, 0x07),
                            GetFrameValueString(e.Pdu, 0x01, 0x08),
                            GetFrameValueString(e.Pdu, 0x01, 0x09),
                            GetFrameValueInt(e.Pdu, 0x01, 0x0A),
                            GetFrameValueInt(e.Pdu, 0x01, 0x0B),
                            e.Pdu);
                        _owner.DeviceDetected(detectedDevice);
                    }
                }
                catch
                {
                }
                // Any exception while building or reporting one reply is swallowed above, so the
                // loop continues with the next queued reply.
                e = _receivedPdus.Dequeue();
            }
        }

        /// <summary>
        /// Returns the data of the first value frame that matches both group and variable, in frame
        /// order, or null when the PDU has no such frame.
        /// </summary>
        private string GetFrameValueString(Pdu pdu, int grp, int var)
        {
            if (pdu.HasFrames())
            {
                foreach (Frame frame in pdu.Frames)
                {
                    if (frame.IsValue() && frame.HasGrp(grp) && frame.HasVar(var))
                    {
                        return frame.GetDataAsString();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetFrameValueString, but reads the data as an integer; a missing frame
        /// gives 0, which cannot be told apart from a real 0.
        /// </summary>
        private int GetFrameValueInt(Pdu pdu, int grp, int var)
        {
            if (pdu.HasFrames())
            {
                foreach (Frame frame in pdu.Frames)
                {
                    if (frame.IsValue() && frame.HasGrp(grp) && frame.HasVar(var))
                    {
                        return frame.GetDataAsInt(0);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// All adapter settings come from Program.Options and are applied before Start. An
        /// unparsable client server address is ignored, leaving that property as the adapter sets
        /// it. The receive handler is attached only after a successful start; on failure the
        /// adapter is closed and _socket ends up null.
        /// </summary>
        private bool OpenSocket()
        {
            bool opened = false;
            _socket = new Adapter(
                _network,
                new SystemLog.Adapter()
            );
            _socket.ConnectionType = Program.Options.MxSocketConnectionType;
            _socket.RemoteControlServerEnabled = Program.Options.MxSocketRcServerEnabled;
            _socket.RemoteServerConnectionsAllowed = Program.Options.MxSocketRemoteServerConnectionsAllowed;
            _socket.MaxServerConnectionsCount = Program.Options.MxSocketMaxServerConnectionsCount;
            _socket.ServerConnectionIdleTimeMilliseconds = Program.Options.MxSocketServerConnectionIdleTimeMilliseconds;
            try
            {
                _socket.ClientConnectionServerAddress = IPAddress.Parse(Program.Options.MxSocketClientConnectionServerAddress);
            }
            catch
            {
            }

            if (_socket.Start())
            {
                _socket.ReceivedPdu += new ReceivedPduEventHandler(ReceivedPduEventHandler);
                opened = true;
            }
            else
            {
                CloseSocket();
                if (Debug) SystemLog.Debug(string.Format("{0}.OpenSocket: Could not start MX socket adapter", this));
            }

            return opened;
        }

        /// <summary>
        /// Each step is wrapped on its own, so an adapter that fails mid-shutdown, or a null
        /// _socket, still leaves _socket null. Removing a newly created delegate works because
        /// delegates compare equal by target and method.
        /// </summary>
        private void CloseSocket()
        {
            try { _socket.ReceivedPdu -= new ReceivedPduEventHandler(ReceivedPduEventHandler); }
            catch { }
            try { _socket.Stop(); }
            catch { }
            try { _socket.Dispose(); }
            catch { }
            _socket = null;
        }

        /// <summary>
        /// Runs on the adapter's thread and only queues work. Requests and PDUs without frames are
        /// dropped here, so the worker sees only replies or unsolicited PDUs that carry frames.
        /// </summary>
        private void ReceivedPduEventHandler(object sender, ReceivedPduEventArgs e)
        {
            if (e != null && (e.Pdu.IsReply() || e.Pdu.IsUnsolicited()) && e.Pdu.HasFrames())
                _receivedPdus.Enqueue(e);
        }

        /// <summary>
        /// Wraps within 16 bits: 65535 is followed by 0. Because the counter starts at 0, the first
        /// request after Start uses 1.
        /// </summary>
        private int GetNextReqId()
        {
            _reqId = (_reqId + 1) % 0x10000;
            return _reqId;
        }

        /// <summary>
        /// Wraps within 8 bits: 255 is followed by 0.
        /// </summary>
        private int GetNextNs()
        {
            _ns = (_ns + 1) % 0x100;
            return _ns;
        }

        /// <summary>
        /// Returns false, never throws, and logs a message when the Mx is not started, when the
        /// adapter reports an error, or when an exception occurs.
        /// </summary>
        public bool SendPdu(Pdu pdu, IPAddress remoteIpAddress)
        {
            if (Debug) SystemLog.Debug(string.Format("{0}.SendPdu( {1}, {2} )", this, pdu, remoteIpAddress));
            bool sent = false;
            try
            {
                if (IsStarted())
                {
                    Error error = _socket.SendPdu(pdu, remoteIpAddress);
                    if (Error.IsOK(error))
                    {
                        sent = true;
                    }
                    else
                    {
                        SystemLog.Warning(string.Format("{0}.SendPdu: Error: {1}", this, error.GetMessageEx()));
                    }
                }
                else
                {
                    SystemLog.Warning(string.Format("{0}.SendPdu: not started", this));
                }
            }
            catch (Exception e)
            {
                SystemLog.Error(string.Format("Mx.SendPdu: Exception: {0}", e.Message));
            }
            return sent;
        }
    }
}
