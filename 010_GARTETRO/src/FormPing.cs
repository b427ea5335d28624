using System;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Obnenex;

namespace GARTETRO
{
    /// <summary>
    /// Pings a device repeatedly and lists each reply, with running statistics. The window
    /// registers a DeviceView, so the main form finds it again for the same device and it is
    /// closed with the device's other views.
    /// </summary>
    public partial class FormPing : Form
    {
        /// <summary>
        /// The view updates the title, since the device name or address may change.
        /// </summary>
        public class PingDeviceView : DeviceView
        {
            public PingDeviceView(FormPing form, Device device)
                : base(form, device)
            {
            }

            public override void Update()
            {
                FormPing form = this.Form as FormPing;
                if (form != null)
                {
                    try { form.BeginInvoke(new MethodInvoker(form.UpdateTitle)); }
                    catch (Exception) { }
                }
            }
        }

        private Device _device;
        private int _timeout;
        private int _interval;
        private PingDeviceView _view;
        private Task.Scheduler _scheduler;
        private PingTask _pingTask;
        private bool _pinging;
        private DateTime _nextPingTime = DateTime.MinValue;

        private int _sent;
        private int _received;
        private long _minRoundtripTime = long.MaxValue;
        private long _maxRoundtripTime;
        private long _totalRoundtripTime;

        /// <param name="device">The device to ping.</param>
        /// <param name="timeout">Time to wait for each reply, in milliseconds.</param>
        /// <param name="interval">Time from the start of one ping to the start of the next, in milliseconds.</param>
        public FormPing(Device device, int timeout, int interval)
        {
            _device = device;
            _timeout = (timeout > 0) ? timeout : PingTask.DefaultPingTimeout;
            _interval = (interval > 0) ? interval : 1000;
            _view = new PingDeviceView(this, device);
            InitializeComponent();
        }

        public Device Device
        {
            get { return _device; }
        }

        private void FormPing_Load(object sender, EventArgs e)
        {
            UpdateTitle();

            try
            {
                // A failure to register the view is ignored, so the window still opens.
                Program.MainForm.ViewManager.RegisterView(_view);
            }
            catch (Exception) { }

            // One thread of its own, so a ping never waits for the device manager's threads.
            _scheduler = new Task.Scheduler(1);
            if (!_scheduler.Start())
            {
                listBoxReplies.Items.Add("Failed to start the ping scheduler.");
                buttonStartStop.Enabled = false;
                return;
            }

            StartPinging();
            timer.Start();
        }

        private void FormPing_FormClosed(object sender, FormClosedEventArgs e)
        {
            timer.Stop();
            _pinging = false;

            // A ping still waiting for its reply is stopped before the scheduler goes, and the
            // task is disposed only after that.
            if (_pingTask != null && !_pingTask.IsReady())
            {
                try { _pingTask.StopRun(); }
                catch (Exception) { }
            }

            if (_scheduler != null)
            {
                try { _scheduler.Stop(); }
                catch (Exception) { }
                try { _scheduler.Dispose(); }
                catch (Exception) { }
                _scheduler = null;
            }

            if (_pingTask != null)
            {
                try { _pingTask.Dispose(); }
                catch (Exception) { }
                _pingTask = null;
            }

            try
            {
                Program.MainForm.ViewManager.UnregisterView(_view);
            }
            catch (Exception) { }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // A finished ping is reported first, so the next one starts on a free scheduler.
            if (_pingTask != null && _pingTask.IsReady())
            {
                ReportReply(_pingTask);
                try { _pingTask.Dispose(); }
                catch (Exception) { }
                _pingTask = null;
            }

            if (_pinging && _pingTask == null && DateTime.Now >= _nextPingTime && _scheduler != null)
            {
                string hostname = GetHostname();
                if (string.IsNullOrEmpty(hostname))
                {
                    AddLine("The device has no IP address.");
                    StopPinging();
                    return;
                }

                _nextPingTime = DateTime.Now.AddMilliseconds(_interval);
                _pingTask = new PingTask(hostname, _timeout);
                if (!_scheduler.RunRequest(_pingTask))
                {
                    try { _pingTask.Dispose(); }
                    catch (Exception) { }
                    _pingTask = null;
                }
            }
        }

        private void buttonStartStop_Click(object sender, EventArgs e)
        {
            if (_pinging)
            {
                StopPinging();
            }
            else
            {
                StartPinging();
            }
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            listBoxReplies.Items.Clear();
            _sent = 0;
            _received = 0;
            _minRoundtripTime = long.MaxValue;
            _maxRoundtripTime = 0;
            _totalRoundtripTime = 0;
            UpdateStatistics();
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void StartPinging()
        {
            _pinging = true;
            _nextPingTime = DateTime.MinValue;
            buttonStartStop.Text = "Stop";
            AddLine(string.Format("Pinging {0} every {1} ms, timeout {2} ms:", GetHostname(), _interval, _timeout));
        }

        private void StopPinging()
        {
            // A ping in progress still reports its reply.
            _pinging = false;
            buttonStartStop.Text = "Start";
        }

        private string GetHostname()
        {
            try
            {
                return (_device.IPAddress != null) ? _device.IPAddress.ToString() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void ReportReply(PingTask pingTask)
        {
            _sent++;
            PingReply reply = pingTask.PingReply;
            string line;
            if (reply == null)
            {
                line = string.Format("Ping {0} failed.", pingTask.Hostname);
            }
            else if (reply.Status == IPStatus.Success)
            {
                _received++;
                _minRoundtripTime = Math.Min(_minRoundtripTime, reply.RoundtripTime);
                _maxRoundtripTime = Math.Max(_maxRoundtripTime, reply.RoundtripTime);
                _totalRoundtripTime += reply.RoundtripTime;
                line = string.Format("Reply from {0}: time={1}ms", reply.Address, reply.RoundtripTime);
            }
            else if (reply.Status == IPStatus.TimedOut)
            {
                line = "Request timed out.";
            }
            else
            {
                line = string.Format("No reply from {0}: {1}", pingTask.Hostname, reply.Status);
            }
            AddLine(line);
            UpdateStatistics();
        }

        private void AddLine(string line)
        {
            // The newest line is kept in view unless the user selected an older one.
            bool follow = listBoxReplies.SelectedIndex < 0 || listBoxReplies.SelectedIndex == listBoxReplies.Items.Count - 1;
            listBoxReplies.Items.Add(string.Format("{0:HH:mm:ss}  {1}", DateTime.Now, line));
            if (follow)
            {
                listBoxReplies.TopIndex = Math.Max(0, listBoxReplies.Items.Count - 1);
            }
        }

        private void UpdateStatistics()
        {
            int lost = _sent - _received;
            string text = string.Format("Sent {0}, received {1}, lost {2} ({3}% loss)", _sent, _received, lost,
                (_sent > 0) ? (lost * 100 / _sent) : 0);
            if (_received > 0)
            {
                text += string.Format("; time min {0} ms, max {1} ms, average {2} ms", _minRoundtripTime, _maxRoundtripTime, _totalRoundtripTime / _received);
            }
            labelStatistics.Text = text;
        }

        public void UpdateTitle()
        {
            try
            {
                this.Text = string.Format("Ping {0}", _device.GetNameAndIPAddress());
            }
            catch (Exception) { }
        }
    }
}
