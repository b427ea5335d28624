/*
 * Shows one integer parameter of a device in a modal dialog and writes an edited value back to it.
 * The constructor takes a clone of the parameter's value and records whether the device,
 * parameter, definition and clone are all present. When that check fails, Load returns at once and
 * Shown logs the problem and cancels. Otherwise Load fills the description, help and label panels,
 * hiding any whose text is empty, and decides whether the input can be edited. Typing sets a
 * modified flag that enables Apply. OK and Apply both call WriteParameter, which parses and
 * range-checks the text into the clone before sending it, and only OK closes the dialog on
 * success.
 */
using Obnenex;
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace GARTETRO
{
    public partial class FormEditIntParameter : Form
    {
        Device _device = null;
        Value _value = null;
        Variable _parameter = null;
        Variable.ValueDefinition _definition = null;

        bool _valid;
        bool _modified;

        #region Dialog
        public FormEditIntParameter(Device device, Variable parameter)
        {
            _device = device;
            _parameter = parameter;
            _definition = _parameter?.GetDefinition() as Variable.ValueDefinition;
            _value = (_parameter != null && _parameter.Value != null) ? _parameter.Value.Clone() as Value : null;

            // Load and Shown both check this flag before using any of the four fields; a null
            // anywhere above leaves it false.
            _valid = _device != null && _parameter != null && _definition != null && _value != null;

            InitializeComponent();
        }

        /// <summary>
        /// After a write attempt this holds the last text that passed parsing and the range check,
        /// even if the device write then failed.
        /// </summary>
        public Value Value
        {
            get { return this._value; }
        }
        #endregion

        #region Form
        private void FormEditIntParameter_Load(object sender, EventArgs e)
        {
            if (!_valid) return;

            // Gives a title such as the dotted parameter path, followed by the device name and IP
            // address.
            this.Text = string.Format("{0} on {1} ({2})", _parameter.GetPath('.'), _device.Name, _device.IPAddress);

            string description = GetDescription();

            if (!string.IsNullOrEmpty(description))
            {
                this.textBoxDescription.Text = description;
            }
            else // no description
            {
                this.panelDescription.Hide();
            }

            string help = GetHelp();
            string help_label = "";

            if (!string.IsNullOrEmpty(help))
            {
                this.textBoxHelp.Text = help;

                if (!string.IsNullOrEmpty(help_label))
                {
                    this.textBoxHelpLabel.Text = help_label;
                }
                else // no help label
                {
                    this.panelHelpLabel.Hide();
                }
            }
            else // no help or help label
            {
                this.panelHelpLine.Hide();
            }

            string value_label = GetValueLabel();

            if (!string.IsNullOrEmpty(value_label))
            {
                this.textBoxInputLabel.Text = value_label;
            }
            else
            {
                this.panelInputLabel.Hide();
            }

            this.textBoxInput.Text = _value.CastToString().ToString();
            // The input is locked when the program lacks write rights or the definition is
            // readable but not writable; OK is then disabled, and Cancel or Escape still close the
            // dialog.
            this.textBoxInput.ReadOnly = !Program.CanWrite() || IsReadOnly();
            this.okButton.Enabled = !textBoxInput.ReadOnly;

            // Setting the text above raises TextChanged, which sets the flag, so it is cleared
            // here to start with Apply disabled.
            _modified = false;
            UpdateControls();
        }

        private void FormEditIntParameter_Shown(object sender, EventArgs e)
        {
            if (!_valid)
            {
                SystemLog.Error(string.Format("FormEditParameter_Shown: Invalid parameters: _device={0}, _parameter={1}, _definition={2}, _value={3}",
                    _device, _parameter, _definition, _value), false);
                // In Shown the form is already open, so setting DialogResult closes the modal
                // dialog.
                this.DialogResult = DialogResult.Cancel;
                return;
            }

            // focus

            if (!IsReadOnly())
            {
                this.textBoxInput.Focus();
            }
            else
            {
                this.cancelButton.Focus();
            }
        }

        private void FormEditIntParameter_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void FormEditIntParameter_FormClosed(object sender, FormClosedEventArgs e)
        {
        }
        #endregion

        #region Controls
        private void textBoxInput_TextChanged(object sender, EventArgs e)
        {
            _modified = true;
            UpdateControls();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // If validation or the write fails, DialogResult is left unset and the dialog stays
            // open.
            if (WriteParameter())
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // On success _modified is cleared and Apply turns off; on failure it stays enabled for
            // a retry.
            WriteParameter();
            UpdateControls();
        }

        bool WriteParameter()
        {
            if (!GetFormData()) return false;

            // The int is formatted by the definition's Format string before it is sent, not sent
            // as the raw text.
            if (!ValueEditor.WriteParameter(_device, _parameter, ValueEditor.FormatString(_definition.Format, this.Value.CastToInt())))
            {
                MessageBox.Show(string.Format("Failed to write parameter."), "Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            _modified = false;

            return true;
        }

        bool GetFormData()
        {
            int int_value;

            // TryParse rejects non-digits and values outside the int range, such as "3000000000",
            // but accepts leading and trailing whitespace, including a newline typed into the
            // multiline box; the definition's range check runs after that.
            if (!int.TryParse(textBoxInput.Text, out int_value) || !_definition.IsInRange(new IntValue(int_value)))
            {
                MessageBox.Show(string.Format("Please enter a valid int value."), "Invalid input", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            // The clone changes only after both checks pass, so a rejected entry leaves Value as
            // it was.
            _value.Assign(new IntValue(int_value));

            return true;
        }

        bool IsReadOnly()
        {
            // A definition that can neither be read nor written counts as neither read-only nor
            // write-only.
            return _parameter.GetDefinition().CanRead() && !_parameter.GetDefinition().CanWrite();
        }

        bool IsWriteOnly()
        {
            return !_parameter.GetDefinition().CanRead() && _parameter.GetDefinition().CanWrite();
        }

        #endregion

        #region Overridables

        string GetDescription()
        {
            if (IsReadOnly())
            {
                return string.Format("Parameter {0} is read-only.", _parameter.GetPath('.'));
            }
            else if (IsWriteOnly())
            {
                return string.Format("Parameter {0} is write-only.", _parameter.GetPath('.'));
            }

            // returning an empty string hides the description panel
            return string.Format("Parameter {0}", _parameter.GetPath('.'));
        }


        string GetHelp()
        {
            // Help is built only for writable parameters; an empty result hides the whole help
            // line in Load. With no range string and unit "ms", this gives "Enter an integer, unit
            // [ms]".
            if (!IsReadOnly())
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("Enter an integer");

                string range = _definition.GetRangeString();

                if (!string.IsNullOrEmpty(range))
                {
                    sb.AppendFormat(", {0}", range);
                }

                string unit = _definition.Unit;

                if (!string.IsNullOrEmpty(unit))
                {
                    sb.AppendFormat(", unit [{0}]", unit);
                }

                return sb.ToString();
            }

            return "";
        }

        string GetValueLabel()
        {
            return "Value";
        }
        #endregion

        #region Implementation
        void UpdateControls()
        {
            // Apply is enabled only while there are edits that have not been written.
            buttonApply.Enabled = _modified;
        }

        #endregion
    }
}
