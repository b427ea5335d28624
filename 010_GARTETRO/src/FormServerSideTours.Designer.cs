namespace GARTETRO
{
	partial class FormServerSideTours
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormServerSideTours));
			this.panelFill = new System.Windows.Forms.Panel();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panelTours = new System.Windows.Forms.Panel();
			this.listBoxTours = new System.Windows.Forms.ListBox();
			this.panelToursTitle = new System.Windows.Forms.Panel();
			this.textBoxToursTitle = new System.Windows.Forms.TextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonPlayTour = new System.Windows.Forms.Button();
			this.buttonEditTour = new System.Windows.Forms.Button();
			this.buttonRemoveTour = new System.Windows.Forms.Button();
			this.buttonAddTour = new System.Windows.Forms.Button();
			this.panelItems = new System.Windows.Forms.Panel();
			this.listBoxItems = new System.Windows.Forms.ListBox();
			this.panelItemsTitle = new System.Windows.Forms.Panel();
			this.textBoxItemsTitle = new System.Windows.Forms.TextBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.buttonPlayItem = new System.Windows.Forms.Button();
			this.buttonMoveItemDown = new System.Windows.Forms.Button();
			this.buttonMoveItemUp = new System.Windows.Forms.Button();
			this.buttonEditItem = new System.Windows.Forms.Button();
			this.buttonRemoveItem = new System.Windows.Forms.Button();
			this.buttonAddItem = new System.Windows.Forms.Button();
			this.panelRight = new System.Windows.Forms.Panel();
			this.panelLeft = new System.Windows.Forms.Panel();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.textBoxInfo = new System.Windows.Forms.TextBox();
			this.buttonApply = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.panelTop = new System.Windows.Forms.Panel();
			this.timerInfo = new System.Windows.Forms.Timer(this.components);
			this.panelFill.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panelTours.SuspendLayout();
			this.panelToursTitle.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panelItems.SuspendLayout();
			this.panelItemsTitle.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panelBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelFill
			// 
			this.panelFill.Controls.Add(this.splitContainer1);
			this.panelFill.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelFill.Location = new System.Drawing.Point(8, 8);
			this.panelFill.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.panelFill.Name = "panelFill";
			this.panelFill.Size = new System.Drawing.Size(574, 339);
			this.panelFill.TabIndex = 9;
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.panelTours);
			this.splitContainer1.Panel1.Controls.Add(this.panelToursTitle);
			this.splitContainer1.Panel1.Controls.Add(this.panel1);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.panelItems);
			this.splitContainer1.Panel2.Controls.Add(this.panelItemsTitle);
			this.splitContainer1.Panel2.Controls.Add(this.panel2);
			this.splitContainer1.Size = new System.Drawing.Size(574, 339);
			this.splitContainer1.SplitterDistance = 190;
			this.splitContainer1.TabIndex = 0;
			// 
			// panelTours
			// 
			this.panelTours.Controls.Add(this.listBoxTours);
			this.panelTours.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelTours.Location = new System.Drawing.Point(0, 24);
			this.panelTours.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.panelTours.Name = "panelTours";
			this.panelTours.Size = new System.Drawing.Size(190, 271);
			this.panelTours.TabIndex = 6;
			// 
			// listBoxTours
			// 
			this.listBoxTours.BackColor = System.Drawing.SystemColors.Control;
			this.listBoxTours.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBoxTours.FormattingEnabled = true;
			this.listBoxTours.Location = new System.Drawing.Point(0, 0);
			this.listBoxTours.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.listBoxTours.Name = "listBoxTours";
			this.listBoxTours.Size = new System.Drawing.Size(190, 271);
			this.listBoxTours.TabIndex = 1;
			this.listBoxTours.SelectedIndexChanged += new System.EventHandler(this.listBoxTours_SelectedIndexChanged);
			this.listBoxTours.DoubleClick += new System.EventHandler(this.listBoxTours_DoubleClick);
			this.listBoxTours.Enter += new System.EventHandler(this.listBoxTours_Enter);
			this.listBoxTours.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxTours_KeyDown);
			this.listBoxTours.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listBoxTours_KeyPress);
			this.listBoxTours.Leave += new System.EventHandler(this.listBoxTours_Leave);
			// 
			// panelToursTitle
			// 
			this.panelToursTitle.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.panelToursTitle.Controls.Add(this.textBoxToursTitle);
			this.panelToursTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelToursTitle.Location = new System.Drawing.Point(0, 0);
			this.panelToursTitle.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.panelToursTitle.Name = "panelToursTitle";
			this.panelToursTitle.Padding = new System.Windows.Forms.Padding(4, 4, 0, 0);
			this.panelToursTitle.Size = new System.Drawing.Size(190, 24);
			this.panelToursTitle.TabIndex = 5;
			// 
			// textBoxToursTitle
			// 
			this.textBoxToursTitle.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.textBoxToursTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxToursTitle.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxToursTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBoxToursTitle.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.textBoxToursTitle.Location = new System.Drawing.Point(4, 4);
			this.textBoxToursTitle.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.textBoxToursTitle.Multiline = true;
			this.textBoxToursTitle.Name = "textBoxToursTitle";
			this.textBoxToursTitle.ReadOnly = true;
			this.textBoxToursTitle.Size = new System.Drawing.Size(186, 20);
			this.textBoxToursTitle.TabIndex = 0;
			this.textBoxToursTitle.TabStop = false;
			this.textBoxToursTitle.Text = "Tours";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.buttonPlayTour);
			this.panel1.Controls.Add(this.buttonEditTour);
			this.panel1.Controls.Add(this.buttonRemoveTour);
			this.panel1.Controls.Add(this.buttonAddTour);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 295);
			this.panel1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(190, 44);
			this.panel1.TabIndex = 0;
			// 
			// buttonPlayTour
			// 
			this.buttonPlayTour.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonPlayTour.Location = new System.Drawing.Point(164, 6);
			this.buttonPlayTour.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonPlayTour.Name = "buttonPlayTour";
			this.buttonPlayTour.Size = new System.Drawing.Size(24, 24);
			this.buttonPlayTour.TabIndex = 16;
			this.buttonPlayTour.Text = "!";
			this.buttonPlayTour.UseVisualStyleBackColor = true;
			this.buttonPlayTour.Click += new System.EventHandler(this.buttonPlayTour_Click);
			this.buttonPlayTour.MouseHover += new System.EventHandler(this.buttonPlayTour_MouseHover);
			// 
			// buttonEditTour
			// 
			this.buttonEditTour.Location = new System.Drawing.Point(66, 6);
			this.buttonEditTour.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonEditTour.Name = "buttonEditTour";
			this.buttonEditTour.Size = new System.Drawing.Size(24, 24);
			this.buttonEditTour.TabIndex = 13;
			this.buttonEditTour.Text = "=";
			this.buttonEditTour.UseVisualStyleBackColor = true;
			this.buttonEditTour.Click += new System.EventHandler(this.buttonEditTour_Click);
			this.buttonEditTour.MouseHover += new System.EventHandler(this.buttonEditTour_MouseHover);
			// 
			// buttonRemoveTour
			// 
			this.buttonRemoveTour.Location = new System.Drawing.Point(36, 6);
			this.buttonRemoveTour.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonRemoveTour.Name = "buttonRemoveTour";
			this.buttonRemoveTour.Size = new System.Drawing.Size(24, 24);
			this.buttonRemoveTour.TabIndex = 12;
			this.buttonRemoveTour.Text = "-";
			this.buttonRemoveTour.UseVisualStyleBackColor = true;
			this.buttonRemoveTour.Click += new System.EventHandler(this.buttonRemoveTour_Click);
			this.buttonRemoveTour.MouseHover += new System.EventHandler(this.buttonRemoveTour_MouseHover);
			// 
			// buttonAddTour
			// 
			this.buttonAddTour.Location = new System.Drawing.Point(6, 6);
			this.buttonAddTour.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonAddTour.Name = "buttonAddTour";
			this.buttonAddTour.Size = new System.Drawing.Size(24, 24);
			this.buttonAddTour.TabIndex = 11;
			this.buttonAddTour.Text = "+";
			this.buttonAddTour.UseVisualStyleBackColor = true;
			this.buttonAddTour.Click += new System.EventHandler(this.buttonAddTour_Click);
			this.buttonAddTour.MouseHover += new System.EventHandler(this.buttonAddTour_MouseHover);
			// 
			// panelItems
			// 
			this.panelItems.Controls.Add(this.listBoxItems);
			this.panelItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelItems.Location = new System.Drawing.Point(0, 24);
			this.panelItems.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.panelItems.Name = "panelItems";
			this.panelItems.Size = new System.Drawing.Size(380, 271);
			this.panelItems.TabIndex = 7;
			// 
			// listBoxItems
			// 
			this.listBoxItems.BackColor = System.Drawing.SystemColors.Control;
			this.listBoxItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBoxItems.FormattingEnabled = true;
			this.listBoxItems.Location = new System.Drawing.Point(0, 0);
			this.listBoxItems.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.listBoxItems.Name = "listBoxItems";
			this.listBoxItems.Size = new System.Drawing.Size(380, 271);
			this.listBoxItems.TabIndex = 2;
			this.listBoxItems.SelectedIndexChanged += new System.EventHandler(this.listBoxItems_SelectedIndexChanged);
			this.listBoxItems.DoubleClick += new System.EventHandler(this.listBoxItems_DoubleClick);
			this.listBoxItems.Enter += new System.EventHandler(this.listBoxItems_Enter);
			this.listBoxItems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxItems_KeyDown);
			this.listBoxItems.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listBoxItems_KeyPress);
			this.listBoxItems.Leave += new System.EventHandler(this.listBoxItems_Leave);
			// 
			// panelItemsTitle
			// 
			this.panelItemsTitle.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.panelItemsTitle.Controls.Add(this.textBoxItemsTitle);
			this.panelItemsTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelItemsTitle.Location = new System.Drawing.Point(0, 0);
			this.panelItemsTitle.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.panelItemsTitle.Name = "panelItemsTitle";
			this.panelItemsTitle.Padding = new System.Windows.Forms.Padding(4, 4, 0, 0);
			this.panelItemsTitle.Size = new System.Drawing.Size(380, 24);
			this.panelItemsTitle.TabIndex = 5;
			// 
			// textBoxItemsTitle
			// 
			this.textBoxItemsTitle.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.textBoxItemsTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxItemsTitle.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxItemsTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBoxItemsTitle.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.textBoxItemsTitle.Location = new System.Drawing.Point(4, 4);
			this.textBoxItemsTitle.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.textBoxItemsTitle.Multiline = true;
			this.textBoxItemsTitle.Name = "textBoxItemsTitle";
			this.textBoxItemsTitle.ReadOnly = true;
			this.textBoxItemsTitle.Size = new System.Drawing.Size(376, 20);
			this.textBoxItemsTitle.TabIndex = 0;
			this.textBoxItemsTitle.TabStop = false;
			this.textBoxItemsTitle.Text = "Items";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.buttonPlayItem);
			this.panel2.Controls.Add(this.buttonMoveItemDown);
			this.panel2.Controls.Add(this.buttonMoveItemUp);
			this.panel2.Controls.Add(this.buttonEditItem);
			this.panel2.Controls.Add(this.buttonRemoveItem);
			this.panel2.Controls.Add(this.buttonAddItem);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 295);
			this.panel2.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(380, 44);
			this.panel2.TabIndex = 1;
			// 
			// buttonPlayItem
			// 
			this.buttonPlayItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonPlayItem.Location = new System.Drawing.Point(351, 6);
			this.buttonPlayItem.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonPlayItem.Name = "buttonPlayItem";
			this.buttonPlayItem.Size = new System.Drawing.Size(24, 24);
			this.buttonPlayItem.TabIndex = 26;
			this.buttonPlayItem.Text = "!";
			this.buttonPlayItem.UseVisualStyleBackColor = true;
			this.buttonPlayItem.Click += new System.EventHandler(this.buttonPlayItem_Click);
			this.buttonPlayItem.MouseHover += new System.EventHandler(this.buttonPlayItem_MouseHover);
			// 
			// buttonMoveItemDown
			// 
			this.buttonMoveItemDown.Location = new System.Drawing.Point(124, 6);
			this.buttonMoveItemDown.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonMoveItemDown.Name = "buttonMoveItemDown";
			this.buttonMoveItemDown.Size = new System.Drawing.Size(24, 24);
			this.buttonMoveItemDown.TabIndex = 25;
			this.buttonMoveItemDown.Text = ">";
			this.buttonMoveItemDown.UseVisualStyleBackColor = true;
			this.buttonMoveItemDown.Click += new System.EventHandler(this.buttonMoveItemDown_Click);
			this.buttonMoveItemDown.MouseHover += new System.EventHandler(this.buttonMoveItemDown_MouseHover);
			// 
			// buttonMoveItemUp
			// 
			this.buttonMoveItemUp.Location = new System.Drawing.Point(94, 6);
			this.buttonMoveItemUp.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonMoveItemUp.Name = "buttonMoveItemUp";
			this.buttonMoveItemUp.Size = new System.Drawing.Size(24, 24);
			this.buttonMoveItemUp.TabIndex = 24;
			this.buttonMoveItemUp.Text = "<";
			this.buttonMoveItemUp.UseVisualStyleBackColor = true;
			this.buttonMoveItemUp.Click += new System.EventHandler(this.buttonMoveItemUp_Click);
			this.buttonMoveItemUp.MouseHover += new System.EventHandler(this.buttonMoveItemUp_MouseHover);
			// 
			// buttonEditItem
			// 
			this.buttonEditItem.Location = new System.Drawing.Point(64, 6);
			this.buttonEditItem.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonEditItem.Name = "buttonEditItem";
			this.buttonEditItem.Size = new System.Drawing.Size(24, 24);
			this.buttonEditItem.TabIndex = 23;
			this.buttonEditItem.Text = "=";
			this.buttonEditItem.UseVisualStyleBackColor = true;
			this.buttonEditItem.Click += new System.EventHandler(this.buttonEditItem_Click);
			this.buttonEditItem.MouseHover += new System.EventHandler(this.buttonEditItem_MouseHover);
			// 
			// buttonRemoveItem
			// 
			this.buttonRemoveItem.Location = new System.Drawing.Point(34, 6);
			this.buttonRemoveItem.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonRemoveItem.Name = "buttonRemoveItem";
			this.buttonRemoveItem.Size = new System.Drawing.Size(24, 24);
			this.buttonRemoveItem.TabIndex = 22;
			this.buttonRemoveItem.Text = "-";
			this.buttonRemoveItem.UseVisualStyleBackColor = true;
			this.buttonRemoveItem.Click += new System.EventHandler(this.buttonRemoveItem_Click);
			this.buttonRemoveItem.MouseHover += new System.EventHandler(this.buttonRemoveItem_MouseHover);
			// 
			// buttonAddItem
			// 
			this.buttonAddItem.Location = new System.Drawing.Point(4, 6);
			this.buttonAddItem.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonAddItem.Name = "buttonAddItem";
			this.buttonAddItem.Size = new System.Drawing.Size(24, 24);
			this.buttonAddItem.TabIndex = 21;
			this.buttonAddItem.Text = "+";
			this.buttonAddItem.UseVisualStyleBackColor = true;
			this.buttonAddItem.Click += new System.EventHandler(this.buttonAddItem_Click);
			this.buttonAddItem.MouseHover += new System.EventHandler(this.buttonAddItem_MouseHover);
			// 
			// panelRight
			// 
			this.panelRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelRight.Location = new System.Drawing.Point(582, 8);
			this.panelRight.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.panelRight.Name = "panelRight";
			this.panelRight.Size = new System.Drawing.Size(8, 339);
			this.panelRight.TabIndex = 8;
			// 
			// panelLeft
			// 
			this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelLeft.Location = new System.Drawing.Point(0, 8);
			this.panelLeft.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.panelLeft.Name = "panelLeft";
			this.panelLeft.Size = new System.Drawing.Size(8, 339);
			this.panelLeft.TabIndex = 7;
			// 
			// panelBottom
			// 
			this.panelBottom.Controls.Add(this.textBoxInfo);
			this.panelBottom.Controls.Add(this.buttonApply);
			this.panelBottom.Controls.Add(this.cancelButton);
			this.panelBottom.Controls.Add(this.okButton);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point(0, 347);
			this.panelBottom.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(590, 50);
			this.panelBottom.TabIndex = 6;
			// 
			// textBoxInfo
			// 
			this.textBoxInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxInfo.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBoxInfo.Location = new System.Drawing.Point(12, 8);
			this.textBoxInfo.Multiline = true;
			this.textBoxInfo.Name = "textBoxInfo";
			this.textBoxInfo.ReadOnly = true;
			this.textBoxInfo.Size = new System.Drawing.Size(325, 39);
			this.textBoxInfo.TabIndex = 1004;
			this.textBoxInfo.TabStop = false;
			this.textBoxInfo.Visible = false;
			// 
			// buttonApply
			// 
			this.buttonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonApply.Location = new System.Drawing.Point(420, 6);
			this.buttonApply.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new System.Drawing.Size(74, 23);
			this.buttonApply.TabIndex = 1002;
			this.buttonApply.Text = "Apply";
			this.buttonApply.UseVisualStyleBackColor = true;
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(498, 6);
			this.cancelButton.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(74, 23);
			this.cancelButton.TabIndex = 1003;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(342, 6);
			this.okButton.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(74, 23);
			this.okButton.TabIndex = 1001;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// panelTop
			// 
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(590, 8);
			this.panelTop.TabIndex = 5;
			// 
			// timerInfo
			// 
			this.timerInfo.Enabled = true;
			this.timerInfo.Tick += new System.EventHandler(this.timerInfo_Tick);
			// 
			// FormServerSideTours
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(590, 397);
			this.Controls.Add(this.panelFill);
			this.Controls.Add(this.panelRight);
			this.Controls.Add(this.panelLeft);
			this.Controls.Add(this.panelBottom);
			this.Controls.Add(this.panelTop);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "FormServerSideTours";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "FormServerSideTours";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormServerSideTours_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormServerSideTours_FormClosed);
			this.Load += new System.EventHandler(this.FormServerSideTours_Load);
			this.Shown += new System.EventHandler(this.FormServerSideTours_Shown);
			this.panelFill.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.panelTours.ResumeLayout(false);
			this.panelToursTitle.ResumeLayout(false);
			this.panelToursTitle.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panelItems.ResumeLayout(false);
			this.panelItemsTitle.ResumeLayout(false);
			this.panelItemsTitle.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panelBottom.ResumeLayout(false);
			this.panelBottom.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Panel panelFill;
		private System.Windows.Forms.Panel panelRight;
		private System.Windows.Forms.Panel panelLeft;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panelTours;
		private System.Windows.Forms.ListBox listBoxTours;
		private System.Windows.Forms.Panel panelToursTitle;
		private System.Windows.Forms.TextBox textBoxToursTitle;
		private System.Windows.Forms.Button buttonEditTour;
		private System.Windows.Forms.Button buttonRemoveTour;
		private System.Windows.Forms.Button buttonAddTour;
		private System.Windows.Forms.Panel panelItems;
		private System.Windows.Forms.ListBox listBoxItems;
		private System.Windows.Forms.Panel panelItemsTitle;
		private System.Windows.Forms.TextBox textBoxItemsTitle;
		private System.Windows.Forms.Button buttonMoveItemDown;
		private System.Windows.Forms.Button buttonMoveItemUp;
		private System.Windows.Forms.Button buttonEditItem;
		private System.Windows.Forms.Button buttonRemoveItem;
		private System.Windows.Forms.Button buttonAddItem;
		private System.Windows.Forms.Button buttonPlayTour;
		private System.Windows.Forms.Button buttonPlayItem;
		private System.Windows.Forms.TextBox textBoxInfo;
		private System.Windows.Forms.Timer timerInfo;
	}
}
