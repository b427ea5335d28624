/*
 * Plays a live stream from one device in its own window, with a context menu over the video and
 * its header and footer bars. The constructor wraps the device in a ConnectedDeviceView and keeps
 * the RTSP URI. Load registers that view with the main form's view manager and builds a
 * ViewerControl over the designer's panels, labels and player control. From then on the timer
 * polls the ViewerControl, and every menu handler forwards its action to it. Because
 * _viewerControl is only set in Load, the timer is started on Shown and stopped on FormClosing,
 * and FormClosed unregisters the same view instance.
 */
namespace GARTETRO
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Obnenex;

	/// <summary>
	/// Live video player.
	/// </summary>
	public partial class FormViewer : Form
	{
		/// <summary>
		/// Built once in the constructor with this form and the device. The same instance is
		/// registered in Load and unregistered in FormClosed, so it must not be replaced in
		/// between.
		/// </summary>
		private ConnectedDeviceView _view;
		private string _rtspUri;
		/// <summary>
		/// Stays null until Load runs. The tick and menu handlers dereference it without a check,
		/// so they rely on Load having run first.
		/// </summary>
		private ViewerControl _viewerControl;

		/// <summary>
		/// Initializes a new instance of the <see cref="FormViewer"/> class.
		/// </summary>
		public FormViewer(Device device, string rtspUri)
		{
			// Created before InitializeComponent, so the Device property can already be read while
			// the designer controls are being set up.
			this._view = new ConnectedDeviceView(this, device);
			this._rtspUri = rtspUri;
			InitializeComponent();
		}

		/// <summary>
		/// Gets the device.
		/// </summary>
		private Device Device
		{
			get { return this._view.Device; }
		}

		/// <summary>
		/// Gets the RTSP URI to play.
		/// </summary>
		public string RtspUri
		{
			get { return this._rtspUri; }
		}

		/// <summary>
		/// Form load.
		/// </summary>
		private void FormShowVideo_Load(object sender, EventArgs e)
		{
			try
			{
				// Any exception from registration is swallowed, so the player is still built and
				// shown if registering fails.
				Program.MainForm.ViewManager.RegisterView(this._view);
			}
			catch (Exception)
			{
			}

			// ViewerControl receives the header and footer panels and labels, the panel hosting
			// the player, and the ActiveX receiver, and works on them from here on.
			this._viewerControl = new ViewerControl
				(this.Device, this._rtspUri,
				this.panelViewHeader, this.labelViewHeader,
				this.panelViewFooter, this.labelViewFooter,
				this.panelAvrView, this.axAvrView);

			try
			{
				// If building the name fails, the caption keeps the designer text "FormShowVideo".
				this.Text = this.Device.GetNameAndIPAddress();
			}
			catch (Exception)
			{
			}

			// Visibility of the record item is fixed here from the options. The Opening handler
			// only refreshes its check mark, not whether it is shown.
			this.recordToolStripMenuItem.Visible = Program.Options.VideoRecordingEnabled;
		}

		/// <summary>
		/// Form 'shown' event.
		/// </summary>
		private void FormShowVideo_Shown(object sender, EventArgs e)
		{
			// The designer sets a 10 ms interval. Enabling the timer here rather than earlier
			// means ticks start only after Load has created _viewerControl.
			this.timer1.Enabled = true;
		}

		/// <summary>
		/// Form close.
		/// </summary>
		private void FormShowVideo_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Stopped as soon as closing begins, so no poll runs while the form and its player are
			// being torn down.
			this.timer1.Enabled = false;
		}
		
		/// <summary>
		/// Form closed.
		/// </summary>
		private void FormShowVideo_FormClosed(object sender, FormClosedEventArgs e)
		{
			try
			{
				// Removes the same view instance that Load registered. Errors are ignored so
				// closing always completes.
				Program.MainForm.ViewManager.UnregisterView(this._view);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Poll player status.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			// Runs on every tick, about every 10 ms while the form is shown.
			this._viewerControl.TimerPoll();
		}

		/// <summary>
		/// Fixes the context menu state to the current situation.
		/// </summary>
		private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
		{
			// Recomputed each time the menu opens, so the preset submenus, their separator, the
			// record check mark and the PTZ caption follow the viewer's current state.
			this.savePresetToolStripMenuItem.Visible = this._viewerControl.IsPtzPresetsSupported();
			this.gotoPresetToolStripMenuItem.Visible = this._viewerControl.IsPtzPresetsSupported();
			this.presetToolStripSeparator.Visible = this._viewerControl.IsPtzPresetsSupported();
			this.recordToolStripMenuItem.Checked = this._viewerControl.IsLocalRecordingStarted();
			this.enableDigitalPTZToolStripMenuItem.Text = this._viewerControl.DigitalPtzEnabled ?
				"Disable digital PTZ" : "Enable digital PTZ";
		}

		// Save preset.
		private void savePreset1toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.SavePreset(1); }
		/// <summary>
		/// The fixed items pass their own number, 1 to 9; higher numbers go through the "Other..."
		/// dialog.
		/// </summary>
		private void savePreset2toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.SavePreset(2); }
		private void savePreset3toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.SavePreset(3); }
		private void savePreset4toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.SavePreset(4); }
		private void savePreset5toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.SavePreset(5); }
		private void savePreset6toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.SavePreset(6); }
		private void savePreset7toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.SavePreset(7); }
		private void savePreset8toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.SavePreset(8); }
		private void savePreset9toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.SavePreset(9); }

		private void savePresetOtherToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The preset is only saved when the dialog returns OK. Cancelling leaves the camera
			// unchanged, and the using block disposes the dialog either way.
			using (FormPresetNumber frm = new FormPresetNumber("Save preset", 10))
			{
				if (frm.ShowDialog() == DialogResult.OK)
				{
					this._viewerControl.SavePreset(frm.PresetNumber);
				}
			}
		}

		// Goto preset.
		private void gotoPreset1toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.GotoPreset(1); }
		private void gotoPreset2toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.GotoPreset(2); }
		private void gotoPreset3toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.GotoPreset(3); }
		private void gotoPreset4toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.GotoPreset(4); }
		private void gotoPreset5toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.GotoPreset(5); }
		private void gotoPreset6toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.GotoPreset(6); }
		private void gotoPreset7toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.GotoPreset(7); }
		private void gotoPreset8toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.GotoPreset(8); }
		private void gotoPreset9toolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.GotoPreset(9); }

		private void gotoPresetOtherToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Same flow as saving: the number chosen in the dialog is used only on OK.
			using (FormPresetNumber frm = new FormPresetNumber("Goto preset", 10))
			{
				if (frm.ShowDialog() == DialogResult.OK)
				{
					this._viewerControl.GotoPreset(frm.PresetNumber);
				}
			}
		}

		// Server side tours.
		private void startTour1ToolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.StartServerSideTour(1); }
		/// <summary>
		/// The five tour items map directly to tour numbers 1 to 5.
		/// </summary>
		private void startTour2ToolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.StartServerSideTour(2); }
		private void startTour3ToolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.StartServerSideTour(3); }
		private void startTour4ToolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.StartServerSideTour(4); }
		private void startTour5ToolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.StartServerSideTour(5); }
		private void stopTourToolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.StopServerSideTours(); }
		private void editToolStripMenuItem_Click(object sender, EventArgs e) { this._viewerControl.EditServerSideTours(); }
		
		// Start/stop recording.
		private void recordToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Acts as a toggle. While recording, a confirmation stops it. Otherwise the user picks
			// a folder and recording starts there, and cancelling either prompt changes nothing.
			if (this._viewerControl.IsLocalRecordingStarted())
			{
				if (MessageBox.Show("Stop local recording?", "Stop recording",
					MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
				{
					this._viewerControl.StopLocalRecording();
				}
			}
			else
			{
				using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
				{
					if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
					{
						this._viewerControl.StartLocalRecording(folderBrowserDialog.SelectedPath);
					}
				}
			}
		}

		// Snapshot.
		private void snapshotToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The target folder is asked for on every snapshot and is not remembered, and
			// cancelling takes no snapshot.
			using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
			{
				if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
				{
					this._viewerControl.TakeSnapshot(folderBrowserDialog.SelectedPath);
				}
			}
		}

		// Digital PTZ.
		private void enableDigitalPTZToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Flips the current state. The menu caption updates the next time the Opening handler
			// runs.
			this._viewerControl.DigitalPtzEnabled = !this._viewerControl.DigitalPtzEnabled;
		}

		// Aspect ratio.
		private void wide169ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Menu texts map to enum values as follows: "Letterbox 4:3" uses Obnenex_43, and "Auto
			// MPEG" uses MPEG4.
			this._viewerControl.SetAspectRatio(Obnenex.AspectRatios.Obnenex_169);
		}
		private void letterbox43ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this._viewerControl.SetAspectRatio(Obnenex.AspectRatios.Obnenex_43);
		}
		private void autoMPEGToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this._viewerControl.SetAspectRatio(Obnenex.AspectRatios.MPEG4);
		}
		private void squareToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this._viewerControl.SetAspectRatio(Obnenex.AspectRatios.Obnenex_Square);
		}
		private void stretchToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this._viewerControl.SetAspectRatio(Obnenex.AspectRatios.Stretch);
		}
		private void toolStripMenuItem2_Click(object sender, EventArgs e)
		{
			// The overscan items map to percentages in steps of ten that match their text. For
			// example, toolStripMenuItem2 ("0%") passes 0, and toolStripMenuItem5 ("30%") passes
			// 30.
			this._viewerControl.SetOverscan(0);
		}
		private void toolStripMenuItem3_Click(object sender, EventArgs e)
		{
			this._viewerControl.SetOverscan(10);
		}
		private void toolStripMenuItem4_Click(object sender, EventArgs e)
		{
			this._viewerControl.SetOverscan(20);
		}
		private void toolStripMenuItem5_Click(object sender, EventArgs e)
		{
			this._viewerControl.SetOverscan(30);
		}
		private void toolStripMenuItem6_Click(object sender, EventArgs e)
		{
			this._viewerControl.SetOverscan(40);
		}
		private void toolStripMenuItem7_Click(object sender, EventArgs e)
		{
			this._viewerControl.SetOverscan(50);
		}
	}
}
