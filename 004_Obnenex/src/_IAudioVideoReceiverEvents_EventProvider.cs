/*
 * Connects .NET delegate handlers to the events a COM object raises through a connection point.
 * Each add_ call takes a lock on the instance, finds the connection point through Init if there is
 * none yet, advises a new sink helper, stores on it the returned cookie and the one handler, and
 * appends it to a shared list. Each remove_ call takes the same lock, unadvises the first helper
 * whose delegate for that event equals the handler, and drops it from the list. When the last
 * helper goes, the connection point is released and both fields become null, so the next add_
 * starts over with Init. Dispose invokes the finalizer through reflection and then suppresses
 * finalization.
 */
namespace Obnenex
{
    using System.Collections;
    using System.Runtime.InteropServices;
    using Obnenex;

    // Event support class for Obnenex.IAudioVideoReceiverEvents
    internal sealed partial class _IAudioVideoReceiverEvents_EventProvider : _IAudioVideoReceiverEvents_Event, System.IDisposable
    {
        // Connection point container object for managing connection points
        System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        // List of event sink helpers (delegate proxies for .NET event callbacks)
        System.Collections.ArrayList m_aEventSinkHelpers;

        // Connection point for Obnenex.IAudioVideoReceiverEvents
        System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        // Event provider constructor
        public _IAudioVideoReceiverEvents_EventProvider(object container)
        {
            // The explicit cast throws InvalidCastException when the object does not implement
            // IConnectionPointContainer. A null container passes the cast, so the failure only
            // comes later, as a NullReferenceException when the first add_ reaches Init.
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container;
        }


        // Explicit Advise() method helper
        void Init()
        {
            // Locate connection point for source interface:"{E5C31B21-9D32-44BD-A401-F06A590297DA}"
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
            // The Guid(byte[]) constructor requires an array of exactly sixteen bytes. The
            // resulting ID is what FindConnectionPoint matches against the source interfaces the
            // container exposes.
            System.Guid eventsInterfaceID = new System.Guid (new byte[] { 33, 27, 195, 229, 50, 157, 189, 68, 164, 1, 240, 106, 89, 2, 151, 218 });
            // The interface ID goes by ref to match the method's signature. If the container
            // reports a failing result, the call throws before either field below is assigned, and
            // the exception leaves through the calling add_ after its finally releases the lock.
            m_ConnectionPointContainer.FindConnectionPoint(ref eventsInterfaceID, out tempConnectionPoint);
            // Every Advise and Unadvise in this class goes through this field. Init is its only
            // writer apart from the reset to null after the last removal.
            this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)tempConnectionPoint;
            // Init runs only while m_ConnectionPoint is null. Before the first add_ and after a
            // last removal the list is also null, so building a new list here does not throw away
            // registered helpers.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }


        // OnVideoLinkLost method
        public void add_OnVideoLinkLost (_IAudioVideoReceiverEvents_OnVideoLinkLostEventHandler handler)
        {
            // Locking on the instance serializes all add_ and remove_ calls. Otherwise Init could
            // run twice, or the list could change while a remove_ scans it. Exiting in finally
            // means an exception from Init or Advise never leaves the lock held.
            System.Threading.Monitor.Enter(this);	
            try {
                // A null connection point means either no handler was ever added or the last one
                // was removed. In both cases Init must build the connection point and a fresh list
                // before Advise can be called.
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                // Each handler gets its own sink object and its own Advise. Two handlers for the
                // same event become two connections with two cookies, not one combined delegate.
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // Advise hands back the cookie for this sink's connection. If Advise throws, the
                // helper never reaches the list, so there is nothing to undo.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                // The cookie stays with the helper because the matching remove_ must pass exactly
                // this value to Unadvise to end this one connection.
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_OnVideoLinkLostDelegate = handler;
                // Example: adding an OnClick handler and then an OnNoVideo handler leaves two
                // helpers in the list. Each helper has just the one delegate field its add_ set,
                // and every other delegate field is null.
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Removing when nothing is registered, or with a handler that matches no helper, does
        /// nothing and raises no error.
        /// </summary>
        public void remove_OnVideoLinkLost (_IAudioVideoReceiverEvents_OnVideoLinkLostEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                // The list is null before the first add_ and again after the last removal, so this
                // test covers both states without touching the connection point.
                if (this.m_aEventSinkHelpers != null)
                {  
                    // Count is taken once before the loop. That is fine because the loop breaks
                    // right after RemoveAt, so it never indexes past the end of the shrunken list.
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        // The null test skips helpers registered for other events, since their
                        // OnVideoLinkLost field was never set. Delegate Equals compares target and
                        // method, so a new delegate built from the same method and object still
                        // matches. Only the first match goes, so a handler added twice needs two
                        // removals.
                        if (eventSinkHelper.m_OnVideoLinkLostDelegate != null && eventSinkHelper.m_OnVideoLinkLostDelegate.Equals (handler) == true)
                        {
                            // The entry leaves the list first, then its own cookie ends that
                            // single connection. Other helpers keep their advisories.
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // Count holds the size before RemoveAt, so count equal to one means
                            // the list is now empty. Example: with three helpers, count is 3, so
                            // the connection point stays and two helpers remain. With one helper,
                            // count is 1, so the connection point is released.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Setting both fields to null puts the object back in its starting
                                // state, so the next add_ goes through Init and finds the
                                // connection point again.
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            // Leaving at once keeps the loop from reading past the list it just
                            // shortened, and limits each call to one removal.
                            break;
                        }
                    }
                }
            } finally {
                // The lock is released even when Unadvise or ReleaseComObject throws.
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnVideoStreamStateChanged method
        public void add_OnVideoStreamStateChanged (_IAudioVideoReceiverEvents_OnVideoStreamStateChangedEventHandler handler)
        {
            // Same lock as every other add_ and remove_, because all events share one connection
            // point and one helper list.
            System.Threading.Monitor.Enter(this);	
            try {
                // The first handler for any event, not only this one, triggers Init. All events
                // share one connection point.
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // This sink gets its own connection and cookie, separate from any other
                // OnVideoStreamStateChanged handler already added.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only this delegate field is set, which lets remove_OnVideoStreamStateChanged
                // tell this helper apart from helpers for other events.
                eventSinkHelper.m_OnVideoStreamStateChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Same matching and teardown as the other remove_ methods, keyed on the
        /// OnVideoStreamStateChanged delegate field.
        /// </summary>
        public void remove_OnVideoStreamStateChanged (_IAudioVideoReceiverEvents_OnVideoStreamStateChangedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        // Helpers added by other events have this field null and are passed over.
                        // A handler registered twice loses one registration per call.
                        if (eventSinkHelper.m_OnVideoStreamStateChangedDelegate != null && eventSinkHelper.m_OnVideoStreamStateChangedDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // The teardown depends on the total helper count across all events.
                            // Removing this handler does not release the connection point while
                            // handlers for any other event remain.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnNoVideo method
        public void add_OnNoVideo (_IAudioVideoReceiverEvents_OnNoVideoEventHandler handler)
        {
            // Add and remove for OnNoVideo serialize with all other event handlers on this
            // instance.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                // One sink per call. Adding the same OnNoVideo handler twice gives two helpers,
                // two cookies and two connections.
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // This field is what remove_OnNoVideo compares against. If Advise threw, this line
                // is not reached and nothing is stored.
                eventSinkHelper.m_OnNoVideoDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Searches the shared list for the first helper whose OnNoVideo delegate equals the
        /// handler. No match leaves everything unchanged.
        /// </summary>
        public void remove_OnNoVideo (_IAudioVideoReceiverEvents_OnNoVideoEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnNoVideoDelegate != null && eventSinkHelper.m_OnNoVideoDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // Example: one OnNoVideo helper and one OnClick helper exist. Removing
                            // the OnNoVideo handler sees count 2, so the connection point stays
                            // for OnClick.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnAudioLinkLost method
        public void add_OnAudioLinkLost (_IAudioVideoReceiverEvents_OnAudioLinkLostEventHandler handler)
        {
            // Registration for OnAudioLinkLost follows the same lazy-init, advise, record sequence
            // under the instance lock.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // The cookie returned here identifies this sink's advisory. It is the value later
                // passed to Unadvise.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the OnAudioLinkLost field on this helper is set, and it is what
                // remove_OnAudioLinkLost tests.
                eventSinkHelper.m_OnAudioLinkLostDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// A null list means no handler of any kind is registered, so the call returns without
        /// work.
        /// </summary>
        public void remove_OnAudioLinkLost (_IAudioVideoReceiverEvents_OnAudioLinkLostEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        // Equality on the delegate, not reference identity, decides the match. The
                        // first equal helper is taken.
                        if (eventSinkHelper.m_OnAudioLinkLostDelegate != null && eventSinkHelper.m_OnAudioLinkLostDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // Count is the pre-removal size, so one means this was the final
                            // helper of any event type.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnAudioStreamStateChanged method
        public void add_OnAudioStreamStateChanged (_IAudioVideoReceiverEvents_OnAudioStreamStateChangedEventHandler handler)
        {
            // Adding an OnAudioStreamStateChanged handler may be the call that creates the
            // connection point, if no helper is currently registered.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // A failure in Advise propagates after the lock is released, and the list is left
                // as it was.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // The handler sits in its own field on a helper created only for it.
                eventSinkHelper.m_OnAudioStreamStateChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Unregisters one OnAudioStreamStateChanged handler. Other registrations of the same
        /// handler stay until removed separately.
        /// </summary>
        public void remove_OnAudioStreamStateChanged (_IAudioVideoReceiverEvents_OnAudioStreamStateChangedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnAudioStreamStateChangedDelegate != null && eventSinkHelper.m_OnAudioStreamStateChangedDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // When this was the only helper left, the connection point is released
                            // and both fields are reset.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnNoAudio method
        public void add_OnNoAudio (_IAudioVideoReceiverEvents_OnNoAudioEventHandler handler)
        {
            // OnNoAudio handlers share the same lock, connection point and list as every other
            // event.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // Each call creates a separate advisory, even for a handler already registered.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // The stored delegate is what remove_OnNoAudio later compares with Equals.
                eventSinkHelper.m_OnNoAudioDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Removing an unregistered OnNoAudio handler, or calling before any add_, does nothing.
        /// </summary>
        public void remove_OnNoAudio (_IAudioVideoReceiverEvents_OnNoAudioEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnNoAudioDelegate != null && eventSinkHelper.m_OnNoAudioDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // Example: after two OnNoAudio adds of the same handler, the first
                            // remove sees count 2 and keeps the connection. The second sees count
                            // 1 and releases it.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnClick method
        public void add_OnClick (_IAudioVideoReceiverEvents_OnClickEventHandler handler)
        {
            // Same add sequence as the other events: lock, Init if needed, advise a new helper,
            // record it.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // This advisory's cookie is recorded on its own helper, separate from every other
                // registration.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Setting only the OnClick field marks this helper as an OnClick registration.
                eventSinkHelper.m_OnClickDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Looks for the first helper with an OnClick delegate equal to the handler. Helpers for
        /// other events are skipped by the null test.
        /// </summary>
        public void remove_OnClick (_IAudioVideoReceiverEvents_OnClickEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnClickDelegate != null && eventSinkHelper.m_OnClickDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // The count taken before removal decides teardown. The connection
                            // point is released only when no helper of any event remains.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnDoubleClick method
        public void add_OnDoubleClick (_IAudioVideoReceiverEvents_OnDoubleClickEventHandler handler)
        {
            // Registration for OnDoubleClick is serialized with all other registrations on this
            // provider.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // If this is the first handler after a full teardown, Init has just rebuilt the
                // connection point used here.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // This delegate field identifies the helper when remove_OnDoubleClick searches the
                // list.
                eventSinkHelper.m_OnDoubleClickDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Only one matching OnDoubleClick helper goes per call. The loop exits right after it.
        /// </summary>
        public void remove_OnDoubleClick (_IAudioVideoReceiverEvents_OnDoubleClickEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnDoubleClickDelegate != null && eventSinkHelper.m_OnDoubleClickDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // Reaching one here means the list is now empty, so the connection
                            // point is released and the fields are reset to their starting state.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnMouseUp method
        public void add_OnMouseUp (_IAudioVideoReceiverEvents_OnMouseUpEventHandler handler)
        {
            // Each OnMouseUp handler gets its own sink and connection, under the shared instance
            // lock.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // The out cookie is kept on the helper for the later Unadvise.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // The handler is stored in the OnMouseUp field, and every other field on this
                // helper stays null.
                eventSinkHelper.m_OnMouseUpDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Scans for an equal OnMouseUp delegate. Returns silently when the list is null or nothing
        /// matches.
        /// </summary>
        public void remove_OnMouseUp (_IAudioVideoReceiverEvents_OnMouseUpEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnMouseUpDelegate != null && eventSinkHelper.m_OnMouseUpDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // Teardown happens only when this removal empties the whole list,
                            // whatever event the remaining helpers serve.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnMouseDown method
        public void add_OnMouseDown (_IAudioVideoReceiverEvents_OnMouseDownEventHandler handler)
        {
            // OnMouseDown registration uses the same lock and lazy Init as every other event.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // A separate advisory per call, so duplicate handlers mean duplicate connections.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // remove_OnMouseDown finds this helper through this field.
                eventSinkHelper.m_OnMouseDownDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Removes at most one OnMouseDown helper per call, matched with delegate Equals.
        /// </summary>
        public void remove_OnMouseDown (_IAudioVideoReceiverEvents_OnMouseDownEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnMouseDownDelegate != null && eventSinkHelper.m_OnMouseDownDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // A count of one before removal means this was the last helper.
                            // Releasing and nulling the connection point makes the next add_ call
                            // Init.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnMouseMove method
        public void add_OnMouseMove (_IAudioVideoReceiverEvents_OnMouseMoveEventHandler handler)
        {
            // OnMouseMove handlers are added under the instance lock like all others.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // The cookie from this Advise belongs to this helper alone and ends only its
                // connection.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the OnMouseMove field is filled, which is how removal recognizes this
                // helper.
                eventSinkHelper.m_OnMouseMoveDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Finds the first helper holding an equal OnMouseMove delegate. A null list or no match
        /// leaves state unchanged.
        /// </summary>
        public void remove_OnMouseMove (_IAudioVideoReceiverEvents_OnMouseMoveEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnMouseMoveDelegate != null && eventSinkHelper.m_OnMouseMoveDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // While helpers for any event remain, the connection point is kept
                            // alive.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnMouseWheel method
        public void add_OnMouseWheel (_IAudioVideoReceiverEvents_OnMouseWheelEventHandler handler)
        {
            // OnMouseWheel registration, serialized with all other add_ and remove_ calls.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // This sink gets its own connection, and its cookie is saved on the next line.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // The OnMouseWheel field is the key remove_OnMouseWheel matches on.
                eventSinkHelper.m_OnMouseWheelDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// One OnMouseWheel registration removed per call. A handler added twice must be removed
        /// twice.
        /// </summary>
        public void remove_OnMouseWheel (_IAudioVideoReceiverEvents_OnMouseWheelEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnMouseWheelDelegate != null && eventSinkHelper.m_OnMouseWheelDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // Example: removing the only remaining helper sees count 1, releases
                            // the connection point, and leaves both fields null.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnAsyncJobFinished method
        public void add_OnAsyncJobFinished (_IAudioVideoReceiverEvents_OnAsyncJobFinishedEventHandler handler)
        {
            // OnAsyncJobFinished handlers take the same lock and may trigger Init when no helper
            // exists.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // If Advise throws, the exception leaves after the lock is released and no helper
                // is recorded.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the OnAsyncJobFinished field is set on this helper.
                eventSinkHelper.m_OnAsyncJobFinishedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Matches by delegate Equals on the OnAsyncJobFinished field and removes the first hit.
        /// </summary>
        public void remove_OnAsyncJobFinished (_IAudioVideoReceiverEvents_OnAsyncJobFinishedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnAsyncJobFinishedDelegate != null && eventSinkHelper.m_OnAsyncJobFinishedDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // The connection point is released only when this removal leaves no
                            // helpers at all.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnFirstFrameRendered method
        public void add_OnFirstFrameRendered (_IAudioVideoReceiverEvents_OnFirstFrameRenderedEventHandler handler)
        {
            // OnFirstFrameRendered registration follows the shared lazy-init and advise sequence.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // A new advisory per handler. Its cookie is stored for the matching Unadvise.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // This field alone marks the helper as an OnFirstFrameRendered registration.
                eventSinkHelper.m_OnFirstFrameRenderedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Returns without effect when no helper holds an equal OnFirstFrameRendered delegate.
        /// </summary>
        public void remove_OnFirstFrameRendered (_IAudioVideoReceiverEvents_OnFirstFrameRenderedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnFirstFrameRenderedDelegate != null && eventSinkHelper.m_OnFirstFrameRenderedDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // A pre-removal count of one triggers release of the shared connection
                            // point.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnVideoDecodingFailed method
        public void add_OnVideoDecodingFailed (_IAudioVideoReceiverEvents_OnVideoDecodingFailedEventHandler handler)
        {
            // OnVideoDecodingFailed handlers are added under the same instance lock.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // This helper's cookie comes from its own Advise call and is used later only for
                // its own Unadvise.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // remove_OnVideoDecodingFailed looks for this field when searching the list.
                eventSinkHelper.m_OnVideoDecodingFailedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Removes the first helper whose OnVideoDecodingFailed delegate equals the handler. Later
        /// duplicates stay.
        /// </summary>
        public void remove_OnVideoDecodingFailed (_IAudioVideoReceiverEvents_OnVideoDecodingFailedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnVideoDecodingFailedDelegate != null && eventSinkHelper.m_OnVideoDecodingFailedDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // Teardown follows the same rule as the other remove_ methods: only
                            // the last helper of any event triggers it.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnUnexpectedPayloadTypeReceived method
        public void add_OnUnexpectedPayloadTypeReceived (_IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEventHandler handler)
        {
            // OnUnexpectedPayloadTypeReceived registration shares the lock, connection point and
            // list.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // Each add creates its own advisory and cookie.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // The handler goes into the OnUnexpectedPayloadTypeReceived field, and the
                // helper's other delegate fields stay null.
                eventSinkHelper.m_OnUnexpectedPayloadTypeReceivedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// A null list or no equal delegate leaves the registrations untouched.
        /// </summary>
        public void remove_OnUnexpectedPayloadTypeReceived (_IAudioVideoReceiverEvents_OnUnexpectedPayloadTypeReceivedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnUnexpectedPayloadTypeReceivedDelegate != null && eventSinkHelper.m_OnUnexpectedPayloadTypeReceivedDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // Example: with this helper and one OnPacketLost helper, count is 2,
                            // so the connection stays for OnPacketLost.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }


        // OnPacketLost method
        public void add_OnPacketLost (_IAudioVideoReceiverEvents_OnPacketLostEventHandler handler)
        {
            // OnPacketLost handlers are registered under the shared lock, with Init on the first
            // registration.
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_ConnectionPoint == null)
                {
                    Init ();
                }
                _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = new _IAudioVideoReceiverEvents_SinkHelper();
                int cookie;
                // The advisory cookie for this sink is captured here and saved on the helper.
                m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // remove_OnPacketLost matches helpers through this field.
                eventSinkHelper.m_OnPacketLostDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
        }


        /// <summary>
        /// Removes one OnPacketLost registration per call, matched by delegate Equals.
        /// </summary>
        public void remove_OnPacketLost (_IAudioVideoReceiverEvents_OnPacketLostEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);	
            try {
                if (this.m_aEventSinkHelpers != null)
                {  
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++) 
                    {
                        _IAudioVideoReceiverEvents_SinkHelper eventSinkHelper = (_IAudioVideoReceiverEvents_SinkHelper) m_aEventSinkHelpers[index];
                        if (eventSinkHelper.m_OnPacketLostDelegate != null && eventSinkHelper.m_OnPacketLostDelegate.Equals (handler) == true)
                        {
                            this.m_aEventSinkHelpers.RemoveAt (index);
                            m_ConnectionPoint.Unadvise (eventSinkHelper.m_dwCookie);
                            // The count taken before removal of one means the list is empty now,
                            // so the connection point is released and both fields are reset.
                            if (count == 1)
                            {
                                // Release the connection point object and reset the connection point and 
                                // the sink helpers list members
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);	
            }
            
        }

        /// <summary>
        /// Dispose takes no lock. It calls Finalize on this instance through reflection, then tells
        /// the garbage collector not to finalize the object again.
        /// </summary>
        public void Dispose()
        {
            // Runs the finalizer of this provider
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            // Suppressing finalization after the explicit call keeps the finalizer from running a
            // second time during collection.
            System.GC.SuppressFinalize(this);
        }

    } // class

} // namespace Obnenex
