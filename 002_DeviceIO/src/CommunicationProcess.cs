/*
 * Base for a process serving one Connection: it stores a name and the connection, tracks a started
 * flag and a transparent-mode flag, and offers a mutex through Claim and Release. Start and Stop
 * only toggle the flag. Transparent mode can be enabled only when an override of
 * TransparentModeSupported returns true. Finished ends the connection by queueing a close request
 * on its Port instead of closing it directly.
 */
namespace DeviceIO
{
    using System;
    using System.Threading;

    /// <summary>
    /// Abstract device server implementations.
    /// A communication process handles requests and/or responses for a certain 
    /// network device type.
    /// 
    /// May need to be hooked up to communication channels.
    /// </summary>
    public class CommunicationProcess : IDisposable
    {
        public const int AnyAddress = -1;

        private String _name;

        private Connection _connection;

        /// <summary>
        /// Used only by Claim and Release; it is nulled in Dispose, after which neither can be
        /// used.
        /// </summary>
        private Mutex _serviceMutex = new Mutex();

        private bool _started = false;
        private bool _transparentModeEnabled = false;

        public CommunicationProcess(string name, Connection connection)
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("CommunicationProcess.Constructor( {0}, {1} )", name, connection));

            _name = name;
            _connection = connection;
        }

        #region IDisposable members
        #region DISPOSE
        bool _disposed = false;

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
                    try
                    {
                        _serviceMutex.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    _serviceMutex = null;
                }

                // Note disposing has been done.
                _disposed = true;

            }
        }

        /// <summary>
        /// Only logs when Dispose was never called.
        /// </summary>
        ~CommunicationProcess()
        {
            if (!_disposed)
            {
                Obnenex.SystemLog.Error(string.Format("DeviceIO.~CommunicationProcess: not disposed!"));
            }
        }
        #endregion
        #endregion

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public override string ToString()
        {
            return ThisString;
        }

        private string ThisString
        {
            get
            {
                return string.Format("CommunicationProcess( {0}, {1} )", _name, _connection);
            }
        }

        protected Connection Connection
        {
            get
            {
                return _connection;
            }
        }

        /// <summary>
        /// Returns true only on the change from stopped to started; a repeated call logs a warning
        /// and returns false.
        /// </summary>
        public virtual bool Start()
        {
            bool result = false;

            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Start()", ThisString));

            if (!IsStarted())
            {
                _started = true;
                result = true;
            }
            else
            {
                Obnenex.SystemLog.Warning(string.Format("{0}: already started", string.Format("{0}.Start()", ThisString)));
            }

            return result;
        }

        /// <summary>
        /// Clears the flag; calling it while stopped has no effect.
        /// </summary>
        public virtual void Stop()
        {
            if (IsStarted())
            {
                _started = false;
            }
            else
            {
            }
        }

        private bool IsStarted()
        {
            return _started;
        }

        /// <summary>
        /// False here, so EnableTransparentMode cannot succeed unless a subclass overrides this.
        /// </summary>
        public virtual bool TransparentModeSupported
        {
            get
            {
                return false;
            }
        }

        #region Transparent mode
        //---------------------------------------------------------------------
        public bool TransparentModeEnabled
        {
            get
            {
                return _transparentModeEnabled;
            }
        }

        //---------------------------------------------------------------------
        public virtual bool EnableTransparentMode()
        {
            // Sets the flag to the supported value, so without support the call returns false and
            // the mode stays disabled.
            _transparentModeEnabled = TransparentModeSupported;
            return _transparentModeEnabled;
        }

        //---------------------------------------------------------------------
        public virtual void DisableTransparentMode()
        {
            _transparentModeEnabled = false;
        }
        #endregion

        #region Claim / Release

        //---------------------------------------------------------------------
        public bool Claim(int millisecondsTimeout = Timeout.Infinite)
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Claim( {1} )", ThisString, millisecondsTimeout));

            // Logs and returns false on timeout. A true result must be paired with Release on the
            // same thread, because ReleaseMutex requires the caller to own the mutex.
            if (!_serviceMutex.WaitOne(millisecondsTimeout))
            {
                Obnenex.SystemLog.Error(string.Format("{0}: Timeout", string.Format("{0}.Claim( {1} )", ThisString, millisecondsTimeout)));
                return false;
            }
            return true;
        }

        //---------------------------------------------------------------------
        public void Release()
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Release()", ThisString));
            _serviceMutex.ReleaseMutex();
        }
        #endregion

        #region Finished
        //---------------------------------------------------------------------
        public void Finished()
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Finished()", ThisString));

            // If either the connection or its port is missing, a warning is logged and nothing is
            // closed.
            Connection connection = Connection;
            if (connection != null)
            {
                Port port = connection.Port;
                if (port != null)
                {
                    // Closing is handed to the port's request handling, not done inside this call.
                    port.AddRequest(new Port.CloseConnectionRequest(connection));
                }
                else
                {
                    Obnenex.SystemLog.Warning(string.Format("{0}: no connection", string.Format("{0}.Finished()", ThisString)));
                }
            }
            else
            {
                Obnenex.SystemLog.Warning(string.Format("{0}: no connection", string.Format("{0}.Finished()", ThisString)));
            }
        }
        #endregion

        //---------------------------------------------------------------------
        public static bool Debug = false;
    }
}
