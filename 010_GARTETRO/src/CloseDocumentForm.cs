using System;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Small notice shown while the document is closed. Shown modeless it stays until its owner
    /// hides it; shown with ShowDialog it closes itself as soon as it has been painted.
    /// </summary>
    public partial class CloseDocumentForm : Form
    {
        public CloseDocumentForm()
        {
            InitializeComponent();
        }

        private void CloseDocumentForm_VisibleChanged(object sender, EventArgs e)
        {
            // The notice is painted at once, because a modeless caller blocks the message loop
            // while the document closes.
            if (Visible)
            {
                Refresh();
            }
        }

        private void CloseDocumentForm_Shown(object sender, EventArgs e)
        {
            if (Modal)
            {
                // Closing is queued, so ShowDialog returns after the Shown handling is done.
                BeginInvoke(new MethodInvoker(delegate { DialogResult = DialogResult.OK; }));
            }
        }
    }
}
