using System.Collections.Generic;
using System.Net;

using Obnenex;


namespace GARTETRO
{
    /// <summary>
    /// Specialized (set) request class to be used to communicate with the modules.
    /// </summary>
    public class MxSetRequest : MxRequest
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
        /// <param name="parameters">Variable definitions describing parameters to request.</param>
        public MxSetRequest(MxChannel.User socket, IPAddress remoteIPAddress, int modAddr, int mid, List<Variable> parameters) : base(socket, remoteIPAddress, modAddr, mid)
        {
            // The list is held by reference; the frames are built from its contents at the time
            // they are compiled, not at construction.
            _parameters = parameters;
        }


        /// <summary>
        /// Compile all frames necessary for this request.
        /// </summary>
        /// <param name="frames">Frames to be filled</param>
        protected override void GetRequestFrames(MxSocket.Frames frames)
        {
            // Each variable becomes a Set frame; this request asks for no read-back.
            GetRequestFrames(frames, _parameters, MxSocket.Frame.Actions.Set);
        }
    }
}
