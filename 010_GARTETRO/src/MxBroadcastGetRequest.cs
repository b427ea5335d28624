using System;
using System.Collections.Generic;
using System.Net;

using Obnenex;

namespace GARTETRO
{
    /// <summary>
    /// Specialized (broadcast get) request class to be used to communicate with the modules.
    /// </summary>
    public class MxBroadcastGetRequest : MxBroadcastRequest
    {
        /// <summary>
        /// Parameter names of parameters to be requested
        /// </summary>
        private List<String> _paramNames;


        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="socket">Socket to use for communication with the modules</param>
        /// <param name="remoteIPAddress">IP address where the packets are supposed to be sent (unicast or broadcast)</param>
        /// <param name="modAddr">Device address this request is to be sent to</param>
        /// <param name="mid">Module identifier</param>
        /// <param name="identifyParams">Parameter names and (intended) values to identify module on network.</param>
        /// <param name="paramNames">Parameter names of parameters to be requested.</param>
        public MxBroadcastGetRequest(MxChannel.User socket, IPAddress remoteIPAddress, int modAddr, int mid, List<KeyValuePair<String, String>> identifyParams, List<String> paramNames) : base(socket, remoteIPAddress, modAddr, mid, identifyParams)
        {
            _paramNames = paramNames;
        }


        /// <summary>
        /// Compile all frames necessary for this request.
        /// </summary>
        /// <param name="frames">Frames to be filled</param>
        protected override void GetRequestFrames(MxSocket.Frames frames)
        {
            // The identification frames must come before the get frames so that the intended
            // module is the one that answers.
            base.GetRequestFrames(frames);
            GetRequestFrames(frames, _paramNames, MxSocket.Frame.Actions.Get);
        }
    }
}
