namespace GARTETRO
{
    partial class CloseDocumentForm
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
            this.labelClosing = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelClosing
            // 
            this.labelClosing.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelClosing.Location = new System.Drawing.Point(0, 0);
            this.labelClosing.Name = "labelClosing";
            this.labelClosing.Size = new System.Drawing.Size(300, 80);
            this.labelClosing.TabIndex = 0;
            this.labelClosing.Text = "Closing document, please wait...";
            this.labelClosing.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CloseDocumentForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 80);
            this.ControlBox = false;
            this.Controls.Add(this.labelClosing);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CloseDocumentForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Close document";
            this.Shown += new System.EventHandler(this.CloseDocumentForm_Shown);
            this.VisibleChanged += new System.EventHandler(this.CloseDocumentForm_VisibleChanged);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelClosing;
    }
}
