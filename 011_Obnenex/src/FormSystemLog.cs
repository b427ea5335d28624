using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obnenex
{
	/// <summary>
	/// Window that shows the system log through a log view, and lets the user choose the log
	/// level, clear the log and save it to a file. With ForcedCloseEnabled the user's close only
	/// hides the window, so that it can be shown again; ForcedClose() then really closes it.
	/// </summary>
	public class FormSystemLog : Form
	{
		/// <summary>
		/// Interval of the view updates in milliseconds.
		/// </summary>
		public const int UpdateInterval = 250;

		private bool _forcedCloseEnabled = false;
		private bool _forcedClose = false;
		private bool _updatingLevel = false;

		private ListBox _listBoxLog;
		private ComboBox _comboBoxLevel;
		private Button _buttonClear;
		private Button _buttonSave;
		private System.Windows.Forms.Timer _timer;
		private ListBoxLogView _logView = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public FormSystemLog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			_listBoxLog = new ListBox();
			_listBoxLog.Dock = DockStyle.Fill;
			_listBoxLog.IntegralHeight = false;
			_listBoxLog.HorizontalScrollbar = true;
			_listBoxLog.Font = new Font(FontFamily.GenericMonospace, 8.25f);

			Label labelLevel = new Label();
			labelLevel.Text = "Level:";
			labelLevel.AutoSize = true;
			labelLevel.Anchor = AnchorStyles.Left;
			labelLevel.Margin = new Padding(3, 8, 3, 3);

			_comboBoxLevel = new ComboBox();
			_comboBoxLevel.DropDownStyle = ComboBoxStyle.DropDownList;
			_comboBoxLevel.Width = 110;
			foreach (string levelString in SystemLog.LogLevelStrings)
			{
				_comboBoxLevel.Items.Add(levelString);
			}
			_comboBoxLevel.SelectedIndexChanged += new EventHandler(ComboBoxLevel_SelectedIndexChanged);

			_buttonClear = new Button();
			_buttonClear.Text = "Clear";
			_buttonClear.Click += new EventHandler(ButtonClear_Click);

			_buttonSave = new Button();
			_buttonSave.Text = "Save...";
			_buttonSave.Click += new EventHandler(ButtonSave_Click);

			FlowLayoutPanel panelTools = new FlowLayoutPanel();
			panelTools.Dock = DockStyle.Top;
			panelTools.Height = 34;
			panelTools.WrapContents = false;
			panelTools.Controls.Add(labelLevel);
			panelTools.Controls.Add(_comboBoxLevel);
			panelTools.Controls.Add(_buttonClear);
			panelTools.Controls.Add(_buttonSave);

			Controls.Add(_listBoxLog);
			Controls.Add(panelTools);

			_timer = new System.Windows.Forms.Timer();
			_timer.Interval = UpdateInterval;
			_timer.Tick += new EventHandler(Timer_Tick);

			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(800, 450);
			Text = "System log";
			StartPosition = FormStartPosition.WindowsDefaultLocation;

			Load += new EventHandler(FormSystemLog_Load);
			FormClosing += new FormClosingEventHandler(FormSystemLog_FormClosing);
			FormClosed += new FormClosedEventHandler(FormSystemLog_FormClosed);

			ResumeLayout(false);
		}

		private void FormSystemLog_Load(object sender, EventArgs e)
		{
			SelectLevel();
			_logView = new ListBoxLogView(_listBoxLog);
			SystemLog.AddView(_logView);
			SystemLog.UpdateViews();
			_timer.Start();
		}

		private void FormSystemLog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The user's close only hides the window while forced close is enabled.
			if (_forcedCloseEnabled && !_forcedClose && e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}

		private void FormSystemLog_FormClosed(object sender, FormClosedEventArgs e)
		{
			_timer.Stop();
			DetachView();
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			if (Visible)
			{
				SystemLog.UpdateViews();
			}
		}

		private void DetachView()
		{
			if (_logView != null)
			{
				SystemLog.RemoveView(_logView);
				_logView = null;
			}
		}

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

		/// <summary>
		/// Clears the system log and its views.
		/// </summary>
		public void Clear()
		{
			SystemLog.Clear();
			SystemLog.UpdateViews();
		}

		/// <summary>
		/// Saves the system log to a file.
		/// </summary>
		/// <returns>True if the file was written.</returns>
		public bool Save(string filename)
		{
			return SystemLog.Save(filename);
		}

		/// <summary>
		/// Gets or sets the level of the system log.
		/// </summary>
		public SystemLog.LogLevels LogLevel
		{
			get
			{
				return SystemLog.LogLevel;
			}
			set
			{
				SystemLog.LogLevel = value;
				SelectLevel();
			}
		}

		/// <summary>
		/// Gets or sets the level of the system log as a string (see SystemLog.LogLevelString).
		/// </summary>
		public string LogLevelString
		{
			get
			{
				return SystemLog.LogLevelString;
			}
			set
			{
				SystemLog.LogLevelString = value;
				SelectLevel();
			}
		}

		/// <summary>
		/// Shows the current level in the level box.
		/// </summary>
		private void SelectLevel()
		{
			int index = (int)SystemLog.LogLevel;
			_updatingLevel = true;
			_comboBoxLevel.SelectedIndex = (index >= 0 && index < _comboBoxLevel.Items.Count) ? index : -1;
			_updatingLevel = false;
		}

		private void ComboBoxLevel_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!_updatingLevel && _comboBoxLevel.SelectedIndex >= 0)
			{
				SystemLog.LogLevel = (SystemLog.LogLevels)_comboBoxLevel.SelectedIndex;
			}
		}

		private void ButtonClear_Click(object sender, EventArgs e)
		{
			Clear();
		}

		private void ButtonSave_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Title = "Save system log";
				dialog.FileName = String.Format("{0} system log.log", DateTime.Now.ToString("yyyy-MM-dd HHmmss"));
				dialog.Filter = "Log files (*.log)|*.log|All files (*.*)|*.*";
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					if (!Save(dialog.FileName))
					{
						MessageBox.Show(this, String.Format("Failed to write file {0}.", dialog.FileName), "Error",
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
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
				DetachView();
			}
			base.Dispose(disposing);
		}
	}
}
