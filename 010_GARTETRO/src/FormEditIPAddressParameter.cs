/*
 * Runs a dialog that edits one IP-address parameter of a device, working on the value returned by
 * Clone() rather than the parameter's own value. Load fills the labels and hides rows that have no
 * text. Typing sets _modified, which enables Apply. OK and Apply both go through WriteParameter:
 * it parses, range-checks, assigns the value and writes it to the device. If any constructor input
 * is missing or of the wrong kind, _valid is false, so Load does nothing and Shown logs the
 * problem and cancels.
 */
using System;
using System.Windows.Forms;
using Obnenex;
using System.Text;
using System.Net;

namespace GARTETRO
{
	public partial class FormEditIPAddressParameter : Form
	{
		public FormEditIPAddressParameter( Device device, Variable parameter )
		{
			InitializeComponent();

			_device = device;
			_parameter = parameter;
			// The 'as' cast yields null for any definition that is not an IPAddressDefinition,
			// which makes _valid false.
			_definition = _parameter != null ? _parameter.GetDefinition() as Variable.IPAddressDefinition : null;
            _value = ( _parameter != null && _parameter.Value != null ) ? _parameter.Value.Clone() as Value : null;

			_valid = _device != null && _parameter != null && _definition != null && _value != null;
		}

        public Value Value
        {
            get { return _value; }
        }

		private void FormEditIPAddressParameter_Load( object sender, EventArgs e )
		{
            if ( !_valid )
                return;

			Text = string.Format( "{0} on {1} ({2})", _parameter.GetPath( '.' ), _device.Name, _device.IPAddress );

			string description = GetDescription();

			if( !string.IsNullOrEmpty( description ) )
				textBoxDescription.Text = description;
			else
				panelDescription.Hide();

			string help = GetHelp();
			string helpLabel = "";

			// helpLabel is empty here, so whenever help text is shown its label panel is hidden.
			if( !string.IsNullOrEmpty( help ) )
			{
				textBoxHelp.Text = help;

				if( !string.IsNullOrEmpty( helpLabel ) )
					textBoxHelpLabel.Text = helpLabel;
				else
					panelHelpLabel.Hide();
			}
			else
				panelHelpLine.Hide();

			string valueLabel = GetValueLabel();

			if( !string.IsNullOrEmpty( valueLabel ) )
				textBoxInputLabel.Text = valueLabel;
			else
				panelInputLabel.Hide();

			// Setting Text fires TextChanged, which marks the form modified; _modified is reset
			// below for that reason.
			textBoxInput.Text = _value.CastToString().ToString();

			// The box is locked if the program may not write or the definition is read-only. OK is
			// disabled to match.
			textBoxInput.ReadOnly = !Program.CanWrite() || IsReadOnly();
			okButton.Enabled = !textBoxInput.ReadOnly;

			// Without this reset, Apply would start enabled although nothing was edited.
			_modified = false;

            UpdateControls();
		}

		private void FormEditIPAddressParameter_Shown( object sender, EventArgs e )
		{
            if (!_valid)
            {
                SystemLog.Error(string.Format("FormEditParameter_Shown: Invalid parameters: _device={0}, _parameter={1}, _definition={2}, _value={3}", _device, _parameter, _definition, _value), false);
                DialogResult = DialogResult.Cancel;
                return;
            }

			if( !IsReadOnly() )
				textBoxInput.Focus();
			else
				cancelButton.Focus();
		}

		private void FormEditIPAddressParameter_FormClosing( object sender, FormClosingEventArgs e )
		{
		}

		private void FormEditIPAddressParameter_FormClosed( object sender, FormClosedEventArgs e )
		{
		}

		private void textBoxInput_TextChanged( object sender, EventArgs e )
		{
            _modified = true;
            UpdateControls();
		}

		private void okButton_Click( object sender, EventArgs e )
		{
			// On invalid input or a failed write the dialog stays open so the user can correct it.
			if( WriteParameter() )
				DialogResult = DialogResult.OK;
		}

		private void buttonApply_Click( object sender, EventArgs e )
		{
			WriteParameter();
			UpdateControls();
		}

		private bool WriteParameter()
		{
			if( !GetFormData() )
				return false;

			// The text sent is the updated clone rendered as a string, shaped by the definition's
			// Format.
			if( !ValueEditor.WriteParameter( _device, _parameter, ValueEditor.FormatString( _definition.Format, Value.CastToString() ) ) )
			{
				MessageBox.Show( string.Format( "Failed to write parameter." ), "Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return false;
			}

			_modified = false;
			return true;
		}

		private bool GetFormData()
		{
			IPAddress ip;
			// Both unparsable text and a parsed address outside the definition's range are
			// rejected; _value is left unchanged in that case.
			if( !IPAddress.TryParse( textBoxInput.Text, out ip ) || !_definition.IsInRange( new IPAddressValue( ip ) ) )
			{
				MessageBox.Show( "Please enter a valid IP address.", "Invalid input", MessageBoxButtons.OK, MessageBoxIcon.Information );
				return false;
			}

			_value.Assign( new IPAddressValue( ip ) );
			return true;
		}

		private bool IsReadOnly()
		{
			// A definition that is neither readable nor writable does not count as read-only here.
			return _parameter.GetDefinition().CanRead() && !_parameter.GetDefinition().CanWrite();
		}

		private bool IsWriteOnly()
		{
            return !_parameter.GetDefinition().CanRead() && _parameter.GetDefinition().CanWrite();
		}

		private string GetDescription()
		{
			if( IsReadOnly() )
				return string.Format( "Parameter {0} is read-only.", _parameter.GetPath( '.' ) );
			else if( IsWriteOnly() )
				return string.Format( "Parameter {0} is write-only.", _parameter.GetPath( '.' ) );

			return string.Format( "Parameter {0}", _parameter.GetPath( '.' ) );
		}

		private string GetHelp()
		{
			if( !IsReadOnly() )
			{
				StringBuilder help = new StringBuilder();
				help.Append( "Enter an IP address" );

                var range = _definition.GetRangeString();
                if ( !string.IsNullOrEmpty( range ) )
					help.AppendFormat( ", {0}", range );

				string unit = _definition.Unit;
				if( !string.IsNullOrEmpty( unit ) )
					help.AppendFormat( ", unit [{0}]", unit );

				return help.ToString();
			}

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

		private Device _device;
        private Variable _parameter;
        private Variable.IPAddressDefinition _definition;                
        private Value _value;
		private bool _valid;
        private bool _modified;
	}
}
