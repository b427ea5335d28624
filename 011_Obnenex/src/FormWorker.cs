using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Obnenex
{
	/// <summary>
	/// Dialog that runs a Worker in a thread of its own while it shows the worker's description,
	/// what it is doing, its progress and its log, and lets the user cancel it. The dialog closes
	/// by itself when the run ends without writing to the log; otherwise it stays open to show
	/// the log until the user closes it.
	/// </summary>
	public class FormWorker : Form
	{
		/// <summary>
		/// Interval of the display updates in milliseconds.
		/// </summary>
		public const int UpdateInterval = 100;

		private Worker _worker;
		private Log _ownLog = null;
		private Log _viewedLog = null;
		private ListBoxLogView _logView = null;

		private Thread _runThread = null;
		private Thread _abortThread = null;
		private volatile bool _abortAccepted = false;
		private volatile bool _cancelling = false;
		private bool _finished = false;
		private DialogResult _result = DialogResult.None;

		private Label _labelDescription;
		private Label _labelInfo;
		private ProgressBar _progressBar;
		private ListBox _listBoxLog;
		private Label _labelStatus;
		private Button _buttonCancel;
		private System.Windows.Forms.Timer _timer;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="worker">The worker to run when the dialog is shown.</param>
		public FormWorker(Worker worker)
		{
			_worker = worker;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			_labelDescription = new Label();
			_labelDescription.Dock = DockStyle.Top;
			_labelDescription.Height = 36;
			_labelDescription.AutoEllipsis = true;

			_labelInfo = new Label();
			_labelInfo.Dock = DockStyle.Top;
			_labelInfo.Height = 22;
			_labelInfo.AutoEllipsis = true;

			_progressBar = new ProgressBar();
			_progressBar.Dock = DockStyle.Top;
			_progressBar.Height = 20;
			_progressBar.Minimum = 0;
			_progressBar.Maximum = 100;

			_listBoxLog = new ListBox();
			_listBoxLog.Dock = DockStyle.Fill;
			_listBoxLog.IntegralHeight = false;
			_listBoxLog.HorizontalScrollbar = true;
			_listBoxLog.Font = new Font(FontFamily.GenericMonospace, 8.25f);

			_labelStatus = new Label();
			_labelStatus.Dock = DockStyle.Fill;
			_labelStatus.TextAlign = ContentAlignment.MiddleLeft;
			_labelStatus.AutoEllipsis = true;

			_buttonCancel = new Button();
			_buttonCancel.Dock = DockStyle.Right;
			_buttonCancel.Width = 90;
			_buttonCancel.Text = "Cancel";
			_buttonCancel.Click += new EventHandler(ButtonCancel_Click);

			Panel panelButtons = new Panel();
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.Height = 36;
			panelButtons.Padding = new Padding(0, 6, 0, 0);
			panelButtons.Controls.Add(_labelStatus);
			panelButtons.Controls.Add(_buttonCancel);

			// Docking goes from the last added control to the first: the description ends up on
			// top, the log fills what is left.
			Controls.Add(_listBoxLog);
			Controls.Add(panelButtons);
			Controls.Add(_progressBar);
			Controls.Add(_labelInfo);
			Controls.Add(_labelDescription);

			_timer = new System.Windows.Forms.Timer();
			_timer.Interval = UpdateInterval;
			_timer.Tick += new EventHandler(Timer_Tick);

			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(520, 320);
			MinimumSize = new Size(360, 240);
			Padding = new Padding(10);
			FormBorderStyle = FormBorderStyle.Sizable;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			Shown += new EventHandler(FormWorker_Shown);
			FormClosing += new FormClosingEventHandler(FormWorker_FormClosing);
			FormClosed += new FormClosedEventHandler(FormWorker_FormClosed);

			ResumeLayout(false);
		}

		private void FormWorker_Shown(object sender, EventArgs e)
		{
			Text = _worker.ToString();

			// Without a log of its own, the worker gets one for as long as the dialog lives, so
			// that what it writes can be shown.
			if (_worker.Log == null)
			{
				_ownLog = new Log();
				_worker.Log = _ownLog;
			}
			_viewedLog = _worker.Log;
			_logView = new ListBoxLogView(_listBoxLog);
			_viewedLog.AddView(_logView);

			UpdateControls();

			_runThread = new Thread(RunThreadProc);
			_runThread.IsBackground = true;
			_runThread.Name = String.Format("FormWorker( {0} )", _worker);
			_runThread.Start();

			_timer.Start();
		}

		/// <summary>
		/// Runs the worker. An abort forced after a cancel ends the run here.
		/// </summary>
		private void RunThreadProc()
		{
			try
			{
				_worker.Run();
			}
			catch (ThreadAbortException)
			{
				Thread.ResetAbort();
			}
			catch (Exception exception)
			{
				_worker.SetException(exception);
			}
		}

		/// <summary>
		/// Asks the worker to abort; once accepted, gives the run the thread stop wait time to end
		/// and then aborts it.
		/// </summary>
		private void AbortThreadProc()
		{
			bool accepted = false;
			try
			{
				accepted = _worker.Aborting();
			}
			catch (Exception exception)
			{
				SystemLog.Error(String.Format("FormWorker( {0} ): Aborting: exception: {1}", _worker, exception.Message), false);
			}
			if (accepted)
			{
				_abortAccepted = true;
				try
				{
					if (!_runThread.Join(Task.Scheduler.ThreadStopWaitMilliseconds))
					{
						SystemLog.Warning(String.Format("FormWorker( {0} ): run did not end after cancel, aborting it", _worker), false);
						_runThread.Abort();
					}
				}
				catch (Exception)
				{
					// Ignore exception.
				}
			}
			else
			{
				_cancelling = false;
			}
		}

		private void Cancel()
		{
			if (_finished)
			{
				return;
			}
			if (_cancelling || !_worker.CancelEnabled)
			{
				return;
			}
			_cancelling = true;
			_labelStatus.Text = "Cancelling...";
			_abortThread = new Thread(AbortThreadProc);
			_abortThread.IsBackground = true;
			_abortThread.Start();
			UpdateControls();
		}

		private void ButtonCancel_Click(object sender, EventArgs e)
		{
			if (_finished)
			{
				DialogResult = _result;
				Close();
			}
			else
			{
				Cancel();
			}
		}

		private void FormWorker_FormClosing(object sender, FormClosingEventArgs e)
		{
			// While the worker runs the dialog stays; closing it means cancelling.
			if (!_finished && _runThread != null)
			{
				e.Cancel = true;
				Cancel();
			}
		}

		private void FormWorker_FormClosed(object sender, FormClosedEventArgs e)
		{
			_timer.Stop();
			DetachLog();
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			if (_finished)
			{
				return;
			}
			UpdateControls();
			bool runEnded = _runThread != null && !_runThread.IsAlive;
			bool abortEnded = _abortThread == null || !_abortThread.IsAlive;
			if (runEnded && abortEnded)
			{
				Finish();
			}
		}

		/// <summary>
		/// Shows the state of the worker.
		/// </summary>
		private void UpdateControls()
		{
			try
			{
				_labelDescription.Text = _worker.Description;
				_labelInfo.Text = _worker.Info;
				if (_worker.ProgressEnabled)
				{
					_progressBar.Style = ProgressBarStyle.Continuous;
					_progressBar.Value = Math.Max(0, Math.Min(100, _worker.Progress));
				}
				else
				{
					_progressBar.Style = ProgressBarStyle.Marquee;
				}
				_buttonCancel.Enabled = _worker.CancelEnabled && !_cancelling;
				if (_viewedLog != null)
				{
					_viewedLog.UpdateViews();
				}
			}
			catch (Exception exception)
			{
				SystemLog.Debug(String.Format("FormWorker( {0} ).UpdateControls: exception: {1}", _worker, exception.Message), false);
			}
		}

		/// <summary>
		/// Called once the run has ended: closes the dialog, or shows the result when the log
		/// was written to.
		/// </summary>
		private void Finish()
		{
			_finished = true;
			_timer.Stop();

			if (_abortAccepted)
			{
				try
				{
					_worker.Aborted();
				}
				catch (Exception exception)
				{
					SystemLog.Error(String.Format("FormWorker( {0} ): Aborted: exception: {1}", _worker, exception.Message), false);
				}
			}

			bool ok = Error.IsOK(_worker.Error);
			_result = _abortAccepted ? DialogResult.Cancel : (ok ? DialogResult.OK : DialogResult.Abort);

			if (_worker.IsLogWrittenTo())
			{
				// Keep the dialog open so the log can be read.
				UpdateControls();
				if (_worker.ProgressEnabled && !_abortAccepted)
				{
					_progressBar.Value = 100;
				}
				_progressBar.Style = ProgressBarStyle.Continuous;
				string occurred = _worker.GetLogErrorOccurredString();
				if (_abortAccepted)
				{
					_labelStatus.Text = String.IsNullOrEmpty(occurred) ? "Cancelled." : "Cancelled. " + occurred;
				}
				else if (!String.IsNullOrEmpty(occurred))
				{
					_labelStatus.Text = occurred;
				}
				else
				{
					_labelStatus.Text = ok ? "Completed." : Error.GetMessageEx(_worker.Error);
				}
				_buttonCancel.Text = "Close";
				_buttonCancel.Enabled = true;
				_buttonCancel.Focus();
			}
			else
			{
				DialogResult = _result;
				Close();
			}
		}

		/// <summary>
		/// Detaches the log view, and the log the dialog gave the worker.
		/// </summary>
		private void DetachLog()
		{
			if (_viewedLog != null && _logView != null)
			{
				_viewedLog.RemoveView(_logView);
			}
			_logView = null;
			_viewedLog = null;
			if (_ownLog != null)
			{
				if (_worker.Log == _ownLog)
				{
					_worker.Log = null;
				}
				_ownLog.Dispose();
				_ownLog = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					_timer.Stop();
					_timer.Dispose();
				}
				catch (Exception)
				{
					// Ignore exception.
				}
				DetachLog();
			}
			base.Dispose(disposing);
		}
	}
}
