namespace GARTETRO
{
	partial class FormViewer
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

		private System.Windows.Forms.Panel panelView;
		private System.Windows.Forms.Panel panelViewFooter;
		private System.Windows.Forms.Label labelViewFooter;
		private System.Windows.Forms.Panel panelViewHeader;
		private System.Windows.Forms.Label labelViewHeader;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem savePresetToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gotoPresetToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator presetToolStripSeparator;
		private System.Windows.Forms.ToolStripMenuItem recordToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem snapshotToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem savePreset1toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem savePreset2toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem savePreset3toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem savePreset4toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem savePreset5toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem savePreset6toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem savePreset7toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem savePreset8toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem savePreset9toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem savePresetOtherToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gotoPreset1toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gotoPreset2toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gotoPreset3toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gotoPreset4toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gotoPreset5toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gotoPreset6toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gotoPreset7toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gotoPreset8toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gotoPreset9toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gotoPresetOtherToolStripMenuItem;
		private System.Windows.Forms.Panel panelAvrView;
		private AxObnenex.AxAudioVideoReceiver axAvrView;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem enableDigitalPTZToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem serverSideTourToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem startTour1ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem startTour2ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem startTour3ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem startTour4ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem startTour5ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem stopTourToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem aspectRatioToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem wide169ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem letterbox43ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem autoMPEGToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem squareToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem stretchToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem overscanToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem7;
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormViewer));
			this.panelView = new System.Windows.Forms.Panel();
			this.panelAvrView = new System.Windows.Forms.Panel();
			this.axAvrView = new AxObnenex.AxAudioVideoReceiver();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.savePresetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePreset1toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePreset2toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePreset3toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePreset4toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePreset5toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePreset6toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePreset7toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePreset8toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePreset9toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePresetOtherToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gotoPresetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gotoPreset1toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gotoPreset2toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gotoPreset3toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gotoPreset4toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gotoPreset5toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gotoPreset6toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gotoPreset7toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gotoPreset8toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gotoPreset9toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gotoPresetOtherToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.serverSideTourToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startTour1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startTour2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startTour3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startTour4ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startTour5ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stopTourToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.presetToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.recordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.snapshotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.aspectRatioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.wide169ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.letterbox43ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.autoMPEGToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.squareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stretchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.overscanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.enableDigitalPTZToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.panelViewFooter = new System.Windows.Forms.Panel();
			this.labelViewFooter = new System.Windows.Forms.Label();
			this.panelViewHeader = new System.Windows.Forms.Panel();
			this.labelViewHeader = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.panelView.SuspendLayout();
			this.panelAvrView.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.axAvrView)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			this.panelViewFooter.SuspendLayout();
			this.panelViewHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelView
			// 
			this.panelView.Controls.Add(this.panelAvrView);
			this.panelView.Controls.Add(this.panelViewFooter);
			this.panelView.Controls.Add(this.panelViewHeader);
			this.panelView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelView.Location = new System.Drawing.Point(0, 0);
			this.panelView.Name = "panelView";
			this.panelView.Size = new System.Drawing.Size(472, 316);
			this.panelView.TabIndex = 1;
			// 
			// panelAvrView
			// 
			this.panelAvrView.Controls.Add(this.axAvrView);
			this.panelAvrView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelAvrView.Location = new System.Drawing.Point(0, 20);
			this.panelAvrView.Margin = new System.Windows.Forms.Padding(2);
			this.panelAvrView.Name = "panelAvrView";
			this.panelAvrView.Size = new System.Drawing.Size(472, 276);
			this.panelAvrView.TabIndex = 5;
			// 
			// axAvrView
			// 
			this.axAvrView.ContextMenuStrip = this.contextMenuStrip1;
			this.axAvrView.Enabled = true;
			this.axAvrView.Location = new System.Drawing.Point(155, 39);
			this.axAvrView.Name = "axAvrView";
			this.axAvrView.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axAvrView.OcxState")));
			this.axAvrView.Size = new System.Drawing.Size(384, 384);
			this.axAvrView.TabIndex = 5;
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.savePresetToolStripMenuItem,
            this.gotoPresetToolStripMenuItem,
            this.serverSideTourToolStripMenuItem,
            this.presetToolStripSeparator,
            this.recordToolStripMenuItem,
            this.snapshotToolStripMenuItem,
            this.toolStripSeparator2,
            this.aspectRatioToolStripMenuItem,
            this.overscanToolStripMenuItem,
            this.toolStripSeparator1,
            this.enableDigitalPTZToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(170, 198);
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// savePresetToolStripMenuItem
			// 
			this.savePresetToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.savePreset1toolStripMenuItem,
            this.savePreset2toolStripMenuItem,
            this.savePreset3toolStripMenuItem,
            this.savePreset4toolStripMenuItem,
            this.savePreset5toolStripMenuItem,
            this.savePreset6toolStripMenuItem,
            this.savePreset7toolStripMenuItem,
            this.savePreset8toolStripMenuItem,
            this.savePreset9toolStripMenuItem,
            this.savePresetOtherToolStripMenuItem});
			this.savePresetToolStripMenuItem.Name = "savePresetToolStripMenuItem";
			this.savePresetToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.savePresetToolStripMenuItem.Text = "Save preset";
			// 
			// savePreset1toolStripMenuItem
			// 
			this.savePreset1toolStripMenuItem.Name = "savePreset1toolStripMenuItem";
			this.savePreset1toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.savePreset1toolStripMenuItem.Text = "1";
			this.savePreset1toolStripMenuItem.Click += new System.EventHandler(this.savePreset1toolStripMenuItem_Click);
			// 
			// savePreset2toolStripMenuItem
			// 
			this.savePreset2toolStripMenuItem.Name = "savePreset2toolStripMenuItem";
			this.savePreset2toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.savePreset2toolStripMenuItem.Text = "2";
			this.savePreset2toolStripMenuItem.Click += new System.EventHandler(this.savePreset2toolStripMenuItem_Click);
			// 
			// savePreset3toolStripMenuItem
			// 
			this.savePreset3toolStripMenuItem.Name = "savePreset3toolStripMenuItem";
			this.savePreset3toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.savePreset3toolStripMenuItem.Text = "3";
			this.savePreset3toolStripMenuItem.Click += new System.EventHandler(this.savePreset3toolStripMenuItem_Click);
			// 
			// savePreset4toolStripMenuItem
			// 
			this.savePreset4toolStripMenuItem.Name = "savePreset4toolStripMenuItem";
			this.savePreset4toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.savePreset4toolStripMenuItem.Text = "4";
			this.savePreset4toolStripMenuItem.Click += new System.EventHandler(this.savePreset4toolStripMenuItem_Click);
			// 
			// savePreset5toolStripMenuItem
			// 
			this.savePreset5toolStripMenuItem.Name = "savePreset5toolStripMenuItem";
			this.savePreset5toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.savePreset5toolStripMenuItem.Text = "5";
			this.savePreset5toolStripMenuItem.Click += new System.EventHandler(this.savePreset5toolStripMenuItem_Click);
			// 
			// savePreset6toolStripMenuItem
			// 
			this.savePreset6toolStripMenuItem.Name = "savePreset6toolStripMenuItem";
			this.savePreset6toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.savePreset6toolStripMenuItem.Text = "6";
			this.savePreset6toolStripMenuItem.Click += new System.EventHandler(this.savePreset6toolStripMenuItem_Click);
			// 
			// savePreset7toolStripMenuItem
			// 
			this.savePreset7toolStripMenuItem.Name = "savePreset7toolStripMenuItem";
			this.savePreset7toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.savePreset7toolStripMenuItem.Text = "7";
			this.savePreset7toolStripMenuItem.Click += new System.EventHandler(this.savePreset7toolStripMenuItem_Click);
			// 
			// savePreset8toolStripMenuItem
			// 
			this.savePreset8toolStripMenuItem.Name = "savePreset8toolStripMenuItem";
			this.savePreset8toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.savePreset8toolStripMenuItem.Text = "8";
			this.savePreset8toolStripMenuItem.Click += new System.EventHandler(this.savePreset8toolStripMenuItem_Click);
			// 
			// savePreset9toolStripMenuItem
			// 
			this.savePreset9toolStripMenuItem.Name = "savePreset9toolStripMenuItem";
			this.savePreset9toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.savePreset9toolStripMenuItem.Text = "9";
			this.savePreset9toolStripMenuItem.Click += new System.EventHandler(this.savePreset9toolStripMenuItem_Click);
			// 
			// savePresetOtherToolStripMenuItem
			// 
			this.savePresetOtherToolStripMenuItem.Name = "savePresetOtherToolStripMenuItem";
			this.savePresetOtherToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.savePresetOtherToolStripMenuItem.Text = "Other...";
			this.savePresetOtherToolStripMenuItem.Click += new System.EventHandler(this.savePresetOtherToolStripMenuItem_Click);
			// 
			// gotoPresetToolStripMenuItem
			// 
			this.gotoPresetToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.gotoPreset1toolStripMenuItem,
            this.gotoPreset2toolStripMenuItem,
            this.gotoPreset3toolStripMenuItem,
            this.gotoPreset4toolStripMenuItem,
            this.gotoPreset5toolStripMenuItem,
            this.gotoPreset6toolStripMenuItem,
            this.gotoPreset7toolStripMenuItem,
            this.gotoPreset8toolStripMenuItem,
            this.gotoPreset9toolStripMenuItem,
            this.gotoPresetOtherToolStripMenuItem});
			this.gotoPresetToolStripMenuItem.Name = "gotoPresetToolStripMenuItem";
			this.gotoPresetToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.gotoPresetToolStripMenuItem.Text = "Goto preset";
			// 
			// gotoPreset1toolStripMenuItem
			// 
			this.gotoPreset1toolStripMenuItem.Name = "gotoPreset1toolStripMenuItem";
			this.gotoPreset1toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.gotoPreset1toolStripMenuItem.Text = "1";
			this.gotoPreset1toolStripMenuItem.Click += new System.EventHandler(this.gotoPreset1toolStripMenuItem_Click);
			// 
			// gotoPreset2toolStripMenuItem
			// 
			this.gotoPreset2toolStripMenuItem.Name = "gotoPreset2toolStripMenuItem";
			this.gotoPreset2toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.gotoPreset2toolStripMenuItem.Text = "2";
			this.gotoPreset2toolStripMenuItem.Click += new System.EventHandler(this.gotoPreset2toolStripMenuItem_Click);
			// 
			// gotoPreset3toolStripMenuItem
			// 
			this.gotoPreset3toolStripMenuItem.Name = "gotoPreset3toolStripMenuItem";
			this.gotoPreset3toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.gotoPreset3toolStripMenuItem.Text = "3";
			this.gotoPreset3toolStripMenuItem.Click += new System.EventHandler(this.gotoPreset3toolStripMenuItem_Click);
			// 
			// gotoPreset4toolStripMenuItem
			// 
			this.gotoPreset4toolStripMenuItem.Name = "gotoPreset4toolStripMenuItem";
			this.gotoPreset4toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.gotoPreset4toolStripMenuItem.Text = "4";
			this.gotoPreset4toolStripMenuItem.Click += new System.EventHandler(this.gotoPreset4toolStripMenuItem_Click);
			// 
			// gotoPreset5toolStripMenuItem
			// 
			this.gotoPreset5toolStripMenuItem.Name = "gotoPreset5toolStripMenuItem";
			this.gotoPreset5toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.gotoPreset5toolStripMenuItem.Text = "5";
			this.gotoPreset5toolStripMenuItem.Click += new System.EventHandler(this.gotoPreset5toolStripMenuItem_Click);
			// 
			// gotoPreset6toolStripMenuItem
			// 
			this.gotoPreset6toolStripMenuItem.Name = "gotoPreset6toolStripMenuItem";
			this.gotoPreset6toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.gotoPreset6toolStripMenuItem.Text = "6";
			this.gotoPreset6toolStripMenuItem.Click += new System.EventHandler(this.gotoPreset6toolStripMenuItem_Click);
			// 
			// gotoPreset7toolStripMenuItem
			// 
			this.gotoPreset7toolStripMenuItem.Name = "gotoPreset7toolStripMenuItem";
			this.gotoPreset7toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.gotoPreset7toolStripMenuItem.Text = "7";
			this.gotoPreset7toolStripMenuItem.Click += new System.EventHandler(this.gotoPreset7toolStripMenuItem_Click);
			// 
			// gotoPreset8toolStripMenuItem
			// 
			this.gotoPreset8toolStripMenuItem.Name = "gotoPreset8toolStripMenuItem";
			this.gotoPreset8toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.gotoPreset8toolStripMenuItem.Text = "8";
			this.gotoPreset8toolStripMenuItem.Click += new System.EventHandler(this.gotoPreset8toolStripMenuItem_Click);
			// 
			// gotoPreset9toolStripMenuItem
			// 
			this.gotoPreset9toolStripMenuItem.Name = "gotoPreset9toolStripMenuItem";
			this.gotoPreset9toolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.gotoPreset9toolStripMenuItem.Text = "9";
			this.gotoPreset9toolStripMenuItem.Click += new System.EventHandler(this.gotoPreset9toolStripMenuItem_Click);
			// 
			// gotoPresetOtherToolStripMenuItem
			// 
			this.gotoPresetOtherToolStripMenuItem.Name = "gotoPresetOtherToolStripMenuItem";
			this.gotoPresetOtherToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
			this.gotoPresetOtherToolStripMenuItem.Text = "Other...";
			this.gotoPresetOtherToolStripMenuItem.Click += new System.EventHandler(this.gotoPresetOtherToolStripMenuItem_Click);
			// 
			// serverSideTourToolStripMenuItem
			// 
			this.serverSideTourToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startTour1ToolStripMenuItem,
            this.startTour2ToolStripMenuItem,
            this.startTour3ToolStripMenuItem,
            this.startTour4ToolStripMenuItem,
            this.startTour5ToolStripMenuItem,
            this.stopTourToolStripMenuItem,
            this.editToolStripMenuItem});
			this.serverSideTourToolStripMenuItem.Name = "serverSideTourToolStripMenuItem";
			this.serverSideTourToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.serverSideTourToolStripMenuItem.Text = "Server side tour";
			// 
			// startTour1ToolStripMenuItem
			// 
			this.startTour1ToolStripMenuItem.Name = "startTour1ToolStripMenuItem";
			this.startTour1ToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
			this.startTour1ToolStripMenuItem.Text = "Start tour 1";
			this.startTour1ToolStripMenuItem.Click += new System.EventHandler(this.startTour1ToolStripMenuItem_Click);
			// 
			// startTour2ToolStripMenuItem
			// 
			this.startTour2ToolStripMenuItem.Name = "startTour2ToolStripMenuItem";
			this.startTour2ToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
			this.startTour2ToolStripMenuItem.Text = "Start tour 2";
			this.startTour2ToolStripMenuItem.Click += new System.EventHandler(this.startTour2ToolStripMenuItem_Click);
			// 
			// startTour3ToolStripMenuItem
			// 
			this.startTour3ToolStripMenuItem.Name = "startTour3ToolStripMenuItem";
			this.startTour3ToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
			this.startTour3ToolStripMenuItem.Text = "Start tour 3";
			this.startTour3ToolStripMenuItem.Click += new System.EventHandler(this.startTour3ToolStripMenuItem_Click);
			// 
			// startTour4ToolStripMenuItem
			// 
			this.startTour4ToolStripMenuItem.Name = "startTour4ToolStripMenuItem";
			this.startTour4ToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
			this.startTour4ToolStripMenuItem.Text = "Start tour 4";
			this.startTour4ToolStripMenuItem.Click += new System.EventHandler(this.startTour4ToolStripMenuItem_Click);
			// 
			// startTour5ToolStripMenuItem
			// 
			this.startTour5ToolStripMenuItem.Name = "startTour5ToolStripMenuItem";
			this.startTour5ToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
			this.startTour5ToolStripMenuItem.Text = "Start tour 5";
			this.startTour5ToolStripMenuItem.Click += new System.EventHandler(this.startTour5ToolStripMenuItem_Click);
			// 
			// stopTourToolStripMenuItem
			// 
			this.stopTourToolStripMenuItem.Name = "stopTourToolStripMenuItem";
			this.stopTourToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
			this.stopTourToolStripMenuItem.Text = "Stop tour";
			this.stopTourToolStripMenuItem.Click += new System.EventHandler(this.stopTourToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
			this.editToolStripMenuItem.Text = "Edit...";
			this.editToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
			// 
			// presetToolStripSeparator
			// 
			this.presetToolStripSeparator.Name = "presetToolStripSeparator";
			this.presetToolStripSeparator.Size = new System.Drawing.Size(166, 6);
			// 
			// recordToolStripMenuItem
			// 
			this.recordToolStripMenuItem.Name = "recordToolStripMenuItem";
			this.recordToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.recordToolStripMenuItem.Text = "Record";
			this.recordToolStripMenuItem.Click += new System.EventHandler(this.recordToolStripMenuItem_Click);
			// 
			// snapshotToolStripMenuItem
			// 
			this.snapshotToolStripMenuItem.Name = "snapshotToolStripMenuItem";
			this.snapshotToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.snapshotToolStripMenuItem.Text = "Snapshot";
			this.snapshotToolStripMenuItem.Click += new System.EventHandler(this.snapshotToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(166, 6);
			// 
			// aspectRatioToolStripMenuItem
			// 
			this.aspectRatioToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.wide169ToolStripMenuItem,
            this.letterbox43ToolStripMenuItem,
            this.autoMPEGToolStripMenuItem,
            this.squareToolStripMenuItem,
            this.stretchToolStripMenuItem});
			this.aspectRatioToolStripMenuItem.Name = "aspectRatioToolStripMenuItem";
			this.aspectRatioToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.aspectRatioToolStripMenuItem.Text = "Aspect ratio";
			// 
			// wide169ToolStripMenuItem
			// 
			this.wide169ToolStripMenuItem.Name = "wide169ToolStripMenuItem";
			this.wide169ToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.wide169ToolStripMenuItem.Text = "Wide 16:9";
			this.wide169ToolStripMenuItem.Click += new System.EventHandler(this.wide169ToolStripMenuItem_Click);
			// 
			// letterbox43ToolStripMenuItem
			// 
			this.letterbox43ToolStripMenuItem.Name = "letterbox43ToolStripMenuItem";
			this.letterbox43ToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.letterbox43ToolStripMenuItem.Text = "Letterbox 4:3";
			this.letterbox43ToolStripMenuItem.Click += new System.EventHandler(this.letterbox43ToolStripMenuItem_Click);
			// 
			// autoMPEGToolStripMenuItem
			// 
			this.autoMPEGToolStripMenuItem.Name = "autoMPEGToolStripMenuItem";
			this.autoMPEGToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.autoMPEGToolStripMenuItem.Text = "Auto MPEG";
			this.autoMPEGToolStripMenuItem.Click += new System.EventHandler(this.autoMPEGToolStripMenuItem_Click);
			// 
			// squareToolStripMenuItem
			// 
			this.squareToolStripMenuItem.Name = "squareToolStripMenuItem";
			this.squareToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.squareToolStripMenuItem.Text = "Square";
			this.squareToolStripMenuItem.Click += new System.EventHandler(this.squareToolStripMenuItem_Click);
			// 
			// stretchToolStripMenuItem
			// 
			this.stretchToolStripMenuItem.Name = "stretchToolStripMenuItem";
			this.stretchToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.stretchToolStripMenuItem.Text = "Stretch";
			this.stretchToolStripMenuItem.Click += new System.EventHandler(this.stretchToolStripMenuItem_Click);
			// 
			// overscanToolStripMenuItem
			// 
			this.overscanToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripMenuItem4,
            this.toolStripMenuItem5,
            this.toolStripMenuItem6,
            this.toolStripMenuItem7});
			this.overscanToolStripMenuItem.Name = "overscanToolStripMenuItem";
			this.overscanToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.overscanToolStripMenuItem.Text = "Overscan";
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(96, 22);
			this.toolStripMenuItem2.Text = "0%";
			this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(96, 22);
			this.toolStripMenuItem3.Text = "10%";
			this.toolStripMenuItem3.Click += new System.EventHandler(this.toolStripMenuItem3_Click);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(96, 22);
			this.toolStripMenuItem4.Text = "20%";
			this.toolStripMenuItem4.Click += new System.EventHandler(this.toolStripMenuItem4_Click);
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			this.toolStripMenuItem5.Size = new System.Drawing.Size(96, 22);
			this.toolStripMenuItem5.Text = "30%";
			this.toolStripMenuItem5.Click += new System.EventHandler(this.toolStripMenuItem5_Click);
			// 
			// toolStripMenuItem6
			// 
			this.toolStripMenuItem6.Name = "toolStripMenuItem6";
			this.toolStripMenuItem6.Size = new System.Drawing.Size(96, 22);
			this.toolStripMenuItem6.Text = "40%";
			this.toolStripMenuItem6.Click += new System.EventHandler(this.toolStripMenuItem6_Click);
			// 
			// toolStripMenuItem7
			// 
			this.toolStripMenuItem7.Name = "toolStripMenuItem7";
			this.toolStripMenuItem7.Size = new System.Drawing.Size(96, 22);
			this.toolStripMenuItem7.Text = "50%";
			this.toolStripMenuItem7.Click += new System.EventHandler(this.toolStripMenuItem7_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(166, 6);
			// 
			// enableDigitalPTZToolStripMenuItem
			// 
			this.enableDigitalPTZToolStripMenuItem.Name = "enableDigitalPTZToolStripMenuItem";
			this.enableDigitalPTZToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.enableDigitalPTZToolStripMenuItem.Text = "Enable digital PTZ";
			this.enableDigitalPTZToolStripMenuItem.Click += new System.EventHandler(this.enableDigitalPTZToolStripMenuItem_Click);
			// 
			// panelViewFooter
			// 
			this.panelViewFooter.BackColor = System.Drawing.Color.Black;
			this.panelViewFooter.ContextMenuStrip = this.contextMenuStrip1;
			this.panelViewFooter.Controls.Add(this.labelViewFooter);
			this.panelViewFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelViewFooter.ForeColor = System.Drawing.Color.Silver;
			this.panelViewFooter.Location = new System.Drawing.Point(0, 296);
			this.panelViewFooter.Name = "panelViewFooter";
			this.panelViewFooter.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
			this.panelViewFooter.Size = new System.Drawing.Size(472, 20);
			this.panelViewFooter.TabIndex = 2;
			// 
			// labelViewFooter
			// 
			this.labelViewFooter.AutoSize = true;
			this.labelViewFooter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelViewFooter.Location = new System.Drawing.Point(0, 2);
			this.labelViewFooter.Name = "labelViewFooter";
			this.labelViewFooter.Size = new System.Drawing.Size(60, 13);
			this.labelViewFooter.TabIndex = 0;
			this.labelViewFooter.Text = "ViewFooter";
			this.labelViewFooter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// panelViewHeader
			// 
			this.panelViewHeader.BackColor = System.Drawing.Color.Black;
			this.panelViewHeader.ContextMenuStrip = this.contextMenuStrip1;
			this.panelViewHeader.Controls.Add(this.labelViewHeader);
			this.panelViewHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelViewHeader.ForeColor = System.Drawing.Color.Silver;
			this.panelViewHeader.Location = new System.Drawing.Point(0, 0);
			this.panelViewHeader.Name = "panelViewHeader";
			this.panelViewHeader.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
			this.panelViewHeader.Size = new System.Drawing.Size(472, 20);
			this.panelViewHeader.TabIndex = 0;
			this.panelViewHeader.Visible = false;
			// 
			// labelViewHeader
			// 
			this.labelViewHeader.AutoSize = true;
			this.labelViewHeader.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelViewHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelViewHeader.ForeColor = System.Drawing.Color.Red;
			this.labelViewHeader.Location = new System.Drawing.Point(0, 2);
			this.labelViewHeader.Name = "labelViewHeader";
			this.labelViewHeader.Size = new System.Drawing.Size(75, 13);
			this.labelViewHeader.TabIndex = 0;
			this.labelViewHeader.Text = "ViewHeader";
			this.labelViewHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// timer1
			// 
			this.timer1.Interval = 10;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// FormViewer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(472, 316);
			this.Controls.Add(this.panelView);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "FormViewer";
			this.Text = "FormShowVideo";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormShowVideo_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormShowVideo_FormClosed);
			this.Load += new System.EventHandler(this.FormShowVideo_Load);
			this.Shown += new System.EventHandler(this.FormShowVideo_Shown);
			this.panelView.ResumeLayout(false);
			this.panelAvrView.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.axAvrView)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			this.panelViewFooter.ResumeLayout(false);
			this.panelViewFooter.PerformLayout();
			this.panelViewHeader.ResumeLayout(false);
			this.panelViewHeader.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
