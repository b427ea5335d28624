namespace GARTETRO
{
    partial class FormFactoryDefaults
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
            this.labelDevices = new System.Windows.Forms.Label();
            this.listBoxDevices = new System.Windows.Forms.ListBox();
            this.checkBoxKeepNetworkSettings = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelDevices
            // 
            this.labelDevices.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDevices.Location = new System.Drawing.Point(12, 9);
            this.labelDevices.Name = "labelDevices";
            this.labelDevices.Size = new System.Drawing.Size(360, 20);
            this.labelDevices.TabIndex = 0;
            this.labelDevices.Text = "The following devices will be reset to factory defaults:";
            this.labelDevices.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // listBoxDevices
            // 
            this.listBoxDevices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxDevices.FormattingEnabled = true;
            this.listBoxDevices.IntegralHeight = false;
            this.listBoxDevices.Location = new System.Drawing.Point(12, 32);
            this.listBoxDevices.Name = "listBoxDevices";
            this.listBoxDevices.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.listBoxDevices.Size = new System.Drawing.Size(360, 150);
            this.listBoxDevices.TabIndex = 1;
            // 
            // checkBoxKeepNetworkSettings
            // 
            this.checkBoxKeepNetworkSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxKeepNetworkSettings.AutoSize = true;
            this.checkBoxKeepNetworkSettings.Location = new System.Drawing.Point(12, 192);
            this.checkBoxKeepNetworkSettings.Name = "checkBoxKeepNetworkSettings";
            this.checkBoxKeepNetworkSettings.Size = new System.Drawing.Size(132, 17);
            this.checkBoxKeepNetworkSettings.TabIndex = 2;
            this.checkBoxKeepNetworkSettings.Text = "Keep network settings";
            this.checkBoxKeepNetworkSettings.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(216, 222);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(297, 222);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // FormFactoryDefaults
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 257);
            this.Controls.Add(this.labelDevices);
            this.Controls.Add(this.listBoxDevices);
            this.Controls.Add(this.checkBoxKeepNetworkSettings);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormFactoryDefaults";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Reset to factory defaults";
            this.Load += new System.EventHandler(this.FormFactoryDefaults_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelDevices;
        private System.Windows.Forms.ListBox listBoxDevices;
        private System.Windows.Forms.CheckBox checkBoxKeepNetworkSettings;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
