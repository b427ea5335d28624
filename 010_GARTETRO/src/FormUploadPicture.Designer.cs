namespace GARTETRO
{
    partial class FormUploadPicture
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
            this.labelFilename = new System.Windows.Forms.Label();
            this.textBoxFilename = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.labelVideoInput = new System.Windows.Forms.Label();
            this.numericUpDownVideoInput = new System.Windows.Forms.NumericUpDown();
            this.labelChannel = new System.Windows.Forms.Label();
            this.numericUpDownChannel = new System.Windows.Forms.NumericUpDown();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVideoInput)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownChannel)).BeginInit();
            this.SuspendLayout();
            // 
            // labelFilename
            // 
            this.labelFilename.AutoSize = true;
            this.labelFilename.Location = new System.Drawing.Point(12, 19);
            this.labelFilename.Name = "labelFilename";
            this.labelFilename.Size = new System.Drawing.Size(66, 13);
            this.labelFilename.TabIndex = 0;
            this.labelFilename.Text = "Picture file:";
            // 
            // textBoxFilename
            // 
            this.textBoxFilename.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFilename.Location = new System.Drawing.Point(90, 16);
            this.textBoxFilename.Name = "textBoxFilename";
            this.textBoxFilename.Size = new System.Drawing.Size(300, 20);
            this.textBoxFilename.TabIndex = 1;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowse.Location = new System.Drawing.Point(396, 14);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(30, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // labelVideoInput
            // 
            this.labelVideoInput.AutoSize = true;
            this.labelVideoInput.Location = new System.Drawing.Point(12, 49);
            this.labelVideoInput.Name = "labelVideoInput";
            this.labelVideoInput.Size = new System.Drawing.Size(63, 13);
            this.labelVideoInput.TabIndex = 3;
            this.labelVideoInput.Text = "Video input:";
            // 
            // numericUpDownVideoInput
            // 
            this.numericUpDownVideoInput.Location = new System.Drawing.Point(90, 47);
            this.numericUpDownVideoInput.Maximum = new decimal(new int[] { 256, 0, 0, 0 });
            this.numericUpDownVideoInput.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownVideoInput.Name = "numericUpDownVideoInput";
            this.numericUpDownVideoInput.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownVideoInput.TabIndex = 4;
            this.numericUpDownVideoInput.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // labelChannel
            // 
            this.labelChannel.AutoSize = true;
            this.labelChannel.Location = new System.Drawing.Point(12, 79);
            this.labelChannel.Name = "labelChannel";
            this.labelChannel.Size = new System.Drawing.Size(49, 13);
            this.labelChannel.TabIndex = 5;
            this.labelChannel.Text = "Channel:";
            // 
            // numericUpDownChannel
            // 
            this.numericUpDownChannel.Location = new System.Drawing.Point(90, 77);
            this.numericUpDownChannel.Maximum = new decimal(new int[] { 256, 0, 0, 0 });
            this.numericUpDownChannel.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownChannel.Name = "numericUpDownChannel";
            this.numericUpDownChannel.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownChannel.TabIndex = 6;
            this.numericUpDownChannel.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(270, 116);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "Upload";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(351, 116);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // FormUploadPicture
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(438, 151);
            this.Controls.Add(this.labelFilename);
            this.Controls.Add(this.textBoxFilename);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.labelVideoInput);
            this.Controls.Add(this.numericUpDownVideoInput);
            this.Controls.Add(this.labelChannel);
            this.Controls.Add(this.numericUpDownChannel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUploadPicture";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Upload overlay picture";
            this.Load += new System.EventHandler(this.FormUploadPicture_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVideoInput)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownChannel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelFilename;
        private System.Windows.Forms.TextBox textBoxFilename;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Label labelVideoInput;
        private System.Windows.Forms.NumericUpDown numericUpDownVideoInput;
        private System.Windows.Forms.Label labelChannel;
        private System.Windows.Forms.NumericUpDown numericUpDownChannel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
