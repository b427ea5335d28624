namespace GARTETRO
{
    partial class FormPresetNumber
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
            this.panelBottom = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.panelMain = new System.Windows.Forms.Panel();
            this.panelInputLine = new System.Windows.Forms.Panel();
            this.numericUpDownPresetNumber = new System.Windows.Forms.NumericUpDown();
            this.labelPresetNumber = new System.Windows.Forms.Label();
            this.textBoxHelp = new System.Windows.Forms.TextBox();
            this.panelBottom.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.panelInputLine.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPresetNumber)).BeginInit();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.cancelButton);
            this.panelBottom.Controls.Add(this.okButton);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 92);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(284, 40);
            this.panelBottom.TabIndex = 1;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(193, 8);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(112, 8);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.panelInputLine);
            this.panelMain.Controls.Add(this.textBoxHelp);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Margin = new System.Windows.Forms.Padding(0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Padding = new System.Windows.Forms.Padding(16, 16, 16, 8);
            this.panelMain.Size = new System.Drawing.Size(284, 92);
            this.panelMain.TabIndex = 0;
            // 
            // panelInputLine
            // 
            this.panelInputLine.Controls.Add(this.numericUpDownPresetNumber);
            this.panelInputLine.Controls.Add(this.labelPresetNumber);
            this.panelInputLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelInputLine.Location = new System.Drawing.Point(16, 48);
            this.panelInputLine.Name = "panelInputLine";
            this.panelInputLine.Size = new System.Drawing.Size(252, 26);
            this.panelInputLine.TabIndex = 0;
            // 
            // numericUpDownPresetNumber
            // 
            this.numericUpDownPresetNumber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numericUpDownPresetNumber.Location = new System.Drawing.Point(128, 0);
            this.numericUpDownPresetNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownPresetNumber.Name = "numericUpDownPresetNumber";
            this.numericUpDownPresetNumber.Size = new System.Drawing.Size(124, 20);
            this.numericUpDownPresetNumber.TabIndex = 0;
            this.numericUpDownPresetNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelPresetNumber
            // 
            this.labelPresetNumber.Dock = System.Windows.Forms.DockStyle.Left;
            this.labelPresetNumber.Location = new System.Drawing.Point(0, 0);
            this.labelPresetNumber.Name = "labelPresetNumber";
            this.labelPresetNumber.Size = new System.Drawing.Size(128, 26);
            this.labelPresetNumber.TabIndex = 1;
            this.labelPresetNumber.Text = "Preset number";
            // 
            // textBoxHelp
            // 
            this.textBoxHelp.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxHelp.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxHelp.Location = new System.Drawing.Point(16, 16);
            this.textBoxHelp.Multiline = true;
            this.textBoxHelp.Name = "textBoxHelp";
            this.textBoxHelp.ReadOnly = true;
            this.textBoxHelp.Size = new System.Drawing.Size(252, 32);
            this.textBoxHelp.TabIndex = 1;
            this.textBoxHelp.TabStop = false;
            this.textBoxHelp.Text = "Enter a preset number";
            // 
            // FormPresetNumber
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(284, 132);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPresetNumber";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Preset number";
            this.Load += new System.EventHandler(this.FormPresetNumber_Load);
            this.Shown += new System.EventHandler(this.FormPresetNumber_Shown);
            this.panelBottom.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.panelInputLine.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPresetNumber)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Panel panelInputLine;
        private System.Windows.Forms.NumericUpDown numericUpDownPresetNumber;
        private System.Windows.Forms.Label labelPresetNumber;
        private System.Windows.Forms.TextBox textBoxHelp;
    }
}
