using System;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Asks for a new device password, typed twice. After an OK result the caller reads it
    /// through Password.
    /// </summary>
    public partial class FormChangePassword : Form
    {
        private string _password = "";

        public FormChangePassword()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The confirmed new password; empty until OK is pressed with valid input.
        /// </summary>
        public string Password
        {
            get { return _password; }
        }

        private void FormChangePassword_Shown(object sender, EventArgs e)
        {
            textBoxPassword.Focus();
        }

        private void checkBoxShowPassword_CheckedChanged(object sender, EventArgs e)
        {
            textBoxPassword.UseSystemPasswordChar = !checkBoxShowPassword.Checked;
            textBoxConfirmPassword.UseSystemPasswordChar = !checkBoxShowPassword.Checked;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // DialogResult is set only for valid input, so the dialog stays open otherwise.
            if (string.IsNullOrEmpty(textBoxPassword.Text))
            {
                MessageBox.Show("Please enter the new password.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxPassword.Focus();
                return;
            }

            if (textBoxPassword.Text != textBoxConfirmPassword.Text)
            {
                MessageBox.Show("The passwords you entered do not match.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxConfirmPassword.Focus();
                textBoxConfirmPassword.SelectAll();
                return;
            }

            _password = textBoxPassword.Text;
            DialogResult = DialogResult.OK;
        }
    }
}
