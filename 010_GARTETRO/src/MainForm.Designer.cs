namespace GARTETRO
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.takeSnapshotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openSnapshotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autoDetectionEnabledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scanForDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.addDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSelectedDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeSelectedDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeAllDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addToBlacklistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addToWhitelistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectAllDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.parametersLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.systemLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorDiag = new System.Windows.Forms.ToolStripSeparator();
            this.eventsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openDeviceWebPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showVideoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runVideoControlInstallerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pingDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsScriptingToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.runScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopRunningScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorRemoveSqrfwRules = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemRemoveSqrfwRules = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorOptions = new System.Windows.Forms.ToolStripSeparator();
            this.clearCredentialsCacheToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readmeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uPnPTroubleShootingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.frequentlyAskedQuestionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpScriptingToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.scriptFunctionsReferenceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.listViewDevices = new System.Windows.Forms.ListView();
            this.devicesListViewContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.changeDriverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autoDetectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.forcedOfflineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filterToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.addToBlacklistToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.addToWhitelistToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.openWebPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rebootDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.factoryDefaultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.identifyDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeNetworkSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changePasswordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.backupDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.firmwareUpgradeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.parametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyParametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteParametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorTools = new System.Windows.Forms.ToolStripSeparator();
            this.showVideoToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadOverlayPictureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.serverSideToursToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorDiag2 = new System.Windows.Forms.ToolStripSeparator();
            this.showEventsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelMode = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelAutoDetectionEnabled = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelDeviceCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelScriptStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.openFileDialogDocument = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialogDocument = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialogScript = new System.Windows.Forms.OpenFileDialog();
            this.editServerSideToursToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.devicesListViewContextMenuStrip.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(6, 1, 0, 1);
            this.menuStrip1.Size = new System.Drawing.Size(846, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            this.menuStrip1.MenuActivate += new System.EventHandler(this.menuStrip1_MenuActivate);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.openToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.toolStripSeparator6,
            this.takeSnapshotToolStripMenuItem,
            this.openSnapshotToolStripMenuItem,
            this.toolStripSeparator2,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 22);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.newToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.newToolStripMenuItem.Text = "New";
            this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.openToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.openToolStripMenuItem.Text = "Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.saveToolStripMenuItem.Text = "Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.saveAsToolStripMenuItem.Text = "Save As...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(160, 6);
            // 
            // takeSnapshotToolStripMenuItem
            // 
            this.takeSnapshotToolStripMenuItem.Name = "takeSnapshotToolStripMenuItem";
            this.takeSnapshotToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.takeSnapshotToolStripMenuItem.Text = "Take snapshot...";
            this.takeSnapshotToolStripMenuItem.Click += new System.EventHandler(this.takeSnapshotToolStripMenuItem_Click);
            // 
            // openSnapshotToolStripMenuItem
            // 
            this.openSnapshotToolStripMenuItem.Name = "openSnapshotToolStripMenuItem";
            this.openSnapshotToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.openSnapshotToolStripMenuItem.Text = "Open snapshot...";
            this.openSnapshotToolStripMenuItem.Click += new System.EventHandler(this.openSnapshotToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(160, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.autoDetectionEnabledToolStripMenuItem,
            this.scanForDevicesToolStripMenuItem,
            this.toolStripSeparator7,
            this.addDeviceToolStripMenuItem,
            this.editSelectedDeviceToolStripMenuItem,
            this.editServerSideToursToolStripMenuItem,
            this.removeSelectedDeviceToolStripMenuItem,
            this.removeAllDevicesToolStripMenuItem,
            this.filterToolStripMenuItem,
            this.toolStripSeparator1,
            this.findToolStripMenuItem,
            this.selectAllDevicesToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 22);
            this.editToolStripMenuItem.Text = "Edit";
            // 
            // autoDetectionEnabledToolStripMenuItem
            // 
            this.autoDetectionEnabledToolStripMenuItem.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
            this.autoDetectionEnabledToolStripMenuItem.Name = "autoDetectionEnabledToolStripMenuItem";
            this.autoDetectionEnabledToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.autoDetectionEnabledToolStripMenuItem.Text = "Auto detect new devices";
            this.autoDetectionEnabledToolStripMenuItem.Click += new System.EventHandler(this.autoDetectionEnabledToolStripMenuItem_Click);
            // 
            // scanForDevicesToolStripMenuItem
            // 
            this.scanForDevicesToolStripMenuItem.Name = "scanForDevicesToolStripMenuItem";
            this.scanForDevicesToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M)));
            this.scanForDevicesToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.scanForDevicesToolStripMenuItem.Text = "Manual scan for devices...";
            this.scanForDevicesToolStripMenuItem.Click += new System.EventHandler(this.scanForDevicesToolStripMenuItem_Click_1);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(252, 6);
            // 
            // addDeviceToolStripMenuItem
            // 
            this.addDeviceToolStripMenuItem.Name = "addDeviceToolStripMenuItem";
            this.addDeviceToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Insert;
            this.addDeviceToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.addDeviceToolStripMenuItem.Text = "Add device";
            this.addDeviceToolStripMenuItem.Click += new System.EventHandler(this.addDeviceToolStripMenuItem_Click);
            // 
            // editSelectedDeviceToolStripMenuItem
            // 
            this.editSelectedDeviceToolStripMenuItem.Name = "editSelectedDeviceToolStripMenuItem";
            this.editSelectedDeviceToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.editSelectedDeviceToolStripMenuItem.Text = "Edit selected device(s)";
            this.editSelectedDeviceToolStripMenuItem.Click += new System.EventHandler(this.editSelectedDeviceToolStripMenuItem_Click);
            // 
            // removeSelectedDeviceToolStripMenuItem
            // 
            this.removeSelectedDeviceToolStripMenuItem.Name = "removeSelectedDeviceToolStripMenuItem";
            this.removeSelectedDeviceToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.removeSelectedDeviceToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.removeSelectedDeviceToolStripMenuItem.Text = "Remove selected devices...";
            this.removeSelectedDeviceToolStripMenuItem.Click += new System.EventHandler(this.removeSelectedDeviceToolStripMenuItem_Click);
            // 
            // removeAllDevicesToolStripMenuItem
            // 
            this.removeAllDevicesToolStripMenuItem.Name = "removeAllDevicesToolStripMenuItem";
            this.removeAllDevicesToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.removeAllDevicesToolStripMenuItem.Text = "Remove all devices...";
            this.removeAllDevicesToolStripMenuItem.Click += new System.EventHandler(this.removeAllDevicesToolStripMenuItem_Click);
            // 
            // filterToolStripMenuItem
            // 
            this.filterToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToBlacklistToolStripMenuItem,
            this.addToWhitelistToolStripMenuItem});
            this.filterToolStripMenuItem.Name = "filterToolStripMenuItem";
            this.filterToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.filterToolStripMenuItem.Text = "Filter";
            // 
            // addToBlacklistToolStripMenuItem
            // 
            this.addToBlacklistToolStripMenuItem.Name = "addToBlacklistToolStripMenuItem";
            this.addToBlacklistToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.addToBlacklistToolStripMenuItem.Text = "Add to Blacklist...";
            this.addToBlacklistToolStripMenuItem.Click += new System.EventHandler(this.addToBlacklistToolStripMenuItem_Click);
            // 
            // addToWhitelistToolStripMenuItem
            // 
            this.addToWhitelistToolStripMenuItem.Name = "addToWhitelistToolStripMenuItem";
            this.addToWhitelistToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.addToWhitelistToolStripMenuItem.Text = "Add to Whitelist...";
            this.addToWhitelistToolStripMenuItem.Click += new System.EventHandler(this.addToWhitelistToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(252, 6);
            // 
            // findToolStripMenuItem
            // 
            this.findToolStripMenuItem.Name = "findToolStripMenuItem";
            this.findToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.findToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.findToolStripMenuItem.Text = "Find devices...";
            this.findToolStripMenuItem.Click += new System.EventHandler(this.findToolStripMenuItem_Click);
            // 
            // selectAllDevicesToolStripMenuItem
            // 
            this.selectAllDevicesToolStripMenuItem.Name = "selectAllDevicesToolStripMenuItem";
            this.selectAllDevicesToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.selectAllDevicesToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.selectAllDevicesToolStripMenuItem.Text = "Select all devices";
            this.selectAllDevicesToolStripMenuItem.Click += new System.EventHandler(this.selectAllDevicesToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshToolStripMenuItem,
            this.toolStripSeparator10,
            this.parametersLogToolStripMenuItem,
            this.toolStripSeparator11,
            this.systemLogToolStripMenuItem,
            this.toolStripSeparatorDiag,
            this.eventsToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 22);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.ShortcutKeyDisplayString = "";
            this.refreshToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.refreshToolStripMenuItem.Text = "Refresh";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(150, 6);
            // 
            // parametersLogToolStripMenuItem
            // 
            this.parametersLogToolStripMenuItem.Name = "parametersLogToolStripMenuItem";
            this.parametersLogToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.parametersLogToolStripMenuItem.Text = "Parameters log";
            this.parametersLogToolStripMenuItem.Click += new System.EventHandler(this.parametersLogToolStripMenuItem_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(150, 6);
            // 
            // systemLogToolStripMenuItem
            // 
            this.systemLogToolStripMenuItem.Name = "systemLogToolStripMenuItem";
            this.systemLogToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F7;
            this.systemLogToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.systemLogToolStripMenuItem.Text = "System log";
            this.systemLogToolStripMenuItem.Click += new System.EventHandler(this.systemLogToolStripMenuItem_Click);
            // 
            // toolStripSeparatorDiag
            // 
            this.toolStripSeparatorDiag.Name = "toolStripSeparatorDiag";
            this.toolStripSeparatorDiag.Size = new System.Drawing.Size(150, 6);
            // 
            // eventsToolStripMenuItem
            // 
            this.eventsToolStripMenuItem.Name = "eventsToolStripMenuItem";
            this.eventsToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.eventsToolStripMenuItem.Text = "Events";
            this.eventsToolStripMenuItem.Click += new System.EventHandler(this.eventsToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openDeviceWebPageToolStripMenuItem,
            this.showVideoToolStripMenuItem,
            this.runVideoControlInstallerToolStripMenuItem,
            this.pingDeviceToolStripMenuItem,
            this.toolsScriptingToolStripSeparator,
            this.runScriptToolStripMenuItem,
            this.stopRunningScriptToolStripMenuItem,
            this.toolStripSeparatorRemoveSqrfwRules,
            this.toolStripMenuItemRemoveSqrfwRules,
            this.toolStripSeparatorOptions,
            this.clearCredentialsCacheToolStripMenuItem,
            this.optionsToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(47, 22);
            this.toolsToolStripMenuItem.Text = "Tools";
            // 
            // openDeviceWebPageToolStripMenuItem
            // 
            this.openDeviceWebPageToolStripMenuItem.Name = "openDeviceWebPageToolStripMenuItem";
            this.openDeviceWebPageToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.openDeviceWebPageToolStripMenuItem.Text = "Open device web page...";
            this.openDeviceWebPageToolStripMenuItem.Click += new System.EventHandler(this.openDeviceWebPageToolStripMenuItem_Click);
            // 
            // showVideoToolStripMenuItem
            // 
            this.showVideoToolStripMenuItem.Name = "showVideoToolStripMenuItem";
            this.showVideoToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.showVideoToolStripMenuItem.Text = "Show video...";
            this.showVideoToolStripMenuItem.Click += new System.EventHandler(this.showVideoToolStripMenuItem_Click);
            // 
            // runVideoControlInstallerToolStripMenuItem
            // 
            this.runVideoControlInstallerToolStripMenuItem.Name = "runVideoControlInstallerToolStripMenuItem";
            this.runVideoControlInstallerToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.runVideoControlInstallerToolStripMenuItem.Text = "Run Video control installer...";
            this.runVideoControlInstallerToolStripMenuItem.Click += new System.EventHandler(this.runVideoControlInstallerToolStripMenuItem_Click);
            // 
            // pingDeviceToolStripMenuItem
            // 
            this.pingDeviceToolStripMenuItem.Name = "pingDeviceToolStripMenuItem";
            this.pingDeviceToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.pingDeviceToolStripMenuItem.Text = "Ping device";
            this.pingDeviceToolStripMenuItem.Click += new System.EventHandler(this.pingDeviceToolStripMenuItem_Click);
            // 
            // toolsScriptingToolStripSeparator
            // 
            this.toolsScriptingToolStripSeparator.Name = "toolsScriptingToolStripSeparator";
            this.toolsScriptingToolStripSeparator.Size = new System.Drawing.Size(219, 6);
            // 
            // runScriptToolStripMenuItem
            // 
            this.runScriptToolStripMenuItem.Name = "runScriptToolStripMenuItem";
            this.runScriptToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.runScriptToolStripMenuItem.Text = "Run script...";
            this.runScriptToolStripMenuItem.Click += new System.EventHandler(this.runScriptToolStripMenuItem_Click);
            // 
            // stopRunningScriptToolStripMenuItem
            // 
            this.stopRunningScriptToolStripMenuItem.Name = "stopRunningScriptToolStripMenuItem";
            this.stopRunningScriptToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.stopRunningScriptToolStripMenuItem.Text = "Stop running script...";
            this.stopRunningScriptToolStripMenuItem.Click += new System.EventHandler(this.stopRunningScriptToolStripMenuItem_Click);
            // 
            // toolStripSeparatorRemoveSqrfwRules
            // 
            this.toolStripSeparatorRemoveSqrfwRules.Name = "toolStripSeparatorRemoveSqrfwRules";
            this.toolStripSeparatorRemoveSqrfwRules.Size = new System.Drawing.Size(219, 6);
            // 
            // toolStripMenuItemRemoveSqrfwRules
            // 
            this.toolStripMenuItemRemoveSqrfwRules.Name = "toolStripMenuItemRemoveSqrfwRules";
            this.toolStripMenuItemRemoveSqrfwRules.Size = new System.Drawing.Size(222, 22);
            this.toolStripMenuItemRemoveSqrfwRules.Text = "Remove SQRFW rules...";
            this.toolStripMenuItemRemoveSqrfwRules.Click += new System.EventHandler(this.toolStripMenuItemRemoveSqrfwRules_Click);
            // 
            // toolStripSeparatorOptions
            // 
            this.toolStripSeparatorOptions.Name = "toolStripSeparatorOptions";
            this.toolStripSeparatorOptions.Size = new System.Drawing.Size(219, 6);
            // 
            // clearCredentialsCacheToolStripMenuItem
            // 
            this.clearCredentialsCacheToolStripMenuItem.Name = "clearCredentialsCacheToolStripMenuItem";
            this.clearCredentialsCacheToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.clearCredentialsCacheToolStripMenuItem.Text = "Clear credentials cache...";
            this.clearCredentialsCacheToolStripMenuItem.Click += new System.EventHandler(this.clearCredentialsCacheToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.optionsToolStripMenuItem.Text = "Options";
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readmeToolStripMenuItem,
            this.uPnPTroubleShootingToolStripMenuItem,
            this.toolStripSeparator9,
            this.checkForUpdatesToolStripMenuItem,
            this.frequentlyAskedQuestionsToolStripMenuItem,
            this.helpScriptingToolStripSeparator,
            this.scriptFunctionsReferenceToolStripMenuItem,
            this.toolStripSeparator5,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 22);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // readmeToolStripMenuItem
            // 
            this.readmeToolStripMenuItem.Name = "readmeToolStripMenuItem";
            this.readmeToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.readmeToolStripMenuItem.Text = "Readme";
            this.readmeToolStripMenuItem.Click += new System.EventHandler(this.readmeToolStripMenuItem_Click);
            // 
            // uPnPTroubleShootingToolStripMenuItem
            // 
            this.uPnPTroubleShootingToolStripMenuItem.Name = "uPnPTroubleShootingToolStripMenuItem";
            this.uPnPTroubleShootingToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.uPnPTroubleShootingToolStripMenuItem.Text = "UPnP Trouble shooting";
            this.uPnPTroubleShootingToolStripMenuItem.Click += new System.EventHandler(this.uPnPTroubleShootingToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(218, 6);
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.checkForUpdatesToolStripMenuItem.Text = "Check for updates";
            this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            // 
            // frequentlyAskedQuestionsToolStripMenuItem
            // 
            this.frequentlyAskedQuestionsToolStripMenuItem.Name = "frequentlyAskedQuestionsToolStripMenuItem";
            this.frequentlyAskedQuestionsToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.frequentlyAskedQuestionsToolStripMenuItem.Text = "Frequently Asked Questions";
            this.frequentlyAskedQuestionsToolStripMenuItem.Click += new System.EventHandler(this.frequentlyAskedQuestionsToolStripMenuItem_Click);
            // 
            // helpScriptingToolStripSeparator
            // 
            this.helpScriptingToolStripSeparator.Name = "helpScriptingToolStripSeparator";
            this.helpScriptingToolStripSeparator.Size = new System.Drawing.Size(218, 6);
            // 
            // scriptFunctionsReferenceToolStripMenuItem
            // 
            this.scriptFunctionsReferenceToolStripMenuItem.Name = "scriptFunctionsReferenceToolStripMenuItem";
            this.scriptFunctionsReferenceToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.scriptFunctionsReferenceToolStripMenuItem.Text = "Script functions reference";
            this.scriptFunctionsReferenceToolStripMenuItem.Click += new System.EventHandler(this.scriptFunctionsReferenceToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(218, 6);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.aboutToolStripMenuItem.Text = "About...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.listViewDevices);
            this.mainPanel.Controls.Add(this.statusStrip1);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 24);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(846, 528);
            this.mainPanel.TabIndex = 2;
            // 
            // listViewDevices
            // 
            this.listViewDevices.AllowColumnReorder = true;
            this.listViewDevices.BackColor = System.Drawing.SystemColors.Window;
            this.listViewDevices.ContextMenuStrip = this.devicesListViewContextMenuStrip;
            this.listViewDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewDevices.FullRowSelect = true;
            this.listViewDevices.GridLines = true;
            this.listViewDevices.HideSelection = false;
            this.listViewDevices.Location = new System.Drawing.Point(0, 0);
            this.listViewDevices.Name = "listViewDevices";
            this.listViewDevices.Size = new System.Drawing.Size(846, 504);
            this.listViewDevices.TabIndex = 2;
            this.listViewDevices.UseCompatibleStateImageBehavior = false;
            this.listViewDevices.View = System.Windows.Forms.View.Details;
            this.listViewDevices.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewDevices_ColumnClick);
            this.listViewDevices.DoubleClick += new System.EventHandler(this.listViewDevices_DoubleClick);
            this.listViewDevices.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewDevices_KeyDown);
            // 
            // devicesListViewContextMenuStrip
            // 
            this.devicesListViewContextMenuStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.devicesListViewContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editToolStripMenuItem1,
            this.changeDriverToolStripMenuItem,
            this.forcedOfflineToolStripMenuItem,
            this.reconnectToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.filterToolStripMenuItem1,
            this.toolStripSeparator4,
            this.openWebPageToolStripMenuItem,
            this.rebootDeviceToolStripMenuItem,
            this.factoryDefaultsToolStripMenuItem,
            this.identifyDeviceToolStripMenuItem,
            this.changeNetworkSettingsToolStripMenuItem,
            this.changePasswordToolStripMenuItem,
            this.backupDeviceToolStripMenuItem,
            this.restoreDevicesToolStripMenuItem,
            this.firmwareUpgradeToolStripMenuItem,
            this.toolStripSeparator8,
            this.parametersToolStripMenuItem,
            this.copyParametersToolStripMenuItem,
            this.pasteParametersToolStripMenuItem,
            this.toolStripSeparatorTools,
            this.showVideoToolStripMenuItem1,
            this.uploadOverlayPictureToolStripMenuItem,
            this.serverSideToursToolStripMenuItem,
            this.toolStripSeparatorDiag2,
            this.showEventsToolStripMenuItem});
            this.devicesListViewContextMenuStrip.Name = "devicesListViewContextMenuStrip";
            this.devicesListViewContextMenuStrip.Size = new System.Drawing.Size(215, 512);
            this.devicesListViewContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.devicesListViewContextMenuStrip_Opening);
            // 
            // editToolStripMenuItem1
            // 
            this.editToolStripMenuItem1.Name = "editToolStripMenuItem1";
            this.editToolStripMenuItem1.Size = new System.Drawing.Size(214, 22);
            this.editToolStripMenuItem1.Text = "Edit selected device(s)";
            this.editToolStripMenuItem1.Click += new System.EventHandler(this.editToolStripMenuItem1_Click);
            // 
            // changeDriverToolStripMenuItem
            // 
            this.changeDriverToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.autoDetectToolStripMenuItem});
            this.changeDriverToolStripMenuItem.Name = "changeDriverToolStripMenuItem";
            this.changeDriverToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.changeDriverToolStripMenuItem.Text = "Change driver";
            // 
            // autoDetectToolStripMenuItem
            // 
            this.autoDetectToolStripMenuItem.Name = "autoDetectToolStripMenuItem";
            this.autoDetectToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.autoDetectToolStripMenuItem.Text = "Auto detect";
            this.autoDetectToolStripMenuItem.Click += new System.EventHandler(this.autoDetectToolStripMenuItem_Click);
            // 
            // forcedOfflineToolStripMenuItem
            // 
            this.forcedOfflineToolStripMenuItem.Name = "forcedOfflineToolStripMenuItem";
            this.forcedOfflineToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.forcedOfflineToolStripMenuItem.Text = "Forced Offline";
            this.forcedOfflineToolStripMenuItem.Click += new System.EventHandler(this.forcedOfflineToolStripMenuItem_Click);
            // 
            // reconnectToolStripMenuItem
            // 
            this.reconnectToolStripMenuItem.Name = "reconnectToolStripMenuItem";
            this.reconnectToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.reconnectToolStripMenuItem.Text = "Reconnect";
            this.reconnectToolStripMenuItem.Click += new System.EventHandler(this.reconnectToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.deleteToolStripMenuItem.Text = "Delete selected devices...";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // filterToolStripMenuItem1
            // 
            this.filterToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToBlacklistToolStripMenuItem1,
            this.addToWhitelistToolStripMenuItem1});
            this.filterToolStripMenuItem1.Name = "filterToolStripMenuItem1";
            this.filterToolStripMenuItem1.Size = new System.Drawing.Size(214, 22);
            this.filterToolStripMenuItem1.Text = "Filter";
            // 
            // addToBlacklistToolStripMenuItem1
            // 
            this.addToBlacklistToolStripMenuItem1.Name = "addToBlacklistToolStripMenuItem1";
            this.addToBlacklistToolStripMenuItem1.Size = new System.Drawing.Size(168, 22);
            this.addToBlacklistToolStripMenuItem1.Text = "Add to Blacklist...";
            this.addToBlacklistToolStripMenuItem1.Click += new System.EventHandler(this.addToBlacklistToolStripMenuItem1_Click);
            // 
            // addToWhitelistToolStripMenuItem1
            // 
            this.addToWhitelistToolStripMenuItem1.Name = "addToWhitelistToolStripMenuItem1";
            this.addToWhitelistToolStripMenuItem1.Size = new System.Drawing.Size(168, 22);
            this.addToWhitelistToolStripMenuItem1.Text = "Add to Whitelist...";
            this.addToWhitelistToolStripMenuItem1.Click += new System.EventHandler(this.addToWhitelistToolStripMenuItem1_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(211, 6);
            // 
            // openWebPageToolStripMenuItem
            // 
            this.openWebPageToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.openWebPageToolStripMenuItem.Name = "openWebPageToolStripMenuItem";
            this.openWebPageToolStripMenuItem.ShortcutKeyDisplayString = "";
            this.openWebPageToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.openWebPageToolStripMenuItem.Text = "Open device web page";
            this.openWebPageToolStripMenuItem.Click += new System.EventHandler(this.openWebPageToolStripMenuItem_Click);
            // 
            // rebootDeviceToolStripMenuItem
            // 
            this.rebootDeviceToolStripMenuItem.Name = "rebootDeviceToolStripMenuItem";
            this.rebootDeviceToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.rebootDeviceToolStripMenuItem.Text = "Reboot device...";
            this.rebootDeviceToolStripMenuItem.Click += new System.EventHandler(this.rebootDeviceToolStripMenuItem_Click);
            // 
            // factoryDefaultsToolStripMenuItem
            // 
            this.factoryDefaultsToolStripMenuItem.Name = "factoryDefaultsToolStripMenuItem";
            this.factoryDefaultsToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.factoryDefaultsToolStripMenuItem.Text = "Factory defaults...";
            this.factoryDefaultsToolStripMenuItem.Click += new System.EventHandler(this.factoryDefaultsToolStripMenuItem_Click);
            // 
            // identifyDeviceToolStripMenuItem
            // 
            this.identifyDeviceToolStripMenuItem.Name = "identifyDeviceToolStripMenuItem";
            this.identifyDeviceToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.identifyDeviceToolStripMenuItem.Text = "Identify device...";
            this.identifyDeviceToolStripMenuItem.Click += new System.EventHandler(this.identifyDeviceToolStripMenuItem_Click);
            // 
            // changeNetworkSettingsToolStripMenuItem
            // 
            this.changeNetworkSettingsToolStripMenuItem.Name = "changeNetworkSettingsToolStripMenuItem";
            this.changeNetworkSettingsToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.changeNetworkSettingsToolStripMenuItem.Text = "Change network settings...";
            this.changeNetworkSettingsToolStripMenuItem.Click += new System.EventHandler(this.changeNetworkSettingsToolStripMenuItem_Click);
            // 
            // changePasswordToolStripMenuItem
            // 
            this.changePasswordToolStripMenuItem.Name = "changePasswordToolStripMenuItem";
            this.changePasswordToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.changePasswordToolStripMenuItem.Text = "Change password...";
            this.changePasswordToolStripMenuItem.Click += new System.EventHandler(this.changePasswordToolStripMenuItem_Click);
            // 
            // backupDeviceToolStripMenuItem
            // 
            this.backupDeviceToolStripMenuItem.Name = "backupDeviceToolStripMenuItem";
            this.backupDeviceToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.backupDeviceToolStripMenuItem.Text = "Backup device(s)...";
            this.backupDeviceToolStripMenuItem.Click += new System.EventHandler(this.backupDeviceToolStripMenuItem_Click);
            // 
            // restoreDevicesToolStripMenuItem
            // 
            this.restoreDevicesToolStripMenuItem.Name = "restoreDevicesToolStripMenuItem";
            this.restoreDevicesToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.restoreDevicesToolStripMenuItem.Text = "Restore device(s)...";
            this.restoreDevicesToolStripMenuItem.Click += new System.EventHandler(this.restoreDevicesToolStripMenuItem_Click);
            // 
            // firmwareUpgradeToolStripMenuItem
            // 
            this.firmwareUpgradeToolStripMenuItem.Name = "firmwareUpgradeToolStripMenuItem";
            this.firmwareUpgradeToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.firmwareUpgradeToolStripMenuItem.Text = "Firmware upgrade...";
            this.firmwareUpgradeToolStripMenuItem.Click += new System.EventHandler(this.firmwareUpgradeToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(211, 6);
            // 
            // parametersToolStripMenuItem
            // 
            this.parametersToolStripMenuItem.Name = "parametersToolStripMenuItem";
            this.parametersToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.parametersToolStripMenuItem.Text = "Parameters...";
            this.parametersToolStripMenuItem.Click += new System.EventHandler(this.parametersToolStripMenuItem_Click);
            // 
            // copyParametersToolStripMenuItem
            // 
            this.copyParametersToolStripMenuItem.Name = "copyParametersToolStripMenuItem";
            this.copyParametersToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.copyParametersToolStripMenuItem.Text = "Copy parameters";
            this.copyParametersToolStripMenuItem.Click += new System.EventHandler(this.copyParametersToolStripMenuItem_Click);
            // 
            // pasteParametersToolStripMenuItem
            // 
            this.pasteParametersToolStripMenuItem.Name = "pasteParametersToolStripMenuItem";
            this.pasteParametersToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.pasteParametersToolStripMenuItem.Text = "Paste parameters";
            this.pasteParametersToolStripMenuItem.Click += new System.EventHandler(this.pasteParametersToolStripMenuItem_Click);
            // 
            // toolStripSeparatorTools
            // 
            this.toolStripSeparatorTools.Name = "toolStripSeparatorTools";
            this.toolStripSeparatorTools.Size = new System.Drawing.Size(211, 6);
            // 
            // showVideoToolStripMenuItem1
            // 
            this.showVideoToolStripMenuItem1.Name = "showVideoToolStripMenuItem1";
            this.showVideoToolStripMenuItem1.Size = new System.Drawing.Size(214, 22);
            this.showVideoToolStripMenuItem1.Text = "Show video...";
            this.showVideoToolStripMenuItem1.Click += new System.EventHandler(this.showVideoToolStripMenuItem1_Click);
            // 
            // uploadOverlayPictureToolStripMenuItem
            // 
            this.uploadOverlayPictureToolStripMenuItem.Name = "uploadOverlayPictureToolStripMenuItem";
            this.uploadOverlayPictureToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.uploadOverlayPictureToolStripMenuItem.Text = "Upload overlay picture...";
            this.uploadOverlayPictureToolStripMenuItem.Click += new System.EventHandler(this.uploadOverlayPictureToolStripMenuItem_Click);
            // 
            // serverSideToursToolStripMenuItem
            // 
            this.serverSideToursToolStripMenuItem.Name = "serverSideToursToolStripMenuItem";
            this.serverSideToursToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.serverSideToursToolStripMenuItem.Text = "Server side tours...";
            this.serverSideToursToolStripMenuItem.Click += new System.EventHandler(this.serverSideToursToolStripMenuItem_Click);
            // 
            // toolStripSeparatorDiag2
            // 
            this.toolStripSeparatorDiag2.Name = "toolStripSeparatorDiag2";
            this.toolStripSeparatorDiag2.Size = new System.Drawing.Size(211, 6);
            // 
            // showEventsToolStripMenuItem
            // 
            this.showEventsToolStripMenuItem.Name = "showEventsToolStripMenuItem";
            this.showEventsToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.showEventsToolStripMenuItem.Text = "Show events";
            this.showEventsToolStripMenuItem.Click += new System.EventHandler(this.showEventsToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelMode,
            this.toolStripStatusLabelAutoDetectionEnabled,
            this.toolStripStatusLabelDeviceCount,
            this.toolStripStatusLabelScriptStatus});
            this.statusStrip1.Location = new System.Drawing.Point(0, 504);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(846, 24);
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabelMode
            // 
            this.toolStripStatusLabelMode.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripStatusLabelMode.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolStripStatusLabelMode.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.toolStripStatusLabelMode.Name = "toolStripStatusLabelMode";
            this.toolStripStatusLabelMode.Size = new System.Drawing.Size(42, 19);
            this.toolStripStatusLabelMode.Text = "Mode";
            // 
            // toolStripStatusLabelAutoDetectionEnabled
            // 
            this.toolStripStatusLabelAutoDetectionEnabled.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolStripStatusLabelAutoDetectionEnabled.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.toolStripStatusLabelAutoDetectionEnabled.DoubleClickEnabled = true;
            this.toolStripStatusLabelAutoDetectionEnabled.Name = "toolStripStatusLabelAutoDetectionEnabled";
            this.toolStripStatusLabelAutoDetectionEnabled.Size = new System.Drawing.Size(149, 19);
            this.toolStripStatusLabelAutoDetectionEnabled.Text = "Auto detection is Disabled";
            this.toolStripStatusLabelAutoDetectionEnabled.DoubleClick += new System.EventHandler(this.toolStripStatusLabelAutoDetectionEnabled_DoubleClick);
            // 
            // toolStripStatusLabelDeviceCount
            // 
            this.toolStripStatusLabelDeviceCount.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolStripStatusLabelDeviceCount.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.toolStripStatusLabelDeviceCount.DoubleClickEnabled = true;
            this.toolStripStatusLabelDeviceCount.Name = "toolStripStatusLabelDeviceCount";
            this.toolStripStatusLabelDeviceCount.Size = new System.Drawing.Size(136, 19);
            this.toolStripStatusLabelDeviceCount.Text = "Device list has 0 devices";
            this.toolStripStatusLabelDeviceCount.DoubleClick += new System.EventHandler(this.toolStripStatusLabelDeviceCount_DoubleClick);
            // 
            // toolStripStatusLabelScriptStatus
            // 
            this.toolStripStatusLabelScriptStatus.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolStripStatusLabelScriptStatus.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.toolStripStatusLabelScriptStatus.DoubleClickEnabled = true;
            this.toolStripStatusLabelScriptStatus.Name = "toolStripStatusLabelScriptStatus";
            this.toolStripStatusLabelScriptStatus.Size = new System.Drawing.Size(107, 19);
            this.toolStripStatusLabelScriptStatus.Text = "Script not running";
            this.toolStripStatusLabelScriptStatus.DoubleClick += new System.EventHandler(this.toolStripStatusLabelScriptStatus_DoubleClick);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // openFileDialogDocument
            // 
            this.openFileDialogDocument.DefaultExt = "xml";
            this.openFileDialogDocument.Filter = "XML Files (*.xml)|*.xml|CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
            this.openFileDialogDocument.Title = "Open GARTETRO document file";
            // 
            // saveFileDialogDocument
            // 
            this.saveFileDialogDocument.DefaultExt = "xml";
            this.saveFileDialogDocument.Filter = "XML Files (*.xml)|*.xml|CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
            this.saveFileDialogDocument.Title = "Save GARTETRO document file";
            // 
            // openFileDialogScript
            // 
            this.openFileDialogScript.DefaultExt = "script";
            this.openFileDialogScript.FileName = "Untitled.script";
            this.openFileDialogScript.Filter = "Script files (*.script)|*.script|All files (*.*)|*.*";
            this.openFileDialogScript.Title = "Run script";
            // 
            // editServerSideToursToolStripMenuItem
            // 
            this.editServerSideToursToolStripMenuItem.Name = "editServerSideToursToolStripMenuItem";
            this.editServerSideToursToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.editServerSideToursToolStripMenuItem.Text = "Edit server side tours...";
            this.editServerSideToursToolStripMenuItem.Click += new System.EventHandler(this.editServerSideToursToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(846, 552);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
            this.Text = "GARTETRO Device Manager";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.devicesListViewContextMenuStrip.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addDeviceToolStripMenuItem;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.ToolStripMenuItem editSelectedDeviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeSelectedDeviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip devicesListViewContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openWebPageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorTools;
        private System.Windows.Forms.ToolStripMenuItem rebootDeviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem identifyDeviceToolStripMenuItem;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem removeAllDevicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem systemLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scanForDevicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem findToolStripMenuItem;
        private System.Windows.Forms.ListView listViewDevices;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripMenuItem autoDetectionEnabledToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelAutoDetectionEnabled;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelDeviceCount;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.OpenFileDialog openFileDialogDocument;
        private System.Windows.Forms.SaveFileDialog saveFileDialogDocument;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem parametersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changeNetworkSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readmeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem showVideoToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolsScriptingToolStripSeparator;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem showVideoToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem openDeviceWebPageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uPnPTroubleShootingToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem frequentlyAskedQuestionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripMenuItem parametersLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripMenuItem forcedOfflineToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectAllDevicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem runVideoControlInstallerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem runScriptToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorOptions;
        private System.Windows.Forms.OpenFileDialog openFileDialogScript;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelScriptStatus;
        private System.Windows.Forms.ToolStripMenuItem stopRunningScriptToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator helpScriptingToolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem scriptFunctionsReferenceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changePasswordToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem backupDeviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem firmwareUpgradeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem restoreDevicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reconnectToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorDiag;
        private System.Windows.Forms.ToolStripMenuItem eventsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorDiag2;
        private System.Windows.Forms.ToolStripMenuItem showEventsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyParametersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteParametersToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorRemoveSqrfwRules;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRemoveSqrfwRules;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem takeSnapshotToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelMode;
        private System.Windows.Forms.ToolStripMenuItem openSnapshotToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uploadOverlayPictureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changeDriverToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem autoDetectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem factoryDefaultsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearCredentialsCacheToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem filterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addToBlacklistToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addToWhitelistToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem filterToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem addToBlacklistToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem addToWhitelistToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem pingDeviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem serverSideToursToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editServerSideToursToolStripMenuItem;
    }
}
