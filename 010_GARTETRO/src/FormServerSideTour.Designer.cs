namespace GARTETRO
{
    partial class FormServerSideTour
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
            this.checkBoxHasNumber = new System.Windows.Forms.CheckBox();
            this.numericUpDownNumber = new System.Windows.Forms.NumericUpDown();
            this.checkBoxHasName = new System.Windows.Forms.CheckBox();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumber)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxHasNumber
            // 
            this.checkBoxHasNumber.AutoSize = true;
            this.checkBoxHasNumber.Location = new System.Drawing.Point(12, 18);
            this.checkBoxHasNumber.Name = "checkBoxHasNumber";
            this.checkBoxHasNumber.Size = new System.Drawing.Size(66, 17);
            this.checkBoxHasNumber.TabIndex = 0;
            this.checkBoxHasNumber.Text = "Number:";
            this.checkBoxHasNumber.UseVisualStyleBackColor = true;
            this.checkBoxHasNumber.CheckedChanged += new System.EventHandler(this.checkBoxHasNumber_CheckedChanged);
            // 
            // numericUpDownNumber
            // 
            this.numericUpDownNumber.Location = new System.Drawing.Point(90, 16);
            this.numericUpDownNumber.Name = "numericUpDownNumber";
            this.numericUpDownNumber.Size = new System.Drawing.Size(80, 20);
            this.numericUpDownNumber.TabIndex = 1;
            // 
            // checkBoxHasName
            // 
            this.checkBoxHasName.AutoSize = true;
            this.checkBoxHasName.Location = new System.Drawing.Point(12, 48);
            this.checkBoxHasName.Name = "checkBoxHasName";
            this.checkBoxHasName.Size = new System.Drawing.Size(57, 17);
            this.checkBoxHasName.TabIndex = 2;
            this.checkBoxHasName.Text = "Name:";
            this.checkBoxHasName.UseVisualStyleBackColor = true;
            this.checkBoxHasName.CheckedChanged += new System.EventHandler(this.checkBoxHasName_CheckedChanged);
            // 
            // textBoxName
            // 
            this.textBoxName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxName.Location = new System.Drawing.Point(90, 46);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(234, 20);
            this.textBoxName.TabIndex = 3;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(168, 84);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(249, 84);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // FormServerSideTour
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(336, 119);
            this.Controls.Add(this.checkBoxHasNumber);
            this.Controls.Add(this.numericUpDownNumber);
            this.Controls.Add(this.checkBoxHasName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormServerSideTour";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Server side tour";
            this.Load += new System.EventHandler(this.FormServerSideTour_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumber)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxHasNumber;
        private System.Windows.Forms.NumericUpDown numericUpDownNumber;
        private System.Windows.Forms.CheckBox checkBoxHasName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
