using System;
using System.IO;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Asks for the SQRFW firmware file to convert and the file to write the converted firmware,
    /// without rules, to. After an OK result the caller reads InputFilename and OutputFilename.
    /// </summary>
    public partial class FormRemoveSqrfwRules : Form
    {
        private const string FileFilter = "SQRFW firmware files (*.sqrfw)|*.sqrfw|All files (*.*)|*.*";

        private string _inputFilename;
        private string _outputFilename;

        public FormRemoveSqrfwRules(string inputFilename, string outputFilename)
        {
            _inputFilename = inputFilename ?? "";
            _outputFilename = outputFilename ?? "";
            InitializeComponent();
        }

        public string InputFilename
        {
            get { return _inputFilename; }
        }

        public string OutputFilename
        {
            get { return _outputFilename; }
        }

        private void FormRemoveSqrfwRules_Load(object sender, EventArgs e)
        {
            textBoxInputFilename.Text = _inputFilename;
            textBoxOutputFilename.Text = !string.IsNullOrEmpty(_outputFilename) ? _outputFilename : GetDefaultOutputFilename(_inputFilename);
        }

        /// <summary>
        /// The output file sits beside the input file, with "_norules" added to its name.
        /// </summary>
        private static string GetDefaultOutputFilename(string inputFilename)
        {
            if (string.IsNullOrEmpty(inputFilename))
            {
                return "";
            }
            try
            {
                string name = Path.GetFileNameWithoutExtension(inputFilename) + "_norules" + Path.GetExtension(inputFilename);
                return Path.Combine(Path.GetDirectoryName(inputFilename), name);
            }
            catch (Exception)
            {
                return "";
            }
        }

        private void buttonBrowseInput_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "Select firmware file";
                dialog.Filter = FileFilter;
                dialog.CheckFileExists = true;
                dialog.FileName = textBoxInputFilename.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The output name follows the input while it still is the default one.
                    bool outputIsDefault = textBoxOutputFilename.Text == GetDefaultOutputFilename(textBoxInputFilename.Text) || string.IsNullOrEmpty(textBoxOutputFilename.Text);
                    textBoxInputFilename.Text = dialog.FileName;
                    if (outputIsDefault)
                    {
                        textBoxOutputFilename.Text = GetDefaultOutputFilename(dialog.FileName);
                    }
                }
            }
        }

        private void buttonBrowseOutput_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "Save firmware file without rules";
                dialog.Filter = FileFilter;
                dialog.OverwritePrompt = true;
                dialog.FileName = textBoxOutputFilename.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    textBoxOutputFilename.Text = dialog.FileName;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string inputFilename = textBoxInputFilename.Text.Trim();
            string outputFilename = textBoxOutputFilename.Text.Trim();

            if (string.IsNullOrEmpty(inputFilename) || !File.Exists(inputFilename))
            {
                MessageBox.Show("Please select an existing firmware file.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxInputFilename.Focus();
                return;
            }

            if (string.IsNullOrEmpty(outputFilename))
            {
                MessageBox.Show("Please enter the output file.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxOutputFilename.Focus();
                return;
            }

            // Writing over the input would destroy the file being read.
            if (string.Equals(Path.GetFullPath(inputFilename), Path.GetFullPath(outputFilename), StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show("The output file must differ from the input file.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxOutputFilename.Focus();
                return;
            }

            _inputFilename = inputFilename;
            _outputFilename = outputFilename;
            DialogResult = DialogResult.OK;
        }
    }
}
