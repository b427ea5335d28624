/*
 * Wraps a byte stream supplied by a subclass as a shared, reference-counted channel. Only the
 * first Open acquires the stream, creates the ChannelControl and starts the receiver thread, and
 * only the last Close tears them down. The receiver reads up to 256 bytes at a time and hands each
 * chunk first to the ChannelControl and then to every registered ChannelUser. Read, Write and
 * Flush on the stream are serialised by one mutex, and the user list is guarded by a second one.
 * All user operations are refused while the open count is zero, so users must be added after Open.
 */
namespace DeviceIO
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// GetStream returns null in this base class, so a plain Channel can never open; subclasses
    /// must override it.
    /// </summary>
    public class Channel : IDisposable
    {
        //---------------------------------------------------------------------
        private string m_id;
        /// <summary>
        /// May be null; HasSettings then matches only a null request.
        /// </summary>
        private ChannelSettings m_settings;

        /// <summary>
        /// Started by each first Open and stopped by each final Close, but disposed only in
        /// Dispose.
        /// </summary>
        private Obnenex.MyThread m_receiverThread;
        /// <summary>
        /// Held around every Read, Write and Flush, so the receiver thread and writers never use
        /// the stream at the same time.
        /// </summary>
        private Mutex m_mutex = new Mutex();

        /// <summary>
        /// Number of Open calls not yet matched by Close; IsOpened tests only whether this is above
        /// zero.
        /// </summary>
        private int m_openedCount = 0;

        /// <summary>
        /// Guards m_users while it is searched, changed or iterated; the Added and Removed
        /// callbacks run after it is released.
        /// </summary>
        private Mutex m_usersMutex = new Mutex();
        private List<ChannelUser> m_users = new List<ChannelUser>();

        //---------------------------------------------------------------------
        public Channel(string id, ChannelSettings settings)
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("Channel.Constructor( {0}, {1} )", id, settings));

            m_id = id;
            m_settings = settings;

            // The thread's work delegate is ReceiverThread; nothing runs until Open calls Start.
            m_receiverThread = new Obnenex.MyThread(
                string.Format("Channel( {0} ).Receiver", m_id)
                , null
                , ReceiverThread
                , null
                , null
                , -1);
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region DISPOSE
        bool _disposed = false;

        /// <summary>
        /// Close runs once, so with several outstanding opens it only lowers the count before the
        /// thread and both mutexes are disposed. Each disposal swallows its exception so the
        /// remaining steps still run.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Close();

                    try
                    {
                        m_receiverThread.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    m_receiverThread = null;

                    try
                    {
                        m_usersMutex.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    m_usersMutex = null;

                    try
                    {
                        m_mutex.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    m_mutex = null;
                }

                // Note disposing has been done.
                _disposed = true;

            }
        }

        /// <summary>
        /// Only logs when Dispose was never called; it releases nothing itself.
        /// </summary>
        ~Channel()
        {
            if (!_disposed)
            {
                Obnenex.SystemLog.Error(string.Format("DeviceIO.~Channel: not disposed!"));
            }
        }
        #endregion
        #endregion

        public override string ToString()
        {
            return ThisString;
        }

        private string ThisString
        {
            get
            {
                return string.Format("Channel( {0} )", m_id);
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison; ChannelManager uses it to find a channel to share.
        /// </summary>
        public bool HasId(string id)
        {
            return m_id == id;
        }

        /// <summary>
        /// A null request means no requirement and matches any channel; otherwise equality is left
        /// to ChannelSettings.Equals.
        /// </summary>
        public bool HasSettings(ChannelSettings settings)
        {
            if (settings == null)
            {
                return true;
            }

            if (m_settings == null)
            {
                return false;
            }

            return m_settings.Equals(settings);
        }

        public string Id
        {
            get
            {
                return m_id;
            }
        }

        public ChannelSettings Settings
        {
            get
            {
                return m_settings;
            }
        }

        #region Open / Close
        //---------------------------------------------------------------------
        public virtual bool Open()
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Open", ThisString));

            // True means the channel is open after the call. Only the first caller acquires the
            // stream; later callers just raise m_openedCount, so three Opens leave the count at 3
            // with one receiver thread.
            bool result = false;

            if (!IsOpened())
            {
                if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}: opening", string.Format("{0}.Open", ThisString)));

                Stream stream = GetStream();
                if (stream != null)
                {
                    // The 10 ms read timeout limits how long the receiver's Read keeps the stream
                    // mutex, giving Write and Flush a chance to claim it.
                    stream.ReadTimeout = 10;

                    // Created before the thread starts, because DataReceived dereferences it for
                    // every chunk.
                    m_channelControl = new ChannelControl(this);

                    // The count must be positive before Start, since Read returns 0 on a closed
                    // channel, which the receiver takes as a graceful close.
                    m_openedCount++;

                    m_receiverThread.Start();

                    result = true;
                }
                else
                {
                    Obnenex.SystemLog.Error(string.Format("{0}: no stream", string.Format("{0}.Open", ThisString)));
                }
            }
            else
            {
                m_openedCount++;

                if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}: openedCount incremented to {1}", string.Format("{0}.Open", ThisString), m_openedCount));

                result = true;
            }

            return result;
        }

        //---------------------------------------------------------------------
        public virtual bool Close()
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Close", ThisString));

            // Returns true only for the final close that tears everything down, and ChannelManager
            // relies on this to decide when to drop and dispose the channel. After two Opens, the
            // first Close leaves the count at 1 and returns false; the second returns true.
            bool result = false;

            if (IsOpened())
            {
                if (m_openedCount > 1)
                {
                    m_openedCount--;

                    if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}: openedCount decremented to {1}", string.Format("{0}.Close", ThisString), m_openedCount));
                }
                else
                {
                    if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}: closing", string.Format("{0}.Close", ThisString)));

                    try
                    {
                        // Runs while the count is still 1, because RemoveAllUsers and RemoveUser
                        // do nothing on a closed channel; each user gets its Removed callback.
                        RemoveAllUsers();
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        m_receiverThread.Stop();
                    }
                    catch (Exception) { }

                    m_channelControl = null;

                    m_openedCount = 0;

                    result = true;
                }
            }
            else
            {
            }

            return result;
        }

        //---------------------------------------------------------------------
        protected bool IsOpened()
        {
            return m_openedCount > 0;
        }

        //---------------------------------------------------------------------
        protected virtual Stream GetStream()
        {
            // Subclasses return the device stream; this is called again on every Read, Write and
            // Flush, not cached.
            return null;
        }

        private ChannelControl m_channelControl = null;

        public bool ChannelControlEnabled
        {
            get
            {
                // The IsOpened check short-circuits so the null control of a closed channel is
                // never touched; the setter likewise ignores writes while closed.
                return IsOpened() && m_channelControl.Enabled;
            }
            set
            {
                if (IsOpened()) m_channelControl.Enabled = value;
            }
        }
        #endregion

        #region Claim / Release
        //---------------------------------------------------------------------
        public bool Claim(int millisecondsTimeout = Timeout.Infinite)
        {
            // Returns false on timeout; the default waits forever. Mutex ownership is re-entrant,
            // so each successful Claim needs one Release on the same thread.
            return m_mutex.WaitOne(millisecondsTimeout);
        }

        //---------------------------------------------------------------------
        public void Release()
        {
            m_mutex.ReleaseMutex();
        }
        #endregion

        #region Write / Flush
        //---------------------------------------------------------------------
        public void Write(byte[] buffer, int offset, int count)
        {
            if (IsOpened())
            {
                // The wait is unbounded, so a write waits for the receiver's current read to
                // return. Stream errors are logged, not rethrown, and Release runs either way.
                Claim();
                try
                {
                    if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Write( {1} )", ThisString, new Obnenex.BinaryData(buffer, offset, count).Encode()));

                    GetStream().Write(buffer, offset, count);
                }
                catch (Exception exc)
                {
                    Obnenex.SystemLog.Error(string.Format("{0}.Write: Exception: {1}", this, exc.Message));
                }
                Release();
            }
            else
            {
                Obnenex.SystemLog.Error(string.Format("{0}.Write: not open", this));
            }
        }

        //---------------------------------------------------------------------
        public void Flush()
        {
            if (IsOpened())
            {
                Claim();
                try
                {
                    if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Flush()", ThisString));

                    GetStream().Flush();
                }
                catch (Exception exc)
                {
                    Obnenex.SystemLog.Error(string.Format("{0}.Flush: Exception: {1}", this, exc.Message));
                }
                Release();
            }
            else
            {
                Obnenex.SystemLog.Error(string.Format("{0}.Flush: not open", this));
            }
        }
        #endregion

        #region ReceiverThread
        //---------------------------------------------------------------------
        private void ReceiverThread(Obnenex.MyThread thread)
        {
            // Each call makes one read of up to 256 bytes into a new buffer and either dispatches
            // the data or ends reception.
            byte[] buffer = new byte[256];
            try
            {
                int bytesReceived = Read(buffer, 0, 256); // this can throw an exception!
                // Zero bytes is treated as the remote end closing: the thread is asked to stop and
                // all users are told through Finished.
                if (bytesReceived > 0)
                {
                    DataReceived(buffer, bytesReceived);
                }
                else
                {
                    Obnenex.SystemLog.Info(string.Format("{0}.ReceiverThread: Gracefully closed", this));
                    thread.StopRequest();
                    Finished();
                }
            }
            catch (Exception exc)
            {
                // Exceptions with either of these two HResult values are ignored and the thread
                // stays running. Any other exception is logged and ends reception like a graceful
                // close.
                switch (exc.HResult)
                {
                    case -2146233083:
                    case -2146232800:
                        break;
                    default:
                        Obnenex.SystemLog.Error(string.Format("{0}.ReceiverThread: Exception: {1}", this, exc.Message));
                        thread.StopRequest();
                        Finished();
                        break;
                }
            }

        }

        //---------------------------------------------------------------------
        private int Read(byte[] buffer, int offset, int count)
        {
            int bytesRead = 0;
            if (IsOpened())
            {
                // The exception is held until the mutex is released, so an error never leaves the
                // stream claimed by the receiver thread.
                Exception exc = null;
                Claim();
                try
                {
                    bytesRead = GetStream().Read(buffer, offset, count);
                    if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Read() returns {1}", ThisString, new Obnenex.BinaryData(buffer, offset, bytesRead).Encode()));
                }
                catch (Exception e)
                {
                    exc = e;
                }
                Release();
                if (exc != null)
                {
                    throw exc;
                }
            }
            else
            {
                Obnenex.SystemLog.Error(string.Format("{0}.Read: not open", this));
            }
            return bytesRead;
        }
        #endregion

        #region DataReceived
        //---------------------------------------------------------------------
        private void DataReceived(byte[] buffer, int bytesRead)
        {
            // The control sees each chunk before the users and without the users mutex held; users
            // are then called in list order on the receiver thread.
            m_channelControl.DataReceived(buffer, bytesRead);
            m_usersMutex.WaitOne();
            foreach (var user in m_users)
            {
                user.DataReceived(this, buffer, bytesRead);
            }
            m_usersMutex.ReleaseMutex();
        }

        /// <summary>
        /// Compares the command text case-insensitively with the two transparent-mode command
        /// names; any other command is ignored.
        /// </summary>
        public void ControlCommandReceived(ChannelControl.Command controlCommand)
        {
            if (controlCommand.GetCommand().ToLower() == ChannelControl.Command.EnableTransparentModeCommand.ToLower())
            {
                EnableTransparentMode();
            }
            else if (controlCommand.GetCommand().ToLower() == ChannelControl.Command.DisableTransparentModeCommand.ToLower())
            {
                DisableTransparentMode();
            }
        }
        #endregion

        //---------------------------------------------------------------------
        private void Finished()
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.Finished", ThisString));
            // Users are notified but stay in the list; only RemoveUser or a final Close removes
            // them.
            m_usersMutex.WaitOne();
            foreach (var user in m_users)
            {
                user.Finished(this);
            }
            m_usersMutex.ReleaseMutex();
        }

        #region User management
        //---------------------------------------------------------------------
        public bool AddUser(ChannelUser user)
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.AddUser( {1} )", ThisString, user));
            // Returns true only when the user was newly appended. A user already present (found by
            // IndexOf, which uses Equals) or a closed channel gives false.
            bool done = false;
            bool addedAtLeastOnce = false;
            if (IsOpened())
            {
                m_usersMutex.WaitOne();
                int idx = m_users.IndexOf(user);
                if (idx < 0 || idx >= m_users.Count)
                {
                    m_users.Add(user);
                    addedAtLeastOnce = true;
                    done = true;
                }
                else
                {
                    Obnenex.SystemLog.Warning(string.Format("{0}: already added", string.Format("{0}.AddUser( {1} )", ThisString, user)));
                }
                m_usersMutex.ReleaseMutex();
            }
            else
            {
                Obnenex.SystemLog.Error(string.Format("{0}: not opened", string.Format("{0}.AddUser( {1} )", ThisString, user)));
            }

            if (addedAtLeastOnce)
            {
                user.Added(this);
            }
            return done;
        }

        //---------------------------------------------------------------------
        public void RemoveUser(ChannelUser user)
        {
            if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.RemoveUser( {1} )", ThisString, user));
            if (IsOpened())
            {
                // Only the first matching entry is removed, and Removed is called only if
                // something was removed.
                bool removedAtLeastOnce = false;
                m_usersMutex.WaitOne();
                int idx = m_users.IndexOf(user);
                if (idx >= 0 && idx < m_users.Count)
                {
                    m_users.RemoveAt(idx);
                    removedAtLeastOnce = true;
                }
                else
                {
                    Obnenex.SystemLog.Warning(string.Format("{0}: not found", string.Format("{0}.RemoveUser( {1} )", ThisString, user)));
                }
                m_usersMutex.ReleaseMutex();

                if (removedAtLeastOnce)
                {
                    user.Removed(this);
                }
            }
            else
            {
                Obnenex.SystemLog.Error(string.Format("{0}: not opened", string.Format("{0}.RemoveUser( {1} )", ThisString, user)));
            }
        }

        //---------------------------------------------------------------------
        public bool HasUsers()
        {
            // False means either no users or a closed channel.
            bool result = false;
            if (IsOpened())
            {
                m_usersMutex.WaitOne();
                result = m_users.Count > 0;
                m_usersMutex.ReleaseMutex();
            }
            else
            {
                Obnenex.SystemLog.Error(string.Format("{0}.HasUsers: not opened", ThisString));
            }
            return result;
        }

        //---------------------------------------------------------------------
        public void RemoveAllUsers()
        {
            if (IsOpened())
            {
                // Users are copied into a snapshot because RemoveUser changes m_users, which would
                // break a foreach over the live list.
                List<ChannelUser> usersToRemove = new List<ChannelUser>();

                m_usersMutex.WaitOne();
                foreach (var user in m_users)
                {
                    usersToRemove.Add(user);
                }
                m_usersMutex.ReleaseMutex();

                foreach (var user in usersToRemove)
                {
                    RemoveUser(user);
                }
            }
            else
            {
                Obnenex.SystemLog.Error(string.Format("{0}.RemoveAllUsers: not opened", ThisString));
            }
        }
        #endregion

        #region Transparent mode
        //---------------------------------------------------------------------
        private void EnableTransparentMode()
        {
            // All-or-nothing: users are enabled in order, and if one refuses, those before it are
            // disabled again and the rest are never asked. With users A, B and C and B refusing at
            // i = 1, i drops to 0 and A is disabled, then to -1 and the loop breaks; C is never
            // asked.
            m_usersMutex.WaitOne();
            for (int i = 0; i < m_users.Count; i++)
            {
                if (!m_users[i].EnableTransparentMode(this))
                {
                    while ((i = i - 1) >= 0)
                    {
                        m_users[i].DisableTransparentMode(this);
                    }
                    break;
                }
            }
            m_usersMutex.ReleaseMutex();
        }

        //---------------------------------------------------------------------
        private void DisableTransparentMode()
        {
            m_usersMutex.WaitOne();
            for (int i = 0; i < m_users.Count; i++)
            {
                m_users[i].DisableTransparentMode(this);
            }
            m_usersMutex.ReleaseMutex();
        }
        #endregion

        /// <summary>
        /// Shared by all channels; while false, the debug log calls and their string formatting are
        /// skipped.
        /// </summary>
        public static bool Debug = false;
    }
}
