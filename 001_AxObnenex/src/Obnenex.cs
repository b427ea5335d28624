/*
 * Defines argument classes and matching delegate types for receiver events. Each argument class
 * copies its constructor parameters into public fields. Each delegate takes a sender object plus
 * one instance of the argument class with the same event name. None of the types hold logic or
 * share state, and a handler reads the fields directly. The fields are public and writable, so
 * when one delegate invocation calls several handlers, they all get the same instance and later
 * handlers see any change an earlier one made.
 */
namespace AxObnenex {

    /// <summary>
    /// Carries a single flag that the constructor stores unchanged, with no check or default.
    /// </summary>
    public class _IAudioVideoReceiverEvents_OnVideoLinkLostEvent {
        public bool linkLost;
        public _IAudioVideoReceiverEvents_OnVideoLinkLostEvent(bool linkLost) { this.linkLost = linkLost; }
    }

    public class _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEvent {
        /// <summary>
        /// Holds the Obnenex.RxStreamState value exactly as passed in; no validation or default is
        /// applied.
        /// </summary>
        public Obnenex.RxStreamState state;
        public _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEvent(Obnenex.RxStreamState state) { this.state = state; }
    }

    public class _IAudioVideoReceiverEvents_OnNoVideoEvent {
        public bool noVideo;
        public _IAudioVideoReceiverEvents_OnNoVideoEvent(bool noVideo) { this.noVideo = noVideo; }
    }

    /// <summary>
    /// Same shape as the video link-lost class, but a separate type, so a handler for one event
    /// cannot take the other's argument.
    /// </summary>
    public class _IAudioVideoReceiverEvents_OnAudioLinkLostEvent {
        public bool linkLost;
        public _IAudioVideoReceiverEvents_OnAudioLinkLostEvent(bool linkLost) { this.linkLost = linkLost; }
    }

    public class _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEvent {
        public Obnenex.RxStreamState state;
        public _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEvent(Obnenex.RxStreamState state) { this.state = state; }
    }

    public class _IAudioVideoReceiverEvents_OnNoAudioEvent {
        public bool noAudio;
        public _IAudioVideoReceiverEvents_OnNoAudioEvent(bool noAudio) { this.noAudio = noAudio; }
    }

    public class _IAudioVideoReceiverEvents_OnMouseUpEvent {
        public int flags;
        public float x;
        public float y;
        /// <summary>
        /// The constructor copies flags as a raw int and x and y as floats, with no range checks or
        /// conversion. The coordinates therefore stay in whatever space the caller used.
        /// </summary>
        public _IAudioVideoReceiverEvents_OnMouseUpEvent(int flags, float x, float y) {
            this.flags = flags;
            this.x = x;
            this.y = y;
        }
    }

    public class _IAudioVideoReceiverEvents_OnMouseDownEvent {
        public int flags;
        public float x;
        public float y;
        /// <summary>
        /// Holds the same three fields, filled the same way as the mouse-up class. It is still a
        /// distinct type tied to its own delegate.
        /// </summary>
        public _IAudioVideoReceiverEvents_OnMouseDownEvent(int flags, float x, float y) {
            this.flags = flags;
            this.x = x;
            this.y = y;
        }
    }

    public class _IAudioVideoReceiverEvents_OnMouseMoveEvent {
        public int flags;
        public float x;
        public float y;
        /// <summary>
        /// Uses the same copying as the other mouse classes; repeated move events each need a new
        /// instance.
        /// </summary>
        public _IAudioVideoReceiverEvents_OnMouseMoveEvent(int flags, float x, float y) {
            this.flags = flags;
            this.x = x;
            this.y = y;
        }
    }

    public class _IAudioVideoReceiverEvents_OnMouseWheelEvent {
        /// <summary>
        /// zDelta is kept as given, sign included, and is not scaled or clamped.
        /// </summary>
        public int zDelta;
        public _IAudioVideoReceiverEvents_OnMouseWheelEvent(int zDelta) { this.zDelta = zDelta; }
    }

    public class _IAudioVideoReceiverEvents_OnAsyncJobFinishedEvent {
        public Obnenex.IAsyncJobResult asyncJobResult;
        /// <summary>
        /// Keeps the reference passed in, so a null argument is stored as null.
        /// </summary>
        public _IAudioVideoReceiverEvents_OnAsyncJobFinishedEvent(Obnenex.IAsyncJobResult asyncJobResult) { this.asyncJobResult = asyncJobResult; }
    }

    public class _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEvent {
        public int received;
        public int expected;
        /// <summary>
        /// Both payload type numbers are stored as given. Nothing here compares them, so equal
        /// values are accepted too.
        /// </summary>
        public _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEvent(int received, int expected) {
            this.received = received;
            this.expected = expected;
        }
    }

    public class _IAudioVideoReceiverEvents_OnPacketLostEvent {
        /// <summary>
        /// Stores the given diagnostics value unchanged.
        /// </summary>
        public Obnenex.StreamDiagnostics packetDiagnostics;
        public _IAudioVideoReceiverEvents_OnPacketLostEvent(Obnenex.StreamDiagnostics packetDiagnostics) { this.packetDiagnostics = packetDiagnostics; }
    }

    /// <summary>
    /// Each delegate pairs an object-typed sender with one argument class, so a handler must match
    /// that exact argument type. The sender parameter has no type restriction and may be null.
    /// </summary>
    public delegate void _IAudioVideoReceiverEvents_OnAsyncJobFinishedEventHandler(object sender, _IAudioVideoReceiverEvents_OnAsyncJobFinishedEvent e);
    public delegate void _IAudioVideoReceiverEvents_OnAudioLinkLostEventHandler(object sender, _IAudioVideoReceiverEvents_OnAudioLinkLostEvent e);
    public delegate void _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEventHandler(object sender, _IAudioVideoReceiverEvents_OnAudioStreamStateChangedEvent e);
    public delegate void _IAudioVideoReceiverEvents_OnMouseDownEventHandler(object sender, _IAudioVideoReceiverEvents_OnMouseDownEvent e);
    public delegate void _IAudioVideoReceiverEvents_OnMouseMoveEventHandler(object sender, _IAudioVideoReceiverEvents_OnMouseMoveEvent e);
    public delegate void _IAudioVideoReceiverEvents_OnMouseUpEventHandler(object sender, _IAudioVideoReceiverEvents_OnMouseUpEvent e);
    public delegate void _IAudioVideoReceiverEvents_OnMouseWheelEventHandler(object sender, _IAudioVideoReceiverEvents_OnMouseWheelEvent e);
    public delegate void _IAudioVideoReceiverEvents_OnNoAudioEventHandler(object sender, _IAudioVideoReceiverEvents_OnNoAudioEvent e);
    public delegate void _IAudioVideoReceiverEvents_OnNoVideoEventHandler(object sender, _IAudioVideoReceiverEvents_OnNoVideoEvent e);
    public delegate void _IAudioVideoReceiverEvents_OnPacketLostEventHandler(object sender, _IAudioVideoReceiverEvents_OnPacketLostEvent e);
    public delegate void _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEventHandler(object sender, _IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEvent e);
    public delegate void _IAudioVideoReceiverEvents_OnVideoLinkLostEventHandler(object sender, _IAudioVideoReceiverEvents_OnVideoLinkLostEvent e);
    public delegate void _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEventHandler(object sender, _IAudioVideoReceiverEvents_OnVideoStreamStateChangedEvent e);
}
