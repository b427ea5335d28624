/*
 * A modal dialog for viewing and editing one floating-point parameter of a device. The constructor
 * captures the device, the parameter, its value definition and a cloned value, and records whether
 * all four are present. Load fills the title, description, help and input text from them, hiding
 * any panel whose text is empty, and Shown cancels the dialog if anything was missing. OK and
 * Apply both run WriteParameter, which parses and range-checks the text and then writes the value
 * to the device. The _modified flag, set by every text change and cleared after a successful
 * write, decides whether Apply is enabled.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Obnenex;

namespace GARTETRO
{
    public partial class FormEditFloatParameter : Form
    {
        Device _device;
        Variable _parameter;
        Variable.ValueDefinition _definition;
        Value _value;
        /// <summary>
        /// True only when device, parameter, definition and cloned value are all non-null; Load and
        /// Shown check it before touching any of them.
        /// </summary>
        bool _valid;
        bool _modified;

        public FormEditFloatParameter(Device device, Variable parameter)
        {
            _device = device;
            _parameter = parameter;
            _definition = (_parameter != null) ? _parameter.GetDefinition() as Variable.ValueDefinition : null;
            // The dialog edits the result of Clone, not _parameter.Value itself, and hands it out
            // through the Value property.
            _value = ((_parameter != null) && (_parameter.Value != null)) ? _parameter.Value.Clone() as Value : null;
            _valid = (_device != null) && (_parameter != null) && (_definition != null) && (_value != null);

            InitializeComponent();
        }

        public Value Value
        {
            get { return _value; }
        }

        private void FormEditFloatParameter_Load(object sender, EventArgs e)
        {
            // When invalid, the controls keep their designer text and Shown closes the dialog.
            if(!_valid) return;

            // Set the title
            Text = string.Format("{0} on {1} ({2})", _parameter.GetPath('.'), _device.Name, _device.IPAddress);

            // Set the description string
            string description = GetDescription();
            if(!string.IsNullOrEmpty(description))
                textBoxDescription.Text = description;
            else
                panelDescription.Hide();

            // Set the help string
            string help = GetHelp();
            // Because helpLabel is empty here, the help label panel is hidden whenever the help
            // line is shown.
            string helpLabel = "";
            if(!string.IsNullOrEmpty(help))
            {
                textBoxHelp.Text = help;
                if(!string.IsNullOrEmpty(helpLabel))
                    textBoxHelpLabel.Text = helpLabel;
                else
                    panelHelpLabel.Hide();
            }
            else
                panelHelpLine.Hide();

            // Set the input text label string
            string inputLabel = GetValueLabel();
            if(!string.IsNullOrEmpty(inputLabel))
                textBoxInputLabel.Text = inputLabel;
            else
                panelInputLabel.Hide();

            // Set read/write access of the input control
            textBoxInput.Text = _value.CastToString().ToString();
            // Input is locked if the program may not write or the definition is read-only. A
            // definition that can neither read nor write is not read-only by IsReadOnly, so it
            // stays editable when writing is allowed.
            textBoxInput.ReadOnly = !Program.CanWrite() || IsReadOnly();
            okButton.Enabled = !textBoxInput.ReadOnly;
            // Setting textBoxInput.Text above fires TextChanged, which sets _modified; clearing it
            // here keeps Apply disabled until the user edits.
            _modified = false;

            // Update control states
            UpdateControls();
        }

        private void FormEditFloatParameter_Shown(object sender, EventArgs e)
        {
            if(!_valid)
            {
                SystemLog.Error(string.Format(
                    "FormEditParameter_Shown: Invalid parameters: _device={0}, _parameter={1}, _definition={2}, _value={3}",
                    _device, _parameter, _definition, _value), false);
                // Setting DialogResult on a modal form closes it with Cancel.
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
            else if(!IsReadOnly())
            {
                textBoxInput.Focus();
            }
            else
                cancelButton.Focus();
        }

        private void FormEditFloatParameter_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void FormEditFloatParameter_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void textBoxInput_TextChanged(object sender, EventArgs e)
        {
            _modified = true;
            UpdateControls();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The dialog closes with OK only after a successful write; on failure a message has
            // been shown and the form stays open.
            if(WriteParameter())
                this.DialogResult = DialogResult.OK;
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // The result is ignored: after a successful write _modified is false and
            // UpdateControls disables Apply, and after a failure Apply stays enabled.
            WriteParameter();
            UpdateControls();
        }

        private bool WriteParameter()
        {
            if(!GetFormData()) return false;

            // Write the value
            string semanticValue = ValueEditor.FormatString(_definition.Format, Value.CastToDouble());
            if(!ValueEditor.WriteParameter(_device, _parameter, semanticValue))
            {
                System.Windows.Forms.MessageBox.Show(
                       "Failed to write parameter.", "Failed",
                       MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            _modified = false;
            return true;
        }

        private bool GetFormData()
        {
            // Get the new value
            double newValue;
            // Rejects text that does not parse or a number outside the definition's range; in both
            // cases Value is left as it was and nothing is written.
            if(!(new ValueString(textBoxInput.Text).TryToDouble(out newValue)) ||
                !_definition.IsInRange(new Obnenex.DoubleValue(newValue)))
            {
                System.Windows.Forms.MessageBox.Show(
                    "Please enter a valid float value.", "Invalid input",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            Value.Assign(new DoubleValue(newValue));

            return true;
        }

        bool IsReadOnly()
        {
            // True only for readable but not writable definitions.
            return _parameter.GetDefinition().CanRead() && !_parameter.GetDefinition().CanWrite();
        }

        bool IsWriteOnly()
        {
            return !_parameter.GetDefinition().CanRead() && _parameter.GetDefinition().CanWrite();
        }

        string GetDescription()
        {
            if(IsReadOnly())
                return string.Format("Parameter {0} is read-only.", _parameter.GetPath('.'));
            else
            if(IsWriteOnly())
                return string.Format("Parameter {0} is write-only.", _parameter.GetPath('.'));

            return string.Format("Parameter {0}", _parameter.GetPath('.'));
        }

        string GetHelp()
        {
            // The text reads, for example, "Enter a float value, <range>, unit [u]", where each
            // part after the first is left out when the definition's range string or unit is
            // empty; read-only parameters get no help, which hides the help line.
            if(!IsReadOnly())
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Enter a float value");

                // Range
                string range = _definition.GetRangeString();
                if(!string.IsNullOrEmpty(range))
                    sb.AppendFormat(", {0}", range);

                // Unit
                string unit = _definition.Unit;
                if(!string.IsNullOrEmpty(unit))
                    sb.AppendFormat(", unit [{0}]", unit);

                return sb.ToString();
            }
            else
                return "";
        }

        string GetValueLabel()
        {
            return "Value";
        }

        void UpdateControls()
        {
            buttonApply.Enabled = _modified;
        }
   }
}
