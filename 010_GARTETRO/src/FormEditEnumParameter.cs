/*
 * Dialog for editing one enum-string parameter of a device. The constructor takes the parameter's
 * definition and a Clone() of its value. Load fills the combo box from the definition's list and
 * shows the description, help and label rows only when they have text. OK and Apply write the
 * combo text back through ValueEditor.WriteParameter. _valid gates both Load and Shown, and when
 * it is false Shown logs and cancels; _modified tracks unsaved edits and drives the Apply button.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using Obnenex;

namespace GARTETRO
{
    public partial class FormEditEnumParameter : Form
    {
        private Device _device;
        private Variable _parameter;
        private Variable.EnumStringDefinition _definition;
        private Value _value;

        private bool _valid;
        private bool _modified;

        public FormEditEnumParameter(Device device, Variable parameter)
        {
            _device = device;
            _parameter = parameter;
            _definition = (_parameter != null ? _parameter.GetDefinition() as Variable.EnumStringDefinition : null);
            // Edits are assigned into the result of Clone(), not into _parameter.Value; _value
            // stays null when the parameter or its value is null.
            _value = (_parameter != null && _parameter.Value != null ? _parameter.Value.Clone() as Value : null);

            // False if any of the four is null, for example when the definition is not an
            // EnumStringDefinition; Load then does nothing and Shown cancels the dialog.
            _valid = (_device != null && _parameter != null && _definition != null && _value != null);

            InitializeComponent();
        }

        public Value Value
        {
            get { return _value; }
        }

        // Events -------------------------------------------------------------

        private void FormEditEnumParameter_Load(object sender, EventArgs e)
        {
            // Every step below dereferences the fields checked by _valid, so it must return early
            // here; Shown reports the invalid case.
            if (!_valid)
                return;

            //
            // Window header
            //
            Text = string.Format("{0} on {1} ({2})", _parameter.GetPath('.'), _device.Name, _device.IPAddress);

            //
            // Panel controls
            //
            // NOTE: Do this here to guarantee that panel controls
            // are sized correctly
            //

            string description = GetDescription();
            if (!string.IsNullOrEmpty(description))
            {
                textBoxDescription.Text = description;
            }
            else
            {
                panelDescription.Hide();
            }

            string help = GetHelp();
            // Because this is always empty, panelHelpLabel is always hidden whenever help text
            // exists.
            string helpLabel = "";   // Just leave it blank
            if (!string.IsNullOrEmpty(help))
            {
                textBoxHelp.Text = help;
                if (!string.IsNullOrEmpty(helpLabel))
                    textBoxHelpLabel.Text = helpLabel;
                else
                    panelHelpLabel.Hide();
            }
            else
            {
                panelHelpLine.Hide();
            }

            string valueLabel = GetValueLabel();
            if (!string.IsNullOrEmpty(valueLabel))
            {
                textBoxInputLabel.Text = valueLabel;
            }
            else
            {
                panelInputLabel.Hide();
            }


            //
            // Input control
            //
            comboBoxInput.Items.Clear();
            // Items are shown in the order GetList returns them; a null list leaves the combo
            // empty but still editable as free text.
            List<string> list = _definition.GetList(_parameter);
            if (list != null)
            {
                foreach (string item in list)
                {
                    comboBoxInput.Items.Add(item);
                }
            }
            comboBoxInput.Text = _value.CastToString().Value;

            // Editing also needs Program.CanWrite(), while OK depends only on the read-only check.
            comboBoxInput.Enabled = Program.CanWrite() && !IsReadOnly();
            okButton.Enabled = !IsReadOnly();

            // Setting the combo text above raises TextChanged, which sets _modified; resetting it
            // here makes Apply start disabled.
            _modified = false;

            // Update controls
            UpdateControls();
        }

        private void FormEditEnumParameter_Shown(object sender, EventArgs e)
        {
            // Check validity of arguments
            if (!_valid)
            {
                // Setting DialogResult on a modal form closes it, so an invalid dialog closes as
                // soon as it appears.
                SystemLog.Error(string.Format("FormEditParameter_Shown: Invalid parameters: _device={0}, _parameter={1}, _definition={2}, _value={3}", _device, _parameter, _definition, _value), false);
                DialogResult = DialogResult.Cancel;
                return;
            }

            // Buttons always get disabled instead of readonly,
            // so we are fine here

            if (!IsReadOnly())
                comboBoxInput.Focus();
            else
                cancelButton.Focus();
        }

        private void FormEditEnumParameter_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void FormEditEnumParameter_FormClosed(object sender, FormClosedEventArgs e)
        {
        }


        private void comboBoxInput_TextChanged(object sender, EventArgs e)
        {
            _modified = true;
            UpdateControls();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // DialogResult is set only after a successful write, so on failure the warning shows
            // and the dialog stays open for another try.
            if (WriteParameter())
            {
                // Close this window. Return value when window is CLOSED
                this.DialogResult = DialogResult.OK;
            }
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // The result is ignored; after a failed write _modified stays true, so Apply stays
            // enabled.
            WriteParameter();
            // Update controls
            UpdateControls();
        }


        // Methods ------------------------------------------------------------

        bool WriteParameter()
        {
            if (!GetFormData())
                return false;

            // The text stored by GetFormData is read back through the Value property, cast to
            // string and formatted with the definition's Format before being written; _modified is
            // cleared only when the write succeeds.
            if (!ValueEditor.WriteParameter(_device, _parameter, ValueEditor.FormatString(_definition.Format, Value.CastToString())))
            {
                MessageBox.Show(string.Format("Failed to write parameter."), "Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            _modified = false;
            return true;
        }

        bool GetFormData()
        {
            // Any typed text is accepted, including text not in the list, because the combo keeps
            // its default editable style; this method always returns true.
            _value.Assign(new StringValue(comboBoxInput.Text));
            return true;
        }

        bool IsReadOnly()
        {
            // A parameter that can neither read nor write counts as neither read-only nor
            // write-only, so GetDescription gives the plain message.
            return (_parameter.GetDefinition().CanRead() && !_parameter.GetDefinition().CanWrite());
        }

        bool IsWriteOnly()
        {
            return (!_parameter.GetDefinition().CanRead() && _parameter.GetDefinition().CanWrite());
        }

        string GetDescription()
        {
            if (IsReadOnly())
                return string.Format("Parameter {0} is read-only.", _parameter.GetPath('.'));
            else if (IsWriteOnly())
                return string.Format("Parameter {0} is write-only.", _parameter.GetPath('.'));
            else
                return string.Format("Parameter {0}", _parameter.GetPath('.'));
        }

        string GetHelp()
        {
            // Read-only parameters get empty help, which makes Load hide the help row; with no
            // range and unit "V" the text is "Select an item from the list, unit [V]".
            if (!IsReadOnly())
            {
                StringBuilder help = new StringBuilder();
                help.Append("Select an item from the list");
                string range = _definition.GetRangeString();
                if (!string.IsNullOrEmpty(range))
                    help.AppendFormat(", {0}", range);
                string unit = _definition.Unit;
                if (!string.IsNullOrEmpty(unit))
                    help.AppendFormat(", unit [{0}]", unit);
                return help.ToString();
            }
            else
            {
                return "";
            }
        }

        string GetValueLabel()
        {
            return "Value";
        }

        void UpdateControls()
        {
            // Apply is enabled only while the combo holds edits that have not been written.
            buttonApply.Enabled = _modified;
        }
    }
}
