/*
 * Main window of a device manager. It keeps one Document of devices, shows them in a sortable,
 * filterable list view, and runs the menus, dialogs and background tasks that act on the selected
 * devices. MainForm_Load builds the helper windows, the device-manager view and the list handler.
 * MainForm_Shown handles the portable EULA, starts the timer and may reopen the last document.
 * Each timer tick runs Idle, which polls the script, handles detected devices, refreshes the
 * status bar and views, and applies any pending list update after a delay. Many public methods are
 * also called from scripts. MainForm_FormClosing saves the document, and MainForm_FormClosed tears
 * everything down in a fixed order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Microsoft.Win32;

namespace GARTETRO
{
    public partial class MainForm : Form
    {
        #region UI settings

        /// <summary>
        /// When false, EnableMenuItem hides a disabled item instead of greying it out. The
        /// separator logic then works from whichever items stayed visible, because EnableMenuItem
        /// returns this flag for disabled items.
        /// </summary>
        static bool ShowDisabledMenuItems = false;
        /// <summary>
        /// Read by UpdateDeviceListViewItemColor. When false, rows keep whatever text color they
        /// already have and GetDeviceForeColor is not called.
        /// </summary>
        public static bool UseDeviceListColors = true;

        // Text color for devices in device list
        private static readonly Color DeviceOfflineForeColor = Color.Gray;
        /// <summary>
        /// Red marks a device that is in the Disconnected state and also reports itself
        /// unreachable. GetDeviceForeColor tests reachability only for Disconnected devices.
        /// </summary>
        private static readonly Color DeviceUnreachableForeColor = Color.Red;
        private static readonly Color DeviceDisconnectedForeColor = Color.Black;
        private static readonly Color DeviceConnectingForeColor = Color.Black;
        private static readonly Color DeviceConnectedForeColor = Color.Black;
        /// <summary>
        /// Fallback color. GetDeviceForeColor starts from it, so a state its switch does not list
        /// is shown in dark red.
        /// </summary>
        private static readonly Color DeviceUnknownStateForeColor = Color.DarkRed;
        #endregion

        #region Device list view definition

        /// <summary>
        /// When true, EnableMenuItem and ShowToolStripSeparator write every enabled and visible
        /// decision to the system log at debug level, so the cause of a hidden menu entry can be
        /// traced.
        /// </summary>
        public static bool DebugMenu = false;

        /// <summary>
        /// Chooses how DevicesListViewSorter compares a column. String uses string.CompareTo on the
        /// cell text. IPAddress parses both cells and compares the address bytes.
        /// </summary>
        private enum ColumnType
        {
            String,
            IPAddress
        }

        /// <summary>
        /// Column indexes. Each value is a position in DevicesListViewColumnTexts,
        /// DevicesListViewColumnWidths, ColumnTypes and DevicesListSortColumns, and
        /// GetDeviceColumnText switches on these same values, so reordering one means reordering
        /// all of them.
        /// </summary>
        const int DevicesListViewAddressColumn          = 0;
        const int DevicesListViewSubnetMaskColumn       = 1;
        const int DevicesListViewDefaultGatewayColumn   = 2;
        const int DevicesListViewNameColumn             = 3;
        const int DevicesListViewModelNameColumn        = 4;
        const int DevicesListViewProductTypeColumn      = 5;
        const int DevicesListViewSerialNumberColumn     = 6;
        const int DevicesListViewMacAddressColumn       = 7;
        const int DevicesListViewFirmwareVersionColumn  = 8;
        const int DevicesListViewStatusColumn           = 9;

        /// <summary>
        /// Number of columns UpdateListView builds. Every per-column array below must have exactly
        /// this many entries, or indexing them throws.
        /// </summary>
        const int DevicesListViewColumnCount            = 10;
        
        /// <summary>
        /// Header captions. UpdateListView compares an existing header's text with these strings to
        /// decide whether to rewrite that header and reset its width.
        /// </summary>
        static string[] DevicesListViewColumnTexts = new string[] {
            "Address",
            "SubnetMask",
            "DefaultGateway",
            "Name",
            "Model",
            "Product type",
            "Serial number",
            "MAC Address",
            "FirmwareVersion",
            "Status"
            };

        /// <summary>
        /// Width given to the columns that are shown by default. UpdateListView uses these widths
        /// only when it creates a header or changes its caption.
        /// </summary>
        const int DefaultColumnWidth = 100;
        /// <summary>
        /// A width of 0 starts a column collapsed. Here that applies to SubnetMask, DefaultGateway,
        /// Serial number and FirmwareVersion. MainForm_Load and ShowOptions later set visibility
        /// from the options through the list handler.
        /// </summary>
        static int[] DevicesListViewColumnWidths = new int[] {
            DefaultColumnWidth, // "Address",
            0,   // "SubnetMask",
            0,   // "DefaultGateway",
            DefaultColumnWidth, // "Name",
            DefaultColumnWidth, // "Model",
            DefaultColumnWidth, // "Product type",
            0,   // Serial number
            DefaultColumnWidth, // "MAC Address",
            0,   // "FirmwareVersion",
            DefaultColumnWidth, // "Status"
        };
        
        static ColumnType[] ColumnTypes = new ColumnType[] {
            ColumnType.IPAddress,   // "Address",
            ColumnType.IPAddress,   // "SubnetMask",
            ColumnType.IPAddress,   // "DefaultGateway",
            ColumnType.String,      // "Name",
            ColumnType.String,      // "Model",
            ColumnType.String,      // "Product type",
            ColumnType.String,      // Serial number
            ColumnType.String,      // "MAC Address",
            ColumnType.String,      // "FirmwareVersion",
            ColumnType.String,      // "Status"
        };

        /// <summary>
        /// Rows are indexed by the clicked column (sort mode magnitude minus 1). Each row lists the
        /// columns Compare tries in turn until one differs. Name falls back to Address. Address
        /// falls back to Name. Every other column falls back to Address and then Name, so rows with
        /// equal values keep a stable address order.
        /// </summary>
        static int[][] DevicesListSortColumns = new int[][]
        {
            new int[] { 0, 3 }, // "Address",
            new int[] { 1, 0, 3 }, // "SubnetMask",
            new int[] { 2, 0, 3 }, // "DefaultGateway",
            new int[] { 3, 0 }, // "Name",
            new int[] { 4, 0, 3 }, // "Model name",
            new int[] { 5, 0, 3 }, // "Product type",
            new int[] { 6, 0, 3 }, // "Serial number",
            new int[] { 7, 0, 3 }, // "MAC Address",
            new int[] { 8, 0, 3 }, // "FirmwareVersion",
            new int[] { 9, 0, 3 }, // "Status"
        };
        #endregion

        /// <summary>
        /// Created in MainForm_Load after the first list refresh has built the columns. It is
        /// written back to the settings and set to null in MainForm_FormClosed, so it is only valid
        /// between those two points.
        /// </summary>
        private ListViewHandler _devicesListViewHandler;

        /// <summary>
        /// Created near the end of MainForm_Load and disposed in MainForm_FormClosed. The
        /// show-window methods search its views so that a second request for the same device raises
        /// the existing window instead of opening another.
        /// </summary>
        private ViewManager _viewManager;

        /// <summary>
        /// The form's only document. New, Open, Close and OpenSnapshot change its contents rather
        /// than replace the object, so the Document property keeps returning this same instance.
        /// </summary>
        private Document _document = new Document();

        /// <summary>
        /// Created hidden at load so it can collect messages before the user first opens it. Only
        /// ForcedClose in MainForm_FormClosed closes it for good.
        /// </summary>
        private Obnenex.FormSystemLog _systemLogForm;

        /// <summary>
        /// Parameter-logging engine, built from the log-file and interval options. The scripting
        /// logging methods reach it through _loggingForm.
        /// </summary>
        private Logging _logging;
        private FormLogging _loggingForm;

        /// <summary>
        /// The loaded script, or null. RunScript sets it after reading the file, Idle polls it
        /// through PollScript, and StopScript disposes it and sets it back to null.
        /// </summary>
        private Script _script;

        /// <summary>
        /// Registered with the device manager in MainForm_Load so that device changes arrive at
        /// DevicesUpdated. It is removed in MainForm_FormClosed.
        /// </summary>
        private DeviceManagerView _deviceManagerView;

        /// <summary>
        /// When not null, UpdateListView adds only the devices this filter includes, and
        /// UpdateControls shows "Showing x of y" instead of the plain count.
        /// </summary>
        private DeviceFilter _deviceFilter;

        /// <summary>
        /// The running syslog listener, or null when it is disabled or stopped. StartSyslogServer
        /// always stops the previous one before it may create a new one.
        /// </summary>
        private Obnenex.SyslogServer _syslogServer;

        public MainForm()
        {
            // Only the designer controls are created here. All runtime state is built in
            // MainForm_Load, once the form is about to be shown.
            InitializeComponent();
        }

        public ViewManager ViewManager { get { return _viewManager; } }
        public Document Document { get { return _document; } }

        #region Main form event handlers

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Clears any request left from before, so the first Idle tick does not close the form
            // through HandleShutdownRequest.
            ResetShutdownRequest();

            // one time only actions
            CheckShowVideoSupported();
            // Like the video SDK check just above, this runs once at load. It hides the installer
            // menu item when the installer file is missing next to the executable.
            CheckRunVideoControlInstallerSupported();

            // The view is registered before the first list refresh, so device updates raised from
            // now on reach DevicesUpdated.
            _deviceManagerView = new DeviceManagerView(this);
            Obnenex.Device.Manager.AddView(_deviceManagerView);

            // create system log window, hide it for now
            _systemLogForm = new Obnenex.FormSystemLog();
            // Show followed by Hide creates the window while keeping it off screen. ShowSystemLog
            // later only has to call Show and BringToFront.
            _systemLogForm.ForcedCloseEnabled = true;
            _systemLogForm.Show();
            _systemLogForm.Hide();

            // create logging window, hide it for now
            _logging = new Logging(
                Program.Options.LoggingLogFile,
                Program.Options.LoggingIntervalSeconds
                );
            // Same show-then-hide pattern as the system log window. The logging window wraps the
            // _logging engine created just above.
            _loggingForm = new FormLogging(_logging);
            _loggingForm.ForcedCloseEnabled = true;
            _loggingForm.Show();
            _loggingForm.Hide();

            // Starts a listener only when the options enable it. The same method is called again
            // after the Options dialog to apply a changed port or setting.
            StartSyslogServer();

            // A full rebuild, applied now rather than on a later tick. It creates the columns and
            // installs a DevicesListViewSorter, which the list handler and the DeviceListSortMode
            // setter below depend on.
            RefreshDevicesListView(true);

            // use listview handler
            _devicesListViewHandler = new ListViewHandler(listViewDevices);
            // The saved column state is restored and the columns are autosized before event
            // handling is turned on, so this setup happens with handling off.
            _devicesListViewHandler.ReadFromSettings(Program.Options.Settings);
            // make sure our columns always fit
            _devicesListViewHandler.AutoSizeColumns();
            _devicesListViewHandler.EventHandlingEnabled = true;

            // hide some colums by default
            _devicesListViewHandler.SetColumnVisible(DevicesListViewSerialNumberColumn, Program.Options.SerialNumberColumnVisible);
            _devicesListViewHandler.SetColumnVisible(DevicesListViewSubnetMaskColumn, Program.Options.ShowSubnetMaskColumn);
            _devicesListViewHandler.SetColumnVisible(DevicesListViewDefaultGatewayColumn, Program.Options.ShowDefaultGatewayColumn);
            _devicesListViewHandler.SetColumnVisible(DevicesListViewFirmwareVersionColumn, Program.Options.ShowFirmwareVersionColumn);
            _devicesListViewHandler.SetColumnVisible(DevicesListViewProductTypeColumn, Program.Options.ProductTypeColumnVisible);

            // A second full rebuild after the visibility options have been applied to the columns,
            // so the rows match the columns now shown.
            RefreshDevicesListView(false);
            
            // The property setter puts the saved mode into the sorter installed above, re-sorts,
            // and writes the value back to the options.
            DeviceListSortMode = Program.Options.DeviceListSortMode;

            _viewManager = new ViewManager();

            if (!Program.ScriptingServiceEnabled)
            {
                // if disabled, we cannot use scripting in SDM
                toolStripStatusLabelScriptStatus.Visible = false;
            }

            // add a drop down item for each driver
            foreach (string driverName in Driver.Manager.DriverNames)
            {
                // Only enabled drivers get an entry under "Change driver". The entry's Text is the
                // driver name, which changeDriverToolStripMenuItem_Click passes on and
                // CanChangeDriver compares when it ticks the current driver.
                if (Driver.Manager.IsDriverEnabled(driverName))
                {
                    ToolStripMenuItem item = new ToolStripMenuItem();

                    item.Name = string.Format("{0}_ToolStripMenuItem", driverName);
                    item.Size = new System.Drawing.Size(152, 22);
                    item.Text = driverName;
                    item.Click += new EventHandler(changeDriverToolStripMenuItem_Click);

                    changeDriverToolStripMenuItem.DropDownItems.Add(item);
                }
            }

            // First update of the title and status bar. From MainForm_Shown on, Idle repeats this
            // on every timer tick.
            UpdateControls();
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Showing the log window can cover the main form, so the main form is raised again
            // right after.
            if(Program.Options.ShowSystemLogAtStartup)
            {
                ShowSystemLog();
                BringToFront();
            }

            // for a portable deployment, ask the user to agree with the EULA
            if (Obnenex.PersistentSettings.IsPortableDeployment())
            {
                // The record of the agreement is kept in the settings write folder, while the EULA
                // text is read from the executable's folder.
                string agreementFile = Path.Combine(Program.Options.Settings.WriteFolder, Program.Options.EulaAgreementFilename);
                // If the user refuses the EULA, the form closes and nothing more of the start
                // runs. Close goes through FormClosing like any other close.
                if (!Obnenex.Eula.GetAgreement(Application.ProductName, Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), Program.Options.EulaFilename), agreementFile))
                {
                    Close();
                    return;
                }
            }

            // The timer starts only after the EULA step, so Idle, detection handling and shutdown
            // requests are not processed before that. No interval is set in the designer, so the
            // Timer default of 100 ms applies.
            timer1.Start();

            // Reopening the last document takes precedence. The start-up detection option is used
            // only when no document is reopened, although OpenDocument may still turn detection on
            // through its own option.
            if (Program.Options.ReopenLastUsedDocument && !string.IsNullOrEmpty(Program.Options.LastUsedDocumentFilename))
            {
                OpenDocument(Program.Options.LastUsedDocumentFilename);
            }
            else if (Program.Options.AutoDetectionEnabledAfterStartup)
            {
                AutoDetectionEnabled = true;
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Detection is switched off before the save prompt, so Idle, which keeps ticking while
            // the message box is open, adds no devices meanwhile. On cancel the earlier state is
            // put back.
            bool oldAutoDetectionEnabled = AutoDetectionEnabled;
            AutoDetectionEnabled = false;
            // CloseDocument returns false when the user cancels or a requested save fails. Setting
            // e.Cancel then keeps the window open.
            if (!CloseDocument())
            {
                e.Cancel = true;
                AutoDetectionEnabled = oldAutoDetectionEnabled;
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Teardown order: the script and parameter logging stop first, then the view manager,
            // the list handler state and the device-manager view are released, then the timer,
            // detector, credentials and syslog stop, and the helper windows go last.
            StopScript(true);

            StopParameterLogging();

            // Failures while disposing the view manager are ignored, so the remaining shutdown
            // steps still run.
            try
            {
                _viewManager.Dispose();
            }
            catch (Exception)
            {
            }
            _viewManager = null;

            // Event handling is turned off before the layout is written to the settings, so the
            // handler no longer reacts while its state is saved and released.
            _devicesListViewHandler.EventHandlingEnabled = false;

            _devicesListViewHandler.WriteToSettings(Program.Options.Settings);
            _devicesListViewHandler = null;

            Obnenex.Device.Manager.RemoveView(_deviceManagerView);
            _deviceManagerView = null;

            // show close document form
            new CloseDocumentForm().ShowDialog();

            // From here Idle no longer runs, so no script polling, detection handling or list
            // update happens during the rest of shutdown.
            timer1.Stop();

            // Stops the detector directly, whatever AutoDetectionEnabled reported.
            DeviceDetector.Stop();

            Device.CredentialsManager.Close();

            StopSyslogServer();

            // ForcedClose is needed because these windows normally only hide. Dispose is wrapped
            // so a failure does not stop the system-log cleanup below.
            _loggingForm.ForcedClose();
            try
            {
                _loggingForm.Dispose();
            }
            catch (Exception)
            {
            }
            _loggingForm = null;

            _systemLogForm.ForcedClose();
            try
            {
                _systemLogForm.Dispose();
            }
            catch (Exception)
            {
            }
            _systemLogForm = null;
        }
        #endregion

        #region Menu item event handlers

        #region File
        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NewDocument();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenDocument();
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveDocument();
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveAsDocument();
        }

        private void takeSnapshotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TakeSnapshot();
        }

        private void openSnapshotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenSnapshot();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region Edit

        #region Scan
        private void scanForDevicesToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            ScanForDevices();
        }
        #endregion

        #region Add / remove
        private void addDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddDevice();
        }

        private void editSelectedDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditSelectedDevices();
        }

        private void editToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            EditSelectedDevices();
        }

        private void autoDetectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangeDriver_AutoDetect();
        }

        /// <summary>
        /// Shared Click handler for every driver entry added in MainForm_Load. It works only
        /// because each entry's Text is exactly the driver name.
        /// </summary>
        private void changeDriverToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // retrieve driver name from the menu item
            string driverName = (sender as ToolStripMenuItem).Text;
            // The menu passes a real driver name. The "Auto detect" entry has its own handler,
            // which passes null instead.
            ChangeDriver_Specific(driverName);
        }

        private void forcedOfflineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToggleSelectedDevicesForcedOffline();
        }

        private void reconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReconnectSelectedDevices();
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The context-menu Delete and the Edit-menu Remove both confirm before deleting.
            DeleteSelectedDevices(true);
        }

        private void removeSelectedDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteSelectedDevices(true);
        }

        private void addToBlacklistToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddToBlacklist();
        }

        private void addToWhitelistToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddToWhitelist();
        }

        private void addToBlacklistToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            AddToBlacklist();
        }

        private void addToWhitelistToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            AddToWhitelist();
        }
        #endregion

        #region Open
        private void openDeviceWebPageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenSelectedDeviceWebPage();
        }

        private void openWebPageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenSelectedDeviceWebPage();
        }
        #endregion

        #region Tools

        private void rebootDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RebootSelectedDevice();
        }

        private void factoryDefaultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FactoryDefaults();
        }

        private void identifyDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IdentifySelectedDevice();
        }

        private void changeNetworkSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangeNetworkSettingsOnSelectedDevices();
        }

        private void changePasswordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangePassword();
        }

        private void parametersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowSelectedDeviceParameters();
        }

        private void copyParametersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyDeviceParameters();
        }

        private void pasteParametersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PasteParameters();
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RefreshDevicesListView();
        }

        private void eventsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowEvents();
        }

        private void showEventsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowEvents();
        }

        private void autoDetectionEnabledToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles without the Program.CanWrite check that the status-label double-click makes
            // through ToggleAutoDetectionEnabled.
            AutoDetectionEnabled = !AutoDetectionEnabled;
        }

        private void removeAllDevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RemoveAllDevices(true);
        }

        private void findToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Find();
        }

        private void selectAllDevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectAllDevices();
        }
        #endregion
        #endregion

        #region View

        private void systemLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowSystemLog();
        }

        private void parametersLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowLogging();
        }
        #endregion

        #region Tools

        private void showVideoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowVideo();
        }

        private void showVideoToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ShowVideo();
        }

        private void uploadOverlayPictureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UploadOverlayPicture();
        }

        private void serverSideToursToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditServerSideTours();
        }

        private void editServerSideToursToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditServerSideTours();
        }

        private void runVideoControlInstallerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RunVideoControlInstaller();
        }

        private void pingDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PingDevice();
        }

        private void runScriptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RunScript();
        }

        private void stopRunningScriptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StopScript();
        }

        private void backupDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BackupSelectedDevices();
        }

        private void restoreDevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RestoreSelectedDevices();
        }

        private void firmwareUpgradeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FirmwareUpgrade();
        }

        private void toolStripMenuItemRemoveSqrfwRules_Click(object sender, EventArgs e)
        {
            RemoveSqrfwRules();
        }

        private void clearCredentialsCacheToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ClearCredentialsCache();
        }

        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowOptions();
        }
        #endregion

        #region Help
        private void readmeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowReadme();
        }

        private void uPnPTroubleShootingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowUPnPTroubleshooting();
        }

        private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CheckForUpdates();
        }

        private void frequentlyAskedQuestionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FrequentlyAskedQuestions();
        }

        private void scriptFunctionsReferenceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowScriptFunctionsReference();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox dialog = new AboutBox();
            dialog.ShowDialog(this);
        }
        #endregion

        #endregion

        #region Status strip event handlers
        private void toolStripStatusLabelAutoDetectionEnabled_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the label goes through ToggleAutoDetectionEnabled, which changes
            // nothing unless Program.CanWrite() is true.
            ToggleAutoDetectionEnabled();
        }

        private void toolStripStatusLabelDeviceCount_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the device count removes an active Find filter. With no filter it
            // does nothing.
            ClearDeviceFilter();
        }
        #endregion

        private void menuStrip1_MenuActivate(object sender, EventArgs e)
        {
            // The main menus are recomputed each time the menu bar activates, so item state
            // follows the current selection and mode without updates on every tick.
            UpdateMenuItems();
        }

        /// <summary>
        /// Opening is cancelled when UpdateDeviceListContextMenu returns false, which happens only
        /// when no device row is selected, so the menu never shows for an empty selection.
        /// </summary>
        private void devicesListViewContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // update the context menu, cancel event if no devices selected
            e.Cancel = !UpdateDeviceListContextMenu();
        }

        private void toolStripStatusLabelScriptStatus_DoubleClick(object sender, EventArgs e)
        {
            ToggleScriptRunningStatus();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The timer tick is the form's only periodic entry point. Everything Idle does runs on
            // the UI thread at the timer's rate.
            Idle();
        }

        private void listViewDevices_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // e.Column is the column's index in the list, which SortDevicesListView turns into a
            // sort mode.
            SortDevicesListView(listViewDevices, e.Column);
        }

        private void listViewDevices_DoubleClick(object sender, EventArgs e)
        {
            OpenSelectedDeviceWebPage();
        }

        /// <summary>
        /// Keys handled when no other modifier is held: Enter opens the web page, Alt+Enter and F2
        /// edit, Delete deletes after confirmation, Insert adds a device, Escape clears the filter.
        /// Any Shift or Control press skips all of them.
        /// </summary>
        private void listViewDevices_KeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Shift && !e.Control && !e.Alt && e.KeyCode == Keys.Return)
            {
                OpenSelectedDeviceWebPage();
            }
            else if (!e.Shift && !e.Control && e.Alt && e.KeyCode == Keys.Return)
            {
                EditSelectedDevices();
            }
            else if (!e.Shift && !e.Control && !e.Alt && e.KeyCode == Keys.F2)
            {
                EditSelectedDevices();
            }
            else if (!e.Shift && !e.Control && !e.Alt && e.KeyCode == Keys.Delete)
            {
                DeleteSelectedDevices(true);
            }
            else if (!e.Shift && !e.Control && !e.Alt && e.KeyCode == Keys.Insert)
            {
                AddDevice();
            }
            else if (!e.Shift && !e.Control && !e.Alt && e.KeyCode == Keys.Escape)
            {
                ClearDeviceFilter();
            }
        }

        #region Methods for public scripting interface
        /// <summary>
        /// Scripting-facing switch for automatic detection. It reads DeviceDetector's started
        /// state, and the setter calls Start or Stop only when the state actually changes, so
        /// setting the current value does nothing.
        /// </summary>
        public bool AutoDetectionEnabled
        {
            get
            {
                return DeviceDetector.IsStarted();
            }
            set
            {
                if (!DeviceDetector.IsStarted() && value)
                {
                    DeviceDetector.Start();
                }
                else if (DeviceDetector.IsStarted() && !value)
                {
                    DeviceDetector.Stop();
                }
            }
        }

        /// <summary>
        /// Empties the document through CloseDocument. It returns false, changing nothing, when the
        /// user cancels the save prompt. Clearing LastUsedDocumentFilename stops the next start
        /// from reopening the old file. When not silent and detection is off, the user is offered
        /// to turn it on.
        /// </summary>
        public bool NewDocument(bool silent = false)
        {
            bool newDocument = false;

            if (CloseDocument(silent))
            {
                // A full rebuild, because CloseDocument has removed every device.
                RefreshDevicesListView();
                Program.Options.LastUsedDocumentFilename = "";

                if (!AutoDetectionEnabled && !silent &&
                    MessageBox.Show("Auto detection is currently Disabled.\nEnable auto detection now?", "Enable auto detection",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    AutoDetectionEnabled = true;
                }

                newDocument = true;
            }

            return newDocument;
        }

        /// <summary>
        /// With no filename and not silent, the file dialog asks for one. Silent with no filename
        /// does nothing and returns false. The current document is closed before opening, so if
        /// Document.Open fails the form is left with an empty document. The result is true only
        /// when the file loaded.
        /// </summary>
        public bool OpenDocument(string filename = null, bool silent = false)
        {
            bool opened = false;

            if (string.IsNullOrEmpty(filename) && !silent)
            {
                // The dialog starts at the current document's name.
                openFileDialogDocument.FileName = Document.Filename;
                DialogResult dlgResult = openFileDialogDocument.ShowDialog();
                if (dlgResult == DialogResult.OK)
                {
                    filename = openFileDialogDocument.FileName;
                }
            }

            // If CloseDocument is refused (cancel or failed save), nothing is opened and the
            // current document stays.
            if (!string.IsNullOrEmpty(filename) && CloseDocument(silent))
            {
                if (Document.Open(filename))
                {
                    Program.Options.LastUsedDocumentFilename = filename;

                    if (Program.Options.AutoDetectionEnabledAfterFileOpened)
                    {
                        AutoDetectionEnabled = true;
                    }

                    opened = true;
                }
                else if (!silent)
                {
                    MessageBox.Show(string.Format("Error opening document file {0}", filename),
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // Refreshed on success and on failure alike, because the previous document has
                // been closed either way.
                RefreshDevicesListView();
            }

            return opened;
        }

        /// <summary>
        /// Saves under the document's current name. Without a name it falls back to Save As, but
        /// only when not silent. A silent call on an unnamed document returns false.
        /// </summary>
        private bool SaveDocument(bool silent = false)
        {
            bool saved = false;

            if (Document.HasFilename())
            {
                saved = SaveDocument(Document.Filename, silent);
            }
            else if (!silent)
            {
                saved = SaveAsDocument();
            }

            return saved;
        }

        /// <summary>
        /// Returns false on cancel. Otherwise it saves through the public overload in non-silent
        /// mode, so errors are reported in a message box.
        /// </summary>
        private bool SaveAsDocument()
        {
            bool saved = false;

            saveFileDialogDocument.FileName = Document.Filename;
            DialogResult dlgResult = saveFileDialogDocument.ShowDialog();
            if (dlgResult == DialogResult.OK)
            {
                saved = SaveDocument(saveFileDialogDocument.FileName);
            }

            return saved;
        }

        /// <summary>
        /// An empty filename returns false without a message. After a successful SaveAs the
        /// document's own Filename is stored as the last used document for the next start.
        /// </summary>
        public bool SaveDocument(string filename, bool silent = false)
        {
            bool saved = false;

            if (!string.IsNullOrEmpty(filename))
            {
                if (Document.SaveAs(filename))
                {
                    Program.Options.LastUsedDocumentFilename = Document.Filename;
                    saved = true;
                }
                else if (!silent)
                {
                    MessageBox.Show(string.Format("Error saving document file {0}", filename),
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            return saved;
        }

        /// <summary>
        /// No prompt when unmodified. When modified and silent, changes are discarded without
        /// saving. Otherwise Yes saves first and closes only if the save worked, No discards, and
        /// Cancel returns false. Each true result passes through DoCloseDocument, so detection is
        /// off afterwards.
        /// </summary>
        private bool CloseDocument(bool silent = false)
        {
            if (!Document.Modified)
            {
                DoCloseDocument();
                return true;
            }

            // is document is modified and no ModifyAllowed property has been set,
            // raise a dialog asking the user to save & close or cancel
            if (silent)
            {
                DoCloseDocument();
                return true;
            }

            switch (MessageBox.Show("Document is modified. Save?", "Close", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    // SaveDocument may open Save As for an unnamed document. Cancelling that
                    // dialog counts as a failed save and keeps the document open.
                    if (SaveDocument())
                    {
                        DoCloseDocument();
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                case DialogResult.No:
                    DoCloseDocument();
                    return true;

                case DialogResult.Cancel:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Detection is stopped first so no detected device is added to the document while it is
        /// being closed. A small progress window is shown, centred on this form, while
        /// Document.Close runs, and it is disposed afterwards.
        /// </summary>
        private void DoCloseDocument()
        {
            AutoDetectionEnabled = false;
            CloseDocumentForm closeForm = new CloseDocumentForm();
            closeForm.Show();
            // Centring example: form Top 100 and Height 600, progress window Height 100, gives Top
            // = 100 + (600 - 100) / 2 = 350. Left is worked out the same way from the widths.
            closeForm.Top = Top + (Height - closeForm.Height) / 2;
            closeForm.Left = Left + (Width - closeForm.Width) / 2;
            // Update paints the invalidated parts of this form before Document.Close, which runs
            // on this thread.
            Update();
            Document.Close();

            closeForm.Hide();
            closeForm.Dispose();

        }
        #endregion

        #region Idle

        /// <summary>
        /// Runs on every timer tick, in this order. The script is polled, queued AppTask requests
        /// are handled, detected devices are merged, the title and status bar are updated, device
        /// and log views are refreshed, a due list update is applied, and a pending shutdown
        /// request closes the form last, after the tick's work is done.
        /// </summary>
        private void Idle()
        {
            PollScript();

            // give the AppTask handler a chance to handle any requests
            AppTask.Handler.HandleRequests();

            HandleAutoDetection();
            
            UpdateControls();
            Obnenex.Device.Manager.UpdateViews();
            Obnenex.SystemLog.UpdateViews();
            HandleUpdateDevicesListView();

            HandleShutdownRequest();
        }
        #endregion

        #region Device list view

        #region Handling device list view
        /// <summary>
        /// BackColor is assigned only when it differs, because this runs on every tick and an
        /// unconditional assignment would repaint the list each time.
        /// </summary>
        private void UpdateBackgroundColor()
        {
            if (listViewDevices.BackColor != Program.BackgroundColor)
            {
                listViewDevices.BackColor = Program.BackgroundColor;
            }
        }

        /// <summary>
        /// Always asks for a full rebuild, which clears and re-adds every row. With handleNow it is
        /// applied at once; otherwise it waits for the delay check in HandleUpdateDevicesListView.
        /// </summary>
        public void RefreshDevicesListView(bool handleNow = false)
        {
            UpdateDevicesListView(true);

            if (handleNow)
            {
                HandleUpdateDevicesListViewNow();
            }
        }

        /// <summary>
        /// Together these fields delay list updates. A request records its time, and
        /// HandleUpdateDevicesListView applies it only after no new request has come in for
        /// UpdateDevicesListViewDelayMilliseconds.
        /// </summary>
        bool _requestUpdateDevicesListView = false;
        DateTime _lastRequestUpdateDevicesListView;
        bool _requestUpdateDevicesListViewRefreshItemsList = false;
        /// <summary>
        /// Each call moves the deadline back. With a 500 ms delay and requests at 0, 300 and 600
        /// ms, the update runs on the first tick after 1100 ms. A full-rebuild request stays set
        /// until that update, so a later incremental request cannot downgrade it.
        /// </summary>
        public void UpdateDevicesListView(bool refreshItemsList = false)
        {
            _requestUpdateDevicesListView = true;
            _lastRequestUpdateDevicesListView = DateTime.Now;

            // once this is set, it will be reset at next update
            if (refreshItemsList)
            {
                _requestUpdateDevicesListViewRefreshItemsList = true;
            }
        }

        private void HandleUpdateDevicesListView()
        {
            // The comparison is strictly greater, so with a delay of 0 any tick after the request
            // qualifies.
            if (_requestUpdateDevicesListView && (DateTime.Now - _lastRequestUpdateDevicesListView).TotalMilliseconds > Program.Options.UpdateDevicesListViewDelayMilliseconds)
            {
                HandleUpdateDevicesListViewNow();
            }
            // Runs on every tick, whether or not an update was pending, so a changed background
            // color is picked up without a refresh.
            UpdateBackgroundColor();
        }

        /// <summary>
        /// Applies whatever kind of update is pending and then clears both flags. A new sorter
        /// object is passed each time, and UpdateListView copies the previous sort mode into it.
        /// </summary>
        private void HandleUpdateDevicesListViewNow()
        {
            UpdateListView(
                listViewDevices,
                Document.Devices,
                DevicesListViewColumnCount,
                DevicesListViewColumnTexts,
                DevicesListViewColumnWidths,
                GetDeviceColumnText,
                new DevicesListViewSorter(),
                _requestUpdateDevicesListViewRefreshItemsList
                );

            _requestUpdateDevicesListView = false;
            _requestUpdateDevicesListViewRefreshItemsList = false;
        }

        /// <summary>
        /// Lets UpdateListView fetch cell text without knowing the device columns.
        /// GetDeviceColumnText is the only function passed in.
        /// </summary>
        public delegate string GetColumnTextDelegate(Device device, int column);

        /// <summary>
        /// Maps a column index to its text. An index not listed gives "". The address, mask,
        /// gateway and firmware-version cells call ToString on the device values, so those values
        /// must not be null.
        /// </summary>
        string GetDeviceColumnText(Device device, int column)
        {
            string columnText = "";

            switch (column)
            {
                case DevicesListViewAddressColumn:              columnText = device.IPAddress.ToString(); break;
                case DevicesListViewSubnetMaskColumn:           columnText = device.SubnetMask.ToString(); break;
                case DevicesListViewDefaultGatewayColumn:       columnText = device.DefaultGateway.ToString(); break;
                case DevicesListViewNameColumn:                 columnText = device.Name; break;
                case DevicesListViewModelNameColumn:            columnText = device.ModelName; break;
                case DevicesListViewProductTypeColumn:          columnText = device.ProductType; break;
                case DevicesListViewSerialNumberColumn:         columnText = device.SerialNumber; break;
                case DevicesListViewMacAddressColumn:           columnText = device.MacAddress; break;
                case DevicesListViewFirmwareVersionColumn:      columnText = device.FirmwareVersion.ToString(); break;
                case DevicesListViewStatusColumn:               columnText = device.StateString; break;
            }

            return columnText;
        }

        /// <summary>
        /// Two modes. A full refresh clears the rows and rebuilds them from the devices the filter
        /// includes. An incremental update drops rows whose device has no address match in the
        /// list, updates rows that still exist and appends new ones. Both save the selection first,
        /// re-sort with the previous sort mode, restore the selection by device reference, and run
        /// between BeginUpdate and EndUpdate so the list is redrawn once.
        /// </summary>
        private void UpdateListView(
            System.Windows.Forms.ListView listView,
            List<Device> devices,
            int columnCount,
            string[] columnTexts,
            int[] columnWidths,
            GetColumnTextDelegate getColumnTextDelegate,
            IComparer listViewItemSorter,
            bool refreshItemsList = false)
        {
            // The selection is captured before any row is removed or cleared, since clearing the
            // items loses it.
            List<Device> selectedDevices = GetSelectedDevices();

            listView.BeginUpdate();

            int currentColumnCount = listView.Columns.Count;

            // remember list sorting mode
            int sortMode = 0;
            // The sort mode is read from the old sorter, or stays 0 (unsorted) when there is none,
            // as on the first call. The sorter is then detached so rows added below are not
            // re-sorted one by one.
            if (listView.ListViewItemSorter as DevicesListViewSorter != null)
            {
                sortMode = (listView.ListViewItemSorter as DevicesListViewSorter).SortMode;
            }

            // disable list view sorting
            listView.ListViewItemSorter = null;

            // remove redundant columns
            while (currentColumnCount > columnCount)
            {
                // Extra columns are removed from the end until the count matches.
                listView.Columns.RemoveAt(--currentColumnCount);
            }

            // update column headers
            for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
            {
                // An existing header is rewritten, and its width reset, only when its caption
                // differs, so a width the user set survives as long as the caption stays the same.
                if (columnIndex < currentColumnCount)
                {
                    // update existing column
                    if (listView.Columns[columnIndex].Text != columnTexts[columnIndex])
                    {
                        listView.Columns[columnIndex].Text = columnTexts[columnIndex];
                        listView.Columns[columnIndex].Width = columnWidths[columnIndex];
                    }
                }
                else
                {
                    // add new column
                    listView.Columns.Add(new ColumnHeader());
                    listView.Columns[columnIndex].Text = columnTexts[columnIndex];
                    listView.Columns[columnIndex].Width = columnWidths[columnIndex];
                }
            }

            if (refreshItemsList)
            {
                // Full rebuild. Column 0 becomes the item's Text and every other column a subitem
                // in order, so a subitem's index equals its column index, which the sorter and the
                // incremental path rely on.
                listView.Items.Clear();
                foreach (Device item in devices)
                {
                    // Devices the active filter excludes get no row.
                    if (_deviceFilter == null || _deviceFilter.IsDeviceIncluded(item))
                    {
                        ListViewItem listViewItem = new ListViewItem();
                        for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                        {
                            string columnText = getColumnTextDelegate(item, columnIndex);
                            if (columnIndex == 0)
                            {
                                listViewItem.Text = columnText;
                            }
                            else
                            {
                                listViewItem.SubItems.Add(new ListViewItem.ListViewSubItem(listViewItem, columnText));
                            }
                        }
                        // The row's Tag holds the device. GetSelectedDevices, the lookup by
                        // address and the selection restore all read it.
                        listViewItem.Tag = item;
                        listView.Items.Add(listViewItem);

                        UpdateDeviceListViewItemColor(listViewItem, item);
                    }
                }
            }
            else
            {
                // remove orphans
                int listViewItemIndex = 0;
                // Walks by index and advances only when nothing was removed, because RemoveAt
                // shifts the later rows down. A row goes when its Tag is not a device or no device
                // in the list has a matching IPAddress.
                while (listViewItemIndex < listView.Items.Count)
                {
                    Device device = listView.Items[listViewItemIndex].Tag as Device;
                    if (device == null || devices.Find(d => d.IPAddress == device.IPAddress) == null)
                    {
                        listView.Items.RemoveAt(listViewItemIndex);
                    }
                    else
                    {
                        listViewItemIndex++;
                    }
                }

                // look for new members
                foreach (Device device in devices)
                {
                    if (_deviceFilter == null || _deviceFilter.IsDeviceIncluded(device))
                    {
                        // An existing row is found by address comparison. Only cells whose text
                        // changed are written, which limits redrawing on every update.
                        ListViewItem listViewItem = FindDeviceListViewItem(listView, device);
                        if (listViewItem != null)
                        {
                            // existing member: update list view item
                            for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                            {
                                string columnText = getColumnTextDelegate(device, columnIndex);
                                if (listViewItem.SubItems[columnIndex].Text != columnText)
                                {
                                    listViewItem.SubItems[columnIndex].Text = columnText;
                                }
                            }
                            UpdateDeviceListViewItemColor(listViewItem, device);
                        }
                        else
                        {
                            // new member: add list view item
                            listViewItem = new ListViewItem();
                            // Builds a new row the same way the full-rebuild path does, with
                            // column 0 as Text and the rest as subitems.
                            for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                            {
                                string columnText = getColumnTextDelegate(device, columnIndex);
                                if (columnIndex == 0)
                                {
                                    listViewItem.Text = columnText;
                                }
                                else
                                {
                                    listViewItem.SubItems.Add(new ListViewItem.ListViewSubItem(listViewItem, columnText));
                                }
                            }
                            listViewItem.Tag = device;
                            listView.Items.Add(listViewItem);

                            UpdateDeviceListViewItemColor(listViewItem, device);
                        }
                    }
                }
            }

            // restore list sorting mode
            listView.ListViewItemSorter = listViewItemSorter;
            (listView.ListViewItemSorter as DevicesListViewSorter).SortMode = sortMode;

            // re-sort the list view
            listView.Sort();

            // restore selection
            int firstSelectedIndex = -1;
            // The sorter passed in now carries the saved mode (as a DevicesListViewSorter), and
            // the list has been sorted. Selection is then reapplied by device reference, so the
            // same devices stay selected even if their rows moved. The first selected row in the
            // new order is scrolled into view.
            for (int index=0; index<listViewDevices.Items.Count; index++)
            {
                Device device = listViewDevices.Items[index].Tag as Device;
                if (device != null)
                {
                    bool selected = selectedDevices.Find(x => x == device) != null;

                    listViewDevices.Items[index].Selected = selected;

                    if (selected && firstSelectedIndex < 0)
                    {
                        firstSelectedIndex = index;
                    }
                }
            }

            if (firstSelectedIndex >= 0)
            {
                listViewDevices.EnsureVisible(firstSelectedIndex);
            }

            // Ends the update batch begun above, so the list is redrawn once for all the changes.
            listView.EndUpdate();
        }

        /// <summary>
        /// Does nothing when colors are switched off. Otherwise ForeColor is written only when it
        /// changes, since this runs for every row on every refresh.
        /// </summary>
        void UpdateDeviceListViewItemColor(ListViewItem lvi, Device device)
            {
            if (UseDeviceListColors)
            {
                Color deviceForeColor = GetDeviceForeColor(device);
                if (lvi.ForeColor != deviceForeColor)
                {
                    lvi.ForeColor = deviceForeColor;
                }
            }
        }

        /// <summary>
        /// Examples: a ForcedOffline device gives gray, a Disconnected device that reports itself
        /// unreachable gives red, any other Disconnected device and Connecting or Connected devices
        /// give black, and any other state keeps the dark-red default.
        /// </summary>
        Color GetDeviceForeColor(Device device)
        {
            Color color = DeviceUnknownStateForeColor;
            switch (device.State)
            {
                case Device.States.ForcedOffline: color = DeviceOfflineForeColor; break;
                case Device.States.Disconnected:
                    if (device.IsUnreachable())
                    {
                        color = DeviceUnreachableForeColor;
                    }
                    else
                    {
                        color = DeviceDisconnectedForeColor;
                    }
                    break;
                case Device.States.Connecting: color = DeviceConnectingForeColor; break;
                case Device.States.Connected: color = DeviceConnectedForeColor; break;
            }
            return color;
        }

        /// <summary>
        /// Linear search comparing addresses with CompareIPAddresses; the first match is returned,
        /// or null. DevicesUpdated calls it once per updated device, so its cost grows with the
        /// list size.
        /// </summary>
        ListViewItem FindDeviceListViewItem(ListView listView, Device device)
        {
            foreach (ListViewItem item in listView.Items)
            {
                if (item.Tag is Device && (Obnenex.IPUtils.CompareIPAddresses((item.Tag as Device).IPAddress, device.IPAddress) == 0))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Sort-mode encoding: 0 is unsorted, +n sorts ascending by column n-1, and -n sorts
        /// descending. Clicking the current column flips the sign; any other column starts
        /// ascending. Example: mode 4 (Name ascending), click column 3 gives -4, click again gives
        /// 4, click column 0 gives 1. The list's sorter must be a DevicesListViewSorter, which
        /// UpdateListView installs.
        /// </summary>
        void SortDevicesListView(ListView listView, int column)
        {
            int sortMode = (listView.ListViewItemSorter as DevicesListViewSorter).SortMode;
            if (sortMode == 0)
            {
                sortMode = column + 1;
            }
            else if (Math.Abs(sortMode) == column + 1)
            {
                sortMode = 0 - sortMode;
            }
            else
            {
                sortMode = column + 1;
            }
            DeviceListSortMode = sortMode;
        }

        /// <summary>
        /// The getter returns 0 when no sorter is installed, since that exception is swallowed. The
        /// setter applies and sorts when it can, but always stores the value in the options, even
        /// if applying it failed.
        /// </summary>
        int DeviceListSortMode
        {
            get
            {
                int sortMode = 0;
                try
                {
                    sortMode = (listViewDevices.ListViewItemSorter as DevicesListViewSorter).SortMode;
                }
                catch (Exception)
                {
                }

                return sortMode;
            }

            set
            {
                try
                {
                    (listViewDevices.ListViewItemSorter as DevicesListViewSorter).SortMode = value;
                    listViewDevices.Sort();
                }
                catch (Exception)
                {
                }

                Program.Options.DeviceListSortMode = value;
            }
        }

        /// <summary>
        /// Refreshes one existing row in place, as the incremental path does. The row must already
        /// have a subitem for every column, or indexing SubItems throws.
        /// </summary>
        private void UpdateListViewItem(ListViewItem listViewItem, Device item, int columnCount, GetColumnTextDelegate getColumnTextDelegate)
        {
            for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
            {
                string columnText = getColumnTextDelegate(item, columnIndex);
                if (listViewItem.SubItems[columnIndex].Text != columnText)
                {
                    listViewItem.SubItems[columnIndex].Text = columnText;
                }
            }

            UpdateDeviceListViewItemColor(listViewItem, item);
        }
        #endregion

        #region Device list view sorting

        /// <summary>
        /// Compares two list rows using their displayed cell text, not the device objects, with the
        /// column order from DevicesListSortColumns and the comparison kind from ColumnTypes.
        /// </summary>
        public class DevicesListViewSorter : IComparer
        {
            int _sortMode = 0;
            public int SortMode { get { return _sortMode; } set { _sortMode = value; } }
            #region IComparer Members

            /// <summary>
            /// Columns are tried in order until one gives a non-zero result. Mode 0 leaves every
            /// pair equal. In descending mode the final result is negated, so the tie-breaking
            /// columns are reversed too.
            /// </summary>
            public virtual int Compare(object obj1, object obj2)
            {
                int result = 0;

                if(_sortMode != 0)
                {
                    // Example: mode -5 selects row 4, {4, 0, 3}, so Model is compared first, then
                    // Address, then Name, all descending.
                    int[] columns = DevicesListSortColumns[Math.Abs(_sortMode) - 1];
                    for (int sortIndex = 0; result == 0 && sortIndex < columns.Length; sortIndex++)
                    {
                        int column = columns[sortIndex];

                        ColumnType columnType = ColumnTypes[column];
                        switch (columnType)
                        {
                            #region String
                            case ColumnType.String:
                                string str1 = (obj1 as ListViewItem).SubItems[column].Text;
                                string str2 = (obj2 as ListViewItem).SubItems[column].Text;
                                // string.CompareTo compares by the current culture's rules, so
                                // letter case and accents follow that culture.
                                result = str1.CompareTo(str2);
                                break;
                            #endregion

                            #region IPAddress
                            case ColumnType.IPAddress:
                                string s1 = (obj1 as ListViewItem).SubItems[column].Text;
                                string s2 = (obj2 as ListViewItem).SubItems[column].Text;

                                IPAddress a1;
                                // Both cells must parse as addresses. If either fails, for example
                                // an empty cell, the two cells are compared as text instead.
                                bool ok1 = IPAddress.TryParse(s1, out a1);

                                IPAddress a2;
                                bool ok2 = IPAddress.TryParse(s2, out a2);
                                
                                if (ok1 && ok2)
                                {
                                    byte[] ipBytes1 = a1.GetAddressBytes();
                                    byte[] ipBytes2 = a2.GetAddressBytes();

                                    for (int i = 0; result == 0 && i < ipBytes1.Length && i < ipBytes2.Length; i++)
                                    {
                                        if (ipBytes1[i] < ipBytes2[i])
                                        {
                                            result = -1;
                                        }
                                        else if (ipBytes2[i] < ipBytes1[i])
                                        {
                                            result = +1;
                                        }
                                    }
                                }
                                else
                                {
                                    result = s1.CompareTo(s2);
                                }

                                break;

                            #endregion

                            default:
                                break;
                        }
                    }
                }

                // A positive mode keeps the result and a negative mode reverses it. With mode 0
                // the result is 0 either way.
                if (_sortMode > 0)
                {
                    return result;
                }
                else
                {
                    return -result;
                }
            }
            #endregion
        }
        #endregion
        #endregion

        #region Devices

        /// <summary>
        /// Adapter registered with Obnenex.Device.Manager. The manager calls DevicesUpdated on its
        /// views, and Idle triggers that through UpdateViews, and this class hands the call to the
        /// form.
        /// </summary>
        private class DeviceManagerView : Obnenex.Device.Manager.View
        {
            private MainForm _mainForm;

            public DeviceManagerView(MainForm mainForm)
            {
                _mainForm = mainForm;
            }

            public override void DevicesUpdated(List<Obnenex.Device> updatedDevices)
            {
                _mainForm.DevicesUpdated(updatedDevices);
            }
        }

        /// <summary>
        /// Updates the rows of changed devices in place without a rebuild. Entries that are not
        /// this application's Device type, or that have no row (for example hidden by the filter),
        /// are skipped. For a device that is no longer connected, its connected-device windows are
        /// closed.
        /// </summary>
        public void DevicesUpdated(List<Obnenex.Device> updatedDevices)
        {
            foreach (Obnenex.Device obnenexDevice in updatedDevices)
            {
                Device device = obnenexDevice as Device;
                if (device != null)
                {
                    ListViewItem listViewItem = FindDeviceListViewItem(listViewDevices, device);
                    if (listViewItem != null)
                    {
                        // existing member: update list view item
                        UpdateListViewItem(listViewItem, device, DevicesListViewColumnCount, GetDeviceColumnText);

                        if(!device.IsConnected())
                        {
                            // close all its device views
                            ViewManager.CloseAllConnectedDeviceViews(device);
                        }
                    }
                }
            }
        }

        #endregion

        #region Device auto detection

        /// <summary>
        /// When true, HandleDetectedDevices logs why each detected entry was skipped, added or
        /// merged.
        /// </summary>
        public static bool DebugDetectedDevices = false;

        /// <summary>
        /// Called from Idle on every tick: detected devices are merged first, then a detection
        /// timeout may be reported.
        /// </summary>
        private void HandleAutoDetection()
        {
            HandleDetectedDevices();
            HandleDeviceDetectionTimeout();
        }

        /// <summary>
        /// Works only while the document allows changes; AddDevice turns that off while its dialog
        /// is open. Each entry must pass the null checks, the blacklist and whitelist filter, and
        /// the brand check. It is then added as a new device, or merged into the device with the
        /// same address.
        /// </summary>
        private void HandleDetectedDevices()
        {
            if (_document.ModifyAllowed)
            {
                foreach (DeviceDetector.DetectedDevice detectedDevice in DeviceDetector.GetDetectedDevices())
                {
                    if (detectedDevice == null)
                    {
                        if (DebugDetectedDevices)
                        {
                            Obnenex.SystemLog.Debug(string.Format("Detected device: detectedDevice == null"));
                        }

                        continue;
                    }

                    if (detectedDevice.IPAddress == null)
                    {
                        if (DebugDetectedDevices)
                        {
                            Obnenex.SystemLog.Debug(string.Format("Detected device: detectedDevice.IPAddress == null"));
                        }

                        continue;
                    }

                    if (!Filter.Manager.IsAllowed(detectedDevice.IPAddress))
                    {
                        if (DebugDetectedDevices)
                        {
                            Obnenex.SystemLog.Debug(string.Format("Detected new {0} via {1}: device is not allowed",
                                detectedDevice.IPAddress, detectedDevice.DetectionType));
                        }
                        continue;
                    }

                    // With third-party devices hidden, the manufacturer name must contain one of
                    // OurBrands, ignoring case. An empty or missing name counts as third-party and
                    // is skipped.
                    if (!Program.Options.ShowThirdPartyDevices && !IsOurBrand(detectedDevice.ManufacturerName))
                    {
                        if(DebugDetectedDevices)
                        {
                            Obnenex.SystemLog.Debug(string.Format("Detected {0} via {1}: ignore third-party device from {2}", 
                                detectedDevice.IPAddress, detectedDevice.DetectionType, detectedDevice.ManufacturerName));
                        }
                        continue;
                    }

                    // Matching is by address only, so a detected device whose address is already
                    // in the document updates that entry instead of being added again.
                    Device device = _document.FindDevice(detectedDevice.IPAddress);

                    if (device == null)
                    {
                        if(DebugDetectedDevices)
                        {
                            Obnenex.SystemLog.Debug(string.Format("Detected new {0} via {1}: add new device", 
                                detectedDevice.IPAddress, detectedDevice.DetectionType));
                        }

                        // The second argument, taken from the options, says whether an
                        // auto-detected device marks the document modified. The list update is the
                        // delayed incremental kind, so a burst of detections causes one refresh.
                        _document.AddDevice(new Device(detectedDevice, false), Program.Options.DocumentModifiedOnAutoDetection);
                        UpdateDevicesListView();
                    }
                    else
                    {
                        if (DebugDetectedDevices)
                        {
                            Obnenex.SystemLog.Debug(string.Format("Detected {0} via {1}: update existing device", 
                                detectedDevice.IPAddress, detectedDevice.DetectionType));
                        }

                        // An existing device takes in the new detection data. No list update is
                        // requested here.
                        device.AddDetectedDeviceInfo(detectedDevice, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive substring test. For example, manufacturer "Acme Corporation" matches
        /// brand "acme". A null or empty manufacturer name always returns false.
        /// </summary>
        private bool IsOurBrand(string manufacturerName)
        {
            if (string.IsNullOrEmpty(manufacturerName))
            {
                return false;
            }

            foreach (string ourBrand in Program.Options.OurBrands)
            {
                if (manufacturerName.ToLower().IndexOf(ourBrand.ToLower()) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The error is acknowledged before the message box, so later ticks, which keep running
        /// while the box is open, do not report it again. OK restarts detection by stopping and
        /// starting it. Cancel leaves it running. With reporting turned off, the error is
        /// acknowledged without a message.
        /// </summary>
        private void HandleDeviceDetectionTimeout()
        {
            if (AutoDetectionEnabled && DeviceDetector.IsDetectionTimeoutError())
            {
                DeviceDetector.AcknowledgeDetectionTimeoutError();
                if (Program.Options.ReportUPnPDetectionTimeout && MessageBox.Show(@"Automatic device detection did not detect any device yet.
If you know that there are devices on your network, then please diagnose UPnP detection.
You might need to change network settings in your Windows system, or in the network.
Please refer to the troubleshooting guide (Help > UPnP Troubleshooting).

Press OK to restart auto detection, or Cancel to leave the process running as it is.",
                     "UPnP Detection Timeout", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    AutoDetectionEnabled = false;
                    AutoDetectionEnabled = true;
                }
            }
        }
        #endregion

        #region User interface

        #region Update controls

        /// <summary>
        /// Runs on every tick. It refreshes the title, the mode label, the detection texts, the
        /// device count and the script status. Each value is written only when its text changed, to
        /// avoid flicker from repeated assignments.
        /// </summary>
        private void UpdateControls()
        {
            // update form title
            string mainFormText = string.Format("GARTETRO Device Manager - {0}", Document.Title);
            if (Text != mainFormText)
            {
                Text = mainFormText;
            }

            // read-only status
            string modeString = "";
            // ReadWrite shows "Online", Offline shows "OFFLINE" and ReadOnly shows "READ-ONLY".
            // Any other mode leaves the text empty.
            switch (Program.Mode)
            {
                case Program.Modes.ReadWrite:
                    modeString = "Online";
                    break;
                case Program.Modes.Offline:
                    modeString = "OFFLINE";
                    break;
                case Program.Modes.ReadOnly:
                    modeString = "READ-ONLY";
                    break;
            }
            if (toolStripStatusLabelMode.Text != modeString)
            {
                toolStripStatusLabelMode.Text = modeString;
                // The background is set only together with a changed text: the normal control
                // color for online, and the Info color to highlight offline or read-only.
                switch (Program.Mode)
                {
                    case Program.Modes.ReadWrite:
                        toolStripStatusLabelMode.BackColor = SystemColors.Control;
                        break;
                    case Program.Modes.Offline:
                    case Program.Modes.ReadOnly:
                        toolStripStatusLabelMode.BackColor = SystemColors.Info;
                        break;
                }
            }

            // auto detection enabled
            bool autoDetectionEnabled = AutoDetectionEnabled;
            // The menu text names the action a click would take, while the status label below
            // states the current state.
            string autoDetectionEnabledMenuString = string.Format("{0} device auto detection", autoDetectionEnabled ? "Disable" : "Enable");
            if (autoDetectionEnabledToolStripMenuItem.Text != autoDetectionEnabledMenuString)
            {
                autoDetectionEnabledToolStripMenuItem.Text = autoDetectionEnabledMenuString;
            }

            string autoDetectionEnabledLabelString = string.Format("Auto detection is {0}", autoDetectionEnabled ? "Enabled" : "Disabled");
            if (toolStripStatusLabelAutoDetectionEnabled.Text != autoDetectionEnabledLabelString)
            {
                toolStripStatusLabelAutoDetectionEnabled.Text = autoDetectionEnabledLabelString;
            }

            // device count
            int deviceCount = Document.Devices.Count;
            string deviceCountString;
            // Without a filter the count covers the whole document. With one it shows the rows
            // actually in the list, for example "Showing 3 of 12 devices". The plural follows the
            // total, so one device gives "Showing 1 of 1 device".
            if (_deviceFilter == null)
            {
                deviceCountString = string.Format("Device list has {0} device{1}", deviceCount, deviceCount == 1 ? "" : "s");
            }
            else
            {
                int deviceListViewItemCount = 0;
                try
                {
                    // A failure while reading the row count leaves it at 0 instead of breaking the
                    // status update.
                    deviceListViewItemCount = listViewDevices.Items.Count;
                }
                catch
                {

                }
                deviceCountString = string.Format("Showing {0} of {1} device{2}", deviceListViewItemCount, deviceCount, deviceCount == 1 ? "" : "s");
            }

            if (toolStripStatusLabelDeviceCount.Text != deviceCountString)
            {
                toolStripStatusLabelDeviceCount.Text = deviceCountString;
            }

            // script status
            string scriptStatusString = IsScriptRunning() ?
                string.Format("Script {0} running", Path.GetFileNameWithoutExtension(_script.Filename)) :
                "Script not running";

            // The label shows the script's file name without folder or extension while it runs.
            if (toolStripStatusLabelScriptStatus.Text != scriptStatusString)
            {
                toolStripStatusLabelScriptStatus.Text = scriptStatusString;
            }
        }

        /// <summary>
        /// Returns whether the item ends up visible. An enabled item is always shown. A disabled
        /// one is shown only when ShowDisabledMenuItems is set. Callers combine these results for
        /// each group to decide which separators to show.
        /// </summary>
        private bool EnableMenuItem(ToolStripMenuItem menuItem, bool enabled)
        {
            if (enabled)
            {
                if (DebugMenu)
                {
                    Obnenex.SystemLog.Debug(string.Format("MenuItem \"{0}\" is enabled and visible", menuItem.Text));
                }
                menuItem.Enabled = true;
                menuItem.Visible = true;
                return true;
            }
            else
            {
                if (DebugMenu)
                {
                    Obnenex.SystemLog.Debug(string.Format("MenuItem \"{0}\" is disabled and {1}", menuItem.Text, ShowDisabledMenuItems ? "visible" : "invisible"));
                }
                menuItem.Enabled = false;
                menuItem.Visible = ShowDisabledMenuItems;
                return ShowDisabledMenuItems;
            }
        }

        private void ShowToolStripSeparator(ToolStripSeparator toolStripSeparator, bool visible)
        {
            if (DebugMenu)
            {
                Obnenex.SystemLog.Debug(string.Format("ToolStripSeparator \"{0}\" is {1}", toolStripSeparator.Name, visible ? "visible" : "invisible"));
            }
            toolStripSeparator.Visible = visible;
        }
        /// <summary>
        /// Recomputed each time the menu bar activates. Each menu is split into groups, and a group
        /// flag is true when any of its items is visible. A separator is shown only when a visible
        /// group is above it and another below it, so menus never start or end with a separator or
        /// show two in a row.
        /// </summary>
        private void UpdateMenuItems()
        {
            Cursor oldCursor = Cursor;
            Cursor = Cursors.WaitCursor;

            bool modeReadWrite = (Program.Mode == Program.Modes.ReadWrite);
            bool modeOffline = (Program.Mode == Program.Modes.Offline);
            bool modeReadOnly = (Program.Mode == Program.Modes.ReadOnly);

            // Offline mode is left out, so most device actions are available only in read-write or
            // read-only mode.
            bool modeOnlineOrRO = modeReadWrite | modeReadOnly;

            List<Device> selectedDevices = GetSelectedDevices();
            bool selectedDevicesLoaded = selectedDevices != null && selectedDevices.Count > 0;
            bool selectedSingleDeviceLoaded = selectedDevicesLoaded && selectedDevices.Count == 1;

            #region File
            bool showSeparator1 = false;

            // The non-short-circuit | makes EnableMenuItem run for every item, even when the flag
            // is already true. With || on the right, later items would keep a stale state.
            showSeparator1 = EnableMenuItem(newToolStripMenuItem, true) | showSeparator1;

            showSeparator1 = EnableMenuItem(openToolStripMenuItem, true) | showSeparator1;

            showSeparator1 = EnableMenuItem(saveToolStripMenuItem, modeOnlineOrRO) | showSeparator1;

            showSeparator1 = EnableMenuItem(saveAsToolStripMenuItem, modeOnlineOrRO) | showSeparator1;

            bool showSeparator2 = false;

            showSeparator2 = EnableMenuItem(takeSnapshotToolStripMenuItem, modeOnlineOrRO) | showSeparator2;

            showSeparator2 = EnableMenuItem(openSnapshotToolStripMenuItem, true) | showSeparator2;

            bool showSeparator6 = false;

            showSeparator6 = EnableMenuItem(exitToolStripMenuItem, true) | showSeparator6;

            // Example: if both snapshot items were hidden, separator 2 would be hidden while
            // separator 6 still shows, because Exit follows it.
            ShowToolStripSeparator(toolStripSeparator6, showSeparator1 && (showSeparator2 || showSeparator6));
            ShowToolStripSeparator(toolStripSeparator2, showSeparator2 && showSeparator6);

            #endregion

            #region Edit
            bool showEditSeparator1 = false;

            showEditSeparator1 = EnableMenuItem(autoDetectionEnabledToolStripMenuItem, modeOnlineOrRO) | showEditSeparator1;

            showEditSeparator1 = EnableMenuItem(scanForDevicesToolStripMenuItem, modeOnlineOrRO) | showEditSeparator1;

            // Add / remove (separator 7)
            bool showEditSeparator7 = false;

            showEditSeparator7 = EnableMenuItem(addDeviceToolStripMenuItem, modeOnlineOrRO) | showEditSeparator7;

            showEditSeparator7 = EnableMenuItem(editSelectedDeviceToolStripMenuItem, modeOnlineOrRO && CanEdit(selectedDevices)) | showEditSeparator7;

            // || is used here, but EnableMenuItem is on its left, so it is still called for this
            // item every time.
            showEditSeparator7 = EnableMenuItem(editServerSideToursToolStripMenuItem, modeOnlineOrRO && selectedSingleDeviceLoaded && CanEditServerSideTours(selectedDevices)) || showEditSeparator7;

            showEditSeparator7 = EnableMenuItem(removeSelectedDeviceToolStripMenuItem, modeOnlineOrRO && CanDelete(selectedDevices)) | showEditSeparator7;

            showEditSeparator7 = EnableMenuItem(removeAllDevicesToolStripMenuItem, modeOnlineOrRO && CanDeleteAll()) | showEditSeparator7;

            showEditSeparator7 = EnableMenuItem(filterToolStripMenuItem, modeOnlineOrRO && selectedDevicesLoaded) | showEditSeparator7;
            showEditSeparator7 = EnableMenuItem(addToBlacklistToolStripMenuItem, modeOnlineOrRO && selectedDevicesLoaded) | showEditSeparator7;
            showEditSeparator7 = EnableMenuItem(addToWhitelistToolStripMenuItem, modeOnlineOrRO && selectedDevicesLoaded) | showEditSeparator7;

            bool showEditSeparatorFind = false;

            // Find is enabled only when the document has at least one device. Select all is always
            // enabled.
            showEditSeparatorFind = EnableMenuItem(findToolStripMenuItem, CanDeleteAll()) | showEditSeparatorFind;

            showEditSeparatorFind = EnableMenuItem(selectAllDevicesToolStripMenuItem, true) | showEditSeparatorFind;

            ShowToolStripSeparator(toolStripSeparator7, showEditSeparator1 && (showEditSeparator7 || showEditSeparatorFind));
            ShowToolStripSeparator(toolStripSeparator1, showEditSeparator7 && showEditSeparatorFind);
            #endregion

            #region View
            // Refresh, Logging, Logging log, System log, Events
            bool showViewSeparator1 = false;
            showViewSeparator1 = EnableMenuItem(refreshToolStripMenuItem, modeOnlineOrRO) | showViewSeparator1;

            bool showViewSeparator10 = false;
            showViewSeparator10 = EnableMenuItem(parametersLogToolStripMenuItem, modeOnlineOrRO) | showViewSeparator10;

            bool showViewSeparator11 = false;
            showViewSeparator11 = EnableMenuItem(systemLogToolStripMenuItem, true) | showViewSeparator11;

            // diag
            bool showViewSeparatorDiag = false;
            // Events needs the diagnostics option, an online or read-only mode, and exactly one
            // connected device selected.
            showViewSeparatorDiag = EnableMenuItem(eventsToolStripMenuItem, Program.Options.DiagEventsEnabled && modeOnlineOrRO && CanShowEvents(selectedDevices)) | showViewSeparatorDiag;

            // Same separator rule over the four View groups: a separator shows when any group
            // above it and any group below it have a visible item.
            ShowToolStripSeparator(toolStripSeparator10, showViewSeparator1 && (showViewSeparator10 || showViewSeparator11 || showViewSeparatorDiag));
            ShowToolStripSeparator(toolStripSeparator11, showViewSeparator10 && (showViewSeparator11 || showViewSeparatorDiag));
            ShowToolStripSeparator(toolStripSeparatorDiag, showViewSeparator11 && showViewSeparatorDiag);
            #endregion

            #region Tools
            bool toolsSeparator1 = false;
            toolsSeparator1 = EnableMenuItem(openDeviceWebPageToolStripMenuItem, CanOpenWebPage(selectedDevices)) | toolsSeparator1;
            toolsSeparator1 = EnableMenuItem(showVideoToolStripMenuItem, modeOnlineOrRO && CanShowVideo(selectedDevices)) | toolsSeparator1;
            toolsSeparator1 = EnableMenuItem(runVideoControlInstallerToolStripMenuItem, true) | toolsSeparator1;
            // Ping needs exactly one selected device and works in any mode.
            toolsSeparator1 = EnableMenuItem(pingDeviceToolStripMenuItem, selectedSingleDeviceLoaded) | toolsSeparator1;

            bool toolsSeparatorScripting = false;
            // Both script items follow the scripting-service flag alone; whether a script is
            // running is checked later, in RunScript and StopScript.
            toolsSeparatorScripting = EnableMenuItem(runScriptToolStripMenuItem, Program.ScriptingServiceEnabled) | toolsSeparatorScripting;
            toolsSeparatorScripting = EnableMenuItem(stopRunningScriptToolStripMenuItem, Program.ScriptingServiceEnabled) | toolsSeparatorScripting;

            bool toolsSeparatorRemoveSqrfwRules = false;
            toolsSeparatorRemoveSqrfwRules = EnableMenuItem(toolStripMenuItemRemoveSqrfwRules, Program.SqrfwNoRulesServiceEnabled) | toolsSeparatorRemoveSqrfwRules;

            bool toolsSeparatorOptions = false;
            toolsSeparatorOptions = EnableMenuItem(clearCredentialsCacheToolStripMenuItem, true) | toolsSeparatorOptions;
            toolsSeparatorOptions = EnableMenuItem(optionsToolStripMenuItem, true) | toolsSeparatorOptions;

            // Separator rule over the four Tools groups.
            ShowToolStripSeparator(toolsScriptingToolStripSeparator, toolsSeparator1 && (toolsSeparatorScripting || toolsSeparatorRemoveSqrfwRules || toolsSeparatorOptions));
            ShowToolStripSeparator(toolStripSeparatorRemoveSqrfwRules, toolsSeparatorScripting && (toolsSeparatorRemoveSqrfwRules || toolsSeparatorOptions));
            ShowToolStripSeparator(toolStripSeparatorOptions, toolsSeparatorRemoveSqrfwRules && toolsSeparatorOptions);
            #endregion

            #region Help
            bool helpSeparator1 = false;
            helpSeparator1 = EnableMenuItem(readmeToolStripMenuItem, true) | helpSeparator1;
            helpSeparator1 = EnableMenuItem(uPnPTroubleShootingToolStripMenuItem, true) | helpSeparator1;

            bool helpSeparator2 = false;
            helpSeparator2 = EnableMenuItem(checkForUpdatesToolStripMenuItem, true) | helpSeparator2;
            helpSeparator2 = EnableMenuItem(frequentlyAskedQuestionsToolStripMenuItem, true) | helpSeparator2;

            bool helpSeparatorScripting = false;
            helpSeparatorScripting = EnableMenuItem(scriptFunctionsReferenceToolStripMenuItem, Program.ScriptingServiceEnabled) | helpSeparatorScripting;

            bool helpSeparator3 = false;
            helpSeparator3 = EnableMenuItem(aboutToolStripMenuItem, true) | helpSeparator3;

            // Separator rule over the four Help groups.
            ShowToolStripSeparator(toolStripSeparator9, helpSeparator1 && (helpSeparator2 || helpSeparatorScripting || helpSeparator3));
            ShowToolStripSeparator(helpScriptingToolStripSeparator, helpSeparator2 && (helpSeparatorScripting || helpSeparator3));
            ShowToolStripSeparator(toolStripSeparator5, helpSeparatorScripting && helpSeparator3);
            #endregion

            // Restores the cursor saved at the start, since the capability checks above may take a
            // while.
            Cursor = oldCursor;
        }

        /// <summary>
        /// Returns false, leaving the menu untouched, when nothing is selected. Otherwise it sets
        /// every item and separator and returns true. Several items follow the first selected
        /// device as representative of the whole selection.
        /// </summary>
        private bool UpdateDeviceListContextMenu()
        {
            Cursor oldCursor = Cursor;
            Cursor = Cursors.WaitCursor;

            bool modeReadWrite = (Program.Mode == Program.Modes.ReadWrite);
            bool modeOffline = (Program.Mode == Program.Modes.Offline);
            bool modeReadOnly = (Program.Mode == Program.Modes.ReadOnly);

            bool modeOnlineOrRO = modeReadWrite | modeReadOnly;

            List<Device> selectedDevices = GetSelectedDevices();
            bool selectedDevicesLoaded = selectedDevices != null && selectedDevices.Count > 0;
            bool selectedSingleDeviceLoaded = selectedDevicesLoaded && selectedDevices.Count == 1;

            if (selectedDevices == null || selectedDevices.Count == 0)
            {
                Cursor = oldCursor;
                return false;
            }

            bool separator1 = false;

            #region Edit...
            // Computed once and used for the toggle item, its text and the Reconnect item.
            bool allowForcedOffline = modeOnlineOrRO && CanToggleForcedOffline(selectedDevices);

            separator1 = EnableMenuItem(editToolStripMenuItem1, modeOnlineOrRO && CanEdit(selectedDevices)) | separator1;

            // CanChangeDriver also ticks the entry for the current driver, so the submenu shows it
            // checked when it opens.
            separator1 = EnableMenuItem(changeDriverToolStripMenuItem, modeOnlineOrRO && CanChangeDriver(selectedDevices, changeDriverToolStripMenuItem)) | separator1;

            separator1 = EnableMenuItem(forcedOfflineToolStripMenuItem, allowForcedOffline) | separator1;
            // The text follows the first selected device. If it is forced offline the item reads
            // "Connect", because the toggle turns every selected device to the opposite of the
            // first device's state.
            forcedOfflineToolStripMenuItem.Text = allowForcedOffline && selectedDevices[0].ForcedOffline ? "Connect" : "Force Offline";

            // Reconnect is offered only when the first selected device is not forced offline,
            // matching the check in ReconnectSelectedDevices.
            separator1 = EnableMenuItem(reconnectToolStripMenuItem, allowForcedOffline && !selectedDevices[0].ForcedOffline) | separator1;

            separator1 = EnableMenuItem(deleteToolStripMenuItem, modeOnlineOrRO && CanDelete(selectedDevices)) | separator1;

            separator1 = EnableMenuItem(filterToolStripMenuItem1, modeOnlineOrRO && selectedDevicesLoaded) | separator1;
            separator1 = EnableMenuItem(addToBlacklistToolStripMenuItem1, modeOnlineOrRO && selectedDevicesLoaded) | separator1;
            separator1 = EnableMenuItem(addToWhitelistToolStripMenuItem1, modeOnlineOrRO && selectedDevicesLoaded) | separator1;
            #endregion

            bool separatorTools = false;

            #region Tools...
            separatorTools = EnableMenuItem(openWebPageToolStripMenuItem, CanOpenWebPage(selectedDevices)) | separatorTools;

            separatorTools = EnableMenuItem(rebootDeviceToolStripMenuItem, modeOnlineOrRO && CanReboot(selectedDevices)) | separatorTools;

            separatorTools = EnableMenuItem(factoryDefaultsToolStripMenuItem, modeOnlineOrRO && CanFactoryDefaults(selectedDevices)) | separatorTools;

            separatorTools = EnableMenuItem(identifyDeviceToolStripMenuItem, modeOnlineOrRO && CanIdentify(selectedDevices)) | separatorTools;

            separatorTools = EnableMenuItem(changeNetworkSettingsToolStripMenuItem, modeOnlineOrRO && CanChangeNetworkSettings(selectedDevices)) | separatorTools;

            separatorTools = EnableMenuItem(changePasswordToolStripMenuItem, modeOnlineOrRO && CanChangePassword(selectedDevices)) | separatorTools;

            separatorTools = EnableMenuItem(backupDeviceToolStripMenuItem, modeOnlineOrRO && CanBackupDevice(selectedDevices)) | separatorTools;

            separatorTools = EnableMenuItem(restoreDevicesToolStripMenuItem, modeOnlineOrRO && CanRestoreDevice(selectedDevices)) | separatorTools;

            separatorTools = EnableMenuItem(firmwareUpgradeToolStripMenuItem, modeOnlineOrRO && CanUpgradeFirmware(selectedDevices)) | separatorTools;
            #endregion

            #region Tools...
            bool separatorTools2 = false;

            // The parameters window works in any mode but needs exactly one selected device that
            // supports parameter editing.
            separatorTools2 = EnableMenuItem(parametersToolStripMenuItem, CanEditParameters(selectedDevices)) | separatorTools2;

            separatorTools2 = EnableMenuItem(copyParametersToolStripMenuItem, modeOnlineOrRO && CanCopyParameters(selectedDevices)) | separatorTools2;

            // Paste needs parameter data on the application clipboard. The count check repeats
            // what the early return above already ensures.
            separatorTools2 = EnableMenuItem(pasteParametersToolStripMenuItem, modeOnlineOrRO && selectedDevices.Count > 0 && CanPasteParameters()) | separatorTools2;
            #endregion

            bool separatorTools3 = false;

            #region Tools...
            separatorTools3 = EnableMenuItem(showVideoToolStripMenuItem1, modeOnlineOrRO && CanShowVideo(selectedDevices)) | separatorTools3;

            separatorTools3 = EnableMenuItem(uploadOverlayPictureToolStripMenuItem, modeOnlineOrRO && CanUploadPicture(selectedDevices)) | separatorTools3;

            // As in the Edit menu, EnableMenuItem is on the left of ||, so it is always called.
            separatorTools3 = EnableMenuItem(serverSideToursToolStripMenuItem, modeOnlineOrRO && selectedSingleDeviceLoaded && CanEditServerSideTours(selectedDevices)) || separatorTools3;
            #endregion

            bool separator2 = false;

            #region View
            // Events
            separator2 = EnableMenuItem(showEventsToolStripMenuItem, Program.Options.DiagEventsEnabled && modeOnlineOrRO && CanShowEvents(selectedDevices)) | separator2;
            #endregion

            // Separator rule over the five context-menu groups.
            ShowToolStripSeparator(toolStripSeparator4, separator1 && (separatorTools || separatorTools2 || separatorTools3 || separator2));
            ShowToolStripSeparator(toolStripSeparator8, separatorTools && (separatorTools2 || separatorTools3 || separator2));
            ShowToolStripSeparator(toolStripSeparatorTools, separatorTools2 && (separatorTools3 || separator2));
            ShowToolStripSeparator(toolStripSeparatorDiag2, separatorTools3 && separator2);

            Cursor = oldCursor;

            return true;
        }
        #endregion

        #region Device list context menu tests

        /// <summary>
        /// Events need exactly one selected device, and it must be connected at the moment the menu
        /// is built.
        /// </summary>
        bool CanShowEvents(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count != 1)
            {
                return false;
            }

            if (!selectedDevices[0].IsConnected())
            {
                return false;
            }

            return true;
        }

        private bool CanEdit(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every selected device must have the same driver name, with null treated as "". Otherwise
        /// the result is false. Example: two devices on driver "X" and one with none give false.
        /// When a menu is passed, the entry whose text matches that driver is ticked; an empty name
        /// ticks the "Auto detect" entry instead.
        /// </summary>
        private bool CanChangeDriver(List<Device> selectedDevices, ToolStripMenuItem changeDriverToolStripMenuItem = null)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            string driverName = null;
            for (int index = 0, selectedDevicesCount = selectedDevices.Count; index < selectedDevicesCount; index++)
            {
                Device device = selectedDevices[index];
                string deviceDriverName = string.IsNullOrEmpty(device.DriverName) ? "" : device.DriverName;
                if (index == 0)
                {
                    driverName = deviceDriverName;
                }
                else if (deviceDriverName != driverName)
                {
                    return false;
                }
            }

            if (changeDriverToolStripMenuItem != null)
            {
                foreach (var item in changeDriverToolStripMenuItem.DropDownItems)
                {
                    ToolStripMenuItem toolStripMenuItem = item as ToolStripMenuItem;
                    if (toolStripMenuItem != null)
                    {
                        string itemDriverName = toolStripMenuItem.Text;
                        if(string.IsNullOrEmpty(driverName))
                        {
                            toolStripMenuItem.Checked = (itemDriverName == autoDetectToolStripMenuItem.Text);
                        }
                        else
                        {
                            toolStripMenuItem.Checked = (itemDriverName == driverName);
                        }
                    }
                }
            }

            return true;
        }

        private bool CanToggleForcedOffline(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            return true;
        }

        private bool CanDelete(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Remove all and Find depend only on the document having at least one device, not on the
        /// selection.
        /// </summary>
        private bool CanDeleteAll()
        {
            if (Document.Devices.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The web page needs exactly one selected device, since OpenSelectedDeviceWebPage works on
        /// a single device.
        /// </summary>
        private bool CanOpenWebPage(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            if(selectedDevices.Count > 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every selected device must support reboot; one device that does not disables the item
        /// for the whole selection.
        /// </summary>
        private bool CanReboot(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            foreach (Device device in selectedDevices)
            {
                if (!device.CanReboot())
                {
                    return false;
                }
            }

            return true;
        }

        private bool CanFactoryDefaults(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            foreach (Device device in selectedDevices)
            {
                if (!device.CanFactoryDefaults())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Identify needs exactly one selected device that supports it.
        /// </summary>
        private bool CanIdentify(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            if (selectedDevices.Count > 1)
            {
                return false;
            }

            foreach (Device device in selectedDevices)
            {
                if (!device.CanIdentify())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Network settings need every selected device to support changing them.
        /// </summary>
        private bool CanChangeNetworkSettings(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            foreach (Device device in selectedDevices)
            {
                if (!device.CanChangeNetworkSettings())
                {
                    return false;
                }
            }

            return true;
        }

        private bool CanChangePassword(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            foreach (Device device in selectedDevices)
            {
                if (!device.CanChangePassword())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Each device is asked, with no folder given, whether it can back up to a folder at all.
        /// </summary>
        private bool CanBackupDevice(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            foreach (Device device in selectedDevices)
            {
                if (!device.CanBackupToFolder(null))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Restore requires each device to pass both the backup check and the restore check.
        /// </summary>
        private bool CanRestoreDevice(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            foreach (Device device in selectedDevices)
            {
                if (!device.CanBackupToFolder(null))
                {
                    return false;
                }
                if (!device.CanRestoreFromFolder())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// All selected devices must share a non-empty firmware model. Then only the first device
        /// is asked whether it upgrades from a file or from a folder, and FirmwareUpgrade uses that
        /// answer for the whole selection.
        /// </summary>
        private bool CanUpgradeFirmware(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            if (!CheckFirmwareModels(selectedDevices))
            {
                return false;
            }

            Device device = selectedDevices[0];

            if (device.CanUpgradeFirmwareFromFile(null))
            {
                return true;
            }

            if (device.CanUpgradeFirmwareFromFolder(null))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: models "A", "A", "" return false at the third device, and "A", "B" return false
        /// at the second. Only a list that is non-empty and uniform returns true.
        /// </summary>
        private bool CheckFirmwareModels(List<Device> devices)
        {
            if (devices == null || devices.Count == 0) return false;

            bool first = false;
            string model = null;

            foreach (Device device in devices)
            {
                string deviceModel = device.FirmwareModel;
                if(string.IsNullOrEmpty(deviceModel))
                {
                    // device does not support firmware upgrade
                    return false;
                }

                if (!first)
                {
                    model = deviceModel;
                    first = true;
                }
                else
                {
                    if (model != deviceModel)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        private bool CanEditParameters(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            if(selectedDevices.Count > 1)
            {
                return false;
            }

            foreach (Device device in selectedDevices)
            {
                if (!device.CanEditParameters())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Video needs exactly one device that reports video inputs and video support.
        /// </summary>
        private bool CanShowVideo(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            if (selectedDevices.Count > 1)
            {
                return false;
            }

            foreach (Device device in selectedDevices)
            {
                if (!device.CanGetVideoInputs())
                {
                    return false;
                }

                if (!device.IsVideoSupported())
                {
                    return false;
                }
            }

            return true;
        }

        private bool CanUploadPicture(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count < 1)
            {
                return false;
            }

            foreach (Device device in selectedDevices)
            {
                if (!device.CanUploadPicture())
                {
                    return false;
                }
            }

            return true;
        }

        private bool CanEditServerSideTours(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count != 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copying needs exactly one device that can supply its parameters.
        /// </summary>
        private bool CanCopyParameters(List<Device> selectedDevices)
        {
            if (selectedDevices == null || selectedDevices.Count != 1)
            {
                return false;
            }

            if (!selectedDevices[0].CanGetParameters())
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Scanning / devices

        /// <summary>
        /// The stored range is parsed with IPAddress.Parse, so an invalid stored value throws here
        /// before the dialog opens. After OK the entered values are stored for next time, and the
        /// scan runs through the string overload.
        /// </summary>
        private void ScanForDevices()
        {
            IPAddress startIPAddress = IPAddress.Parse(Program.Options.ManualScanStartIPAddress);
            IPAddress endIPAddress = IPAddress.Parse(Program.Options.ManualScanEndIPAddress);
            IPAddress subnetMask = IPAddress.Parse(Program.Options.ManualScanSubnetMask);

            // require IP address range as user input
            FormScanDevices scanDevicesDialog = new FormScanDevices(startIPAddress, endIPAddress, subnetMask);
            if (scanDevicesDialog.ShowDialog() == DialogResult.OK)
            {
                // remember last entered addresses
                startIPAddress = scanDevicesDialog.StartIpAddress;
                Program.Options.ManualScanStartIPAddress = startIPAddress.ToString();
                endIPAddress = scanDevicesDialog.EndIpAddress;
                Program.Options.ManualScanEndIPAddress = endIPAddress.ToString();
                subnetMask = scanDevicesDialog.SubnetMask;
                Program.Options.ManualScanSubnetMask = subnetMask.ToString();

                ScanForDevices(startIPAddress.ToString(), endIPAddress.ToString(), subnetMask.ToString(), scanDevicesDialog.ScannerItemName);
            }
        }

        /// <summary>
        /// Parses the range and looks up the scan method by name; a failure is logged and false
        /// returned. The scan runs in a modal worker window with a 250 ms timeout per address and
        /// 16 threads. Found addresses that are not yet in the document and that the filter allows
        /// are added, marking it modified. Returns true whenever the scan ran, even when nothing
        /// was found.
        /// </summary>
        public bool ScanForDevices(string startIpAddressString, string endIpAddressString, string subnetMaskString, string scanMethod)
        {
            IPAddress startIPAddress;
            IPAddress endIPAddress;
            IPAddress subnetMask;
            Obnenex.Scanner.ItemFactory itemFactory;
            try
            {
                startIPAddress = IPAddress.Parse(startIpAddressString);
                endIPAddress = IPAddress.Parse(endIpAddressString);
                subnetMask = IPAddress.Parse(subnetMaskString);
                itemFactory = Obnenex.Scanner.ItemFactories[scanMethod];
            }
            catch (Exception ex)
            {
                Obnenex.SystemLog.Error(string.Format("ScanForDevices: Exception: {0}", ex.Message));
                return false;
            }

            int timeoutMilliseconds = 250; // not configurable
            int maxThreadCount = 16; // not configurable

            // create new scanner worker using the specified parameters
            Obnenex.ScannerWorker scannerWorker = new Obnenex.ScannerWorker(
                startIPAddress, endIPAddress, subnetMask, itemFactory, timeoutMilliseconds, maxThreadCount);


            // create new form to run the scanner
            Obnenex.FormWorker scannerForm = new Obnenex.FormWorker(scannerWorker);
            scannerForm.ShowDialog();

            // add valid SDM devices that were found
            foreach (Obnenex.Scanner.Item item in scannerWorker.FoundItems)
            {
                if (!Document.HasDevice(item.IpAddress) && Filter.Manager.IsAllowed(item.IpAddress))
                {
                    Document.AddDevice(new Device(item.IpAddress.ToString()), true);
                    // A full rebuild for each added device, applied on a later tick.
                    RefreshDevicesListView();
                }
            }

            return true;
        }

        #region Add device

        /// <summary>
        /// ModifyAllowed is switched off while the dialog is open, so HandleDetectedDevices adds
        /// nothing meanwhile, and the earlier value is restored afterwards. A duplicate address is
        /// refused with a message. A parse failure or any other exception inside the try is ignored
        /// without a message.
        /// </summary>
        private void AddDevice()
        {
            bool oldModifyAllowed = _document.ModifyAllowed;
            _document.ModifyAllowed = false;
            using (AddDeviceExForm addDeviceForm = new AddDeviceExForm())
            {
                addDeviceForm.HttpPort = Options.DefaultHttpPort;
                addDeviceForm.Username = "";
                addDeviceForm.Password = "";

                if (addDeviceForm.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        IPAddress deviceIPAddress = IPAddress.Parse(addDeviceForm.Address);
                        int httpPort = addDeviceForm.HttpPort;
                        string deviceName = addDeviceForm.DeviceName;
                        string username = addDeviceForm.Username;
                        string password = addDeviceForm.Password;
                        bool forcedOffline = addDeviceForm.ForcedOffline;
                        string driverName = addDeviceForm.DriverName;
                        Driver.Details driverDetails = addDeviceForm.DriverDetails;

                        if (!_document.HasDevice(deviceIPAddress))
                        {
                            _document.AddDevice(new Device(deviceName, deviceIPAddress.ToString(), httpPort, username, password, forcedOffline, driverName, driverDetails));
                            RefreshDevicesListView();
                        }
                        else
                        {
                            MessageBox.Show(string.Format("There is already a device with address {0} in the list.", deviceIPAddress), "Duplicate address found", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            _document.ModifyAllowed = oldModifyAllowed;
        }

        /// <summary>
        /// Scripting version. Returns the new device's handle, or 0 when the address does not parse
        /// or is already in the document. Driver details are left null here.
        /// </summary>
        public int AddDevice(string ipAddressString, int httpPort, string name, string username, string password, bool forcedOffline, string driverName)
        {
            int deviceHandle = 0;
            IPAddress ipAddress = null;
            try
            {
                ipAddress = IPAddress.Parse(ipAddressString);
            }
            catch(Exception)
            {
            }

            if (ipAddress != null && !_document.HasDevice(ipAddress))
            {
                Device device = new Device(name, ipAddressString, httpPort, username, password, forcedOffline, driverName, null);
                _document.AddDevice(device);
                RefreshDevicesListView();
                deviceHandle = device.Handle;
            }

            return deviceHandle;
        }
        #endregion

        #region Delete device
        /// <summary>
        /// Returns false for null. Otherwise the device is removed without confirmation and the
        /// list rebuilt.
        /// </summary>
        public bool DeleteDevice(Device device)
        {
            bool success = false;

            if (device != null)
            {
                _document.RemoveDevice(device, true);
                RefreshDevicesListView();
                success = true;
            }

            return success;
        }
        #endregion
        #endregion

        #region Single device menu functions
        /// <summary>
        /// One selected device opens the single-device editor. Several open the multi-device
        /// editor, which applies only the fields the user changed. With none, GetSelectedDevices
        /// shows its message and nothing else happens.
        /// </summary>
        private void EditSelectedDevices()
        {
            List<Device> devices = GetSelectedDevices("Edit selected device(s)");
            if (devices.Count == 1)
            {
                EditDevice(devices[0]);
            }
            else if (devices.Count > 0)
            {
                EditDevices(devices);
            }
        }

        private void EditDevice(Device device)
        {
            using (AddDeviceExForm dlgAddDevice = new AddDeviceExForm())
            {
                dlgAddDevice.Address = device.IPAddress.ToString();

                // The dialog shows how the device was auto detected, or its network description
                // when it was not auto detected.
                string network = device.GetAutoDetectionString();
                if (!string.IsNullOrEmpty(network))
                {
                    network = "Auto detected by " + network;
                }
                else
                {
                    network = device.GetNetworkString();
                }
                dlgAddDevice.Network = network;

                dlgAddDevice.HttpPort = device.Port;
                dlgAddDevice.DeviceName = device.Name;
                dlgAddDevice.Username = device.Username;
                dlgAddDevice.Password = device.Password;
                dlgAddDevice.ForcedOffline = device.ForcedOffline;
                dlgAddDevice.DriverName = device.DriverName;
                dlgAddDevice.DriverDetails = device.DriverDetails;
                dlgAddDevice.EditMode = AddDeviceExForm.EditModes.EditDevice;

                if (dlgAddDevice.ShowDialog(this) == DialogResult.OK)
                {
                    // The rename question is asked only when the name changed and the device is
                    // connected. Yes renames the device itself; a failure is reported but the edit
                    // goes on. No changes only the list entry. Cancel abandons the whole edit,
                    // including the other changed fields.
                    if (dlgAddDevice.IsDeviceNameChanged() && device.State == Device.States.Connected)
                    {
                        switch (MessageBox.Show(string.Format("You have entered a different device name.\nWould you like to rename the actual device now?"),
                            "Rename device", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                        {
                            case DialogResult.No:
                                break;
                            case DialogResult.Yes:
                                if (!device.ChangeDeviceName(dlgAddDevice.DeviceName))
                                {
                                    MessageBox.Show("Failed to change the device name!", "Failed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                                break;
                            case DialogResult.Cancel:
                                return;
                        }
                    }

                    // Only fields the dialog reports as changed are copied. ForcedOffline is set
                    // last to the dialog's value, which ends the temporary offline state set at
                    // the start unless the user chose offline.
                    if (dlgAddDevice.IsChanged())
                    {
                        try
                        {
                            // device has just been updated, don't connect immediately
                            device.ForcedOffline = true;

                            if (dlgAddDevice.IsHttpPortChanged())
                            {
                                device.Port = dlgAddDevice.HttpPort;
                            }

                            if (dlgAddDevice.IsDeviceNameChanged())
                            {
                                device.Name = dlgAddDevice.DeviceName;
                            }

                            if (dlgAddDevice.IsUsernameChanged())
                            {
                                device.Username = dlgAddDevice.Username;
                            }

                            if (dlgAddDevice.IsPasswordChanged())
                            {
                                device.Password = dlgAddDevice.Password;
                            }

                            if (dlgAddDevice.IsDriverNameChanged())
                            {
                                device.DriverName = dlgAddDevice.DriverName;
                            }

                            if (dlgAddDevice.IsDriverDetailsChanged())
                            {
                                device.DriverDetails = dlgAddDevice.DriverDetails;
                            }

                            device.ForcedOffline = dlgAddDevice.ForcedOffline;
                        }
                        catch (Exception)
                        {
                        }
                        // explicitly mark the document modified since device has modified itself implicitly
                        Document.Modified = true;

                        // The device list is marked modified and rebuilt only when something
                        // changed.
                        RefreshDevicesListView();
                    }
                }
            }
        }

        /// <summary>
        /// Each running device is stopped while its fields change and started again only if it was
        /// running, unless forced-offline changed (see below). Exceptions for one device are
        /// swallowed, so the others are still edited. The device name is not among the copied
        /// fields.
        /// </summary>
        private void EditDevices(List<Device> devices)
        {
            using (AddDeviceExForm addDeviceForm = new AddDeviceExForm())
            {
                addDeviceForm.EditMode = AddDeviceExForm.EditModes.EditDevices;
                addDeviceForm.Devices = devices;

                if (addDeviceForm.ShowDialog(this) == DialogResult.OK &&
                        addDeviceForm.IsChanged()
                    )
                {
                    foreach (Device device in devices)
                    {
                        try
                        {
                            bool needStart = device.IsStarted();

                            if (needStart)
                            {
                                device.Stop();
                            }

                            bool restartConnection = needStart;

                            if (addDeviceForm.IsHttpPortChanged())
                            {
                                device.Port = addDeviceForm.HttpPort;
                            }

                            if (addDeviceForm.IsUsernameChanged())
                            {
                                device.Username = addDeviceForm.Username;
                            }

                            if (addDeviceForm.IsPasswordChanged())
                            {
                                device.Password = addDeviceForm.Password;
                            }

                            if (addDeviceForm.IsForcedOfflineChanged())
                            {
                                // If the dialog switches forced offline on, the device is not
                                // restarted, even though it was running before; if it switches it
                                // off, the device is started, even though it was stopped before.
                                restartConnection = !addDeviceForm.ForcedOffline;
                            }

                            if (addDeviceForm.IsDriverNameChanged())
                            {
                                device.DriverName = addDeviceForm.DriverName;
                            }

                            if (addDeviceForm.IsDriverDetailsChanged())
                            {
                                device.DriverDetails = addDeviceForm.DriverDetails;
                            }

                            if (restartConnection)
                            {
                                device.Start();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // explicitly mark the document modified since device has modified itself implicitly
                    Document.Modified = true;

                    RefreshDevicesListView();
                }
            }
        }

        /// <summary>
        /// A null driver name means auto detect. ChangeDriver_Specific also asks the driver manager
        /// for the default details for that null name.
        /// </summary>
        private void ChangeDriver_AutoDetect()
        {
            ChangeDriver_Specific(null);
        }

        /// <summary>
        /// For each selected device: stop it if running, set the driver and that driver's default
        /// details, and start it again only if it was running before. A failure on one device does
        /// not stop the others.
        /// </summary>
        private void ChangeDriver_Specific(string driverName)
        {
            List<Device> selectedDevices = GetSelectedDevices("Change driver");

            if (selectedDevices == null || selectedDevices.Count == 0)
            {
                return;
            }

            foreach (Device device in selectedDevices)
            {
                try
                {
                    bool needStart = device.IsStarted();
                    
                    if (needStart)
                    {
                        device.Stop();
                    }

                    device.DriverName = driverName;
                    device.DriverDetails = Driver.Manager.GetDefaultDriverDetails(driverName);

                    if (needStart)
                    {
                        device.Start();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The new state is the opposite of the first selected device's state and is applied to all
        /// of them. Example: first online, second already offline, both end up forced offline.
        /// </summary>
        private void ToggleSelectedDevicesForcedOffline()
        {
            List<Device> selectedDevices = GetSelectedDevices("Force selected device(s) offline");

            if (selectedDevices == null || selectedDevices.Count == 0)
            {
                return;
            }

            bool forceOffline = !selectedDevices[0].ForcedOffline;

            foreach (Device device in selectedDevices)
            {
                device.ForcedOffline = forceOffline;
            }

            RefreshDevicesListView();
        }

        /// <summary>
        /// Nothing happens when the first selected device is forced offline. Otherwise every
        /// selected device is told to reconnect.
        /// </summary>
        private void ReconnectSelectedDevices()
        {
            List<Device> selectedDevices = GetSelectedDevices("Reconnect device(s)");

            if (selectedDevices == null || selectedDevices.Count == 0)
            {
                return;
            }

            if (!selectedDevices[0].ForcedOffline)
            {
                foreach (Device device in selectedDevices)
                {
                    device.Reconnect();
                }

                RefreshDevicesListView();
            }
        }

        /// <summary>
        /// One device gets a prompt with its address and name. Several get a prompt with their
        /// count. Without a selection, only the "select a device" message appears.
        /// </summary>
        private void DeleteSelectedDevices(bool confirmDelete)
        {
            List<Device> devices = GetSelectedDevices("Delete selected device(s)");
            if (devices.Count == 1)
            {
                DeleteDevice(devices[0], confirmDelete);
            }
            else if (devices.Count > 0)
            {
                DeleteDevices(devices, confirmDelete);
            }
        }

        /// <summary>
        /// Cancelling the prompt leaves the document unchanged. The second RemoveDevice argument is
        /// true, as in every removal call in this class.
        /// </summary>
        private void DeleteDevice(Device device, bool confirmDelete)
        {
            if (confirmDelete &&
                MessageBox.Show(string.Format("Delete device {0} {1}",
                    device.IPAddress.ToString(), device.Name),
                    "Delete device", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK
               )
            {
                return;
            }

            _document.RemoveDevice(device, true);
            RefreshDevicesListView();
        }

        /// <summary>
        /// All listed devices are removed after one confirmation, and the list is rebuilt once at
        /// the end.
        /// </summary>
        private void DeleteDevices(List<Device> devices, bool confirmDelete)
        {
            if (confirmDelete && MessageBox.Show(string.Format("Delete {0} devices?", devices.Count),
                 "Delete devices", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }

            foreach (Device device in devices)
            {
                _document.RemoveDevice(device, true);
            }

            RefreshDevicesListView();
        }

        /// <summary>
        /// No confirmation by default. The menu passes true, so it asks first.
        /// </summary>
        private void RemoveAllDevices(bool showConfirmDialog = false)
        {
            if (showConfirmDialog && MessageBox.Show("Delete all devices?",
                 "Delete devices", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }

            _document.RemoveAllDevices();
            RefreshDevicesListView();
        }

        /// <summary>
        /// Adds the selected addresses to the blacklist and saves the filter to the settings, so
        /// the change persists. It then removes the devices the filter now disallows and rebuilds
        /// the list, with a wait cursor during the removal.
        /// </summary>
        private void AddToBlacklist()
        {
            string caption = "Blacklist selected device(s)";
            List<Device> devices = GetSelectedDevices(caption);

            if (devices == null || devices.Count == 0)
            {
                return;
            }

            string text;
            if (devices.Count == 1)
            {
                text = string.Format("Add {0} to the Blacklist?\nNote that this is a persistent option.", devices[0].GetNameAndIPAddress());
            }
            else
            {
                text = string.Format("Add the selected {0} devices to the Blacklist?\nNote that this is a persistent option.", devices.Count);
            }

            if (MessageBox.Show(text, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }

            foreach (Device device in devices)
            {
                Filter.Manager.Blacklist.Add(device.IPAddress);
            }

            Filter.Manager.BackupToSettings(Program.Options.Settings);

            Cursor oldCursor = Cursor;
            Cursor = Cursors.WaitCursor;
            Program.MainForm.Document.RemoveDisallowedDevices();
            RefreshDevicesListView();
            Cursor = oldCursor;
        }

        /// <summary>
        /// Same flow as AddToBlacklist, but adding the addresses to the whitelist before removing
        /// the devices the filter now disallows.
        /// </summary>
        private void AddToWhitelist()
        {
            string caption = "Whitelist selected device(s)";
            List<Device> devices = GetSelectedDevices(caption);

            if (devices == null || devices.Count == 0)
            {
                return;
            }

            string text;
            if (devices.Count == 1)
            {
                text = string.Format("Add {0} to the Whitelist?\nNote that this is a persistent option.", devices[0].GetNameAndIPAddress());
            }
            else
            {
                text = string.Format("Add the selected {0} devices to the Whitelist?\nNote that this is a persistent option.", devices.Count);
            }

            if (MessageBox.Show(text, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }

            foreach (Device device in devices)
            {
                Filter.Manager.Whitelist.Add(device.IPAddress);
            }

            Filter.Manager.BackupToSettings(Program.Options.Settings);

            Cursor oldCursor = Cursor;
            Cursor = Cursors.WaitCursor;
            Program.MainForm.Document.RemoveDisallowedDevices();
            RefreshDevicesListView();
            Cursor = oldCursor;
        }
        #endregion

        #region Device selection

        /// <summary>
        /// Returns the selected rows' devices in SelectedItems order, skipping rows whose Tag is
        /// not a device. The result is never null but may be empty.
        /// </summary>
        public List<Device> GetSelectedDevices()
        {
            List<Device> devices = new List<Device>();
            foreach (ListViewItem listViewItem in listViewDevices.SelectedItems)
            {
                Device device = listViewItem.Tag as Device;
                if (device != null)
                {
                    devices.Add(device);
                }
            }
            return devices;
        }

        /// <summary>
        /// When required and nothing is selected, a message is shown and the empty list is still
        /// returned, so callers must check Count themselves.
        /// </summary>
        private List<Device> GetSelectedDevices(string caption, bool required = true)
        {
            List<Device> devices = GetSelectedDevices();
            if (devices.Count == 0 && required)
            {
                MessageBox.Show(this, "Please select at least one device first.", caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            return devices;
        }

        /// <summary>
        /// Returns null both for no selection and for more than one selected device.
        /// </summary>
        private Device GetSelectedDevice()
        {
            Device device = null;
            List<Device> devices = GetSelectedDevices();
            if (devices.Count == 1)
            {
                device = devices[0];
            }
            return device;
        }

        private Device GetSelectedDevice(string caption, bool required = true)
        {
            Device device = GetSelectedDevice();
            if (device == null && required)
            {
                MessageBox.Show(this, "Please select a single device first.", caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            return device;
        }

        /// <summary>
        /// BeginUpdate and EndUpdate keep the list from repainting once per selected row.
        /// </summary>
        private void SelectAllDevices()
        {
            listViewDevices.BeginUpdate();

            foreach (ListViewItem item in listViewDevices.Items)
            {
                item.Selected = true;
            }

            listViewDevices.EndUpdate();
        }
        #endregion

        #region Open device web page
        private void OpenSelectedDeviceWebPage()
        {
            Device device = GetSelectedDevice("Open device web page");
            if (device != null)
            {
                string uri = string.Format("http://{0}:{1}", device.IPAddress.ToString(), device.Port);
                if (!Program.Options.UseExternalBrowserApplication)
                {
                    try
                    {
                        System.Diagnostics.Process.Start(uri);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format("Failed to open device web page: {0}", ex.Message),
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    // replace known folders in file name
                    string browserFilename = SpecialFolder.ReplaceSpecialFolders(Program.Options.ExternalBrowserApplicationFilename);

                    try
                    {
                        System.Diagnostics.Process.Start(browserFilename, uri);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format("Failed to open external browser ({0}): {1}", browserFilename, ex.Message),
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
        #endregion

        #region Find dialog
        /// <summary>
        /// SelectAll mode removes the filter at once so every row exists, selects the rows that
        /// match and scrolls the first into view. Otherwise a text filter is installed so only
        /// matching rows remain. Focus returns to the list in every case, including Cancel.
        /// </summary>
        private void Find()
        {
            using (FormFindDevice form = new FormFindDevice())
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    if (form.SelectAll)
                    {
                        // handleNow is true so the rows are rebuilt before the selection loop
                        // reads them.
                        ClearDeviceFilter(true);

                        ListViewItem firstSelectedItem = null;

                        foreach (ListViewItem item in listViewDevices.Items)
                        {
                            bool selected = TextSearchDeviceFilter.IsMatch(item.Tag as Device, form.ByProperty, form.SearchText);
                            item.Selected = selected;
                            if (firstSelectedItem == null && selected)
                            {
                                firstSelectedItem = item;
                            }
                        }

                        if (firstSelectedItem != null)
                        {
                            firstSelectedItem.EnsureVisible();
                        }
                    }
                    else
                    {
                        SetDeviceFilter(new TextSearchDeviceFilter(form.ByProperty, form.SearchText));
                    }
                }
            }
            listViewDevices.Focus();
        }
        #endregion
        #endregion

        #region System Log

        /// <summary>
        /// The logging window was created hidden at load, so showing it only needs Show and
        /// BringToFront.
        /// </summary>
        public void ShowLogging()
        {
            _loggingForm.Show();
            _loggingForm.BringToFront();
        }

        /// <summary>
        /// With show false the window is only hidden; it stays alive until shutdown.
        /// </summary>
        public void ShowSystemLog(bool show = true)
        {
            if (show)
            {
                _systemLogForm.Show();
                _systemLogForm.BringToFront();
            }
            else
            {
                _systemLogForm.Hide();
            }
        }

        public void ClearSystemLog()
        {
            _systemLogForm.Clear();
        }

        public bool SaveSystemLog(string filename)
        {
            return _systemLogForm.Save(filename);
        }

        /// <summary>
        /// The level lives in the system log window, so these properties forward to it.
        /// </summary>
        public Obnenex.SystemLog.LogLevels SystemLogLevel
        {
            get
            {
                return _systemLogForm.LogLevel;
            }
            set
            {
                _systemLogForm.LogLevel = value;
            }
        }

        public string SystemLogLevelString 
        {
            get 
            {
                return _systemLogForm.LogLevelString; 
            }

            set 
            {
                _systemLogForm.LogLevelString = value;
            }
        }

        /// <summary>
        /// Unlike the level, the line limit is a static setting of SystemLog, not of the window.
        /// </summary>
        public int SystemLogMaxLineCount
        {
            get
            {
                return Obnenex.SystemLog.MaxLineCount;
            }
            set
            {
                Obnenex.SystemLog.MaxLineCount = value;
            }
        }
        #endregion

        #region Video control installer
        /// <summary>
        /// Asks for confirmation, then starts the installer from the application folder. A failure
        /// to start it is reported with the file path.
        /// </summary>
        private void RunVideoControlInstaller()
        {
            if (MessageBox.Show(@"You are about to run the installer for the Video control.
Note that this will install a component on the host machine.
You can later on uninstall the component, but this may leave some traces on the machine.

After completing the installer, please restart the GARTETRO tool to update the menus.

Press OK to proceed.", "Install Video control", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }

            string filename = GetVideoControlInstallerFilename();

            try
            {
                System.Diagnostics.Process.Start(filename);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Failed to open video control installer ({0}): {1}", filename, ex.Message),
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Hides the installer menu item when the file is missing. The check runs once, at load.
        /// </summary>
        private void CheckRunVideoControlInstallerSupported()
        {
            bool supported = false;

            if (File.Exists(GetVideoControlInstallerFilename()))
            {
                supported = true;
            }

            if (!supported)
            {
                runVideoControlInstallerToolStripMenuItem.Visible = false;
            }
        }

        private string GetVideoControlInstallerFilename()
        {
            // Simple string joining with a backslash; the options hold only a file name relative
            // to the startup folder.
            return Application.StartupPath + "\\" + Program.Options.VideoControlInstallerFilename;
        }
        #endregion

        #region Scripting

        /// <summary>
        /// After a file is chosen, a running script is aborted, if the user confirms, without a
        /// second prompt. The file is read by OpenScriptTask inside a modal worker window. The
        /// window and the task are disposed. A load error is shown and the run abandoned; otherwise
        /// the script is started.
        /// </summary>
        private void RunScript()
        {
            if (openFileDialogScript.ShowDialog() == DialogResult.OK)
            {
                if (IsScriptRunning())
                {
                    if (MessageBox.Show(string.Format(@"Script {0} is already running.
Press OK to abort this script and proceed.", _script.Filename),
                        "Script already running", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                    {
                        return;
                    }

                    StopScript(true);
                }

                OpenScriptTask openScriptTask = new OpenScriptTask(openFileDialogScript.FileName);
                Obnenex.FormWorker openScriptForm = new Obnenex.FormWorker(new Obnenex.TaskWorker(openScriptTask) { Name = "Open script file" });
                openScriptForm.ShowDialog();

                try
                {
                    openScriptForm.Dispose();
                }
                catch (Exception)
                {
                }
                openScriptForm = null;

                _script = openScriptTask.Script;
                Obnenex.Error error = openScriptTask.Error;
                try
                {
                    openScriptTask.Dispose();
                }
                catch (Exception)
                {
                }
                openScriptTask = null;

                if (error != null)
                {
                    MessageBox.Show(error.ToString(), "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                StartScript();
            }
        }

        /// <summary>
        /// Runs inside a TaskWorker. It creates the Script, opens the file, stores the open result
        /// as the task's Error, and then calls the base Run.
        /// </summary>
        private class OpenScriptTask : Obnenex.Task
        {
            private string _filename;
            private Script _script;

            public OpenScriptTask(string filename)
            {
                _filename = filename;
            }

            public Script Script { get { return _script; } }

            public override void Run()
            {
                _script = new Script();
                Error = _script.OpenFile(_filename);
                base.Run();
            }

            public override string ToString()
            {
                return string.Format("OpenScriptTask( {0} )", _filename);
            }
        }

        /// <summary>
        /// Double-clicking the status label starts a script when none is running, and otherwise
        /// asks to stop the current one.
        /// </summary>
        private void ToggleScriptRunningStatus()
        {
            if (!IsScriptRunning())
            {
                RunScript();
            }
            else
            {
                StopScript();
            }
        }

        /// <summary>
        /// Starts only a loaded script that is not already running. A start failure is reported
        /// unless silent.
        /// </summary>
        private bool StartScript(bool silent = false)
        {
            bool success = false;

            if (HasScript() && !IsScriptRunning())
            {
                if (_script.StartRunning())
                {
                    success = true;
                }
                else if (!silent)
                {
                    MessageBox.Show(string.Format("Failed to start script {0}.", _script.Filename),
                        "Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            return success;
        }

        /// <summary>
        /// Returns true when nothing was running or the script was stopped, and false only when the
        /// user declines. A stopped script is disposed and set to null, so it has to be opened
        /// again to run. A loaded script that is not running is left in place.
        /// </summary>
        private bool StopScript(bool silent = false)
        {
            if (IsScriptRunning())
            {
                if (!silent)
                {
                    if (MessageBox.Show("This will abort the currently running script.\nPress OK to continue.",
                                "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                    {
                        return false;
                    }
                }

                _script.StopRunning();
                try
                {
                    _script.Dispose();
                }
                catch (Exception)
                {
                }
                _script = null;
            }
            return true;
        }

        private bool HasScript()
        {
            return _script != null;
        }

        private bool IsScriptRunning()
        {
            return HasScript() && _script.IsRunning();
        }

        /// <summary>
        /// Called on every tick while a script object exists, whether or not it is running.
        /// </summary>
        private void PollScript()
        {
            if (_script != null)
            {
                _script.Poll();
            }
        }
        #endregion

        #region Options

        /// <summary>
        /// After OK it applies the log level and line limit, re-applies column visibility, rebuilds
        /// the list, updates all devices, and restarts the syslog server so a changed port or
        /// setting takes effect.
        /// </summary>
        private void ShowOptions()
        {
            using (OptionsForm optionsForm = new OptionsForm())
            {
                if (optionsForm.ShowDialog() == DialogResult.OK)
                {
                    SystemLogLevel = Program.Options.SystemLogLevel;
                    SystemLogMaxLineCount = Program.Options.SystemLogMaxLineCount;

                    _devicesListViewHandler.SetColumnVisible(DevicesListViewSerialNumberColumn, Program.Options.SerialNumberColumnVisible);
                    _devicesListViewHandler.SetColumnVisible(DevicesListViewSubnetMaskColumn, Program.Options.ShowSubnetMaskColumn);
                    _devicesListViewHandler.SetColumnVisible(DevicesListViewDefaultGatewayColumn, Program.Options.ShowDefaultGatewayColumn);
                    _devicesListViewHandler.SetColumnVisible(DevicesListViewFirmwareVersionColumn, Program.Options.ShowFirmwareVersionColumn);
                    _devicesListViewHandler.SetColumnVisible(DevicesListViewProductTypeColumn, Program.Options.ProductTypeColumnVisible);

                    RefreshDevicesListView();
                    Document.UpdateAllDevices();

                    StartSyslogServer();
                }
            }
        }
        #endregion

        #region Manage devices
        /// <summary>
        /// An open parameters window for the same device is searched for among the views, between
        /// Lock and Release. If one exists it is raised; otherwise a new window is opened. If
        /// several match, the last one found is used.
        /// </summary>
        private void ShowSelectedDeviceParameters()
        {
            Device device = GetSelectedDevice("Device parameters");
            if (device != null)
            {
                FormDeviceParameters formDeviceParameters = null;
                ViewManager.Lock();
                foreach (View view in ViewManager.Views)
                {
                    if (view is ConnectedDeviceView && (view as ConnectedDeviceView).HasDevice(device) && view.Form is FormDeviceParameters)
                    {
                        formDeviceParameters = view.Form as FormDeviceParameters;
                    }
                }
                ViewManager.Release();

                if (formDeviceParameters == null)
                {
                    formDeviceParameters = new FormDeviceParameters(device);
                    formDeviceParameters.Show();
                }
                else
                {
                    formDeviceParameters.BringToFront();
                }
            }
        }

        /// <summary>
        /// Lists the devices and asks for confirmation. RebootDevicesTask then runs through a
        /// TaskWorker, and Execute returns only when the task ends. The success value is not used,
        /// and exceptions are swallowed.
        /// </summary>
        private void RebootSelectedDevice()
        {
            List<Device> devices = GetSelectedDevices("Reboot device(s)");

            if (devices != null && devices.Count > 0)
            {
                List<string> messageLines = new List<string>();
                foreach (Device device in devices)
                {
                    messageLines.Add(device.GetNameAndIPAddress());
                }
                if (Obnenex.MyMessageBox.Show(
                            "This will reboot the following devices:",
                            new Obnenex.StringList(messageLines),
                            "Press OK to continue.",
                            "Reboot device(s)",
                            MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Question
                            ) == DialogResult.OK)
                {
                    try
                    {
                        using (RebootDevicesTask task = new RebootDevicesTask(devices))
                        {
                            bool debug = false; // not configurable

                            Obnenex.TaskWorker worker = new Obnenex.TaskWorker(task);
                            // Execute receives !debug, which is true here.
                            bool success = Obnenex.Error.IsOK(worker.Execute(!debug)); // async not supported for RebootDevice
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The dialog chooses whether network settings are kept, and the confirmation text explains
        /// the matching result. The task runs only after both the dialog and the confirmation are
        /// accepted.
        /// </summary>
        private void FactoryDefaults()
        {
            List<Device> devices = GetSelectedDevices("Reset device to factory defaults");
            if (devices != null && devices.Count > 0)
            {
                #region Check whether a single device, or that all devices are of the same model
                bool keepNetworkSettings = false;
                using (FormFactoryDefaults formFactoryDefaults = new FormFactoryDefaults(devices, keepNetworkSettings))
                {
                    if (formFactoryDefaults.ShowDialog() == DialogResult.OK)
                    {
                        keepNetworkSettings = formFactoryDefaults.KeepNetworkSettings;

                        string message;
                        if (keepNetworkSettings)
                        {
                            message = "You have chosen to reset the selected devices to factory defaults, while keeping the current network settings. After the device is reset to factory defaults, it will reboot, and the connection will be restored with default credentials.\n\nPress OK to continue.";
                        }
                        else
                        {
                            message = "You have chosen to reset the selected devices to factory defaults. After the device is reset to factory defaults, it will reboot, and the device list entry for the device will be marked as Forced Offline, since the new IP address of the device will be unknown. Enable auto device detection to auto detect the device after is finishes the reboot.\n\nPress OK to continue.";
                        }
                        if (MessageBox.Show(message, "Confirm Factory Reset", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                        {
                            try
                            {
                                using (FactoryDefaultsTask task = new FactoryDefaultsTask(devices, keepNetworkSettings))
                                {
                                    bool debug = false; // not configurable

                                    Obnenex.TaskWorker worker = new Obnenex.TaskWorker(task);
                                    bool success = Obnenex.Error.IsOK(worker.Execute(!debug)); // async not supported for Factory defaults
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Asks for confirmation, sends the identify request, and reports whether sending it
        /// worked.
        /// </summary>
        private void IdentifySelectedDevice()
        {
            Device device = GetSelectedDevice("Identify device");
            if (device != null)
            {
                string msg = string.Format("Identify {0}?", device.GetNameAndIPAddress());

                if (MessageBox.Show(msg, "Identify device", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    MessageBoxIcon msgIcon;

                    if (device.Identify())
                    {
                        msg = string.Format("Identify instruction sent to {0}.", device.GetNameAndIPAddress());
                        msgIcon = MessageBoxIcon.Asterisk;
                    }
                    else
                    {
                        msg = string.Format("Failed to send Identify instruction to {0}.", device.GetNameAndIPAddress());
                        msgIcon = MessageBoxIcon.Exclamation;
                    }

                    MessageBox.Show(msg, "Identify device", MessageBoxButtons.OK, msgIcon);
                }
            }
        }

        /// <summary>
        /// Uses the overload without a caption, so an empty selection does nothing and shows no
        /// message. The list is rebuilt after the dialog closes, whatever its result.
        /// </summary>
        private void ChangeNetworkSettingsOnSelectedDevices()
        {
            List<Device> selectedDevices = GetSelectedDevices();
            if (selectedDevices != null && selectedDevices.Count > 0)
            {
                FormChangeNetworkSettings dlgChangeNetworkSettings = new FormChangeNetworkSettings(selectedDevices);
                dlgChangeNetworkSettings.ShowDialog();

                RefreshDevicesListView();
            }
        }

        /// <summary>
        /// Warns first when the selected devices currently have different stored passwords. After a
        /// new password is chosen, the old ones are recorded, the task runs, and the document is
        /// marked modified if any stored password actually changed.
        /// </summary>
        private void ChangePassword()
        {
            List<Device> selectedDevices = GetSelectedDevices("Change password");

            if (selectedDevices == null || selectedDevices.Count == 0)
            {
                return;
            }

            if (CheckCurrentPasswords(selectedDevices))
            {
                if (MessageBox.Show(string.Format(@"Different passwords were found in the currently selected devices.
Please make sure that you selected the right list of devices.
Press OK to continue.", new object[] { }),
                    "Currently different passwords",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                {
                    return;
                }
            }

            using (FormChangePassword dlgChangePassword = new FormChangePassword())
            {
                if (dlgChangePassword.ShowDialog() == DialogResult.OK)
                {
                    // The old passwords are recorded before the task runs, because the task may
                    // update device.Password.
                    List<KeyValuePair<Device, string>> Params = new List<KeyValuePair<Device, string>>();
                    foreach (Device device in selectedDevices)
                    {
                        Params.Add(new KeyValuePair<Device, string>(device, device.Password));
                    }

                    using (ChangePasswordTask changePasswordTask = new ChangePasswordTask(selectedDevices, dlgChangePassword.Password))
                    {
                        new Obnenex.TaskWorker(changePasswordTask).Execute();
                    }

                    foreach (KeyValuePair<Device, string> item in Params)
                    {
                        string oldPassword = item.Value;
                        string newPassword = item.Key.Password;
                        if (IsPasswordModified(oldPassword, newPassword))
                        {
                            Document.Modified = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one device's password differs from the first device's, with null
        /// and "" counted as equal. Examples: "a", "a", "" gives true, while "" and null give
        /// false.
        /// </summary>
        private bool CheckCurrentPasswords(List<Device> selectedDevices)
        {
            bool someHaveDifferentPassword = false;
            bool passwordKnown = false;
            string knownPassword = null;
            if (selectedDevices != null)
            {
                foreach (Device device in selectedDevices)
                {
                    if (!passwordKnown)
                    {
                        knownPassword = device.Password;
                        passwordKnown = true;
                    }
                    else
                    {
                        string devicePassword = device.Password;

                        if (string.IsNullOrEmpty(knownPassword))
                        {
                            if (string.IsNullOrEmpty(devicePassword))
                            {
                                continue;
                            }
                            else
                            {
                                someHaveDifferentPassword = true;
                                break;
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(devicePassword))
                            {
                                someHaveDifferentPassword = true;
                                break;
                            }
                            else
                            {
                                if (devicePassword != knownPassword)
                                {
                                    someHaveDifferentPassword = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return someHaveDifferentPassword;
        }

        /// <summary>
        /// Scripting version for one device. Execute(false) is used, and the document is marked
        /// modified only when the task succeeded and the stored password really changed.
        /// </summary>
        public bool ChangeDevicePassword(Device device, string newPassword)
        {
            bool ok = false;
            try
            {
                string oldPassword = device.Password;

                List<Device> devices = new List<Device>();
                devices.Add(device);
                using (ChangePasswordTask task = new ChangePasswordTask(devices, newPassword))
                {
                    Obnenex.TaskWorker worker = new Obnenex.TaskWorker(task);
                    ok = Obnenex.Error.IsOK(worker.Execute(false));
                }

                if (ok)
                {
                    if (IsPasswordModified(oldPassword, device.Password))
                    {
                        // confirmed
                        Document.Modified = true;
                    }
                }
            }
            catch (Exception)
            { }

            return ok;
        }

        /// <summary>
        /// null and "" count as the same. Examples: null to "" gives false, "" to "x" gives true,
        /// "x" to "x" gives false, "x" to "y" gives true.
        /// </summary>
        private static bool IsPasswordModified(string oldPassword, string newPassword)
        {
            bool modified = false;
            if (string.IsNullOrEmpty(oldPassword))
            {
                if (!string.IsNullOrEmpty(newPassword))
                {
                    modified = true;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(newPassword))
                {
                    modified = true;
                }
                else
                {
                    modified = (newPassword != oldPassword);
                }
            }

            return modified;
        }
        #endregion

        #region Backup/restore

        /// <summary>
        /// Asks for a target folder and backs up every selected device into it. Cancelling the
        /// folder dialog does nothing.
        /// </summary>
        private void BackupSelectedDevices()
        {
            List<Device> devices = GetSelectedDevices("Backup devices");
            if (devices == null || devices.Count == 0)
            {
                return;
            }

            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            if (folderDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            string folder = folderDialog.SelectedPath;

            BackupSelectedDevices(devices, folder);
        }

        /// <summary>
        /// Execute receives !silent. An exception gives false, with no message.
        /// </summary>
        private bool BackupSelectedDevices(List<Device> devices, string folder, bool silent = false, Obnenex.Log log = null)
        {
            bool success = false;
            try
            {
                using (BackupDevicesTask task = new BackupDevicesTask(devices, folder))
                {
                    Obnenex.TaskWorker worker = new Obnenex.TaskWorker(task);

                    success = Obnenex.Error.IsOK(worker.Execute(!silent));
                }
            }
            catch (Exception)
            { }

            return success;
        }

        /// <summary>
        /// Asks for a source folder, then RestoreSelectedDevices matches backups to devices.
        /// </summary>
        private void RestoreSelectedDevices()
        {
            List<Device> devices = GetSelectedDevices("Restore devices");
            if (devices == null || devices.Count == 0)
            {
                return;
            }

            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            if (folderDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            string folder = folderDialog.SelectedPath;

            RestoreSelectedDevices(devices, folder);
        }

        /// <summary>
        /// Builds (device, backup folder) pairs plus confirmation and error lines. Any error blocks
        /// the whole restore and is shown unless silent. A base folder is searched per device by
        /// MAC address. Any other folder is treated as one backup, used for one device or for all
        /// selected devices.
        /// </summary>
        private bool RestoreSelectedDevices(List<Device> devices, string folder, bool silent = false, Obnenex.Log log = null)
        {
            bool success = false;

            Obnenex.StringList errorMessages = new Obnenex.StringList();
            Obnenex.StringList confirmationMessages = new Obnenex.StringList();

            if (devices == null || devices.Count == 0)
            {
                errorMessages.Lines.Add("No devices specified.\n");
            }
            else
            {
                bool keepNetworkSettings = false;

                BackupDeviceIdentification.Folder restoreFolder = new BackupDeviceIdentification.Folder(folder);
                // A folder with no backup items is an error.
                if (restoreFolder == null || !restoreFolder.HasItems())
                {
                    errorMessages.Lines.Add(string.Format("Folder {0} does not contain device backups.\n", folder));
                }
                else
                {
                    List<KeyValuePair<Device, string>> items = new List<KeyValuePair<Device, string>>();

                    if (devices.Count == 1)
                    {
                        Device device = devices[0];

                        if (restoreFolder.IsBaseFolder())
                        {
                            BackupDeviceIdentification foundBdi = restoreFolder.FindByMacAddress(device.MacAddress);

                            if (foundBdi == null)
                            {
                                errorMessages.Lines.Add(string.Format("No backup found for {0}.\n", device.GetNameAndIPAddress()));
                            }
                            else
                            {
                                AddRestoreDeviceFromFolder(items, device, foundBdi, errorMessages, confirmationMessages);
                            }
                        }
                        else
                        {
                            // One device with a single-backup folder takes the first item without
                            // a MAC check; only the model check in AddRestoreDeviceFromFolder
                            // still applies.
                            BackupDeviceIdentification foundBdi = restoreFolder.Items[0];
                            AddRestoreDeviceFromFolder(items, device, foundBdi, errorMessages, confirmationMessages);
                        }

                    }
                    else
                    {
                        if (restoreFolder.IsBaseFolder())
                        {
                            foreach (Device device in devices)
                            {
                                BackupDeviceIdentification foundBdi = restoreFolder.FindByMacAddress(device.MacAddress);

                                if (foundBdi == null)
                                {
                                    errorMessages.Lines.Add(string.Format("No backup found for {0}.\n", device.GetNameAndIPAddress()));
                                }
                                else
                                {
                                    AddRestoreDeviceFromFolder(items, device, foundBdi, errorMessages, confirmationMessages);
                                }
                            }
                        }
                        else
                        {
                            // One backup for several devices starts with "keep network settings"
                            // on, because restoring it would give every device the backup's own
                            // address.
                            keepNetworkSettings = true;

                            BackupDeviceIdentification foundBdi = restoreFolder.Items[0];

                            foreach (Device device in devices)
                            {
                                AddRestoreDeviceFromFolder(items, device, foundBdi, errorMessages, confirmationMessages);
                            }
                        }
                    }

                    if (errorMessages.Lines.Count == 0)
                    {
                        bool proceed = true;

                        bool keepSSLCertificates = false;

                        // The confirmation box lets the user change both options, starting from
                        // the values worked out above.
                        Dictionary<string, bool> optionValues = null;

                        if (!silent)
                        {
                            List<KeyValuePair<string, bool>> options = new List<KeyValuePair<string, bool>>{
                                new KeyValuePair<string, bool>("Keep network settings", keepNetworkSettings),
                                new KeyValuePair<string, bool>("Keep SSL certificates", keepSSLCertificates)
                            };
                            if (Obnenex.MyMessageBox.Show(this, "This will perform the following restore operations:",
                                confirmationMessages, options,
                                "Press OK to continue.",
                                "Confirmation",
                                MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
                                out optionValues) != DialogResult.OK)
                            {
                                proceed = false;
                            }
                        }

                        if (proceed)
                        {
                            keepNetworkSettings = optionValues["Keep network settings"];
                            keepSSLCertificates = optionValues["Keep SSL certificates"];
                            try
                            {
                                using (RestoreDevicesTask task = new RestoreDevicesTask(items, keepNetworkSettings, keepSSLCertificates))
                                {
                                    Obnenex.TaskWorker worker = new Obnenex.TaskWorker(task);

                                    success = Obnenex.Error.IsOK(worker.Execute(!silent));
                                }
                            }
                            catch (Exception)
                            { }
                        }
                    }
                }
            }

            if (errorMessages.Lines.Count > 0 && !silent)
            {
                Obnenex.MyMessageBox.Show(this, "Cannot proceed, following error(s):",
                    errorMessages, null,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return success;
        }

        /// <summary>
        /// Model names are compared after trimming, ignoring case, so " ABC-1 " matches "abc-1". A
        /// match adds the pair and a confirmation line, plus a warning when the backup's address
        /// differs. A mismatch adds an error, which blocks the whole restore.
        /// </summary>
        private void AddRestoreDeviceFromFolder(List<KeyValuePair<Device, string>> items, Device device, BackupDeviceIdentification foundBdi, Obnenex.StringList errorMessages, Obnenex.StringList confirmationMessages)
        {
            if(foundBdi.ModelName.Trim().ToLower() == device.ModelName.Trim().ToLower())
            {
                items.Add(new KeyValuePair<Device,string>(device, foundBdi.GetFolder()));
                confirmationMessages.Lines.Add(string.Format("Restore {0} from folder {1}.\n", device.GetNameAndIPAddress(), foundBdi.GetFolder()));
                if (Obnenex.IPUtils.CompareIPAddresses(foundBdi.IPAddress, device.IPAddress) != 0)
                {
                    confirmationMessages.Lines.Add(
                        string.Format("  => this will change {0} IP address to {1} if you choose to include network settings.\n", device.GetNameAndIPAddress(), foundBdi.IPAddress)
                        );
                }
            }
            else
            {
                errorMessages.Lines.Add(string.Format("Backup for {0} is for model {1}, not for the device's model ({2})",
                    device.GetNameAndIPAddress(), foundBdi.ModelName, device.ModelName));
            }
        }

        #endregion

        #region Firmware upgrade

        /// <summary>
        /// The first device decides between file and folder. The menu only allows a selection
        /// sharing one firmware model.
        /// </summary>
        private void FirmwareUpgrade()
        {
            List<Device> devices = GetSelectedDevices("Firmware upgrade");

            if (devices == null || devices.Count == 0)
            {
                return;
            }

            if (devices[0].CanUpgradeFirmwareFromFile(null))
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Title = "Choose firmware file";
                fileDialog.Filter = "All files (*.*)|*.*";

                if (fileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                string filename = fileDialog.FileName;

                UpgradeFirmwareFromFile(devices, filename);
            }
            else if (devices[0].CanUpgradeFirmwareFromFolder(null))
            {
                FolderBrowserDialog folderDialog = new FolderBrowserDialog();
                if (folderDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                string folder = folderDialog.SelectedPath;

                UpgradeFirmwareFromFolder(devices, folder);
            }
        }

        /// <summary>
        /// Confirms unless silent. With several devices the message names the first device's model.
        /// Execute receives !silent, and an exception gives false.
        /// </summary>
        private bool UpgradeFirmwareFromFile(List<Device> devices, string filename, bool silent = false, Obnenex.Log log = null)
        {
            if (!silent)
            {
                string message;
                if (devices.Count == 1)
                {
                    message = string.Format(@"You are about to upgrade the firmware of {0} using file {1}.
Press OK to continue.", devices[0].GetNameAndIPAddress(), filename);
                }
                else
                {
                    message = string.Format(@"You are about to upgrade the firmware of multiple {0} devices using file {1}.
Press OK to continue.", devices[0].ModelName, filename);
                }
                if (MessageBox.Show(message, "Firmware upgrade",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                {
                    return false;
                }
            }

            bool success = false;
            try
            {
                using (UpgradeFirmwareFromFileTask task = new UpgradeFirmwareFromFileTask(devices, filename))
                {
                    Obnenex.TaskWorker worker = new Obnenex.TaskWorker(task);

                    success = Obnenex.Error.IsOK(worker.Execute(!silent));
                }
            }
            catch (Exception)
            { }

            return success;
        }

        /// <summary>
        /// Same flow as the file upgrade, with a folder as the source.
        /// </summary>
        private bool UpgradeFirmwareFromFolder(List<Device> devices, string folder, bool silent = false, Obnenex.Log log = null)
        {
            if (!silent)
            {
                string message;
                if (devices.Count == 1)
                {
                    message = string.Format(@"You are about to upgrade the firmware of {0} using folder {1}.
Press OK to continue.", devices[0].GetNameAndIPAddress(), folder);
                }
                else
                {
                    message = string.Format(@"You are about to upgrade the firmware of multiple {0} devices using folder {1}.
Press OK to continue.", devices[0].ModelName, folder);
                }
                if (MessageBox.Show(message, "Firmware upgrade",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                {
                    return false;
                }
            }

            bool success = false;
            try
            {
                using (UpgradeFirmwareFromFolderTask task = new UpgradeFirmwareFromFolderTask(devices, folder))
                {
                    Obnenex.TaskWorker worker = new Obnenex.TaskWorker(task);

                    success = Obnenex.Error.IsOK(worker.Execute(!silent));
                }
            }
            catch (Exception)
            { }

            return success;
        }
        #endregion
        

        #region Help menu

        /// <summary>
        /// Opens the readme path from the options through the shell; a failure is reported with the
        /// path.
        /// </summary>
        private void ShowReadme()
        {
            string filename = Program.Options.ReadmeFilename;

            try
            {
                System.Diagnostics.Process.Start(filename);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Failed to open readme file ({0}): {1}", filename, ex.Message),
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ShowUPnPTroubleshooting()
        {
            string filename = Program.Options.UPnPTroubleshootingFilename;

            try
            {
                System.Diagnostics.Process.Start(filename);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Failed to open UPnP trouble shooting file ({0}): {1}", filename, ex.Message),
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Tools menu
        /// <summary>
        /// Asks for a stream address, then opens a viewer. Cancelling the address dialog does
        /// nothing.
        /// </summary>
        private void ShowVideo()
        {
            Device device = GetSelectedDevice("Show video");
            if (device != null)
            {
                FormRtspUri dlgRtspUri = new FormRtspUri(device);
                if (dlgRtspUri.ShowDialog() == DialogResult.OK)
                {
                    ShowVideo(device, dlgRtspUri.RtspUri);
                }
            }
        }

        /// <summary>
        /// If the viewer cannot be created, the method returns false, with a message unless silent.
        /// Otherwise the viewer opens as a separate, non-modal window.
        /// </summary>
        public bool ShowVideo(Device device, string rtspUri, bool silent = false)
        {
            FormViewer formViewer = null;
            try
            {
                formViewer = new FormViewer(device, rtspUri);
            }
            catch (Exception ex)
            {
                if (!silent)
                {
                    MessageBox.Show(string.Format(@"Unable to show the viewer form.
Most likely, this means that the Obnenex Controls SDK is not installed.

(Exception: {0})", ex.Message),
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                return false;
            }

            formViewer.Show();

            return true;
        }

        /// <summary>
        /// The registry value "installed" must parse as a non-zero integer: "1" means supported,
        /// while "0", a non-number or a missing value hide both video menu items.
        /// </summary>
        private void CheckShowVideoSupported()
        {
            bool supported = false;

            object controlSDKInstalledValue = Microsoft.Win32.Registry.GetValue(
                "HKEY_CURRENT_USER\\Software\\Obnenex Controls SDK", "installed", null);

            if (controlSDKInstalledValue != null)
            {
                int intVal;
                if (Int32.TryParse(controlSDKInstalledValue.ToString(), out intVal) &&
                    intVal != 0)
                {
                    supported = true;
                }
            }

            if (!supported)
            {
                showVideoToolStripMenuItem.Visible = false;
                showVideoToolStripMenuItem1.Visible = false;
            }
        }

        /// <summary>
        /// The dialog is pre-filled with the last values used, which are kept in static fields for
        /// the rest of the process. They are stored only when the user presses OK.
        /// </summary>
        private void UploadOverlayPicture()
        {
            List<Device> devices = GetSelectedDevices("Upload overlay picture");
            if (devices == null || devices.Count == 0)
            {
                return;
            }

            using (FormUploadPicture dlgUploadPicture = new FormUploadPicture(UploadPictureFilename, UploadPictureVideoInput, UploadPictureChannel))
            {
                if (dlgUploadPicture.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                UploadPictureFilename = dlgUploadPicture.Filename;
                UploadPictureVideoInput = dlgUploadPicture.VideoInput;
                UploadPictureChannel = dlgUploadPicture.Channel;
            }

            UploadOverlayPicture(devices, UploadPictureVideoInput, UploadPictureChannel, UploadPictureFilename);
        }

        /// <summary>
        /// Defaults for the first upload: no file, video input 1, channel 1.
        /// </summary>
        static string UploadPictureFilename = "";
        static int UploadPictureVideoInput = 1;
        static int UploadPictureChannel = 1;

        private bool UploadOverlayPicture(List<Device> devices, int videoInput, int channel, string filename, bool silent = false, Obnenex.Log log = null)
        {
            bool success = false;
            try
            {
                using (UploadPictureTask task = new UploadPictureTask(devices, videoInput, channel, filename))
                {
                    Obnenex.TaskWorker worker = new Obnenex.TaskWorker(task);
                    success = Obnenex.Error.IsOK(worker.Execute(!silent));
                }
            }
            catch (Exception)
            { }

            return success;
        }
        #endregion

        #region Events
        /// <summary>
        /// Reuses an open events window for the same device found among the views, or else opens a
        /// new one.
        /// </summary>
        private void ShowEvents()
        {
            Device device = GetSelectedDevice("View Events");
            if (device != null)
            {
                FormEvents formEvents = null;
                ViewManager.Lock();
                foreach (View view in ViewManager.Views)
                {
                    if (view is ConnectedDeviceView && (view as ConnectedDeviceView).HasDevice(device) && view.Form is FormEvents)
                    {
                        formEvents = view.Form as FormEvents;
                    }
                }
                ViewManager.Release();

                if (formEvents == null)
                {
                    formEvents = new FormEvents(device);
                    formEvents.Show();
                }
                else
                {
                    formEvents.BringToFront();
                }
            }
        }
        #endregion
        
        #region Help menu

        /// <summary>
        /// Opens the updates address from the options through the shell; a failure is reported with
        /// the address.
        /// </summary>
        private void CheckForUpdates()
        {
            string url = Program.Options.UpdatesUrl;

            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Failed to open Updates URL ({0}): {1}", url, ex.Message),
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FrequentlyAskedQuestions()
        {
            string url = Program.Options.FaqUrl;

            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Failed to open F.A.Q. URL ({0}): {1}", url, ex.Message),
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Auto detection
        /// <summary>
        /// Toggles only when Program.CanWrite() allows it. Otherwise the double-click is ignored
        /// without a message.
        /// </summary>
        private void ToggleAutoDetectionEnabled()
        {
            if (Program.CanWrite())
            {
                AutoDetectionEnabled = !AutoDetectionEnabled;
            }
        }
        #endregion

        #region Logging stuff

        /// <summary>
        /// A null device or parameter is logged and rejected. Otherwise the parameter's path, with
        /// parts joined by '.', is passed to the path overload.
        /// </summary>
        public bool AddDeviceParameterToLogging(Device device, Obnenex.Variable parameter)
        {
            if (device == null || parameter == null)
            {
                Obnenex.SystemLog.Error("AddDeviceParameterToLogging: invalid argument(s)");
                return false;
            }
            return AddDeviceParameterToLogging(device, parameter.GetPath('.'));
        }

        /// <summary>
        /// These logging methods all forward to the logging window, which was created at load.
        /// </summary>
        public bool AddDeviceParameterToLogging(Device device, string paramPath)
        {
            return _loggingForm.AddDeviceParameterToLogging(device, paramPath);
        }

        public bool RemoveDeviceParameterFromLogging(Device device, string paramPath)
        {
            return _loggingForm.RemoveDeviceParameterFromLogging(device, paramPath);
        }

        public bool StartParameterLogging(string filename, int loggingInterval)
        {
            return _loggingForm.StartParameterLogging(filename, loggingInterval);
        }

        public bool StopParameterLogging()
        {
            return _loggingForm.StopParameterLogging();
        }
        #endregion

        #region Script function description
        private void ShowScriptFunctionsReference()
        {
            FormFunctionDescriptions dialog = new FormFunctionDescriptions();
            dialog.ShowDialog();
        }
        #endregion

        #region Scripting interface
        /// <summary>
        /// Dialog helpers for scripts. The file dialogs return "" on cancel, and each dialog is
        /// disposed before returning.
        /// </summary>
        public DialogResult DoShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public string DoShowOpenFileDialog(string title, string defaultExt, string filter, string defaultFilename)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = title;
            dialog.DefaultExt = defaultExt;
            dialog.Filter = filter;
            dialog.FileName = defaultFilename;
            string filename = "";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                filename = dialog.FileName;
            }
            try
            {
                dialog.Dispose();
            }
            catch (Exception)
            {
            }
            return filename;
        }

        public string DoShowSaveFileDialog(string title, string defaultExt, string filter, string defaultFilename)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = title;
            dialog.DefaultExt = defaultExt;
            dialog.Filter = filter;
            dialog.FileName = defaultFilename;
            string filename = "";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                filename = dialog.FileName;
            }
            try
            {
                dialog.Dispose();
            }
            catch (Exception)
            {
            }
            return filename;
        }
        #endregion

        #region Copy/Paste parameters

        /// <summary>
        /// The whole parameter tree of the one selected device is downloaded into a new, empty tree
        /// by a task in a modal worker window. The tree is flattened into name-value pairs and
        /// handed to FormDeviceParameters.CopyParameters. The cursor is set back to Default, not to
        /// what it was before.
        /// </summary>
        private void CopyDeviceParameters()
        {
            Device srcDevice = this.GetSelectedDevice("Copy parameters");
            if (srcDevice == null)
            {
                return;
            }

            Obnenex.Variables srcParameters = new Obnenex.Variables();
            // An empty root node for the download task to fill.
            srcParameters.Root = new Obnenex.Variable(null, (Obnenex.Value)null, null);

            FormDeviceParameters.UpdateAllParametersTask task = new FormDeviceParameters.UpdateAllParametersTask(srcDevice, srcParameters);
            Obnenex.FormWorker form = new Obnenex.FormWorker(new Obnenex.TaskWorker(task) { Name = "Copy parameters" });
            form.ShowDialog();

            try
            {
                form.Dispose();
            }
            catch (Exception)
            {
            }
            form = null;

            try
            {
                task.Dispose();
            }
            catch (Exception)
            {
            }
            task = null;

            Cursor = Cursors.WaitCursor;
            List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
            srcParameters.Root.AddToList(items, true);
            Cursor = Cursors.Default;

            FormDeviceParameters.CopyParameters(items);
        }

        /// <summary>
        /// Needs parameter data on the clipboard. The confirmation box lists the target devices and
        /// adds a Clipboard button. The paste task runs with Execute(true). Afterwards every view
        /// of each device is updated, whether or not the paste succeeded.
        /// </summary>
        private bool PasteParameters()
        {
            bool success = false;
            List<Device> devices = this.GetSelectedDevices("Paste parameters");

            if (devices != null && devices.Count > 0 && Clipboard.GetData() is Clipboard.ParametersData)
            {
                string message = "This will paste the clipboard parameters into the following devices:";
                List<string> messageLines = new List<string>();
                foreach (Device device in devices)
                {
                    messageLines.Add(device.GetNameAndIPAddress());
                }
                List<Obnenex.MyMessageBox.Button> buttons = new List<Obnenex.MyMessageBox.Button> { 
                                new ClipboardButton(), 
                                Obnenex.MyMessageBox.Button.OK, 
                                Obnenex.MyMessageBox.Button.Cancel };
                string lastLine = "Press OK to continue.";
                if (Obnenex.MyMessageBox.Show(this,
                            message,
                            new Obnenex.StringList(messageLines),
                            lastLine,
                            "Paste parameters",
                            buttons,
                            MessageBoxIcon.Question
                            ) == DialogResult.OK)
                {
                    try
                    {
                        using (PasteParametersTask task = new PasteParametersTask(devices))
                        {
                            Obnenex.TaskWorker worker = new Obnenex.TaskWorker(task);
                            success = Obnenex.Error.IsOK(worker.Execute(true));
                        }
                    }
                    catch (Exception)
                    {
                    }

                    foreach(Device device in devices)
                    {
                        _viewManager.UpdateAllDeviceViews(device);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Clicked opens the clipboard viewer and returns DialogResult.None, never OK, so
        /// PasteParameters, which goes on only with OK, does not take it as confirmation.
        /// </summary>
        private class ClipboardButton : Obnenex.MyMessageBox.Button
        {
            public ClipboardButton() : base(DialogResult.None, "Clipboard...") { }

            public override DialogResult Clicked()
            {
                using (FormClipboard dlgClipboard = new FormClipboard())
                {
                    dlgClipboard.ShowDialog();
                }
                return DialogResult.None;
            }
        }

        /// <summary>
        /// Pasting is offered only when the clipboard holds parameter data.
        /// </summary>
        private bool CanPasteParameters()
        {
            return Clipboard.GetData() is Clipboard.ParametersData;
        }
        #endregion

        #region Sqrfw no-rule firmware file
        /// <summary>
        /// The dialog starts with input "firmware.sqrfw" and no output name. Whether the converted
        /// file was written is reported either way.
        /// </summary>
        private void RemoveSqrfwRules()
        {
            string inputFilename = "firmware.sqrfw";
            string outputFilename = null;

            using (FormRemoveSqrfwRules formRemoveSqrfwRules = new FormRemoveSqrfwRules(inputFilename, outputFilename))
            {
                if (formRemoveSqrfwRules.ShowDialog() == DialogResult.OK)
                {
                    inputFilename = formRemoveSqrfwRules.InputFilename;
                    outputFilename = formRemoveSqrfwRules.OutputFilename;

                    if (SqrfwNoRules.Convert(inputFilename, outputFilename))
                    {
                        MessageBox.Show(string.Format("File {0} written.", outputFilename), "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show(string.Format("Failed to write file {0}.", outputFilename), "Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }
        #endregion

        #region Device list filtering

        /// <summary>
        /// Replaces the filter, rebuilds the rows (at once by default) and refreshes the status bar
        /// so "Showing x of y" matches the new rows.
        /// </summary>
        private void SetDeviceFilter(DeviceFilter deviceFilter, bool handleNow = true)
        {
            _deviceFilter = deviceFilter;
            RefreshDevicesListView(handleNow);
            UpdateControls();
        }

        /// <summary>
        /// Does nothing when there is no filter. Otherwise it removes the filter, rebuilds the rows
        /// and updates the status bar.
        /// </summary>
        private void ClearDeviceFilter(bool handleNow = true)
        {
            if (_deviceFilter != null)
            {
                _deviceFilter = null;
                RefreshDevicesListView(handleNow);
                UpdateControls();
            }
        }
        #endregion

        #region Snapshot

        /// <summary>
        /// After confirmation, the parameters of all devices in the document are downloaded with
        /// silent set. Only a fully successful download leads to the save dialog, whose default
        /// name follows the pattern "yyyy-MM-dd HHmmss.xml".
        /// </summary>
        private void TakeSnapshot()
        {
            Obnenex.Log log;

            // first ask the user if he really wants to download all the parameters
            if (MessageBox.Show(string.Format(@"This will download all parameters from the connected devices in the device list. After this, you can save the information to an xml file of your choice.

Press OK to continue."), "Take snapshot", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
            {
                bool downloadedAllParameters = DownloadAllParameters(out log, true);
                if (downloadedAllParameters)
                {
                    using (SaveFileDialog dlgSaveFile = new SaveFileDialog())
                    {
                        dlgSaveFile.Title = "Save snapshot file";
                        dlgSaveFile.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
                        dlgSaveFile.DefaultExt = ".xml";
                        dlgSaveFile.FileName = string.Format("{0}.xml", DateTime.Now.ToString("yyyy-MM-dd HHmmss"));

                        if (dlgSaveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            SaveSnapshotFile(dlgSaveFile.FileName, log);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// log is null until the worker fills it. An exception leaves log null and returns false.
        /// </summary>
        private bool DownloadAllParameters(out Obnenex.Log log, bool silent = false)
        {
            bool success = false;
            log = null;

            try
            {
                using (DownloadAllParametersTask task = new DownloadAllParametersTask(Document.Devices))
                {
                    Obnenex.TaskWorker worker = new Obnenex.TaskWorker(task);

                    success = Obnenex.Error.IsOK(worker.Execute(out log, !silent));
                }
            }
            catch (Exception)
            { }

            return success;
        }
      
        /// <summary>
        /// Saves the snapshot together with the download log, under a wait cursor.
        /// </summary>
        private bool SaveSnapshotFile(string filename, Obnenex.Log log)
        {
            Cursor oldCursor = Cursor;
            Cursor = Cursors.WaitCursor;
            bool success = Document.SaveSnapshot(filename, log);
            Cursor = oldCursor;

            return success;
        }

        private void OpenSnapshot()
        {
            using (OpenFileDialog dlgOpenFile = new OpenFileDialog())
            {
                dlgOpenFile.Title = "Open snapshot file";
                dlgOpenFile.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
                dlgOpenFile.DefaultExt = ".xml";
                dlgOpenFile.FileName = "";

                if (dlgOpenFile.ShowDialog() == DialogResult.OK)
                {
                    OpenSnapshotFile(dlgOpenFile.FileName);
                }
            }
        }

        /// <summary>
        /// Closes the current document first. If opening the snapshot then fails, the form is left
        /// with an empty document. The list is rebuilt in both cases.
        /// </summary>
        private bool OpenSnapshotFile(string filename, bool silent = false)
        {
            bool snapshotOpened = false;

            if(CloseDocument(silent))
            {
                if (Document.OpenSnapshot(filename))
                {
                    snapshotOpened = true;
                }
                else if (!silent)
                {
                    MessageBox.Show(string.Format("Error opening snapshot file {0}", filename),
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                RefreshDevicesListView();
            }

            return snapshotOpened;
        }
        #endregion

        #region ClearCredentialsCache
        /// <summary>
        /// Clears every stored credential after confirmation.
        /// </summary>
        private void ClearCredentialsCache()
        {
            if (MessageBox.Show("Clear the credentials cache?", "Clear credentials cache", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
            {
                Device.CredentialsManager.ClearAllCredentials();
            }
        }
        #endregion

        #region Shutdown
        private void ResetShutdownRequest()
        {
            _shutdownRequest = false;
        }

        /// <summary>
        /// Only sets a flag, so it can be called from scripts or other code. The next Idle tick
        /// clears it and calls Close. If closing is then cancelled, the request is not repeated.
        /// </summary>
        public void RaiseShutdownRequest()
        {
            _shutdownRequest = true;
        }

        public bool _shutdownRequest = false;
        private void HandleShutdownRequest()
        {
            if (_shutdownRequest)
            {
                _shutdownRequest = false;
                Close();
            }
        }
        #endregion

        #region Ping device
        /// <summary>
        /// Reuses an open ping window for the same device, found among the device views, or opens a
        /// new one with the default ping timeout.
        /// </summary>
        private void PingDevice()
        {
            Device device = GetSelectedDevice("Ping device");
            if (device != null)
            {
                FormPing formPing = null;
                ViewManager.Lock();
                foreach (View view in ViewManager.Views)
                {
                    if (view is DeviceView && (view as DeviceView).HasDevice(device) && view.Form is FormPing)
                    {
                        formPing = view.Form as FormPing;
                    }
                }
                ViewManager.Release();


                if (formPing == null)
                {
                    formPing = new FormPing(device, PingTask.DefaultPingTimeout, 3000);
                    formPing.Show();
                }
                else
                {
                    formPing.BringToFront();
                }
            }
        }
        #endregion

        #region Server side tours
        private void EditServerSideTours()
        {
            Device device = GetSelectedDevice("Edit server side tours");
            if (device == null)
            {
                return;
            }

            EditServerSideTours(device);
        }

        /// <summary>
        /// Shown as a modal dialog when FormServerSideTours.ShowModal is set. Otherwise an open
        /// window for the same device is reused, or a new one is opened.
        /// </summary>
        public void EditServerSideTours(Device device)
        {
            if (device == null)
            {
                return;
            }

            if (FormServerSideTours.ShowModal)
            {
                using (FormServerSideTours formServerSideTours = new FormServerSideTours(device))
                {
                    formServerSideTours.ShowDialog();
                }
            }
            else
            {
                FormServerSideTours formServerSideTours = null;
                ViewManager.Lock();
                foreach (View view in ViewManager.Views)
                {
                    if (view is DeviceView && (view as DeviceView).HasDevice(device) && view.Form is FormServerSideTours)
                    {
                        formServerSideTours = view.Form as FormServerSideTours;
                    }
                }
                ViewManager.Release();


                if (formServerSideTours == null)
                {
                    formServerSideTours = new FormServerSideTours(device);
                    formServerSideTours.Show();
                }
                else
                {
                    formServerSideTours.BringToFront();
                }
            }
        }
        #endregion

        #region Syslog
        /// <summary>
        /// Any running server is stopped first, so calling this again restarts with the current
        /// options. When enabled, it listens on all local addresses on the configured port.
        /// </summary>
        private void StartSyslogServer()
        {
            StopSyslogServer();

            if (Program.Options.EnableSyslogServer)
            {
                _syslogServer = new Obnenex.SyslogServer(IPAddress.Any, Program.Options.SyslogServerPort);
                _syslogServer.Start();
            }
        }

        /// <summary>
        /// With no server running, the Stop call fails inside the try and the failure is ignored.
        /// The field is set to null in every case, so repeated calls have no further effect.
        /// </summary>
        private void StopSyslogServer()
        {
            try
            {
                _syslogServer.Stop();
            }
            catch
            {
            }
            _syslogServer = null;
        }
        #endregion
    }
}
