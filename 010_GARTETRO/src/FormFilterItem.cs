using System;
using System.Net;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Edits one IP address of the device blacklist or whitelist. The caller passes the title and
    /// the address to edit, or null for a new item, and reads IPAddress after an OK result.
    /// </summary>
    public partial class FormFilterItem : Form
    {
        private string _title;
        private IPAddress _ipAddress;

        public FormFilterItem(string title, IPAddress ipAddress)
        {
            _title = title;
            _ipAddress = ipAddress;
            InitializeComponent();
        }

        /// <summary>
        /// The entered address; the one passed in (possibly null) until OK is pressed with a valid
        /// address.
        /// </summary>
        public IPAddress IPAddress
        {
            get { return _ipAddress; }
        }

        private void FormFilterItem_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(_title))
            {
                this.Text = _title;
            }
            textBoxIPAddress.Text = (_ipAddress != null) ? _ipAddress.ToString() : "";
        }

        private void FormFilterItem_Shown(object sender, EventArgs e)
        {
            textBoxIPAddress.Focus();
            textBoxIPAddress.SelectAll();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            IPAddress ipAddress;
            if (!IPAddress.TryParse(textBoxIPAddress.Text.Trim(), out ipAddress))
            {
                MessageBox.Show("Please enter a valid IP address.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxIPAddress.Focus();
                textBoxIPAddress.SelectAll();
                return;
            }

            _ipAddress = ipAddress;
            DialogResult = DialogResult.OK;
        }
    }
}
