/*
 * Shows live events from one device in two list views. Every text line fetched through the
 * SpiEvents object goes to a raw log. A line-based receiver also splits the stream into parts at
 * lines starting with "--", collects "key: value" headers and parses each XML body into unit
 * events, which it writes to the events log. The timer drives everything: each tick drains the
 * fetched messages, refreshes both logs while keeping the last line selected, closes bodies that
 * have had no lines for 250 ms, and restarts fetching when no messages arrive for 30 seconds.
 * Fetching starts when the form is shown and stops when the form is closing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GARTETRO
{
    public partial class FormEvents : Form
    {
        public FormEvents(Device device)
        {
            // The device is held only by the connected-device view; the Device property reads it
            // back from there.
            _view = new ConnectedDeviceView(this, device);
            InitializeComponent();
        }

        private Device Device
        {
            get { return _view.Device; }
        }

        private void FormEvents_Load(object sender, EventArgs e)
        {
            try
            {
                // Any exception from registration is swallowed, so the form still loads.
                Program.MainForm.ViewManager.RegisterView(_view);
            }
            catch (Exception)
            {
            }

            Text = string.Format("Device {0} events", Device.GetNameAndIPAddress());

            // Lines written to each log reach its list box through these views, and timer1_Tick
            // calls UpdateViews on both logs every tick.
            _listboxEventsLogView = new Obnenex.ListBoxLogView(listBoxEvents);
            _eventsLog.AddView(_listboxEventsLogView);

            _listboxRawOutputLogView = new Obnenex.ListBoxLogView(listBoxRawOutput);
            _rawOutputLog.AddView(_listboxRawOutputLogView);

            // Collapsing Panel1 hides the Controls title panel, so the tab control takes the full
            // width.
            splitContainer1.Panel1Collapsed = true;
        }

        private void FormEvents_Shown(object sender, EventArgs e)
        {
            // Fetching starts before the timer, so the first tick already finds _events created.
            StartProcess();
            timer1.Start();
        }

        private void FormEvents_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The timer is stopped first so that no tick reaches _events after StopProcess has set
            // it to null.
            timer1.Stop();
            StopProcess();
        }

        private void StartProcess()
        {
            // A new SpiEvents is created on each start. The receiver goes back to WaitForBoundary,
            // so any part left over from an earlier run is ignored until the next "--" line, and
            // HeartBeat gives the new run a fresh 30-second deadline.
            _events = new SpiEvents(Device);
            _events.Start();

            _receiverState = ReceiverStates.WaitForBoundary;

            HeartBeat();
        }

        private void StopProcess()
        {
            // In Idle, ReceivedLine drops every line because no switch case handles that state.
            // Stop and Dispose sit in separate try blocks, so a failing Stop still lets Dispose
            // run.
            _receiverState = ReceiverStates.Idle;

            try
            {
                _events.Stop();
            }
            catch (Exception)
            {
            }

            try
            {
                _events.Dispose();
            }
            catch (Exception)
            {
            }

            _events = null;
        }

        private void RestartProcess()
        {
            // Restarts only a running process; once _events is null, nothing happens.
            if (null != _events)
            {
                StopProcess();
                StartProcess();
            }
        }

        private void FormEvents_FormClosed(object sender, FormClosedEventArgs e)
        {
            _rawOutputLog.RemoveView(_listboxRawOutputLogView);
            _listboxRawOutputLogView = null;

            // 接続タブビュー削除
            try
            {
                // Failures to unregister are ignored, the same way as failures to register in
                // FormEvents_Load.
                Program.MainForm.ViewManager.UnregisterView(_view);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The order inside a tick matters. Messages are fed in first, then the raw log is
        /// refreshed, then the receiver timeout is handled before the events log is refreshed, so a
        /// body closed by the timeout shows its events in the same tick. The heartbeat check comes
        /// last.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // 受信メッセージ表示
            var messages = _events.GetMessages();
            // Only a non-empty batch counts as a heartbeat; a null or empty result leaves the
            // 30-second deadline running.
            if (null != messages && 0 < messages.Count)
            {
                HeartBeat();
                foreach (var message in messages)
                {
                    _rawOutputLog.WriteLine(message);
                    ReceivedLine(message);
                }
            }

            // Log window
            {
                // Selection is read before UpdateViews adds lines, because after that the old last
                // index is no longer the last one. A list that was following the end keeps
                // following it, and a line the user picked further up stays selected.
                bool isLastLineSelected = IsLastRawOutputLineSelected();
                _rawOutputLog.UpdateViews();
                if (isLastLineSelected)
                {
                    SelectLastRawOutputLine();
                }
            }

            HandleReceiverTimeout();

            // Events window
            {
                bool isLastLineSelected = IsLastEventsLineSelected();
                _eventsLog.UpdateViews();
                if (isLastLineSelected)
                {
                    SelectLastEventsLine();
                }
            }

            HandleHeartBeatTimeout();
        }

        private bool IsLastRawOutputLineSelected()
        {
            return IsLastListBoxLineSelected(listBoxRawOutput);
        }

        private void SelectLastRawOutputLine()
        {
            SelectLastListBoxLine(listBoxRawOutput);
        }

        private bool IsLastEventsLineSelected()
        {
            return IsLastListBoxLineSelected(listBoxEvents);
        }

        private void SelectLastEventsLine()
        {
            SelectLastListBoxLine(listBoxEvents);
        }

        /// <summary>
        /// No selection (index -1) also counts as last, so a list nobody has clicked keeps jumping
        /// to the newest line. With 10 items, index 9 gives true and index 4 gives false.
        /// </summary>
        private static bool IsLastListBoxLineSelected(ListBox listBox)
        {
            bool isLastSelected = false;
            int selectedIndex = listBox.SelectedIndex;
            if (0 > selectedIndex)
            {
                isLastSelected = true;
            }
            else if (selectedIndex == listBox.Items.Count - 1)
            {
                isLastSelected = true;
            }

            return isLastSelected;
        }

        private void SelectLastListBoxLine(ListBox listBox)
        {
            // An empty list is left alone, since Count - 1 would be -1 and would not name an item.
            if (0 < listBox.Items.Count)
            {
                listBox.SelectedIndex = listBox.Items.Count - 1;
            }
        }
        
        private void buttonSaveRawOutput_Click(object sender, EventArgs e)
        {
            SaveLog(_rawOutputLog, "Save raw output", "events raw output");
        }

        private void buttonSaveEvents_Click(object sender, EventArgs e)
        {
            SaveLog(_eventsLog, "Save events", "events");
        }

        /// <summary>
        /// Saves a log (without header) to a file that the user chooses; the default file name is
        /// the time, the device and what is saved.
        /// </summary>
        private void SaveLog(Obnenex.Log log, string title, string what)
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Title = title;
                dialog.FileName = string.Format("{0} {1} {2}.log", DateTime.Now.ToString("yyyy-MM-dd HHmmss"), Device.GetNameAndIPAddress(), what);
                dialog.Filter = "Log files (*.log)|*.log|All files (*.*)|*.*";
                if (DialogResult.OK == dialog.ShowDialog())
                {
                    if (log.Save(dialog.FileName, false)) // false: Do not write header
                    {
                        MessageBox.Show(string.Format("File {0} written.", dialog.FileName), "File written",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show(string.Format("Failed to write file {0}.", dialog.FileName), "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        private void buttonClearEvents_Click(object sender, EventArgs e)
        {
            _eventsLog.Clear();
        }

        private void buttonClearRawOutput_Click(object sender, EventArgs e)
        {
            _rawOutputLog.Clear();
        }

        /// <summary>
        /// Null and blank lines are dropped before the deadline is reset, so they neither keep a
        /// part open nor end one or separate headers from a body.
        /// </summary>
        private void ReceivedLine(string line)
        {
            if (null == line)
            {
                return;
            }

            line = line.Trim();

            if (0 == line.Length)
            {
                return;
            }

            ResetReceiverTimeoutTimer();

            // Example: "--x" in WaitForBoundary clears the headers and moves to ReceiveHeaders.
            // "Content-Type: text/xml" is then stored as content-type. "<UnitEvents Id=1>" fails
            // ParseHeader, so it starts the body, and every line up to the next "--" line is
            // appended to it. Lines before the first boundary, and all lines in Idle, are ignored.
            switch (_receiverState)
            {
            case ReceiverStates.WaitForBoundary:
                if (line.StartsWith(BoundaryPrefix))
                {
                    ResetHeaders();
                    _receiverState = ReceiverStates.ReceiveHeaders;
                }
                break;

            case ReceiverStates.ReceiveHeaders:
                if (IsHeader(line))
                {
                    ReceivedHeader(line);
                }
                else
                {
                    // Only the first body line passes through CorrectMissingAttributeQuotes; later
                    // body lines are appended unchanged.
                    _receivedContent = new System.Text.StringBuilder();
                    line = CorrectMissingAttributeQuotes(line);
                    _receivedContent.AppendLine(line);
                    _receiverState = ReceiverStates.ReceiveContent;
                }
                break;

            // Everything after the body starts is appended as content until the next "--" line,
            // which delivers it and starts the next part's headers, or HandleReceiverTimeout
            // closes it.
            case ReceiverStates.ReceiveContent:
                if (line.StartsWith(BoundaryPrefix))
                {
                    // The body is delivered before the headers are cleared, so ReceivedContent
                    // still sees the content-type of its own part.
                    ReceivedContent(_receivedContent.ToString().Trim());
                    ResetHeaders();
                    _receiverState = ReceiverStates.ReceiveHeaders;
                }
                else
                {
                    _receivedContent.AppendLine(line);
                }
                break;
            }
        }

        /// <summary>
        /// Rewrites only a line that starts with "&lt;UnitEvents " and ends with "&gt;", quoting
        /// each attribute value. For example, `&lt;UnitEvents Id=7 Timestamp="t1"&gt;` has the
        /// inner text `Id=7 Timestamp="t1"` and becomes `&lt;UnitEvents  Id="7"
        /// Timestamp="t1"&gt;`, with two spaces because the prefix ends in one and each attribute
        /// starts with one. The loop stops at the first attribute GetNextAttribute cannot read, and
        /// that attribute and all after it are dropped.
        /// </summary>
        private static string CorrectMissingAttributeQuotes(string line)
        {
            if (!line.StartsWith(XmlContentRootStart) || !line.EndsWith(XmlContentRootEnd))
                return line;

            line = line.Substring(XmlContentRootStart.Length, line.Length - (XmlContentRootStart.Length + XmlContentRootEnd.Length)).Trim();

            var sb = new System.Text.StringBuilder();
            int i = 0;
            string key, value;
            while (GetNextAttribute(line, ref i, out key, out value))
            {
                sb.AppendFormat(" {0}=\"{1}\"", key, value);
            }

            return string.Format("{0}{1}{2}", XmlContentRootStart, sb.ToString(), XmlContentRootEnd);
        }

        /// <summary>
        /// Reads one attribute from lineIndex on and leaves lineIndex just after it. Whitespace is
        /// skipped, the key runs up to '=', and the value is either quoted (up to the closing
        /// quote, which is skipped) or unquoted (up to the next whitespace). On `a=1 b="x y"` the
        /// first call gives a/1 with index 3, the second b/x y with index 11, and the third returns
        /// false.
        /// </summary>
        private static bool GetNextAttribute(string line, ref int lineIndex, out string key, out string value)
        {
            key = "";
            value = "";

            int lineLength = line.Length;

            while (lineIndex < lineLength && char.IsWhiteSpace(line[lineIndex]))
                lineIndex ++;
            while (lineIndex < lineLength && line[lineIndex] != '=')
            {
                key += line[lineIndex].ToString();
                lineIndex ++;
            }
            // This steps past '=', or past the end when no '=' was found, so the check below
            // catches both a missing '=' and one that is the last character.
            lineIndex ++;
            if (lineIndex >= lineLength)
                return false;
            if (line[lineIndex] == '\"')
            {
                lineIndex ++;
                while (lineIndex < lineLength && line[lineIndex] != '\"')
                {
                    value += line[lineIndex].ToString();
                    lineIndex ++;
                }
                if (lineIndex == lineLength)
                    return false;
                // Skip terminating quote
                lineIndex ++;
            }
            else
            {
                while (lineIndex < lineLength && !char.IsWhiteSpace(line[lineIndex]))
                {
                    value += line[lineIndex].ToString();
                    lineIndex ++;
                }
            }

            return true;
        }

        private void ResetHeaders()
        {
            _headers.Clear();
        }

        private bool IsHeader(string line)
        {
            string key, value;
            return ParseHeader(line, out key, out value);
        }

        private void ReceivedHeader(string line)
        {
            string key, value;
            if (ParseHeader(line, out key, out value))
            {
                try
                {
                    // The indexer overwrites, so a repeated header key keeps its last value.
                    _headers[key] = value;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// A trimmed line counts as a header when it has a colon with at least one character before
        /// it, no whitespace before the colon, and a non-whitespace character after it. The key is
        /// lower-cased, and the value runs from its first non-whitespace character to the end.
        /// "Content-Type:  text/xml" gives content-type/text/xml, while "a:", ":x" and
        /// "&lt;UnitEvents Id=1&gt;" are rejected.
        /// </summary>
        private static bool ParseHeader(string line, out string key, out string value)
        {
            key = null;
            value = null;

            bool bIsHeader = false;
            int state = 0; // 0: Looking for key, 1: looking for value, 2: line ok
            line = line.Trim();
            int lineLength = line.Length;
            int indexColon = -1;
            int indexValue = -1;
            for (int index = 0; ! bIsHeader && index < lineLength; index ++)
            {
                char c = line[index];
                switch (state)
                {
                case 0: // Looking for key
                    if (char.IsWhiteSpace(c))
                    {
                        return false;
                    }
                    else
                    {
                        if (':' == c)
                        {
                            indexColon = index;
                            state = 1;
                        }
                    }
                    break;

                case 1: // Looking for value
                    if (!char.IsWhiteSpace(c))
                    {
                        indexValue = index;
                        state = 2;
                    }
                    break;

                case 2: // Line ok
                    bIsHeader = true;
                    break;
                }
            }

            // A value that is the line's last character ends the loop in state 2 without bIsHeader
            // being set, and it is accepted as well.
            if (!bIsHeader && 2 != state)
            {
                return false;
            }

            if (0 == indexColon)
            {
                return false;
            }

            key = line.Substring(0, indexColon).ToLower();
            value = line.Substring(indexValue);

            return true;
        }

        /// <summary>
        /// Returns null when no content-type header was received for the current part. Lookups
        /// match because ParseHeader lower-cases every key.
        /// </summary>
        private string ContentType
        {
            get
            {
                string value = null;
                try
                {
                    value = _headers[ContentTypeHeaderKey];
                }
                catch (Exception)
                {
                }

                return value;
            }
        }

        private bool HasContentType()
        {
            return ! string.IsNullOrEmpty(ContentType);
        }

        /// <summary>
        /// Returns -1 when the header is missing or is not an integer, so HasContentLength means a
        /// parsable, non-negative length.
        /// </summary>
        private int ContentLength
        {
            get
            {
                int value = -1;
                try
                {
                    value = int.Parse(_headers[ContentLengthHeaderKey]);
                }
                catch (Exception)
                {
                }

                return value;
            }
        }

        private bool HasContentLength()
        {
            return ContentLength >= 0;
        }

        private void ResetReceiverTimeoutTimer()
        {
            // The deadline lies 250 ms after the latest non-blank line. It is only checked once
            // per tick, so a body ends at the first tick after the stream has been quiet that
            // long.
            _receiverTimeoutTime = DateTime.Now.Add(TimeSpan.FromMilliseconds(ReceiverTimeoutMilliseconds));
        }

        /// <summary>
        /// A body still open once the receive deadline has passed is delivered here. A header
        /// block still open at that point is abandoned, and the receiver waits for the next boundary.
        /// </summary>
        private void HandleReceiverTimeout()
        {
            switch (_receiverState)
            {
            case ReceiverStates.ReceiveHeaders:
                if (IsReceiverTimeout())
                {
                    _receiverState = ReceiverStates.WaitForBoundary;
                }
                break;

            case ReceiverStates.ReceiveContent:
                if (IsReceiverTimeout())
                {
                    string content = _receivedContent.ToString().Trim();
                    if (! string.IsNullOrEmpty(content))
                        ReceivedContent(content);
                    _receiverState = ReceiverStates.WaitForBoundary;
                }
                break;
            }
        }

        private bool IsReceiverTimeout()
        {
            return DateTime.Now > _receiverTimeoutTime;
        }

        /// <summary>
        /// A part with no content-type, or an empty one, is treated as XML. Any other type,
        /// including "text/xml" in different case, is ignored.
        /// </summary>
        private void ReceivedContent(string content)
        {
            string contentType = ContentType;
            if (string.IsNullOrEmpty(contentType))
            {
                contentType = DefaultContentType;
            }

            if (XmlContentType == contentType)
            {
                ReceivedXmlContent(content);
            }
        }

        private void ReceivedXmlContent(string content)
        {
            // If ReadText fails, the body is dropped without any message.
            using (var xmlContent = new Obnenex.MyXml(null))
            {
                if (xmlContent.ReadText(content))
                {
                    ReceivedXmlContent(xmlContent);
                }
            }
        }

        /// <summary>
        /// Bodies whose root is not named "UnitEvents" are ignored. Id and Timestamp are read from
        /// the root and stay null when the lookup fails. Each child element becomes one UnitEvent
        /// line in the events log, and all of them share those two values.
        /// </summary>
        private void ReceivedXmlContent(Obnenex.MyXml xmlContent)
        {
            if (null == xmlContent || xmlContent.Root.Name != RootName)
            {
                return;
            }

            string id = null;
            try
            {
                id = xmlContent.Root.Attributes[IdAttr];
            }
            catch (Exception)
            {
            }

            string timestamp = null;
            try
            {
                timestamp = xmlContent.Root.Attributes[TimeStampAttr];
            }
            catch (Exception)
            {
            }

            foreach(var item in xmlContent.Root.Children)
            {
                UnitEvent unitEvent = UnitEvent.DecodeXmlNode(id, timestamp, item);
                if (null != unitEvent)
                    ReceivedUnitEvent(unitEvent);
            }
        }

        private void ReceivedUnitEvent(UnitEvent unitEvent)
        {
            _eventsLog.WriteLine(unitEvent.ToString());
        }

        private void HeartBeat()
        {
            // Moves the heartbeat deadline 30 seconds ahead; it is called on start and for each
            // non-empty message batch.
            _heartBeatTimeoutTime = DateTime.Now + TimeSpan.FromSeconds(HeartBeatTimeoutSeconds);
        }

        private void HandleHeartBeatTimeout()
        {
            // Both logs get the restart notice between blank lines. RestartProcess reaches
            // HeartBeat through StartProcess, so a new 30-second deadline is set and the timeout
            // does not fire again on the next tick.
            if (DateTime.Now > _heartBeatTimeoutTime)
            {
                _eventsLog.WriteLine(string.Empty, true); // No timestamps
                _eventsLog.Info(string.Format("Heartbeat timeout, restarting process"), false);
                _eventsLog.WriteLine(string.Empty, true); // No timestamps
                _rawOutputLog.WriteLine(string.Empty, true); // No timestamps
                _rawOutputLog.Info(string.Format("Heartbeat timeout, restarting process"), false);
                _rawOutputLog.WriteLine(string.Empty, true); // No timestamps
                RestartProcess();
            }
        }

        /// <summary>
        /// Idle is the state while fetching is stopped, and no lines are handled in it.
        /// </summary>
        private enum ReceiverStates
        {
            Idle,
            WaitForBoundary,
            ReceiveHeaders,
            ReceiveContent
        }

        private ConnectedDeviceView _view;
        private SpiEvents _events;

        private Obnenex.ListBoxLogView _listboxEventsLogView;
        private Obnenex.ListBoxLogView _listboxRawOutputLogView;
        private Obnenex.Log _eventsLog = new Obnenex.Log();
        private Obnenex.Log _rawOutputLog = new Obnenex.Log();

        private const string BoundaryPrefix   = "--";
        /// <summary>
        /// Changed only from form events and timer ticks, all on the UI thread.
        /// </summary>
        private ReceiverStates _receiverState;

        /// <summary>
        /// Holds the headers of the current part only; they are cleared at each boundary.
        /// </summary>
        private Dictionary<string, string> _headers = new Dictionary<string, string>();
        /// <summary>
        /// Created when a body begins. It is used only in ReceiveContent, so it is always set when
        /// read.
        /// </summary>
        private System.Text.StringBuilder _receivedContent;

        private const string ContentTypeHeaderKey   = "content-type";
        private const string ContentLengthHeaderKey = "content-length";

        /// <summary>
        /// Starts at construction time; ReceivedLine replaces it with real deadlines.
        /// </summary>
        private DateTime _receiverTimeoutTime = DateTime.Now;
        private const int ReceiverTimeoutMilliseconds = 250;

        // XmlContent
        private const string XmlContentType         = "text/xml";
        private const string DefaultContentType     = XmlContentType;
        /// <summary>
        /// The trailing space means a bare "&lt;UnitEvents&gt;" is left unchanged; only a root tag
        /// with attributes is rewritten.
        /// </summary>
        private const string XmlContentRootStart    = "<UnitEvents ";
        private const string XmlContentRootEnd      = ">";

        private const string RootName = "UnitEvents";

        private const string IdAttr = "Id";
        private const string TimeStampAttr = "Timestamp";

        // Heartbeat
        private const int HeartBeatTimeoutSeconds = 30;
        /// <summary>
        /// Starts at construction time; StartProcess sets the first real deadline.
        /// </summary>
        private DateTime _heartBeatTimeoutTime = DateTime.Now;
    }
}
