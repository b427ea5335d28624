namespace Obnenex
{
    // The events of _IAudioVideoReceiverEvents_Event map onto the add_/remove_ methods of this
    // provider.
    internal sealed partial class _IAudioVideoReceiverEvents_EventProvider
    {
        /// <summary>
        /// These are explicit implementations, so the events can be reached only through an
        /// _IAudioVideoReceiverEvents_Event reference, which ComEventInterface routes to this
        /// provider. Every event below follows the same forwarding pattern.
        /// </summary>
        event _IAudioVideoReceiverEvents_OnVideoLinkLostEventHandler _IAudioVideoReceiverEvents_Event.OnVideoLinkLost
        {
            // The accessors hold no state of their own; all subscription work, and any failure
            // from it, comes from add_OnVideoLinkLost and remove_OnVideoLinkLost.
            add { add_OnVideoLinkLost(value); }
            // Each remove_ must name the same event as its add_; a mismatched pair would leave
            // handlers attached after unsubscribing.
            remove { remove_OnVideoLinkLost(value); }
        }
        event _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEventHandler _IAudioVideoReceiverEvents_Event.OnVideoStreamStateChanged
        {
            add { add_OnVideoStreamStateChanged(value); }
            remove { remove_OnVideoStreamStateChanged(value); }
        }
        event _IAudioVideoReceiverEvents_OnNoVideoEventHandler _IAudioVideoReceiverEvents_Event.OnNoVideo
        {
            add { add_OnNoVideo(value); }
            remove { remove_OnNoVideo(value); }
        }
        event _IAudioVideoReceiverEvents_OnAudioLinkLostEventHandler _IAudioVideoReceiverEvents_Event.OnAudioLinkLost
        {
            add { add_OnAudioLinkLost(value); }
            remove { remove_OnAudioLinkLost(value); }
        }
        event _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEventHandler _IAudioVideoReceiverEvents_Event.OnAudioStreamStateChanged
        {
            add { add_OnAudioStreamStateChanged(value); }
            remove { remove_OnAudioStreamStateChanged(value); }
        }
        event _IAudioVideoReceiverEvents_OnNoAudioEventHandler _IAudioVideoReceiverEvents_Event.OnNoAudio
        {
            add { add_OnNoAudio(value); }
            remove { remove_OnNoAudio(value); }
        }
        /// <summary>
        /// Click and mouse events take the same path as the stream events; no accessor here filters
        /// or reorders them.
        /// </summary>
        event _IAudioVideoReceiverEvents_OnClickEventHandler _IAudioVideoReceiverEvents_Event.OnClick
        {
            add { add_OnClick(value); }
            remove { remove_OnClick(value); }
        }
        event _IAudioVideoReceiverEvents_OnDoubleClickEventHandler _IAudioVideoReceiverEvents_Event.OnDoubleClick
        {
            add { add_OnDoubleClick(value); }
            remove { remove_OnDoubleClick(value); }
        }
        event _IAudioVideoReceiverEvents_OnMouseUpEventHandler _IAudioVideoReceiverEvents_Event.OnMouseUp
        {
            add { add_OnMouseUp(value); }
            remove { remove_OnMouseUp(value); }
        }
        event _IAudioVideoReceiverEvents_OnMouseDownEventHandler _IAudioVideoReceiverEvents_Event.OnMouseDown
        {
            add { add_OnMouseDown(value); }
            remove { remove_OnMouseDown(value); }
        }
        event _IAudioVideoReceiverEvents_OnMouseMoveEventHandler _IAudioVideoReceiverEvents_Event.OnMouseMove
        {
            add { add_OnMouseMove(value); }
            remove { remove_OnMouseMove(value); }
        }
        event _IAudioVideoReceiverEvents_OnMouseWheelEventHandler _IAudioVideoReceiverEvents_Event.OnMouseWheel
        {
            add { add_OnMouseWheel(value); }
            remove { remove_OnMouseWheel(value); }
        }
        event _IAudioVideoReceiverEvents_OnAsyncJobFinishedEventHandler _IAudioVideoReceiverEvents_Event.OnAsyncJobFinished
        {
            add { add_OnAsyncJobFinished(value); }
            remove { remove_OnAsyncJobFinished(value); }
        }
        event _IAudioVideoReceiverEvents_OnFirstFrameRenderedEventHandler _IAudioVideoReceiverEvents_Event.OnFirstFrameRendered
        {
            add { add_OnFirstFrameRendered(value); }
            remove { remove_OnFirstFrameRendered(value); }
        }
        event _IAudioVideoReceiverEvents_OnVideoDecodingFailedEventHandler _IAudioVideoReceiverEvents_Event.OnVideoDecodingFailed
        {
            add { add_OnVideoDecodingFailed(value); }
            remove { remove_OnVideoDecodingFailed(value); }
        }
        event _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEventHandler _IAudioVideoReceiverEvents_Event.OnUnexpectedPayloadTypeReceived
        {
            add { add_OnUnexpectedPayloadTypeReceived(value); }
            remove { remove_OnUnexpectedPayloadTypeReceived(value); }
        }
        /// <summary>
        /// A new event needs both accessors here, each forwarding to that event's own add_/remove_
        /// pair, in the same form as those above.
        /// </summary>
        event _IAudioVideoReceiverEvents_OnPacketLostEventHandler _IAudioVideoReceiverEvents_Event.OnPacketLost
        {
            add { add_OnPacketLost(value); }
            remove { remove_OnPacketLost(value); }
        }
    }
}
