namespace GARTETRO
{
    partial class FormEvents
    {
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormEvents));
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panelControls = new System.Windows.Forms.Panel();
            this.textBoxControlsTitle = new System.Windows.Forms.TextBox();
            this.tabControlEvents = new System.Windows.Forms.TabControl();
            this.tabPageEvents = new System.Windows.Forms.TabPage();
            this.listBoxEvents = new System.Windows.Forms.ListBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.buttonClearEvents = new System.Windows.Forms.Button();
            this.buttonSaveEvents = new System.Windows.Forms.Button();
            this.tabPageRaw = new System.Windows.Forms.TabPage();
            this.listBoxRawOutput = new System.Windows.Forms.ListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonClearRawOutput = new System.Windows.Forms.Button();
            this.buttonSaveRawOutput = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panelControls.SuspendLayout();
            this.tabControlEvents.SuspendLayout();
            this.tabPageEvents.SuspendLayout();
            this.panel4.SuspendLayout();
            this.tabPageRaw.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(884, 581);
            this.panel2.TabIndex = 2;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.splitContainer1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Margin = new System.Windows.Forms.Padding(4);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.panel3.Size = new System.Drawing.Size(884, 581);
            this.panel3.TabIndex = 1;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(11, 10);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panelControls);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControlEvents);
            this.splitContainer1.Size = new System.Drawing.Size(862, 561);
            this.splitContainer1.SplitterDistance = 286;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 0;
            // 
            // panelControls
            // 
            this.panelControls.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.panelControls.Controls.Add(this.textBoxControlsTitle);
            this.panelControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControls.Location = new System.Drawing.Point(0, 0);
            this.panelControls.Margin = new System.Windows.Forms.Padding(4);
            this.panelControls.Name = "panelControls";
            this.panelControls.Padding = new System.Windows.Forms.Padding(5);
            this.panelControls.Size = new System.Drawing.Size(286, 30);
            this.panelControls.TabIndex = 5;
            // 
            // textBoxControlsTitle
            // 
            this.textBoxControlsTitle.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.textBoxControlsTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxControlsTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxControlsTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxControlsTitle.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.textBoxControlsTitle.Location = new System.Drawing.Point(5, 5);
            this.textBoxControlsTitle.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxControlsTitle.Multiline = true;
            this.textBoxControlsTitle.Name = "textBoxControlsTitle";
            this.textBoxControlsTitle.ReadOnly = true;
            this.textBoxControlsTitle.Size = new System.Drawing.Size(276, 20);
            this.textBoxControlsTitle.TabIndex = 0;
            this.textBoxControlsTitle.TabStop = false;
            this.textBoxControlsTitle.Text = "Controls";
            // 
            // tabControlEvents
            // 
            this.tabControlEvents.Controls.Add(this.tabPageEvents);
            this.tabControlEvents.Controls.Add(this.tabPageRaw);
            this.tabControlEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlEvents.Location = new System.Drawing.Point(0, 0);
            this.tabControlEvents.Margin = new System.Windows.Forms.Padding(4);
            this.tabControlEvents.Name = "tabControlEvents";
            this.tabControlEvents.SelectedIndex = 0;
            this.tabControlEvents.Size = new System.Drawing.Size(571, 561);
            this.tabControlEvents.TabIndex = 0;
            // 
            // tabPageEvents
            // 
            this.tabPageEvents.Controls.Add(this.listBoxEvents);
            this.tabPageEvents.Controls.Add(this.panel4);
            this.tabPageEvents.Location = new System.Drawing.Point(4, 25);
            this.tabPageEvents.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageEvents.Name = "tabPageEvents";
            this.tabPageEvents.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageEvents.Size = new System.Drawing.Size(563, 532);
            this.tabPageEvents.TabIndex = 0;
            this.tabPageEvents.Text = "Events";
            this.tabPageEvents.UseVisualStyleBackColor = true;
            // 
            // listBoxEvents
            // 
            this.listBoxEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxEvents.FormattingEnabled = true;
            this.listBoxEvents.ItemHeight = 16;
            this.listBoxEvents.Location = new System.Drawing.Point(4, 4);
            this.listBoxEvents.Margin = new System.Windows.Forms.Padding(4);
            this.listBoxEvents.Name = "listBoxEvents";
            this.listBoxEvents.Size = new System.Drawing.Size(555, 477);
            this.listBoxEvents.TabIndex = 4;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.buttonClearEvents);
            this.panel4.Controls.Add(this.buttonSaveEvents);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel4.Location = new System.Drawing.Point(4, 481);
            this.panel4.Margin = new System.Windows.Forms.Padding(4);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(555, 47);
            this.panel4.TabIndex = 3;
            // 
            // buttonClearEvents
            // 
            this.buttonClearEvents.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClearEvents.Location = new System.Drawing.Point(439, 9);
            this.buttonClearEvents.Margin = new System.Windows.Forms.Padding(4);
            this.buttonClearEvents.Name = "buttonClearEvents";
            this.buttonClearEvents.Size = new System.Drawing.Size(100, 28);
            this.buttonClearEvents.TabIndex = 1;
            this.buttonClearEvents.Text = "Clear";
            this.buttonClearEvents.UseVisualStyleBackColor = true;
            this.buttonClearEvents.Click += new System.EventHandler(this.buttonClearEvents_Click);
            // 
            // buttonSaveEvents
            // 
            this.buttonSaveEvents.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSaveEvents.Location = new System.Drawing.Point(330, 9);
            this.buttonSaveEvents.Margin = new System.Windows.Forms.Padding(4);
            this.buttonSaveEvents.Name = "buttonSaveEvents";
            this.buttonSaveEvents.Size = new System.Drawing.Size(100, 28);
            this.buttonSaveEvents.TabIndex = 0;
            this.buttonSaveEvents.Text = "Save...";
            this.buttonSaveEvents.UseVisualStyleBackColor = true;
            this.buttonSaveEvents.Click += new System.EventHandler(this.buttonSaveEvents_Click);
            // 
            // tabPageRaw
            // 
            this.tabPageRaw.Controls.Add(this.listBoxRawOutput);
            this.tabPageRaw.Controls.Add(this.panel1);
            this.tabPageRaw.Location = new System.Drawing.Point(4, 25);
            this.tabPageRaw.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageRaw.Name = "tabPageRaw";
            this.tabPageRaw.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageRaw.Size = new System.Drawing.Size(563, 532);
            this.tabPageRaw.TabIndex = 1;
            this.tabPageRaw.Text = "Raw";
            this.tabPageRaw.UseVisualStyleBackColor = true;
            // 
            // listBoxRawOutput
            // 
            this.listBoxRawOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxRawOutput.FormattingEnabled = true;
            this.listBoxRawOutput.ItemHeight = 16;
            this.listBoxRawOutput.Location = new System.Drawing.Point(4, 4);
            this.listBoxRawOutput.Margin = new System.Windows.Forms.Padding(4);
            this.listBoxRawOutput.Name = "listBoxRawOutput";
            this.listBoxRawOutput.Size = new System.Drawing.Size(555, 477);
            this.listBoxRawOutput.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonClearRawOutput);
            this.panel1.Controls.Add(this.buttonSaveRawOutput);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(4, 481);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(555, 47);
            this.panel1.TabIndex = 2;
            // 
            // buttonClearRawOutput
            // 
            this.buttonClearRawOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClearRawOutput.Location = new System.Drawing.Point(439, 9);
            this.buttonClearRawOutput.Margin = new System.Windows.Forms.Padding(4);
            this.buttonClearRawOutput.Name = "buttonClearRawOutput";
            this.buttonClearRawOutput.Size = new System.Drawing.Size(100, 28);
            this.buttonClearRawOutput.TabIndex = 1;
            this.buttonClearRawOutput.Text = "Clear";
            this.buttonClearRawOutput.UseVisualStyleBackColor = true;
            this.buttonClearRawOutput.Click += new System.EventHandler(this.buttonClearRawOutput_Click);
            // 
            // buttonSaveRawOutput
            // 
            this.buttonSaveRawOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSaveRawOutput.Location = new System.Drawing.Point(330, 9);
            this.buttonSaveRawOutput.Margin = new System.Windows.Forms.Padding(4);
            this.buttonSaveRawOutput.Name = "buttonSaveRawOutput";
            this.buttonSaveRawOutput.Size = new System.Drawing.Size(100, 28);
            this.buttonSaveRawOutput.TabIndex = 0;
            this.buttonSaveRawOutput.Text = "Save...";
            this.buttonSaveRawOutput.UseVisualStyleBackColor = true;
            this.buttonSaveRawOutput.Click += new System.EventHandler(this.buttonSaveRawOutput_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // FormEvents
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 581);
            this.Controls.Add(this.panel2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FormEvents";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FormEvents";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormEvents_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormEvents_FormClosed);
            this.Load += new System.EventHandler(this.FormEvents_Load);
            this.Shown += new System.EventHandler(this.FormEvents_Shown);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panelControls.ResumeLayout(false);
            this.panelControls.PerformLayout();
            this.tabControlEvents.ResumeLayout(false);
            this.tabPageEvents.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.tabPageRaw.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel panelControls;
        private System.Windows.Forms.TextBox textBoxControlsTitle;
        private System.Windows.Forms.TabControl tabControlEvents;
        private System.Windows.Forms.TabPage tabPageEvents;
        private System.Windows.Forms.TabPage tabPageRaw;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ListBox listBoxRawOutput;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonClearRawOutput;
        private System.Windows.Forms.Button buttonSaveRawOutput;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Button buttonClearEvents;
        private System.Windows.Forms.Button buttonSaveEvents;
        private System.Windows.Forms.ListBox listBoxEvents;
    }
}
