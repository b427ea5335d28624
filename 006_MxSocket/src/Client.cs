using System;
using System.Net;

namespace MxSocket
{
    /// <summary>
    /// The relay client of ConnectionType Client: an RC connection (XML messages over TCP) to the
    /// RC server of another program instance, which owns the UDP port. Every Pdu to send goes to
    /// that instance as an RcSendPduMessage, and every Pdu that instance receives comes back as an
    /// RcReceivedPduMessage, handled through HandleReceivedRcMessages.
    /// </summary>
    public class Client : IDisposable
    {
    #region === (static properties) =======================================================

        /// <summary>
        /// Each read combines Adapter.Debug with its own flag, so flag changes take effect on the
        /// next call.
        /// </summary>
        private static bool Debug { get { return (Adapter.Debug && Adapter.DebugClient); } }
        private static bool DebugSendPdu { get { return (Adapter.Debug && Adapter.DebugClientSendPdu); } }
        private static bool DebugRcMessages { get { return (Adapter.Debug && Adapter.DebugClientRcMessages); } }

    #endregion


    #region === (constructor) =============================================================

        /// <summary>
        /// Network, Log and ServerAddress all come from the owner Connection, which must not be
        /// null.
        /// </summary>
        public Client(Connection owner)
        {
            this._owner = owner;
        }

    #endregion


    #region === IDisposable ===============================================================

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // Only an explicit Dispose stops; the finalizer only logs.
                    this.Stop();
                }
                this._disposed = true;
            }
        }

        ~Client()
        {
            if (!this._disposed)
            {
                Obnenex.SystemLog.Error(string.Format("MxSocket.~Client: not disposed!"), false);
            }
        }

    #endregion


    #region === (properties) ==============================================================

        public NetUtils.Network Network { get { return this._owner.Network; } }
        public Obnenex.Log Log { get { return this._owner.Log; } }

        /// <summary>
        /// The address of the instance whose RC server relays the PDUs; read when Start runs.
        /// </summary>
        public IPAddress ServerAddress { get { return this._owner.ClientConnectionServerAddress; } }

    #endregion


    #region === (data) ====================================================================

        private Connection _owner;

        private Obnenex.RcClient _rcClient = null;

        private bool _disposed = false;

    #endregion


    #region === (util) ====================================================================

        public override string ToString()
        {
            // Shows RcServer_LocalPort, the port used for every server address.
            return string.Format("MxSocket.Client( {0}, {1}:{2} )", this._owner, this.ServerAddress, Server.RcServer_LocalPort);
        }

    #endregion


    #region === Start / Stop ==============================================================

        /// <summary>
        /// Connects to the RC server; returns null on success, else the error.
        /// </summary>
        public Obnenex.Error Start()
        {
            // Read once: me is empty when the flag is off, so every log call below must see the
            // same value.
            bool bDebug = Debug;
            string me = bDebug ? string.Format("{0}.Start", this) : string.Empty;
            if (bDebug) Obnenex.Log.Debug(this.Log, me);

            if (this.IsStarted())
            {
                return new Obnenex.Error(Obnenex.Error.Codes.ProgrammingError, string.Format("Already started"), null);
            }

            // ServerAddress.ToString() throws on null, so the address must be set by the time
            // Start runs.
            Obnenex.RcClient rcClient = new Obnenex.RcClient(
                this.ServerAddress.ToString(),
                Server.RcServer_LocalPort,
                new Obnenex.RcXmlConnectionFactory(),
                this.Log);

            // A client that failed to connect is disposed and never stored, so IsStarted stays
            // false and Start can be called again.
            if (!rcClient.Start())
            {
                try
                {
                    rcClient.Dispose();
                }
                catch
                {
                }
                if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: failed to connect", me));
                return new Obnenex.Error(Obnenex.Error.Codes.ConnectError, string.Format("Failed to connect to RC server {0}:{1}", this.ServerAddress, Server.RcServer_LocalPort), null);
            }

            // Stored only after a successful connect, so IsStarted means the first connect
            // succeeded.
            this._rcClient = rcClient;

            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0} ready", me));
            return null;
        }

        /// <summary>
        /// Does nothing when not started.
        /// </summary>
        public void Stop()
        {
            bool bDebug = Debug;
            string me = bDebug ? string.Format("{0}.Stop", this) : string.Empty;
            if (bDebug) Obnenex.Log.Debug(this.Log, me);

            if (this.IsStarted())
            {
                // Stop and Dispose each have their own try, so a failing Stop still disposes, and
                // the field is cleared either way.
                try
                {
                    this._rcClient.Stop();
                }
                catch
                {
                }
                try
                {
                    this._rcClient.Dispose();
                }
                catch
                {
                }
                this._rcClient = null;
            }

            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0} ready", me));
        }

        public bool IsStarted()
        {
            return (this._rcClient != null);
        }

    #endregion


    #region === SendPdu ===================================================================

        /// <summary>
        /// Returns null on success, and also when not started, in which case nothing is sent (as
        /// Server.SendPdu). A connection that the server has closed (for example after its idle
        /// time) is made again first.
        /// </summary>
        public Obnenex.Error SendPdu(OutgoingPdu outgoingPdu)
        {
            bool bDebug = DebugSendPdu;
            string me = bDebug ? string.Format("{0}.SendPdu( {1} )", this, outgoingPdu) : string.Empty;
            if (bDebug) Obnenex.Log.Debug(this.Log, me);

            Obnenex.Error error = null;

            if (this.IsStarted())
            {
                // One sender at a time, so two senders never make the connection again together.
                lock (this)
                {
                    try
                    {
                        if (!this._rcClient.HasConnection())
                        {
                            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: reconnect", me));
                            // The same RcClient is stopped and started again; the result of Start
                            // is ignored, since the HasConnection check below decides.
                            this._rcClient.Stop();
                            this._rcClient.Start();
                        }

                        // Checked again because the reconnect may have failed; then ConnectError
                        // is returned and nothing is sent.
                        if (this._rcClient.HasConnection())
                        {
                            RcSendPduMessage rcSendPduMessage = new RcSendPduMessage(outgoingPdu);
                            // Encode fills Xml, so it must run before the RcXmlData is built from it.
                            rcSendPduMessage.Encode(null);
                            // The RcData is disposed as soon as Write returns.
                            using (Obnenex.RcData rcData = new Obnenex.RcXmlData(null, rcSendPduMessage.Xml))
                            {
                                this._rcClient.Write(rcData);
                            }
                        }
                        else
                        {
                            error = new Obnenex.Error(Obnenex.Error.Codes.ConnectError, string.Format("No connection to RC server {0}:{1}", this.ServerAddress, Server.RcServer_LocalPort), null);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception, whether from reconnect, encoding or Write, becomes Failed
                        // with the exception attached, and the lock is released.
                        error = new Obnenex.Error(Obnenex.Error.Codes.Failed, string.Format("Failed to send Pdu"), exception);
                    }
                }
            }

            if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0} ready: error = {1}", me, (error != null) ? error.GetMessageEx() : "null"));
            return error;
        }

    #endregion


    #region === rc client messages ========================================================

        /// <summary>
        /// Handles at most operationsToGo received RC messages, without waiting; the rest stay
        /// queued for the next call.
        /// </summary>
        public void HandleReceivedRcMessages(int operationsToGo)
        {
            if (this.IsStarted())
            {
                // Postfix decrement: operationsToGo 3 allows at most 3 reads, and 0 or a negative
                // value reads none.
                while ((operationsToGo--) > 0)
                {
                    try
                    {
                        // Read(0) does not wait; null means nothing is queued, which ends the call
                        // early.
                        using (Obnenex.RcData rcData = this._rcClient.Read(0))
                        {
                            if (rcData == null)
                            {
                                break;
                            }

                            bool bDebug = DebugRcMessages;
                            string me = bDebug ? string.Format("{0}.HandleReceivedRcMessages( {1} )", this, rcData) : string.Empty;

                            Obnenex.RcXmlData rcXmlData = rcData as Obnenex.RcXmlData;
                            if (rcXmlData != null)
                            {
                                // Non-XML or undecodable messages are dropped and still count
                                // toward operationsToGo.
                                RcMessage rcMessage = RcMessage.Decode(rcXmlData.Data);
                                if (rcMessage != null)
                                {
                                    if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: handle message {1}", me, rcMessage));
                                    // The message handles itself, given the owner Connection, this
                                    // Client and the RcClient it came from.
                                    rcMessage.Handle(this._owner, this, this._rcClient);
                                }
                                else
                                {
                                    if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: can't decode", me));
                                }
                            }
                            else
                            {
                                if (bDebug) Obnenex.Log.Debug(this.Log, string.Format("{0}: not xml data", me));
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        if (Debug) Obnenex.Log.Debug(this.Log, string.Format("{0}.HandleReceivedRcMessages: exception: {1}", this, exception.Message));
                        // Any exception ends this call, and later messages are left for the next
                        // one.
                        break;
                    }
                }
            }
        }

    #endregion
    }
}
