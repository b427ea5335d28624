/*
 * Provides a Connection that pairs a Port with one Channel and ties their lifetimes together.
 * Start opens the channel before starting the base connection. Stop stops the base connection
 * before closing the channel. The connection's own m_started flag, not the channel state, decides
 * whether Start and Stop act.
 */
using System;
using Obnenex;

namespace DeviceIO
{
    public class TerminalConnection : Connection
    {
        public static bool Debug = false;

        private Channel m_channel;
        /// <summary>
        /// Set only after the channel has opened and base.Start has succeeded.
        /// </summary>
        private bool m_started= false;

        public TerminalConnection(Port port, Channel channel)
            : base(port)
        {
            m_channel= channel;
        }

        public override string ToString()
        {
            return ThisString;
        }

        private string ThisString
        {
            get
            {
                return string.Format("TerminalConnection( {0} )", m_channel);
            }
        }

        public Channel Channel
        {
            get
            {
                return m_channel;
            }
        }

        public override bool Start(CommunicationProcessFactory factory)
        {
            bool res = false;

              if ( Debug ) SystemLog.Debug(string.Format("{0}.Start( {1} )", ThisString, factory) );
            if ( !IsStarted() )
            {
                // If the channel fails to open, Start returns false without writing a log line.
                if( m_channel.Open() )
                {
                if ( Debug ) SystemLog.Debug(string.Format("{0} is Started", ThisString) );
                    if (base.Start(factory))
                    {
                        m_started = true;
                        res = true;
                    }
                    else
                    {
                        // Undo the channel open so that a failed Start leaves the channel closed.
                        m_channel.Close();
                    }
                }
            }
            else
            {
                SystemLog.Warning(string.Format("{0}: already started", string.Format("{0}.Start( {1} )", ThisString, factory)));
            }

            return res;
        }

        public override void Stop()
        {
                      if ( Debug ) SystemLog.Debug(string.Format("{0}.Stop()", ThisString) );
            // Calling Stop when not started does nothing. A channel close error is swallowed
            // because the flag has already been cleared.
            if (IsStarted())
            {
                base.Stop();
                m_started = false;

                try
                {
                    m_channel.Close();
                }
                catch (Exception)
                {
                }

                if ( Debug ) SystemLog.Debug(string.Format("{0} is Stopped", ThisString) );
            }
            else
            {
            }
        }

        private bool IsStarted()
        {
            return m_started;
        }
    }
}
