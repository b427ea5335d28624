/*
 * Runs the dialog that adds one device or edits one device or a group of devices. The caller sets
 * EditMode and either the single-device properties or Devices before showing it; Load copies those
 * stored values into the controls and enables only the fields the mode allows. Each control change
 * calls UpdateControls, which enables OK while any editable control differs from its stored value.
 * okButton_Click validates the differing fields, writes them back into the stored values with a
 * changed flag, and sets DialogResult to OK, after which the caller reads the properties and the
 * Is...Changed methods. Driver details are edited on a separate copy that is committed only on OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;

namespace GARTETRO
{
    public partial class AddDeviceExForm : Form
    {
        /// <summary>
        /// Selects which fields Load enables: AddDevice allows all, EditDevice locks the address,
        /// and EditDevices locks address and name and opens the rest only where every device in
        /// Devices agrees.
        /// </summary>
        public enum EditModes
        {
            AddDevice,
            EditDevice,
            EditDevices
        }

        /// <summary>
        /// Label of combo item 0 and the stored form of an empty driver name: the DriverName setter
        /// stores it for null or empty input and the getter turns it back into an empty string.
        /// </summary>
        private const string AutoDetectDriverName = "AutoDetect";
        /// <summary>
        /// Shown in place of a value in disabled fields, such as the address in EditDevices mode or
        /// a port that differs between the devices.
        /// </summary>
        private const string CantEditText = "(can't edit)";

        private EditModes _editMode = EditModes.AddDevice;

        /// <summary>
        /// Each stored value below is paired with a flag. Load copies the values into the controls
        /// and clears the flags; okButton_Click sets a flag only after it has accepted and stored a
        /// new value from its control.
        /// </summary>
        private string _address = "";
        private bool _addressChanged = false;
        /// <summary>
        /// Only displayed, and only in EditDevice mode.
        /// </summary>
        private string _network = "";

        private int _port = 0;
        private bool _portChanged = false;

        private string _name = "";
        private bool _nameChanged = false;

        private string _username = "";
        private bool _usernameChanged = false;

        private string _password = "";
        private bool _passwordChanged = false;

        private bool _forcedOffline = false;
        private bool _forcedOfflineChanged = false;

        private string _driverName = "";
        private bool _driverNameChanged = false;

        /// <summary>
        /// Committed driver details; the public setter stores a clone, while okButton_Click
        /// replaces this with the edit copy object itself.
        /// </summary>
        private Driver.Details _driverDetails = null;
        private bool _driverDetailsChanged = false;

        private List<Device> _devices = null;

        /// <summary>
        /// Set by the Devices setter: each is true only when every device in the list has the same
        /// value for that field, and they are read only in EditDevices mode.
        /// </summary>
        private bool _devicesPortEditEnabled = false;
        private bool _devicesUsernameEditEnabled = false;
        private bool _devicesPasswordEditEnabled = false;
        private bool _devicesForcedOfflineEditEnabled = false;
        private bool _devicesDriverNameEditEnabled = false;

        /// <summary>
        /// Working copy that the Details dialog edits; when it is null the Details button is
        /// disabled.
        /// </summary>
        private Driver.Details _driverDetailsEditCopy = null;

        public AddDeviceExForm()
        {
            InitializeComponent();
        }

        public EditModes EditMode
        {
            get
            {
                return _editMode;
            }
            set
            {
                _editMode = value;
            }
        }

        /// <summary>
        /// Reports whether OK committed at least one field; the flags start false and Load clears
        /// them again, so this stays false until okButton_Click stores something.
        /// </summary>
        public bool IsChanged()
        {
            return IsAddressChanged() || IsHttpPortChanged() || IsDeviceNameChanged() || IsUsernameChanged() || IsPasswordChanged() || IsForcedOfflineChanged() || IsDriverNameChanged() || IsDriverDetailsChanged();
        }

        public bool IsAddressChanged()
        {
            return _addressChanged;
        }

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
            }
        }

        public string Network
        {
            get
            {
                return _network;
            }
            set
            {
                _network = value;
            }
        }

        public bool IsHttpPortChanged()
        {
            return _portChanged;
        }

        /// <summary>
        /// No range check here; only okButton_Click limits typed input to 0 through 65535.
        /// </summary>
        public int HttpPort
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
            }
        }
        public bool IsDeviceNameChanged()
        {
            return _nameChanged;
        }

        public string DeviceName
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public bool IsUsernameChanged()
        {
            return _usernameChanged;
        }

        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
            }
        }

        public bool IsPasswordChanged()
        {
            return _passwordChanged;
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        public bool IsForcedOfflineChanged()
        {
            return _forcedOfflineChanged;
        }

        public bool ForcedOffline
        {
            get
            {
                return _forcedOffline;
            }
            set
            {
                _forcedOffline = value;
            }
        }

        public bool IsDriverNameChanged()
        {
            return _driverNameChanged;
        }

        public string DriverName
        {
            get
            {
                // Example: a stored "AutoDetect" reads as "", and the field's initial "" also
                // reads as "".
                return _driverName == AutoDetectDriverName ? "" : _driverName;
            }
            set
            {
                // Null or "" is stored as "AutoDetect", so the combo lookup in Load falls back to
                // item 0.
                _driverName = string.IsNullOrEmpty(value) ? AutoDetectDriverName : value;
            }
        }

        public bool IsDriverDetailsChanged()
        {
            return _driverDetailsChanged;
        }

        public Driver.Details DriverDetails
        {
            get
            {
                return _driverDetails;
            }
            set
            {
                // Cloning keeps the caller's object apart from the form's edits; a Clone result
                // that is not a Driver.Details becomes null through the as cast.
                _driverDetails = value != null ? (value.Clone() as Driver.Details) : null;
            }
        }

        public List<Device> Devices
        {
            get
            {
                return _devices;
            }
            set
            {
                _devices = value;

                _devicesPortEditEnabled = false;
                _devicesUsernameEditEnabled = false;
                _devicesPasswordEditEnabled = false;
                _devicesForcedOfflineEditEnabled = false;
                _devicesDriverNameEditEnabled = false;

                // The first device supplies the shown values through the public setters, so its
                // driver name is normalized and its details are cloned. Each field then stays
                // editable only if every later device matches it, e.g. ports 80, 80, 8080 turn
                // port editing off.
                if (_devices != null && _devices.Count > 0)
                {
                    HttpPort = _devices[0].Port;
                    Username = _devices[0].Username;
                    Password = _devices[0].Password;
                    ForcedOffline = _devices[0].ForcedOffline;
                    DriverName = _devices[0].DriverName;
                    DriverDetails = _devices[0].DriverDetails;

                    _devicesPortEditEnabled = true;
                    _devicesUsernameEditEnabled = true;
                    _devicesPasswordEditEnabled = true;
                    _devicesForcedOfflineEditEnabled = true;
                    _devicesDriverNameEditEnabled = true;

                    for (int i = 1; i < _devices.Count; i++)
                    {
                        if (_devicesPortEditEnabled && _devices[i].Port != _port)
                            _devicesPortEditEnabled = false;
                        if (_devicesUsernameEditEnabled && _devices[i].Username != _username)
                            _devicesUsernameEditEnabled = false;
                        if (_devicesPasswordEditEnabled && _devices[i].Password != _password)
                            _devicesPasswordEditEnabled = false;
                        if (_devicesForcedOfflineEditEnabled && _devices[i].ForcedOffline != _forcedOffline)
                            _devicesForcedOfflineEditEnabled = false;
                        // Compares through the DriverName getter, which maps the stored
                        // "AutoDetect" back to "", so later devices with an empty driver name
                        // still match a first device with an empty one.
                        if (_devicesDriverNameEditEnabled && _devices[i].DriverName != DriverName)
                            _devicesDriverNameEditEnabled = false;
                    }
                }
            }
        }

        private void AddDeviceExForm_Load(object sender, EventArgs e)
        {
            // Item 0 is always the auto-detect entry and only enabled drivers follow, so
            // SelectedDriverName treats any index below 1 as no driver.
            comboBoxDriver.Items.Clear();
            comboBoxDriver.Items.Add(AutoDetectDriverName);
            foreach (string driverName in Driver.Manager.DriverNames)
            {
                if (Driver.Manager.IsDriverEnabled(driverName))
                    comboBoxDriver.Items.Add(driverName);
            }

            // Setup form
            this.Text = _editMode == EditModes.AddDevice ? "Add device" : (_editMode == EditModes.EditDevice ? string.Format("Edit device {0}", _address) : (_editMode == EditModes.EditDevices ? "Edit selected devices" : this.Text));

            // Changing addressTextBox.Text raises TextChanged, which in AddDevice mode fills the
            // network line; _addressChanged is cleared afterwards.
            switch (_editMode)
            {
                case EditModes.AddDevice:
                    addressTextBox.Enabled = true;
                    addressTextBox.ReadOnly = false;
                    addressTextBox.BackColor = System.Drawing.SystemColors.Window;
                    addressTextBox.Text = _address;
                    break;
                case EditModes.EditDevice:
                    addressTextBox.Enabled = true;
                    addressTextBox.ReadOnly = true;
                    addressTextBox.BackColor = System.Drawing.SystemColors.Control;
                    addressTextBox.Text = _address;
                    textBoxNetwork.Text = _network;
                    break;
                case EditModes.EditDevices:
                    addressTextBox.BackColor = System.Drawing.SystemColors.Window;
                    addressTextBox.Enabled = false;
                    addressTextBox.Text = CantEditText;
                    break;
            }
            _addressChanged = false;

            // Each field follows one pattern: enable it per mode, show the stored value or
            // CantEditText, then clear the flag. A disabled field's text can differ from the
            // stored value, but its Is...EditChanged stays false because that also requires the
            // field to be enabled.
            httpPortTextBox.Enabled = IsPortEditEnabled();
            httpPortTextBox.Text = httpPortTextBox.Enabled ? _port.ToString() : CantEditText;
            _portChanged = false;

            nameTextBox.Enabled = IsNameEditEnabled();
            nameTextBox.Text = nameTextBox.Enabled ? _name : CantEditText;
            _nameChanged = false;

            usernameTextBox.Enabled = IsUsernameEditEnabled();
            usernameTextBox.Text = usernameTextBox.Enabled ? _username : CantEditText;
            _usernameChanged = false;

            passwordTextBox.Enabled = IsPasswordEditEnabled();
            passwordTextBox.Text = passwordTextBox.Enabled ? _password : CantEditText;
            _passwordChanged = false;

            checkBoxForcedOffline.Enabled = IsForcedOfflineEditEnabled();
            // A disabled checkbox is shown cleared whatever the devices hold.
            checkBoxForcedOffline.Checked = checkBoxForcedOffline.Enabled ? _forcedOffline : false;
            _forcedOfflineChanged = false;

            // Enabled must be set before SelectedDriverName, whose setter clears the selection
            // when the combo is disabled. A stored "AutoDetect" is not matched from index 1 on and
            // so falls back to item 0, as does a driver name that is not listed.
            comboBoxDriver.Enabled = IsDriverNameEditEnabled();
            SelectedDriverName = _driverName;
            _driverNameChanged = false;

            // The Details dialog works on this separate copy, made after the selection above so
            // the device's own details, if it has any, replace the defaults its
            // SelectedIndexChanged put there. IsDriverDetailsEditChanged compares it with
            // _driverDetails to decide whether anything was edited.
            if (_driverDetails != null)
                _driverDetailsEditCopy = _driverDetails.Clone() as Driver.Details;

            buttonDriverDetails.Enabled = IsDriverDetailsEditEnabled();
            _driverDetailsChanged = false;

            // Focus goes to the first enabled control in tab order; the Shown handler then sets
            // focus again by mode.
            Control cFocus = null;
            if (addressTextBox.Enabled) cFocus = addressTextBox;
            else if (httpPortTextBox.Enabled) cFocus = httpPortTextBox;
            else if (nameTextBox.Enabled) cFocus = nameTextBox;
            else if (usernameTextBox.Enabled) cFocus = usernameTextBox;
            else if (passwordTextBox.Enabled) cFocus = passwordTextBox;
            else if (checkBoxForcedOffline.Enabled) cFocus = checkBoxForcedOffline;
            else if (comboBoxDriver.Enabled) cFocus = comboBoxDriver;
            else if (buttonDriverDetails.Enabled) cFocus = buttonDriverDetails;
            if (cFocus != null) cFocus.Focus();

            // Runs after every flag is cleared, so OK starts disabled unless a control already
            // differs, e.g. when the stored details are null but the selected driver supplies
            // defaults, or the stored driver is not in the list.
            UpdateControls();
        }

        /// <summary>
        /// Sets focus by mode once the form is visible: the address when adding, otherwise the port
        /// box.
        /// </summary>
        private void AddDeviceExForm_Shown(object sender, EventArgs e)
        {
            switch (_editMode)
            {
                case EditModes.AddDevice:
                    addressTextBox.Focus();
                    break;
                case EditModes.EditDevice:
                    httpPortTextBox.Focus();
                    break;
                case EditModes.EditDevices:
                    httpPortTextBox.Focus();
                    break;
            }
        }

        private void AddDeviceExForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void AddDeviceExForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Only in AddDevice mode does the typed address drive the network line: a parsable IP
        /// address is looked up among the local adapters' networks, anything else is reported as
        /// invalid. The stored address is not touched until OK.
        /// </summary>
        private void addressTextBox_TextChanged(object sender, EventArgs e)
        {
            if (_editMode == EditModes.AddDevice)
            {
                IPAddress address;
                if (IPAddress.TryParse(addressTextBox.Text, out address))
                {
                    // A null result is reported as no local interface network fitting the address;
                    // otherwise the network's text form follows "via".
                    NetUtils.Network network = NetUtils.Network.Adapters.FindNetworkByHostAddress(address, null);
                    if (network != null)
                        textBoxNetwork.Text = string.Format("via {0}", network);
                    else
                        textBoxNetwork.Text = "does not fit in any local network interface";
                }
                else
                {
                    textBoxNetwork.Text = "not a valid IP address";
                }
            }
            UpdateControls();
        }

        /// <summary>
        /// The text and check handlers only refresh OK and Details; the typed values are read again
        /// on OK.
        /// </summary>
        private void httpPortTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void usernameTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void checkBoxForcedOffline_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void comboBoxDriver_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This runs on every selection change, including the one SelectedDriverName makes
            // during Load, after which Load puts the device's own details back. Otherwise the
            // edit copy then holds the selected driver's defaults, or null for auto-detect.
            _driverDetailsEditCopy = GetSelectedDriverDefaultDetails();
            UpdateControls();
        }

        /// <summary>
        /// The Details dialog gets the selected driver's name and the edit copy object; after it
        /// closes, UpdateControls compares that copy with the stored details again, so edits made
        /// to the copy can enable OK. Disposal errors are ignored.
        /// </summary>
        private void buttonDriverDetails_Click(object sender, EventArgs e)
        {
            if (_driverDetailsEditCopy != null)
            {
                FormDriverDetails formDriverDetails = new FormDriverDetails(SelectedDriverName, _driverDetailsEditCopy);
                formDriverDetails.ShowDialog();
                try { formDriverDetails.Dispose(); }
                catch (Exception) {}
                UpdateControls();
            }
        }

        /// <summary>
        /// Checks fields in this order and stops at the first invalid one, leaving the dialog open.
        /// Fields accepted before that point are already stored with their flags set, so on a retry
        /// they no longer count as edited.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (IsAddressEditChanged())
            {
                IPAddress ipAddress;
                if (IPAddress.TryParse(addressTextBox.Text, out ipAddress))
                {
                    _address = addressTextBox.Text;
                    _addressChanged = true;
                }
                else
                {
                    MessageBox.Show("Please enter a valid IP address", "Input error",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
                    return;
                }
            }

            // The comparison is textual, so "080" against a stored 80 counts as an edit and is
            // stored as 80; "70000" or "-1" is rejected.
            if (IsPortEditChanged())
            {
                int port;
                if (int.TryParse(httpPortTextBox.Text, out port) && port >= 0 && port <= 65535)
                {
                    _port = port;
                    _portChanged = true;
                }
                else
                {
                    MessageBox.Show("Please enter a valid HTTP port number", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }

            // Only reachable in AddDevice and EditDevice modes; an empty name is refused.
            if (IsNameEditChanged())
            {
                if (!string.IsNullOrEmpty(nameTextBox.Text))
                {
                    _name = nameTextBox.Text;
                    _nameChanged = true;
                }
                else
                {
                    MessageBox.Show("Please enter a valid name, cannot be empty", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }

            // Stored without checks, before the password check below reads _username.
            if (IsUsernameEditChanged())
            {
                _username = usernameTextBox.Text;
                _usernameChanged = true;
            }

            if (IsPasswordEditChanged())
            {
                _password = passwordTextBox.Text;
                _passwordChanged = true;

                // Runs only when the password was edited and checks the username as stored by now;
                // e.g. username "" with password "x" is refused, though the password is already
                // stored with its flag set.
                if (string.IsNullOrEmpty(_username) && !string.IsNullOrEmpty(_password))
                {
                    MessageBox.Show("Please enter a valid username, cannot be empty if you specify the password", "Input error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }

            if (IsForcedOfflineEditChanged())
            {
                _forcedOffline = checkBoxForcedOffline.Checked;
                _forcedOfflineChanged = true;
            }

            if (IsDriverNameEditChanged())
            {
                // Stores "" for auto-detect rather than "AutoDetect"; the DriverName getter
                // returns "" for both.
                _driverName = SelectedDriverName;
                _driverNameChanged = true;
            }

            if (IsDriverDetailsEditChanged())
            {
                // Takes the edit copy object itself, not a clone, so the committed details and the
                // copy are the same object from here on.
                _driverDetails = _driverDetailsEditCopy;
                _driverDetailsChanged = true;
            }

            // Setting DialogResult on a modal form closes it; the caller then reads the properties
            // and flags.
            DialogResult = DialogResult.OK;
        }

        private void UpdateControls()
        {
            // OK is enabled only while some editable field differs from its stored value. The
            // Details button does not wait for OK, so the details alone can be edited.
            okButton.Enabled = IsEditChanged();
            buttonDriverDetails.Enabled = IsDriverDetailsEditEnabled();
        }

        /// <summary>
        /// Matches IsChanged field for field but compares live control values with the stored ones
        /// instead of reading committed flags.
        /// </summary>
        private bool IsEditChanged()
        {
            return IsAddressEditChanged() || IsPortEditChanged() || IsNameEditChanged() || IsUsernameEditChanged() || IsPasswordEditChanged() || IsForcedOfflineEditChanged() || IsDriverNameEditChanged() || IsDriverDetailsEditChanged();
        }

        /// <summary>
        /// Each ...EditEnabled says whether the mode lets a field be edited, and the matching
        /// ...EditChanged adds that the control differs from the stored value.
        /// </summary>
        private bool IsAddressEditEnabled()
        {
            return _editMode == EditModes.AddDevice;
        }

        private bool IsAddressEditChanged()
        {
            return IsAddressEditEnabled() && addressTextBox.Text != _address;
        }

        private bool IsPortEditEnabled()
        {
            // && binds tighter than ||, so the devices flag only matters in EditDevices mode.
            return (_editMode == EditModes.AddDevice || _editMode == EditModes.EditDevice || _editMode == EditModes.EditDevices && _devicesPortEditEnabled);
        }

        private bool IsPortEditChanged()
        {
            return IsPortEditEnabled() && httpPortTextBox.Text != _port.ToString();
        }

        private bool IsNameEditEnabled()
        {
            return (_editMode == EditModes.AddDevice || _editMode == EditModes.EditDevice);
        }

        private bool IsNameEditChanged()
        {
            return IsNameEditEnabled() && nameTextBox.Text != _name;
        }

        private bool IsUsernameEditEnabled()
        {
            return (_editMode == EditModes.AddDevice || _editMode == EditModes.EditDevice || _editMode == EditModes.EditDevices && _devicesUsernameEditEnabled);
        }

        private bool IsUsernameEditChanged()
        {
            return IsUsernameEditEnabled() && usernameTextBox.Text != _username;
        }

        private bool IsPasswordEditEnabled()
        {
            return (_editMode == EditModes.AddDevice || _editMode == EditModes.EditDevice || _editMode == EditModes.EditDevices && _devicesPasswordEditEnabled);
        }

        private bool IsPasswordEditChanged()
        {
            return IsPasswordEditEnabled() && passwordTextBox.Text != _password;
        }

        private bool IsForcedOfflineEditEnabled()
        {
            return (_editMode == EditModes.AddDevice || _editMode == EditModes.EditDevice || _editMode == EditModes.EditDevices && _devicesForcedOfflineEditEnabled);
        }
        
        private bool IsForcedOfflineEditChanged()
        {
            return IsForcedOfflineEditEnabled() && checkBoxForcedOffline.Checked != _forcedOffline;
        }

        private bool IsDriverNameEditEnabled()
        {
            return (_editMode == EditModes.AddDevice || _editMode == EditModes.EditDevice || _editMode == EditModes.EditDevices && _devicesDriverNameEditEnabled);
        }

        private bool IsDriverNameEditChanged()
        {
            // SelectedDriverName gives "" for auto-detect and DriverName maps a stored
            // "AutoDetect" to "", so auto-detect compares equal to a stored empty name.
            return IsDriverNameEditEnabled() && SelectedDriverName != DriverName;
        }

        private bool IsDriverDetailsEditEnabled()
        {
            // Details are editable only when the driver name is and an edit copy exists, that is,
            // the device has details or the selected driver has defaults.
            return IsDriverNameEditEnabled() && _driverDetailsEditCopy != null;
        }

        private bool IsDriverDetailsEditChanged()
        {
            // With no stored details, any edit copy counts as a change; otherwise Details.Equals
            // decides, including when the copy became null after choosing auto-detect.
            if (_driverDetails != null)
                return !_driverDetails.Equals(_driverDetailsEditCopy);
            else
                return _driverDetailsEditCopy != null;
        }

        /// <summary>
        /// Getter: a disabled combo reports the stored name unchanged; item 0 (auto-detect) or no
        /// selection gives "".
        /// </summary>
        private string SelectedDriverName
        {
            get
            {
                if (!comboBoxDriver.Enabled)
                    return _driverName;
                if (comboBoxDriver.SelectedIndex < 1)
                    return "";
                return comboBoxDriver.SelectedItem as string;
            }
            set
            {
                // Setter: a disabled combo gets no selection; null or empty selects item 0;
                // otherwise the first matching item from index 1 on is selected, else item 0.
                if (!comboBoxDriver.Enabled)
                {
                    try { comboBoxDriver.SelectedIndex = -1; } catch (Exception) {}
                    return;
                }
                if (string.IsNullOrEmpty(value))
                {
                    try { comboBoxDriver.SelectedIndex = 0; } catch (Exception) {}
                    return;
                }
                for (int index = 1; index < comboBoxDriver.Items.Count; index++)
                {
                    if ((comboBoxDriver.Items[index] as string) == value)
                    {
                        comboBoxDriver.SelectedIndex = index;
                        return;
                    }
                }
                try { comboBoxDriver.SelectedIndex = 0; } catch (Exception) {}
            }
        }

        /// <summary>
        /// False for auto-detect or an empty name without asking the driver manager.
        /// </summary>
        private bool HasSelectedDriverDetails()
        {
            bool has = false;
            string driverName = SelectedDriverName;
            if (!string.IsNullOrEmpty(driverName))
                has = Driver.Manager.HasDriverDetails(driverName);
            return has;
        }

        /// <summary>
        /// Null for auto-detect; otherwise the driver manager's default details for the selected
        /// name, which become the new edit copy on each selection change.
        /// </summary>
        private Driver.Details GetSelectedDriverDefaultDetails()
        {
            Driver.Details details = null;
            string driverName = SelectedDriverName;
            if (!string.IsNullOrEmpty(driverName))
                details = Driver.Manager.GetDefaultDriverDetails(driverName);
            return details;
        }
    }
}
