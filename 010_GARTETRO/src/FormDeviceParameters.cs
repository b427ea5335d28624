/*
 * Loads a device's parameters into a tree of Variables and shows them two ways: a "Grouped" tab
 * with a group tree and the leaf values of the selected group, and a "List" tab with every valued
 * leaf under its full dotted path. Fetching goes through task objects run by a TaskWorker inside a
 * FormWorker opened with ShowDialog, so the form waits until the fetch is over and then rebuilds
 * its views from the shared _parameters tree. The nested ConnectedDeviceView is registered with
 * the main form's view manager on Load, which lets that manager request a full refresh, and it is
 * unregistered on close. Edit, logging, copy and search actions all work on the Variable kept in
 * the Tag of each tree node or list item.
 */
using Obnenex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GARTETRO.Properties;

namespace GARTETRO
{
    public class FormDeviceParameters : Form
    {
        /// <summary>
        /// Fetches only the parameters named in _parameterNames, which RefreshGroupParameters fills
        /// with a single "group.*" pattern. Each returned Variable is added into the existing
        /// shared tree by its dotted path, so branches that were not fetched stay in place.
        /// </summary>
        private class UpdateParametersTask : Task
        {
            private Device _device;
            private Variables _parameters;
            private List<string> _parameterNames;

            public UpdateParametersTask(Device device, Variables parameters, List<string> parameterNames)
            {
                _device = device;
                _parameters = parameters;
                _parameterNames = parameterNames;
            }

            public override void Run()
            {
                try
                {
                    // retrieve device parameters
                    List<Variable> parameters = _device.UpdateParameters(_parameterNames, true);
                    // The returned list is iterated without a null check, so a null result throws
                    // here and ends up in the catch below, where it is only logged.
                    foreach (Variable parameter in parameters)
                    {
                        // assign value to parameter variable
                        _parameters.Root.AddChildByPath(parameter.GetPath('.'), parameter.Value, new Variable.Factory(), parameter.GetDefinition(), '.');
                    }
                }
                catch (Exception ex)
                {
                    // The failure is logged and not rethrown, so the form still rebuilds its views
                    // from whatever was added before the exception.
                    SystemLog.Error(string.Format("UpdateParametersTask( {0} ).Run: Exception: {1}", _device, ex.Message), false);
                }

                // Placed after the try/catch so it is reached whether or not the fetch threw.
                base.Run();
            }
        }

        /// <summary>
        /// Fetches the whole parameter set into the given Variables. RefreshAllParameters always
        /// passes a freshly created tree, so the result replaces what the form showed before.
        /// </summary>
        public class UpdateAllParametersTask : Task
        {
            private Device _device;
            private Variables _parameters;

            public UpdateAllParametersTask(Device device, Variables parameters)
            {
                _device = device;
                _parameters = parameters;
            }

            public override void Run()
            {
                try
                {
                    // retrieve device parameters
                    List<Variable> parameters = _device.UpdateAllParameters(true);
                    // A null list adds nothing, which leaves only the empty root and makes both
                    // views come out empty.
                    if (parameters != null)
                    {
                        foreach (Variable parameter in parameters)
                        {
                            // assign value to parameter variable
                            _parameters.Root.AddChildByPath(parameter.GetPath('.'), parameter.Value, new Variable.Factory(), parameter.GetDefinition(), '.');
                        }
                    }
                }
                catch (Exception ex)
                {
                    SystemLog.Error(string.Format("UpdateAllParametersTask( {0} ).Run: Exception: {1}", _device, ex.Message), false);
                }

                base.Run();
            }
        }

        /// <summary>
        /// Shares its name with GARTETRO.ConnectedDeviceView, so inside this form the name refers
        /// to this subclass. It ties the form to its device, and its Update override turns a
        /// view-manager update into a full refresh of this window.
        /// </summary>
        public class ConnectedDeviceView : GARTETRO.ConnectedDeviceView
        {
            /// <summary>Constructor.</summary>
            public ConnectedDeviceView(Form form, Device device) : base(form, device)
            {
            }

            /// <summary>Update the parameters.</summary>
            public override void Update()
            {
                // The type test makes Update do nothing when the view's Form is some other form
                // type.
                if (Form is FormDeviceParameters deviceParametersform)
                    deviceParametersform.RefreshAllParameters();
            }
        }

        /// <summary>
        /// _view is created before InitializeComponent, and the Device property reads through
        /// _view, so the device is available from the Load handler onward.
        /// </summary>
        public FormDeviceParameters(Device device)
        {
            _view = new ConnectedDeviceView(this, device);
            
            InitializeComponent();
        }

        /// <summary>
        /// Holds the device this window shows. It is registered with the view manager in Load and
        /// unregistered in FormClosed.
        /// </summary>
        private ConnectedDeviceView _view;

        private Device Device { get { return _view.Device; } }

        /// <summary>
        /// The parameter tree that both views and the group refresh task read. Each full refresh
        /// replaces it with a new instance, and FormClosed disposes it and sets it to null. It
        /// stays null until the first RefreshAllParameters call from Shown.
        /// </summary>
        private Variables _parameters;

        private void FormDeviceParameters_Load(object sender, EventArgs e)
        {
            // A failed registration is swallowed so the window still opens, but then the view
            // manager will not trigger refreshes for it.
            try
            {
                Program.MainForm.ViewManager.RegisterView(_view);
            }
            catch (Exception)
            {
            }

            string currentDriverName = Device.CurrentDriverName;
            // With a driver name "X", extra is "X parameters" and the title becomes "Device <name
            // and address> X parameters". With a null or empty driver name, it is just
            // "Parameters".
            string extra = !string.IsNullOrEmpty(currentDriverName) ? string.Format("{0} parameters", currentDriverName) : "Parameters";
            
            Text = string.Format("Device {0} {1}", Device.GetNameAndIPAddress(), extra);

            // Both tab headers get the same caption, which replaces the designer texts "Groups"
            // and "ListParameters".
            textBoxGroupsTitle.Text = extra;
            textBoxListParameters.Text = extra;
        }

        private void FormDeviceParameters_Shown(object sender, EventArgs e)
        {
            // Runs on Shown rather than Load, so the window is already visible when the modal
            // worker dialog of the first refresh appears.
            UpdateBackgroundColor();

            RefreshAllParameters();
        }

        private void FormDeviceParameters_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Disposes the tree, drops the reference and unregisters the view. Each step has its own
        /// try, so a failure in one does not skip the others.
        /// </summary>
        private void FormDeviceParameters_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                _parameters.Dispose();
            }
            catch (Exception)
            {
            }

            _parameters = null;

            try
            {
                Program.MainForm.ViewManager.UnregisterView(_view);
            }
            catch (Exception)
            {
            }
        }

        private void FormDeviceParameters_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in InitializeComponent, so F5 reaches this handler even when a
            // child control has focus. Plain F5 refreshes only the selected group and Shift+F5
            // refreshes everything. Any combination with Control or Alt is ignored.
            if (!e.Shift && !e.Control && !e.Alt && e.KeyCode == Keys.F5)
            {
                RefreshGroupParameters();
            }
            else if (e.Shift && !e.Control && !e.Alt && e.KeyCode == Keys.F5)
            {
                RefreshAllParameters();
            }
        }

        private void treeViewGroups_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowSelectedGroupItems();
        }

        private void listViewParameters_DoubleClick(object sender, EventArgs e)
        {
            EditSelectedParameter();
        }

        private void listViewListParameters_DoubleClick(object sender, EventArgs e)
        {
            EditSelectedListParameter();
        }

        private void listViewParameters_KeyDown(object sender, KeyEventArgs e)
        {
            // Plain Enter edits the selected row, matching double-click. Enter with any modifier
            // does nothing.
            if (!e.Shift && !e.Control && !e.Alt && e.KeyCode == Keys.Enter)
            {
                EditSelectedParameter();
            }
        }

        private void listViewListParameters_KeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Shift && !e.Control && !e.Alt && e.KeyCode == Keys.Enter)
            {
                EditSelectedListParameter();
            }
        }

        private void contextMenuStripTreeViewGroups_Opening(object sender, CancelEventArgs e)
        {
            // Each Opening handler enables only the items that apply, and it cancels the menu when
            // none of them is enabled, so an empty menu never appears.
            e.Cancel = !UpdateGroupsTreeViewContextMenu();
        }

        private void contextMenuStripListViewParameters_Opening(object sender, CancelEventArgs e)
        {
            e.Cancel = !UpdateGroupListViewContextMenu();
        }

        private void contextMenuStripListViewListParameters_Opening(object sender, CancelEventArgs e)
        {
            e.Cancel = !UpdateListListViewContextMenu();
        }

        private void editParameterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditSelectedParameter();
        }

        private void addParameterToLoggingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddSelectedParameterToLogging();
        }

        private void toolStripMenuItemCopyTreeNodeParameters_Click(object sender, EventArgs e)
        {
            CopyTreeNodeParameters();
        }

        private void toolStripMenuItemCopySelectedListViewParameters_Click(object sender, EventArgs e)
        {
            CopySelectedParameters();
        }

        private void toolStripMenuItemEditListParameter_Click(object sender, EventArgs e)
        {
            EditSelectedListParameter();
        }

        private void toolStripMenuItemAddListParameterToLogging_Click(object sender, EventArgs e)
        {
            AddSelectedListParameterToLogging();
        }

        private void toolStripMenuItemCopySelectedListParameters_Click(object sender, EventArgs e)
        {
            CopySelectedListParameters();
        }

        /// <summary>
        /// Order matters here: the new tree must exist before the task is created with it, and both
        /// views are rebuilt only after the modal worker dialog has returned.
        /// </summary>
        private void RefreshAllParameters()
        {
            // re-create parameters
            _parameters = new Variables();
            // The root is only a container; RefreshTreeViewGroups turns its children into the
            // top-level nodes, and the flat list is walked starting from it.
            _parameters.Root = new Variable(null, (Value)null, null);

            // update device parameters
            UpdateAllParametersTask task = new UpdateAllParametersTask(Device, _parameters);

            FormWorker worker = new FormWorker(new TaskWorker(task) { Name = "Refresh all parameters" });
            // ShowDialog blocks until the worker dialog closes, which is what makes the rebuild
            // below see the finished fetch.
            worker.ShowDialog();

            try
            {
                // Disposal errors of the worker and of the task are ignored, so the views are
                // still rebuilt.
                worker.Dispose();
            }
            catch (Exception)
            {
            }
            worker = null;

            try
            {
                task.Dispose();
            }
            catch (Exception)
            {
            }
            task = null;

            RefreshTreeViewGroups();

            RefreshListViewListParameters();
        }

        /// <summary>
        /// Every child of the root becomes a top-level node, even a leaf. Below that level
        /// AddChildNodes adds only variables that have children, so deeper leaves appear only in
        /// the right-hand list. BeginUpdate/EndUpdate bracket the rebuild so the tree is repainted
        /// once.
        /// </summary>
        private void RefreshTreeViewGroups()
        {
            treeViewGroups.BeginUpdate();
            treeViewGroups.Nodes.Clear();
            if (_parameters.Root.HasChildren())
            {
                foreach (Variable variable in _parameters.Root.Children)
                {
                    TreeNode node = new TreeNode(variable.Name) { Tag = variable };
                    treeViewGroups.Nodes.Add(node);
                    if (variable.HasChildren())
                    {
                        AddChildNodes(node, variable.Children);
                    }
                }
            }

            ConditionallyExpandTreeViewGroups(treeViewGroups.Nodes, 0);

            treeViewGroups.EndUpdate();

            // Rebuilds the right-hand pane so it matches whatever node is selected after the tree
            // was cleared and refilled.
            ShowSelectedGroupItems();
        }

        /// <summary>
        /// level is incremented on entry, so the first call with 0 treats the top nodes as level 1.
        /// A collection is expanded only if it holds at most 2 nodes, and only for levels 1 to 3.
        /// For example, one top group containing 2 subgroups expands both levels. If those
        /// subgroups each hold 5 groups instead, the 5 are not expanded.
        /// </summary>
        private void ConditionallyExpandTreeViewGroups(TreeNodeCollection nodes, int level)
        {
            level++;
            if (level <= 3)
            {
                if (nodes.Count <= 2)
                {
                    foreach (TreeNode node in nodes)
                    {
                        node.Expand();

                        ConditionallyExpandTreeViewGroups(node.Nodes, level);
                    }
                }
            }
        }

        /// <summary>
        /// Adds tree nodes only for children that have children themselves, recursing down the
        /// tree. Leaf children are skipped here because ShowSelectedGroupItems lists them.
        /// </summary>
        private void AddChildNodes(TreeNode parentNode, List<Variable> children)
        {
            foreach (Variable variable in children)
            {
                if (variable.HasChildren())
                {
                    TreeNode node = new TreeNode(variable.Name) { Tag = variable };
                    parentNode.Nodes.Add(node);
                    AddChildNodes(node, variable.Children);
                }
            }
        }

        /// <summary>
        /// Lists only the direct leaf children of the selected group, with their name and value
        /// text. Nested groups and deeper leaves are left out. When there is no selection, or the
        /// Tag is not a Variable, the list is simply left empty.
        /// </summary>
        private void ShowSelectedGroupItems()
        {
            listViewParameters.BeginUpdate();
            listViewParameters.Items.Clear();
            if (treeViewGroups.SelectedNode != null)
            {
                if (treeViewGroups.SelectedNode.Tag is Variable node)
                {
                    if (node.HasChildren())
                    {
                        foreach (Variable variable in node.Children)
                        {
                            if (!variable.HasChildren())
                            {
                                ListViewItem item = new ListViewItem(variable.Name);
                                item.SubItems.Add(variable.Value.CastToString().ToString());
                                item.Tag = variable;
                                listViewParameters.Items.Add(item);
                            }
                        }
                    }
                }
            }

            listViewParameters.EndUpdate();
        }

        private void RefreshListViewListParameters()
        {
            listViewListParameters.BeginUpdate();
            listViewListParameters.Items.Clear();
            AddListViewListParameters(_parameters.Root);
            listViewListParameters.EndUpdate();
        }

        /// <summary>
        /// Depth-first walk. A node with children is never listed itself, only its descendants. A
        /// leaf is listed under its GetPath('.') key only if HasValue is true, so leaves without a
        /// value are skipped. A null node is ignored.
        /// </summary>
        private void AddListViewListParameters(Variable node)
        {
            if (node != null)
            {
                if (node.HasChildren())
                {
                    foreach (Variable variable in node.Children)
                    {
                        AddListViewListParameters(variable);
                    }
                }
                else if (node.HasValue())
                {
                    ListViewItem item = new ListViewItem(node.GetPath('.'));
                    item.SubItems.Add(node.Value.CastToString().ToString());
                    item.Tag = node;
                    listViewListParameters.Items.Add(item);
                }
            }
        }

        private void EditSelectedParameter()
        {
            // Acts only when exactly one row is selected. A Tag that is not a Variable becomes
            // null, which EditParameter ignores.
            if (listViewParameters.SelectedItems.Count != 1)
                return;

            EditParameter(listViewParameters.SelectedItems[0].Tag as Variable);
        }
        private void EditSelectedListParameter()
        {
            if (listViewListParameters.SelectedItems.Count != 1)
                return;

            EditParameter(listViewListParameters.SelectedItems[0].Tag as Variable);
        }
        private void AddSelectedParameterToLogging()
        {
            if (listViewParameters.SelectedItems.Count != 1)
                return;

            AddParameterToLogging(listViewParameters.SelectedItems[0].Tag as Variable);
        }

        private void AddSelectedListParameterToLogging()
        {
            if (listViewListParameters.SelectedItems.Count != 1)
                return;

            AddParameterToLogging(listViewListParameters.SelectedItems[0].Tag as Variable);
        }

        /// <summary>
        /// When the editor returns false nothing is refreshed. On success only the grouped
        /// right-hand list is rebuilt, so the "List" tab keeps its old value text until the next
        /// full refresh.
        /// </summary>
        private void EditParameter(Variable parameter)
        {
            if (parameter == null)
                return;

            if (!ValueEditor.EditDeviceParameter(Device, parameter))
                return;
            
            ShowSelectedGroupItems();
        }

        private void AddParameterToLogging(Variable parameter)
        {
            if (parameter == null)
                return;

            // The logging view is shown only when the parameter was actually added.
            if (!Program.MainForm.AddDeviceParameterToLogging(Device, parameter))
                return;

            Program.MainForm.ShowLogging();
        }

        private void CopyTreeNodeParameters()
        {
            TreeNode node = treeViewGroups.SelectedNode;
            if (node != null)
            {
                if (node.Tag is Variable variable)
                {
                    List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                    // The selected group's Variable adds its own entries to the list using '.' as
                    // path separator. If the node has no Variable tag, nothing is copied and no
                    // message appears.
                    variable.AddToList(parameters, true, '.');

                    CopyParameters(parameters);
                }
            }
        }

        private void CopySelectedParameters()
        {
            ListView.SelectedListViewItemCollection items = listViewParameters.SelectedItems;
            if (items != null)
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                // All selected rows are gathered into one list, so a multi-selection is copied in
                // a single clipboard operation.
                foreach (ListViewItem item in items)
                {
                    if (item.Tag is Variable variable)
                    {
                        variable.AddToList(parameters, true, '.');
                    }
                }

                CopyParameters(parameters);
            }
        }

        private void CopySelectedListParameters()
        {
            ListView.SelectedListViewItemCollection items = listViewListParameters.SelectedItems;
            if (items != null)
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                foreach (ListViewItem item in items)
                {
                    if (item.Tag is Variable variable)
                    {
                        variable.AddToList(parameters, true, '.');
                    }
                }

                CopyParameters(parameters);
            }
        }

        /// <summary>
        /// A non-empty list is put on the clipboard as ParametersData. An empty list clears the
        /// clipboard instead. Either way a message box reports the result, for example "Copied 1
        /// parameter" for one entry and "Copied 3 parameters" for three.
        /// </summary>
        public static void CopyParameters(List<KeyValuePair<string, string>> parameters)
        {
            string message;

            if (parameters.Count > 0)
            {
                Clipboard.SetData(new Clipboard.ParametersData(parameters));

                message = string.Format("Copied {0} parameter{1} to the clipboard.", parameters.Count, parameters.Count == 1 ? "" : "s");
            }
            else
            {
                Clipboard.ClearData();

                message = string.Format("Cleared the clipboard.");
            }

            string caption = "Copy parameters";
            MessageBoxButtons buttons = MessageBoxButtons.OK;
            MessageBoxIcon icon = MessageBoxIcon.Asterisk;

            MessageBox.Show(message, caption, buttons, icon);
        }

        /// <summary>
        /// For a selected node with path "net.ip", the pattern becomes "net.ip.*". If the Tag is
        /// not a Variable, the task still runs, but with an empty name list. Afterwards only the
        /// right-hand list is rebuilt; the tree and the "List" tab are not, so newly returned
        /// groups show up there only after a full refresh.
        /// </summary>
        private void RefreshGroupParameters()
        {
            if (treeViewGroups.SelectedNode != null)
            {
                List<string> groupParameterNames = new List<string>();
                if (treeViewGroups.SelectedNode.Tag is Variable variable)
                {
                    groupParameterNames.Add(variable.GetPath('.') + ".*");
                }

                // update device parameters
                UpdateParametersTask task = new UpdateParametersTask(Device, _parameters, groupParameterNames);

                FormWorker worker = new FormWorker(new TaskWorker(task) { Name = "Refresh group parameters" });
                worker.ShowDialog();

                try
                {
                    worker.Dispose();
                }
                catch (Exception)
                {
                }
                worker = null;

                try
                {
                    task.Dispose();
                }
                catch (Exception)
                {
                }
                task = null;

                ShowSelectedGroupItems();
            }
        }

        private bool UpdateGroupsTreeViewContextMenu()
        {
            bool hasItems = false;

            TreeNode node = treeViewGroups.SelectedNode;
            // Copying from the tree requires both Program.CanWrite() and a selected node.
            if (Program.CanWrite() && node != null)
            {
                toolStripMenuItemCopyTreeNodeParameters.Enabled = true;
                hasItems = true;
            }
            else
            {
                toolStripMenuItemCopyTreeNodeParameters.Enabled = false;
            }

            return hasItems;
        }

        /// <summary>
        /// Edit needs exactly one selected row, whatever CanWrite returns. Logging needs CanWrite
        /// and exactly one row. Copy needs CanWrite and at least one row. The method returns true
        /// if any of these items ends up enabled.
        /// </summary>
        private bool UpdateGroupListViewContextMenu()
        {
            bool hasItems = false;

            ListView.SelectedListViewItemCollection items = listViewParameters.SelectedItems;
            if (items != null && items.Count == 1)
            {
                editParameterToolStripMenuItem.Enabled = true;
                hasItems = true;
            }
            else
            {
                editParameterToolStripMenuItem.Enabled = false;
            }

            if (Program.CanWrite() && items != null && items.Count == 1)
            {
                addParameterToLoggingToolStripMenuItem.Enabled = true;
                hasItems = true;
            }
            else
            {
                addParameterToLoggingToolStripMenuItem.Enabled = false;
            }

            if (Program.CanWrite() && items != null && items.Count > 0)
            {
                toolStripMenuItemCopySelectedListViewParameters.Enabled = true;
                hasItems = true;
            }
            else
            {
                toolStripMenuItemCopySelectedListViewParameters.Enabled = false;
            }

            return hasItems;
        }

        /// <summary>
        /// Applies the same rules as UpdateGroupListViewContextMenu to the menu of the "List" tab.
        /// </summary>
        private bool UpdateListListViewContextMenu()
        {
            bool hasItems = false;

            ListView.SelectedListViewItemCollection items = listViewListParameters.SelectedItems;
            if (items != null && items.Count == 1)
            {
                toolStripMenuItemEditListParameter.Enabled = true;
                hasItems = true;
            }
            else
            {
                toolStripMenuItemEditListParameter.Enabled = false;
            }

            if (Program.CanWrite() && items != null && items.Count == 1)
            {
                toolStripMenuItemAddListParameterToLogging.Enabled = true;
                hasItems = true;
            }
            else
            {
                toolStripMenuItemAddListParameterToLogging.Enabled = false;
            }

            if (Program.CanWrite() && items != null && items.Count > 0)
            {
                toolStripMenuItemCopySelectedListParameters.Enabled = true;
                hasItems = true;
            }
            else
            {
                toolStripMenuItemCopySelectedListParameters.Enabled = false;
            }

            return hasItems;
        }

        private void pictureBoxSearchParameters_Click(object sender, EventArgs e)
        {
            // Both search icons run the same search, which always works on the "List" tab's items,
            // even when it is started from the grouped tab.
            string searchText = GetParameterToSearchFor();
            if (!string.IsNullOrEmpty(searchText))
                SearchParameters(searchText);
        }

        private void pictureBoxSearchListParameter_Click(object sender, EventArgs e)
        {
            string searchText = GetParameterToSearchFor();
            if (!string.IsNullOrEmpty(searchText))
                SearchParameters(searchText);
        }

        /// <summary>
        /// Returns null when the dialog is not confirmed with OK. Callers also skip an empty search
        /// text.
        /// </summary>
        private string GetParameterToSearchFor()
        {
            using (FormSearchParameter form = new FormSearchParameter())
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    return form.SearchText;
                }
            }

            return null;
        }

        /// <summary>
        /// Selects every matching row and clears all others. If anything matched, it switches to
        /// the "List" tab, focuses the list and scrolls to the first match. Otherwise it shows a
        /// "Not found" message and leaves every row deselected.
        /// </summary>
        private void SearchParameters(string searchText)
        {
            ListViewItem firstFoundItem = null;

            // find first item and make sure all other items are not selected
            foreach (ListViewItem item in listViewListParameters.Items)
            {
                Variable parameter = item.Tag as Variable;
                bool matches = parameter != null && MatchesSearchText(parameter.GetPath('.'), searchText);

                item.Selected = matches;

                if (firstFoundItem == null & matches)
                    firstFoundItem = item;
            }

            if (firstFoundItem != null)
            {
                tabControlViews.SelectedTab = tabPageViewList;
                listViewListParameters.Focus();
                firstFoundItem.EnsureVisible();
            }
            else
            {
                // nothing found
                string message = string.Format("No parameters matching search text \"{0}\" were found.", searchText);
                string caption = "Not found";
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                MessageBoxIcon icon = MessageBoxIcon.Asterisk;

                MessageBox.Show(message, caption, buttons, icon);
            }
        }

        /// <summary>
        /// Case-insensitive substring test on lower-cased copies: "ip" matches "Net.IP.Address". A
        /// null or empty path or search text never matches.
        /// </summary>
        private static bool MatchesSearchText(string paramPath, string searchText)
        {
            if (string.IsNullOrEmpty(paramPath) || string.IsNullOrEmpty(searchText))
            {
                return false;
            }
            else
            {
                return paramPath.ToLower().Contains(searchText.ToLower());
            }
        }

        /// <summary>
        /// Each control is assigned Program.BackgroundColor only when its color differs from it.
        /// </summary>
        private void UpdateBackgroundColor()
        {
            if (treeViewGroups.BackColor != Program.BackgroundColor)
                treeViewGroups.BackColor = Program.BackgroundColor;

            if (listViewParameters.BackColor != Program.BackgroundColor)
                listViewParameters.BackColor = Program.BackgroundColor;

            if (listViewListParameters.BackColor != Program.BackgroundColor)
                listViewListParameters.BackColor = Program.BackgroundColor;
        }

        private IContainer components = null;

        /// <summary>
        /// Disposes the designer components container, which owns the context menus, and then the
        /// base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the two tabs, the split view and the three context menus, and wires every event
        /// handler of this form, including Load, Shown, FormClosed and KeyDown. It also sets
        /// KeyPreview, which the F5 handling relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDeviceParameters));
            this.contextMenuStripTreeViewGroups = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemCopyTreeNodeParameters = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripListViewParameters = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editParameterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addParameterToLoggingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemCopySelectedListViewParameters = new System.Windows.Forms.ToolStripMenuItem();
            this.panelMain = new System.Windows.Forms.Panel();
            this.tabControlViews = new System.Windows.Forms.TabControl();
            this.tabPageViewGrouped = new System.Windows.Forms.TabPage();
            this.commonApiSplitContainer = new System.Windows.Forms.SplitContainer();
            this.treeViewGroups = new System.Windows.Forms.TreeView();
            this.panelGroups = new System.Windows.Forms.Panel();
            this.textBoxGroupsTitle = new System.Windows.Forms.TextBox();
            this.pictureBoxSearchParameters = new System.Windows.Forms.PictureBox();
            this.listViewParameters = new System.Windows.Forms.ListView();
            this.keyColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.valueColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.tabPageViewList = new System.Windows.Forms.TabPage();
            this.listViewListParameters = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStripListViewListParameters = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemEditListParameter = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddListParameterToLogging = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemCopySelectedListParameters = new System.Windows.Forms.ToolStripMenuItem();
            this.panelListParameters = new System.Windows.Forms.Panel();
            this.textBoxListParameters = new System.Windows.Forms.TextBox();
            this.pictureBoxSearchListParameter = new System.Windows.Forms.PictureBox();
            this.contextMenuStripTreeViewGroups.SuspendLayout();
            this.contextMenuStripListViewParameters.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.tabControlViews.SuspendLayout();
            this.tabPageViewGrouped.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.commonApiSplitContainer)).BeginInit();
            this.commonApiSplitContainer.Panel1.SuspendLayout();
            this.commonApiSplitContainer.Panel2.SuspendLayout();
            this.commonApiSplitContainer.SuspendLayout();
            this.panelGroups.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSearchParameters)).BeginInit();
            this.tabPageViewList.SuspendLayout();
            this.contextMenuStripListViewListParameters.SuspendLayout();
            this.panelListParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSearchListParameter)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenuStripTreeViewGroups
            // 
            this.contextMenuStripTreeViewGroups.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStripTreeViewGroups.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCopyTreeNodeParameters});
            this.contextMenuStripTreeViewGroups.Name = "contextMenuStripTreeViewGroups";
            this.contextMenuStripTreeViewGroups.Size = new System.Drawing.Size(192, 28);
            this.contextMenuStripTreeViewGroups.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripTreeViewGroups_Opening);
            // 
            // toolStripMenuItemCopyTreeNodeParameters
            // 
            this.toolStripMenuItemCopyTreeNodeParameters.Name = "toolStripMenuItemCopyTreeNodeParameters";
            this.toolStripMenuItemCopyTreeNodeParameters.Size = new System.Drawing.Size(191, 24);
            this.toolStripMenuItemCopyTreeNodeParameters.Text = "Copy parameters";
            this.toolStripMenuItemCopyTreeNodeParameters.Click += new System.EventHandler(this.toolStripMenuItemCopyTreeNodeParameters_Click);
            // 
            // contextMenuStripListViewParameters
            // 
            this.contextMenuStripListViewParameters.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStripListViewParameters.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editParameterToolStripMenuItem,
            this.addParameterToLoggingToolStripMenuItem,
            this.toolStripMenuItemCopySelectedListViewParameters});
            this.contextMenuStripListViewParameters.Name = "contextMenuStripListViewParameters";
            this.contextMenuStripListViewParameters.Size = new System.Drawing.Size(254, 76);
            this.contextMenuStripListViewParameters.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripListViewParameters_Opening);
            // 
            // editParameterToolStripMenuItem
            // 
            this.editParameterToolStripMenuItem.Name = "editParameterToolStripMenuItem";
            this.editParameterToolStripMenuItem.Size = new System.Drawing.Size(253, 24);
            this.editParameterToolStripMenuItem.Text = "Edit parameter...";
            this.editParameterToolStripMenuItem.Click += new System.EventHandler(this.editParameterToolStripMenuItem_Click);
            // 
            // addParameterToLoggingToolStripMenuItem
            // 
            this.addParameterToLoggingToolStripMenuItem.Name = "addParameterToLoggingToolStripMenuItem";
            this.addParameterToLoggingToolStripMenuItem.Size = new System.Drawing.Size(253, 24);
            this.addParameterToLoggingToolStripMenuItem.Text = "Add parameter to logging";
            this.addParameterToLoggingToolStripMenuItem.Click += new System.EventHandler(this.addParameterToLoggingToolStripMenuItem_Click);
            // 
            // toolStripMenuItemCopySelectedListViewParameters
            // 
            this.toolStripMenuItemCopySelectedListViewParameters.Name = "toolStripMenuItemCopySelectedListViewParameters";
            this.toolStripMenuItemCopySelectedListViewParameters.Size = new System.Drawing.Size(253, 24);
            this.toolStripMenuItemCopySelectedListViewParameters.Text = "Copy selected parameters";
            this.toolStripMenuItemCopySelectedListViewParameters.Click += new System.EventHandler(this.toolStripMenuItemCopySelectedListViewParameters_Click);
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.tabControlViews);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(832, 543);
            this.panelMain.TabIndex = 2;
            // 
            // tabControlViews
            // 
            this.tabControlViews.Controls.Add(this.tabPageViewGrouped);
            this.tabControlViews.Controls.Add(this.tabPageViewList);
            this.tabControlViews.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlViews.Location = new System.Drawing.Point(0, 0);
            this.tabControlViews.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabControlViews.Name = "tabControlViews";
            this.tabControlViews.SelectedIndex = 0;
            this.tabControlViews.Size = new System.Drawing.Size(832, 543);
            this.tabControlViews.TabIndex = 0;
            // 
            // tabPageViewGrouped
            // 
            this.tabPageViewGrouped.Controls.Add(this.commonApiSplitContainer);
            this.tabPageViewGrouped.Location = new System.Drawing.Point(4, 25);
            this.tabPageViewGrouped.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageViewGrouped.Name = "tabPageViewGrouped";
            this.tabPageViewGrouped.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageViewGrouped.Size = new System.Drawing.Size(824, 514);
            this.tabPageViewGrouped.TabIndex = 0;
            this.tabPageViewGrouped.Text = "Grouped";
            this.tabPageViewGrouped.UseVisualStyleBackColor = true;
            // 
            // commonApiSplitContainer
            // 
            this.commonApiSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.commonApiSplitContainer.Location = new System.Drawing.Point(4, 4);
            this.commonApiSplitContainer.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.commonApiSplitContainer.Name = "commonApiSplitContainer";
            // 
            // commonApiSplitContainer.Panel1
            // 
            this.commonApiSplitContainer.Panel1.Controls.Add(this.treeViewGroups);
            this.commonApiSplitContainer.Panel1.Controls.Add(this.panelGroups);
            // 
            // commonApiSplitContainer.Panel2
            // 
            this.commonApiSplitContainer.Panel2.Controls.Add(this.listViewParameters);
            this.commonApiSplitContainer.Size = new System.Drawing.Size(816, 506);
            this.commonApiSplitContainer.SplitterDistance = 200;
            this.commonApiSplitContainer.SplitterWidth = 8;
            this.commonApiSplitContainer.TabIndex = 2;
            // 
            // treeViewGroups
            // 
            this.treeViewGroups.ContextMenuStrip = this.contextMenuStripTreeViewGroups;
            this.treeViewGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewGroups.FullRowSelect = true;
            this.treeViewGroups.HideSelection = false;
            this.treeViewGroups.Location = new System.Drawing.Point(0, 29);
            this.treeViewGroups.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.treeViewGroups.Name = "treeViewGroups";
            this.treeViewGroups.Size = new System.Drawing.Size(200, 477);
            this.treeViewGroups.TabIndex = 1;
            this.treeViewGroups.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewGroups_AfterSelect);
            // 
            // panelGroups
            // 
            this.panelGroups.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.panelGroups.Controls.Add(this.textBoxGroupsTitle);
            this.panelGroups.Controls.Add(this.pictureBoxSearchParameters);
            this.panelGroups.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelGroups.Location = new System.Drawing.Point(0, 0);
            this.panelGroups.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panelGroups.Name = "panelGroups";
            this.panelGroups.Padding = new System.Windows.Forms.Padding(5, 5, 0, 0);
            this.panelGroups.Size = new System.Drawing.Size(200, 29);
            this.panelGroups.TabIndex = 4;
            // 
            // textBoxGroupsTitle
            // 
            this.textBoxGroupsTitle.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.textBoxGroupsTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxGroupsTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxGroupsTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxGroupsTitle.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.textBoxGroupsTitle.Location = new System.Drawing.Point(5, 5);
            this.textBoxGroupsTitle.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxGroupsTitle.Multiline = true;
            this.textBoxGroupsTitle.Name = "textBoxGroupsTitle";
            this.textBoxGroupsTitle.ReadOnly = true;
            this.textBoxGroupsTitle.Size = new System.Drawing.Size(168, 24);
            this.textBoxGroupsTitle.TabIndex = 0;
            this.textBoxGroupsTitle.TabStop = false;
            this.textBoxGroupsTitle.Text = "Groups";
            // 
            // pictureBoxSearchParameters
            // 
            this.pictureBoxSearchParameters.Dock = System.Windows.Forms.DockStyle.Right;
            this.pictureBoxSearchParameters.Image = global::GARTETRO.Properties.Resources.Search_Icon_White_16x16;
            this.pictureBoxSearchParameters.InitialImage = global::GARTETRO.Properties.Resources.Search_Icon_White_16x16;
            this.pictureBoxSearchParameters.Location = new System.Drawing.Point(173, 5);
            this.pictureBoxSearchParameters.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pictureBoxSearchParameters.Name = "pictureBoxSearchParameters";
            this.pictureBoxSearchParameters.Size = new System.Drawing.Size(27, 24);
            this.pictureBoxSearchParameters.TabIndex = 2;
            this.pictureBoxSearchParameters.TabStop = false;
            this.pictureBoxSearchParameters.Click += new System.EventHandler(this.pictureBoxSearchParameters_Click);
            // 
            // listViewParameters
            // 
            this.listViewParameters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.keyColumnHeader,
            this.valueColumnHeader});
            this.listViewParameters.ContextMenuStrip = this.contextMenuStripListViewParameters;
            this.listViewParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewParameters.FullRowSelect = true;
            this.listViewParameters.HideSelection = false;
            this.listViewParameters.Location = new System.Drawing.Point(0, 0);
            this.listViewParameters.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.listViewParameters.Name = "listViewParameters";
            this.listViewParameters.Size = new System.Drawing.Size(608, 506);
            this.listViewParameters.TabIndex = 2;
            this.listViewParameters.UseCompatibleStateImageBehavior = false;
            this.listViewParameters.View = System.Windows.Forms.View.Details;
            this.listViewParameters.DoubleClick += new System.EventHandler(this.listViewParameters_DoubleClick);
            this.listViewParameters.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewParameters_KeyDown);
            // 
            // keyColumnHeader
            // 
            this.keyColumnHeader.Text = "Key";
            this.keyColumnHeader.Width = 153;
            // 
            // valueColumnHeader
            // 
            this.valueColumnHeader.Text = "Value";
            this.valueColumnHeader.Width = 261;
            // 
            // tabPageViewList
            // 
            this.tabPageViewList.Controls.Add(this.listViewListParameters);
            this.tabPageViewList.Controls.Add(this.panelListParameters);
            this.tabPageViewList.Location = new System.Drawing.Point(4, 25);
            this.tabPageViewList.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageViewList.Name = "tabPageViewList";
            this.tabPageViewList.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageViewList.Size = new System.Drawing.Size(824, 514);
            this.tabPageViewList.TabIndex = 1;
            this.tabPageViewList.Text = "List";
            this.tabPageViewList.UseVisualStyleBackColor = true;
            // 
            // listViewListParameters
            // 
            this.listViewListParameters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listViewListParameters.ContextMenuStrip = this.contextMenuStripListViewListParameters;
            this.listViewListParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewListParameters.FullRowSelect = true;
            this.listViewListParameters.HideSelection = false;
            this.listViewListParameters.Location = new System.Drawing.Point(4, 33);
            this.listViewListParameters.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.listViewListParameters.Name = "listViewListParameters";
            this.listViewListParameters.Size = new System.Drawing.Size(816, 477);
            this.listViewListParameters.TabIndex = 3;
            this.listViewListParameters.UseCompatibleStateImageBehavior = false;
            this.listViewListParameters.View = System.Windows.Forms.View.Details;
            this.listViewListParameters.DoubleClick += new System.EventHandler(this.listViewListParameters_DoubleClick);
            this.listViewListParameters.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewListParameters_KeyDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Key";
            this.columnHeader1.Width = 371;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            this.columnHeader2.Width = 261;
            // 
            // contextMenuStripListViewListParameters
            // 
            this.contextMenuStripListViewListParameters.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStripListViewListParameters.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemEditListParameter,
            this.toolStripMenuItemAddListParameterToLogging,
            this.toolStripMenuItemCopySelectedListParameters});
            this.contextMenuStripListViewListParameters.Name = "contextMenuStripListViewParameters";
            this.contextMenuStripListViewListParameters.Size = new System.Drawing.Size(254, 76);
            this.contextMenuStripListViewListParameters.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripListViewListParameters_Opening);
            // 
            // toolStripMenuItemEditListParameter
            // 
            this.toolStripMenuItemEditListParameter.Name = "toolStripMenuItemEditListParameter";
            this.toolStripMenuItemEditListParameter.Size = new System.Drawing.Size(253, 24);
            this.toolStripMenuItemEditListParameter.Text = "Edit parameter...";
            this.toolStripMenuItemEditListParameter.Click += new System.EventHandler(this.toolStripMenuItemEditListParameter_Click);
            // 
            // toolStripMenuItemAddListParameterToLogging
            // 
            this.toolStripMenuItemAddListParameterToLogging.Name = "toolStripMenuItemAddListParameterToLogging";
            this.toolStripMenuItemAddListParameterToLogging.Size = new System.Drawing.Size(253, 24);
            this.toolStripMenuItemAddListParameterToLogging.Text = "Add parameter to logging";
            this.toolStripMenuItemAddListParameterToLogging.Click += new System.EventHandler(this.toolStripMenuItemAddListParameterToLogging_Click);
            // 
            // toolStripMenuItemCopySelectedListParameters
            // 
            this.toolStripMenuItemCopySelectedListParameters.Name = "toolStripMenuItemCopySelectedListParameters";
            this.toolStripMenuItemCopySelectedListParameters.Size = new System.Drawing.Size(253, 24);
            this.toolStripMenuItemCopySelectedListParameters.Text = "Copy selected parameters";
            this.toolStripMenuItemCopySelectedListParameters.Click += new System.EventHandler(this.toolStripMenuItemCopySelectedListParameters_Click);
            // 
            // panelListParameters
            // 
            this.panelListParameters.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.panelListParameters.Controls.Add(this.textBoxListParameters);
            this.panelListParameters.Controls.Add(this.pictureBoxSearchListParameter);
            this.panelListParameters.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelListParameters.Location = new System.Drawing.Point(4, 4);
            this.panelListParameters.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panelListParameters.Name = "panelListParameters";
            this.panelListParameters.Padding = new System.Windows.Forms.Padding(5, 5, 0, 0);
            this.panelListParameters.Size = new System.Drawing.Size(816, 29);
            this.panelListParameters.TabIndex = 5;
            // 
            // textBoxListParameters
            // 
            this.textBoxListParameters.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.textBoxListParameters.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxListParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxListParameters.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxListParameters.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.textBoxListParameters.Location = new System.Drawing.Point(5, 5);
            this.textBoxListParameters.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxListParameters.Multiline = true;
            this.textBoxListParameters.Name = "textBoxListParameters";
            this.textBoxListParameters.ReadOnly = true;
            this.textBoxListParameters.Size = new System.Drawing.Size(784, 24);
            this.textBoxListParameters.TabIndex = 0;
            this.textBoxListParameters.TabStop = false;
            this.textBoxListParameters.Text = "ListParameters";
            // 
            // pictureBoxSearchListParameter
            // 
            this.pictureBoxSearchListParameter.Dock = System.Windows.Forms.DockStyle.Right;
            this.pictureBoxSearchListParameter.Image = global::GARTETRO.Properties.Resources.Search_Icon_White_16x16;
            this.pictureBoxSearchListParameter.InitialImage = global::GARTETRO.Properties.Resources.Search_Icon_White_16x16;
            this.pictureBoxSearchListParameter.Location = new System.Drawing.Point(789, 5);
            this.pictureBoxSearchListParameter.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pictureBoxSearchListParameter.Name = "pictureBoxSearchListParameter";
            this.pictureBoxSearchListParameter.Size = new System.Drawing.Size(27, 24);
            this.pictureBoxSearchListParameter.TabIndex = 1;
            this.pictureBoxSearchListParameter.TabStop = false;
            this.pictureBoxSearchListParameter.Click += new System.EventHandler(this.pictureBoxSearchListParameter_Click);
            // 
            // FormDeviceParameters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(832, 543);
            this.Controls.Add(this.panelMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "FormDeviceParameters";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GARTETRO Device Parameters";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDeviceParameters_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormDeviceParameters_FormClosed);
            this.Load += new System.EventHandler(this.FormDeviceParameters_Load);
            this.Shown += new System.EventHandler(this.FormDeviceParameters_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormDeviceParameters_KeyDown);
            this.contextMenuStripTreeViewGroups.ResumeLayout(false);
            this.contextMenuStripListViewParameters.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            this.tabControlViews.ResumeLayout(false);
            this.tabPageViewGrouped.ResumeLayout(false);
            this.commonApiSplitContainer.Panel1.ResumeLayout(false);
            this.commonApiSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.commonApiSplitContainer)).EndInit();
            this.commonApiSplitContainer.ResumeLayout(false);
            this.panelGroups.ResumeLayout(false);
            this.panelGroups.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSearchParameters)).EndInit();
            this.tabPageViewList.ResumeLayout(false);
            this.contextMenuStripListViewListParameters.ResumeLayout(false);
            this.panelListParameters.ResumeLayout(false);
            this.panelListParameters.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSearchListParameter)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Designer-created controls. The handlers above refer to them by these names, so renaming
        /// one means changing InitializeComponent as well.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStripListViewParameters;
        private System.Windows.Forms.ToolStripMenuItem editParameterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addParameterToLoggingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCopySelectedListViewParameters;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripTreeViewGroups;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCopyTreeNodeParameters;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.TabControl tabControlViews;
        private System.Windows.Forms.TabPage tabPageViewGrouped;
        private System.Windows.Forms.SplitContainer commonApiSplitContainer;
        private System.Windows.Forms.TreeView treeViewGroups;
        private System.Windows.Forms.Panel panelGroups;
        private System.Windows.Forms.TextBox textBoxGroupsTitle;
        private System.Windows.Forms.ListView listViewParameters;
        private System.Windows.Forms.ColumnHeader keyColumnHeader;
        private System.Windows.Forms.ColumnHeader valueColumnHeader;
        private System.Windows.Forms.TabPage tabPageViewList;
        private System.Windows.Forms.ListView listViewListParameters;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripListViewListParameters;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemEditListParameter;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAddListParameterToLogging;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCopySelectedListParameters;
        private System.Windows.Forms.Panel panelListParameters;
        private System.Windows.Forms.TextBox textBoxListParameters;
        private System.Windows.Forms.PictureBox pictureBoxSearchListParameter;
        private System.Windows.Forms.PictureBox pictureBoxSearchParameters;
    }
}
