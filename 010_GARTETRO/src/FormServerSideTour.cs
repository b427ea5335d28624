using System;
using System.Windows.Forms;
using Obnenex;

namespace GARTETRO
{
    /// <summary>
    /// Edits the key of a server side tour: its number, its name, or both. The caller passes the
    /// title and the tour to edit, or null for a new one, and reads the result through GetPtzTour
    /// after an OK result.
    /// </summary>
    public partial class FormServerSideTour : Form
    {
        public const int Number_MinValue = 1;
        public const int Number_MaxValue = 999;

        private string _title;
        private PtzTour _ptzTour;

        public FormServerSideTour(string title, PtzTour ptzTour)
        {
            _title = title;
            // The dialog works on a copy, so the caller's tour is never changed.
            _ptzTour = (ptzTour != null) ? ptzTour.Clone() as PtzTour : null;
            InitializeComponent();
        }

        /// <summary>
        /// The tour as entered; a copy of the one passed in (or null) until OK is pressed with
        /// valid input.
        /// </summary>
        public PtzTour GetPtzTour()
        {
            return (_ptzTour != null) ? _ptzTour.Clone() as PtzTour : null;
        }

        private void FormServerSideTour_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(_title))
            {
                this.Text = _title;
            }

            numericUpDownNumber.Minimum = Number_MinValue;
            numericUpDownNumber.Maximum = Number_MaxValue;

            // A new tour starts with number 1 and no name.
            if (_ptzTour != null)
            {
                checkBoxHasNumber.Checked = _ptzTour.HasNumber;
                numericUpDownNumber.Value = Math.Max(Number_MinValue, Math.Min(Number_MaxValue, _ptzTour.Number));
                checkBoxHasName.Checked = _ptzTour.HasName;
                textBoxName.Text = _ptzTour.Name ?? "";
            }
            else
            {
                checkBoxHasNumber.Checked = true;
                numericUpDownNumber.Value = Number_MinValue;
                checkBoxHasName.Checked = false;
                textBoxName.Text = "";
            }

            UpdateControls();
        }

        private void checkBoxHasNumber_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void checkBoxHasName_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // A tour is identified by its number, its name, or both.
            if (!checkBoxHasNumber.Checked && !checkBoxHasName.Checked)
            {
                MessageBox.Show("Please give the tour a number, a name, or both.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            int number = 0;
            if (checkBoxHasNumber.Checked)
            {
                if (!int.TryParse(numericUpDownNumber.Text, out number) || number < Number_MinValue || number > Number_MaxValue)
                {
                    MessageBox.Show(string.Format("Please enter a tour number from {0} to {1}.", Number_MinValue, Number_MaxValue), "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    numericUpDownNumber.Focus();
                    return;
                }
            }

            string name = textBoxName.Text.Trim();
            if (checkBoxHasName.Checked && string.IsNullOrEmpty(name))
            {
                MessageBox.Show("Please enter the tour name.", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxName.Focus();
                return;
            }

            _ptzTour = new PtzTour(checkBoxHasNumber.Checked, number, checkBoxHasName.Checked, checkBoxHasName.Checked ? name : null);
            DialogResult = DialogResult.OK;
        }

        private void UpdateControls()
        {
            numericUpDownNumber.Enabled = checkBoxHasNumber.Checked;
            textBoxName.Enabled = checkBoxHasName.Checked;
        }
    }
}
