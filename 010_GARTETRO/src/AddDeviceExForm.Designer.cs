namespace GARTETRO
{
    partial class AddDeviceExForm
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

        private void InitializeComponent()
        {
            this.checkBoxForcedOffline = new System.Windows.Forms.CheckBox();
            this.httpPortTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.usernameTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.addressTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxDriver = new System.Windows.Forms.ComboBox();
            this.buttonDriverDetails = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxNetwork = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // checkBoxForcedOffline
            // 
            this.checkBoxForcedOffline.AutoSize = true;
            this.checkBoxForcedOffline.Location = new System.Drawing.Point(81, 192);
            this.checkBoxForcedOffline.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxForcedOffline.Name = "checkBoxForcedOffline";
            this.checkBoxForcedOffline.Size = new System.Drawing.Size(92, 17);
            this.checkBoxForcedOffline.TabIndex = 20;
            this.checkBoxForcedOffline.Text = "Forced Offline";
            this.checkBoxForcedOffline.UseVisualStyleBackColor = true;
            this.checkBoxForcedOffline.CheckedChanged += new System.EventHandler(this.checkBoxForcedOffline_CheckedChanged);
            // 
            // httpPortTextBox
            // 
            this.httpPortTextBox.Location = new System.Drawing.Point(81, 82);
            this.httpPortTextBox.Name = "httpPortTextBox";
            this.httpPortTextBox.Size = new System.Drawing.Size(209, 20);
            this.httpPortTextBox.TabIndex = 14;
            this.httpPortTextBox.Text = "80";
            this.httpPortTextBox.TextChanged += new System.EventHandler(this.httpPortTextBox_TextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 82);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(57, 13);
            this.label5.TabIndex = 24;
            this.label5.Text = "HTTP port";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new System.Drawing.Point(81, 108);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(209, 20);
            this.nameTextBox.TabIndex = 15;
            this.nameTextBox.TextChanged += new System.EventHandler(this.nameTextBox_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 108);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 13);
            this.label4.TabIndex = 16;
            this.label4.Text = "Name";
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(134, 276);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 51;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(215, 276);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 52;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Location = new System.Drawing.Point(81, 163);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(209, 20);
            this.passwordTextBox.TabIndex = 18;
            this.passwordTextBox.Text = "1234";
            this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 163);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 13);
            this.label3.TabIndex = 21;
            this.label3.Text = "Password";
            // 
            // usernameTextBox
            // 
            this.usernameTextBox.Location = new System.Drawing.Point(81, 137);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new System.Drawing.Size(209, 20);
            this.usernameTextBox.TabIndex = 17;
            this.usernameTextBox.Text = "Admin";
            this.usernameTextBox.TextChanged += new System.EventHandler(this.usernameTextBox_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 137);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(55, 13);
            this.label2.TabIndex = 19;
            this.label2.Text = "Username";
            // 
            // addressTextBox
            // 
            this.addressTextBox.Location = new System.Drawing.Point(81, 17);
            this.addressTextBox.Name = "addressTextBox";
            this.addressTextBox.Size = new System.Drawing.Size(209, 20);
            this.addressTextBox.TabIndex = 13;
            this.addressTextBox.Text = "172.16.100.1";
            this.addressTextBox.TextChanged += new System.EventHandler(this.addressTextBox_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "Address";
            // 
            // comboBoxDriver
            // 
            this.comboBoxDriver.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDriver.FormattingEnabled = true;
            this.comboBoxDriver.Location = new System.Drawing.Point(81, 222);
            this.comboBoxDriver.Margin = new System.Windows.Forms.Padding(2);
            this.comboBoxDriver.Name = "comboBoxDriver";
            this.comboBoxDriver.Size = new System.Drawing.Size(131, 21);
            this.comboBoxDriver.TabIndex = 25;
            this.comboBoxDriver.SelectedIndexChanged += new System.EventHandler(this.comboBoxDriver_SelectedIndexChanged);
            // 
            // buttonDriverDetails
            // 
            this.buttonDriverDetails.Location = new System.Drawing.Point(215, 219);
            this.buttonDriverDetails.Margin = new System.Windows.Forms.Padding(2);
            this.buttonDriverDetails.Name = "buttonDriverDetails";
            this.buttonDriverDetails.Size = new System.Drawing.Size(75, 23);
            this.buttonDriverDetails.TabIndex = 26;
            this.buttonDriverDetails.Text = "Details...";
            this.buttonDriverDetails.UseVisualStyleBackColor = true;
            this.buttonDriverDetails.Click += new System.EventHandler(this.buttonDriverDetails_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(15, 224);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 54;
            this.label6.Text = "Driver";
            // 
            // textBoxNetwork
            // 
            this.textBoxNetwork.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxNetwork.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxNetwork.ForeColor = System.Drawing.SystemColors.WindowFrame;
            this.textBoxNetwork.Location = new System.Drawing.Point(81, 44);
            this.textBoxNetwork.Multiline = true;
            this.textBoxNetwork.Name = "textBoxNetwork";
            this.textBoxNetwork.ReadOnly = true;
            this.textBoxNetwork.Size = new System.Drawing.Size(209, 32);
            this.textBoxNetwork.TabIndex = 55;
            this.textBoxNetwork.TabStop = false;
            // 
            // AddDeviceExForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(317, 315);
            this.Controls.Add(this.textBoxNetwork);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.buttonDriverDetails);
            this.Controls.Add(this.comboBoxDriver);
            this.Controls.Add(this.checkBoxForcedOffline);
            this.Controls.Add(this.httpPortTextBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.usernameTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.addressTextBox);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddDeviceExForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add device";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AddDeviceExForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AddDeviceExForm_FormClosed);
            this.Load += new System.EventHandler(this.AddDeviceExForm_Load);
            this.Shown += new System.EventHandler(this.AddDeviceExForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox checkBoxForcedOffline;
        private System.Windows.Forms.TextBox httpPortTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox usernameTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox addressTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxDriver;
        private System.Windows.Forms.Button buttonDriverDetails;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBoxNetwork;
    }
}
