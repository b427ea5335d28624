/*
 * Turns callbacks from a COM audio/video receiver into .NET events on an AxAudioVideoReceiver
 * wrapper. The class implements the COM event interface. Every callback wraps its arguments in an
 * event-args object and then calls the matching RaiseOn method on the parent. It passes the parent
 * as sender, so handlers see the control and not this sink. The only state is the parent
 * reference, so the parent must be set through the constructor before any callback arrives.
 */
namespace AxObnenex
{
    /// <summary>
    /// With ClassInterfaceType.None, COM gets no generated class interface and reaches this object
    /// only through the implemented event interface.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AxAudioVideoReceiverEventMulticaster : Obnenex._IAudioVideoReceiverEvents
    {
        /// <summary>
        /// Every callback forwards to this reference, so a null parent would make each of them
        /// throw NullReferenceException on dispatch.
        /// </summary>
        private AxAudioVideoReceiver parent;
        public AxAudioVideoReceiverEventMulticaster(AxAudioVideoReceiver parent)
        {
            this.parent = parent;
        }
        /// <summary>
        /// The callbacks are virtual, so a subclass can intercept forwarding. An override that
        /// skips the base call leaves the parent's handlers unaware of the event.
        /// </summary>
        public virtual void OnVideoLinkLost(bool linkLost)
        {
            _IAudioVideoReceiverEvents_OnVideoLinkLostEvent e = new _IAudioVideoReceiverEvents_OnVideoLinkLostEvent(linkLost);
            parent.RaiseOnOnVideoLinkLost(parent, e);
        }
        public virtual void OnVideoStreamStateChanged(Obnenex.RxStreamState state)
        {
            _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEvent e = new _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEvent(state);
            parent.RaiseOnOnVideoStreamStateChanged(parent, e);
        }
        public virtual void OnNoVideo(bool noVideo)
        {
            _IAudioVideoReceiverEvents_OnNoVideoEvent e = new _IAudioVideoReceiverEvents_OnNoVideoEvent(noVideo);
            parent.RaiseOnOnNoVideo(parent, e);
        }
        public virtual void OnAudioLinkLost(bool linkLost)
        {
            _IAudioVideoReceiverEvents_OnAudioLinkLostEvent e = new _IAudioVideoReceiverEvents_OnAudioLinkLostEvent(linkLost);
            parent.RaiseOnOnAudioLinkLost(parent, e);
        }
        public virtual void OnAudioStreamStateChanged(Obnenex.RxStreamState state)
        {
            _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEvent e = new _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEvent(state);
            parent.RaiseOnOnAudioStreamStateChanged(parent, e);
        }
        public virtual void OnNoAudio(bool noAudio)
        {
            _IAudioVideoReceiverEvents_OnNoAudioEvent e = new _IAudioVideoReceiverEvents_OnNoAudioEvent(noAudio);
            parent.RaiseOnOnNoAudio(parent, e);
        }
        /// <summary>
        /// The four callbacks without arguments (click, double click, first frame rendered,
        /// decoding failure) send a fresh empty EventArgs, not a typed args class.
        /// </summary>
        public virtual void OnClick()
        {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnOnClick(parent, e);
        }
        public virtual void OnDoubleClick()
        {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnOnDoubleClick(parent, e);
        }
        /// <summary>
        /// The sink converts no coordinates and interprets no flags. The flags, x and y values
        /// reach the event-args constructor exactly as COM supplied them.
        /// </summary>
        public virtual void OnMouseUp(int flags, float x, float y)
        {
            _IAudioVideoReceiverEvents_OnMouseUpEvent e = new _IAudioVideoReceiverEvents_OnMouseUpEvent(flags, x, y);
            parent.RaiseOnOnMouseUp(parent, e);
        }
        public virtual void OnMouseDown(int flags, float x, float y)
        {
            _IAudioVideoReceiverEvents_OnMouseDownEvent e = new _IAudioVideoReceiverEvents_OnMouseDownEvent(flags, x, y);
            parent.RaiseOnOnMouseDown(parent, e);
        }
        public virtual void OnMouseMove(int flags, float x, float y)
        {
            _IAudioVideoReceiverEvents_OnMouseMoveEvent e = new _IAudioVideoReceiverEvents_OnMouseMoveEvent(flags, x, y);
            parent.RaiseOnOnMouseMove(parent, e);
        }
        /// <summary>
        /// The sink applies no scaling or sign handling to zDelta before it builds the args.
        /// </summary>
        public virtual void OnMouseWheel(int zDelta)
        {
            _IAudioVideoReceiverEvents_OnMouseWheelEvent e = new _IAudioVideoReceiverEvents_OnMouseWheelEvent(zDelta);
            parent.RaiseOnOnMouseWheel(parent, e);
        }
        public virtual void OnAsyncJobFinished(Obnenex.IAsyncJobResult asyncJobResult)
        {
            _IAudioVideoReceiverEvents_OnAsyncJobFinishedEvent e = new _IAudioVideoReceiverEvents_OnAsyncJobFinishedEvent(asyncJobResult);
            parent.RaiseOnOnAsyncJobFinished(parent, e);
        }
        public virtual void OnFirstFrameRendered()
        {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnOnFirstFrameRendered(parent, e);
        }
        public virtual void OnVideoDecodingFailed()
        {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnOnVideoDecodingFailed(parent, e);
        }
        /// <summary>
        /// The sink does not compare the two payload type numbers. It forwards both, and handlers
        /// decide what a mismatch means.
        /// </summary>
        public virtual void OnUnexpectedPayloadTypeReceived(int received, int expected)
        {
            _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEvent e = new _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEvent(received, expected);
            parent.RaiseOnOnUnexpectedPayloadTypeReceived(parent, e);
        }
        /// <summary>
        /// The diagnostics argument goes straight into the args object, and the sink does not
        /// inspect it.
        /// </summary>
        public virtual void OnPacketLost(Obnenex.StreamDiagnostics packetDiagnostics)
        {
            _IAudioVideoReceiverEvents_OnPacketLostEvent e = new _IAudioVideoReceiverEvents_OnPacketLostEvent(packetDiagnostics);
            parent.RaiseOnOnPacketLost(parent, e);
        }
    }
}
