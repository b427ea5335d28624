using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Obnenex;

namespace GARTETRO
{
    /// <summary>A task that checks whether a device is connected or not.</summary>
    /// <remarks>IMPORTANT: make sure you dispose of a task when you're not using it anymore!</remarks>
    public class PingTask : Task
    {
        /// <summary>
        /// Timeout in milliseconds, passed to Ping.Send; the default allows three seconds for a
        /// reply.
        /// </summary>
        public const int DefaultPingTimeout = 3000;

        private string _hostname;
        private int _timeout;
        private Runner _runner;
        private PingReply _pingReply;
        private bool _disposed;

        public PingTask(string hostname, int timeout = DefaultPingTimeout)
        {
            _hostname = hostname;
            _timeout = timeout;
            _runner = new Runner(_hostname, _timeout);
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Any failure while disposing the runner is swallowed so the task is still
                    // marked disposed and the base class still cleans up.
                    try { _runner.Dispose(); }
                    catch { }
                    _runner = null; // don't use this runner anymore
                }

                _disposed = true;
            }
            base.Dispose(disposing);
        }

        ~PingTask()
        {
            // Only reports a missed Dispose; it releases nothing, since the runner may already
            // have been finalized.
            if (!_disposed)
                SystemLog.Error(string.Format("GARTETRO.~PingTask: not disposed!"), false);
        }

        public override void Run()
        {
            try
            {
                // Waits without limit here because the ping itself is bounded by the timeout; an
                // unexpected result type yields null.
                _pingReply = _runner.Run(-1) as PingReply;
            }
            catch (Exception e)
            {
                // An abort from StopRun is expected and only logged at debug level; any other
                // failure is logged as an error.
                if (e is System.Threading.ThreadAbortException)
                    SystemLog.Debug(string.Format("Ping device {0}: Aborted", _hostname), false);
                else
                    SystemLog.Error(string.Format("Ping device {0} failed: {1}", _hostname, e.Message), false);
            }

            // Runs after the ping even when it failed, so the base task always completes.
            base.Run();
        }

        public override void StopRun()
        {
            // After disposal the runner is null and this throws; the exception is swallowed so the
            // base stop still runs.
            try { _runner.Abort(); }
            catch { }
            base.StopRun();
        }

        /// <summary>Get the host name of the device.</summary>
        public string Hostname { get { return _hostname; } }

        /// <summary>Get the reply to a ping.</summary>
        /// <returns>The ping reply, or null if the device is not connected or has not yet replied.</returns>
        public PingReply PingReply { get { return _pingReply; } }

        /// <summary>Check whether the device is connected or not.</summary>
        public bool IsOK()
        {
            return _pingReply != null && _pingReply.Status == IPStatus.Success;
        }

        /// <summary>Get the IP address of the device that was pinged.</summary>
        public IPAddress IPAddress
        {
            get
            {
                // An unconnected device reports the zero address instead of null.
                if (!IsOK())
                    return new IPAddress(0);

                return _pingReply.Address;
            }
        }

        public override string ToString()
        {
            return string.Format("PingTask( {0}, {1} )", _hostname, _timeout);
        }

        /// <summary>A runner that can be aborted if no reply is received in time.</summary>
        public class Runner : Obnenex.Runner
        {
            private string _hostname;
            private int _timeout;
            private bool _disposed;

            public Runner(string hostname, int timeout)
            {
                _hostname = hostname;
                _timeout = timeout;
            }

            protected override void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    // Stops a ping that is still running before the runner is released.
                    if (disposing)
                        Abort();

                    _disposed = true;
                }
                base.Dispose(disposing);
            }

            protected override Object OnRun(Obnenex.Runner runner)
            {
                PingReply pingReply = null;
                try
                {
                    // Any error, such as an unresolvable host name, yields a null reply, which the
                    // task treats as not connected.
                    pingReply = new Ping().Send(_hostname, _timeout);
                }
                catch
                {
                }
                return pingReply;
            }
        }
    }
}
