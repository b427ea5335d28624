/*
 * A modal dialog that shows one device parameter as text, lets the user edit it, and writes it
 * back to the device. The constructor picks a phrase for the expected input from the definition's
 * type, clones the current value, and sets _valid only when the device, parameter, definition and
 * value are all present. Load fills the description, help and input text and decides whether the
 * field is read-only; Shown cancels the dialog when _valid is false. OK and Apply both go through
 * WriteParameter, which validates the text, assigns it to the cloned value and sends it through
 * ValueEditor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Obnenex;

namespace GARTETRO
{
	public class FormEditStringParameter : Form
	{
		private Device _device;
		private Obnenex.Variable _parameter;
		private Obnenex.Variable.Definition _definition;
		/// <summary>
		/// The phrase used both in the help line and in the invalid-input message. It stays null
		/// when there is no definition.
		/// </summary>
		private string _valueTypeString;

		/// <summary>
		/// Holds the result of Clone() on the parameter's value. GetFormData assigns accepted input
		/// to it, and Value exposes it to the caller.
		/// </summary>
		private Obnenex.Value _value;

		/// <summary>
		/// Gates Load and Shown. When it is false, Load leaves the designer defaults in place and
		/// Shown logs the problem and cancels.
		/// </summary>
		private bool _valid;
		/// <summary>
		/// Set by every text change and cleared after Load and after a successful write. Its only
		/// effect is enabling Apply.
		/// </summary>
		private bool _modified;

		private IContainer components;
		private Panel panelMain;
		private Panel panelBottom;
		private Button cancelButton;
		private Button okButton;
		private Panel panelParameter;
		private Panel panelInputLine;
		private Panel panelInput;
		private TextBox textBoxInput;
		private Panel panelInputLabel;
		private TextBox textBoxInputLabel;
		private Panel panelHelpLine;
		private Panel panelHelp;
		private TextBox textBoxHelp;
		private Panel panelHelpLabel;
		private TextBox textBoxHelpLabel;
		private Panel panelDescription;
		private TextBox textBoxDescription;
		private Button buttonApply;

		public FormEditStringParameter(Device device, Obnenex.Variable parameter)
		{
			_device = device;
			_parameter = parameter;

			_definition = _parameter != null ? _parameter.GetDefinition() : null;
			if (_definition != null)
			{
				// The first matching definition type wins. An unrecognised definition falls back
				// to the string phrase.
				if (_definition is Obnenex.Variable.ByteDefinition)
				{
					_valueTypeString = "valid byte value";
				}
				else if (_definition is Obnenex.Variable.CharDefinition)
				{
					_valueTypeString = "valid char value";
				}
				else if (_definition is Obnenex.Variable.IntDefinition)
				{
					_valueTypeString = "valid int value";
				}
				else if (_definition is Obnenex.Variable.LongDefinition)
				{
					_valueTypeString = "valid long int value";
				}
				else if (_definition is Obnenex.Variable.FloatDefinition)
				{
					_valueTypeString = "valid float value";
				}
				else if (_definition is Obnenex.Variable.DoubleDefinition)
				{
					_valueTypeString = "valid double value";
				}
				else if (_definition is Obnenex.Variable.BoolDefinition)
				{
					_valueTypeString = "valid bool value";
				}
				else if (_definition is Obnenex.Variable.StringDefinition)
				{
					_valueTypeString = "valid string value";
				}
				else if (_definition is Obnenex.Variable.IPAddressDefinition)
				{
					_valueTypeString = "valid IP address";
				}
				else if (_definition is Obnenex.Variable.StringListDefinition)
				{
					_valueTypeString = "valid comma-separated string list";
				}
				else if (_definition is Obnenex.Variable.EnumStringDefinition)
				{
					_valueTypeString = "valid enum string item";
				}
				else
				{
					_valueTypeString = "valid string value";
				}
			}

			_value = _parameter != null && _parameter.Value != null ? _parameter.Value.Clone() as Obnenex.Value : null;

			_valid = _device != null && _parameter != null && _definition != null && _value != null;

			InitializeComponent();
		}

		public Obnenex.Value Value
		{
			get { return _value; }
		}

		private void FormEditParameter_Load(object sender, EventArgs e)
		{
			if (!_valid)
				return;

			this.Text = string.Format("{0} on {1} ({2})", _parameter.GetPath('.'), _device.Name, _device.IPAddress);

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
			// This is always empty here, so panelHelpLabel is hidden whenever help text is shown.
			string helpLabel = "";
			if (!string.IsNullOrEmpty(help))
			{
				textBoxHelp.Text = help;

				if (!string.IsNullOrEmpty(helpLabel))
				{
					textBoxHelpLabel.Text = helpLabel;
				}
				else
				{
					panelHelpLabel.Hide();
				}
			}
			else
			{
				panelHelpLine.Hide();
			}

			string inputLabel = GetValueLabel();
			if (!string.IsNullOrEmpty(inputLabel))
			{
				textBoxInputLabel.Text = inputLabel;
			}
			else
			{
				panelInputLabel.Hide();
			}

			textBoxInput.Text = _value.CastToString().ToString();
			// The field is locked when the program lacks write permission or the definition is
			// readable but not writable. OK is disabled in the same cases.
			textBoxInput.ReadOnly = !Program.CanWrite() || IsReadOnly();
			okButton.Enabled = !textBoxInput.ReadOnly;

			// Setting Text above raises TextChanged, which sets _modified. Resetting it here keeps
			// Apply disabled until the user actually edits.
			_modified = false;
			UpdateControls();
		}

		private void FormEditParameter_Shown(object sender, EventArgs e)
		{
			if (!_valid)
			{
				// Setting DialogResult on a modal form closes it, so an incomplete dialog never
				// stays on screen.
				SystemLog.Error(string.Format("FormEditParameter_Shown: Invalid parameters: _device={0}, _parameter={1}, _definition={2}, _value={3}", _device, _parameter, _definition, _value), false);
				DialogResult = DialogResult.Cancel;
				return;
			}

			if (!IsReadOnly())
			{
				textBoxInput.Focus();
			}
			else
			{
				cancelButton.Focus();
			}
		}

		private void FormEditParameter_FormClosing(object sender, FormClosingEventArgs e)
		{
		}

		private void FormEditParameter_FormClosed(object sender, FormClosedEventArgs e)
		{
		}


		private void textBoxInput_TextChanged(object sender, EventArgs e)
		{
			_modified = true;
			UpdateControls();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// The dialog closes only after a successful write. On failure, a message has already
			// been shown and the user can correct the input.
			if (WriteParameter())
			{
				DialogResult = DialogResult.OK;
			}
		}

		private void buttonApply_Click(object sender, EventArgs e)
		{
			// Apply writes without closing. After success, UpdateControls disables Apply again;
			// after a failure it stays enabled.
			WriteParameter();
			UpdateControls();
		}

		private bool WriteParameter()
		{
			if (!GetFormData())
				return false;

			// The accepted value's string form is passed through FormatString with the
			// definition's Format before it is sent to the device.
			if (!ValueEditor.WriteParameter(_device, _parameter, ValueEditor.FormatString(_definition.Format, Value.CastToString())))
			{
				MessageBox.Show(string.Format("Failed to write parameter."),
					"Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			_modified = false;
			return true;
		}

		private bool GetFormData()
		{
			// The raw text is checked before assignment, so rejected input leaves _value
			// unchanged.
			if (!_definition.IsInRange(new StringValue(textBoxInput.Text)))
			{
				MessageBox.Show(string.Format("Please enter a {0}.", _valueTypeString),
					"Invalid input", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}

			_value.Assign(new StringValue(textBoxInput.Text));
			return true;
		}

		private bool IsReadOnly()
		{
			// A definition that is neither readable nor writable counts as neither read-only nor
			// write-only.
			return _parameter.GetDefinition().CanRead() && !_parameter.GetDefinition().CanWrite();
		}

		private bool IsWriteOnly()
		{
			return !_parameter.GetDefinition().CanRead() && _parameter.GetDefinition().CanWrite();
		}

		private string GetDescription()
		{
			if (IsReadOnly())
			{
				return string.Format("Parameter {0} is read-only.", _parameter.GetPath('.'));
			}
			if (IsWriteOnly())
			{
				return string.Format("Parameter {0} is write-only.", _parameter.GetPath('.'));
			}

			return string.Format("Parameter {0}", _parameter.GetPath('.'));
		}

		private string GetHelp()
		{
			if (!IsReadOnly())
			{
				StringBuilder sb = new StringBuilder();

				// For example, an int definition with no range string and unit "V" gives "Enter a
				// valid int value, unit [V]".
				sb.AppendFormat("Enter a {0}", _valueTypeString);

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

			// An empty result makes Load hide the whole help line.
			return "";
		}

		private string GetValueLabel()
		{
			return "Value";
		}

		private void UpdateControls()
		{
			buttonApply.Enabled = _modified;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Panels dock top to bottom for description, help and input, with the buttons in
		/// panelBottom. Enter triggers OK and Esc triggers Cancel.
		/// </summary>
		private void InitializeComponent()
		{
            this.panelMain = new System.Windows.Forms.Panel();
            this.panelParameter = new System.Windows.Forms.Panel();
            this.panelInputLine = new System.Windows.Forms.Panel();
            this.panelInput = new System.Windows.Forms.Panel();
            this.textBoxInput = new System.Windows.Forms.TextBox();
            this.panelInputLabel = new System.Windows.Forms.Panel();
            this.textBoxInputLabel = new System.Windows.Forms.TextBox();
            this.panelHelpLine = new System.Windows.Forms.Panel();
            this.panelHelp = new System.Windows.Forms.Panel();
            this.textBoxHelp = new System.Windows.Forms.TextBox();
            this.panelHelpLabel = new System.Windows.Forms.Panel();
            this.textBoxHelpLabel = new System.Windows.Forms.TextBox();
            this.panelDescription = new System.Windows.Forms.Panel();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.panelMain.SuspendLayout();
            this.panelParameter.SuspendLayout();
            this.panelInputLine.SuspendLayout();
            this.panelInput.SuspendLayout();
            this.panelInputLabel.SuspendLayout();
            this.panelHelpLine.SuspendLayout();
            this.panelHelp.SuspendLayout();
            this.panelHelpLabel.SuspendLayout();
            this.panelDescription.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.panelParameter);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Margin = new System.Windows.Forms.Padding(0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(418, 185);
            this.panelMain.TabIndex = 0;
            // 
            // panelParameter
            // 
            this.panelParameter.Controls.Add(this.panelInputLine);
            this.panelParameter.Controls.Add(this.panelHelpLine);
            this.panelParameter.Controls.Add(this.panelDescription);
            this.panelParameter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelParameter.Location = new System.Drawing.Point(0, 0);
            this.panelParameter.Margin = new System.Windows.Forms.Padding(0);
            this.panelParameter.Name = "panelParameter";
            this.panelParameter.Padding = new System.Windows.Forms.Padding(16, 16, 16, 32);
            this.panelParameter.Size = new System.Drawing.Size(418, 185);
            this.panelParameter.TabIndex = 2;
            // 
            // panelInputLine
            // 
            this.panelInputLine.Controls.Add(this.panelInput);
            this.panelInputLine.Controls.Add(this.panelInputLabel);
            this.panelInputLine.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelInputLine.Location = new System.Drawing.Point(16, 109);
            this.panelInputLine.Name = "panelInputLine";
            this.panelInputLine.Size = new System.Drawing.Size(386, 44);
            this.panelInputLine.TabIndex = 2;
            // 
            // panelInput
            // 
            this.panelInput.Controls.Add(this.textBoxInput);
            this.panelInput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelInput.Location = new System.Drawing.Point(128, 0);
            this.panelInput.Name = "panelInput";
            this.panelInput.Size = new System.Drawing.Size(258, 44);
            this.panelInput.TabIndex = 1;
            // 
            // textBoxInput
            // 
            this.textBoxInput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxInput.Location = new System.Drawing.Point(0, 0);
            this.textBoxInput.Multiline = true;
            this.textBoxInput.Name = "textBoxInput";
            this.textBoxInput.Size = new System.Drawing.Size(258, 44);
            this.textBoxInput.TabIndex = 0;
            this.textBoxInput.TextChanged += new System.EventHandler(this.textBoxInput_TextChanged);
            // 
            // panelInputLabel
            // 
            this.panelInputLabel.Controls.Add(this.textBoxInputLabel);
            this.panelInputLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelInputLabel.Location = new System.Drawing.Point(0, 0);
            this.panelInputLabel.Name = "panelInputLabel";
            this.panelInputLabel.Size = new System.Drawing.Size(128, 44);
            this.panelInputLabel.TabIndex = 0;
            // 
            // textBoxInputLabel
            // 
            this.textBoxInputLabel.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxInputLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxInputLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxInputLabel.Location = new System.Drawing.Point(0, 0);
            this.textBoxInputLabel.Multiline = true;
            this.textBoxInputLabel.Name = "textBoxInputLabel";
            this.textBoxInputLabel.ReadOnly = true;
            this.textBoxInputLabel.Size = new System.Drawing.Size(128, 44);
            this.textBoxInputLabel.TabIndex = 2;
            this.textBoxInputLabel.TabStop = false;
            this.textBoxInputLabel.Text = "Input value";
            // 
            // panelHelpLine
            // 
            this.panelHelpLine.Controls.Add(this.panelHelp);
            this.panelHelpLine.Controls.Add(this.panelHelpLabel);
            this.panelHelpLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHelpLine.Location = new System.Drawing.Point(16, 77);
            this.panelHelpLine.Name = "panelHelpLine";
            this.panelHelpLine.Size = new System.Drawing.Size(386, 32);
            this.panelHelpLine.TabIndex = 1;
            // 
            // panelHelp
            // 
            this.panelHelp.Controls.Add(this.textBoxHelp);
            this.panelHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelHelp.Location = new System.Drawing.Point(128, 0);
            this.panelHelp.Name = "panelHelp";
            this.panelHelp.Size = new System.Drawing.Size(258, 32);
            this.panelHelp.TabIndex = 1;
            // 
            // textBoxHelp
            // 
            this.textBoxHelp.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxHelp.Location = new System.Drawing.Point(0, 0);
            this.textBoxHelp.Multiline = true;
            this.textBoxHelp.Name = "textBoxHelp";
            this.textBoxHelp.ReadOnly = true;
            this.textBoxHelp.Size = new System.Drawing.Size(258, 32);
            this.textBoxHelp.TabIndex = 1;
            this.textBoxHelp.TabStop = false;
            this.textBoxHelp.Text = "Enter the string value below";
            // 
            // panelHelpLabel
            // 
            this.panelHelpLabel.Controls.Add(this.textBoxHelpLabel);
            this.panelHelpLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelHelpLabel.Location = new System.Drawing.Point(0, 0);
            this.panelHelpLabel.Name = "panelHelpLabel";
            this.panelHelpLabel.Size = new System.Drawing.Size(128, 32);
            this.panelHelpLabel.TabIndex = 0;
            // 
            // textBoxHelpLabel
            // 
            this.textBoxHelpLabel.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxHelpLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxHelpLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxHelpLabel.Location = new System.Drawing.Point(0, 0);
            this.textBoxHelpLabel.Multiline = true;
            this.textBoxHelpLabel.Name = "textBoxHelpLabel";
            this.textBoxHelpLabel.ReadOnly = true;
            this.textBoxHelpLabel.Size = new System.Drawing.Size(128, 32);
            this.textBoxHelpLabel.TabIndex = 1;
            this.textBoxHelpLabel.TabStop = false;
            this.textBoxHelpLabel.Text = "Input instructions";
            // 
            // panelDescription
            // 
            this.panelDescription.Controls.Add(this.textBoxDescription);
            this.panelDescription.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelDescription.Location = new System.Drawing.Point(16, 16);
            this.panelDescription.Name = "panelDescription";
            this.panelDescription.Size = new System.Drawing.Size(386, 61);
            this.panelDescription.TabIndex = 0;
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxDescription.Location = new System.Drawing.Point(0, 0);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.ReadOnly = true;
            this.textBoxDescription.Size = new System.Drawing.Size(386, 61);
            this.textBoxDescription.TabIndex = 0;
            this.textBoxDescription.TabStop = false;
            this.textBoxDescription.Text = "Enter or edit the string value in the textbox field below.";
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.buttonApply);
            this.panelBottom.Controls.Add(this.cancelButton);
            this.panelBottom.Controls.Add(this.okButton);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 185);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(418, 61);
            this.panelBottom.TabIndex = 1;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(246, 8);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 23;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(165, 8);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 22;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // buttonApply
            // 
            this.buttonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonApply.Location = new System.Drawing.Point(327, 8);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(75, 23);
            this.buttonApply.TabIndex = 25;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // FormEditStringParameter
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(418, 246);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelBottom);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormEditStringParameter";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit string parameter";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormEditParameter_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormEditParameter_FormClosed);
            this.Load += new System.EventHandler(this.FormEditParameter_Load);
            this.Shown += new System.EventHandler(this.FormEditParameter_Shown);
            this.panelMain.ResumeLayout(false);
            this.panelParameter.ResumeLayout(false);
            this.panelInputLine.ResumeLayout(false);
            this.panelInput.ResumeLayout(false);
            this.panelInput.PerformLayout();
            this.panelInputLabel.ResumeLayout(false);
            this.panelInputLabel.PerformLayout();
            this.panelHelpLine.ResumeLayout(false);
            this.panelHelp.ResumeLayout(false);
            this.panelHelp.PerformLayout();
            this.panelHelpLabel.ResumeLayout(false);
            this.panelHelpLabel.PerformLayout();
            this.panelDescription.ResumeLayout(false);
            this.panelDescription.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);

		}
	}
}
