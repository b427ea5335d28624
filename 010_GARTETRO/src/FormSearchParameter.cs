using System;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Asks for the text to search for in the parameter paths of a device. After an OK result the
    /// caller reads SearchText.
    /// </summary>
    public partial class FormSearchParameter : Form
    {
        private string _searchText = "";

        public FormSearchParameter()
        {
            InitializeComponent();
        }

        public string SearchText
        {
            get { return _searchText; }
        }

        private void FormSearchParameter_Shown(object sender, EventArgs e)
        {
            textBoxSearchText.Focus();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string searchText = textBoxSearchText.Text.Trim();
            if (string.IsNullOrEmpty(searchText))
            {
                MessageBox.Show("Please enter the text to search for.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxSearchText.Focus();
                return;
            }

            _searchText = searchText;
            DialogResult = DialogResult.OK;
        }
    }
}
