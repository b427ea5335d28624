using System;
using System.Collections.Generic;
using System.Net;

using Obnenex;

namespace GARTETRO
{
    /// <summary>
    /// Specialized (broadcast set/get) request class to be used to communicate with the modules.
    /// </summary>
    public class MxBroadcastSetGetRequest : MxBroadcastRequest
    {
        /// <summary>
        /// Variables, possibly with state, using their parameter name and intended value.
        /// Silent variables are simply skipped. Volatile variables (not supported) are handled as Sticky
        /// variables. They are bidirectional, but write only on this side (we won't read them).
        /// </summary>
        private List<Variable> _parameters;


        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="socket">Socket to use for communication with the modules</param>
        /// <param name="remoteIPAddress">IP address where the packets are supposed to be sent (unicast or broadcast)</param>
        /// <param name="modAddr">Device address this request is to be sent to</param>
        /// <param name="mid">Module identifier</param>
        /// <param name="identifyParams">Parameter names and (intended) values to identify module on network.</param>
        /// <param name="parameters">Variable definitions describing parameters to request.</param>
        public MxBroadcastSetGetRequest(MxChannel.User socket, IPAddress remoteIPAddress, int modAddr, int mid, List<KeyValuePair<String, String>> identifyParams, List<Variable> parameters) : base(socket, remoteIPAddress, modAddr, mid, identifyParams)
        {
            _parameters = parameters;
        }


        /// <summary>
        /// Compile all frames necessary for this request.
        /// </summary>
        /// <param name="frames">Frames to be filled</param>
        protected override void GetRequestFrames(MxSocket.Frames frames)
        {
            // The identification frames are added first, then the set/get frames, keeping the
            // identify-then-act order.
            base.GetRequestFrames(frames);
            GetRequestFrames(frames, _parameters, MxSocket.Frame.Actions.SetGet);
        }
    }
}
