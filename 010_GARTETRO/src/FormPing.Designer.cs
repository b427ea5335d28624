namespace GARTETRO
{
    partial class FormPing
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
            this.components = new System.ComponentModel.Container();
            this.listBoxReplies = new System.Windows.Forms.ListBox();
            this.labelStatistics = new System.Windows.Forms.Label();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.buttonStartStop = new System.Windows.Forms.Button();
            this.buttonClear = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBoxReplies
            // 
            this.listBoxReplies.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxReplies.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8.25F);
            this.listBoxReplies.FormattingEnabled = true;
            this.listBoxReplies.HorizontalScrollbar = true;
            this.listBoxReplies.IntegralHeight = false;
            this.listBoxReplies.Location = new System.Drawing.Point(8, 8);
            this.listBoxReplies.Name = "listBoxReplies";
            this.listBoxReplies.Size = new System.Drawing.Size(528, 262);
            this.listBoxReplies.TabIndex = 0;
            // 
            // labelStatistics
            // 
            this.labelStatistics.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelStatistics.Location = new System.Drawing.Point(8, 270);
            this.labelStatistics.Name = "labelStatistics";
            this.labelStatistics.Size = new System.Drawing.Size(528, 24);
            this.labelStatistics.TabIndex = 1;
            this.labelStatistics.Text = "Sent 0, received 0, lost 0 (0% loss)";
            this.labelStatistics.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.buttonStartStop);
            this.panelBottom.Controls.Add(this.buttonClear);
            this.panelBottom.Controls.Add(this.closeButton);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(8, 294);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(528, 36);
            this.panelBottom.TabIndex = 2;
            // 
            // buttonStartStop
            // 
            this.buttonStartStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonStartStop.Location = new System.Drawing.Point(0, 8);
            this.buttonStartStop.Name = "buttonStartStop";
            this.buttonStartStop.Size = new System.Drawing.Size(75, 23);
            this.buttonStartStop.TabIndex = 0;
            this.buttonStartStop.Text = "Stop";
            this.buttonStartStop.UseVisualStyleBackColor = true;
            this.buttonStartStop.Click += new System.EventHandler(this.buttonStartStop_Click);
            // 
            // buttonClear
            // 
            this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonClear.Location = new System.Drawing.Point(81, 8);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(75, 23);
            this.buttonClear.TabIndex = 1;
            this.buttonClear.Text = "Clear";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.Location = new System.Drawing.Point(453, 8);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 2;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // timer
            // 
            this.timer.Interval = 100;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // FormPing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(544, 338);
            this.Controls.Add(this.listBoxReplies);
            this.Controls.Add(this.labelStatistics);
            this.Controls.Add(this.panelBottom);
            this.Name = "FormPing";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ping";
            this.Load += new System.EventHandler(this.FormPing_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormPing_FormClosed);
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListBox listBoxReplies;
        private System.Windows.Forms.Label labelStatistics;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Button buttonStartStop;
        private System.Windows.Forms.Button buttonClear;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Timer timer;
    }
}
