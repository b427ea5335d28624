using System;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Edits one username/password pair of the credentials list. After an OK result the caller
    /// reads Username and Password.
    /// </summary>
    public partial class FormCredentials : Form
    {
        public enum Modes
        {
            Add,
            Edit
        }

        private Modes _mode;
        private string _username;
        private string _password;

        public FormCredentials(Modes mode, string username, string password)
        {
            _mode = mode;
            _username = username ?? "";
            _password = password ?? "";
            InitializeComponent();
        }

        public Modes Mode
        {
            get { return _mode; }
        }

        public string Username
        {
            get { return _username; }
        }

        public string Password
        {
            get { return _password; }
        }

        private void FormCredentials_Load(object sender, EventArgs e)
        {
            this.Text = (_mode == Modes.Add) ? "Add credentials" : "Edit credentials";
            textBoxUsername.Text = _username;
            textBoxPassword.Text = _password;
        }

        private void FormCredentials_Shown(object sender, EventArgs e)
        {
            textBoxUsername.Focus();
            textBoxUsername.SelectAll();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // A username is required; the password may be empty. The entered values are taken
            // only when they are valid, so the dialog stays open otherwise.
            string username = textBoxUsername.Text.Trim();
            if (string.IsNullOrEmpty(username))
            {
                MessageBox.Show("Please enter a username.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxUsername.Focus();
                return;
            }

            _username = username;
            _password = textBoxPassword.Text;
            DialogResult = DialogResult.OK;
        }
    }
}
