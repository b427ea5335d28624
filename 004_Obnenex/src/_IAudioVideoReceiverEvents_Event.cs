using System;
using System.Runtime.InteropServices;
namespace Obnenex {
	// Summary:
	//     .NET events of _IAudioVideoReceiverEvents; subscribing goes through
	//     _IAudioVideoReceiverEvents_EventProvider, which advises a sink on the control's
	//     connection point
	[ComEventInterface(typeof(_IAudioVideoReceiverEvents), typeof(_IAudioVideoReceiverEvents_EventProvider))]
	[ComVisible(false)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IAudioVideoReceiverEvents_Event {
		/// <summary>
		/// Each event here is implemented explicitly in _IAudioVideoReceiverEvents_EventProvider by
		/// forwarding to its add_/remove_ pair. Adding or renaming an event here without a matching
		/// accessor there stops the provider from compiling.
		/// </summary>
		event _IAudioVideoReceiverEvents_OnVideoLinkLostEventHandler OnVideoLinkLost;
		event _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEventHandler OnVideoStreamStateChanged;
		event _IAudioVideoReceiverEvents_OnNoVideoEventHandler OnNoVideo;
		event _IAudioVideoReceiverEvents_OnAudioLinkLostEventHandler OnAudioLinkLost;
		event _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEventHandler OnAudioStreamStateChanged;
		event _IAudioVideoReceiverEvents_OnNoAudioEventHandler OnNoAudio;
		event _IAudioVideoReceiverEvents_OnClickEventHandler OnClick;
		event _IAudioVideoReceiverEvents_OnDoubleClickEventHandler OnDoubleClick;
		event _IAudioVideoReceiverEvents_OnMouseUpEventHandler OnMouseUp;
		event _IAudioVideoReceiverEvents_OnMouseDownEventHandler OnMouseDown;
		event _IAudioVideoReceiverEvents_OnMouseMoveEventHandler OnMouseMove;
		event _IAudioVideoReceiverEvents_OnMouseWheelEventHandler OnMouseWheel;
		event _IAudioVideoReceiverEvents_OnAsyncJobFinishedEventHandler OnAsyncJobFinished;
		event _IAudioVideoReceiverEvents_OnFirstFrameRenderedEventHandler OnFirstFrameRendered;
		event _IAudioVideoReceiverEvents_OnVideoDecodingFailedEventHandler OnVideoDecodingFailed;
		event _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEventHandler OnUnexpectedPayloadTypeReceived;
		/// <summary>
		/// The order of declarations here need not match the provider, which maps each event by
		/// name.
		/// </summary>
		event _IAudioVideoReceiverEvents_OnPacketLostEventHandler OnPacketLost;
	}
}
