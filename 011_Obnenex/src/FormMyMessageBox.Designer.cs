namespace Obnenex
{
    partial class FormMyMessageBox
    {
        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
         this.panelButtons = new System.Windows.Forms.Panel();
         this.panelMain = new System.Windows.Forms.Panel();
         this.panelRight = new System.Windows.Forms.Panel();
         this.panelInfo = new System.Windows.Forms.Panel();
         this.listBoxInfo = new System.Windows.Forms.ListBox();
         this.panelOptions = new System.Windows.Forms.Panel();
         this.checkedListBoxOptions = new System.Windows.Forms.CheckedListBox();
         this.panelLastLine = new System.Windows.Forms.Panel();
         this.textBoxLastLine = new System.Windows.Forms.TextBox();
         this.panelFirstLine = new System.Windows.Forms.Panel();
         this.textBoxFirstLine = new System.Windows.Forms.TextBox();
         this.panelLeft = new System.Windows.Forms.Panel();
         this.panelIcon = new System.Windows.Forms.Panel();
         this.panelMain.SuspendLayout();
         this.panelRight.SuspendLayout();
         this.panelInfo.SuspendLayout();
         this.panelOptions.SuspendLayout();
         this.panelLastLine.SuspendLayout();
         this.panelFirstLine.SuspendLayout();
         this.panelLeft.SuspendLayout();
         this.SuspendLayout();
         // 
         // panelButtons
         // 
         this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
         this.panelButtons.Location = new System.Drawing.Point(0, 222);
         this.panelButtons.Margin = new System.Windows.Forms.Padding(2);
         this.panelButtons.Name = "panelButtons";
         this.panelButtons.Size = new System.Drawing.Size(430, 56);
         this.panelButtons.TabIndex = 0;
         // 
         // panelMain
         // 
         this.panelMain.Controls.Add(this.panelRight);
         this.panelMain.Controls.Add(this.panelLeft);
         this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
         this.panelMain.Location = new System.Drawing.Point(0, 0);
         this.panelMain.Margin = new System.Windows.Forms.Padding(2);
         this.panelMain.Name = "panelMain";
         this.panelMain.Padding = new System.Windows.Forms.Padding(6);
         this.panelMain.Size = new System.Drawing.Size(430, 222);
         this.panelMain.TabIndex = 1;
         // 
         // panelRight
         // 
         this.panelRight.Controls.Add(this.panelInfo);
         this.panelRight.Controls.Add(this.panelOptions);
         this.panelRight.Controls.Add(this.panelLastLine);
         this.panelRight.Controls.Add(this.panelFirstLine);
         this.panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
         this.panelRight.Location = new System.Drawing.Point(90, 6);
         this.panelRight.Margin = new System.Windows.Forms.Padding(2);
         this.panelRight.Name = "panelRight";
         this.panelRight.Padding = new System.Windows.Forms.Padding(12, 26, 24, 0);
         this.panelRight.Size = new System.Drawing.Size(334, 210);
         this.panelRight.TabIndex = 1;
         // 
         // panelInfo
         // 
         this.panelInfo.Controls.Add(this.listBoxInfo);
         this.panelInfo.Dock = System.Windows.Forms.DockStyle.Fill;
         this.panelInfo.Location = new System.Drawing.Point(12, 46);
         this.panelInfo.Margin = new System.Windows.Forms.Padding(2);
         this.panelInfo.Name = "panelInfo";
         this.panelInfo.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
         this.panelInfo.Size = new System.Drawing.Size(298, 81);
         this.panelInfo.TabIndex = 2;
         // 
         // listBoxInfo
         // 
         this.listBoxInfo.BackColor = System.Drawing.SystemColors.Control;
         this.listBoxInfo.Dock = System.Windows.Forms.DockStyle.Fill;
         this.listBoxInfo.FormattingEnabled = true;
         this.listBoxInfo.HorizontalScrollbar = true;
         this.listBoxInfo.Location = new System.Drawing.Point(0, 3);
         this.listBoxInfo.Margin = new System.Windows.Forms.Padding(2);
         this.listBoxInfo.Name = "listBoxInfo";
         this.listBoxInfo.ScrollAlwaysVisible = true;
         this.listBoxInfo.Size = new System.Drawing.Size(298, 75);
         this.listBoxInfo.TabIndex = 0;
         // 
         // panelOptions
         // 
         this.panelOptions.Controls.Add(this.checkedListBoxOptions);
         this.panelOptions.Dock = System.Windows.Forms.DockStyle.Bottom;
         this.panelOptions.Location = new System.Drawing.Point(12, 127);
         this.panelOptions.Name = "panelOptions";
         this.panelOptions.Padding = new System.Windows.Forms.Padding(8);
         this.panelOptions.Size = new System.Drawing.Size(298, 63);
         this.panelOptions.TabIndex = 3;
         // 
         // checkedListBoxOptions
         // 
         this.checkedListBoxOptions.BackColor = System.Drawing.SystemColors.Control;
         this.checkedListBoxOptions.CheckOnClick = true;
         this.checkedListBoxOptions.Dock = System.Windows.Forms.DockStyle.Fill;
         this.checkedListBoxOptions.FormattingEnabled = true;
         this.checkedListBoxOptions.Location = new System.Drawing.Point(8, 8);
         this.checkedListBoxOptions.Name = "checkedListBoxOptions";
         this.checkedListBoxOptions.ScrollAlwaysVisible = true;
         this.checkedListBoxOptions.Size = new System.Drawing.Size(282, 47);
         this.checkedListBoxOptions.TabIndex = 0;
         // 
         // panelLastLine
         // 
         this.panelLastLine.Controls.Add(this.textBoxLastLine);
         this.panelLastLine.Dock = System.Windows.Forms.DockStyle.Bottom;
         this.panelLastLine.Location = new System.Drawing.Point(12, 190);
         this.panelLastLine.Margin = new System.Windows.Forms.Padding(2);
         this.panelLastLine.Name = "panelLastLine";
         this.panelLastLine.Size = new System.Drawing.Size(298, 20);
         this.panelLastLine.TabIndex = 1;
         // 
         // textBoxLastLine
         // 
         this.textBoxLastLine.BackColor = System.Drawing.SystemColors.Control;
         this.textBoxLastLine.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.textBoxLastLine.Dock = System.Windows.Forms.DockStyle.Fill;
         this.textBoxLastLine.Location = new System.Drawing.Point(0, 0);
         this.textBoxLastLine.Margin = new System.Windows.Forms.Padding(2);
         this.textBoxLastLine.Multiline = true;
         this.textBoxLastLine.Name = "textBoxLastLine";
         this.textBoxLastLine.ReadOnly = true;
         this.textBoxLastLine.Size = new System.Drawing.Size(298, 20);
         this.textBoxLastLine.TabIndex = 1;
         this.textBoxLastLine.TabStop = false;
         // 
         // panelFirstLine
         // 
         this.panelFirstLine.Controls.Add(this.textBoxFirstLine);
         this.panelFirstLine.Dock = System.Windows.Forms.DockStyle.Top;
         this.panelFirstLine.Location = new System.Drawing.Point(12, 26);
         this.panelFirstLine.Margin = new System.Windows.Forms.Padding(2);
         this.panelFirstLine.Name = "panelFirstLine";
         this.panelFirstLine.Size = new System.Drawing.Size(298, 20);
         this.panelFirstLine.TabIndex = 0;
         // 
         // textBoxFirstLine
         // 
         this.textBoxFirstLine.BackColor = System.Drawing.SystemColors.Control;
         this.textBoxFirstLine.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.textBoxFirstLine.Dock = System.Windows.Forms.DockStyle.Fill;
         this.textBoxFirstLine.Location = new System.Drawing.Point(0, 0);
         this.textBoxFirstLine.Margin = new System.Windows.Forms.Padding(2);
         this.textBoxFirstLine.Multiline = true;
         this.textBoxFirstLine.Name = "textBoxFirstLine";
         this.textBoxFirstLine.ReadOnly = true;
         this.textBoxFirstLine.Size = new System.Drawing.Size(298, 20);
         this.textBoxFirstLine.TabIndex = 0;
         this.textBoxFirstLine.TabStop = false;
         // 
         // panelLeft
         // 
         this.panelLeft.Controls.Add(this.panelIcon);
         this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
         this.panelLeft.Location = new System.Drawing.Point(6, 6);
         this.panelLeft.Margin = new System.Windows.Forms.Padding(2);
         this.panelLeft.Name = "panelLeft";
         this.panelLeft.Padding = new System.Windows.Forms.Padding(24, 26, 0, 0);
         this.panelLeft.Size = new System.Drawing.Size(84, 210);
         this.panelLeft.TabIndex = 0;
         // 
         // panelIcon
         // 
         this.panelIcon.Dock = System.Windows.Forms.DockStyle.Top;
         this.panelIcon.Location = new System.Drawing.Point(24, 26);
         this.panelIcon.Margin = new System.Windows.Forms.Padding(2);
         this.panelIcon.Name = "panelIcon";
         this.panelIcon.Size = new System.Drawing.Size(60, 61);
         this.panelIcon.TabIndex = 0;
         this.panelIcon.Paint += new System.Windows.Forms.PaintEventHandler(this.panelIcon_Paint);
         // 
         // FormMyMessageBox
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(430, 278);
         this.Controls.Add(this.panelMain);
         this.Controls.Add(this.panelButtons);
         this.Margin = new System.Windows.Forms.Padding(2);
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "FormMyMessageBox";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.Text = "FormMyMessageBox";
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMyMessageBox_FormClosing);
         this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMyMessageBox_FormClosed);
         this.Load += new System.EventHandler(this.FormMyMessageBox_Load);
         this.Shown += new System.EventHandler(this.FormMyMessageBox_Shown);
         this.SizeChanged += new System.EventHandler(this.FormMyMessageBox_SizeChanged);
         this.panelMain.ResumeLayout(false);
         this.panelRight.ResumeLayout(false);
         this.panelInfo.ResumeLayout(false);
         this.panelOptions.ResumeLayout(false);
         this.panelLastLine.ResumeLayout(false);
         this.panelLastLine.PerformLayout();
         this.panelFirstLine.ResumeLayout(false);
         this.panelFirstLine.PerformLayout();
         this.panelLeft.ResumeLayout(false);
         this.ResumeLayout(false);

        }

        #endregion
    }
}
