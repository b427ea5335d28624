/*
 * Presents an options dialog with General, Login, Network, Drivers and Filter tabs that edits
 * application settings. On Load each tab is filled from Program.Options and from the driver,
 * detector, network and filter managers. Credentials and filter addresses are edited in working
 * lists held in fields, while network, driver and detector choices are held in small item objects
 * stored in checked list boxes. Pressing OK runs Apply, which pushes all five tabs back, flushes
 * Program.Options.Settings and offers a restart when any tab reports one is needed. Event handlers
 * keep button enabled states in step with the current selection through UpdateControls and per-tab
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

using static Obnenex.SystemLog;

using MxSocket;

using NetUtils;

namespace GARTETRO
{
    /// <summary>
    /// Modal dialog; the caller reads DialogResult, which is set to OK only by the OK button after
    /// Apply, and to Cancel by the Cancel and Defaults buttons.
    /// </summary>
    public class OptionsForm : Form
    {
        /// <summary>
        /// Working list of credentials edited by the Login tab; it is created in
        /// GetCredentialsListFromOptions during Load and must exist before
        /// WriteCredentialsListToForm or any Add/Edit/Remove handler touches it.
        /// </summary>
        private CredentialsList _credentialsList;

        #region Constructor, destructor

        public OptionsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases the designer component container (only when disposing from code, not from the
        /// finalizer) before letting the base Form dispose its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        #region Form event handlers

        private void OptionsForm_Load(object sender, EventArgs e)
        {
            // The order matters: the credentials list must be read from options before it is
            // written to the list view. UpdateControls runs last so enabled states reflect the
            // loaded values rather than designer defaults.
            RefreshGeneralTab();
            GetCredentialsListFromOptions();
            WriteCredentialsListToForm();
            RefreshNetworksTab();
            RefreshDriversTab();
            RefreshFilterTab();
            UpdateControls();
        }
        #endregion

        #region Bottom panel buttons

        private void buttonDefaults_Click(object sender, EventArgs e)
        {
            // Confirmation comes first so that Cancel leaves both the dialog and the stored
            // settings untouched.
            if (MessageBox.Show("This will revert back to the default settings, then restart the application\nPress OK to continue.", "Reset defaults", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                // The dialog result is set to Cancel before restarting so whoever opened the
                // dialog does not treat this as an accepted change set.
                DialogResult = DialogResult.Cancel;
                // Passing true selects the restart that reverts to default settings, unlike the
                // plain restart offered by Apply.
                Program.Restart(true);
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Assigning DialogResult closes the modal dialog; if Apply ever returned false the
            // dialog would stay open.
            if (Apply())
                DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Applies changes and offers to restart the application when that is needed; always returns true.
        /// </summary>
        /// <returns></returns>
        private bool Apply()
        {
            // Each tab is applied in its own if statement, so every tab is written back even after
            // an earlier one has already asked for a restart.
            bool restartNeeded = false;

            if (ApplyGeneralTab())
                restartNeeded = true;
            if (ApplyCredentials())
                restartNeeded = true;
            if (ApplyNetworks())
                restartNeeded = true;
            if (ApplyDrivers())
                restartNeeded = true;
            if (ApplyFilters())
                restartNeeded = true;

            // Flush runs after all tabs have written their values, so driver, detector and filter
            // backups into Settings are persisted together with the general options.
            Program.Options.Settings.Flush();

            if (restartNeeded)
            {
                // Application.ProductName comes from the assembly attributes, so the caption and
                // message follow the product name without hard-coding it.
                string caption = string.Format("Restart {0}", Application.ProductName);
                
                if (MessageBox.Show(string.Format("Restarting the application is required to properly apply the changed options.\nPress OK to restart {0}, or Cancel to postpone the changes.", Application.ProductName),
                    caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    // Cancel here keeps the new settings stored but defers the restart; the
                    // changes that need a restart take effect at the next start.
                    Program.Restart(false);
                }
            }

            return true;
        }
        #endregion

        #region Update controls

        /// <summary>
        /// Central refresh for enabled states, called from selection and radio button handlers. It
        /// is cheap and idempotent, so calling it more often than needed is harmless.
        /// </summary>
        private void UpdateControls()
        {
            UpdateGeneralTabControls();

            Credentials selectedCredentials = GetSelectedCredentials();
            // Edit and Remove stay disabled with no selection and when the selected row holds the
            // built-in default credentials, which EditCredentials and RemoveCredentials also
            // refuse.
            buttonEditCredentials.Enabled = buttonRemoveCredentials.Enabled = selectedCredentials != null && !selectedCredentials.Has("Admin", "1234");

            UpdateSelectedNetworksChecklist();
            UpdateFilterTabControls();
        }
        #endregion

        #region General tab

        void RefreshGeneralTab()
        {
            checkBoxShowThirdPartyDevices.Checked = Program.Options.ShowThirdPartyDevices;
            checkBoxShowSerialNumber.Checked = Program.Options.SerialNumberColumnVisible;
            checkBoxShowVersionNumberColumn.Checked = Program.Options.ShowFirmwareVersionColumn;
            checkBoxShowSubnetMaskColumn.Checked = Program.Options.ShowSubnetMaskColumn;
            checkBoxShowDefaultGatewayColumn.Checked = Program.Options.ShowDefaultGatewayColumn;
            checkBoxShowProductTypeColumn.Checked = Program.Options.ProductTypeColumnVisible;

            // The two radio buttons share a group box, so checking one unchecks the other, and
            // each change raises CheckedChanged, which re-runs UpdateControls.
            if (Program.Options.UseExternalBrowserApplication)
                radioButtonExternalBrowserApplication.Checked = true;
            else
                radioButtonDefaultBrowser.Checked = true;
            textBoxBrowserApplication.Text = Program.Options.ExternalBrowserApplicationFilename;

            // The combo is cleared before filling so repeated refreshes do not duplicate entries,
            // and it is filled in the same order as Options.SystemLogLevels, which ApplyGeneralTab
            // relies on when mapping the selected index back.
            comboBoxSystemLogLevel.Items.Clear();
            foreach (LogLevels logLevel in Options.SystemLogLevels)
                comboBoxSystemLogLevel.Items.Add(logLevel);
            // If the stored level is not among the listed items, no item is selected and the index
            // stays -1.
            comboBoxSystemLogLevel.SelectedItem = Program.Options.SystemLogLevel;
            textBoxSystemLogMaxLines.Text = Program.Options.SystemLogMaxLineCount.ToString();
            checkBoxEnableSyslogServer.Checked = Program.Options.EnableSyslogServer;
            textBoxSyslogServerPort.Text = Program.Options.SyslogServerPort.ToString();
            checkBoxAutoDetectionEnabledAfterStartup.Checked = Program.Options.AutoDetectionEnabledAfterStartup;
            checkBoxReopenLastDocument.Checked = Program.Options.ReopenLastUsedDocument;
            checkBoxAutoDetectionEnabledAfterFileOpen.Checked = Program.Options.AutoDetectionEnabledAfterFileOpened;
            checkBoxDocumentModifiedOnAutoDetection.Checked = Program.Options.DocumentModifiedOnAutoDetection;
        }

        bool ApplyGeneralTab()
        {
            // Collected restart flag returned to Apply; true means a change in this tab only takes
            // effect after a restart.
            bool restartNeeded = false;

            bool showDriverNameInStatusChanged = false;

            Program.Options.ShowThirdPartyDevices = checkBoxShowThirdPartyDevices.Checked;
            Program.Options.SerialNumberColumnVisible = checkBoxShowSerialNumber.Checked;

            Device.ShowDriverNameInStatus = Program.Options.ShowDriverNameInStatus;

            Program.Options.ShowFirmwareVersionColumn = checkBoxShowVersionNumberColumn.Checked;

            Program.Options.ShowSubnetMaskColumn = checkBoxShowSubnetMaskColumn.Checked;
            Program.Options.ShowDefaultGatewayColumn = checkBoxShowDefaultGatewayColumn.Checked;
            Program.Options.ProductTypeColumnVisible = checkBoxShowProductTypeColumn.Checked;

            Program.Options.UseExternalBrowserApplication = radioButtonExternalBrowserApplication.Checked;
            Program.Options.ExternalBrowserApplicationFilename = textBoxBrowserApplication.Text;

            // This depends on the combo being filled from Options.SystemLogLevels in the same
            // order (see RefreshGeneralTab).
            // With no item selected (index -1) the stored level is kept.
            if (comboBoxSystemLogLevel.SelectedIndex >= 0)
                Program.Options.SystemLogLevel = Options.SystemLogLevels[comboBoxSystemLogLevel.SelectedIndex];

            // Starts from the stored value so that text that cannot be parsed as an integer, such
            // as an empty box, leaves the setting unchanged.
            int systemLogMaxLines = Program.Options.SystemLogMaxLineCount;
            // Values below -1 are clamped up to -1, so "-5" is stored as -1 while "0" and "500"
            // are stored as typed; int.Parse throws on text like "abc" or on numbers beyond Int32
            // range, which the empty catch turns into keeping the previous value.
            try { systemLogMaxLines = Math.Max(int.Parse(textBoxSystemLogMaxLines.Text), -1); }
            catch { }
            Program.Options.SystemLogMaxLineCount = systemLogMaxLines;

            Program.Options.EnableSyslogServer = checkBoxEnableSyslogServer.Checked;

            // The port is clamped into 1..65535, so "0" becomes 1 and "70000" becomes 65535; text
            // that fails to parse throws before the assignment, so the stored port is left as it
            // was.
            try { Program.Options.SyslogServerPort = Math.Min(Math.Max(int.Parse(textBoxSyslogServerPort.Text), 1), 65535); }
            catch { }

            Program.Options.AutoDetectionEnabledAfterStartup = checkBoxAutoDetectionEnabledAfterStartup.Checked;
            Program.Options.ReopenLastUsedDocument = checkBoxReopenLastDocument.Checked;
            Program.Options.AutoDetectionEnabledAfterFileOpened = checkBoxAutoDetectionEnabledAfterFileOpen.Checked;
            Program.Options.DocumentModifiedOnAutoDetection = checkBoxDocumentModifiedOnAutoDetection.Checked;

            if (showDriverNameInStatusChanged)
                restartNeeded = true;

            return restartNeeded;
        }

        private void radioButtonDefaultBrowser_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void radioButtonExternalBrowserApplication_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void buttonBrowseForBrowserApplication_Click(object sender, EventArgs e)
        {
            BrowseForBrowserApplication();
        }

        void BrowseForBrowserApplication()
        {
            // Seeding FileName with the current text makes the dialog open on the previously
            // chosen executable; Cancel leaves the text box unchanged.
            openFileDialogBrowserApplication.FileName = textBoxBrowserApplication.Text;
            if (openFileDialogBrowserApplication.ShowDialog() == DialogResult.OK)
                textBoxBrowserApplication.Text = openFileDialogBrowserApplication.FileName;
        }

        private void textBoxSystemLogMaxLines_TextChanged(object sender, EventArgs e)
        {
            UpdateGeneralTabControls();
        }

        private void checkBoxEnableSyslogServer_CheckedChanged(object sender, EventArgs e)
        {
            UpdateGeneralTabControls();
        }

        /// <summary>
        /// Only the file path controls and the syslog port box depend on other controls; the
        /// max-lines box stays enabled at all times.
        /// </summary>
        void UpdateGeneralTabControls()
        {
            textBoxBrowserApplication.Enabled = radioButtonExternalBrowserApplication.Checked;
            buttonBrowseForBrowserApplication.Enabled = radioButtonExternalBrowserApplication.Checked;
            textBoxSyslogServerPort.Enabled = checkBoxEnableSyslogServer.Checked;
        }
        #endregion

        #region Credentials

        private bool ApplyCredentials()
        {
            bool changed = false;
            
            int itemCountBeforeChange = 0;
            
            // The list is rebuilt from the list view rows, which are the form's visible state,
            // then copied into Program.Options.
            GetCredentialsListFromForm();
            WriteCredentialsListToOptions();

            if (itemCountBeforeChange != 0)
                changed = true;

            return changed;
        }

        private void listViewCredentials_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void buttonAddCredentials_Click(object sender, EventArgs e)
        {
            AddCredentials();
        }

        private void buttonEditCredentials_Click(object sender, EventArgs e)
        {
            EditCredentials();
        }

        private void buttonRemoveCredentials_Click(object sender, EventArgs e)
        {
            RemoveCredentials();
        }

        private void AddCredentials()
        {
            // The add dialog starts with empty username and password; using disposes it whether or
            // not it was accepted.
            using (FormCredentials formCredentialsDetails = new FormCredentials(FormCredentials.Modes.Add, "", ""))
            {
                if (formCredentialsDetails.ShowDialog() == DialogResult.OK)
                {
                    // Duplicates are detected on the username and password pair, so the same
                    // username with a different password is added as a separate row.
                    if (!_credentialsList.Has(formCredentialsDetails.Username, formCredentialsDetails.Password))
                    {
                        _credentialsList.Add(new Credentials(formCredentialsDetails.Username, formCredentialsDetails.Password));
                        // The whole list view is rebuilt from _credentialsList after each change,
                        // so row order always matches the working list.
                        WriteCredentialsListToForm();
                        SelectCredentials(formCredentialsDetails.Username, formCredentialsDetails.Password);
                    }
                    else
                    {
                        // On a duplicate the existing row is selected so the user can see which
                        // entry already matches.
                        SelectCredentials(formCredentialsDetails.Username, formCredentialsDetails.Password);
                        MessageBox.Show(
                            string.Format("The credentials you entered ( {0} / {1} ) are already present in the list.", formCredentialsDetails.Username, formCredentialsDetails.Password),
                            formCredentialsDetails.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
        }

        private void EditCredentials()
        {
            Credentials selectedCredentials = GetSelectedCredentials();
            if (selectedCredentials != null)
            {
                // The edit dialog is shown before the default-credentials check, so that entry can
                // be opened but its changes are always discarded with a message.
                using (FormCredentials formCredentialsDetails = new FormCredentials(FormCredentials.Modes.Edit, selectedCredentials.Username, selectedCredentials.Password))
                {
                    if (formCredentialsDetails.ShowDialog() == DialogResult.OK)
                    {
                        if (selectedCredentials.Username == "Admin" && selectedCredentials.Password == "1234")
                        {
                            MessageBox.Show("You cannot edit the Admin user", "Edit credentials", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        else if (formCredentialsDetails.Username != selectedCredentials.Username || formCredentialsDetails.Password != selectedCredentials.Password)
                        {
                            if (!_credentialsList.Has(formCredentialsDetails.Username, formCredentialsDetails.Password))
                            {
                                // An edit is done as remove then add, so the edited entry moves to
                                // the end of the working list rather than keeping its position.
                                _credentialsList.Remove(selectedCredentials.Username, selectedCredentials.Password);
                                _credentialsList.Add(new Credentials(formCredentialsDetails.Username, formCredentialsDetails.Password));
                                WriteCredentialsListToForm();
                                SelectCredentials(formCredentialsDetails.Username, formCredentialsDetails.Password);
                            }
                            else
                            {
                                // A change that collides with another existing pair is rejected
                                // and the original entry is kept unchanged.
                                MessageBox.Show(
                                    string.Format("The credentials you entered ( {0} / {1} ) are already present in the list.", formCredentialsDetails.Username, formCredentialsDetails.Password),
                                    formCredentialsDetails.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                    }
                }
            }
        }

        private void RemoveCredentials()
        {
            Credentials selectedCredentials = GetSelectedCredentials();
            if (selectedCredentials != null)
            {
                // The default credentials cannot be removed; EnsureDefaultCredentialsAvailable
                // would also put them back when the list is next rebuilt.
                if (selectedCredentials.Username == "Admin" && selectedCredentials.Password == "1234")
                {
                    MessageBox.Show("You cannot remove the Admin user", "Remove credentials", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                else if (MessageBox.Show(
                    string.Format("Remove credentials {0} / {1} ?", selectedCredentials.Username, selectedCredentials.Password),
                    "Remove credentials",
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Question) == DialogResult.OK)
                {
                    _credentialsList.Remove(selectedCredentials.Username, selectedCredentials.Password);
                    WriteCredentialsListToForm();
                    // Rebuilding the list view drops the selection, so UpdateControls is called to
                    // disable Edit and Remove again.
                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// Builds a new Credentials from the first two sub-item texts of the selected row rather
        /// than returning an object from _credentialsList; callers compare by value through Has and
        /// Remove.
        /// </summary>
        private Credentials GetSelectedCredentials()
        {
            ListViewItem listViewItem = GetSelectedListViewCredentialsItem();
            if (listViewItem == null)
                return null;
            return new Credentials(listViewItem.SubItems[0].Text, listViewItem.SubItems[1].Text);
        }

        private void SelectCredentials(string username, string password)
        {
            // BeginUpdate suspends repainting while the selection is reset, avoiding flicker on
            // long lists until EndUpdate.
            listViewCredentials.BeginUpdate();

            // Un-select all items
            foreach (ListViewItem listViewItem in listViewCredentials.Items)
                listViewItem.Selected = false;
            
            // Select the desired item
            foreach (ListViewItem listViewItem in listViewCredentials.Items)
            {
                // Only the first row matching both username and password is selected; with no
                // match nothing stays selected.
                if (listViewItem.SubItems[0].Text == username && listViewItem.SubItems[1].Text == password)
                {
                    listViewItem.Selected = true;
                    break;
                }
            }

            listViewCredentials.EndUpdate();
            // Focus returns to the list so the highlighted selection is visible after a dialog
            // closes.
            listViewCredentials.Focus();

            UpdateControls();
        }

        private ListViewItem GetSelectedListViewCredentialsItem()
        {
            // The list view has MultiSelect off, so at most one item is selected and the loop
            // returns on its first pass or falls through to null.
            foreach (ListViewItem listViewItem in listViewCredentials.SelectedItems)
                return listViewItem;
            return null;
        }

        private void GetCredentialsListFromOptions()
        {
            // The form edits the result of Clone rather than Program.Options.CredentialsList
            // itself, so Cancel leaves the stored list as it was; the as cast yields null if Clone
            // returns another type.
            _credentialsList = Program.Options.CredentialsList.Clone() as CredentialsList;
            EnsureDefaultCredentialsAvailable();
        }

        private void WriteCredentialsListToOptions()
        {
            // A further Clone is assigned, so later edits to _credentialsList in this form are not
            // shared with the object stored in options.
            Program.Options.CredentialsList = _credentialsList.Clone() as CredentialsList;
        }

        private void GetCredentialsListFromForm()
        {
            // The working list is replaced wholesale by the rows currently in the list view, then
            // the default entry is restored at position 0.
            _credentialsList.Clear();
            foreach (ListViewItem listViewItem in listViewCredentials.Items)
                _credentialsList.Add(new Credentials(listViewItem.SubItems[0].Text, listViewItem.SubItems[1].Text));
            EnsureDefaultCredentialsAvailable();
        }

        private void WriteCredentialsListToForm()
        {
            listViewCredentials.Items.Clear();
            foreach (Credentials loginCredentials in _credentialsList)
                listViewCredentials.Items.Add(new ListViewItem(new string[] {loginCredentials.Username, loginCredentials.Password}));
        }
        
        /// <summary>
        /// Ensure Admin/1234 is in the list (but not more than once), and that it's in the top most position.
        /// </summary>
        private void EnsureDefaultCredentialsAvailable()
        {
            // Removing before inserting keeps the default entry at index 0 whether or not it was
            // present, so the list view always shows it first.
            _credentialsList.Remove("Admin", "1234");
            _credentialsList.Insert(0, new Credentials("Admin", "1234"));
        }
        #endregion

        #region Networks tab

        private void RefreshNetworksTab()
        {
            // The checklist is filled before the radio button is set, because setting it raises
            // CheckedChanged, which enables or disables the checklist.
            RefreshSelectedNetworksChecklist();
            // When UseSelectedNetworks is false, the all-networks radio button stays checked as
            // set in the designer.
            radioButtonUseSelectedNetworks.Checked = Program.Options.UseSelectedNetworks;
        }

        bool ApplyNetworks()
        {
            bool restartNeeded = false;
            bool allNetworksEnabledStateChanged = false;
            
            if (radioButtonUseAllNetworks.Checked)
            {
                Program.Options.UseSelectedNetworks = false;
                // EnableAllNetworks reports whether any network's state changed; only a change
                // requests a restart.
                if (Network.Adapters.EnableAllNetworks(true))
                    allNetworksEnabledStateChanged = true;
            }
            else
            {
                Program.Options.UseSelectedNetworks = true;

                // Apply checked list box
                foreach (CheckedListBoxSelectedNetworksItem checkedListBoxItem in checkedListBoxSelectedNetworks.Items)
                    if (checkedListBoxItem.Apply())
                        allNetworksEnabledStateChanged = true;
            }

            if (allNetworksEnabledStateChanged)
                restartNeeded = true;

            return restartNeeded;
        }

        private void RefreshSelectedNetworksChecklist()
        {
            checkedListBoxSelectedNetworks.Items.Clear();

            // Only networks whose IsUsable returns true are listed, and each starts checked
            // according to its current Enabled state.
            foreach (Network network in Network.Adapters.Networks)
            {
                if (network.IsUsable())
                {
                    checkedListBoxSelectedNetworks.Items.Add(new CheckedListBoxSelectedNetworksItem(network), network.Enabled);
                }
            }
        }

        private void radioButtonUseAllNetworks_CheckedChanged(object sender, EventArgs e)
        {
            UseAllNetworks();
        }

        private void radioButtonUseSelectedNetworks_CheckedChanged(object sender, EventArgs e)
        {
            UseSelectedNetworks();
        }

        void UseAllNetworks()
        {
            UpdateSelectedNetworksChecklist();
        }

        void UseSelectedNetworks()
        {
            UpdateSelectedNetworksChecklist();
        }

        /// <summary>
        /// The checklist can be edited only while "use selected networks" is chosen; its items keep
        /// their checks when disabled.
        /// </summary>
        void UpdateSelectedNetworksChecklist()
        {
            checkedListBoxSelectedNetworks.Enabled = radioButtonUseSelectedNetworks.Checked;
        }

        /// <summary>
        /// ItemCheck fires before the check state changes, so e.NewValue is the state being set; it
        /// is copied into the item for Apply to use later, without touching the network yet.
        /// </summary>
        private void checkedListBoxSelectedNetworks_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            bool enabled = e.NewValue == CheckState.Checked;
            CheckedListBoxSelectedNetworksItem listBoxItem = checkedListBoxSelectedNetworks.Items[e.Index] as CheckedListBoxSelectedNetworksItem;
            if (listBoxItem != null)
                listBoxItem.Enabled = enabled;
        }
        #endregion

        #region Drivers tab

        private void RefreshDriversTab()
        {
            RefreshSelectedDriversChecklist();
            RefreshSelectedDetectorsChecklist();
        }

        bool ApplyDrivers()
        {
            bool restartNeeded = false;
            bool driversEnableStateChanged = false;

            // Drivers are applied first and backed up to Settings only when at least one driver's
            // state changed.
            foreach (CheckedListBoxSelectedDriversItem checkedListBoxItem in checkedListBoxSelectedDrivers.Items)
                if (checkedListBoxItem.Apply())
                    driversEnableStateChanged = true;
            // BackupToSettings writes into Program.Options.Settings, which Apply flushes after all
            // tabs are done.
            if (driversEnableStateChanged)
                Driver.Manager.BackupToSettings(Program.Options.Settings);

            bool detectorsEnableStateChanged = false;
            foreach (CheckedListBoxSelectedDetectorsItem checkedListBoxItem in checkedListBoxDetectors.Items)
                if (checkedListBoxItem.Apply())
                    detectorsEnableStateChanged = true;
            if (detectorsEnableStateChanged)
                DeviceDetector.Manager.BackupToSettings(Program.Options.Settings);

            if (driversEnableStateChanged || detectorsEnableStateChanged)
                restartNeeded = true;

            return restartNeeded;
        }

        private void RefreshSelectedDriversChecklist()
        {
            checkedListBoxSelectedDrivers.Items.Clear();

            // Each driver is added with its current enabled state both as the item's pending value
            // and as the initial check mark.
            foreach (string driverName in Driver.Manager.DriverNames)
            {
                bool enabled = Driver.Manager.IsDriverEnabled(driverName);
                checkedListBoxSelectedDrivers.Items.Add(new CheckedListBoxSelectedDriversItem(driverName, enabled), enabled);
            }
        }

        private void checkedListBoxSelectedDrivers_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            bool enabled = e.NewValue == CheckState.Checked;
            CheckedListBoxSelectedDriversItem listBoxItem = checkedListBoxSelectedDrivers.Items[e.Index] as CheckedListBoxSelectedDriversItem;
            // The item setter can refuse a change, so after assigning, e.NewValue is overwritten
            // with the item's actual state; for a driver the item keeps enabled, a click on it
            // leaves the box checked.
            if (listBoxItem != null && listBoxItem.Enabled != enabled)
            {
                listBoxItem.Enabled = enabled;
                e.NewValue = listBoxItem.Enabled ? CheckState.Checked : CheckState.Unchecked;
            }
        }

        private void RefreshSelectedDetectorsChecklist()
        {
            checkedListBoxDetectors.Items.Clear();

            // Detectors are listed in the order DetectorNames returns, each checked according to
            // its current enabled state.
            foreach (string name in DeviceDetector.Manager.DetectorNames)
            {
                bool enabled = DeviceDetector.Manager.IsDetectorEnabled(name);
                checkedListBoxDetectors.Items.Add(new CheckedListBoxSelectedDetectorsItem(name, enabled), enabled);
            }
        }

        private void checkedListBoxDetectors_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            bool enabled = e.NewValue == CheckState.Checked;
            CheckedListBoxSelectedDetectorsItem listBoxItem = checkedListBoxDetectors.Items[e.Index] as CheckedListBoxSelectedDetectorsItem;
            if (listBoxItem != null)
                listBoxItem.Enabled = enabled;
        }
        #endregion

        #region Filter tab
        /// <summary>
        /// Working copies of the manager's filters; edits here stay local until ApplyFilters
        /// assigns them back.
        /// </summary>
        private Filter _blacklist = new Filter();
        private Filter _whitelist = new Filter();

        private void RefreshFilterTab()
        {
            // Assign copies the manager's addresses into the working copies, so every Load starts
            // from the stored filters.
            _blacklist.Assign(Filter.Manager.Blacklist);
            _whitelist.Assign(Filter.Manager.Whitelist);
            RefreshBlacklistListBox();
            RefreshWhitelistListBox();
        }

        private void RefreshBlacklistListBox()
        {
            listBoxBlacklist.Items.Clear();
            // The list box holds IPAddress objects directly and displays them through their
            // ToString text.
            foreach (IPAddress ipAddress in _blacklist)
                listBoxBlacklist.Items.Add(ipAddress);
        }

        private void SelectBlacklistItem(IPAddress ipAddress)
        {
            SelectFilterListBoxItem(listBoxBlacklist, ipAddress);
        }

        private IPAddress GetSelectedBlacklistItem()
        {
            return GetSelectedFilterListBoxItem(listBoxBlacklist);
        }

        private void RefreshWhitelistListBox()
        {
            listBoxWhitelist.Items.Clear();
            foreach (IPAddress ipAddress in _whitelist)
                listBoxWhitelist.Items.Add(ipAddress);
        }

        private void SelectWhitelistItem(IPAddress ipAddress)
        {
            SelectFilterListBoxItem(listBoxWhitelist, ipAddress);
        }

        private IPAddress GetSelectedWhitelistItem()
        {
            return GetSelectedFilterListBoxItem(listBoxWhitelist);
        }

        private void SelectFilterListBoxItem(ListBox listBox, IPAddress ipAddress)
        {
            int listBoxItemCount = listBox.Items.Count;
            // Linear scan using CompareIPAddresses, where 0 means equal; the first equal entry is
            // selected and the scan stops.
            for (int i = 0; i < listBoxItemCount; i++)
            {
                if (Obnenex.IPUtils.CompareIPAddresses(listBox.Items[i] as IPAddress, ipAddress) == 0)
                {
                    listBox.SelectedIndex = i;
                    UpdateFilterTabControls();
                    return;
                }
            }

            // Button states are refreshed even when no entry matched, so Edit and Remove reflect
            // the current selection.
            UpdateFilterTabControls();
        }

        private IPAddress GetSelectedFilterListBoxItem(ListBox listBox)
        {
            int selectedIndex = listBox.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, which is reported as null to the Edit
            // and Remove handlers.
            if (selectedIndex < 0)
                return null;

            return listBox.Items[selectedIndex] as IPAddress;
        }

        bool ApplyFilters()
        {
            bool restartNeeded = false;
            bool filterStateChanged = false;

            // Assign returns true when the manager's list was altered, so an unchanged list does
            // not trigger a backup.
            if (Filter.Manager.Blacklist.Assign(_blacklist))
                filterStateChanged = true;
            if (Filter.Manager.Whitelist.Assign(_whitelist))
                filterStateChanged = true;

            if (filterStateChanged)
            {
                Filter.Manager.BackupToSettings(Program.Options.Settings);

                // Devices already in the document are removed when they no longer pass the
                // filters; if RemoveDisallowedDevices returns false a restart is requested
                // instead.
                if (!Program.MainForm.Document.RemoveDisallowedDevices())
                    restartNeeded = true;
            }

            return restartNeeded;
        }

        private void UpdateFilterTabControls()
        {
            // Add is always available; Edit and Remove need a selection, and Clear needs at least
            // one entry.
            buttonBlacklistAdd.Enabled = true;
            buttonBlacklistEdit.Enabled = listBoxBlacklist.SelectedIndex >= 0;
            buttonBlacklistRemove.Enabled = listBoxBlacklist.SelectedIndex >= 0;
            buttonBlacklistClear.Enabled = listBoxBlacklist.Items.Count > 0;

            buttonWhitelistAdd.Enabled = true;
            buttonWhitelistEdit.Enabled = listBoxWhitelist.SelectedIndex >= 0;
            buttonWhitelistRemove.Enabled = listBoxWhitelist.SelectedIndex >= 0;
            buttonWhitelistClear.Enabled = listBoxWhitelist.Items.Count > 0;
        }

        #region Blacklist
        private void buttonBlacklistAdd_Click(object sender, EventArgs e)
        {
            // The null argument opens the item dialog with no starting address, unlike the edit
            // handler which passes the selected one.
            using (FormFilterItem formItemEdit = new FormFilterItem("Add blacklist item", null))
            {
                if (formItemEdit.ShowDialog(this) == DialogResult.OK)
                {
                    IPAddress ipAddress = formItemEdit.IPAddress;

                    _blacklist.Add(ipAddress);
                    // Sorting after each add keeps the list ordered, so the new entry is then
                    // located by value rather than by position.
                    _blacklist.Sort();
                    RefreshBlacklistListBox();
                    SelectBlacklistItem(ipAddress);
                }
            }
        }

        private void buttonBlacklistEdit_Click(object sender, EventArgs e)
        {
            IPAddress ipAddress = GetSelectedBlacklistItem();
            if (ipAddress == null)
                return;

            using (FormFilterItem formItemEdit = new FormFilterItem("Edit blacklist item", ipAddress))
            {
                if (formItemEdit.ShowDialog(this) == DialogResult.OK)
                {
                    IPAddress ipAddressNew = formItemEdit.IPAddress;

                    // An edit is done as remove then add, so the new address takes its sorted
                    // place instead of the old position.
                    _blacklist.Remove(ipAddress);
                    _blacklist.Add(ipAddressNew);
                    _blacklist.Sort();
                    RefreshBlacklistListBox();
                    SelectBlacklistItem(ipAddressNew);
                }
            }
        }

        private void buttonBlacklistRemove_Click(object sender, EventArgs e)
        {
            IPAddress ipAddress = GetSelectedBlacklistItem();
            if (ipAddress == null)
                return;

            // No selection is restored after removal; clearing and refilling the list box resets
            // its selection.
            _blacklist.Remove(ipAddress);
            RefreshBlacklistListBox();
        }

        private void listBoxBlacklist_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFilterTabControls();
        }
        #endregion

        #region Whitelist
        private void buttonWhitelistAdd_Click(object sender, EventArgs e)
        {
            using (FormFilterItem formItemEdit = new FormFilterItem("Add whitelist item", null))
            {
                if (formItemEdit.ShowDialog(this) == DialogResult.OK)
                {
                    IPAddress ipAddress = formItemEdit.IPAddress;

                    // Same sequence as the blacklist: add, sort, refill the list box, then select
                    // the new address by value.
                    _whitelist.Add(ipAddress);
                    _whitelist.Sort();
                    RefreshWhitelistListBox();
                    SelectWhitelistItem(ipAddress);
                }
            }
        }

        private void buttonWhitelistEdit_Click(object sender, EventArgs e)
        {
            IPAddress ipAddress = GetSelectedWhitelistItem();
            if (ipAddress == null)
                return;

            using (FormFilterItem formItemEdit = new FormFilterItem("Edit whitelist item", ipAddress))
            {
                if (formItemEdit.ShowDialog(this) == DialogResult.OK)
                {
                    IPAddress ipAddressNew = formItemEdit.IPAddress;

                    // The old address is removed before the new one is added, so editing an entry
                    // to the same address still leaves it in the list.
                    _whitelist.Remove(ipAddress);
                    _whitelist.Add(ipAddressNew);
                    _whitelist.Sort();
                    RefreshWhitelistListBox();
                    SelectWhitelistItem(ipAddressNew);
                }
            }
        }

        private void buttonWhitelistRemove_Click(object sender, EventArgs e)
        {
            IPAddress ipAddress = GetSelectedWhitelistItem();
            if (ipAddress == null)
                return;

            _whitelist.Remove(ipAddress);
            RefreshWhitelistListBox();
        }

        private void listBoxWhitelist_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFilterTabControls();
        }
        #endregion

        private void buttonBlacklistClear_Click(object sender, EventArgs e)
        {
            // Clearing only empties the working copy; the manager's whitelist and blacklist change
            // only when OK runs ApplyFilters.
            if (MessageBox.Show("Clear the blacklist?", "Clear blacklist", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                _blacklist.Clear();
                RefreshBlacklistListBox();
            }
        }

        private void buttonWhitelistClear_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Clear the whitelist?", "Clear whitelist", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                _whitelist.Clear();
                RefreshWhitelistListBox();
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Container for non-control components; Dispose releases it when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private OpenFileDialog openFileDialogPtzControlApplication;
        private OpenFileDialog openFileDialogBrowserApplication;
        private OpenFileDialog openFileDialogViewerApplication;
        private Panel panelBottom;
        private Button buttonCancel;
        private Button buttonOk;
        private Panel panelClient;
        private TabControl tabControl1;
        private TabPage tabPageGeneral;
        private TabPage tabPageLogin;
        private GroupBox groupBox4;
        private CheckBox checkBoxDocumentModifiedOnAutoDetection;
        private GroupBox groupBox3;
        private CheckBox checkBoxAutoDetectionEnabledAfterFileOpen;
        private CheckBox checkBoxAutoDetectionEnabledAfterStartup;
        private CheckBox checkBoxReopenLastDocument;
        private GroupBox groupBox2;
        private ComboBox comboBoxSystemLogLevel;
        private Label label1;
        private GroupBox groupBox1;
        private Button buttonBrowseForBrowserApplication;
        private TextBox textBoxBrowserApplication;
        private RadioButton radioButtonExternalBrowserApplication;
        private RadioButton radioButtonDefaultBrowser;
        private GroupBox groupBoxNonObnenexDevices;
        private CheckBox checkBoxShowProductTypeColumn;
        private CheckBox checkBoxShowDefaultGatewayColumn;
        private CheckBox checkBoxShowSubnetMaskColumn;
        private CheckBox checkBoxShowVersionNumberColumn;
        private CheckBox checkBoxShowSerialNumber;
        private CheckBox checkBoxShowThirdPartyDevices;
        private Panel panelCredentials;
        private Panel panel3;
        private ListView listViewCredentials;
        private Panel panel2;
        private Button buttonRemoveCredentials;
        private Button buttonEditCredentials;
        private Button buttonAddCredentials;
        private Panel panel1;
        private Label label2;
        private ColumnHeader columnHeaderUsername;
        private ColumnHeader columnHeaderPassword;
        private TabPage tabPageNetwork;
        private CheckedListBox checkedListBoxSelectedNetworks;
        private RadioButton radioButtonUseSelectedNetworks;
        private RadioButton radioButtonUseAllNetworks;
        private TabPage tabPageDrivers;
        private CheckedListBox checkedListBoxSelectedDrivers;
        private Label label4;
        private CheckedListBox checkedListBoxDetectors;
        private Label label3;
        private Button buttonDefaults;
        private TabPage tabPageFilter;
        private Panel panelFilterWhitelist;
        private Panel panel8;
        private ListBox listBoxWhitelist;
        private Panel panel9;
        private Button buttonWhitelistRemove;
        private Button buttonWhitelistEdit;
        private Button buttonWhitelistAdd;
        private Panel panel10;
        private TextBox textBoxLabelFilterWhitelist;
        private Splitter splitterFilter;
        private Panel panelFilterBlacklist;
        private Panel panel5;
        private ListBox listBoxBlacklist;
        private Panel panel6;
        private Button buttonBlacklistRemove;
        private Button buttonBlacklistEdit;
        private Button buttonBlacklistAdd;
        private Panel panel7;
        private TextBox textBox1;
        private Button buttonWhitelistClear;
        private Button buttonBlacklistClear;
        private TextBox textBoxSystemLogMaxLines;
        private Label label5;
        private TextBox textBoxSyslogServerPort;
        private Label label6;
        private CheckBox checkBoxEnableSyslogServer;

        /// <summary>
        /// Creates every control, sets layout and text, and subscribes the handlers above;
        /// SuspendLayout and ResumeLayout bracket the work so layout runs once at the end. The Load
        /// handler subscribed near the end is what fills the tabs from settings.
        /// </summary>
        private void InitializeComponent()
        {
            this.openFileDialogPtzControlApplication = new OpenFileDialog();
            this.openFileDialogBrowserApplication = new OpenFileDialog();
            this.openFileDialogViewerApplication = new OpenFileDialog();
            this.panelBottom = new Panel();
            this.buttonDefaults = new Button();
            this.buttonCancel = new Button();
            this.buttonOk = new Button();
            this.panelClient = new Panel();
            this.tabControl1 = new TabControl();
            this.tabPageGeneral = new TabPage();
            this.groupBox4 = new GroupBox();
            this.checkBoxDocumentModifiedOnAutoDetection = new CheckBox();
            this.groupBox3 = new GroupBox();
            this.checkBoxAutoDetectionEnabledAfterFileOpen = new CheckBox();
            this.checkBoxAutoDetectionEnabledAfterStartup = new CheckBox();
            this.checkBoxReopenLastDocument = new CheckBox();
            this.groupBox2 = new GroupBox();
            this.textBoxSyslogServerPort = new TextBox();
            this.label6 = new Label();
            this.checkBoxEnableSyslogServer = new CheckBox();
            this.textBoxSystemLogMaxLines = new TextBox();
            this.label5 = new Label();
            this.comboBoxSystemLogLevel = new ComboBox();
            this.label1 = new Label();
            this.groupBox1 = new GroupBox();
            this.buttonBrowseForBrowserApplication = new Button();
            this.textBoxBrowserApplication = new TextBox();
            this.radioButtonExternalBrowserApplication = new RadioButton();
            this.radioButtonDefaultBrowser = new RadioButton();
            this.groupBoxNonObnenexDevices = new GroupBox();
            this.checkBoxShowProductTypeColumn = new CheckBox();
            this.checkBoxShowDefaultGatewayColumn = new CheckBox();
            this.checkBoxShowSubnetMaskColumn = new CheckBox();
            this.checkBoxShowVersionNumberColumn = new CheckBox();
            this.checkBoxShowSerialNumber = new CheckBox();
            this.checkBoxShowThirdPartyDevices = new CheckBox();
            this.tabPageLogin = new TabPage();
            this.panelCredentials = new Panel();
            this.panel3 = new Panel();
            this.listViewCredentials = new ListView();
            this.columnHeaderUsername = new ColumnHeader();
            this.columnHeaderPassword = new ColumnHeader();
            this.panel2 = new Panel();
            this.buttonRemoveCredentials = new Button();
            this.buttonEditCredentials = new Button();
            this.buttonAddCredentials = new Button();
            this.panel1 = new Panel();
            this.label2 = new Label();
            this.tabPageNetwork = new TabPage();
            this.checkedListBoxSelectedNetworks = new CheckedListBox();
            this.radioButtonUseSelectedNetworks = new RadioButton();
            this.radioButtonUseAllNetworks = new RadioButton();
            this.tabPageDrivers = new TabPage();
            this.label4 = new Label();
            this.checkedListBoxDetectors = new CheckedListBox();
            this.label3 = new Label();
            this.checkedListBoxSelectedDrivers = new CheckedListBox();
            this.tabPageFilter = new TabPage();
            this.panelFilterWhitelist = new Panel();
            this.panel8 = new Panel();
            this.listBoxWhitelist = new ListBox();
            this.panel9 = new Panel();
            this.buttonWhitelistClear = new Button();
            this.buttonWhitelistRemove = new Button();
            this.buttonWhitelistEdit = new Button();
            this.buttonWhitelistAdd = new Button();
            this.panel10 = new Panel();
            this.textBoxLabelFilterWhitelist = new TextBox();
            this.splitterFilter = new Splitter();
            this.panelFilterBlacklist = new Panel();
            this.panel5 = new Panel();
            this.listBoxBlacklist = new ListBox();
            this.panel6 = new Panel();
            this.buttonBlacklistClear = new Button();
            this.buttonBlacklistRemove = new Button();
            this.buttonBlacklistEdit = new Button();
            this.buttonBlacklistAdd = new Button();
            this.panel7 = new Panel();
            this.textBox1 = new TextBox();
            this.panelBottom.SuspendLayout();
            this.panelClient.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBoxNonObnenexDevices.SuspendLayout();
            this.tabPageLogin.SuspendLayout();
            this.panelCredentials.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPageNetwork.SuspendLayout();
            this.tabPageDrivers.SuspendLayout();
            this.tabPageFilter.SuspendLayout();
            this.panelFilterWhitelist.SuspendLayout();
            this.panel8.SuspendLayout();
            this.panel9.SuspendLayout();
            this.panel10.SuspendLayout();
            this.panelFilterBlacklist.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel7.SuspendLayout();
            this.SuspendLayout();

            this.openFileDialogPtzControlApplication.FileName = "PtzTest.exe";
            this.openFileDialogPtzControlApplication.Filter = "Executables (*.exe)|*.exe";
            this.openFileDialogPtzControlApplication.Title = "Select PTZ Control application";

            this.openFileDialogBrowserApplication.FileName = "iexplore.exe";
            this.openFileDialogBrowserApplication.Filter = "Executables (*.exe)|*.exe";
            this.openFileDialogBrowserApplication.Title = "Select browser application";

            this.openFileDialogViewerApplication.FileName = "RtspViewer.exe";
            this.openFileDialogViewerApplication.Filter = "Executables (*.exe)|*.exe";
            this.openFileDialogViewerApplication.Title = "Select viewer application";

            this.panelBottom.Controls.Add(this.buttonDefaults);
            this.panelBottom.Controls.Add(this.buttonCancel);
            this.panelBottom.Controls.Add(this.buttonOk);
            this.panelBottom.Dock = DockStyle.Bottom;
            this.panelBottom.Location = new Point(0, 512);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new Size(443, 53);
            this.panelBottom.TabIndex = 103;

            this.buttonDefaults.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonDefaults.DialogResult = DialogResult.Cancel;
            this.buttonDefaults.Location = new Point(12, 11);
            this.buttonDefaults.Name = "buttonDefaults";
            this.buttonDefaults.Size = new Size(75, 23);
            this.buttonDefaults.TabIndex = 10101;
            this.buttonDefaults.Text = "Defaults...";
            this.buttonDefaults.UseVisualStyleBackColor = true;
            this.buttonDefaults.Click += new EventHandler(this.buttonDefaults_Click);

            this.buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(356, 11);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 10112;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;

            this.buttonOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonOk.Location = new Point(274, 11);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 10111;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);

            this.panelClient.Controls.Add(this.tabControl1);
            this.panelClient.Dock = DockStyle.Fill;
            this.panelClient.Location = new Point(0, 0);
            this.panelClient.Name = "panelClient";
            this.panelClient.Padding = new Padding(8);
            this.panelClient.Size = new Size(443, 512);
            this.panelClient.TabIndex = 104;

            this.tabControl1.Controls.Add(this.tabPageGeneral);
            this.tabControl1.Controls.Add(this.tabPageLogin);
            this.tabControl1.Controls.Add(this.tabPageNetwork);
            this.tabControl1.Controls.Add(this.tabPageDrivers);
            this.tabControl1.Controls.Add(this.tabPageFilter);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Location = new Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(427, 496);
            this.tabControl1.TabIndex = 0;

            this.tabPageGeneral.BackColor = SystemColors.Control;
            this.tabPageGeneral.Controls.Add(this.groupBox4);
            this.tabPageGeneral.Controls.Add(this.groupBox3);
            this.tabPageGeneral.Controls.Add(this.groupBox2);
            this.tabPageGeneral.Controls.Add(this.groupBox1);
            this.tabPageGeneral.Controls.Add(this.groupBoxNonObnenexDevices);
            this.tabPageGeneral.Location = new Point(4, 22);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Padding = new Padding(3);
            this.tabPageGeneral.Size = new Size(419, 470);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "General";

            this.groupBox4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox4.Controls.Add(this.checkBoxDocumentModifiedOnAutoDetection);
            this.groupBox4.Location = new Point(6, 414);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new Size(405, 45);
            this.groupBox4.TabIndex = 12;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Document";

            this.checkBoxDocumentModifiedOnAutoDetection.AutoSize = true;
            this.checkBoxDocumentModifiedOnAutoDetection.Location = new Point(6, 19);
            this.checkBoxDocumentModifiedOnAutoDetection.Name = "checkBoxDocumentModifiedOnAutoDetection";
            this.checkBoxDocumentModifiedOnAutoDetection.Size = new Size(279, 17);
            this.checkBoxDocumentModifiedOnAutoDetection.TabIndex = 141;
            this.checkBoxDocumentModifiedOnAutoDetection.Text = "Set document Modified flag on auto detected devices";
            this.checkBoxDocumentModifiedOnAutoDetection.UseVisualStyleBackColor = true;

            this.groupBox3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox3.Controls.Add(this.checkBoxAutoDetectionEnabledAfterFileOpen);
            this.groupBox3.Controls.Add(this.checkBoxAutoDetectionEnabledAfterStartup);
            this.groupBox3.Controls.Add(this.checkBoxReopenLastDocument);
            this.groupBox3.Location = new Point(6, 310);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(405, 98);
            this.groupBox3.TabIndex = 11;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Startup";

            this.checkBoxAutoDetectionEnabledAfterFileOpen.AutoSize = true;
            this.checkBoxAutoDetectionEnabledAfterFileOpen.Location = new Point(6, 66);
            this.checkBoxAutoDetectionEnabledAfterFileOpen.Name = "checkBoxAutoDetectionEnabledAfterFileOpen";
            this.checkBoxAutoDetectionEnabledAfterFileOpen.Size = new Size(214, 17);
            this.checkBoxAutoDetectionEnabledAfterFileOpen.TabIndex = 133;
            this.checkBoxAutoDetectionEnabledAfterFileOpen.Text = "Enable auto detection after File Opened";
            this.checkBoxAutoDetectionEnabledAfterFileOpen.UseVisualStyleBackColor = true;

            this.checkBoxAutoDetectionEnabledAfterStartup.AutoSize = true;
            this.checkBoxAutoDetectionEnabledAfterStartup.Location = new Point(6, 19);
            this.checkBoxAutoDetectionEnabledAfterStartup.Name = "checkBoxAutoDetectionEnabledAfterStartup";
            this.checkBoxAutoDetectionEnabledAfterStartup.Size = new Size(231, 17);
            this.checkBoxAutoDetectionEnabledAfterStartup.TabIndex = 131;
            this.checkBoxAutoDetectionEnabledAfterStartup.Text = "Enable auto detection at application startup";
            this.checkBoxAutoDetectionEnabledAfterStartup.UseVisualStyleBackColor = true;

            this.checkBoxReopenLastDocument.AutoSize = true;
            this.checkBoxReopenLastDocument.Location = new Point(6, 42);
            this.checkBoxReopenLastDocument.Name = "checkBoxReopenLastDocument";
            this.checkBoxReopenLastDocument.Size = new Size(133, 17);
            this.checkBoxReopenLastDocument.TabIndex = 132;
            this.checkBoxReopenLastDocument.Text = "Reopen last document";
            this.checkBoxReopenLastDocument.UseVisualStyleBackColor = true;

            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.textBoxSyslogServerPort);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.checkBoxEnableSyslogServer);
            this.groupBox2.Controls.Add(this.textBoxSystemLogMaxLines);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.comboBoxSystemLogLevel);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Location = new Point(6, 213);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(405, 91);
            this.groupBox2.TabIndex = 10;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "System logging";

            this.textBoxSyslogServerPort.Location = new Point(252, 56);
            this.textBoxSyslogServerPort.Name = "textBoxSyslogServerPort";
            this.textBoxSyslogServerPort.Size = new Size(72, 20);
            this.textBoxSyslogServerPort.TabIndex = 124;

            this.label6.AutoSize = true;
            this.label6.Location = new Point(195, 59);
            this.label6.Name = "label6";
            this.label6.Size = new Size(26, 13);
            this.label6.TabIndex = 25;
            this.label6.Text = "Port";

            this.checkBoxEnableSyslogServer.AutoSize = true;
            this.checkBoxEnableSyslogServer.Location = new Point(6, 58);
            this.checkBoxEnableSyslogServer.Name = "checkBoxEnableSyslogServer";
            this.checkBoxEnableSyslogServer.Size = new Size(123, 17);
            this.checkBoxEnableSyslogServer.TabIndex = 123;
            this.checkBoxEnableSyslogServer.Text = "Enable syslog server";
            this.checkBoxEnableSyslogServer.UseVisualStyleBackColor = true;
            this.checkBoxEnableSyslogServer.CheckedChanged += new EventHandler(this.checkBoxEnableSyslogServer_CheckedChanged);

            this.textBoxSystemLogMaxLines.Location = new Point(252, 19);
            this.textBoxSystemLogMaxLines.Name = "textBoxSystemLogMaxLines";
            this.textBoxSystemLogMaxLines.Size = new Size(72, 20);
            this.textBoxSystemLogMaxLines.TabIndex = 122;
            this.textBoxSystemLogMaxLines.TextChanged += new EventHandler(this.textBoxSystemLogMaxLines_TextChanged);

            this.label5.AutoSize = true;
            this.label5.Location = new Point(195, 22);
            this.label5.Name = "label5";
            this.label5.Size = new Size(51, 13);
            this.label5.TabIndex = 22;
            this.label5.Text = "Max lines";

            this.comboBoxSystemLogLevel.FormattingEnabled = true;
            this.comboBoxSystemLogLevel.Location = new Point(45, 19);
            this.comboBoxSystemLogLevel.Name = "comboBoxSystemLogLevel";
            this.comboBoxSystemLogLevel.Size = new Size(121, 21);
            this.comboBoxSystemLogLevel.TabIndex = 121;

            this.label1.AutoSize = true;
            this.label1.Location = new Point(6, 22);
            this.label1.Name = "label1";
            this.label1.Size = new Size(33, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Level";

            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.buttonBrowseForBrowserApplication);
            this.groupBox1.Controls.Add(this.textBoxBrowserApplication);
            this.groupBox1.Controls.Add(this.radioButtonExternalBrowserApplication);
            this.groupBox1.Controls.Add(this.radioButtonDefaultBrowser);
            this.groupBox1.Location = new Point(5, 107);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(405, 99);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Browser";

            this.buttonBrowseForBrowserApplication.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonBrowseForBrowserApplication.Enabled = false;
            this.buttonBrowseForBrowserApplication.Location = new Point(321, 62);
            this.buttonBrowseForBrowserApplication.Name = "buttonBrowseForBrowserApplication";
            this.buttonBrowseForBrowserApplication.Size = new Size(75, 23);
            this.buttonBrowseForBrowserApplication.TabIndex = 114;
            this.buttonBrowseForBrowserApplication.Text = "Browse...";
            this.buttonBrowseForBrowserApplication.UseVisualStyleBackColor = true;
            this.buttonBrowseForBrowserApplication.Click += new EventHandler(this.buttonBrowseForBrowserApplication_Click);

            this.textBoxBrowserApplication.Enabled = false;
            this.textBoxBrowserApplication.Location = new Point(6, 65);
            this.textBoxBrowserApplication.Name = "textBoxBrowserApplication";
            this.textBoxBrowserApplication.Size = new Size(133, 20);
            this.textBoxBrowserApplication.TabIndex = 113;

            this.radioButtonExternalBrowserApplication.AutoSize = true;
            this.radioButtonExternalBrowserApplication.Location = new Point(6, 42);
            this.radioButtonExternalBrowserApplication.Name = "radioButtonExternalBrowserApplication";
            this.radioButtonExternalBrowserApplication.Size = new Size(117, 17);
            this.radioButtonExternalBrowserApplication.TabIndex = 112;
            this.radioButtonExternalBrowserApplication.Text = "External application";
            this.radioButtonExternalBrowserApplication.UseVisualStyleBackColor = true;
            this.radioButtonExternalBrowserApplication.CheckedChanged += new EventHandler(this.radioButtonExternalBrowserApplication_CheckedChanged);

            this.radioButtonDefaultBrowser.AutoSize = true;
            this.radioButtonDefaultBrowser.Checked = true;
            this.radioButtonDefaultBrowser.Location = new Point(6, 19);
            this.radioButtonDefaultBrowser.Name = "radioButtonDefaultBrowser";
            this.radioButtonDefaultBrowser.Size = new Size(99, 17);
            this.radioButtonDefaultBrowser.TabIndex = 111;
            this.radioButtonDefaultBrowser.TabStop = true;
            this.radioButtonDefaultBrowser.Text = "Default browser";
            this.radioButtonDefaultBrowser.UseVisualStyleBackColor = true;
            this.radioButtonDefaultBrowser.CheckedChanged += new EventHandler(this.radioButtonDefaultBrowser_CheckedChanged);

            this.groupBoxNonObnenexDevices.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBoxNonObnenexDevices.Controls.Add(this.checkBoxShowProductTypeColumn);
            this.groupBoxNonObnenexDevices.Controls.Add(this.checkBoxShowDefaultGatewayColumn);
            this.groupBoxNonObnenexDevices.Controls.Add(this.checkBoxShowSubnetMaskColumn);
            this.groupBoxNonObnenexDevices.Controls.Add(this.checkBoxShowVersionNumberColumn);
            this.groupBoxNonObnenexDevices.Controls.Add(this.checkBoxShowSerialNumber);
            this.groupBoxNonObnenexDevices.Controls.Add(this.checkBoxShowThirdPartyDevices);
            this.groupBoxNonObnenexDevices.Location = new Point(6, 6);
            this.groupBoxNonObnenexDevices.Name = "groupBoxNonObnenexDevices";
            this.groupBoxNonObnenexDevices.Size = new Size(405, 95);
            this.groupBoxNonObnenexDevices.TabIndex = 8;
            this.groupBoxNonObnenexDevices.TabStop = false;
            this.groupBoxNonObnenexDevices.Text = "Device list";

            this.checkBoxShowProductTypeColumn.AutoSize = true;
            this.checkBoxShowProductTypeColumn.Location = new Point(198, 64);
            this.checkBoxShowProductTypeColumn.Name = "checkBoxShowProductTypeColumn";
            this.checkBoxShowProductTypeColumn.Size = new Size(152, 17);
            this.checkBoxShowProductTypeColumn.TabIndex = 106;
            this.checkBoxShowProductTypeColumn.Text = "Show product type column";
            this.checkBoxShowProductTypeColumn.UseVisualStyleBackColor = true;

            this.checkBoxShowDefaultGatewayColumn.AutoSize = true;
            this.checkBoxShowDefaultGatewayColumn.Location = new Point(6, 63);
            this.checkBoxShowDefaultGatewayColumn.Name = "checkBoxShowDefaultGatewayColumn";
            this.checkBoxShowDefaultGatewayColumn.Size = new Size(168, 17);
            this.checkBoxShowDefaultGatewayColumn.TabIndex = 105;
            this.checkBoxShowDefaultGatewayColumn.Text = "Show default gateway column";
            this.checkBoxShowDefaultGatewayColumn.UseVisualStyleBackColor = true;

            this.checkBoxShowSubnetMaskColumn.AutoSize = true;
            this.checkBoxShowSubnetMaskColumn.Location = new Point(6, 41);
            this.checkBoxShowSubnetMaskColumn.Name = "checkBoxShowSubnetMaskColumn";
            this.checkBoxShowSubnetMaskColumn.Size = new Size(153, 17);
            this.checkBoxShowSubnetMaskColumn.TabIndex = 103;
            this.checkBoxShowSubnetMaskColumn.Text = "Show subnet mask column";
            this.checkBoxShowSubnetMaskColumn.UseVisualStyleBackColor = true;

            this.checkBoxShowVersionNumberColumn.AutoSize = true;
            this.checkBoxShowVersionNumberColumn.Location = new Point(198, 41);
            this.checkBoxShowVersionNumberColumn.Name = "checkBoxShowVersionNumberColumn";
            this.checkBoxShowVersionNumberColumn.Size = new Size(169, 17);
            this.checkBoxShowVersionNumberColumn.TabIndex = 104;
            this.checkBoxShowVersionNumberColumn.Text = "Show firmware version column";
            this.checkBoxShowVersionNumberColumn.UseVisualStyleBackColor = true;

            this.checkBoxShowSerialNumber.AutoSize = true;
            this.checkBoxShowSerialNumber.Location = new Point(198, 19);
            this.checkBoxShowSerialNumber.Name = "checkBoxShowSerialNumber";
            this.checkBoxShowSerialNumber.Size = new Size(155, 17);
            this.checkBoxShowSerialNumber.TabIndex = 102;
            this.checkBoxShowSerialNumber.Text = "Show serial number column";
            this.checkBoxShowSerialNumber.UseVisualStyleBackColor = true;

            this.checkBoxShowThirdPartyDevices.AutoSize = true;
            this.checkBoxShowThirdPartyDevices.Location = new Point(6, 19);
            this.checkBoxShowThirdPartyDevices.Name = "checkBoxShowThirdPartyDevices";
            this.checkBoxShowThirdPartyDevices.Size = new Size(142, 17);
            this.checkBoxShowThirdPartyDevices.TabIndex = 101;
            this.checkBoxShowThirdPartyDevices.Text = "Show third party devices";
            this.checkBoxShowThirdPartyDevices.UseVisualStyleBackColor = true;

            this.tabPageLogin.BackColor = SystemColors.Control;
            this.tabPageLogin.Controls.Add(this.panelCredentials);
            this.tabPageLogin.Location = new Point(4, 22);
            this.tabPageLogin.Name = "tabPageLogin";
            this.tabPageLogin.Padding = new Padding(3);
            this.tabPageLogin.Size = new Size(419, 470);
            this.tabPageLogin.TabIndex = 1;
            this.tabPageLogin.Text = "Login";

            this.panelCredentials.Controls.Add(this.panel3);
            this.panelCredentials.Controls.Add(this.panel2);
            this.panelCredentials.Controls.Add(this.panel1);
            this.panelCredentials.Dock = DockStyle.Fill;
            this.panelCredentials.Location = new Point(3, 3);
            this.panelCredentials.Name = "panelCredentials";
            this.panelCredentials.Size = new Size(413, 464);
            this.panelCredentials.TabIndex = 0;

            this.panel3.Controls.Add(this.listViewCredentials);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Location = new Point(0, 35);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new Padding(16, 0, 16, 0);
            this.panel3.Size = new Size(413, 380);
            this.panel3.TabIndex = 3;

            this.listViewCredentials.Columns.AddRange(new ColumnHeader[] { this.columnHeaderUsername, this.columnHeaderPassword });
            this.listViewCredentials.Dock = DockStyle.Fill;
            this.listViewCredentials.FullRowSelect = true;
            this.listViewCredentials.Location = new Point(16, 0);
            this.listViewCredentials.MultiSelect = false;
            this.listViewCredentials.Name = "listViewCredentials";
            this.listViewCredentials.Size = new Size(381, 380);
            this.listViewCredentials.TabIndex = 201;
            this.listViewCredentials.UseCompatibleStateImageBehavior = false;
            this.listViewCredentials.View = System.Windows.Forms.View.Details;
            this.listViewCredentials.SelectedIndexChanged += new EventHandler(this.listViewCredentials_SelectedIndexChanged);

            this.columnHeaderUsername.Text = "Username";
            this.columnHeaderUsername.Width = 145;

            this.columnHeaderPassword.Text = "Password";
            this.columnHeaderPassword.Width = 153;

            this.panel2.Controls.Add(this.buttonRemoveCredentials);
            this.panel2.Controls.Add(this.buttonEditCredentials);
            this.panel2.Controls.Add(this.buttonAddCredentials);
            this.panel2.Dock = DockStyle.Bottom;
            this.panel2.Location = new Point(0, 415);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new Padding(16, 8, 16, 0);
            this.panel2.Size = new Size(413, 49);
            this.panel2.TabIndex = 2;

            this.buttonRemoveCredentials.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonRemoveCredentials.Location = new Point(178, 11);
            this.buttonRemoveCredentials.Name = "buttonRemoveCredentials";
            this.buttonRemoveCredentials.Size = new Size(75, 23);
            this.buttonRemoveCredentials.TabIndex = 204;
            this.buttonRemoveCredentials.Text = "Remove...";
            this.buttonRemoveCredentials.UseVisualStyleBackColor = true;
            this.buttonRemoveCredentials.Click += new EventHandler(this.buttonRemoveCredentials_Click);

            this.buttonEditCredentials.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonEditCredentials.Location = new Point(97, 11);
            this.buttonEditCredentials.Name = "buttonEditCredentials";
            this.buttonEditCredentials.Size = new Size(75, 23);
            this.buttonEditCredentials.TabIndex = 203;
            this.buttonEditCredentials.Text = "Edit...";
            this.buttonEditCredentials.UseVisualStyleBackColor = true;
            this.buttonEditCredentials.Click += new EventHandler(this.buttonEditCredentials_Click);

            this.buttonAddCredentials.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonAddCredentials.Location = new Point(16, 11);
            this.buttonAddCredentials.Name = "buttonAddCredentials";
            this.buttonAddCredentials.Size = new Size(75, 23);
            this.buttonAddCredentials.TabIndex = 202;
            this.buttonAddCredentials.Text = "Add...";
            this.buttonAddCredentials.UseVisualStyleBackColor = true;
            this.buttonAddCredentials.Click += new EventHandler(this.buttonAddCredentials_Click);

            this.panel1.Controls.Add(this.label2);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new Padding(16);
            this.panel1.Size = new Size(413, 35);
            this.panel1.TabIndex = 1;

            this.label2.AutoSize = true;
            this.label2.Dock = DockStyle.Fill;
            this.label2.Location = new Point(16, 16);
            this.label2.Name = "label2";
            this.label2.Size = new Size(255, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Automatically connect using the following credentials";

            this.tabPageNetwork.BackColor = SystemColors.Control;
            this.tabPageNetwork.Controls.Add(this.checkedListBoxSelectedNetworks);
            this.tabPageNetwork.Controls.Add(this.radioButtonUseSelectedNetworks);
            this.tabPageNetwork.Controls.Add(this.radioButtonUseAllNetworks);
            this.tabPageNetwork.Location = new Point(4, 22);
            this.tabPageNetwork.Margin = new Padding(2);
            this.tabPageNetwork.Name = "tabPageNetwork";
            this.tabPageNetwork.Size = new Size(419, 470);
            this.tabPageNetwork.TabIndex = 2;
            this.tabPageNetwork.Text = "Network";

            this.checkedListBoxSelectedNetworks.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.checkedListBoxSelectedNetworks.FormattingEnabled = true;
            this.checkedListBoxSelectedNetworks.HorizontalScrollbar = true;
            this.checkedListBoxSelectedNetworks.Location = new Point(29, 59);
            this.checkedListBoxSelectedNetworks.Margin = new Padding(2);
            this.checkedListBoxSelectedNetworks.Name = "checkedListBoxSelectedNetworks";
            this.checkedListBoxSelectedNetworks.ScrollAlwaysVisible = true;
            this.checkedListBoxSelectedNetworks.Size = new Size(363, 364);
            this.checkedListBoxSelectedNetworks.TabIndex = 303;
            this.checkedListBoxSelectedNetworks.ItemCheck += new ItemCheckEventHandler(this.checkedListBoxSelectedNetworks_ItemCheck);

            this.radioButtonUseSelectedNetworks.AutoSize = true;
            this.radioButtonUseSelectedNetworks.Location = new Point(29, 40);
            this.radioButtonUseSelectedNetworks.Margin = new Padding(2);
            this.radioButtonUseSelectedNetworks.Name = "radioButtonUseSelectedNetworks";
            this.radioButtonUseSelectedNetworks.Size = new Size(236, 17);
            this.radioButtonUseSelectedNetworks.TabIndex = 302;
            this.radioButtonUseSelectedNetworks.Text = "Use the following networks on this computer:";
            this.radioButtonUseSelectedNetworks.UseVisualStyleBackColor = true;
            this.radioButtonUseSelectedNetworks.CheckedChanged += new EventHandler(this.radioButtonUseSelectedNetworks_CheckedChanged);

            this.radioButtonUseAllNetworks.AutoSize = true;
            this.radioButtonUseAllNetworks.Checked = true;
            this.radioButtonUseAllNetworks.Location = new Point(29, 20);
            this.radioButtonUseAllNetworks.Margin = new Padding(2);
            this.radioButtonUseAllNetworks.Name = "radioButtonUseAllNetworks";
            this.radioButtonUseAllNetworks.Size = new Size(184, 17);
            this.radioButtonUseAllNetworks.TabIndex = 301;
            this.radioButtonUseAllNetworks.TabStop = true;
            this.radioButtonUseAllNetworks.Text = "Use all networks on this computer";
            this.radioButtonUseAllNetworks.UseVisualStyleBackColor = true;
            this.radioButtonUseAllNetworks.CheckedChanged += new EventHandler(this.radioButtonUseAllNetworks_CheckedChanged);

            this.tabPageDrivers.BackColor = SystemColors.Control;
            this.tabPageDrivers.Controls.Add(this.label4);
            this.tabPageDrivers.Controls.Add(this.checkedListBoxDetectors);
            this.tabPageDrivers.Controls.Add(this.label3);
            this.tabPageDrivers.Controls.Add(this.checkedListBoxSelectedDrivers);
            this.tabPageDrivers.Location = new Point(4, 22);
            this.tabPageDrivers.Margin = new Padding(2);
            this.tabPageDrivers.Name = "tabPageDrivers";
            this.tabPageDrivers.Size = new Size(419, 470);
            this.tabPageDrivers.TabIndex = 3;
            this.tabPageDrivers.Text = "Drivers";

            this.label4.AutoSize = true;
            this.label4.Location = new Point(26, 220);
            this.label4.Margin = new Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(91, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Device detectors:";

            this.checkedListBoxDetectors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.checkedListBoxDetectors.FormattingEnabled = true;
            this.checkedListBoxDetectors.HorizontalScrollbar = true;
            this.checkedListBoxDetectors.Location = new Point(29, 235);
            this.checkedListBoxDetectors.Margin = new Padding(2);
            this.checkedListBoxDetectors.Name = "checkedListBoxDetectors";
            this.checkedListBoxDetectors.ScrollAlwaysVisible = true;
            this.checkedListBoxDetectors.Size = new Size(363, 184);
            this.checkedListBoxDetectors.TabIndex = 402;
            this.checkedListBoxDetectors.ItemCheck += new ItemCheckEventHandler(this.checkedListBoxDetectors_ItemCheck);

            this.label3.AutoSize = true;
            this.label3.Location = new Point(26, 24);
            this.label3.Margin = new Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(43, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Drivers:";

            this.checkedListBoxSelectedDrivers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.checkedListBoxSelectedDrivers.FormattingEnabled = true;
            this.checkedListBoxSelectedDrivers.HorizontalScrollbar = true;
            this.checkedListBoxSelectedDrivers.Location = new Point(29, 40);
            this.checkedListBoxSelectedDrivers.Margin = new Padding(2);
            this.checkedListBoxSelectedDrivers.Name = "checkedListBoxSelectedDrivers";
            this.checkedListBoxSelectedDrivers.ScrollAlwaysVisible = true;
            this.checkedListBoxSelectedDrivers.Size = new Size(363, 169);
            this.checkedListBoxSelectedDrivers.TabIndex = 401;
            this.checkedListBoxSelectedDrivers.ItemCheck += new ItemCheckEventHandler(this.checkedListBoxSelectedDrivers_ItemCheck);

            this.tabPageFilter.BackColor = SystemColors.Control;
            this.tabPageFilter.Controls.Add(this.panelFilterWhitelist);
            this.tabPageFilter.Controls.Add(this.splitterFilter);
            this.tabPageFilter.Controls.Add(this.panelFilterBlacklist);
            this.tabPageFilter.Location = new Point(4, 22);
            this.tabPageFilter.Margin = new Padding(2);
            this.tabPageFilter.Name = "tabPageFilter";
            this.tabPageFilter.Size = new Size(419, 470);
            this.tabPageFilter.TabIndex = 4;
            this.tabPageFilter.Text = "Filter";

            this.panelFilterWhitelist.Controls.Add(this.panel8);
            this.panelFilterWhitelist.Controls.Add(this.panel9);
            this.panelFilterWhitelist.Controls.Add(this.panel10);
            this.panelFilterWhitelist.Dock = DockStyle.Fill;
            this.panelFilterWhitelist.Location = new Point(0, 210);
            this.panelFilterWhitelist.Name = "panelFilterWhitelist";
            this.panelFilterWhitelist.Size = new Size(419, 260);
            this.panelFilterWhitelist.TabIndex = 3;

            this.panel8.Controls.Add(this.listBoxWhitelist);
            this.panel8.Dock = DockStyle.Fill;
            this.panel8.Location = new Point(0, 51);
            this.panel8.Name = "panel8";
            this.panel8.Padding = new Padding(16, 0, 16, 0);
            this.panel8.Size = new Size(419, 160);
            this.panel8.TabIndex = 3;

            this.listBoxWhitelist.Dock = DockStyle.Fill;
            this.listBoxWhitelist.FormattingEnabled = true;
            this.listBoxWhitelist.Location = new Point(16, 0);
            this.listBoxWhitelist.Margin = new Padding(2);
            this.listBoxWhitelist.Name = "listBoxWhitelist";
            this.listBoxWhitelist.Size = new Size(387, 160);
            this.listBoxWhitelist.TabIndex = 511;
            this.listBoxWhitelist.SelectedIndexChanged += new EventHandler(this.listBoxWhitelist_SelectedIndexChanged);

            this.panel9.Controls.Add(this.buttonWhitelistClear);
            this.panel9.Controls.Add(this.buttonWhitelistRemove);
            this.panel9.Controls.Add(this.buttonWhitelistEdit);
            this.panel9.Controls.Add(this.buttonWhitelistAdd);
            this.panel9.Dock = DockStyle.Bottom;
            this.panel9.Location = new Point(0, 211);
            this.panel9.Name = "panel9";
            this.panel9.Padding = new Padding(16, 8, 16, 0);
            this.panel9.Size = new Size(419, 49);
            this.panel9.TabIndex = 2;

            this.buttonWhitelistClear.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonWhitelistClear.Location = new Point(265, 11);
            this.buttonWhitelistClear.Name = "buttonWhitelistClear";
            this.buttonWhitelistClear.Size = new Size(75, 23);
            this.buttonWhitelistClear.TabIndex = 515;
            this.buttonWhitelistClear.Text = "Clear...";
            this.buttonWhitelistClear.UseVisualStyleBackColor = true;
            this.buttonWhitelistClear.Click += new EventHandler(this.buttonWhitelistClear_Click);

            this.buttonWhitelistRemove.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonWhitelistRemove.Location = new Point(184, 11);
            this.buttonWhitelistRemove.Name = "buttonWhitelistRemove";
            this.buttonWhitelistRemove.Size = new Size(75, 23);
            this.buttonWhitelistRemove.TabIndex = 514;
            this.buttonWhitelistRemove.Text = "Remove";
            this.buttonWhitelistRemove.UseVisualStyleBackColor = true;
            this.buttonWhitelistRemove.Click += new EventHandler(this.buttonWhitelistRemove_Click);

            this.buttonWhitelistEdit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonWhitelistEdit.Location = new Point(103, 11);
            this.buttonWhitelistEdit.Name = "buttonWhitelistEdit";
            this.buttonWhitelistEdit.Size = new Size(75, 23);
            this.buttonWhitelistEdit.TabIndex = 513;
            this.buttonWhitelistEdit.Text = "Edit...";
            this.buttonWhitelistEdit.UseVisualStyleBackColor = true;
            this.buttonWhitelistEdit.Click += new EventHandler(this.buttonWhitelistEdit_Click);

            this.buttonWhitelistAdd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonWhitelistAdd.Location = new Point(22, 11);
            this.buttonWhitelistAdd.Name = "buttonWhitelistAdd";
            this.buttonWhitelistAdd.Size = new Size(75, 23);
            this.buttonWhitelistAdd.TabIndex = 512;
            this.buttonWhitelistAdd.Text = "Add...";
            this.buttonWhitelistAdd.UseVisualStyleBackColor = true;
            this.buttonWhitelistAdd.Click += new EventHandler(this.buttonWhitelistAdd_Click);

            this.panel10.Controls.Add(this.textBoxLabelFilterWhitelist);
            this.panel10.Dock = DockStyle.Top;
            this.panel10.Location = new Point(0, 0);
            this.panel10.Name = "panel10";
            this.panel10.Padding = new Padding(16, 16, 16, 0);
            this.panel10.Size = new Size(419, 51);
            this.panel10.TabIndex = 1;

            this.textBoxLabelFilterWhitelist.BackColor = SystemColors.Control;
            this.textBoxLabelFilterWhitelist.BorderStyle = BorderStyle.None;
            this.textBoxLabelFilterWhitelist.Dock = DockStyle.Fill;
            this.textBoxLabelFilterWhitelist.Location = new Point(16, 16);
            this.textBoxLabelFilterWhitelist.Margin = new Padding(2);
            this.textBoxLabelFilterWhitelist.Multiline = true;
            this.textBoxLabelFilterWhitelist.Name = "textBoxLabelFilterWhitelist";
            this.textBoxLabelFilterWhitelist.ReadOnly = true;
            this.textBoxLabelFilterWhitelist.Size = new Size(387, 35);
            this.textBoxLabelFilterWhitelist.TabIndex = 0;
            this.textBoxLabelFilterWhitelist.TabStop = false;
            this.textBoxLabelFilterWhitelist.Text = "Whitelist, if any IP addresses are entered here, only these will appear in the device list";

            this.splitterFilter.Dock = DockStyle.Top;
            this.splitterFilter.Location = new Point(0, 208);
            this.splitterFilter.Margin = new Padding(2);
            this.splitterFilter.Name = "splitterFilter";
            this.splitterFilter.Size = new Size(419, 2);
            this.splitterFilter.TabIndex = 2;
            this.splitterFilter.TabStop = false;

            this.panelFilterBlacklist.Controls.Add(this.panel5);
            this.panelFilterBlacklist.Controls.Add(this.panel6);
            this.panelFilterBlacklist.Controls.Add(this.panel7);
            this.panelFilterBlacklist.Dock = DockStyle.Top;
            this.panelFilterBlacklist.Location = new Point(0, 0);
            this.panelFilterBlacklist.Name = "panelFilterBlacklist";
            this.panelFilterBlacklist.Size = new Size(419, 208);
            this.panelFilterBlacklist.TabIndex = 1;

            this.panel5.Controls.Add(this.listBoxBlacklist);
            this.panel5.Dock = DockStyle.Fill;
            this.panel5.Location = new Point(0, 51);
            this.panel5.Name = "panel5";
            this.panel5.Padding = new Padding(16, 0, 16, 0);
            this.panel5.Size = new Size(419, 108);
            this.panel5.TabIndex = 3;

            this.listBoxBlacklist.Dock = DockStyle.Fill;
            this.listBoxBlacklist.FormattingEnabled = true;
            this.listBoxBlacklist.Location = new Point(16, 0);
            this.listBoxBlacklist.Margin = new Padding(2);
            this.listBoxBlacklist.Name = "listBoxBlacklist";
            this.listBoxBlacklist.Size = new Size(387, 108);
            this.listBoxBlacklist.TabIndex = 501;
            this.listBoxBlacklist.SelectedIndexChanged += new EventHandler(this.listBoxBlacklist_SelectedIndexChanged);

            this.panel6.Controls.Add(this.buttonBlacklistClear);
            this.panel6.Controls.Add(this.buttonBlacklistRemove);
            this.panel6.Controls.Add(this.buttonBlacklistEdit);
            this.panel6.Controls.Add(this.buttonBlacklistAdd);
            this.panel6.Dock = DockStyle.Bottom;
            this.panel6.Location = new Point(0, 159);
            this.panel6.Name = "panel6";
            this.panel6.Padding = new Padding(16, 8, 16, 0);
            this.panel6.Size = new Size(419, 49);
            this.panel6.TabIndex = 2;

            this.buttonBlacklistClear.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonBlacklistClear.Location = new Point(265, 11);
            this.buttonBlacklistClear.Name = "buttonBlacklistClear";
            this.buttonBlacklistClear.Size = new Size(75, 23);
            this.buttonBlacklistClear.TabIndex = 505;
            this.buttonBlacklistClear.Text = "Clear...";
            this.buttonBlacklistClear.UseVisualStyleBackColor = true;
            this.buttonBlacklistClear.Click += new EventHandler(this.buttonBlacklistClear_Click);

            this.buttonBlacklistRemove.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonBlacklistRemove.Location = new Point(184, 11);
            this.buttonBlacklistRemove.Name = "buttonBlacklistRemove";
            this.buttonBlacklistRemove.Size = new Size(75, 23);
            this.buttonBlacklistRemove.TabIndex = 504;
            this.buttonBlacklistRemove.Text = "Remove";
            this.buttonBlacklistRemove.UseVisualStyleBackColor = true;
            this.buttonBlacklistRemove.Click += new EventHandler(this.buttonBlacklistRemove_Click);

            this.buttonBlacklistEdit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonBlacklistEdit.Location = new Point(103, 11);
            this.buttonBlacklistEdit.Name = "buttonBlacklistEdit";
            this.buttonBlacklistEdit.Size = new Size(75, 23);
            this.buttonBlacklistEdit.TabIndex = 503;
            this.buttonBlacklistEdit.Text = "Edit...";
            this.buttonBlacklistEdit.UseVisualStyleBackColor = true;
            this.buttonBlacklistEdit.Click += new EventHandler(this.buttonBlacklistEdit_Click);

            this.buttonBlacklistAdd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonBlacklistAdd.Location = new Point(22, 11);
            this.buttonBlacklistAdd.Name = "buttonBlacklistAdd";
            this.buttonBlacklistAdd.Size = new Size(75, 23);
            this.buttonBlacklistAdd.TabIndex = 502;
            this.buttonBlacklistAdd.Text = "Add...";
            this.buttonBlacklistAdd.UseVisualStyleBackColor = true;
            this.buttonBlacklistAdd.Click += new EventHandler(this.buttonBlacklistAdd_Click);

            this.panel7.Controls.Add(this.textBox1);
            this.panel7.Dock = DockStyle.Top;
            this.panel7.Location = new Point(0, 0);
            this.panel7.Name = "panel7";
            this.panel7.Padding = new Padding(16, 16, 16, 0);
            this.panel7.Size = new Size(419, 51);
            this.panel7.TabIndex = 1;

            this.textBox1.BackColor = SystemColors.Control;
            this.textBox1.BorderStyle = BorderStyle.None;
            this.textBox1.Dock = DockStyle.Fill;
            this.textBox1.Location = new Point(16, 16);
            this.textBox1.Margin = new Padding(2);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(387, 35);
            this.textBox1.TabIndex = 1;
            this.textBox1.TabStop = false;
            this.textBox1.Text = "Blacklist, these IP addresses will not appear in the device list";

            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(443, 565);
            this.Controls.Add(this.panelClient);
            this.Controls.Add(this.panelBottom);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "OptionsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Options";
            this.Load += new EventHandler(this.OptionsForm_Load);

            this.panelBottom.ResumeLayout(false);
            this.panelClient.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBoxNonObnenexDevices.ResumeLayout(false);
            this.groupBoxNonObnenexDevices.PerformLayout();
            this.tabPageLogin.ResumeLayout(false);
            this.panelCredentials.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabPageNetwork.ResumeLayout(false);
            this.tabPageNetwork.PerformLayout();
            this.tabPageDrivers.ResumeLayout(false);
            this.tabPageDrivers.PerformLayout();
            this.tabPageFilter.ResumeLayout(false);
            this.panelFilterWhitelist.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.panel9.ResumeLayout(false);
            this.panel10.ResumeLayout(false);
            this.panel10.PerformLayout();
            this.panelFilterBlacklist.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel7.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region Network tab
        /// <summary>
        /// List entry for the Network tab: keeps a pending Enabled value separate from the
        /// network's own state until Apply writes it.
        /// </summary>
        class CheckedListBoxSelectedNetworksItem
        {
            private Network _network;
            private bool    _enabled;

            public CheckedListBoxSelectedNetworksItem(Network network)
            {
                _network = network;
                // The pending state starts equal to the network's current state, so Apply reports
                // no change unless the user toggles the check.
                _enabled = _network.Enabled;
            }

            public Network Network
            {
                get { return _network; }
            }

            public override string ToString()
            {
                string toString = string.Empty;
                // Exceptions from the network's ToString are swallowed so the checked list box can
                // still draw the entry, shown as an empty string.
                try { toString = _network.ToString(); }
                catch { }
                return toString;
            }

            public bool Enabled
            {
                get { return _enabled; }
                set { _enabled = value; }
            }

            /// <summary>
            /// Apply the Enabled state, returns true if the _network's enabled state has changed
            /// </summary>
            /// <returns></returns>
            public bool Apply()
            {
                bool enableStateChanged = false;
                try
                {
                    // The network is written only when its state differs, so untouched entries
                    // never trigger a restart.
                    if (_network.Enabled != _enabled)
                    {
                        _network.Enabled = _enabled;
                        enableStateChanged = true;
                    }
                }
                catch
                {
                    // A failure while reading or setting the network's state is reported as a
                    // change, which makes Apply ask for a restart.
                    enableStateChanged = true;
                }
                return enableStateChanged;
            }
        }
        #endregion

        #region Drivers tab
        /// <summary>
        /// List entry for a driver, holding the display name and the pending enabled state.
        /// </summary>
        class CheckedListBoxSelectedDriversItem
        {
            private string  _driverName;
            private bool    _enabled;

            public CheckedListBoxSelectedDriversItem(string driverName, bool enabled)
            {
                // Driver names starting with "SPI" are shown with " (default)" appended and are
                // always treated as enabled, whatever state was passed in.
                if (driverName.StartsWith("SPI"))
                {
                    _driverName = driverName + " (default)";
                    _enabled    = true;
                }
                else
                {
                    _driverName = driverName;
                    _enabled    = enabled;
                }
            }

            public string DriverName
            {
                get { return _driverName; }
            }

            public override string ToString()
            {
                return _driverName;
            }

            public bool Enabled
            {
                get { return _enabled; }
                // Changes are ignored for names starting with "SPI", which keeps those entries
                // enabled; the ItemCheck handler reads the value back to keep the check mark in
                // step.
                set { if (_enabled != value && !_driverName.StartsWith("SPI")) _enabled = value; }
            }

            /// <summary>
            /// Apply the Enabled state, returns true if the driver's enabled state has changed
            /// </summary>
            /// <returns></returns>
            public bool Apply()
            {
                bool enableStateChanged = false;
                // HasDriver is checked with the stored display name, and the driver is changed
                // only when it is known and its current state differs from the pending one.
                if (Driver.Manager.HasDriver(_driverName))
                {
                    if (Driver.Manager.IsDriverEnabled(_driverName) != _enabled)
                    {
                        Driver.Manager.EnableDriver(_driverName, _enabled);
                        enableStateChanged = true;
                    }
                }
                return enableStateChanged;
            }
        }
        #endregion

        #region Detectors tab
        /// <summary>
        /// List entry for a device detector, holding its name and pending enabled state; unlike
        /// drivers, every detector can be toggled.
        /// </summary>
        class CheckedListBoxSelectedDetectorsItem
        {
            private string _name;
            private bool   _enabled;

            public CheckedListBoxSelectedDetectorsItem(string name, bool enabled)
            {
                _name    = name;
                _enabled = enabled;
            }

            public string Name
            {
                get { return _name; }
            }

            public override string ToString()
            {
                return _name;
            }

            public bool Enabled
            {
                get { return _enabled; }
                set { _enabled = value; }
            }

            /// <summary>
            /// Apply the Enabled state, returns true if the detector's enabled state has changed
            /// </summary>
            /// <returns></returns>
            public bool Apply()
            {
                bool enableStateChanged = false;
                // The detector is changed only when its current state differs from the pending
                // value, so untouched entries report no change.
                if (DeviceDetector.Manager.IsDetectorEnabled(_name) != _enabled)
                {
                    DeviceDetector.Manager.EnableDetector(_name, _enabled);
                    enableStateChanged = true;
                }
                return enableStateChanged;
            }
        }
        #endregion
    }
}
