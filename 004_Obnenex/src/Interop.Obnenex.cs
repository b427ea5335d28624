/*
 * Receives audio and video receiver notifications through the _IAudioVideoReceiverEvents interface
 * and forwards each one to a matching delegate. Each event method checks its own public delegate
 * field. When the field holds a handler, the method calls it with the same arguments. When the
 * field is null, the notification is dropped with no effect. The fields are public so outside code
 * can attach or detach handlers by assigning them, and since they start null, nothing is forwarded
 * until a handler is set.
 */
using System.Runtime.InteropServices;

namespace Obnenex
{
    /// <summary>
    /// ClassInterfaceType.None means COM clients see this object only through the interfaces it
    /// implements, not through a generated class interface; FHidden marks the type as hidden in
    /// type library browsers.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IAudioVideoReceiverEvents_SinkHelper : _IAudioVideoReceiverEvents
    {
        /// <summary>
        /// There is one field per event. A delegate that combines several handlers calls each of
        /// them in order when the event arrives, and an exception thrown by a handler travels back
        /// to whoever raised the event.
        /// </summary>
        public _IAudioVideoReceiverEvents_OnVideoLinkLostEventHandler m_OnVideoLinkLostDelegate;
        public _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEventHandler m_OnVideoStreamStateChangedDelegate;
        public _IAudioVideoReceiverEvents_OnNoVideoEventHandler m_OnNoVideoDelegate;
        public _IAudioVideoReceiverEvents_OnAudioLinkLostEventHandler m_OnAudioLinkLostDelegate;
        public _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEventHandler m_OnAudioStreamStateChangedDelegate;
        public _IAudioVideoReceiverEvents_OnNoAudioEventHandler m_OnNoAudioDelegate;
        public _IAudioVideoReceiverEvents_OnClickEventHandler m_OnClickDelegate;
        public _IAudioVideoReceiverEvents_OnDoubleClickEventHandler m_OnDoubleClickDelegate;
        public _IAudioVideoReceiverEvents_OnMouseUpEventHandler m_OnMouseUpDelegate;
        public _IAudioVideoReceiverEvents_OnMouseDownEventHandler m_OnMouseDownDelegate;
        public _IAudioVideoReceiverEvents_OnMouseMoveEventHandler m_OnMouseMoveDelegate;
        public _IAudioVideoReceiverEvents_OnMouseWheelEventHandler m_OnMouseWheelDelegate;
        public _IAudioVideoReceiverEvents_OnAsyncJobFinishedEventHandler m_OnAsyncJobFinishedDelegate;
        public _IAudioVideoReceiverEvents_OnFirstFrameRenderedEventHandler m_OnFirstFrameRenderedDelegate;
        public _IAudioVideoReceiverEvents_OnVideoDecodingFailedEventHandler m_OnVideoDecodingFailedDelegate;
        public _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEventHandler m_OnUnexpectedPayloadTypeReceivedDelegate;
        public _IAudioVideoReceiverEvents_OnPacketLostEventHandler m_OnPacketLostDelegate;

        /// <summary>
        /// This integer is kept alongside the delegates. None of the event methods read or change
        /// it, and it is zero after construction.
        /// </summary>
        public int m_dwCookie = 0;

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create the sink; it sets
        /// every field to its default explicitly.
        /// </summary>
        internal _IAudioVideoReceiverEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnVideoLinkLostDelegate = null;
            m_OnVideoStreamStateChangedDelegate = null;
            m_OnNoVideoDelegate = null;
            m_OnAudioLinkLostDelegate = null;
            m_OnAudioStreamStateChangedDelegate = null;
            m_OnNoAudioDelegate = null;
            m_OnClickDelegate = null;
            m_OnDoubleClickDelegate = null;
            m_OnMouseUpDelegate = null;
            m_OnMouseDownDelegate = null;
            m_OnMouseMoveDelegate = null;
            m_OnMouseWheelDelegate = null;
            m_OnAsyncJobFinishedDelegate = null;
            m_OnFirstFrameRenderedDelegate = null;
            m_OnVideoDecodingFailedDelegate = null;
            m_OnUnexpectedPayloadTypeReceivedDelegate = null;
            m_OnPacketLostDelegate = null;
        }

        /// <summary>
        /// Forwards the flag as received, so both true and false reach the handler; a null field
        /// means the call returns with nothing done.
        /// </summary>
        public void OnVideoLinkLost(bool lost)
        {
            if (m_OnVideoLinkLostDelegate != null)
            {
                m_OnVideoLinkLostDelegate(lost);
                return;
            }
        }
        /// <summary>
        /// The stream state is handed to the handler as received, with no check on its value.
        /// </summary>
        public void OnVideoStreamStateChanged(Obnenex.RxStreamState state)
        {
            if (m_OnVideoStreamStateChangedDelegate != null)
            {
                m_OnVideoStreamStateChangedDelegate(state);
                return;
            }
        }
        public void OnNoVideo(bool noVideo)
        {
            if (m_OnNoVideoDelegate != null)
            {
                m_OnNoVideoDelegate(noVideo);
                return;
            }
        }
        public void OnAudioLinkLost(bool lost)
        {
            if (m_OnAudioLinkLostDelegate != null)
            {
                m_OnAudioLinkLostDelegate(lost);
                return;
            }
        }
        public void OnAudioStreamStateChanged(Obnenex.RxStreamState state)
        {
            if (m_OnAudioStreamStateChangedDelegate != null)
            {
                m_OnAudioStreamStateChangedDelegate(state);
                return;
            }
        }
        public void OnNoAudio(bool noAudio)
        {
            if (m_OnNoAudioDelegate != null)
            {
                m_OnNoAudioDelegate(noAudio);
                return;
            }
        }
        /// <summary>
        /// Parameterless events carry no data; the handler learns only that a click happened.
        /// </summary>
        public void OnClick()
        {
            if (m_OnClickDelegate != null)
            {
                m_OnClickDelegate();
                return;
            }
        }
        public void OnDoubleClick()
        {
            if (m_OnDoubleClickDelegate != null)
            {
                m_OnDoubleClickDelegate();
                return;
            }
        }
        /// <summary>
        /// The button code and coordinates pass through unchanged; for example, OnMouseUp(1, 10.5f,
        /// 20f) calls the handler with exactly 1, 10.5 and 20, with no scaling or conversion here.
        /// </summary>
        public void OnMouseUp(int button, float x, float y)
        {
            if (m_OnMouseUpDelegate != null)
            {
                m_OnMouseUpDelegate(button, x, y);
                return;
            }
        }
        public void OnMouseDown(int button, float x, float y)
        {
            if (m_OnMouseDownDelegate != null)
            {
                m_OnMouseDownDelegate(button, x, y);
                return;
            }
        }
        public void OnMouseMove(int button, float x, float y)
        {
            if (m_OnMouseMoveDelegate != null)
            {
                m_OnMouseMoveDelegate(button, x, y);
                return;
            }
        }
        /// <summary>
        /// The wheel delta is passed as given, including zero or negative values.
        /// </summary>
        public void OnMouseWheel(int delta)
        {
            if (m_OnMouseWheelDelegate != null)
            {
                m_OnMouseWheelDelegate(delta);
                return;
            }
        }
        /// <summary>
        /// The result object is handed on as is; the sink neither inspects it nor keeps it after
        /// the handler returns.
        /// </summary>
        public void OnAsyncJobFinished(Obnenex.IAsyncJobResult result)
        {
            if (m_OnAsyncJobFinishedDelegate != null)
            {
                m_OnAsyncJobFinishedDelegate(result);
                return;
            }
        }
        /// <summary>
        /// Like the other parameterless events, this only signals; if no handler is assigned, the
        /// notice is lost, since the sink does not record it.
        /// </summary>
        public void OnFirstFrameRendered()
        {
            if (m_OnFirstFrameRenderedDelegate != null)
            {
                m_OnFirstFrameRenderedDelegate();
                return;
            }
        }
        public void OnVideoDecodingFailed()
        {
            if (m_OnVideoDecodingFailedDelegate != null)
            {
                m_OnVideoDecodingFailedDelegate();
                return;
            }
        }
        /// <summary>
        /// The two integers reach the handler in the same order, first then second, with no checks
        /// on their values.
        /// </summary>
        public void OnUnexpectedPayloadTypeReceived(int first, int second)
        {
            if (m_OnUnexpectedPayloadTypeReceivedDelegate != null)
            {
                m_OnUnexpectedPayloadTypeReceivedDelegate(first, second);
                return;
            }
        }
        /// <summary>
        /// The diagnostics value goes straight to the handler; if the field is null, the
        /// packet-loss notice is discarded.
        /// </summary>
        public void OnPacketLost(Obnenex.StreamDiagnostics diagnostics)
        {
            if (m_OnPacketLostDelegate != null)
            {
                m_OnPacketLostDelegate(diagnostics);
                return;
            }
        }
    }
}
