/*
 * Sends one request PDU over an MxChannel socket and collects the matching reply PDUs into a
 * caller-supplied list of Variables. It blocks until the expected replies arrive, a deadline
 * passes or Abort is called. Subclasses fill the request by overriding GetRequestFrames, usually
 * through the helpers that turn dotted names of the form modAddr.mid.grp.var into frames.
 * GetResponse builds the PDU, derives a checklist of reply frames it must see, subscribes
 * ReceivedPduEventHandler to the socket and polls a ManualResetEvent. The handler filters replies,
 * appends them as Variables, ticks off the checklist and either sets the event or extends the
 * deadline. Request IDs come from the nested singleton Manager, and the static helpers parse and
 * build parameter names without any instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Obnenex;
using MxSocket;

namespace GARTETRO
{
    public class MxRequest : IDisposable
    {
        /// <summary>
        /// Shared by every instance and used when GetResponse is passed 0, so changing it affects
        /// later calls of all requests.
        /// </summary>
        public static int ResponseTimeoutMilliseconds = Default_ResponseTimeoutMilliseconds;
        /// <summary>
        /// Added to the running deadline each time a reply with frames arrives while the checklist
        /// is still open or the request is a wildcard. With 5000 and 2000, three such replies push
        /// the deadline to 11000 ms after the call.
        /// </summary>
        public static int ExtraResponseTimeoutMilliseconds = Default_ExtraResponseTimeoutMilliseconds;

        /// <summary>
        /// Inclusive bounds checked by TryParseParamName; the wildcard markers below lie just above
        /// MaxModAddr, MaxMid, MaxGrp and MaxVar, so a concrete value in range never equals a
        /// marker.
        /// </summary>
        public const int MinModAddr = 0x0000;
        public const int MaxModAddr = 0xFFFE;
        public const int MinMid = 1;
        public const int MaxMid = 0xFFFE;
        public const int MinGrp = 1;
        public const int MaxGrp = 254;
        public const int MinVar = 1;
        public const int MaxVar = 254;

        public const int Default_ResponseTimeoutMilliseconds = 5000;
        public const int Default_ExtraResponseTimeoutMilliseconds = 2000;

        /// <summary>
        /// Sentinels for '*' in a parameter name and for 'no single sender' in the received address
        /// outputs. A numeric item equal to one of them, such as 65535 as the first item or 255 as
        /// the third, parses to the same value as '*'.
        /// </summary>
        private const int AnyModAddr = 0xFFFF;
        private const int AnyMid = 0xFFFF;
        private const int AnyGrp = 0xFF;
        private const int AnyVar = 0xFF;
        private const string Any = "*";

        #region Member variables

        private MxChannel.User _socket = null;
        private IPAddress _remoteIPAddress;
        /// <summary>
        /// Computed once in the constructor; when false, replies from any sender IP are accepted.
        /// </summary>
        private bool _isUnicastRemoteIPAddress = false;
        private int _modAddr;
        private int _mid;
        /// <summary>
        /// Taken from Manager once per instance, so every GetResponse on the same object sends and
        /// matches the same ID.
        /// </summary>
        private int _reqId;
        /// <summary>
        /// The caller's list, held only during GetResponse; the handler treats null here as no call
        /// in progress and ignores the PDU.
        /// </summary>
        private List<Variable> _results = null;

        private Pdu _requestPdu = null;
        private bool _isWildcardRequest = false;
        /// <summary>
        /// Reply frames still expected; entries are removed as replies arrive and IsChecklistReady
        /// tests for emptiness.
        /// </summary>
        private Frames _checklist = null;
        private bool _receivedReply = false;
        /// <summary>
        /// Sender of the first reply, or AnyModAddr and AnyMid when none arrived or replies came
        /// from differing module addresses.
        /// </summary>
        private int _receivedModAddr;
        private int _receivedMid;

        /// <summary>
        /// Set by the handler when the reply is complete and by Abort; GetResponse resets it before
        /// sending.
        /// </summary>
        private ManualResetEvent _readyEvent = new ManualResetEvent(false);
        private bool _aborted = false;
        /// <summary>
        /// Deadline read on every 100 ms poll; the handler can move it later while the wait runs.
        /// </summary>
        private DateTime _timeoutTime;
        private int _responseTimeout;
        
        private bool _disposed = false;

        #endregion

        #region Constructor

        /// <summary>
        /// The socket must be non-null and reach a network, since its subnet mask is read here to
        /// classify the remote address.
        /// </summary>
        public MxRequest(MxChannel.User socket, IPAddress remoteIPAddress, int modAddr, int mid)
        {
            _socket = socket;

            _remoteIPAddress = remoteIPAddress;
            _isUnicastRemoteIPAddress = IPUtils.IsUnicastAddress(_remoteIPAddress, _socket.Channel.Network.SubnetMask);

            _modAddr = modAddr;
            _mid = mid;

            _reqId = MxRequest.Manager.GetNextReqId();
        }

        #endregion

        #region IDisposable impl

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the 
        // runtime from inside the finalizer and you should not reference 
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    try{ _readyEvent.Dispose(); }catch{}
                    // After Dispose the event is null, so GetResponse would throw at its Reset
                    // call, while Abort swallows the resulting exception.
                    _readyEvent = null;
                }

                // Note disposing has been done.
                _disposed = true;
            }
        }

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method 
        // does not get called.
        ~MxRequest()      
        {
            // The finalizer only logs a missed Dispose; the event handle is left to its own
            // finalization.
            if (!_disposed)
            {
                SystemLog.Error(String.Format("GARTETRO.{0}: not disposed!",
                   "~MxRequest"),
                   false);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Convenience overload that discards the responding address; a timeout of 0 selects
        /// ResponseTimeoutMilliseconds.
        /// </summary>
        public Error GetResponse(List<Variable> results, int responseTimeout = 0)
        {
            int receivedModAddr;
            int receivedMid;

            return GetResponse(results,
                               responseTimeout,
                               out receivedModAddr,
                               out receivedMid);
        }

        /// <summary>
        /// On success returns whatever SendPdu returned. Otherwise returns TIMEOUT when the
        /// deadline passes without completion, an Exception error if sending or waiting throws, or
        /// USER_ABORT after Abort regardless of any other outcome. Replies are appended to results,
        /// so entries already in the list are kept.
        /// </summary>
        public Error GetResponse(List<Variable> results, int responseTimeout, out int receivedModAddr, out int receivedMid)
        {
            _responseTimeout = (responseTimeout == 0) ? ResponseTimeoutMilliseconds : responseTimeout;
            // The deadline is fixed here, before the PDU is built and sent, and ReceivedPdu can
            // push it back later.
            _timeoutTime = DateTime.Now + TimeSpan.FromMilliseconds(_responseTimeout);

            _requestPdu = GetRequestPdu();
            if (_requestPdu == null)
            {
                receivedModAddr = AnyModAddr;
                receivedMid = AnyMid;
                return new Error(Error.Codes.INVALID_ARG, "Invalid request pdu");
            }

            // All per-call state is set before subscribing, since a reply may be handled as soon
            // as the handler is attached.
            _results = results;
            _isWildcardRequest = DetermineIsWildcardRequest(_requestPdu);
            _checklist = GetChecklist(_requestPdu);

            Error error = null;
            _receivedReply = false;
            _receivedModAddr = AnyModAddr;
            _receivedMid = AnyMid;
            // Resetting the event and flag here also discards any Abort made before this call.
            _readyEvent.Reset();
            _aborted = false;

            // Add a callback routine to handle replies from the modems
            _socket.ReceivedPdu += ReceivedPduEventHandler;

            // Send the request, and wait
            try
            {
                // Sending only after subscribing keeps a fast reply from being missed.
                error = _socket.SendPdu(_requestPdu, _remoteIPAddress);

                if (Error.IsOK(error))
                {
                    // No wait happens when nothing is expected and no wildcard is involved; a
                    // request made only of Set frames returns right after sending.
                    if (!IsChecklistReady() || _isWildcardRequest)
                    {
                        bool signaled = false;
                        // Polling in 100 ms steps instead of one long wait lets each pass re-read
                        // _timeoutTime, which the handler may extend.
                        do
                        {
                            // Break out early if not a wildcard request but checklist is ready
                            
                            if (_readyEvent.WaitOne(100))
                            {
                                signaled = true;
                                break;
                            }
                        } while (DateTime.Now <= _timeoutTime);

                        // A wildcard request has no fixed set of replies, so reaching the deadline
                        // counts as success once at least one reply arrived. Otherwise an
                        // unsignaled wait is a timeout.
                        if (!signaled && (!_isWildcardRequest || !_receivedReply))
                        {
                            error = new Error(Error.Codes.TIMEOUT, "Response timeout");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error = new Error(Error.Codes.Exception, ex.Message);
            }

            // Copied before unsubscribing, so these reflect the replies handled up to here.
            receivedModAddr = _receivedModAddr;
            receivedMid = _receivedMid;

            // Remove the callback routine to handle replies from the modem
            _socket.ReceivedPdu -= ReceivedPduEventHandler;

            // Clearing these makes a handler call still in flight fail its null checks and drop
            // the PDU.
            _requestPdu = null;
            _results = null;
            _isWildcardRequest = false;
            _checklist = null;

            // Abort takes priority over any error, including a send failure.
            if (_aborted) return new Error(Error.Codes.USER_ABORT);

            return error;
        }

        #endregion

        #region Request frames methods

        protected Pdu GetRequestPdu()
        {
            return new Pdu(Pdu.Types.Request, _mid, _reqId, 0, _modAddr, GetRequestFrames());
        }

        protected Frames GetRequestFrames()
        {
            Frames frames = new Frames();
            GetRequestFrames(frames);
            return frames;
        }

        /// <summary>
        /// Overridden by subclasses to add their frames; the base adds none, giving an empty
        /// request.
        /// </summary>
        protected virtual void GetRequestFrames(Frames frames)
        {
        }

        /// <summary>
        /// Used for reads: each name becomes a frame without data. Names that fail to parse or that
        /// address another module are dropped silently.
        /// </summary>
        protected void GetRequestFrames(Frames frames, List<string> paramNames, Frame.Actions action)
        {
            foreach (string paramName in paramNames)
            {
                Frame frame = GetRequestFrame(paramName, action, false, null);
                if (frame != null) frames.Add(frame);
            }
        }

        /// <summary>
        /// Used for writes: each value is cast to a string and converted by TextToData into the
        /// frame data.
        /// </summary>
        protected void GetRequestFrames(Frames frames, List<Variable> parameters, Frame.Actions action)
        {
            foreach (Variable variable in parameters)
            {
                Frame frame = GetRequestFrame(variable.Name, action, true, variable.Value.CastToString().Value);
                if (frame != null) frames.Add(frame);
            }
        }

        private Frame GetRequestFrame(string paramName, Frame.Actions action, bool hasData, string text)
        {
            int modAddr, mid, grp, var;
            if (!TryParseParamName(paramName, out modAddr, out mid, out grp, out var)) return null;

            if (modAddr != AnyModAddr && _modAddr != AnyModAddr && modAddr != _modAddr) return null;
            if (mid != AnyMid && _mid != AnyMid && mid != _mid) return null;

            byte[] data = null;
            if (hasData)
            {
                data = TextToData(text);
                if (data == null) return null;
            }

            return new Frame(grp, var, action, data);
        }

        #endregion

        #region Wildcard request-related methods

        /// <summary>
        /// A request counts as wildcard when any read-type frame (Get, SetGet or GetType) has a
        /// wildcard group or variable; frames with other actions never make it one.
        /// </summary>
        private bool DetermineIsWildcardRequest(Pdu requestPdu)
        {
            if ((requestPdu != null) && requestPdu.IsRequest() && requestPdu.HasFrames())
            {
                // Examine all frames to determine if this is as wildcard request
                foreach (Frame frame in requestPdu.Frames)
                {
                    switch (frame.Action)
                    {
                        case Frame.Actions.Get:
                        case Frame.Actions.SetGet:
                        case Frame.Actions.GetType:
                            // This is a request to READ a value
                            if (frame.IsAnyGrp() || frame.IsAnyVar())
                            {
                                // Some of the parameters use wildcards as a Grp or Var, or both
                                return true;
                            }
                            break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each concrete read becomes one expected reply frame for the same grp and var. Get and
        /// SetGet expect a Value frame and GetType expects a Type frame. Wildcard reads and other
        /// actions add nothing, so they never hold up completion.
        /// </summary>
        private Frames GetChecklist(Pdu requestPdu)
        {
            Frames checklist = new Frames();

            if ((requestPdu != null) && requestPdu.IsRequest() && requestPdu.HasFrames())
            {
                foreach (Frame requestFrame in requestPdu.Frames)
                {
                    switch (requestFrame.Action)
                    {
                        case Frame.Actions.Get:
                        case Frame.Actions.SetGet:
                            // This is a request to READ a value
                            if (!requestFrame.IsAnyGrp() && !requestFrame.IsAnyVar())
                            {
                                // If Grp and Var are not wildcards, receipt of such a variable is expected
                                checklist.Add(new Frame(requestFrame.Grp, requestFrame.Var, Frame.Actions.Value, null));
                            }
                            break;
                        case Frame.Actions.GetType:
                            // This is a request to READ a value
                            if (!requestFrame.IsAnyGrp() && !requestFrame.IsAnyVar())
                            {
                                // If Grp and Var are not wildcards, receipt of such a variable is expected
                                checklist.Add(new Frame(requestFrame.Grp, requestFrame.Var, Frame.Actions.Type, null));
                            }
                            break;
                    }
                }
            }

            return checklist;
        }

        /// <summary>
        /// Called per reply PDU with frames; non-reply PDUs and an empty or missing checklist leave
        /// it unchanged.
        /// </summary>
        private void UpdateChecklist(Pdu receivedPdu)
        {
            if (_checklist == null || _checklist.Count == 0) return;
            if (receivedPdu == null) return;

            if (receivedPdu.IsReply() && receivedPdu.HasFrames())
            {
                foreach (Frame frame in receivedPdu.Frames)
                {
                    RemoveFromChecklist(frame.Grp, frame.Var, frame.Action);
                }
            }
        }

        private void RemoveFromChecklist(int grp, int var, Frame.Actions action)
        {
            // The index advances only when nothing is removed, so one received frame clears every
            // duplicate entry for the same grp, var and action.
            for ( int i = 0 ; i < _checklist.Count ; )
            {
                Frame frame = _checklist[i];
                if (frame.HasGrp(grp) && frame.HasVar(var) && frame.HasAction(action))
                {
                    _checklist.RemoveAt(i);
                }
                else
                {
                    // Go to next frame in checklist
                    (i)++;
                }
            }
        }

        private bool IsChecklistReady()
        {
            // A null checklist counts as ready, matching the state outside a GetResponse call.
            return (_checklist == null || _checklist.Count == 0);
        }

        #endregion

        #region Response frames methods

        /// <summary>
        /// Filters in order: a unicast target must match the sender IP, and a concrete module
        /// address and mid must match the PDU header. After that, only Reply PDUs carrying this
        /// instance's request ID pass.
        /// </summary>
        private void ReceivedPduEventHandler(object sender, ReceivedPduEventArgs e)
        {
            // Verify validity of event args
            if (_requestPdu == null || _results == null ||
                e == null || e.Pdu == null || e.RemoteIPAddress == null) return;

            // Verify modem is authorized to answer
            if (_isUnicastRemoteIPAddress && IPUtils.CompareIPAddresses(e.RemoteIPAddress, _remoteIPAddress) != 0) return;
            if (_modAddr != AnyModAddr && e.Pdu.ModAddr != _modAddr) return;
            if (_mid != AnyMid && e.Pdu.Mid != _mid) return;

            // Verify modem is answering what was asked for
            if (e.Pdu.Type != Pdu.Types.Reply) return;
            if (e.Pdu.ReqId != _reqId) return;

            // Handle received PDU: add to results and check as received on checklist
            ReceivedPdu(e.Pdu);
        }

        /// <summary>
        /// The first accepted reply fixes the reported sender. A later reply from another module
        /// address turns both outputs into the wildcard values, though a differing mid alone does
        /// not.
        /// </summary>
        private void ReceivedPdu(Pdu receivedPdu)
        {
            if (!_receivedReply)
            {
                _receivedReply = true;
                _receivedModAddr = receivedPdu.ModAddr;
                _receivedMid = receivedPdu.Mid;
            }
            else if (_receivedModAddr != receivedPdu.ModAddr)
            {
                _receivedModAddr = AnyModAddr;
                _receivedMid = AnyMid;
            }

            // With frames, the event is set only when a non-wildcard request has every expected
            // frame. In every other case each such reply extends the deadline by
            // ExtraResponseTimeoutMilliseconds.
            if (receivedPdu.HasFrames())
            {
                AddToResults(receivedPdu);
                UpdateChecklist(receivedPdu);

                if ((IsChecklistReady()) && !_isWildcardRequest)
                {
                    _readyEvent.Set();
                }
                else
                {
                    _timeoutTime = _timeoutTime.Add(TimeSpan.FromMilliseconds(ExtraResponseTimeoutMilliseconds));
                }
            }
            else
            {
                // A reply without frames ends the wait only while the results list is empty, which
                // counts any entries the caller placed in it before the call.
                if (_results.Count  == 0)
                {
                    _readyEvent.Set();
                }
            }
        }

        private void AddToResults(Pdu receivedPdu)
        {
            int modAddr = receivedPdu.ModAddr;
            int mid = receivedPdu.Mid;
            string paramNamePrefix = string.Format("{1}{0}{2}{0}", '.', modAddr, mid);
            foreach (Frame frame in receivedPdu.Frames)
            {
                int grp = frame.Grp;
                int var = frame.Var;
                string paramName = paramNamePrefix + string.Format("{1}{0}{2}", '.', grp, var);
                Frame.Actions action = frame.Action;
                // Only Value and Type frames produce results; frames with other actions are
                // skipped.
                switch (action)
                {
                    case Frame.Actions.Value:
                        string sValue = frame.GetDataAsString();
                        Variable variable_string = new Variable(paramName, new StringValue(sValue), null);
                        _results.Add(variable_string);
                        break;
                    case Frame.Actions.Type:
                        // Convert received text to variable definition and to variable.
                        // Example mxaccess+type <=> 'W.V', 'RW.S', 'R.V', 'R.B', ...
                        //         text          <=> 'default "{0}" "The epg name"' ...
                        string mxAccessPlusType = frame.GetDataAsString();
                        // When the type text is not understood no variable is added, though
                        // UpdateChecklist still removes the matching checklist entry.
                        Variable.Definition definition = GetDefinitionFromType(mxAccessPlusType);
                        if (definition != null)
                        {
                            Variable variable = new Variable(paramName, definition.NewValue(), definition);
                            _results.Add(variable);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Parses '&lt;access&gt;.&lt;type&gt;' case-insensitively. Access R, RO or RW attaches a
        /// read delegate, and W, WO or RW a write delegate. Type V maps to a double from 0 to
        /// double.MaxValue, S and M to strings, and B to a bool. For 'RW.S' both delegates are set
        /// on a string definition; a missing or unknown type gives null, and anything after a
        /// second dot is ignored.
        /// </summary>
        private Variable.Definition GetDefinitionFromType(string mxAccessAndType)
        {
            if (string.IsNullOrEmpty(mxAccessAndType)) return null;

            string[] parts = mxAccessAndType.Split('.');

            Variable.ReadDelegate read = null;
            Variable.WriteDelegate write = null;

            // Determine read/write access mode
            if (parts.Length > 0)
            {
                string mxAccess = parts[0].ToUpper();
                if (mxAccess == "R" || mxAccess == "RO" || mxAccess == "RW") read = new Variable.ReadDelegate(DummyRead);
                if (mxAccess == "W" || mxAccess == "WO" || mxAccess == "RW") write = new Variable.WriteDelegate(DummyWrite);
            }

            // Get type
            if (parts.Length > 1)
            {
                string type = parts[1].ToUpper();
                if (type == "V") return new Variable.DoubleDefinition(read, write, 0, double.MaxValue, "{0}", "");
                if (type == "S") return new Variable.StringDefinition(read, write, 0, int.MaxValue, "{0}", "");
                if (type == "B") return new Variable.BoolDefinition(read, write, "false", "true");
                if (type == "M") return new Variable.StringDefinition(read, write, 0, int.MaxValue, "{0}", "");
            }

            return null;
        }

        /// <summary>
        /// Placeholders attached only to mark access; both report failure without an exception.
        /// </summary>
        public static bool DummyRead(Obnenex.Variable variable, out Exception catchedException)
        {
            catchedException = null;
            return false;
        }

        public static bool DummyWrite(Obnenex.Variable variable, Obnenex.Value value, out Exception catchedException)
        {
            catchedException = null;
            return false;
        }

        #endregion

        #region Abort methods

        /// <summary>
        /// Takes effect only while GetResponse is waiting: setting the event ends the poll at once,
        /// and GetResponse then returns USER_ABORT.
        /// </summary>
        public void Abort()
        {
            _aborted = true;

            // The empty catch covers an event already disposed or cleared by Dispose.
            try { _readyEvent.Set(); }
            catch { };
        }

        #endregion

        #region Static utility methods

        public static bool TryParseParamName(string paramName, out int modAddr, out int mid, out int grp, out int var)
        {
            modAddr = -1;
            mid = 0;
            grp = 0;
            var = 0;

            if (string.IsNullOrEmpty(paramName)) return false;

            // Split variable path, where expected format is
            //      mxuid.module_instance_id.group.variable
            string[] pathItems = paramName.Split('.');
            if (pathItems.Length != 4) return false;

            if (pathItems[0] == Any) modAddr = AnyModAddr;
            else if (!int.TryParse(pathItems[0], out modAddr)) return false;
            if (modAddr != AnyModAddr && (modAddr < MinModAddr || modAddr > MaxModAddr)) return false;

            if (pathItems[1] == Any) mid = AnyMid;
            else if (!int.TryParse(GetValueToken(pathItems[1]), out mid)) return false;
            if (mid != AnyMid && (mid < MinMid || mid > MaxMid)) return false;

            if (pathItems[2] == Any) grp = AnyGrp;
            else if (!int.TryParse(GetValueToken(pathItems[2]), out grp)) return false;
            if (grp != AnyGrp && (grp < MinGrp || grp > MaxGrp)) return false;

            if (pathItems[3] == Any) var = AnyVar;
            else if (!int.TryParse(pathItems[3], out var)) return false;
            if (var != AnyVar && (var < MinVar || var > MaxVar)) return false;

            // Correct
            return true;
        }

        /// <summary>
        /// Checks only the first item against its range, while still requiring exactly four items.
        /// </summary>
        public static bool TryParseParamNameModAddr(string paramName, out int modAddr)
        {
            modAddr = -1;

            // Split variable path, where expected format is
            //      mxuid.module_instance_id.group.variable
            string[] pathItems = paramName.Split('.');
            if (pathItems.Length != 4) return false;

            if (pathItems[0] == Any) modAddr = AnyModAddr;
            else if (!int.TryParse(pathItems[0], out modAddr)) return false;
            if (modAddr != AnyModAddr && (modAddr < MinModAddr || modAddr > MaxModAddr)) return false;

            // Correct
            return true;
        }        

        /// <summary>
        /// Returns the text before the first space, so '3 pump' gives '3'; empty input gives an
        /// empty string, which then fails int.TryParse.
        /// </summary>
        private static string GetValueToken(string pathItem)
        {
            if (string.IsNullOrEmpty(pathItem)) return "";
            int indexOfFirstSpace = pathItem.IndexOf(' ');
            if (indexOfFirstSpace < 0) return pathItem;

            return pathItem.Substring(0, indexOfFirstSpace);
        }

        /// <summary>
        /// Writes plain numbers joined by dots; labels and '*' are never produced here.
        /// </summary>
        public static string MakeParamName(int modAddr, int mid, int grp, int var)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(modAddr.ToString());
            builder.Append('.');

            builder.Append(mid.ToString());
            builder.Append('.');

            builder.Append(grp.ToString());
            builder.Append('.');

            builder.Append(var.ToString());

            return builder.ToString();
        }

        /// <summary>
        /// Produces 'value text' with a single space, the form GetValueToken strips back to the
        /// number; TryParseParamName reads only the mid and group items that way.
        /// </summary>
        public static string MakeParamPathItem(int pathItemValue, string pathItemText = null)
        {
            if (pathItemText != null) return String.Format("{0} {1}", pathItemValue, pathItemText);
            return pathItemValue.ToString();
        }

        /// <summary>
        /// Maps each char to one byte by keeping the low 8 bits of its UTF-16 code unit, so 'AB'
        /// becomes 0x41 0x42. A null text gives null, which makes GetRequestFrame drop the
        /// parameter.
        /// </summary>
        protected static byte[] TextToData(string text)
        {
            if (text == null) return null;

            int count = text.Length;
            byte[] data = new byte[count];
            for (int i = 0; i < count; ++i)
            {
                byte b = (byte)text[i];
                data[i] = b;
            }

            return data;
        }

        #endregion

        #region Singleton Request Manager

        /// <summary>
        /// Process-wide source of request IDs: a single instance behind a private constructor, with
        /// access serialized by a lock on that instance.
        /// </summary>
        public class Manager
        {
            #region Constants

            private const int MinReqId = 1;
            private const int MaxReqId = 0xFFFE;

            #endregion
            
            #region Member variables

            private int _currentReqId = 0;

            private static Manager TheOne = new Manager();

            #endregion

            #region Constructors

            // Private constructor for the singleton class
            private Manager()
            {
            }

            #endregion

            #region Public static methods

            public static int GetNextReqId()
            {
                return TheOne._GetNextReqId();
            }

            #endregion

            #region Private methods

            private int _GetNextReqId()
            {
                int reqId;

                lock(this)
                {
                    // Pre-increment, then wrap: IDs run 1, 2, ... 0xFFFD, and the step that
                    // reaches 0xFFFE restarts at 1, so 0 and 0xFFFE are never issued.
                    if (++_currentReqId >= MaxReqId)
                        _currentReqId = MinReqId;

                    reqId = _currentReqId;
                }

                return reqId;
            }

            #endregion
        };

        #endregion
    }
}
