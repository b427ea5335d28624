using System;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Asks for a text to find in the device list, the property to search in (or any), and
    /// whether the matching devices are selected or the list is filtered to show only them. After
    /// an OK result the caller reads SearchText, ByProperty and SelectAll.
    /// </summary>
    public partial class FormFindDevice : Form
    {
        private string _searchText = "";
        private TextSearchDeviceFilter.Properties _byProperty = TextSearchDeviceFilter.Properties.Any;
        private bool _selectAll = true;

        public FormFindDevice()
        {
            InitializeComponent();
        }

        public string SearchText
        {
            get { return _searchText; }
        }

        public TextSearchDeviceFilter.Properties ByProperty
        {
            get { return _byProperty; }
        }

        /// <summary>
        /// True to select all matching devices, false to show only the matching devices.
        /// </summary>
        public bool SelectAll
        {
            get { return _selectAll; }
        }

        private void FormFindDevice_Load(object sender, EventArgs e)
        {
            comboBoxProperty.Items.Clear();
            foreach (TextSearchDeviceFilter.Properties property in Enum.GetValues(typeof(TextSearchDeviceFilter.Properties)))
            {
                comboBoxProperty.Items.Add(property);
            }
            comboBoxProperty.SelectedItem = _byProperty;
            radioButtonSelectAll.Checked = _selectAll;
            radioButtonFilter.Checked = !_selectAll;
            textBoxSearchText.Text = _searchText;
        }

        private void FormFindDevice_Shown(object sender, EventArgs e)
        {
            textBoxSearchText.Focus();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string searchText = textBoxSearchText.Text.Trim();
            if (string.IsNullOrEmpty(searchText))
            {
                MessageBox.Show("Please enter the text to find.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxSearchText.Focus();
                return;
            }

            _searchText = searchText;
            _byProperty = (comboBoxProperty.SelectedItem is TextSearchDeviceFilter.Properties)
                ? (TextSearchDeviceFilter.Properties)comboBoxProperty.SelectedItem
                : TextSearchDeviceFilter.Properties.Any;
            _selectAll = radioButtonSelectAll.Checked;
            DialogResult = DialogResult.OK;
        }
    }
}
