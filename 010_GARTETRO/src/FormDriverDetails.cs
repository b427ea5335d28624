using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnenex;

namespace GARTETRO
{
    /// <summary>
    /// Edits the details (connection settings) of a driver in place: each detail variable gets an
    /// input, and OK writes the entered values into the variables of the details passed in. Cancel
    /// leaves them unchanged.
    /// </summary>
    public partial class FormDriverDetails : Form
    {
        private string _driverName;
        private Driver.Details _details;
        private List<KeyValuePair<Variable, Control>> _inputs = new List<KeyValuePair<Variable, Control>>();

        public FormDriverDetails(string driverName, Driver.Details details)
        {
            _driverName = driverName;
            _details = details;
            InitializeComponent();
        }

        public string DriverName
        {
            get { return _driverName; }
        }

        public Driver.Details Details
        {
            get { return _details; }
        }

        /// <summary>
        /// Load rebuilds the whole table, so showing the form again never duplicates rows. _inputs
        /// is cleared with it to keep exactly one entry per input row.
        /// </summary>
        private void FormDriverDetails_Load(object sender, EventArgs e)
        {
            this.Text = string.Format("{0} driver details", _driverName);

            tableLayoutPanelDetails.SuspendLayout();
            tableLayoutPanelDetails.Controls.Clear();
            tableLayoutPanelDetails.RowStyles.Clear();
            tableLayoutPanelDetails.RowCount = 0;
            _inputs.Clear();

            if (_details != null && _details.HasVariables())
            {
                foreach (Variable variable in _details.Variables)
                {
                    // A null variable or one with no value gets no row and is never written on OK.
                    if (variable == null || variable.Value == null)
                    {
                        continue;
                    }

                    Label label = new Label();
                    label.AutoSize = true;
                    label.Anchor = AnchorStyles.Left;
                    label.Text = variable.Name + ":";

                    // A bool detail is a check box; every other type is typed as text.
                    Control input;
                    if (variable.Value is BoolValue)
                    {
                        CheckBox checkBox = new CheckBox();
                        checkBox.AutoSize = true;
                        checkBox.Checked = variable.Value.CastToBool().Value;
                        input = checkBox;
                    }
                    else
                    {
                        TextBox textBox = new TextBox();
                        textBox.Width = 200;
                        textBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                        textBox.Text = GetValueString(variable.Value);
                        input = textBox;
                    }

                    // The post-increment returns the old count as the new row's index. The first
                    // variable goes to row 0 and RowCount becomes 1.
                    int row = tableLayoutPanelDetails.RowCount++;
                    tableLayoutPanelDetails.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    tableLayoutPanelDetails.Controls.Add(label, 0, row);
                    tableLayoutPanelDetails.Controls.Add(input, 1, row);
                    _inputs.Add(new KeyValuePair<Variable, Control>(variable, input));
                }
            }

            // Also reached when every variable was skipped. OK is disabled because there is
            // nothing to write; Cancel still closes the form.
            if (_inputs.Count == 0)
            {
                Label label = new Label();
                label.AutoSize = true;
                label.Text = "This driver has no details to edit.";
                tableLayoutPanelDetails.RowCount = 1;
                tableLayoutPanelDetails.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                tableLayoutPanelDetails.Controls.Add(label, 0, 0);
                tableLayoutPanelDetails.SetColumnSpan(label, 2);
                okButton.Enabled = false;
            }

            // A last empty row takes the space left, so the rows above keep their own height.
            tableLayoutPanelDetails.RowCount++;
            tableLayoutPanelDetails.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

            tableLayoutPanelDetails.ResumeLayout(true);
        }

        /// <summary>
        /// A value that cannot be read as text shows an empty box instead of failing the whole
        /// Load. A null string also becomes "".
        /// </summary>
        private static string GetValueString(Value value)
        {
            try
            {
                return value.CastToString().Value ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// A check box yields "true" or "false", so bool values go through the same Assign path as
        /// text. Text is trimmed, so surrounding spaces never reach a value.
        /// </summary>
        private static string GetInputString(Control input)
        {
            CheckBox checkBox = input as CheckBox;
            if (checkBox != null)
            {
                return checkBox.Checked ? "true" : "false";
            }
            return input.Text.Trim();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Every input is parsed into a copy of its value first, so nothing is written unless
            // all of them are valid.
            foreach (KeyValuePair<Variable, Control> input in _inputs)
            {
                Value test = input.Key.Value.Clone() as Value;
                try
                {
                    test.Assign(GetInputString(input.Value));
                }
                catch (Exception)
                {
                    MessageBox.Show(string.Format("Please enter a valid value for {0}.", input.Key.Name), "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // DialogResult is not set on this path, so the form stays open with the first
                    // invalid input focused.
                    input.Value.Focus();
                    return;
                }
            }

            // Each real value gets the same string its copy already accepted.
            foreach (KeyValuePair<Variable, Control> input in _inputs)
            {
                input.Key.Value.Assign(GetInputString(input.Value));
            }

            // The OK button has no DialogResult of its own. Setting it here, only after
            // validation, closes the modal form.
            DialogResult = DialogResult.OK;
        }
    }
}
