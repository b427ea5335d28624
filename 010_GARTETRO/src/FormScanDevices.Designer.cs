namespace GARTETRO
{
    partial class FormScanDevices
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
            this.labelStartIpAddress = new System.Windows.Forms.Label();
            this.textBoxStartIpAddress = new System.Windows.Forms.TextBox();
            this.labelEndIpAddress = new System.Windows.Forms.Label();
            this.textBoxEndIpAddress = new System.Windows.Forms.TextBox();
            this.labelSubnetMask = new System.Windows.Forms.Label();
            this.textBoxSubnetMask = new System.Windows.Forms.TextBox();
            this.labelScanMethod = new System.Windows.Forms.Label();
            this.comboBoxScanMethod = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelStartIpAddress
            // 
            this.labelStartIpAddress.AutoSize = true;
            this.labelStartIpAddress.Location = new System.Drawing.Point(12, 19);
            this.labelStartIpAddress.Name = "labelStartIpAddress";
            this.labelStartIpAddress.Size = new System.Drawing.Size(86, 13);
            this.labelStartIpAddress.TabIndex = 0;
            this.labelStartIpAddress.Text = "Start IP address:";
            // 
            // textBoxStartIpAddress
            // 
            this.textBoxStartIpAddress.Location = new System.Drawing.Point(120, 16);
            this.textBoxStartIpAddress.Name = "textBoxStartIpAddress";
            this.textBoxStartIpAddress.Size = new System.Drawing.Size(150, 20);
            this.textBoxStartIpAddress.TabIndex = 1;
            // 
            // labelEndIpAddress
            // 
            this.labelEndIpAddress.AutoSize = true;
            this.labelEndIpAddress.Location = new System.Drawing.Point(12, 49);
            this.labelEndIpAddress.Name = "labelEndIpAddress";
            this.labelEndIpAddress.Size = new System.Drawing.Size(83, 13);
            this.labelEndIpAddress.TabIndex = 2;
            this.labelEndIpAddress.Text = "End IP address:";
            // 
            // textBoxEndIpAddress
            // 
            this.textBoxEndIpAddress.Location = new System.Drawing.Point(120, 46);
            this.textBoxEndIpAddress.Name = "textBoxEndIpAddress";
            this.textBoxEndIpAddress.Size = new System.Drawing.Size(150, 20);
            this.textBoxEndIpAddress.TabIndex = 3;
            // 
            // labelSubnetMask
            // 
            this.labelSubnetMask.AutoSize = true;
            this.labelSubnetMask.Location = new System.Drawing.Point(12, 79);
            this.labelSubnetMask.Name = "labelSubnetMask";
            this.labelSubnetMask.Size = new System.Drawing.Size(72, 13);
            this.labelSubnetMask.TabIndex = 4;
            this.labelSubnetMask.Text = "Subnet mask:";
            // 
            // textBoxSubnetMask
            // 
            this.textBoxSubnetMask.Location = new System.Drawing.Point(120, 76);
            this.textBoxSubnetMask.Name = "textBoxSubnetMask";
            this.textBoxSubnetMask.Size = new System.Drawing.Size(150, 20);
            this.textBoxSubnetMask.TabIndex = 5;
            // 
            // labelScanMethod
            // 
            this.labelScanMethod.AutoSize = true;
            this.labelScanMethod.Location = new System.Drawing.Point(12, 109);
            this.labelScanMethod.Name = "labelScanMethod";
            this.labelScanMethod.Size = new System.Drawing.Size(72, 13);
            this.labelScanMethod.TabIndex = 6;
            this.labelScanMethod.Text = "Scan method:";
            // 
            // comboBoxScanMethod
            // 
            this.comboBoxScanMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxScanMethod.FormattingEnabled = true;
            this.comboBoxScanMethod.Location = new System.Drawing.Point(120, 106);
            this.comboBoxScanMethod.Name = "comboBoxScanMethod";
            this.comboBoxScanMethod.Size = new System.Drawing.Size(150, 21);
            this.comboBoxScanMethod.TabIndex = 7;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(114, 148);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 8;
            this.okButton.Text = "Scan";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(195, 148);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // FormScanDevices
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(284, 183);
            this.Controls.Add(this.labelStartIpAddress);
            this.Controls.Add(this.textBoxStartIpAddress);
            this.Controls.Add(this.labelEndIpAddress);
            this.Controls.Add(this.textBoxEndIpAddress);
            this.Controls.Add(this.labelSubnetMask);
            this.Controls.Add(this.textBoxSubnetMask);
            this.Controls.Add(this.labelScanMethod);
            this.Controls.Add(this.comboBoxScanMethod);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormScanDevices";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Scan for devices";
            this.Load += new System.EventHandler(this.FormScanDevices_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelStartIpAddress;
        private System.Windows.Forms.TextBox textBoxStartIpAddress;
        private System.Windows.Forms.Label labelEndIpAddress;
        private System.Windows.Forms.TextBox textBoxEndIpAddress;
        private System.Windows.Forms.Label labelSubnetMask;
        private System.Windows.Forms.TextBox textBoxSubnetMask;
        private System.Windows.Forms.Label labelScanMethod;
        private System.Windows.Forms.ComboBox comboBoxScanMethod;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
