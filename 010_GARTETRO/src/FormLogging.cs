using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnenex;

namespace GARTETRO
{
    /// <summary>
    /// Window of the parameter logging: lists the logged device parameters with their last
    /// sampled values, and starts and stops the sampling into a log file at a given interval.
    /// The main form and scripts reach the logging through this window. The window owns the
    /// Logging it is given and disposes it. With ForcedCloseEnabled the user's close only hides
    /// the window; ForcedClose() then really closes it.
    /// </summary>
    public partial class FormLogging : Form
    {
        private Logging _logging;
        // The logged parameters in the order they were added; the Logging itself has no list
        // that can be read back.
        private List<LogParameterTask> _logTasks = new List<LogParameterTask>();
        private Dictionary<LogParameterTask, string> _paramPaths = new Dictionary<LogParameterTask, string>();
        private bool _forcedCloseEnabled = false;
        private bool _forcedClose = false;

        public FormLogging(Logging logging)
        {
            _logging = logging;
            InitializeComponent();
        }

        #region Window

        /// <summary>
        /// When true, closing the window by the user only hides it; ForcedClose() closes it.
        /// </summary>
        public bool ForcedCloseEnabled
        {
            get { return _forcedCloseEnabled; }
            set { _forcedCloseEnabled = value; }
        }

        /// <summary>
        /// Closes the window, also when ForcedCloseEnabled is set.
        /// </summary>
        public void ForcedClose()
        {
            _forcedClose = true;
            Close();
        }

        private void FormLogging_Load(object sender, EventArgs e)
        {
            textBoxLogFile.Text = _logging.LogFile;
            numericUpDownInterval.Value = Math.Max(numericUpDownInterval.Minimum, Math.Min(numericUpDownInterval.Maximum, _logging.IntervalSeconds));
            RefreshList();
            UpdateControls();
            timer.Start();
        }

        private void FormLogging_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The user's close only hides the window while forced close is enabled.
            if (_forcedCloseEnabled && !_forcedClose && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void FormLogging_FormClosed(object sender, FormClosedEventArgs e)
        {
            timer.Stop();
        }

        private void FormLogging_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                RefreshList();
                UpdateControls();
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (Visible)
            {
                UpdateValues();
                UpdateControls();
            }
        }

        #endregion

        #region Logging interface

        /// <summary>
        /// Adds a device parameter to the logging. False if it is logged already.
        /// </summary>
        public bool AddDeviceParameterToLogging(Device device, string paramPath)
        {
            if (device == null || string.IsNullOrEmpty(paramPath))
            {
                SystemLog.Error("FormLogging.AddDeviceParameterToLogging: invalid argument(s)", false);
                return false;
            }

            LogParameterTask logTask = new LogParameterTask(device, paramPath);
            if (!_logging.AddLogTask(logTask))
            {
                // Already logged: the Logging matches on device and parameter name.
                logTask.Dispose();
                return false;
            }

            _logTasks.Add(logTask);
            _paramPaths[logTask] = paramPath;
            RefreshList();
            UpdateControls();
            return true;
        }

        /// <summary>
        /// Removes a device parameter from the logging. False if it is not logged, or if the
        /// Logging refuses to remove it (it removes none once disposed).
        /// </summary>
        public bool RemoveDeviceParameterFromLogging(Device device, string paramPath)
        {
            if (device == null || string.IsNullOrEmpty(paramPath))
            {
                SystemLog.Error("FormLogging.RemoveDeviceParameterFromLogging: invalid argument(s)", false);
                return false;
            }

            using (LogParameterTask key = new LogParameterTask(device, paramPath))
            {
                LogParameterTask logTask = _logTasks.Find(x => x.CompareTo(key) == 0);
                return (logTask != null) && RemoveLogTask(logTask);
            }
        }

        /// <summary>
        /// Starts sampling the logged parameters every loggingInterval seconds into filename (no
        /// file when it is empty). A running logging is restarted with the new settings.
        /// </summary>
        public bool StartParameterLogging(string filename, int loggingInterval)
        {
            if (loggingInterval <= 0)
            {
                SystemLog.Error(string.Format("FormLogging.StartParameterLogging( {0}, {1} ): invalid interval", filename, loggingInterval), false);
                return false;
            }

            // Setting the file or the interval stops the logging, so it is started after both.
            _logging.LogFile = filename ?? "";
            _logging.IntervalSeconds = loggingInterval;
            _logging.Started = true;

            if (_logging.Started)
            {
                // The settings are remembered for the next session.
                Program.Options.LoggingLogFile = _logging.LogFile;
                Program.Options.LoggingIntervalSeconds = _logging.IntervalSeconds;
            }

            textBoxLogFile.Text = _logging.LogFile;
            numericUpDownInterval.Value = Math.Max(numericUpDownInterval.Minimum, Math.Min(numericUpDownInterval.Maximum, _logging.IntervalSeconds));
            UpdateControls();
            return _logging.Started;
        }

        /// <summary>
        /// Stops the sampling. True when the logging is stopped afterwards.
        /// </summary>
        public bool StopParameterLogging()
        {
            _logging.Started = false;
            UpdateControls();
            return !_logging.Started;
        }

        private bool RemoveLogTask(LogParameterTask logTask)
        {
            if (!_logging.RemoveLogTask(logTask))
            {
                return false;
            }
            _logTasks.Remove(logTask);
            _paramPaths.Remove(logTask);
            try { logTask.Dispose(); }
            catch (Exception) { }
            RefreshList();
            UpdateControls();
            return true;
        }

        #endregion

        #region Controls

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "Log file";
                dialog.Filter = "CSV files (*.csv)|*.csv|XML files (*.xml)|*.xml|All files (*.*)|*.*";
                dialog.OverwritePrompt = false;
                dialog.FileName = textBoxLogFile.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    textBoxLogFile.Text = dialog.FileName;
                }
            }
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            if (!StartParameterLogging(textBoxLogFile.Text.Trim(), (int)numericUpDownInterval.Value))
            {
                MessageBox.Show("Failed to start the logging.", "Logging", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            StopParameterLogging();
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            List<LogParameterTask> selected = new List<LogParameterTask>();
            foreach (ListViewItem item in listViewParameters.SelectedItems)
            {
                LogParameterTask logTask = item.Tag as LogParameterTask;
                if (logTask != null)
                {
                    selected.Add(logTask);
                }
            }

            foreach (LogParameterTask logTask in selected)
            {
                if (!RemoveLogTask(logTask))
                {
                    MessageBox.Show(string.Format("Failed to remove {0} from the logging. Parameters are removed while the logging runs.", logTask),
                        "Logging", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                }
            }
        }

        private void listViewParameters_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Rebuilds the rows, one per logged parameter; the row keeps its task in Tag.
        /// </summary>
        private void RefreshList()
        {
            listViewParameters.BeginUpdate();
            listViewParameters.Items.Clear();
            foreach (LogParameterTask logTask in _logTasks)
            {
                ListViewItem item = new ListViewItem(GetDeviceString(logTask.Device));
                item.SubItems.Add(_paramPaths[logTask]);
                item.SubItems.Add("");
                item.Tag = logTask;
                listViewParameters.Items.Add(item);
            }
            listViewParameters.EndUpdate();
            UpdateValues();
        }

        /// <summary>
        /// Shows the values of the last sample. Before the first sample the values stay empty.
        /// </summary>
        private void UpdateValues()
        {
            if (!_logging.Started)
            {
                return;
            }

            LogEntries actuals = null;
            try
            {
                actuals = _logging.Actuals;
            }
            catch (Exception)
            {
                // Before the first sample the entries are read from tasks that hold no value yet.
            }
            if (actuals == null)
            {
                return;
            }

            foreach (ListViewItem item in listViewParameters.Items)
            {
                foreach (LogEntry logEntry in actuals)
                {
                    ParameterLogEntry parameterLogEntry = logEntry as ParameterLogEntry;
                    if (parameterLogEntry != null && parameterLogEntry.Creator == item.Tag)
                    {
                        item.SubItems[2].Text = parameterLogEntry.Value ?? "";
                        break;
                    }
                }
            }
            labelLastSample.Text = string.Format("Last sample: {0:HH:mm:ss}", actuals.TimeStamp);
        }

        private void UpdateControls()
        {
            bool started = _logging.Started;
            buttonStart.Enabled = !started;
            buttonStop.Enabled = started;
            textBoxLogFile.Enabled = !started;
            buttonBrowse.Enabled = !started;
            numericUpDownInterval.Enabled = !started;
            buttonRemove.Enabled = listViewParameters.SelectedItems.Count > 0;
            labelStatus.Text = started
                ? string.Format("Logging {0} parameter(s) every {1} s{2}", _logTasks.Count, _logging.IntervalSeconds,
                    string.IsNullOrEmpty(_logging.LogFile) ? "" : string.Format(" to {0}", _logging.LogFile))
                : string.Format("Logging stopped, {0} parameter(s)", _logTasks.Count);
            if (!started)
            {
                labelLastSample.Text = "";
            }
        }

        private static string GetDeviceString(Device device)
        {
            try { return device.GetNameAndIPAddress(); }
            catch (Exception) { return ""; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try { timer.Stop(); }
                catch (Exception) { }
                // The Logging disposes the log tasks it holds.
                if (_logging != null)
                {
                    try { _logging.Dispose(); }
                    catch (Exception) { }
                    _logging = null;
                }
                _logTasks.Clear();
                _paramPaths.Clear();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
