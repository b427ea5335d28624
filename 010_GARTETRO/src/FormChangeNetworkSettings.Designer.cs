namespace GARTETRO
{
    partial class FormChangeNetworkSettings
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.listViewDevices = new System.Windows.Forms.ListView();
            this.columnHeaderDevice = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderCurrent = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderNew = new System.Windows.Forms.ColumnHeader();
            this.groupBoxNewSettings = new System.Windows.Forms.GroupBox();
            this.checkBoxDhcp = new System.Windows.Forms.CheckBox();
            this.labelIPAddress = new System.Windows.Forms.Label();
            this.textBoxIPAddress = new System.Windows.Forms.TextBox();
            this.labelSubnetMask = new System.Windows.Forms.Label();
            this.textBoxSubnetMask = new System.Windows.Forms.TextBox();
            this.labelDefaultGateway = new System.Windows.Forms.Label();
            this.textBoxDefaultGateway = new System.Windows.Forms.TextBox();
            this.buttonSet = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.buttonTest = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.groupBoxNewSettings.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // listViewDevices
            // 
            this.listViewDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderDevice,
            this.columnHeaderCurrent,
            this.columnHeaderNew});
            this.listViewDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewDevices.FullRowSelect = true;
            this.listViewDevices.GridLines = true;
            this.listViewDevices.HideSelection = false;
            this.listViewDevices.Location = new System.Drawing.Point(8, 8);
            this.listViewDevices.Name = "listViewDevices";
            this.listViewDevices.Size = new System.Drawing.Size(728, 238);
            this.listViewDevices.TabIndex = 0;
            this.listViewDevices.UseCompatibleStateImageBehavior = false;
            this.listViewDevices.View = System.Windows.Forms.View.Details;
            this.listViewDevices.SelectedIndexChanged += new System.EventHandler(this.listViewDevices_SelectedIndexChanged);
            // 
            // columnHeaderDevice
            // 
            this.columnHeaderDevice.Text = "Device";
            this.columnHeaderDevice.Width = 260;
            // 
            // columnHeaderCurrent
            // 
            this.columnHeaderCurrent.Text = "Current settings";
            this.columnHeaderCurrent.Width = 230;
            // 
            // columnHeaderNew
            // 
            this.columnHeaderNew.Text = "New settings";
            this.columnHeaderNew.Width = 230;
            // 
            // groupBoxNewSettings
            // 
            this.groupBoxNewSettings.Controls.Add(this.checkBoxDhcp);
            this.groupBoxNewSettings.Controls.Add(this.labelIPAddress);
            this.groupBoxNewSettings.Controls.Add(this.textBoxIPAddress);
            this.groupBoxNewSettings.Controls.Add(this.labelSubnetMask);
            this.groupBoxNewSettings.Controls.Add(this.textBoxSubnetMask);
            this.groupBoxNewSettings.Controls.Add(this.labelDefaultGateway);
            this.groupBoxNewSettings.Controls.Add(this.textBoxDefaultGateway);
            this.groupBoxNewSettings.Controls.Add(this.buttonSet);
            this.groupBoxNewSettings.Controls.Add(this.buttonReset);
            this.groupBoxNewSettings.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBoxNewSettings.Location = new System.Drawing.Point(8, 246);
            this.groupBoxNewSettings.Name = "groupBoxNewSettings";
            this.groupBoxNewSettings.Size = new System.Drawing.Size(728, 110);
            this.groupBoxNewSettings.TabIndex = 1;
            this.groupBoxNewSettings.TabStop = false;
            this.groupBoxNewSettings.Text = "New settings for the selected device(s)";
            // 
            // checkBoxDhcp
            // 
            this.checkBoxDhcp.AutoSize = true;
            this.checkBoxDhcp.Location = new System.Drawing.Point(12, 22);
            this.checkBoxDhcp.Name = "checkBoxDhcp";
            this.checkBoxDhcp.Size = new System.Drawing.Size(56, 17);
            this.checkBoxDhcp.TabIndex = 0;
            this.checkBoxDhcp.Text = "DHCP";
            this.checkBoxDhcp.UseVisualStyleBackColor = true;
            this.checkBoxDhcp.CheckedChanged += new System.EventHandler(this.checkBoxDhcp_CheckedChanged);
            // 
            // labelIPAddress
            // 
            this.labelIPAddress.AutoSize = true;
            this.labelIPAddress.Location = new System.Drawing.Point(12, 50);
            this.labelIPAddress.Name = "labelIPAddress";
            this.labelIPAddress.Size = new System.Drawing.Size(61, 13);
            this.labelIPAddress.TabIndex = 1;
            this.labelIPAddress.Text = "IP address:";
            // 
            // textBoxIPAddress
            // 
            this.textBoxIPAddress.Location = new System.Drawing.Point(12, 68);
            this.textBoxIPAddress.Name = "textBoxIPAddress";
            this.textBoxIPAddress.Size = new System.Drawing.Size(130, 20);
            this.textBoxIPAddress.TabIndex = 2;
            // 
            // labelSubnetMask
            // 
            this.labelSubnetMask.AutoSize = true;
            this.labelSubnetMask.Location = new System.Drawing.Point(152, 50);
            this.labelSubnetMask.Name = "labelSubnetMask";
            this.labelSubnetMask.Size = new System.Drawing.Size(72, 13);
            this.labelSubnetMask.TabIndex = 3;
            this.labelSubnetMask.Text = "Subnet mask:";
            // 
            // textBoxSubnetMask
            // 
            this.textBoxSubnetMask.Location = new System.Drawing.Point(152, 68);
            this.textBoxSubnetMask.Name = "textBoxSubnetMask";
            this.textBoxSubnetMask.Size = new System.Drawing.Size(130, 20);
            this.textBoxSubnetMask.TabIndex = 4;
            // 
            // labelDefaultGateway
            // 
            this.labelDefaultGateway.AutoSize = true;
            this.labelDefaultGateway.Location = new System.Drawing.Point(292, 50);
            this.labelDefaultGateway.Name = "labelDefaultGateway";
            this.labelDefaultGateway.Size = new System.Drawing.Size(89, 13);
            this.labelDefaultGateway.TabIndex = 5;
            this.labelDefaultGateway.Text = "Default gateway:";
            // 
            // textBoxDefaultGateway
            // 
            this.textBoxDefaultGateway.Location = new System.Drawing.Point(292, 68);
            this.textBoxDefaultGateway.Name = "textBoxDefaultGateway";
            this.textBoxDefaultGateway.Size = new System.Drawing.Size(130, 20);
            this.textBoxDefaultGateway.TabIndex = 6;
            // 
            // buttonSet
            // 
            this.buttonSet.Location = new System.Drawing.Point(440, 66);
            this.buttonSet.Name = "buttonSet";
            this.buttonSet.Size = new System.Drawing.Size(75, 23);
            this.buttonSet.TabIndex = 7;
            this.buttonSet.Text = "Set";
            this.buttonSet.UseVisualStyleBackColor = true;
            this.buttonSet.Click += new System.EventHandler(this.buttonSet_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(521, 66);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(75, 23);
            this.buttonReset.TabIndex = 8;
            this.buttonReset.Text = "Reset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.buttonTest);
            this.panelBottom.Controls.Add(this.buttonApply);
            this.panelBottom.Controls.Add(this.closeButton);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(8, 356);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(728, 36);
            this.panelBottom.TabIndex = 2;
            // 
            // buttonTest
            // 
            this.buttonTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonTest.Location = new System.Drawing.Point(0, 8);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new System.Drawing.Size(120, 23);
            this.buttonTest.TabIndex = 0;
            this.buttonTest.Text = "Test IP addresses";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
            // 
            // buttonApply
            // 
            this.buttonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonApply.Location = new System.Drawing.Point(572, 8);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(75, 23);
            this.buttonApply.TabIndex = 1;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(653, 8);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 2;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // FormChangeNetworkSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(744, 400);
            this.Controls.Add(this.listViewDevices);
            this.Controls.Add(this.groupBoxNewSettings);
            this.Controls.Add(this.panelBottom);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(640, 320);
            this.Name = "FormChangeNetworkSettings";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Change network settings";
            this.Load += new System.EventHandler(this.FormChangeNetworkSettings_Load);
            this.Shown += new System.EventHandler(this.FormChangeNetworkSettings_Shown);
            this.groupBoxNewSettings.ResumeLayout(false);
            this.groupBoxNewSettings.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView listViewDevices;
        private System.Windows.Forms.ColumnHeader columnHeaderDevice;
        private System.Windows.Forms.ColumnHeader columnHeaderCurrent;
        private System.Windows.Forms.ColumnHeader columnHeaderNew;
        private System.Windows.Forms.GroupBox groupBoxNewSettings;
        private System.Windows.Forms.CheckBox checkBoxDhcp;
        private System.Windows.Forms.Label labelIPAddress;
        private System.Windows.Forms.TextBox textBoxIPAddress;
        private System.Windows.Forms.Label labelSubnetMask;
        private System.Windows.Forms.TextBox textBoxSubnetMask;
        private System.Windows.Forms.Label labelDefaultGateway;
        private System.Windows.Forms.TextBox textBoxDefaultGateway;
        private System.Windows.Forms.Button buttonSet;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Button buttonTest;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Button closeButton;
    }
}
