using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Shows what the program's clipboard holds: the parameter name/value pairs of parameter data,
    /// or the text of any other text data.
    /// </summary>
    public partial class FormClipboard : Form
    {
        public FormClipboard()
        {
            InitializeComponent();
        }

        private void FormClipboard_Load(object sender, EventArgs e)
        {
            // Both views start empty so that each branch below only fills the view it shows.
            listViewParameters.Items.Clear();
            textBoxText.Text = "";

            Clipboard.Data data = Clipboard.GetData();
            // If GetData returns null, both casts yield null and the empty branch runs. Parameter
            // data is tested first, so it takes precedence.
            Clipboard.ParametersData parametersData = data as Clipboard.ParametersData;
            Clipboard.TextData textData = data as Clipboard.TextData;

            if (parametersData != null && parametersData.HasData())
            {
                List<KeyValuePair<string, string>> parameters = parametersData.Parameters;
                // Redrawing is suspended while rows are added and columns resized, then resumed
                // once at the end.
                listViewParameters.BeginUpdate();
                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    ListViewItem item = new ListViewItem(parameter.Key);
                    // A null value is shown as an empty cell.
                    item.SubItems.Add(parameter.Value ?? "");
                    listViewParameters.Items.Add(item);
                }
                // This replaces the designer widths with widths fitted to the loaded rows.
                listViewParameters.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                listViewParameters.EndUpdate();
                labelInfo.Text = string.Format("The clipboard holds {0} parameter(s).", parameters.Count);
                textBoxText.Visible = false;
                listViewParameters.Visible = true;
            }
            else if (textData != null && textData.HasData())
            {
                textBoxText.Text = textData.Text;
                labelInfo.Text = "The clipboard holds text.";
                listViewParameters.Visible = false;
                textBoxText.Visible = true;
            }
            else
            {
                labelInfo.Text = "The clipboard is empty.";
                // The empty state shows the list view, which was cleared above, rather than the
                // text box.
                listViewParameters.Visible = true;
                textBoxText.Visible = false;
            }
        }
    }
}
