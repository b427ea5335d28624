using System;
using System.IO;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Asks for the overlay picture file and the video input and channel to upload it to. The
    /// caller passes the last used values and reads Filename, VideoInput and Channel after an OK
    /// result.
    /// </summary>
    public partial class FormUploadPicture : Form
    {
        private string _filename;
        private int _videoInput;
        private int _channel;

        public FormUploadPicture(string filename, int videoInput, int channel)
        {
            // Null becomes empty so the text box always gets a string and Browse opens with no
            // starting file.
            _filename = filename ?? "";
            _videoInput = videoInput;
            _channel = channel;
            InitializeComponent();
        }

        public string Filename
        {
            get { return _filename; }
        }

        public int VideoInput
        {
            get { return _videoInput; }
        }

        public int Channel
        {
            get { return _channel; }
        }

        private void FormUploadPicture_Load(object sender, EventArgs e)
        {
            textBoxFilename.Text = _filename;
            // Values outside the range of the up-down controls are brought inside it.
            numericUpDownVideoInput.Value = Math.Max(numericUpDownVideoInput.Minimum, Math.Min(numericUpDownVideoInput.Maximum, _videoInput));
            // The designer range is 1 to 256, so a channel of 0 shows as 1 and 300 as 256.
            numericUpDownChannel.Value = Math.Max(numericUpDownChannel.Minimum, Math.Min(numericUpDownChannel.Maximum, _channel));
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "Select overlay picture";
                dialog.Filter = "Picture files (*.bmp;*.jpg;*.jpeg;*.png)|*.bmp;*.jpg;*.jpeg;*.png|All files (*.*)|*.*";
                dialog.CheckFileExists = true;
                // The Path calls throw on malformed paths in the typed text. Such a failure only
                // leaves the starting folder or name unset, and the dialog still opens.
                try
                {
                    if (!string.IsNullOrEmpty(textBoxFilename.Text))
                    {
                        // GetFullPath resolves a relative name against the current directory, so
                        // "pic.png" starts the dialog in that directory.
                        dialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(textBoxFilename.Text));
                        dialog.FileName = Path.GetFileName(textBoxFilename.Text);
                    }
                }
                catch (Exception)
                {
                }
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    textBoxFilename.Text = dialog.FileName;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string filename = textBoxFilename.Text.Trim();
            // The trimmed name is checked against the file system, so a name of only spaces or a
            // file that has since gone keeps the dialog open.
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                MessageBox.Show("Please select an existing picture file.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxFilename.Focus();
                return;
            }

            _filename = filename;
            // The controls show no decimal places and stay within 1 to 256, so the cast keeps the
            // number as shown.
            _videoInput = (int)numericUpDownVideoInput.Value;
            _channel = (int)numericUpDownChannel.Value;
            DialogResult = DialogResult.OK;
        }
    }
}
