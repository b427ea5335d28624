using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FunctionDescription = Scripting.FunctionDescription;

namespace GARTETRO
{
    /// <summary>
    /// Reference of the functions a script can call: the engine's own functions and the
    /// program's, as a list of names with the description of the selected one. All descriptions
    /// can be saved to a text file.
    /// </summary>
    public partial class FormFunctionDescriptions : Form
    {
        private SortedDictionary<string, FunctionDescription> _functionDescriptions = new SortedDictionary<string, FunctionDescription>(StringComparer.OrdinalIgnoreCase);

        public FormFunctionDescriptions()
        {
            InitializeComponent();
        }

        private void FormFunctionDescriptions_Load(object sender, EventArgs e)
        {
            _functionDescriptions.Clear();
            try
            {
                // A script container holds the program's functions and reaches the engine's own
                // through its parent, just as a running script does.
                Container container = new Container();
                foreach (KeyValuePair<string, FunctionDescription> kv in container.GetFunctionDescriptions())
                {
                    _functionDescriptions[kv.Key] = kv.Value;
                }
            }
            catch (Exception ex)
            {
                Obnenex.SystemLog.Error(string.Format("FormFunctionDescriptions: failed to get the function descriptions: {0}", ex.Message), false);
                textBoxDescription.Text = string.Format("Failed to get the function descriptions: {0}", ex.Message);
            }

            listBoxFunctions.BeginUpdate();
            listBoxFunctions.Items.Clear();
            foreach (string name in _functionDescriptions.Keys)
            {
                listBoxFunctions.Items.Add(name);
            }
            listBoxFunctions.EndUpdate();

            this.Text = string.Format("Script functions reference ({0} functions)", _functionDescriptions.Count);
            if (listBoxFunctions.Items.Count > 0)
            {
                listBoxFunctions.SelectedIndex = 0;
            }
            buttonSave.Enabled = _functionDescriptions.Count > 0;
        }

        private void listBoxFunctions_SelectedIndexChanged(object sender, EventArgs e)
        {
            FunctionDescription description;
            string name = listBoxFunctions.SelectedItem as string;
            if (name != null && _functionDescriptions.TryGetValue(name, out description))
            {
                textBoxDescription.Text = GetText(description, FunctionDescription.StringType.CStyle);
            }
            else
            {
                textBoxDescription.Text = "";
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "Save script functions reference";
                dialog.FileName = "Script functions.txt";
                dialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                dialog.OverwritePrompt = true;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                StringBuilder sb = new StringBuilder();
                foreach (FunctionDescription description in _functionDescriptions.Values)
                {
                    sb.Append(GetText(description, FunctionDescription.StringType.DocStyle));
                    sb.AppendLine();
                }
                try
                {
                    File.WriteAllText(dialog.FileName, sb.ToString());
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("Failed to write file {0}: {1}", dialog.FileName, ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// A description that fails to format is shown as the error, so one bad entry does not
        /// spoil the whole list.
        /// </summary>
        private static string GetText(FunctionDescription description, FunctionDescription.StringType type)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                description.AppendString(sb, type);
            }
            catch (Exception ex)
            {
                sb.AppendLine(string.Format("(no description: {0})", ex.Message));
            }
            // The descriptions use single line feeds in places; the text box needs CR LF.
            return sb.ToString().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }
    }
}
