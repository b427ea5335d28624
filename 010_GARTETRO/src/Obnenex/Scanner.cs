using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Obnenex
{
    public class Scanner : IDisposable
    {
        public class ItemFactory
        {
            /// <summary>
            /// The base returns null, and subclasses create the concrete item.
            /// </summary>
            public virtual Item New(IPAddress ipAddress, int timeout)
            {
                return null as Item;
            }
        }

        /// <summary>
        /// Each factory is keyed by the Name of the item type it creates.
        /// </summary>
        public static Dictionary<string, ItemFactory> ItemFactories = new Dictionary<string, ItemFactory>()
        {
            { Ping.Name,            new PingFactory() },
            { HttpConnection.Name,  new HttpConnectionFactory() },
            { TelnetConnection.Name,new TelnetConnectionFactory() },
            { FtpConnection.Name,   new FtpConnectionFactory() },
            { RtspConnection.Name,  new RtspConnectionFactory() },
            { SpiConnection.Name,   new SpiConnectionFactory() },
        };

        public class Item
        {
            public const int DefaultTimeout = 250; // ms

            private IPAddress _ipAddress;
            private int _timeout;

            public Item(IPAddress ipAddress, int timeout)
            {
                _ipAddress = ipAddress;
                _timeout = timeout;
            }

            public IPAddress IpAddress
            {
                get { return _ipAddress; }
            }

            public int Timeout
            {
                get { return _timeout; }
            }

            /// <summary>
            /// Every concrete item must override this, because the base throws.
            /// </summary>
            public virtual bool Scan()
            {
                throw new Exception("Scanner.Item.Scan: should not be here.");
            }
        }

        public class PingFactory : ItemFactory
        {
            public override Item New(IPAddress ipAddress, int timeout)
            {
                return new Ping(ipAddress, timeout);
            }
        }

        public class Ping : Item
        {
            public const string Name = "PING";

            public static IPAddress Check(string hostname, int timeout = Item.DefaultTimeout)
            {
                IPAddress rv = null;

                System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                PingReply reply = null;

                // Send errors, such as a name that cannot be resolved, are swallowed and give
                // null.
                try { reply = ping.Send(hostname, timeout); }
                catch (Exception ex) { }
                // Returns the address that replied, or null on a timeout or any other status.
                if ((reply != null) && (reply.Status == IPStatus.Success)) rv = reply.Address;

                return rv;
            }

            public Ping(IPAddress ipAddress, int timeout = Item.DefaultTimeout)
                : base(ipAddress, timeout) 
            { 
            }

            public override bool Scan()
            {
                return Ping.Check(IpAddress.ToString(), Timeout) != null;
            }
        }

        public class TcpConnection : Item
        {
            public TcpConnection(IPAddress ipAddress, int port, int timeout = Item.DefaultTimeout)
                : base(ipAddress, timeout) 
            {
                _port = port;
            }

            public int Port
            {
                get { return _port; }
            }

            public override bool Scan()
            {
                return Check(IpAddress, Port, Timeout);
            }

            private int _port;

            public static bool Check(IPAddress ipAddress, int port, int timeout = Item.DefaultTimeout)
            { 
                bool rv = false;

                TcpConnectionCheck check = new TcpConnectionCheck(ipAddress, port);

                // Start fails only on a check that is already started, so a fresh one always runs,
                // and Dispose is called either way. With the default 250 ms, a host whose port
                // takes longer to accept counts as not found.
                if (check.Start()) 
                {
                    check.Wait(timeout);
                    if (check.CheckOk()) rv = true;
                }
                check.Dispose();

                return rv;
            }

            public class TcpConnectionCheck : IDisposable
            {
                public TcpConnectionCheck(IPAddress ipAddress, int port)
                {
                    _ipAddress = ipAddress;
                    _port = port;
                }

                public bool Start()
                {
                    bool rv = false;

                    if (!IsStarted())
                    {
                        // Cleared so a restarted check does not report an earlier success.
                        _checkOk = false;

                        // Avoid 3 second wait for "host did not connect properly"
                        _tcpClient = new TcpClient(AddressFamily.InterNetwork);

                        _thread = new MyThread("TcpConnectionCheck", null, ThreadProc, ThreadStopping);
                        // Reset before the thread starts, so a Set left from an earlier check
                        // cannot end Wait at once.
                        _threadFinishedEvent.Reset();
                        _thread.Start();
                        rv = true;
                    }

                    return rv;
                }

                public void Stop()
                {
                    if (IsStarted()) 
                    {
                        try { _tcpClient.Close(); } catch (Exception ex) { }
                        try { _thread.Stop(100); } catch (Exception ex) { }

                        try { _thread.Dispose(); } catch (Exception ex) { }
                        _thread = null;

                        _tcpClient = null;
                    }
                }

                public bool IsStarted()
                {
                    return _thread != null;
                }

                public bool IsRunning()
                {
                    return IsStarted() && _thread.IsAlive();
                }

                public void Wait(int timeoutMilliseconds = System.Threading.Timeout.Infinite)
                {
                    if (IsStarted()) 
                    {
                        _threadFinishedEvent.WaitOne(timeoutMilliseconds);
                        // Stop closes the TcpClient, which aborts a Connect still pending when the
                        // timeout ran out. That attempt then counts as failed.
                        Stop();
                    }
                }

                public bool CheckOk()
                {
                    return _checkOk;
                }

                private MyThread _thread;
                private IPAddress _ipAddress;
                private int _port;
                private TcpClient _tcpClient;
                private bool _checkOk;
                private System.Threading.EventWaitHandle _threadFinishedEvent = new EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);

                private void ThreadProc(MyThread thread)
                {
                    try
                    {
                        // Using TcpClient allows us to abort the connection
                        _tcpClient.Connect(_ipAddress, _port);
                        // Set only when Connect returns without an exception.
                        _checkOk = true;
                    }
                    catch (Exception ex) { }

                    thread.StopRequest();
                }

                private void ThreadStopping(MyThread thread)
                {
                    _threadFinishedEvent.Set();
                }

                #region IDisposable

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
                            // Stop must come before the event is disposed, because the connect
                            // thread's ThreadStopping still sets it.
                            Stop();

                            try { _threadFinishedEvent.Dispose(); } catch (Exception ex) { }
                            _threadFinishedEvent = null;
                        }

                        _disposed = true;
                    }
                }

                /// <summary>
                /// Only logs a missing Dispose and releases nothing.
                /// </summary>
                ~TcpConnectionCheck()
                {
                    if (!_disposed)
                    {
                        SystemLog.Error(
                            String.Format("Obnenex.Scanner.~TcpConnectionCheck: not disposed!")
                            );
                    }
                }

                private bool _disposed = false;

                #endregion
            } // end of class TcpConnectionCheck

        }

        public class TelnetConnectionFactory : ItemFactory
        {
            public override Item New(IPAddress ipAddress, int timeout)
            {
                return new TelnetConnection(ipAddress, TelnetConnection.DefaultPort, timeout);
            }
        }

        public class TelnetConnection : TcpConnection
        {
            public const string Name = "Telnet";
            public const int DefaultPort = 23;

            public TelnetConnection(IPAddress ipAddress, int port = DefaultPort, int timeout = Item.DefaultTimeout)
                : base(ipAddress, port, timeout) 
            {
            }
        }

        public class FtpConnectionFactory : ItemFactory
        {
            public override Item New(IPAddress ipAddress, int timeout)
            {
                return new FtpConnection(ipAddress, FtpConnection.DefaultPort, timeout);
            }
        }

        public class FtpConnection : TcpConnection
        {
            public const string Name = "FTP";
            public const int DefaultPort = 21;

            public FtpConnection(IPAddress ipAddress, int port = DefaultPort, int timeout = Item.DefaultTimeout)
                : base(ipAddress, port, timeout)
            {
            }
        }

        public class HttpConnectionFactory : ItemFactory
        {
            public override Item New(IPAddress ipAddress, int timeout)
            {
                return new HttpConnection(ipAddress, HttpConnection.DefaultPort, timeout);
            }
        }

        public class HttpConnection : TcpConnection
        {
            public const string Name = "HTTP";
            public const int DefaultPort = 80;

            public HttpConnection(IPAddress ipAddress, int port = DefaultPort, int timeout = Item.DefaultTimeout)
                : base(ipAddress, port, timeout)
            {
            }
        }

        public class RtspConnectionFactory : ItemFactory
        {
            public override Item New(IPAddress ipAddress, int timeout)
            {
                return new RtspConnection(ipAddress, RtspConnection.DefaultPort, timeout);
            }
        }

        public class RtspConnection : TcpConnection
        {
            public const string Name = "RTSP";
            public const int DefaultPort = 554;

            public RtspConnection(IPAddress ipAddress, int port = DefaultPort, int timeout = Item.DefaultTimeout)
                : base(ipAddress, port, timeout)
            {
            }
        }

        public class SpiConnectionFactory : ItemFactory
        {
            public override Item New(IPAddress ipAddress, int timeout)
            {
                return new SpiConnection(ipAddress, SpiConnection.DefaultPort, SpiConnection.DefaultUsername, SpiConnection.DefaultPassword, timeout);
            }
        }

        public class SpiConnection : HttpConnection
        {
            public const string Name = "SPI";
            public const string DefaultUsername = "Admin";
            public const string DefaultPassword = "1234";

            public SpiConnection(IPAddress ipAddress, 
                int port = DefaultPort, 
                string username = DefaultUsername, string password = DefaultPassword, 
                int timeout = Item.DefaultTimeout
                )
                : base(ipAddress, port, timeout)
            {
                _username = username;
                _password = password;
            }

            public string Username
            {
                get { return _username; }
            }

            public string Password
            {
                get { return _password; }
            }

            public string ModelName
            {
                get { return _modelName; }
            }

            public static string Check(IPAddress ipAddress, int port = DefaultPort, string username = DefaultUsername, string password = DefaultPassword, int timeout = Item.DefaultTimeout)
            {
                string rv = null;

                // The short TCP check runs first, so the HTTP request, which has its own timeout,
                // goes only to hosts with the port open.
                if (TcpConnection.Check(ipAddress, port, timeout))
                {
                    string key = "General.Brand.ModelName";
                    System.Net.WebRequest test = System.Net.WebRequest.Create(String.Format(
                        "http://{0}:{1}/api/param.cgi?req={2}", ipAddress, port, key
                        ));
                    test.Method = "GET";
                    // Credentials are sent only with a non-empty user name. A null password
                    // becomes an empty one.
                    if (!String.IsNullOrEmpty(username))
                    {
                        test.PreAuthenticate = true;
                        System.Net.NetworkCredential nc = new System.Net.NetworkCredential(username, password != null ? password : "");
                        test.Credentials = nc;
                    }
                    // Any failure in the request or while reading leaves the result null.
                    try
                    {
                        System.IO.StreamReader tr = new System.IO.StreamReader(test.GetResponse().GetResponseStream());
                        while (!tr.EndOfStream)
                        {
                            // The response is read as key=value lines. Lines with more or fewer
                            // than one '=' are skipped, the key is matched case-insensitively, and
                            // the first non-empty value wins: "general.brand.modelname = X1" gives
                            // "X1".
                            string[] line = tr.ReadLine().Split(new char[] { '=' });
                            if (line.Length == 2 && line[0].Trim().ToLower() == key.ToLower() && line[1].Trim().Length > 0)
                            {
                                rv = line[1].Trim();
                                break;
                            }
                        }
                        tr.Dispose();
                    }
                    catch (Exception ex) { }
                }

                return rv;
            }

            /// <summary>
            /// The item counts as found only when a model name was read. ModelName is replaced on
            /// every scan, with null on failure.
            /// </summary>
            public override bool Scan()
            {
                _modelName = SpiConnection.Check(IpAddress, Port, Username, Password, Timeout);
                return _modelName != null;
            }

            private string _username;
            private string _password;
            private string _modelName;
        }

        public Scanner(List<Item> items)
        {
            _items = items;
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
                    try { Reset(); }
                    catch (Exception ex) { }

                    try { _finishedEvent.Dispose(); }
                    catch (Exception ex) { }
                    _finishedEvent = null;
                }

                _disposed = true;
            }
        }

        ~Scanner()
        {
            if (!_disposed)
            {
                SystemLog.Error(
                    String.Format("Obnenex.~Scanner: not disposed!")
                    );
            }
        }

        private bool _disposed = false;

        public List<Item> Items 
        { 
            get { return _items; } 
        }

        public int TodoCount
        {
            get { return _items.Count; }
        }

        public int DoneCount
        {
            get { return _doneCount; }
        }

        // Only valid after thread has finished.
        public List<Item> FoundItems 
        { 
            get { return _foundItems; } 
        }

        public System.Threading.EventWaitHandle FinishedEvent 
        { 
            get { return _finishedEvent; } 
        }

        public void Reset()
        {
            // Stop comes first so a running thread does not add to _foundItems while the list is
            // cleared.
            Stop();
            _doneCount = 0;
            _foundItems.Clear();
        }

        public void Start()
        {
            if (!IsStarted())
            {
                _finishedEvent.Reset();
                _thread = new MyThread("Scanner", null, ThreadIdle, ThreadStopping);
                _thread.Start();
            }
        }

        public void Stop(int millisecondsTimeout = Timeout.Infinite)
        {
            if (IsStarted())
            {
                try { _thread.Stop(millisecondsTimeout); }
                catch (Exception ex) { }

                try { _thread.Dispose(); }
                catch (Exception ex) { }
                _thread = null;

                _finishedEvent.Reset();
            }
        }

        public bool IsStarted()
        {
            return _thread != null;
        }

        public bool IsAlive()
        {
            // WaitOne(0) only polls the event and never blocks.
            return IsStarted() && !_finishedEvent.WaitOne(0);
        }

        public bool IsFinished()
        {
            return IsStarted() && _finishedEvent.WaitOne(0);
        }

        #region private

        private List<Item> _items;
        private int _doneCount;
        private List<Item> _foundItems = new List<Item>();
        private System.Threading.EventWaitHandle _finishedEvent = new EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);
        private MyThread _thread;

        /// <summary>
        /// Scans at most one item per call. _doneCount grows only after the result is stored, so
        /// DoneCount always points at the item still being scanned. When all items are done the
        /// thread is asked to stop, and ThreadStopping then sets FinishedEvent.
        /// </summary>
        private void ThreadIdle(MyThread thread)
        {
            if (_doneCount < TodoCount)
            {
                if (_items[_doneCount].Scan())
                {
                    _foundItems.Add(_items[_doneCount]);
                }
                _doneCount++;
            }
            else
            {
                _thread.StopRequest();
            }
        }

        private void ThreadStopping(MyThread thread)
        {
            _finishedEvent.Set();
        }

        #endregion private
    }

    public class ScannerWorker : Worker, IDisposable
    {
        public const int DefaultMaxThreadCount = 16;

        private const long AllOnes = 0xffffffffL;

        private System.Net.IPAddress _startIpAddress;
        private System.Net.IPAddress _endIpAddress;
        private System.Net.IPAddress _subnetMask;
        private Scanner.ItemFactory _itemFactory;
        private int _itemScanTimeout;
        private int _maxThreadCount;

        private long _startIpAddressAsLong;
        private long _endIpAddressAsLong;
        private long _subnetMaskAsLong;

        public ScannerWorker(System.Net.IPAddress startIpAddress, System.Net.IPAddress endIpAddress, System.Net.IPAddress subnetMask, 
            Scanner.ItemFactory itemFactory = null, int itemScanTimeout = Scanner.Item.DefaultTimeout, int maxThreadCount = DefaultMaxThreadCount)
        {
            _startIpAddress = startIpAddress;
            _endIpAddress = endIpAddress;
            _subnetMask = subnetMask;
            // A null factory means ping scanning.
            _itemFactory = itemFactory != null ? itemFactory : new Obnenex.Scanner.PingFactory();
            _itemScanTimeout = itemScanTimeout;
            _maxThreadCount = maxThreadCount;

            _startIpAddressAsLong = IpAddressAsLong(_startIpAddress);
            _endIpAddressAsLong = IpAddressAsLong(_endIpAddress);
            _subnetMaskAsLong = IpAddressAsLong(_subnetMask);

            this.Name = "Scanning";
            this.Description = String.Format("Scanning for devices in the IP range {0} to {1}", _startIpAddress, _endIpAddress);
            this.Info = "Scanning";
        }

        private List<Scanner> _scanners;
        private Mutex _scannersMutex = new Mutex();
		private bool _disposed = false;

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
                    try { _scannersMutex.Dispose(); }
                    catch (Exception ex) { }
                    _scannersMutex = null;
                }

                _disposed = true;
            }
        }

        ~ScannerWorker()
        {
            if (!_disposed)
            {
                SystemLog.Error(
                    String.Format("Obnenex.~ScannerWorker: not disposed!")
                    );
            }
        }

        // Only valid after Run() has finished.
        public List<Scanner.Item> FoundItems 
        { 
            get { return _foundItems; } 
        }
        private List<Scanner.Item> _foundItems = new List<Scanner.Item>();

        public override void Run()
        {
            _foundItems.Clear();

            // Zero means an address that is not IPv4, or 0.0.0.0. A reversed range or a zero mask
            // also scans nothing and leaves FoundItems empty.
            if ((_startIpAddressAsLong <= 0) ||
                (_endIpAddressAsLong <= 0) ||
                (_startIpAddressAsLong > _endIpAddressAsLong) ||
                (_subnetMaskAsLong <= 0)) return;

            {
                #region prepare
                this.Info = "Preparing...";
                List<Scanner.Item> items = new List<Scanner.Item>();
                for (long ipAddressAsLong = _startIpAddressAsLong; ipAddressAsLong <= _endIpAddressAsLong; ipAddressAsLong = GetNextIpAddress(ipAddressAsLong))
                {
                    IPAddress ipAddress = LongAsIpAddress(ipAddressAsLong);
                    this.Info = String.Format("Preparing... {0}", ipAddress.ToString());
                    items.Add(_itemFactory.New(ipAddress, _itemScanTimeout));
                }

                if (items.Count == 0) return;
                #endregion

                #region scan
                int maxThreadCount = _maxThreadCount;
                // There are never more scanners than items, so no scanner starts with an empty
                // list.
                if (items.Count < maxThreadCount) maxThreadCount = items.Count;

                List<List<Scanner.Item>> itemsLists = new List<List<Scanner.Item>>();
                for (int i = 0; i < maxThreadCount; i++)
                {
                    itemsLists.Add(new List<Scanner.Item>());
                }

                // Deals the items out round-robin. 10 items over 4 scanners gives lists of 3, 3, 2
                // and 2, and neighbouring addresses go to different scanners.
                int itemIndex = 0;
                foreach (Scanner.Item item in items)
                {
                    itemsLists[itemIndex].Add(item);
                    itemIndex = (itemIndex + 1) % maxThreadCount;
                }

                this.Info = "Starting...";

                // The list is built under the mutex, so DisposeScanners called from Aborting sees
                // either no list or a complete one. The events are copied out so the wait below
                // does not need the list.
                _scannersMutex.WaitOne();
                _scanners = new List<Scanner>();
                // maxThreadCount must stay at 64 or below, the most handles WaitHandle.WaitAll
                // accepts.
                WaitHandle[] scannerEvents = new WaitHandle[maxThreadCount];
                for (int threadIndex = 0; threadIndex < maxThreadCount; threadIndex++)
                {
                    Scanner scanner = new Scanner(itemsLists[threadIndex]);
                    _scanners.Add(scanner);
                    scannerEvents[threadIndex] = scanner.FinishedEvent;
                    scanner.Start();
                }
                _scannersMutex.ReleaseMutex();

                this.Info = "Scanning...";
                ProgressEnabled = true;

                bool waitAll = false;
                while (!waitAll)
                {
                    try
                    {
                        // The 100 ms timeout lets the progress refresh while waiting. The call
                        // returns true only when every scanner has set its FinishedEvent. If
                        // Aborting has disposed the scanners, their events are disposed too, and
                        // the exception ends the loop.
                        waitAll = WaitHandle.WaitAll(scannerEvents, 100);
                    }
                    catch (Exception ex) { break; }

                    int count = 0;
                    string scanIpAddresses = "";
                    int scanIpAddressesCount = 0;
                    _scannersMutex.WaitOne();
                    // The list is null once DisposeScanners has run, and then nothing is read from
                    // the disposed scanners.
                    if (_scanners != null)
                    {
                        for (int scannerIndex = 0; scannerIndex < maxThreadCount; scannerIndex++)
                        {
                            int doneCount = 0;
                            doneCount = _scanners[scannerIndex].DoneCount;
                            count += doneCount;
                            // DoneCount is the index of the item a scanner is still working on.
                            // This shows up to four addresses in progress and never indexes past a
                            // list.
                            if ((doneCount < itemsLists[scannerIndex].Count) &&
                                (scanIpAddressesCount < 4))
                            {
                                if (scanIpAddresses.Length > 0) scanIpAddresses += " / ";
                                scanIpAddresses += itemsLists[scannerIndex][doneCount].IpAddress.ToString();
                                scanIpAddressesCount++;
                            }
                        }
                        this.Info = "Scanning " + scanIpAddresses;
                        // Integer percent: 37 done of 254 gives 14.
                        this.Progress = count * 100 / items.Count;
                    }
                    _scannersMutex.ReleaseMutex();
                }

                // Runs only after all FinishedEvents are set, as Scanner.FoundItems requires.
                // Results are grouped per scanner, so with round-robin dealing they are not in
                // address order.
                _scannersMutex.WaitOne();
                if (_scanners != null)
                {
                    foreach (Scanner scanner in _scanners)
                    {
                        foreach (Scanner.Item item in scanner.FoundItems)
                        {
                            _foundItems.Add(item);
                        }
                    }
                }
                _scannersMutex.ReleaseMutex();
                #endregion 
            }

            DisposeScanners();
        }

        // Called in worker thread context.
        public override bool Aborting()
        {
            // Disposing the scanners makes the wait in Run end through its exception.
            DisposeScanners();
            return true;
        }

        // Called in worker thread and in UI thread context.
        private void DisposeScanners()
        {
            _scannersMutex.WaitOne();
            if (_scanners != null)
            {
                // Nulling the field under the mutex makes a second call do nothing and tells Run
                // that the scanners are gone.
                List<Scanner> scannersCopy = _scanners;
                _scanners = null;
                foreach (Scanner scanner in scannersCopy)
                {
                    try { scanner.Dispose(); }
                    catch (Exception ex) { }
                }
            }
            _scannersMutex.ReleaseMutex();
        }

        #region private
        private long GetNextIpAddress(long ipAddressAsLong)
        {
            long subnetIpAddress = ipAddressAsLong & _subnetMaskAsLong;
            // The mask is held in a long, so ~ also sets the upper 32 bits. Masking with AllOnes
            // keeps the host part inside 32 bits.
            long hostIpAddress = ipAddressAsLong & ~_subnetMaskAsLong & AllOnes;
            long hostIpAddressMaxValue = AllOnes & ~_subnetMaskAsLong;

            hostIpAddress += 1;
            if (hostIpAddress >= hostIpAddressMaxValue)
            {
                // Adds one whole subnet. For a /24 mask this is 0xFF + 1 = 256.
                subnetIpAddress += (~_subnetMaskAsLong & AllOnes) + 1;
                hostIpAddress = 1;
            }

            ipAddressAsLong = subnetIpAddress | hostIpAddress;

            return ipAddressAsLong;
        }

        private static long IpAddressAsLong(IPAddress ipAddress)
        {
            long rv = 0;
            if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
            {
                byte[] addressBytes = ipAddress.GetAddressBytes();

                if (addressBytes.Length == 4)
                {
                    rv = (((long)addressBytes[0]) << 8 * 3) | (((long)addressBytes[1]) << 8 * 2) | (((long)addressBytes[2]) << 8) | ((long)addressBytes[3]);
                }
            }
            return rv;
        }

        private static IPAddress LongAsIpAddress(long ipAddressAsLong)
        {
            // Reverses IpAddressAsLong. Each byte cast keeps only the low 8 bits of its shift.
            return new IPAddress(new byte[] { 
                (byte)(ipAddressAsLong >> 8 * 3),
                (byte)(ipAddressAsLong >> 8 * 2),
                (byte)(ipAddressAsLong >> 8), 
                (byte)(ipAddressAsLong) 
            });
        }
        #endregion private
    }
}
