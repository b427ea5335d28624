using System;
using System.Collections.Generic;
using System.Net;

using Obnenex;


namespace GARTETRO
{
    /// <summary>
    /// Specialized (get) request class to be used to communicate with the modules.
    /// </summary>
    public class MxGetRequest : MxRequest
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
        /// <param name="paramNames">Parameter names of parameters to be requested.</param>
        public MxGetRequest(MxChannel.User socket, IPAddress remoteIPAddress, int modAddr, int mid, List<String> paramNames) : base(socket, remoteIPAddress, modAddr, mid)
        {
            // The name list is held by reference and read only when the frames are compiled.
            _paramNames = paramNames;
        }


        /// <summary>
        /// Compile all frames necessary for this request.
        /// </summary>
        /// <param name="frames">Frames to be filled</param>
        protected override void GetRequestFrames(MxSocket.Frames frames)
        {
            // Each name becomes a Get frame, so the module answers with the current
            // values.
            GetRequestFrames(frames, _paramNames, MxSocket.Frame.Actions.Get);
        }
    }
}
