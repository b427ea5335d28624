using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Obnenex
{
    /// <summary>
    /// Shows the licence agreement text file and lets the user agree or disagree. Both buttons
    /// close the dialog with DialogResult.OK; IsAgreed tells which one was pressed. Closing the
    /// window otherwise gives DialogResult.Cancel and IsAgreed false. Eula.GetAgreement records an
    /// agreement.
    /// </summary>
    public class FormEULA : Form
    {
        private TextBox textBoxEula;
        private Panel panelButtons;
        private Button buttonAgree;
        private Button buttonDisagree;

        private bool _agreed = false;

        public FormEULA(string eulaFilename)
        {
            InitializeComponent();

            // A file that can't be read is named in the text box instead of its contents.
            try
            {
                // CRLF is first folded to LF so that the second Replace does not turn it into CR
                // CR LF. Every LF then becomes Environment.NewLine, which the multiline TextBox
                // needs to break lines, so LF-only and mixed files show alike.
                textBoxEula.Text = File.ReadAllText(eulaFilename).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            }
            catch (Exception exception)
            {
                textBoxEula.Text = string.Format("Can't read the license agreement {0}: {1}", eulaFilename, exception.Message);
            }
            // Leaves the caret at the start with nothing selected.
            textBoxEula.Select(0, 0);
        }

        public bool IsAgreed()
        {
            return _agreed;
        }

        private void InitializeComponent()
        {
            textBoxEula = new TextBox();
            panelButtons = new Panel();
            buttonAgree = new Button();
            buttonDisagree = new Button();
            panelButtons.SuspendLayout();
            SuspendLayout();

            textBoxEula.Dock = DockStyle.Fill;
            textBoxEula.Multiline = true;
            textBoxEula.ReadOnly = true;
            textBoxEula.BackColor = SystemColors.Window;
            textBoxEula.ScrollBars = ScrollBars.Vertical;
            textBoxEula.WordWrap = true;
            textBoxEula.TabIndex = 2;

            buttonAgree.Text = "I &Agree";
            buttonAgree.Size = new Size(110, 28);
            buttonAgree.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonAgree.Location = new Point(344, 10);
            buttonAgree.TabIndex = 0;
            buttonAgree.Click += new EventHandler(buttonAgree_Click);

            buttonDisagree.Text = "I &Do Not Agree";
            buttonDisagree.Size = new Size(110, 28);
            buttonDisagree.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonDisagree.Location = new Point(464, 10);
            buttonDisagree.TabIndex = 1;
            buttonDisagree.Click += new EventHandler(buttonDisagree_Click);

            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Size = new Size(584, 48);
            panelButtons.Controls.Add(buttonAgree);
            panelButtons.Controls.Add(buttonDisagree);

            ClientSize = new Size(584, 461);
            Controls.Add(textBoxEula);
            Controls.Add(panelButtons);
            Text = "License Agreement";
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = true;
            ShowInTaskbar = true;
            MinimumSize = new Size(400, 250);
            CancelButton = buttonDisagree;

            panelButtons.ResumeLayout(false);
            ResumeLayout(false);
        }

        private void buttonAgree_Click(object sender, EventArgs e)
        {
            _agreed = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonDisagree_Click(object sender, EventArgs e)
        {
            _agreed = false;
            // Disagreeing also closes with OK, and Escape (the CancelButton) runs this handler
            // too. Callers must read IsAgreed, not the dialog result.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
