using System;
using System.Collections.Generic;
using System.Net;

using Obnenex;


namespace GARTETRO
{
    /// <summary>
    /// Specialized (broadcast) request class to be used to communicate with the modules.
    /// </summary>
    public class MxBroadcastRequest : MxRequest
    {
        /// <summary>
        /// Parameter names and (intended) values to identify module on network.
        /// </summary>
        private List<KeyValuePair<String, String>> _identifyParams;


        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="socket">Socket to use for communication with the modules</param>
        /// <param name="remoteIPAddress">IP address where the packets are supposed to be sent (unicast or broadcast)</param>
        /// <param name="modAddr">Device address this request is to be sent to</param>
        /// <param name="mid">Module identifier</param>
        /// <param name="identifyParams">Parameter names and (intended) values to identify module on network.</param>
        public MxBroadcastRequest(MxChannel.User socket, IPAddress remoteIPAddress, int modAddr, int mid, List<KeyValuePair<String, String>> identifyParams) : base(socket, remoteIPAddress, modAddr, mid)
        {
            _identifyParams = identifyParams;
        }


        /// <summary>
        /// Compile all frames necessary for this request.
        /// </summary>
        /// <param name="frames">Frames to be filled</param>
        protected override void GetRequestFrames(MxSocket.Frames frames)
        {
            // A null identify list just adds no identification frames.
            if (_identifyParams != null)
            {
                foreach (KeyValuePair<String, String> f in _identifyParams)
                {
                    // Entries whose key is not a valid parameter name are skipped silently; only
                    // the group and variable parts of the name go into the frame.
                    if (TryParseParamName(f.Key, out int paramModAddr, out int paramMid, out int paramGrp, out int paramVar))
                    {
                        // Identification values are sent as Identify frames so that the intended
                        // module on the network recognises itself before the frames that follow.
                        frames.Add(new MxSocket.Frame(paramGrp, paramVar, MxSocket.Frame.Actions.Identify, TextToData(f.Value)));
                    }
                }
            }
        }
    }
}
