/*
 * Keeps one process-wide registry of channels keyed by id, so callers opening the same id share
 * one Channel and raise or lower its open count. The static Start must run first; OpenChannel and
 * CloseChannel otherwise log an error and do nothing. New channels come from the caller's
 * ChannelFactory and are registered only after their first Open succeeds. A channel is removed and
 * disposed only when its final Close succeeds, and the list is guarded by one mutex.
 */
namespace DeviceIO
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public class ChannelManager : IDisposable
    {
        /// <summary>
        /// Null until Start; IsStarted and every static entry point test only this.
        /// </summary>
        private static ChannelManager TheOne = null;

        private ChannelManager()
        {
        }

        public static void Start()
        {
            if (!IsStarted())
            {
                TheOne = new ChannelManager();
                TheOne._Start();
            }
        }

        public static void Stop()
        {
            if (IsStarted())
            {
                // Dispose releases only the registry mutex; channels still in the list are neither
                // closed nor disposed here.
                TheOne._Stop();
                TheOne.Dispose();
                TheOne = null;
            }
        }

        public static bool IsStarted()
        {
            return TheOne != null;
        }

        //---------------------------------------------------------------------
        public static Channel OpenChannel(string id, ChannelSettings settings, ChannelFactory factory)
        {
            if (!IsStarted())
            {
                Obnenex.SystemLog.Error(string.Format("ChannelManager.OpenChannel( {0} ): not started", id));
                return null;
            }
            // Null on any failure: not started, incompatible settings, a failed Open or a null
            // from the factory.
            return TheOne._OpenChannel(id, settings, factory);
        }

        public static void CloseChannel(string id)
        {
            if (!IsStarted())
            {
                Obnenex.SystemLog.Error(string.Format("ChannelManager.CloseChannel( {0} ): not started", id));
            }
            else
            {
                TheOne._CloseChannel(id);
            }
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
                        _streamsMutex.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    _streamsMutex = null;
                }
                // Note disposing has been done.
                _disposed = true;
            }
        }
        #endregion

        ~ChannelManager()
        {
            if (!_disposed)
            {
                Obnenex.SystemLog.Error(string.Format("DeviceIO.~ChannelManager: not disposed!"));
            }
        }
        #endregion

        private Mutex _streamsMutex = new Mutex();
        private List<Channel> _streams = new List<Channel>();

        private bool _started = false;

        private void _Start()
        {
            if (!_IsStarted())
            {
                _started = true;
            }
        }

        private void _Stop()
        {
            if (_IsStarted())
            {
                _started = false;
            }
        }

        private bool _IsStarted()
        {
            return _started;
        }

        /// <summary>
        /// The registry mutex is held across the whole lookup-or-create step, so two callers
        /// opening the same id cannot both create a channel.
        /// </summary>
        public Channel _OpenChannel(string id, ChannelSettings settings, ChannelFactory factory)
        {
            Channel channel = null;
            if (_IsStarted())
            {
                _streamsMutex.WaitOne();
                try
                {
                channel = _LookupChannel(id);
                if (channel != null)
                {
                    // A null settings request skips the check and shares the existing channel. A
                    // successful Open here only raises that channel's open count.
                    if (settings != null && !channel.HasSettings(settings))
                    {
                        Obnenex.SystemLog.Error(string.Format("ChannelManager._OpenChannel( {0} ): incompatible settings", id));
                        channel = null;
                    }
                    else if (!channel.Open())
                    {
                        Obnenex.SystemLog.Error(string.Format("ChannelManager._OpenChannel( {0} ): failed to open shared stream", id));
                        channel = null;
                    }
                }
                else
                {
                    // The new channel is added only after Open succeeds, and a failed one is
                    // disposed so it is never registered.
                    channel = factory.NewChannel(id, settings);
                    if (channel != null)
                    {
                        if (channel.Open())
                        {
                            _streams.Add(channel);
                        }
                        else
                        {
                            channel.Dispose();
                            channel = null;
                        }
                    }
                    else
                    {
                        Obnenex.SystemLog.Error(string.Format("ChannelManager._OpenChannel( {0} ): failed to open shared stream", id));
                    }
                }
                }
                finally
                {
                    _streamsMutex.ReleaseMutex();
                }
            }
            return channel;
        }

        /// <summary>
        /// The channel stays registered until its Close returns true. Opened twice, the first
        /// CloseChannel leaves it in _streams; the second removes and disposes it.
        /// </summary>
        public void _CloseChannel(string id)
        {
            if (_IsStarted())
            {
                _streamsMutex.WaitOne();
                Channel channel = _LookupChannel(id);
                if (channel != null)
                {
                    if (channel.Close())
                    {
                        int idx = _streams.IndexOf(channel);
                        // idx is valid because the channel was just found in this list under the
                        // same held mutex.
                        _streams.RemoveAt(idx);
                        channel.Dispose();
                    }
                }
                else
                {
                    Obnenex.SystemLog.Error(string.Format("ChannelManager._CloseChannel( {0} ): not found", id));
                }
                _streamsMutex.ReleaseMutex();
            }
        }

        private Channel _LookupChannel(string id)
        {
            Channel channel = null;
            if (_IsStarted())
            {
                // Taking the mutex again while the caller already holds it works because Mutex
                // ownership is re-entrant; each WaitOne has its own ReleaseMutex. The first exact
                // id match is returned, or null.
                _streamsMutex.WaitOne();
                foreach (var iter in _streams)
                {
                    if (iter.HasId(id))
                    {
                        channel = iter;
                        break;
                    }
                }
                _streamsMutex.ReleaseMutex();
            }
            return channel;
        }
    }
}
