/*
 * A modal dialog for choosing or typing the RTSP URI of a device's video connection. When the form
 * is first shown, it runs a query task under a FormWorker dialog, fills the combo box with the
 * URIs the device returns and preselects the first one. If no URI comes back, it tells the user
 * and closes with Cancel. Connect copies the combo box text into RtspUri and closes with OK only
 * when that text is non-empty, so callers read RtspUri after ShowDialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnenex;

namespace GARTETRO
{
    public class FormRtspUri : Form
    {
        /// <summary>
        /// Wraps the single device query so a TaskWorker can run it; an exception is logged rather
        /// than rethrown, and DeviceVideoRtspUris then stays null.
        /// </summary>
        private class GetVideoRtspUrisTask : Task
        {
            // Public Constructors
            public GetVideoRtspUrisTask(Device device)
            {
                _device = device;
            }

            // Public Properties
            public List<string> DeviceVideoRtspUris
            {
                get
                {
                    // Null until Run has completed the device query without an exception.
                    return _deviceVideoRtspUris;
                }
            }

            // Public Methods
            override public void Run()
            {
                try
                {
                    _deviceVideoRtspUris = _device.GetVideoRtspUris(-1, null);
                }
                catch (Exception e)
                {
                    SystemLog.Error(String.Format("GetVideoRtspUrisTask( {0} ).Run: Exception: {1}", _device, e.Message), false);
                }
                // Called after the try/catch, so the base completion step runs whether the query
                // succeeded or failed.
                base.Run();
            }
            
            // Private Data Members
            private Device _device;
            private List<string> _deviceVideoRtspUris;
        }

        // Public Constructors
        public FormRtspUri(Device device)
        {
            _device = device;
            InitializeComponent();
        }

        // Public Properties
        public Device Device 
        { 
            get { return _device; } 
        }

        public string RtspUri 
        { 
            get { return _rtspUri; } 
        }

        // Private Methods
        private void FormRtspUri_Load(object sender, EventArgs e)
        {
            this.Text = String.Format("Device {0} RTSP URI's", _device.GetNameAndIPAddress());
        }

        /// <summary>
        /// The query runs on Shown, after the form is first displayed, so the worker dialog opens
        /// over a visible form.
        /// </summary>
        private void FormRtspUri_Shown(object sender, EventArgs e)
        {
            GetVideoRtspUris();
            // Null covers a failed query; an empty list covers a device that answered with no
            // URIs.
            if (_deviceVideoRtspUris == null || _deviceVideoRtspUris.Count == 0)
            {
                MessageBox.Show(String.Format("{0} has no MPEG video inputs.", _device.GetNameAndIPAddress()), "No video inputs", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Assigning DialogResult on a modal form closes it, so the caller gets Cancel
                // without any user action.
                DialogResult = DialogResult.Cancel;
            }
        }

        private void FormRtspUri_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void FormRtspUri_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void connectButton_Click(object sender, EventArgs e)
        {
            // Text is read instead of SelectedItem, so a URI the user typed is accepted as well as
            // one from the list.
            _rtspUri = comboBoxRtspUris.Text;
            if (String.IsNullOrEmpty(_rtspUri))
            {
                MessageBox.Show("Please enter an RTSP URI to connect to.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Closes the dialog; RtspUri now holds the non-empty chosen text.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// ShowDialog blocks until the worker dialog closes, and only then is the task's result
        /// read, so the list is complete before the combo box is filled.
        /// </summary>
        private void GetVideoRtspUris()
        {
            GetVideoRtspUrisTask task = new GetVideoRtspUrisTask(_device);
            FormWorker formWorker = new FormWorker(new TaskWorker(task) { Name = "Determine video RTSP URI's" });
            formWorker.ShowDialog();
            _deviceVideoRtspUris = task.DeviceVideoRtspUris;
            // Disposal errors are swallowed so that cleanup cannot stop the combo box from being
            // filled.
            try { formWorker.Dispose(); }
            catch (Exception) { }
            formWorker = null;
            try { task.Dispose(); }
            catch (Exception) { }
            task = null;
            // Cleared even when the query failed, so entries from an earlier call do not remain.
            comboBoxRtspUris.Items.Clear();

            if (_deviceVideoRtspUris != null)
            {
                foreach (string rtspUri in _deviceVideoRtspUris)
                {
                    comboBoxRtspUris.Items.Add(rtspUri);
                }
                try
                {
                    // On an empty list, setting index 0 throws ArgumentOutOfRangeException; the
                    // empty catch leaves the combo box with nothing selected.
                    comboBoxRtspUris.SelectedIndex = 0;	// first is default
                }
                catch (Exception) 
                { 
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.comboBoxRtspUris = new System.Windows.Forms.ComboBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.connectButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // comboBoxRtspUris
            // 
            this.comboBoxRtspUris.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxRtspUris.FormattingEnabled = true;
            this.comboBoxRtspUris.Location = new System.Drawing.Point(45, 57);
            this.comboBoxRtspUris.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.comboBoxRtspUris.Name = "comboBoxRtspUris";
            this.comboBoxRtspUris.Size = new System.Drawing.Size(595, 28);
            this.comboBoxRtspUris.TabIndex = 8;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(541, 122);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(99, 37);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // connectButton
            // 
            this.connectButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.connectButton.Location = new System.Drawing.Point(436, 122);
            this.connectButton.Name = "connectButton";
            this.connectButton.Size = new System.Drawing.Size(99, 37);
            this.connectButton.TabIndex = 6;
            this.connectButton.Text = "Connect";
            this.connectButton.UseVisualStyleBackColor = true;
            this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(41, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(425, 20);
            this.label1.TabIndex = 5;
            this.label1.Text = "Please enter the RSTP URI to use for the video connection";
            // 
            // FormRtspUri
            // 
            this.AcceptButton = this.connectButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(682, 192);
            this.Controls.Add(this.comboBoxRtspUris);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.connectButton);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRtspUri";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "RTSP URI";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormRtspUri_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormRtspUri_FormClosed);
            this.Load += new System.EventHandler(this.FormRtspUri_Load);
            this.Shown += new System.EventHandler(this.FormRtspUri_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        // Private Data Members
        private Device _device;
        private System.Collections.Generic.List<string> _deviceVideoRtspUris;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox comboBoxRtspUris;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button connectButton;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Starts as an empty string, so a caller reading RtspUri after Cancel gets "" rather than
        /// null.
        /// </summary>
        private string _rtspUri = "";
    }
}
