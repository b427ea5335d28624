/*
 * Shows a dialog for editing one boolean parameter of a device with a pair of radio buttons. The
 * constructor keeps the device and parameter, takes a clone of the parameter's value and checks
 * that the form has everything it needs. Load fills the texts, hides empty sections and sets the
 * radio states. Each radio change marks the form modified, which enables Apply. OK and Apply both
 * write through WriteParameter, and only OK closes the form, and only when the write succeeds.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Obnenex;

namespace GARTETRO
{
    public partial class FormEditBoolParameter : Form
    {
        // Data for form.
        private Device _device;
        private Variable _parameter;
        private Variable.BoolDefinition _definition;
        private Value _value;
        private bool _valid;
        private bool _modified;

        public FormEditBoolParameter(Device device, Variable parameter)
        {
            _device = device;
            _parameter = parameter;
            _definition = (_parameter != null) ? _parameter.GetDefinition() as Variable.BoolDefinition : null;
            // The form works on the result of Clone(). GetFormData assigns into this object rather
            // than into _parameter.Value.
            _value = (_parameter != null && _parameter.Value != null) ? _parameter.Value.Clone() as Value : null;
            // When this is false, Load does nothing and Shown logs the fields and cancels the
            // dialog.
            _valid = _device != null && _parameter != null && _definition != null && _value != null;
            InitializeComponent();
        }

        // Accessors.
        public Obnenex.Value Value
        {
            // After a successful OK this holds the selected bool, as assigned by GetFormData.
            get { return _value; }
        }

        #region Form Events.

        private void FormEditBoolParameter_Load(object sender, EventArgs e)
        {
            // Only do something if parameter is valid.
            if (!_valid)
                return;

            // Form text.
            Text = string.Format("{0} on {1} ({2})", _parameter.GetPath('.'), _device.Name, _device.IPAddress);

            // Description area.
            string description = GetDescription();
            // GetDescription always returns a non-empty "Parameter ..." string, so this panel is
            // not hidden in practice.
            if (!string.IsNullOrEmpty(description))
                textBoxDescription.Text = description;
            else
                panelDescription.Hide();

            // Input help (with optional label).
            string help = GetHelp();
            // helpLabel stays empty, so panelHelpLabel is hidden whenever help text is shown.
            string helpLabel = "";
            // GetHelp returns "" for read-only parameters, so the whole help line is hidden then.
            if (!string.IsNullOrEmpty(help))
            {
                textBoxHelp.Text = help;
                if (!string.IsNullOrEmpty(helpLabel))
                    textBoxHelpLabel.Text = helpLabel;
                else
                    panelHelpLabel.Hide();
            }
            else
                panelHelpLine.Hide();

            // Input label.
            string valueLabel = GetValueLabel();
            if (!string.IsNullOrEmpty(valueLabel))
                textBoxInputLabel.Text = valueLabel;
            else
                panelInputLabel.Hide();

            // Input config.
            bool value = _value.CastToBool().Value;
            // Setting Checked here fires the CheckedChanged handlers, which set _modified to true.
            radioButtonFalse.Text = _definition.FalseText;
            radioButtonFalse.Checked = !value;
            radioButtonTrue.Text = _definition.TrueText;
            radioButtonTrue.Checked = value;

            // Input settings.
            radioButtonFalse.Enabled = Program.CanWrite() && !IsReadOnly() || !value;
            // && binds tighter than ||. A radio is enabled when writing is allowed and the
            // parameter is not read-only, or when it is the current value. For example, a
            // read-only true leaves only True enabled.
            radioButtonTrue.Enabled = Program.CanWrite() && !IsReadOnly() || value;

            // Buttons.
            okButton.Enabled = !IsReadOnly();

            // Parameter.
            _modified = false;
            // Resetting _modified after the Checked assignments above clears their side effect, so
            // Apply starts disabled.
            UpdateControls();
        }

        private void FormEditBoolParameter_Shown(object sender, EventArgs e)
        {
            if (!_valid)
            {
                // Logs the fields, any of which may be null, to show which check failed.
                SystemLog.Error(string.Format("FormEditParameter_Shown: Invalid parameters: _device={0}, _parameter={1}, _definition={2}, _value={3}", _device, _parameter, _definition, _value), false);
                DialogResult = DialogResult.Cancel;
                return;
            }

            // Focus.
            if (!IsReadOnly())
            {
                // Focuses the radio that matches the current value. A read-only form focuses
                // Cancel instead.
                if (_value.CastToBool().Value)
                    radioButtonTrue.Focus();
                else
                    radioButtonFalse.Focus();
            }
            else
                cancelButton.Focus();
        }

        private void FormEditBoolParameter_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void FormEditBoolParameter_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Switching the choice raises this handler and radioButtonTrue_CheckedChanged, once for
        /// the uncheck and once for the check.
        /// </summary>
        private void radioButtonFalse_CheckedChanged(object sender, EventArgs e)
        {
            _modified = true;
            UpdateControls();
        }

        private void radioButtonTrue_CheckedChanged(object sender, EventArgs e)
        {
            _modified = true;
            UpdateControls();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // On failure DialogResult is left unset, so the dialog stays open.
            if (WriteParameter())
                DialogResult = DialogResult.OK;
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // On success _modified is cleared and Apply becomes disabled. On failure Apply stays
            // enabled.
            WriteParameter();
            UpdateControls();
        }

        #endregion

        #region Member Functions.

        /// <summary>
        /// Copies the radio state into _value first, so Value reflects the selection. It then
        /// formats that bool with the definition's Format and writes it. _modified is cleared only
        /// when the write succeeds.
        /// </summary>
        private bool WriteParameter()
        {
            // Get form data.
            if (!GetFormData())
                return false;

            // Write parameter.
            if (!ValueEditor.WriteParameter(_device, _parameter, ValueEditor.FormatString(_definition.Format, Value.CastToBool())))
            {
                MessageBox.Show(string.Format("Failed to write parameter."), "Failed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            // Reset modified state.
            _modified = false;
            return true;
        }
        private bool GetFormData()
        {
            // Only radioButtonTrue is read, and this step cannot fail.
            _value.Assign(new Obnenex.BoolValue(radioButtonTrue.Checked));
            return true;
        }

        // Input helpers.
        private bool IsReadOnly()
        {
            // A parameter that is neither readable nor writable is counted as neither read-only
            // nor write-only.
            return _parameter.GetDefinition().CanRead() && !_parameter.GetDefinition().CanWrite();
        }
        private bool IsWriteOnly()
        {
            return !_parameter.GetDefinition().CanRead() && _parameter.GetDefinition().CanWrite();
        }

        // Description text.
        private string GetDescription()
        {
            if (IsReadOnly())
                return string.Format("Parameter {0} is read-only.", _parameter.GetPath('.'));
            else if (IsWriteOnly())
                return string.Format("Parameter {0} is write-only.", _parameter.GetPath('.'));
            else
                return string.Format("Parameter {0}", _parameter.GetPath('.'));
        }

        // Help text.
        private string GetHelp()
        {
            if (!IsReadOnly())
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Select a bool value");
                return sb.ToString();
            }
            else
                return "";
        }

        // Input label.
        private string GetValueLabel()
        {
            return "Value";
        }

        // Controls.
        private void UpdateControls()
        {
            // Apply is enabled only while there is an unwritten change.
            buttonApply.Enabled = _modified;
        }

        #endregion
    }
}
