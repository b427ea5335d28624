namespace GARTETRO
{
    partial class FormEditFloatParameter
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelBottom = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.panelMain = new System.Windows.Forms.Panel();
            this.panelParameter = new System.Windows.Forms.Panel();
            this.panelInputLine = new System.Windows.Forms.Panel();
            this.panelInput = new System.Windows.Forms.Panel();
            this.textBoxInput = new System.Windows.Forms.TextBox();
            this.panelInputLabel = new System.Windows.Forms.Panel();
            this.textBoxInputLabel = new System.Windows.Forms.TextBox();
            this.panelHelpLine = new System.Windows.Forms.Panel();
            this.panelHelp = new System.Windows.Forms.Panel();
            this.textBoxHelp = new System.Windows.Forms.TextBox();
            this.panelHelpLabel = new System.Windows.Forms.Panel();
            this.textBoxHelpLabel = new System.Windows.Forms.TextBox();
            this.panelDescription = new System.Windows.Forms.Panel();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.buttonApply = new System.Windows.Forms.Button();
            this.panelBottom.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.panelParameter.SuspendLayout();
            this.panelInputLine.SuspendLayout();
            this.panelInput.SuspendLayout();
            this.panelInputLabel.SuspendLayout();
            this.panelHelpLine.SuspendLayout();
            this.panelHelp.SuspendLayout();
            this.panelHelpLabel.SuspendLayout();
            this.panelDescription.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.buttonApply);
            this.panelBottom.Controls.Add(this.cancelButton);
            this.panelBottom.Controls.Add(this.okButton);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 185);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(418, 61);
            this.panelBottom.TabIndex = 3;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(246, 8);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 23;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(165, 8);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 22;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.panelParameter);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Margin = new System.Windows.Forms.Padding(0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(418, 185);
            this.panelMain.TabIndex = 4;
            // 
            // panelParameter
            // 
            this.panelParameter.Controls.Add(this.panelInputLine);
            this.panelParameter.Controls.Add(this.panelHelpLine);
            this.panelParameter.Controls.Add(this.panelDescription);
            this.panelParameter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelParameter.Location = new System.Drawing.Point(0, 0);
            this.panelParameter.Margin = new System.Windows.Forms.Padding(0);
            this.panelParameter.Name = "panelParameter";
            this.panelParameter.Padding = new System.Windows.Forms.Padding(16, 16, 16, 32);
            this.panelParameter.Size = new System.Drawing.Size(418, 185);
            this.panelParameter.TabIndex = 2;
            // 
            // panelInputLine
            // 
            this.panelInputLine.Controls.Add(this.panelInput);
            this.panelInputLine.Controls.Add(this.panelInputLabel);
            this.panelInputLine.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelInputLine.Location = new System.Drawing.Point(16, 109);
            this.panelInputLine.Name = "panelInputLine";
            this.panelInputLine.Size = new System.Drawing.Size(386, 44);
            this.panelInputLine.TabIndex = 2;
            // 
            // panelInput
            // 
            this.panelInput.Controls.Add(this.textBoxInput);
            this.panelInput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelInput.Location = new System.Drawing.Point(128, 0);
            this.panelInput.Name = "panelInput";
            this.panelInput.Size = new System.Drawing.Size(258, 44);
            this.panelInput.TabIndex = 1;
            // 
            // textBoxInput
            // 
            this.textBoxInput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxInput.Location = new System.Drawing.Point(0, 0);
            this.textBoxInput.Multiline = true;
            this.textBoxInput.Name = "textBoxInput";
            this.textBoxInput.Size = new System.Drawing.Size(258, 44);
            this.textBoxInput.TabIndex = 0;
            this.textBoxInput.TextChanged += new System.EventHandler(this.textBoxInput_TextChanged);
            // 
            // panelInputLabel
            // 
            this.panelInputLabel.Controls.Add(this.textBoxInputLabel);
            this.panelInputLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelInputLabel.Location = new System.Drawing.Point(0, 0);
            this.panelInputLabel.Name = "panelInputLabel";
            this.panelInputLabel.Size = new System.Drawing.Size(128, 44);
            this.panelInputLabel.TabIndex = 0;
            // 
            // textBoxInputLabel
            // 
            this.textBoxInputLabel.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxInputLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxInputLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxInputLabel.Location = new System.Drawing.Point(0, 0);
            this.textBoxInputLabel.Multiline = true;
            this.textBoxInputLabel.Name = "textBoxInputLabel";
            this.textBoxInputLabel.ReadOnly = true;
            this.textBoxInputLabel.Size = new System.Drawing.Size(128, 44);
            this.textBoxInputLabel.TabIndex = 2;
            this.textBoxInputLabel.TabStop = false;
            this.textBoxInputLabel.Text = "Input value";
            // 
            // panelHelpLine
            // 
            this.panelHelpLine.Controls.Add(this.panelHelp);
            this.panelHelpLine.Controls.Add(this.panelHelpLabel);
            this.panelHelpLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHelpLine.Location = new System.Drawing.Point(16, 77);
            this.panelHelpLine.Name = "panelHelpLine";
            this.panelHelpLine.Size = new System.Drawing.Size(386, 32);
            this.panelHelpLine.TabIndex = 1;
            // 
            // panelHelp
            // 
            this.panelHelp.Controls.Add(this.textBoxHelp);
            this.panelHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelHelp.Location = new System.Drawing.Point(128, 0);
            this.panelHelp.Name = "panelHelp";
            this.panelHelp.Size = new System.Drawing.Size(258, 32);
            this.panelHelp.TabIndex = 1;
            // 
            // textBoxHelp
            // 
            this.textBoxHelp.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxHelp.Location = new System.Drawing.Point(0, 0);
            this.textBoxHelp.Multiline = true;
            this.textBoxHelp.Name = "textBoxHelp";
            this.textBoxHelp.ReadOnly = true;
            this.textBoxHelp.Size = new System.Drawing.Size(258, 32);
            this.textBoxHelp.TabIndex = 1;
            this.textBoxHelp.TabStop = false;
            this.textBoxHelp.Text = "Enter the float value below";
            // 
            // panelHelpLabel
            // 
            this.panelHelpLabel.Controls.Add(this.textBoxHelpLabel);
            this.panelHelpLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelHelpLabel.Location = new System.Drawing.Point(0, 0);
            this.panelHelpLabel.Name = "panelHelpLabel";
            this.panelHelpLabel.Size = new System.Drawing.Size(128, 32);
            this.panelHelpLabel.TabIndex = 0;
            // 
            // textBoxHelpLabel
            // 
            this.textBoxHelpLabel.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxHelpLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxHelpLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxHelpLabel.Location = new System.Drawing.Point(0, 0);
            this.textBoxHelpLabel.Multiline = true;
            this.textBoxHelpLabel.Name = "textBoxHelpLabel";
            this.textBoxHelpLabel.ReadOnly = true;
            this.textBoxHelpLabel.Size = new System.Drawing.Size(128, 32);
            this.textBoxHelpLabel.TabIndex = 1;
            this.textBoxHelpLabel.TabStop = false;
            this.textBoxHelpLabel.Text = "Input instructions";
            // 
            // panelDescription
            // 
            this.panelDescription.Controls.Add(this.textBoxDescription);
            this.panelDescription.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelDescription.Location = new System.Drawing.Point(16, 16);
            this.panelDescription.Name = "panelDescription";
            this.panelDescription.Size = new System.Drawing.Size(386, 61);
            this.panelDescription.TabIndex = 0;
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxDescription.Location = new System.Drawing.Point(0, 0);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.ReadOnly = true;
            this.textBoxDescription.Size = new System.Drawing.Size(386, 61);
            this.textBoxDescription.TabIndex = 0;
            this.textBoxDescription.TabStop = false;
            this.textBoxDescription.Text = "Enter or edit the float value in the textbox field below.";
            // 
            // buttonApply
            // 
            this.buttonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonApply.Location = new System.Drawing.Point(327, 8);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(75, 23);
            this.buttonApply.TabIndex = 25;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // FormEditFloatParameter
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(418, 246);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelBottom);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormEditFloatParameter";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit float parameter";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormEditFloatParameter_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormEditFloatParameter_FormClosed);
            this.Load += new System.EventHandler(this.FormEditFloatParameter_Load);
            this.Shown += new System.EventHandler(this.FormEditFloatParameter_Shown);
            this.panelBottom.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            this.panelParameter.ResumeLayout(false);
            this.panelInputLine.ResumeLayout(false);
            this.panelInput.ResumeLayout(false);
            this.panelInput.PerformLayout();
            this.panelInputLabel.ResumeLayout(false);
            this.panelInputLabel.PerformLayout();
            this.panelHelpLine.ResumeLayout(false);
            this.panelHelp.ResumeLayout(false);
            this.panelHelp.PerformLayout();
            this.panelHelpLabel.ResumeLayout(false);
            this.panelHelpLabel.PerformLayout();
            this.panelDescription.ResumeLayout(false);
            this.panelDescription.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Panel panelParameter;
        private System.Windows.Forms.Panel panelInputLine;
        private System.Windows.Forms.Panel panelInput;
        private System.Windows.Forms.TextBox textBoxInput;
        private System.Windows.Forms.Panel panelInputLabel;
        private System.Windows.Forms.TextBox textBoxInputLabel;
        private System.Windows.Forms.Panel panelHelpLine;
        private System.Windows.Forms.Panel panelHelp;
        private System.Windows.Forms.TextBox textBoxHelp;
        private System.Windows.Forms.Panel panelHelpLabel;
        private System.Windows.Forms.TextBox textBoxHelpLabel;
        private System.Windows.Forms.Panel panelDescription;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.Button buttonApply;
    }
}
