using System;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Asks for a preset number for the presets that have no menu item of their own. The title
    /// names the action and the number is the one shown first. After an OK result the caller reads
    /// PresetNumber.
    /// </summary>
    public partial class FormPresetNumber : Form
    {
        string _title;
        int _presetNumber;

        #region Dialog
        public FormPresetNumber(string title, int presetNumber)
        {
            _title = title;
            _presetNumber = presetNumber;

            InitializeComponent();
        }

        public int PresetNumber
        {
            get { return this._presetNumber; }
        }
        #endregion

        #region Form
        private void FormPresetNumber_Load(object sender, EventArgs e)
        {
            this.Text = _title;

            // Preset numbers share the range of the server-side tour's goto-preset steps.
            int min = FormServerSideTourItem.GotoPreset_Number_MinValue;
            int max = FormServerSideTourItem.GotoPreset_Number_MaxValue;
            this.numericUpDownPresetNumber.Minimum = min;
            this.numericUpDownPresetNumber.Maximum = max;
            this.textBoxHelp.Text = string.Format("Enter a preset number, {0}..{1}", min, max);
            this.numericUpDownPresetNumber.Value = Math.Min(Math.Max(_presetNumber, min), max);
        }

        private void FormPresetNumber_Shown(object sender, EventArgs e)
        {
            // The number is selected, so typing replaces it.
            this.numericUpDownPresetNumber.Focus();
            this.numericUpDownPresetNumber.Select(0, this.numericUpDownPresetNumber.Text.Length);
        }
        #endregion

        #region Controls
        private void okButton_Click(object sender, EventArgs e)
        {
            // Reading Value takes over a number still being typed, limited to Minimum..Maximum.
            _presetNumber = (int)this.numericUpDownPresetNumber.Value;
            this.DialogResult = DialogResult.OK;
        }
        #endregion
    }
}
