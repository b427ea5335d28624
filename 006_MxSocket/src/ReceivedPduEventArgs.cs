/*
 * Carries a received Pdu together with the IP address of its sender to handlers of the
 * ReceivedPduEventHandler delegate. Both values are set once in the constructor and only read
 * afterwards.
 */
using System;
using System.Net;

namespace MxSocket
{
    public class ReceivedPduEventArgs : EventArgs
    {
    #region === (constructor) =============================================================

        public ReceivedPduEventArgs(Pdu pdu, IPAddress remoteIPAddress)
        {
            this._pdu = pdu;
            this._remoteIPAddress = remoteIPAddress;
        }

    #endregion


    #region === (properties) ==============================================================

        public Pdu Pdu { 
            get { return this._pdu; } 
        }
        
        public IPAddress RemoteIPAddress { 
            get { return this._remoteIPAddress; } 
        }

    #endregion


    #region === (data) ====================================================================

        private Pdu _pdu;
        private IPAddress _remoteIPAddress;

    #endregion
    }

    /// <summary>
    /// Handler signature for events whose data is a received Pdu and its sender's address.
    /// </summary>
    public delegate void ReceivedPduEventHandler(object sender, ReceivedPduEventArgs e);
}
