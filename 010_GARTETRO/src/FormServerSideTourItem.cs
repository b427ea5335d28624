/*
 * Edits one step of a server-side PTZ tour: the user picks one of five kinds (preset, absolute
 * move, relative move, continuous move or plain dwell), enters a dwell time and the settings for
 * that kind, and the form builds a new ServerSideTour.Item from them. The constructor stores the
 * item to edit (or null) and an optional device. Load sets the control ranges from the constants,
 * fills every settings panel from the item or from defaults, and selects the matching type. Every
 * change event then calls UpdateControls, which enables fields and enables OK only while
 * ValidateInput passes. GetItem validates again and constructs the result; the type strings in the
 * combo tie all of these methods together.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Shown as a fixed-size modal dialog. OK is the AcceptButton and Cancel is the CancelButton;
    /// Cancel has DialogResult.Cancel in the designer so it closes the form directly, while OK
    /// closes it by setting DialogResult in its click handler.
    /// </summary>
    public class FormServerSideTourItem : Form
    {
        /// <summary>
        /// Inclusive bounds used in two places: Load copies them into the spinners' Minimum/Maximum
        /// and info labels, and ValidateInput checks typed text against them. Changing a constant
        /// therefore updates both the control and the check. The dwell time box is a plain TextBox,
        /// so only ValidateInput enforces 1..600000; next to it the form shows "ms", so the upper
        /// bound is 600 seconds.
        /// </summary>
        public const int DwellTime_MinValue = 1;
        public const int DwellTime_MaxValue = 600000;
        /// <summary>
        /// Preset numbers are whole numbers; the preset spinner has no decimal places, so its Text
        /// parses with int.TryParse in ValidateInput and with int.Parse in GetItem.
        /// </summary>
        public const int GotoPreset_Number_MinValue = 1;
        public const int GotoPreset_Number_MaxValue = 999;
        /// <summary>
        /// Move limits are compared as doubles, and the move spinners show three decimal places, so
        /// a fractional value such as -12.345 passes as long as it lies within the range. Absolute
        /// pan covers -360..360, which is twice the span of absolute tilt.
        /// </summary>
        public const int AbsoluteMove_PanPosition_MinValue = -360;
        public const int AbsoluteMove_PanPosition_MaxValue = 360;
        public const int AbsoluteMove_TiltPosition_MinValue = -180;
        public const int AbsoluteMove_TiltPosition_MaxValue = 180;
        public const int AbsoluteMove_ZoomPosition_MinValue = 0;
        public const int AbsoluteMove_ZoomPosition_MaxValue = 100;
        /// <summary>
        /// The translation ranges include negative values, so a relative move can go in either
        /// direction on each axis; zoom translation is -100..100, unlike the absolute zoom range of
        /// 0..100.
        /// </summary>
        public const int RelativeMove_PanTranslation_MinValue = -180;
        public const int RelativeMove_PanTranslation_MaxValue = 180;
        public const int RelativeMove_TiltTranslation_MinValue = -180;
        public const int RelativeMove_TiltTranslation_MaxValue = 180;
        public const int RelativeMove_ZoomTranslation_MinValue = -100;
        public const int RelativeMove_ZoomTranslation_MaxValue = 100;
        /// <summary>
        /// All three continuous speeds share the range -100..100, and the info labels show it as
        /// percent.
        /// </summary>
        public const int ContinuousMove_PanSpeed_MinValue = -100;
        public const int ContinuousMove_PanSpeed_MaxValue = 100;
        public const int ContinuousMove_TiltSpeed_MinValue = -100;
        public const int ContinuousMove_TiltSpeed_MaxValue = 100;
        public const int ContinuousMove_ZoomSpeed_MinValue = -100;
        public const int ContinuousMove_ZoomSpeed_MaxValue = 100;

        private string _title;
        /// <summary>
        /// Item being edited, or null when a new item is being created. Load only reads it to
        /// prefill the controls, and GetItem never writes to it, so the edited result is always a
        /// separate object.
        /// </summary>
        private ServerSideTour.Item _item;
        /// <summary>
        /// Optional device for the "Actual position" button. When it is null, Load disables that
        /// button, and that is the only thing that keeps the click handler from calling into a null
        /// device.
        /// </summary>
        private Device _device;

        private IContainer components = null;
        private Panel panelBottom;
        private Button cancelButton;
        private Button okButton;
        private ComboBox comboBoxItemType;
        private Label label1;
        private Label label2;
        private TextBox textBoxDwellTime;
        private GroupBox groupBoxItemSettings;
        private Panel panelItemSettings;
        private Panel panelAbsoluteMoveItemSettings;
        private Label labelAbsoluteMoveItemZoomPositionInfo;
        private Label labelAbsoluteMoveItemTiltPositionInfo;
        private Label labelAbsoluteMoveItemPanPositionInfo;
        private CheckBox checkBoxAbsoluteMoveItemHasZoomPosition;
        private CheckBox checkBoxAbsoluteMoveItemHasPanTiltPosition;
        private Panel panelGotoPresetItemSettings;
        private TextBox textBoxGotoPresetItemName;
        private CheckBox checkBoxGotoPresetItemHasName;
        private CheckBox checkBoxGotoPresetItemHasNumber;
        private Button buttonAbsoluteMoveItemReadActualPosition;
        private Label label6;
        private Panel panelContinuousMoveItemSettings;
        private Label labelContinuousMoveItemZoomSpeedInfo;
        private Label labelContinuousMoveItemTiltSpeedInfo;
        private Label labelContinuousMoveItemPanSpeedInfo;
        private CheckBox checkBoxContinuousMoveItemHasZoomSpeed;
        private CheckBox checkBoxContinuousMoveItemHasPanTiltSpeed;
        private Panel panelRelativeMoveItemSettings;
        private Label labelRelativeMoveItemZoomTranslationInfo;
        private Label labelRelativeMoveItemTiltTranslationInfo;
        private Label labelRelativeMoveItemPanTranslationInfo;
        private CheckBox checkBoxRelativeMoveItemHasZoomTranslation;
        private CheckBox checkBoxRelativeMoveItemHasPanTiltTranslation;
        private NumericUpDown numericUpDownGotoPresetItemNumber;
        private NumericUpDown numericUpDownAbsoluteMoveItemPanPosition;
        private NumericUpDown numericUpDownAbsoluteMoveItemTiltPosition;
        private NumericUpDown numericUpDownAbsoluteMoveItemZoomPosition;
        private NumericUpDown numericUpDownRelativeMoveItemPanTranslation;
        private NumericUpDown numericUpDownRelativeMoveItemTiltTranslation;
        private NumericUpDown numericUpDownRelativeMoveItemZoomTranslation;
        private NumericUpDown numericUpDownContinuousMoveItemPanSpeed;
        private NumericUpDown numericUpDownContinuousMoveItemTiltSpeed;
        private NumericUpDown numericUpDownContinuousMoveItemZoomSpeed;

        /// <summary>
        /// Only stores the arguments and builds the controls. Filling the controls waits for the
        /// Load event, so constructing the dialog neither reads the item's values nor calls the
        /// device.
        /// </summary>
        public FormServerSideTourItem(string title, ServerSideTour.Item item, Device device)
        {
            _title = title;
            _item = item;
            _device = device;

            InitializeComponent();
        }

        /// <summary>
        /// Runs once before the dialog first appears. The steps run in this order: set ranges and
        /// labels, hide and undock all panels, add the combo items, select the type, then fill
        /// dwell time and each panel. Setting SelectedIndex raises SelectedIndexChanged, which
        /// docks the matching panel and runs UpdateControls. The later TextBox and CheckBox
        /// assignments raise their change events again whenever a value actually changes.
        /// </summary>
        private void FormServerSideTourItem_Load(object sender, EventArgs e)
        {
            // Load overwrites the designer's Minimum/Maximum values and the info label format
            // texts, so the constants above govern the controls. For example, absolute pan becomes
            // -360..360 here instead of the designer's -180..180.
            this.numericUpDownGotoPresetItemNumber.Minimum = GotoPreset_Number_MinValue;
            this.numericUpDownGotoPresetItemNumber.Maximum = GotoPreset_Number_MaxValue;
            this.numericUpDownAbsoluteMoveItemPanPosition.Minimum = AbsoluteMove_PanPosition_MinValue;
            this.numericUpDownAbsoluteMoveItemPanPosition.Maximum = AbsoluteMove_PanPosition_MaxValue;
            // The designer leaves the same "{0}..{1}" pattern in each label. With the constants
            // above this renders as "(pan -360..360 deg)".
            this.labelAbsoluteMoveItemPanPositionInfo.Text = string.Format("(pan {0}..{1} deg)", AbsoluteMove_PanPosition_MinValue, AbsoluteMove_PanPosition_MaxValue);
            this.numericUpDownAbsoluteMoveItemTiltPosition.Minimum = AbsoluteMove_TiltPosition_MinValue;
            this.numericUpDownAbsoluteMoveItemTiltPosition.Maximum = AbsoluteMove_TiltPosition_MaxValue;
            this.labelAbsoluteMoveItemTiltPositionInfo.Text = string.Format("(tilt {0}..{1} deg)", AbsoluteMove_TiltPosition_MinValue, AbsoluteMove_TiltPosition_MaxValue);
            this.numericUpDownAbsoluteMoveItemZoomPosition.Minimum = AbsoluteMove_ZoomPosition_MinValue;
            this.numericUpDownAbsoluteMoveItemZoomPosition.Maximum = AbsoluteMove_ZoomPosition_MaxValue;
            this.labelAbsoluteMoveItemZoomPositionInfo.Text = string.Format("(zoom {0}..{1} %)", AbsoluteMove_ZoomPosition_MinValue, AbsoluteMove_ZoomPosition_MaxValue);
            this.numericUpDownRelativeMoveItemPanTranslation.Minimum = RelativeMove_PanTranslation_MinValue;
            this.numericUpDownRelativeMoveItemPanTranslation.Maximum = RelativeMove_PanTranslation_MaxValue;
            this.labelRelativeMoveItemPanTranslationInfo.Text = string.Format("(pan {0}..{1} deg)", RelativeMove_PanTranslation_MinValue, RelativeMove_PanTranslation_MaxValue);
            this.numericUpDownRelativeMoveItemTiltTranslation.Minimum = RelativeMove_TiltTranslation_MinValue;
            this.numericUpDownRelativeMoveItemTiltTranslation.Maximum = RelativeMove_TiltTranslation_MaxValue;
            this.labelRelativeMoveItemTiltTranslationInfo.Text = string.Format("(tilt {0}..{1} deg)", RelativeMove_TiltTranslation_MinValue, RelativeMove_TiltTranslation_MaxValue);
            this.numericUpDownRelativeMoveItemZoomTranslation.Minimum = RelativeMove_ZoomTranslation_MinValue;
            this.numericUpDownRelativeMoveItemZoomTranslation.Maximum = RelativeMove_ZoomTranslation_MaxValue;
            this.labelRelativeMoveItemZoomTranslationInfo.Text = string.Format("(zoom {0}..{1} %)", RelativeMove_ZoomTranslation_MinValue, RelativeMove_ZoomTranslation_MaxValue);
            this.numericUpDownContinuousMoveItemPanSpeed.Minimum = ContinuousMove_PanSpeed_MinValue;
            this.numericUpDownContinuousMoveItemPanSpeed.Maximum = ContinuousMove_PanSpeed_MaxValue;
            this.labelContinuousMoveItemPanSpeedInfo.Text = string.Format("(pan {0}..{1} %)", ContinuousMove_PanSpeed_MinValue, ContinuousMove_PanSpeed_MaxValue);
            this.numericUpDownContinuousMoveItemTiltSpeed.Minimum = ContinuousMove_TiltSpeed_MinValue;
            this.numericUpDownContinuousMoveItemTiltSpeed.Maximum = ContinuousMove_TiltSpeed_MaxValue;
            this.labelContinuousMoveItemTiltSpeedInfo.Text = string.Format("(tilt {0}..{1} %)", ContinuousMove_TiltSpeed_MinValue, ContinuousMove_TiltSpeed_MaxValue);
            this.numericUpDownContinuousMoveItemZoomSpeed.Minimum = ContinuousMove_ZoomSpeed_MinValue;
            this.numericUpDownContinuousMoveItemZoomSpeed.Maximum = ContinuousMove_ZoomSpeed_MaxValue;
            this.labelContinuousMoveItemZoomSpeedInfo.Text = string.Format("(zoom {0}..{1} %)", ContinuousMove_ZoomSpeed_MinValue, ContinuousMove_ZoomSpeed_MaxValue);

            // Every settings panel starts hidden and undocked. The SelectedIndexChanged handler
            // then shows and docks exactly one of them, or none for Dwell.
            this.panelGotoPresetItemSettings.Visible = false;
            this.panelAbsoluteMoveItemSettings.Visible = false;
            this.panelRelativeMoveItemSettings.Visible = false;
            this.panelContinuousMoveItemSettings.Visible = false;
            this.panelGotoPresetItemSettings.Dock = DockStyle.None;
            this.panelAbsoluteMoveItemSettings.Dock = DockStyle.None;
            this.panelRelativeMoveItemSettings.Dock = DockStyle.None;
            this.panelContinuousMoveItemSettings.Dock = DockStyle.None;

            // The order of these five strings is the index map used just below (0 GotoPreset
            // through 4 Dwell). Their exact spellings are compared in SelectedIndexChanged,
            // ValidateInput, UpdateControls and GetItem, so renaming or reordering one means
            // changing all of those places.
            this.comboBoxItemType.Items.Clear();
            this.comboBoxItemType.Items.Add("GotoPreset");
            this.comboBoxItemType.Items.Add("AbsoluteMove");
            this.comboBoxItemType.Items.Add("RelativeMove");
            this.comboBoxItemType.Items.Add("ContinuousMove");
            this.comboBoxItemType.Items.Add("Dwell");

            // An existing item of any other subtype leaves SelectedIndex at -1. The combo text is
            // then empty, ValidateInput reaches its final branch, and OK stays disabled whenever
            // UpdateControls runs.
            if (_item != null)
            {
                if (_item is ServerSideTour.GotoPresetItem)
                {
                    this.comboBoxItemType.SelectedIndex = 0;
                }
                else if (_item is ServerSideTour.AbsoluteMoveItem)
                {
                    this.comboBoxItemType.SelectedIndex = 1;
                }
                else if (_item is ServerSideTour.RelativeMoveItem)
                {
                    this.comboBoxItemType.SelectedIndex = 2;
                }
                else if (_item is ServerSideTour.ContinuousMoveItem)
                {
                    this.comboBoxItemType.SelectedIndex = 3;
                }
                else if (_item is ServerSideTour.DwellItem)
                {
                    this.comboBoxItemType.SelectedIndex = 4;
                }
                else
                {
                    // nop
                }
            }
            else
            {
                // A new item starts as GotoPreset, which also raises SelectedIndexChanged and
                // shows the preset panel.
                this.comboBoxItemType.SelectedIndex = 0;
            }

            // The dwell time is taken from an existing item whatever its type. A new item starts
            // at 5000, which is inside 1..600000, so a fresh dialog can pass validation without
            // edits.
            if (_item != null)
            {
                this.textBoxDwellTime.Text = _item.DwellTime.ToString();
            }
            else
            {
                this.textBoxDwellTime.Text = "5000";
            }

            // Each of the four panels is filled on its own: the panel matching the item's type
            // gets the item's values, and the other three get defaults. Switching the type in the
            // combo later therefore shows valid starting values instead of blank fields.
            if (_item is ServerSideTour.GotoPresetItem)
            {
                Obnenex.PtzPreset preset = (_item as ServerSideTour.GotoPresetItem).Preset;
                this.checkBoxGotoPresetItemHasNumber.Checked = preset.HasNumber;
                this.numericUpDownGotoPresetItemNumber.Enabled = preset.HasNumber;
                // Values are written through the spinner's Text, not Value. A field whose flag is
                // off still gets a placeholder ("1" here, "0" in the move panels), so checking the
                // box later shows a number that already passes validation.
                this.numericUpDownGotoPresetItemNumber.Text = preset.HasNumber ? preset.Number.ToString() : "1";
                this.checkBoxGotoPresetItemHasName.Checked = preset.HasName;
                // The name box keeps "Preset001" even when Has name is off. GetItem passes an
                // empty name in that case, so the placeholder is never stored.
                this.textBoxGotoPresetItemName.Text = preset.HasName ? preset.Name : "Preset001";
            }
            else
            {
                this.checkBoxGotoPresetItemHasNumber.Checked = true;
                this.numericUpDownGotoPresetItemNumber.Enabled = true;
                this.numericUpDownGotoPresetItemNumber.Text = "1";
                this.checkBoxGotoPresetItemHasName.Checked = false;
                this.textBoxGotoPresetItemName.Text = "Preset001";
            }

            if (_item is ServerSideTour.AbsoluteMoveItem)
            {
                // PanTilt.X and PanTilt.Y fill the pan and tilt spinners, and only Zoom.X is used
                // for zoom. The same mapping is used in the relative and continuous branches and
                // in the Actual position handler.
                Obnenex.PtzVector position = (_item as ServerSideTour.AbsoluteMoveItem).Position;
                this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Checked = position.HasPanTilt;
                this.numericUpDownAbsoluteMoveItemPanPosition.Enabled = position.HasPanTilt;
                this.numericUpDownAbsoluteMoveItemPanPosition.Text = position.HasPanTilt ? position.PanTilt.X.ToString() : "0";
                this.numericUpDownAbsoluteMoveItemTiltPosition.Enabled = position.HasPanTilt;
                this.numericUpDownAbsoluteMoveItemTiltPosition.Text = position.HasPanTilt ? position.PanTilt.Y.ToString() : "0";
                this.checkBoxAbsoluteMoveItemHasZoomPosition.Checked = position.HasZoom;
                this.numericUpDownAbsoluteMoveItemZoomPosition.Enabled = position.HasZoom;
                this.numericUpDownAbsoluteMoveItemZoomPosition.Text = position.HasZoom ? position.Zoom.X.ToString() : "0";
                // The button is enabled according to the device alone, for every item type. It
                // sits on the AbsoluteMove panel, so it can only be reached while that panel is
                // shown.
                this.buttonAbsoluteMoveItemReadActualPosition.Enabled = _device != null;
            }
            else
            {
                // Defaults are pan/tilt on at 0,0 and zoom off. These pass ValidateInput, because
                // at least one component is checked and 0 is inside both the pan and tilt ranges.
                this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Checked = true;
                this.numericUpDownAbsoluteMoveItemPanPosition.Enabled = true;
                this.numericUpDownAbsoluteMoveItemPanPosition.Text = "0";
                this.numericUpDownAbsoluteMoveItemTiltPosition.Enabled = true;
                this.numericUpDownAbsoluteMoveItemTiltPosition.Text = "0";
                this.checkBoxAbsoluteMoveItemHasZoomPosition.Checked = false;
                this.numericUpDownAbsoluteMoveItemZoomPosition.Enabled = false;
                this.numericUpDownAbsoluteMoveItemZoomPosition.Text = "0";
                this.buttonAbsoluteMoveItemReadActualPosition.Enabled = _device != null;
            }

            if (_item is ServerSideTour.RelativeMoveItem)
            {
                // The relative-move panel is filled the same way as the absolute one, from the
                // item's Translation vector.
                Obnenex.PtzVector translation = (_item as ServerSideTour.RelativeMoveItem).Translation;
                this.checkBoxRelativeMoveItemHasPanTiltTranslation.Checked = translation.HasPanTilt;
                this.numericUpDownRelativeMoveItemPanTranslation.Enabled = translation.HasPanTilt;
                this.numericUpDownRelativeMoveItemPanTranslation.Text = translation.HasPanTilt ? translation.PanTilt.X.ToString() : "0";
                this.numericUpDownRelativeMoveItemTiltTranslation.Enabled = translation.HasPanTilt;
                this.numericUpDownRelativeMoveItemTiltTranslation.Text = translation.HasPanTilt ? translation.PanTilt.Y.ToString() : "0";
                this.checkBoxRelativeMoveItemHasZoomTranslation.Checked = translation.HasZoom;
                this.numericUpDownRelativeMoveItemZoomTranslation.Enabled = translation.HasZoom;
                this.numericUpDownRelativeMoveItemZoomTranslation.Text = translation.HasZoom ? translation.Zoom.X.ToString() : "0";
            }
            else
            {
                // The defaults match the absolute panel: a 0,0 pan/tilt translation with zoom
                // excluded.
                this.checkBoxRelativeMoveItemHasPanTiltTranslation.Checked = true;
                this.numericUpDownRelativeMoveItemPanTranslation.Enabled = true;
                this.numericUpDownRelativeMoveItemPanTranslation.Text = "0";
                this.numericUpDownRelativeMoveItemTiltTranslation.Enabled = true;
                this.numericUpDownRelativeMoveItemTiltTranslation.Text = "0";
                this.checkBoxRelativeMoveItemHasZoomTranslation.Checked = false;
                this.numericUpDownRelativeMoveItemZoomTranslation.Enabled = false;
                this.numericUpDownRelativeMoveItemZoomTranslation.Text = "0";
            }

            if (_item is ServerSideTour.ContinuousMoveItem)
            {
                // Continuous speed uses the same HasPanTilt/PanTilt/HasZoom/Zoom shape as the
                // vectors above, so its fields are filled the same way.
                Obnenex.PtzSpeed speed = (_item as ServerSideTour.ContinuousMoveItem).Speed;
                this.checkBoxContinuousMoveItemHasPanTiltSpeed.Checked = speed.HasPanTilt;
                this.numericUpDownContinuousMoveItemPanSpeed.Enabled = speed.HasPanTilt;
                this.numericUpDownContinuousMoveItemPanSpeed.Text = speed.HasPanTilt ? speed.PanTilt.X.ToString() : "0";
                this.numericUpDownContinuousMoveItemTiltSpeed.Enabled = speed.HasPanTilt;
                this.numericUpDownContinuousMoveItemTiltSpeed.Text = speed.HasPanTilt ? speed.PanTilt.Y.ToString() : "0";
                this.checkBoxContinuousMoveItemHasZoomSpeed.Checked = speed.HasZoom;
                this.numericUpDownContinuousMoveItemZoomSpeed.Enabled = speed.HasZoom;
                this.numericUpDownContinuousMoveItemZoomSpeed.Text = speed.HasZoom ? speed.Zoom.X.ToString() : "0";
            }
            else
            {
                // Default speed 0,0 with zoom off, which is valid within the ±100 limits.
                this.checkBoxContinuousMoveItemHasPanTiltSpeed.Checked = true;
                this.numericUpDownContinuousMoveItemPanSpeed.Enabled = true;
                this.numericUpDownContinuousMoveItemPanSpeed.Text = "0";
                this.numericUpDownContinuousMoveItemTiltSpeed.Enabled = true;
                this.numericUpDownContinuousMoveItemTiltSpeed.Text = "0";
                this.checkBoxContinuousMoveItemHasZoomSpeed.Checked = false;
                this.numericUpDownContinuousMoveItemZoomSpeed.Enabled = false;
                this.numericUpDownContinuousMoveItemZoomSpeed.Text = "0";
            }
        }

        private void FormServerSideTourItem_Shown(object sender, EventArgs e)
        {
            // nop
        }

        private void FormServerSideTourItem_FormClosing(object sender, FormClosingEventArgs e)
        {
            // nop
        }

        private void FormServerSideTourItem_FormClosed(object sender, FormClosedEventArgs e)
        {
            // nop
        }

        /// <summary>
        /// OK can only be clicked while ValidateInput passes, because UpdateControls is the only
        /// code that sets okButton.Enabled. Setting DialogResult closes the modal dialog; nothing
        /// is stored here, and GetItem rebuilds the item from the controls afterwards.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Branches on the selected text, not the index. Each branch first undocks and hides the
        /// other panels, then shows the chosen panel and docks it Fill. That makes the chosen panel
        /// fill panelItemSettings inside its 10-pixel padding, whatever Location the designer gave
        /// it. Dwell leaves all four hidden because its only setting is the dwell time.
        /// </summary>
        private void comboBoxItemType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.comboBoxItemType.Text == "GotoPreset")
            {
                this.panelAbsoluteMoveItemSettings.Dock = DockStyle.None;
                this.panelAbsoluteMoveItemSettings.Visible = false;
                this.panelRelativeMoveItemSettings.Dock = DockStyle.None;
                this.panelRelativeMoveItemSettings.Visible = false;
                this.panelContinuousMoveItemSettings.Dock = DockStyle.None;
                this.panelContinuousMoveItemSettings.Visible = false;
                this.panelGotoPresetItemSettings.Visible = true;
                this.panelGotoPresetItemSettings.Dock = DockStyle.Fill;
            }
            else if (this.comboBoxItemType.Text == "AbsoluteMove")
            {
                this.panelGotoPresetItemSettings.Dock = DockStyle.None;
                this.panelGotoPresetItemSettings.Visible = false;
                this.panelRelativeMoveItemSettings.Dock = DockStyle.None;
                this.panelRelativeMoveItemSettings.Visible = false;
                this.panelContinuousMoveItemSettings.Dock = DockStyle.None;
                this.panelContinuousMoveItemSettings.Visible = false;
                this.panelAbsoluteMoveItemSettings.Visible = true;
                this.panelAbsoluteMoveItemSettings.Dock = DockStyle.Fill;
            }
            else if (this.comboBoxItemType.Text == "RelativeMove")
            {
                this.panelGotoPresetItemSettings.Dock = DockStyle.None;
                this.panelGotoPresetItemSettings.Visible = false;
                this.panelAbsoluteMoveItemSettings.Dock = DockStyle.None;
                this.panelAbsoluteMoveItemSettings.Visible = false;
                this.panelContinuousMoveItemSettings.Dock = DockStyle.None;
                this.panelContinuousMoveItemSettings.Visible = false;
                this.panelRelativeMoveItemSettings.Visible = true;
                this.panelRelativeMoveItemSettings.Dock = DockStyle.Fill;
            }
            else if (this.comboBoxItemType.Text == "ContinuousMove")
            {
                this.panelGotoPresetItemSettings.Dock = DockStyle.None;
                this.panelGotoPresetItemSettings.Visible = false;
                this.panelAbsoluteMoveItemSettings.Dock = DockStyle.None;
                this.panelAbsoluteMoveItemSettings.Visible = false;
                this.panelRelativeMoveItemSettings.Dock = DockStyle.None;
                this.panelRelativeMoveItemSettings.Visible = false;
                this.panelContinuousMoveItemSettings.Visible = true;
                this.panelContinuousMoveItemSettings.Dock = DockStyle.Fill;
            }
            else if (this.comboBoxItemType.Text == "Dwell")
            {
                this.panelGotoPresetItemSettings.Dock = DockStyle.None;
                this.panelGotoPresetItemSettings.Visible = false;
                this.panelAbsoluteMoveItemSettings.Dock = DockStyle.None;
                this.panelAbsoluteMoveItemSettings.Visible = false;
                this.panelRelativeMoveItemSettings.Dock = DockStyle.None;
                this.panelRelativeMoveItemSettings.Visible = false;
                this.panelContinuousMoveItemSettings.Dock = DockStyle.None;
                this.panelContinuousMoveItemSettings.Visible = false;
            }
            else
            {
                // nop
            }
            // Needed because both field enabling and validation depend on the selected type. For
            // example, switching from GotoPreset with both flags off to Dwell turns OK from
            // disabled to enabled.
            UpdateControls();
        }

        /// <summary>
        /// This handler and each one below are routed into UpdateControls, so OK's state follows
        /// the input after every keystroke, spinner step or checkbox click.
        /// </summary>
        private void textBoxDwellTime_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void checkBoxGotoPresetItemHasNumber_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void numericUpDownGotoPresetItemNumber_ValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void checkBoxGotoPresetItemHasName_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void textBoxGotoPresetItemName_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void checkBoxAbsoluteMoveItemHasPanTiltPosition_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void numericUpDownAbsoluteMoveItemPanPosition_ValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void numericUpDownAbsoluteMoveItemTiltPosition_ValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void checkBoxAbsoluteMoveItemHasZoomPosition_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void numericUpDownAbsoluteMoveItemZoomPosition_ValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Copies the device's current PTZ status into the absolute-move fields. PtzGetStatus is
        /// called with true, and the fields change only if the call succeeds and returns a non-null
        /// vector; otherwise the click does nothing and shows no message. The vector is passed
        /// through ConvertFromGenericToGuiPosition(false) first, and the converted values, not the
        /// raw status, fill the spinners.
        /// </summary>
        private void buttonAbsoluteMoveItemReadActualPosition_Click(object sender, EventArgs e)
        {
            Obnenex.PtzVector position;
            if (_device.PtzGetStatus(true, out position) && position != null)
            {
                position = position.ConvertFromGenericToGuiPosition(false);
                // The checkbox and Enabled states are copied from the device as well, so a status
                // without zoom turns the zoom flag off. A checkbox change raises CheckedChanged,
                // which runs UpdateControls again.
                this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Checked = position.HasPanTilt;
                this.numericUpDownAbsoluteMoveItemPanPosition.Enabled = position.HasPanTilt;
                this.numericUpDownAbsoluteMoveItemPanPosition.Text = position.HasPanTilt ? position.PanTilt.X.ToString() : "0";
                this.numericUpDownAbsoluteMoveItemTiltPosition.Enabled = position.HasPanTilt;
                this.numericUpDownAbsoluteMoveItemTiltPosition.Text = position.HasPanTilt ? position.PanTilt.Y.ToString() : "0";
                this.checkBoxAbsoluteMoveItemHasZoomPosition.Checked = position.HasZoom;
                this.numericUpDownAbsoluteMoveItemZoomPosition.Enabled = position.HasZoom;
                this.numericUpDownAbsoluteMoveItemZoomPosition.Text = position.HasZoom ? position.Zoom.X.ToString() : "0";
            }
        }

        private void checkBoxRelativeMoveItemHasPanTiltTranslation_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void numericUpDownRelativeMoveItemPanTranslation_ValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void numericUpDownRelativeMoveItemTiltTranslation_ValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void checkBoxRelativeMoveItemHasZoomTranslation_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void numericUpDownRelativeMoveItemZoomTranslation_ValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void checkBoxContinuousMoveItemHasPanTiltSpeed_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void numericUpDownContinuousMoveItemPanSpeed_ValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void numericUpDownContinuousMoveItemTiltSpeed_ValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void checkBoxContinuousMoveItemHasZoomSpeed_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void numericUpDownContinuousMoveItemZoomSpeed_ValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private bool ValidateInput()
        {
            int dwellTime;
            // The dwell time is checked first, for every type. For example, "0", "600001", "" and
            // "5s" all fail, while "5000" passes.
            if (!int.TryParse(this.textBoxDwellTime.Text, out dwellTime) || dwellTime < DwellTime_MinValue || dwellTime > DwellTime_MaxValue)
            {
                return false;
            }
            if (this.comboBoxItemType.Text == "GotoPreset")
            {
                // A preset needs a number, a name or both; with both flags off the check fails.
                if (!this.checkBoxGotoPresetItemHasNumber.Checked && !this.checkBoxGotoPresetItemHasName.Checked)
                {
                    return false;
                }
                if (this.checkBoxGotoPresetItemHasNumber.Checked)
                {
                    int number;
                    // Checked against the constants rather than relying on the spinner's own
                    // bounds, because the typed text may not yet have been committed to Value.
                    if (!int.TryParse(this.numericUpDownGotoPresetItemNumber.Text, out number) || number < GotoPreset_Number_MinValue
                        || number > GotoPreset_Number_MaxValue)
                    {
                        return false;
                    }
                }
                // An empty name fails only while the name flag is on. A name made only of spaces
                // passes, because only null or empty is rejected.
                if (this.checkBoxGotoPresetItemHasName.Checked && string.IsNullOrEmpty(this.textBoxGotoPresetItemName.Text))
                {
                    return false;
                }
                return true;
            }
            else if (this.comboBoxItemType.Text == "AbsoluteMove")
            {
                // At least one of pan/tilt and zoom must be included. The single pan/tilt flag
                // controls both the pan check and the tilt check, so those two values are always
                // validated together.
                if (!this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Checked && !this.checkBoxAbsoluteMoveItemHasZoomPosition.Checked)
                {
                    return false;
                }
                if (this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Checked)
                {
                    Obnenex.ValueString panPos = new Obnenex.ValueString(this.numericUpDownAbsoluteMoveItemPanPosition.Text);
                    double number;
                    if (!panPos.TryToDouble(out number) || number < AbsoluteMove_PanPosition_MinValue || number > AbsoluteMove_PanPosition_MaxValue)
                    {
                        return false;
                    }
                }
                if (this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Checked)
                {
                    Obnenex.ValueString tiltPos = new Obnenex.ValueString(this.numericUpDownAbsoluteMoveItemTiltPosition.Text);
                    double number;
                    if (!tiltPos.TryToDouble(out number) || number < AbsoluteMove_TiltPosition_MinValue || number > AbsoluteMove_TiltPosition_MaxValue)
                    {
                        return false;
                    }
                }
                if (this.checkBoxAbsoluteMoveItemHasZoomPosition.Checked)
                {
                    Obnenex.ValueString zoomPos = new Obnenex.ValueString(this.numericUpDownAbsoluteMoveItemZoomPosition.Text);
                    double number;
                    // Absolute zoom must be 0..100, so for example -1 fails here.
                    if (!zoomPos.TryToDouble(out number) || number < AbsoluteMove_ZoomPosition_MinValue || number > AbsoluteMove_ZoomPosition_MaxValue)
                    {
                        return false;
                    }
                }
                return true;
            }
            else if (this.comboBoxItemType.Text == "RelativeMove")
            {
                // Uses the same rules as AbsoluteMove but against the RelativeMove limits. For
                // example, a zoom of -50 passes here but would fail the absolute 0..100 check.
                if (!this.checkBoxRelativeMoveItemHasPanTiltTranslation.Checked && !this.checkBoxRelativeMoveItemHasZoomTranslation.Checked)
                {
                    return false;
                }
                if (this.checkBoxRelativeMoveItemHasPanTiltTranslation.Checked)
                {
                    Obnenex.ValueString panTranslate = new Obnenex.ValueString(this.numericUpDownRelativeMoveItemPanTranslation.Text);
                    double number;
                    if (!panTranslate.TryToDouble(out number) || number < RelativeMove_PanTranslation_MinValue || number > RelativeMove_PanTranslation_MaxValue)
                    {
                        return false;
                    }
                }
                if (this.checkBoxRelativeMoveItemHasPanTiltTranslation.Checked)
                {
                    Obnenex.ValueString tiltTranslate = new Obnenex.ValueString(this.numericUpDownRelativeMoveItemTiltTranslation.Text);
                    double number;
                    if (!tiltTranslate.TryToDouble(out number) || number < RelativeMove_TiltTranslation_MinValue || number > RelativeMove_TiltTranslation_MaxValue)
                    {
                        return false;
                    }
                }
                if (this.checkBoxRelativeMoveItemHasZoomTranslation.Checked)
                {
                    Obnenex.ValueString zoomTranslate = new Obnenex.ValueString(this.numericUpDownRelativeMoveItemZoomTranslation.Text);
                    double number;
                    if (!zoomTranslate.TryToDouble(out number) || number < RelativeMove_ZoomTranslation_MinValue || number > RelativeMove_ZoomTranslation_MaxValue)
                    {
                        return false;
                    }
                }
                return true;
            }
            else if (this.comboBoxItemType.Text == "ContinuousMove")
            {
                // Uses the same rules again with the speed limits of ±100 on every axis. A pan
                // value of 150 fails here even though it would be a valid relative pan.
                if (!this.checkBoxContinuousMoveItemHasPanTiltSpeed.Checked && !this.checkBoxContinuousMoveItemHasZoomSpeed.Checked)
                {
                    return false;
                }
                if (this.checkBoxContinuousMoveItemHasPanTiltSpeed.Checked)
                {
                    Obnenex.ValueString panSpeed = new Obnenex.ValueString(this.numericUpDownContinuousMoveItemPanSpeed.Text);
                    double number;
                    if (!panSpeed.TryToDouble(out number) || number < ContinuousMove_PanSpeed_MinValue || number > ContinuousMove_PanSpeed_MaxValue)
                    {
                        return false;
                    }
                }
                if (this.checkBoxContinuousMoveItemHasPanTiltSpeed.Checked)
                {
                    Obnenex.ValueString tiltSpeed = new Obnenex.ValueString(this.numericUpDownContinuousMoveItemTiltSpeed.Text);
                    double number;
                    if (!tiltSpeed.TryToDouble(out number) || number < ContinuousMove_TiltSpeed_MinValue || number > ContinuousMove_TiltSpeed_MaxValue)
                    {
                        return false;
                    }
                }
                if (this.checkBoxContinuousMoveItemHasZoomSpeed.Checked)
                {
                    Obnenex.ValueString zoomSpeed = new Obnenex.ValueString(this.numericUpDownContinuousMoveItemZoomSpeed.Text);
                    double number;
                    if (!zoomSpeed.TryToDouble(out number) || number < ContinuousMove_ZoomSpeed_MinValue || number > ContinuousMove_ZoomSpeed_MaxValue)
                    {
                        return false;
                    }
                }
                return true;
            }
            else if (this.comboBoxItemType.Text == "Dwell")
            {
                // Dwell has no other fields, so the dwell time check above is all it needs.
                return true;
            }
            else
            {
                // Reached when nothing is selected and the combo text is empty, which keeps OK
                // disabled.
                return false;
            }
        }

        /// <summary>
        /// Only the fields of the selected type are toggled. Hidden panels keep whatever Enabled
        /// state they last had until their type is selected, and selecting it runs this method
        /// again. The method always ends by setting OK's Enabled from ValidateInput.
        /// </summary>
        private void UpdateControls()
        {
            if (this.comboBoxItemType.Text == "GotoPreset")
            {
                this.numericUpDownGotoPresetItemNumber.Enabled = this.checkBoxGotoPresetItemHasNumber.Checked;
                // The name box's Enabled is set only here, so it follows the Has name checkbox
                // once this method has run.
                this.textBoxGotoPresetItemName.Enabled = this.checkBoxGotoPresetItemHasName.Checked;
            }
            else if (this.comboBoxItemType.Text == "AbsoluteMove")
            {
                // Pan and tilt both follow the single pan/tilt checkbox, matching the way
                // ValidateInput and GetItem treat them as a pair.
                this.numericUpDownAbsoluteMoveItemPanPosition.Enabled = this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Checked;
                this.numericUpDownAbsoluteMoveItemTiltPosition.Enabled = this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Checked;
                this.numericUpDownAbsoluteMoveItemZoomPosition.Enabled = this.checkBoxAbsoluteMoveItemHasZoomPosition.Checked;
            }
            else if (this.comboBoxItemType.Text == "RelativeMove")
            {
                this.numericUpDownRelativeMoveItemPanTranslation.Enabled = this.checkBoxRelativeMoveItemHasPanTiltTranslation.Checked;
                this.numericUpDownRelativeMoveItemTiltTranslation.Enabled = this.checkBoxRelativeMoveItemHasPanTiltTranslation.Checked;
                this.numericUpDownRelativeMoveItemZoomTranslation.Enabled = this.checkBoxRelativeMoveItemHasZoomTranslation.Checked;
            }
            else if (this.comboBoxItemType.Text == "ContinuousMove")
            {
                this.numericUpDownContinuousMoveItemPanSpeed.Enabled = this.checkBoxContinuousMoveItemHasPanTiltSpeed.Checked;
                this.numericUpDownContinuousMoveItemTiltSpeed.Enabled = this.checkBoxContinuousMoveItemHasPanTiltSpeed.Checked;
                this.numericUpDownContinuousMoveItemZoomSpeed.Enabled = this.checkBoxContinuousMoveItemHasZoomSpeed.Checked;            
            }
            else if (this.comboBoxItemType.Text == "Dwell")
            {
                // nop
            }
            else
            {
                // nop
            }
            // This is the only line that enables or disables OK, so any new input control must
            // call UpdateControls from its change event, or OK may stay in a stale state.
            this.okButton.Enabled = ValidateInput();
        }

        /// <summary>
        /// Builds a new item from the current controls, or returns null if ValidateInput fails, so
        /// callers must check for null. Components whose flag is off are passed with their flag
        /// false and a value of 0 (or an empty name). For example, pan/tilt on at 10 and -5 with
        /// zoom off produces PtzVector(true, 10, -5, false, 0).
        /// </summary>
        public ServerSideTour.Item GetItem()
        {
            if (!ValidateInput())
            {
                return null;
            }
            // Safe to parse without TryParse, because ValidateInput has just accepted this text as
            // an integer from 1 to 600000. Every item type's constructor receives this value.
            int dwellTime = int.Parse(this.textBoxDwellTime.Text);
            if (this.comboBoxItemType.Text == "GotoPreset")
            {
                // The Has flags mirror the checkboxes directly. When a flag is off, the number is
                // replaced by 0 and the name by an empty string, whatever the controls still show.
                Obnenex.PtzPreset preset = new Obnenex.PtzPreset(this.checkBoxGotoPresetItemHasNumber.Checked,
                    this.checkBoxGotoPresetItemHasNumber.Checked ? int.Parse(this.numericUpDownGotoPresetItemNumber.Text) : 0,
                    this.checkBoxGotoPresetItemHasName.Checked,
                    this.checkBoxGotoPresetItemHasName.Checked ? this.textBoxGotoPresetItemName.Text : "");
                return new ServerSideTour.GotoPresetItem(preset, dwellTime);
            }
            else if (this.comboBoxItemType.Text == "AbsoluteMove")
            {
                Obnenex.PtzVector position = new Obnenex.PtzVector(this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Checked,
                    this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Checked ? new Obnenex.ValueString(this.numericUpDownAbsoluteMoveItemPanPosition.Text).ToDouble() : 0.0,
                    this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Checked ? new Obnenex.ValueString(this.numericUpDownAbsoluteMoveItemTiltPosition.Text).ToDouble() : 0.0,
                    this.checkBoxAbsoluteMoveItemHasZoomPosition.Checked,
                    this.checkBoxAbsoluteMoveItemHasZoomPosition.Checked ? new Obnenex.ValueString(this.numericUpDownAbsoluteMoveItemZoomPosition.Text).ToDouble() : 0.0);
                // Absolute and relative items are built with a null speed; the dialog has no speed
                // field for them.
                Obnenex.PtzSpeed speed = null;
                return new ServerSideTour.AbsoluteMoveItem(position, speed, dwellTime);
            }
            else if (this.comboBoxItemType.Text == "RelativeMove")
            {
                Obnenex.PtzVector translation = new Obnenex.PtzVector(this.checkBoxRelativeMoveItemHasPanTiltTranslation.Checked,
                    this.checkBoxRelativeMoveItemHasPanTiltTranslation.Checked ? new Obnenex.ValueString(this.numericUpDownRelativeMoveItemPanTranslation.Text).ToDouble() : 0.0,
                    this.checkBoxRelativeMoveItemHasPanTiltTranslation.Checked ? new Obnenex.ValueString(this.numericUpDownRelativeMoveItemTiltTranslation.Text).ToDouble() : 0.0,
                    this.checkBoxRelativeMoveItemHasZoomTranslation.Checked,
                    this.checkBoxRelativeMoveItemHasZoomTranslation.Checked ? new Obnenex.ValueString(this.numericUpDownRelativeMoveItemZoomTranslation.Text).ToDouble() : 0.0);
                Obnenex.PtzSpeed speed = null;
                return new ServerSideTour.RelativeMoveItem(translation, speed, dwellTime);
            }
            else if (this.comboBoxItemType.Text == "ContinuousMove")
            {
                // The speed is the continuous item's only payload and is built with the same flag,
                // pan, tilt, flag, zoom argument order used for the PtzVector instances above.
                Obnenex.PtzSpeed speed = new Obnenex.PtzSpeed(this.checkBoxContinuousMoveItemHasPanTiltSpeed.Checked,
                    this.checkBoxContinuousMoveItemHasPanTiltSpeed.Checked ? new Obnenex.ValueString(this.numericUpDownContinuousMoveItemPanSpeed.Text).ToDouble() : 0.0,
                    this.checkBoxContinuousMoveItemHasPanTiltSpeed.Checked ? new Obnenex.ValueString(this.numericUpDownContinuousMoveItemTiltSpeed.Text).ToDouble() : 0.0,
                    this.checkBoxContinuousMoveItemHasZoomSpeed.Checked,
                    this.checkBoxContinuousMoveItemHasZoomSpeed.Checked ? new Obnenex.ValueString(this.numericUpDownContinuousMoveItemZoomSpeed.Text).ToDouble() : 0.0);
                return new ServerSideTour.ContinuousMoveItem(speed, dwellTime);
            }
            else if (this.comboBoxItemType.Text == "Dwell")
            {
                // A dwell item carries only the dwell time.
                return new ServerSideTour.DwellItem(dwellTime);
            }
            else
            {
                // Matches ValidateInput's final branch for empty combo text; in practice the
                // validation at the top already returns null first.
                return null;
            }
        }

        /// <summary>
        /// Disposes the designer's components container only when called with disposing true and
        /// the container exists, then lets the base Form release its child controls.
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
        /// Builds the layout. Each NumericUpDown is wrapped in BeginInit/EndInit and each container
        /// in SuspendLayout/ResumeLayout, so property assignments are applied together. It wires
        /// every change event to the handlers above, places the four settings panels at separate
        /// spots inside panelItemSettings, and registers OK and Cancel as the form's accept and
        /// cancel buttons. The spinner Minimum/Maximum values set here are replaced in Load. The
        /// absolute zoom spinner is given no bounds here, so until Load it keeps the NumericUpDown
        /// defaults of 0..100.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelBottom = new Panel();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.comboBoxItemType = new ComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.textBoxDwellTime = new TextBox();
            this.groupBoxItemSettings = new GroupBox();
            this.panelItemSettings = new Panel();
            this.panelRelativeMoveItemSettings = new Panel();
            this.numericUpDownRelativeMoveItemZoomTranslation = new NumericUpDown();
            this.numericUpDownRelativeMoveItemTiltTranslation = new NumericUpDown();
            this.numericUpDownRelativeMoveItemPanTranslation = new NumericUpDown();
            this.labelRelativeMoveItemZoomTranslationInfo = new Label();
            this.labelRelativeMoveItemTiltTranslationInfo = new Label();
            this.labelRelativeMoveItemPanTranslationInfo = new Label();
            this.checkBoxRelativeMoveItemHasZoomTranslation = new CheckBox();
            this.checkBoxRelativeMoveItemHasPanTiltTranslation = new CheckBox();
            this.panelContinuousMoveItemSettings = new Panel();
            this.numericUpDownContinuousMoveItemZoomSpeed = new NumericUpDown();
            this.numericUpDownContinuousMoveItemTiltSpeed = new NumericUpDown();
            this.numericUpDownContinuousMoveItemPanSpeed = new NumericUpDown();
            this.labelContinuousMoveItemZoomSpeedInfo = new Label();
            this.labelContinuousMoveItemTiltSpeedInfo = new Label();
            this.labelContinuousMoveItemPanSpeedInfo = new Label();
            this.checkBoxContinuousMoveItemHasZoomSpeed = new CheckBox();
            this.checkBoxContinuousMoveItemHasPanTiltSpeed = new CheckBox();
            this.panelAbsoluteMoveItemSettings = new Panel();
            this.numericUpDownAbsoluteMoveItemZoomPosition = new NumericUpDown();
            this.numericUpDownAbsoluteMoveItemTiltPosition = new NumericUpDown();
            this.numericUpDownAbsoluteMoveItemPanPosition = new NumericUpDown();
            this.buttonAbsoluteMoveItemReadActualPosition = new Button();
            this.labelAbsoluteMoveItemZoomPositionInfo = new Label();
            this.labelAbsoluteMoveItemTiltPositionInfo = new Label();
            this.labelAbsoluteMoveItemPanPositionInfo = new Label();
            this.checkBoxAbsoluteMoveItemHasZoomPosition = new CheckBox();
            this.checkBoxAbsoluteMoveItemHasPanTiltPosition = new CheckBox();
            this.panelGotoPresetItemSettings = new Panel();
            this.numericUpDownGotoPresetItemNumber = new NumericUpDown();
            this.textBoxGotoPresetItemName = new TextBox();
            this.checkBoxGotoPresetItemHasName = new CheckBox();
            this.checkBoxGotoPresetItemHasNumber = new CheckBox();
            this.label6 = new Label();
            this.panelBottom.SuspendLayout();
            this.groupBoxItemSettings.SuspendLayout();
            this.panelItemSettings.SuspendLayout();
            this.panelRelativeMoveItemSettings.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownRelativeMoveItemZoomTranslation)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownRelativeMoveItemTiltTranslation)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownRelativeMoveItemPanTranslation)).BeginInit();
            this.panelContinuousMoveItemSettings.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownContinuousMoveItemZoomSpeed)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownContinuousMoveItemTiltSpeed)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownContinuousMoveItemPanSpeed)).BeginInit();
            this.panelAbsoluteMoveItemSettings.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownAbsoluteMoveItemZoomPosition)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownAbsoluteMoveItemTiltPosition)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownAbsoluteMoveItemPanPosition)).BeginInit();
            this.panelGotoPresetItemSettings.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownGotoPresetItemNumber)).BeginInit();
            this.SuspendLayout();
            //
            // panelBottom
            //
            this.panelBottom.Controls.Add(this.cancelButton);
            this.panelBottom.Controls.Add(this.okButton);
            this.panelBottom.Dock = DockStyle.Bottom;
            this.panelBottom.Location = new Point(0, 273);
            this.panelBottom.Margin = new Padding(2, 3, 2, 3);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new Size(485, 50);
            this.panelBottom.TabIndex = 8;
            //
            // cancelButton
            //
            this.cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(398, 3);
            this.cancelButton.Margin = new Padding(2, 3, 2, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(74, 23);
            this.cancelButton.TabIndex = 26;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            //
            // okButton
            //
            this.okButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.okButton.Location = new Point(317, 3);
            this.okButton.Margin = new Padding(2, 3, 2, 3);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(74, 23);
            this.okButton.TabIndex = 25;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            //
            // comboBoxItemType
            //
            this.comboBoxItemType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBoxItemType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxItemType.FormattingEnabled = true;
            this.comboBoxItemType.Location = new Point(96, 31);
            this.comboBoxItemType.Margin = new Padding(2, 1, 2, 1);
            this.comboBoxItemType.Name = "comboBoxItemType";
            this.comboBoxItemType.Size = new Size(356, 21);
            this.comboBoxItemType.TabIndex = 9;
            this.comboBoxItemType.SelectedIndexChanged += new EventHandler(this.comboBoxItemType_SelectedIndexChanged);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(30, 32);
            this.label1.Margin = new Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(50, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "Item type";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new Point(30, 62);
            this.label2.Margin = new Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(55, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "Dwell time";
            //
            // textBoxDwellTime
            //
            this.textBoxDwellTime.Location = new Point(96, 60);
            this.textBoxDwellTime.Margin = new Padding(2, 3, 2, 3);
            this.textBoxDwellTime.Name = "textBoxDwellTime";
            this.textBoxDwellTime.Size = new Size(100, 20);
            this.textBoxDwellTime.TabIndex = 14;
            this.textBoxDwellTime.TextChanged += new EventHandler(this.textBoxDwellTime_TextChanged);
            //
            // groupBoxItemSettings
            //
            this.groupBoxItemSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBoxItemSettings.Controls.Add(this.panelItemSettings);
            this.groupBoxItemSettings.Location = new Point(96, 94);
            this.groupBoxItemSettings.Margin = new Padding(2);
            this.groupBoxItemSettings.Name = "groupBoxItemSettings";
            this.groupBoxItemSettings.Padding = new Padding(2);
            this.groupBoxItemSettings.Size = new Size(355, 150);
            this.groupBoxItemSettings.TabIndex = 15;
            this.groupBoxItemSettings.TabStop = false;
            this.groupBoxItemSettings.Text = "Item specific settings";
            //
            // panelItemSettings
            //
            this.panelItemSettings.Controls.Add(this.panelRelativeMoveItemSettings);
            this.panelItemSettings.Controls.Add(this.panelContinuousMoveItemSettings);
            this.panelItemSettings.Controls.Add(this.panelAbsoluteMoveItemSettings);
            this.panelItemSettings.Controls.Add(this.panelGotoPresetItemSettings);
            this.panelItemSettings.Dock = DockStyle.Fill;
            this.panelItemSettings.Location = new Point(2, 15);
            this.panelItemSettings.Margin = new Padding(2, 1, 2, 1);
            this.panelItemSettings.Name = "panelItemSettings";
            this.panelItemSettings.Padding = new Padding(10);
            this.panelItemSettings.Size = new Size(351, 133);
            this.panelItemSettings.TabIndex = 12;
            //
            // panelRelativeMoveItemSettings
            //
            this.panelRelativeMoveItemSettings.Controls.Add(this.numericUpDownRelativeMoveItemZoomTranslation);
            this.panelRelativeMoveItemSettings.Controls.Add(this.numericUpDownRelativeMoveItemTiltTranslation);
            this.panelRelativeMoveItemSettings.Controls.Add(this.numericUpDownRelativeMoveItemPanTranslation);
            this.panelRelativeMoveItemSettings.Controls.Add(this.labelRelativeMoveItemZoomTranslationInfo);
            this.panelRelativeMoveItemSettings.Controls.Add(this.labelRelativeMoveItemTiltTranslationInfo);
            this.panelRelativeMoveItemSettings.Controls.Add(this.labelRelativeMoveItemPanTranslationInfo);
            this.panelRelativeMoveItemSettings.Controls.Add(this.checkBoxRelativeMoveItemHasZoomTranslation);
            this.panelRelativeMoveItemSettings.Controls.Add(this.checkBoxRelativeMoveItemHasPanTiltTranslation);
            this.panelRelativeMoveItemSettings.Location = new Point(12, 164);
            this.panelRelativeMoveItemSettings.Margin = new Padding(2, 1, 2, 1);
            this.panelRelativeMoveItemSettings.Name = "panelRelativeMoveItemSettings";
            this.panelRelativeMoveItemSettings.Size = new Size(337, 70);
            this.panelRelativeMoveItemSettings.TabIndex = 5;
            //
            // numericUpDownRelativeMoveItemZoomTranslation
            //
            this.numericUpDownRelativeMoveItemZoomTranslation.DecimalPlaces = 3;
            this.numericUpDownRelativeMoveItemZoomTranslation.Location = new Point(130, 47);
            this.numericUpDownRelativeMoveItemZoomTranslation.Minimum = new decimal(new int[] { 100, 0, 0, int.MinValue });
            this.numericUpDownRelativeMoveItemZoomTranslation.Name = "numericUpDownRelativeMoveItemZoomTranslation";
            this.numericUpDownRelativeMoveItemZoomTranslation.Size = new Size(100, 20);
            this.numericUpDownRelativeMoveItemZoomTranslation.TabIndex = 22;
            this.numericUpDownRelativeMoveItemZoomTranslation.ValueChanged += new EventHandler(this.numericUpDownRelativeMoveItemZoomTranslation_ValueChanged);
            //
            // numericUpDownRelativeMoveItemTiltTranslation
            //
            this.numericUpDownRelativeMoveItemTiltTranslation.DecimalPlaces = 3;
            this.numericUpDownRelativeMoveItemTiltTranslation.Location = new Point(130, 24);
            this.numericUpDownRelativeMoveItemTiltTranslation.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
            this.numericUpDownRelativeMoveItemTiltTranslation.Minimum = new decimal(new int[] { 180, 0, 0, int.MinValue });
            this.numericUpDownRelativeMoveItemTiltTranslation.Name = "numericUpDownRelativeMoveItemTiltTranslation";
            this.numericUpDownRelativeMoveItemTiltTranslation.Size = new Size(100, 20);
            this.numericUpDownRelativeMoveItemTiltTranslation.TabIndex = 21;
            this.numericUpDownRelativeMoveItemTiltTranslation.ValueChanged += new EventHandler(this.numericUpDownRelativeMoveItemTiltTranslation_ValueChanged);
            //
            // numericUpDownRelativeMoveItemPanTranslation
            //
            this.numericUpDownRelativeMoveItemPanTranslation.DecimalPlaces = 3;
            this.numericUpDownRelativeMoveItemPanTranslation.Location = new Point(130, 1);
            this.numericUpDownRelativeMoveItemPanTranslation.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
            this.numericUpDownRelativeMoveItemPanTranslation.Minimum = new decimal(new int[] { 180, 0, 0, int.MinValue });
            this.numericUpDownRelativeMoveItemPanTranslation.Name = "numericUpDownRelativeMoveItemPanTranslation";
            this.numericUpDownRelativeMoveItemPanTranslation.Size = new Size(100, 20);
            this.numericUpDownRelativeMoveItemPanTranslation.TabIndex = 20;
            this.numericUpDownRelativeMoveItemPanTranslation.ValueChanged += new EventHandler(this.numericUpDownRelativeMoveItemPanTranslation_ValueChanged);
            //
            // labelRelativeMoveItemZoomTranslationInfo
            //
            this.labelRelativeMoveItemZoomTranslationInfo.AutoSize = true;
            this.labelRelativeMoveItemZoomTranslationInfo.Location = new Point(234, 49);
            this.labelRelativeMoveItemZoomTranslationInfo.Margin = new Padding(2, 0, 2, 0);
            this.labelRelativeMoveItemZoomTranslationInfo.Name = "labelRelativeMoveItemZoomTranslationInfo";
            this.labelRelativeMoveItemZoomTranslationInfo.Size = new Size(86, 13);
            this.labelRelativeMoveItemZoomTranslationInfo.TabIndex = 19;
            this.labelRelativeMoveItemZoomTranslationInfo.Text = "(zoom {0}..{1} %)";
            //
            // labelRelativeMoveItemTiltTranslationInfo
            //
            this.labelRelativeMoveItemTiltTranslationInfo.AutoSize = true;
            this.labelRelativeMoveItemTiltTranslationInfo.Location = new Point(234, 26);
            this.labelRelativeMoveItemTiltTranslationInfo.Margin = new Padding(2, 0, 2, 0);
            this.labelRelativeMoveItemTiltTranslationInfo.Name = "labelRelativeMoveItemTiltTranslationInfo";
            this.labelRelativeMoveItemTiltTranslationInfo.Size = new Size(81, 13);
            this.labelRelativeMoveItemTiltTranslationInfo.TabIndex = 18;
            this.labelRelativeMoveItemTiltTranslationInfo.Text = "(tilt {0}..{1} deg)";
            //
            // labelRelativeMoveItemPanTranslationInfo
            //
            this.labelRelativeMoveItemPanTranslationInfo.AutoSize = true;
            this.labelRelativeMoveItemPanTranslationInfo.Location = new Point(234, 3);
            this.labelRelativeMoveItemPanTranslationInfo.Margin = new Padding(2, 0, 2, 0);
            this.labelRelativeMoveItemPanTranslationInfo.Name = "labelRelativeMoveItemPanTranslationInfo";
            this.labelRelativeMoveItemPanTranslationInfo.Size = new Size(89, 13);
            this.labelRelativeMoveItemPanTranslationInfo.TabIndex = 17;
            this.labelRelativeMoveItemPanTranslationInfo.Text = "(pan {0}..{1} deg)";
            //
            // checkBoxRelativeMoveItemHasZoomTranslation
            //
            this.checkBoxRelativeMoveItemHasZoomTranslation.AutoSize = true;
            this.checkBoxRelativeMoveItemHasZoomTranslation.Location = new Point(0, 49);
            this.checkBoxRelativeMoveItemHasZoomTranslation.Margin = new Padding(2, 3, 2, 3);
            this.checkBoxRelativeMoveItemHasZoomTranslation.Name = "checkBoxRelativeMoveItemHasZoomTranslation";
            this.checkBoxRelativeMoveItemHasZoomTranslation.Size = new Size(112, 17);
            this.checkBoxRelativeMoveItemHasZoomTranslation.TabIndex = 14;
            this.checkBoxRelativeMoveItemHasZoomTranslation.Text = "Has zoom position";
            this.checkBoxRelativeMoveItemHasZoomTranslation.UseVisualStyleBackColor = true;
            this.checkBoxRelativeMoveItemHasZoomTranslation.CheckedChanged += new EventHandler(this.checkBoxRelativeMoveItemHasZoomTranslation_CheckedChanged);
            //
            // checkBoxRelativeMoveItemHasPanTiltTranslation
            //
            this.checkBoxRelativeMoveItemHasPanTiltTranslation.AutoSize = true;
            this.checkBoxRelativeMoveItemHasPanTiltTranslation.Location = new Point(0, 2);
            this.checkBoxRelativeMoveItemHasPanTiltTranslation.Margin = new Padding(2, 3, 2, 3);
            this.checkBoxRelativeMoveItemHasPanTiltTranslation.Name = "checkBoxRelativeMoveItemHasPanTiltTranslation";
            this.checkBoxRelativeMoveItemHasPanTiltTranslation.Size = new Size(120, 17);
            this.checkBoxRelativeMoveItemHasPanTiltTranslation.TabIndex = 12;
            this.checkBoxRelativeMoveItemHasPanTiltTranslation.Text = "Has pan/tilt position";
            this.checkBoxRelativeMoveItemHasPanTiltTranslation.UseVisualStyleBackColor = true;
            this.checkBoxRelativeMoveItemHasPanTiltTranslation.CheckedChanged += new EventHandler(this.checkBoxRelativeMoveItemHasPanTiltTranslation_CheckedChanged);
            //
            // panelContinuousMoveItemSettings
            //
            this.panelContinuousMoveItemSettings.Controls.Add(this.numericUpDownContinuousMoveItemZoomSpeed);
            this.panelContinuousMoveItemSettings.Controls.Add(this.numericUpDownContinuousMoveItemTiltSpeed);
            this.panelContinuousMoveItemSettings.Controls.Add(this.numericUpDownContinuousMoveItemPanSpeed);
            this.panelContinuousMoveItemSettings.Controls.Add(this.labelContinuousMoveItemZoomSpeedInfo);
            this.panelContinuousMoveItemSettings.Controls.Add(this.labelContinuousMoveItemTiltSpeedInfo);
            this.panelContinuousMoveItemSettings.Controls.Add(this.labelContinuousMoveItemPanSpeedInfo);
            this.panelContinuousMoveItemSettings.Controls.Add(this.checkBoxContinuousMoveItemHasZoomSpeed);
            this.panelContinuousMoveItemSettings.Controls.Add(this.checkBoxContinuousMoveItemHasPanTiltSpeed);
            this.panelContinuousMoveItemSettings.Location = new Point(12, 236);
            this.panelContinuousMoveItemSettings.Margin = new Padding(2, 1, 2, 1);
            this.panelContinuousMoveItemSettings.Name = "panelContinuousMoveItemSettings";
            this.panelContinuousMoveItemSettings.Size = new Size(337, 68);
            this.panelContinuousMoveItemSettings.TabIndex = 4;
            //
            // numericUpDownContinuousMoveItemZoomSpeed
            //
            this.numericUpDownContinuousMoveItemZoomSpeed.DecimalPlaces = 3;
            this.numericUpDownContinuousMoveItemZoomSpeed.Location = new Point(130, 47);
            this.numericUpDownContinuousMoveItemZoomSpeed.Minimum = new decimal(new int[] { 100, 0, 0, int.MinValue });
            this.numericUpDownContinuousMoveItemZoomSpeed.Name = "numericUpDownContinuousMoveItemZoomSpeed";
            this.numericUpDownContinuousMoveItemZoomSpeed.Size = new Size(100, 20);
            this.numericUpDownContinuousMoveItemZoomSpeed.TabIndex = 22;
            this.numericUpDownContinuousMoveItemZoomSpeed.ValueChanged += new EventHandler(this.numericUpDownContinuousMoveItemZoomSpeed_ValueChanged);
            //
            // numericUpDownContinuousMoveItemTiltSpeed
            //
            this.numericUpDownContinuousMoveItemTiltSpeed.DecimalPlaces = 3;
            this.numericUpDownContinuousMoveItemTiltSpeed.Location = new Point(130, 24);
            this.numericUpDownContinuousMoveItemTiltSpeed.Minimum = new decimal(new int[] { 100, 0, 0, int.MinValue });
            this.numericUpDownContinuousMoveItemTiltSpeed.Name = "numericUpDownContinuousMoveItemTiltSpeed";
            this.numericUpDownContinuousMoveItemTiltSpeed.Size = new Size(100, 20);
            this.numericUpDownContinuousMoveItemTiltSpeed.TabIndex = 21;
            this.numericUpDownContinuousMoveItemTiltSpeed.ValueChanged += new EventHandler(this.numericUpDownContinuousMoveItemTiltSpeed_ValueChanged);
            //
            // numericUpDownContinuousMoveItemPanSpeed
            //
            this.numericUpDownContinuousMoveItemPanSpeed.DecimalPlaces = 3;
            this.numericUpDownContinuousMoveItemPanSpeed.Location = new Point(130, 1);
            this.numericUpDownContinuousMoveItemPanSpeed.Minimum = new decimal(new int[] { 100, 0, 0, int.MinValue });
            this.numericUpDownContinuousMoveItemPanSpeed.Name = "numericUpDownContinuousMoveItemPanSpeed";
            this.numericUpDownContinuousMoveItemPanSpeed.Size = new Size(100, 20);
            this.numericUpDownContinuousMoveItemPanSpeed.TabIndex = 20;
            this.numericUpDownContinuousMoveItemPanSpeed.ValueChanged += new EventHandler(this.numericUpDownContinuousMoveItemPanSpeed_ValueChanged);
            //
            // labelContinuousMoveItemZoomSpeedInfo
            //
            this.labelContinuousMoveItemZoomSpeedInfo.AutoSize = true;
            this.labelContinuousMoveItemZoomSpeedInfo.Location = new Point(234, 49);
            this.labelContinuousMoveItemZoomSpeedInfo.Margin = new Padding(2, 0, 2, 0);
            this.labelContinuousMoveItemZoomSpeedInfo.Name = "labelContinuousMoveItemZoomSpeedInfo";
            this.labelContinuousMoveItemZoomSpeedInfo.Size = new Size(86, 13);
            this.labelContinuousMoveItemZoomSpeedInfo.TabIndex = 19;
            this.labelContinuousMoveItemZoomSpeedInfo.Text = "(zoom {0}..{1} %)";
            //
            // labelContinuousMoveItemTiltSpeedInfo
            //
            this.labelContinuousMoveItemTiltSpeedInfo.AutoSize = true;
            this.labelContinuousMoveItemTiltSpeedInfo.Location = new Point(234, 26);
            this.labelContinuousMoveItemTiltSpeedInfo.Margin = new Padding(2, 0, 2, 0);
            this.labelContinuousMoveItemTiltSpeedInfo.Name = "labelContinuousMoveItemTiltSpeedInfo";
            this.labelContinuousMoveItemTiltSpeedInfo.Size = new Size(71, 13);
            this.labelContinuousMoveItemTiltSpeedInfo.TabIndex = 18;
            this.labelContinuousMoveItemTiltSpeedInfo.Text = "(tilt {0}..{1} %)";
            //
            // labelContinuousMoveItemPanSpeedInfo
            //
            this.labelContinuousMoveItemPanSpeedInfo.AutoSize = true;
            this.labelContinuousMoveItemPanSpeedInfo.Location = new Point(234, 3);
            this.labelContinuousMoveItemPanSpeedInfo.Margin = new Padding(2, 0, 2, 0);
            this.labelContinuousMoveItemPanSpeedInfo.Name = "labelContinuousMoveItemPanSpeedInfo";
            this.labelContinuousMoveItemPanSpeedInfo.Size = new Size(79, 13);
            this.labelContinuousMoveItemPanSpeedInfo.TabIndex = 17;
            this.labelContinuousMoveItemPanSpeedInfo.Text = "(pan {0}..{1} %)";
            //
            // checkBoxContinuousMoveItemHasZoomSpeed
            //
            this.checkBoxContinuousMoveItemHasZoomSpeed.AutoSize = true;
            this.checkBoxContinuousMoveItemHasZoomSpeed.Location = new Point(0, 48);
            this.checkBoxContinuousMoveItemHasZoomSpeed.Margin = new Padding(2, 3, 2, 3);
            this.checkBoxContinuousMoveItemHasZoomSpeed.Name = "checkBoxContinuousMoveItemHasZoomSpeed";
            this.checkBoxContinuousMoveItemHasZoomSpeed.Size = new Size(105, 17);
            this.checkBoxContinuousMoveItemHasZoomSpeed.TabIndex = 14;
            this.checkBoxContinuousMoveItemHasZoomSpeed.Text = "Has zoom speed";
            this.checkBoxContinuousMoveItemHasZoomSpeed.UseVisualStyleBackColor = true;
            this.checkBoxContinuousMoveItemHasZoomSpeed.CheckedChanged += new EventHandler(this.checkBoxContinuousMoveItemHasZoomSpeed_CheckedChanged);
            //
            // checkBoxContinuousMoveItemHasPanTiltSpeed
            //
            this.checkBoxContinuousMoveItemHasPanTiltSpeed.AutoSize = true;
            this.checkBoxContinuousMoveItemHasPanTiltSpeed.Location = new Point(0, 2);
            this.checkBoxContinuousMoveItemHasPanTiltSpeed.Margin = new Padding(2, 3, 2, 3);
            this.checkBoxContinuousMoveItemHasPanTiltSpeed.Name = "checkBoxContinuousMoveItemHasPanTiltSpeed";
            this.checkBoxContinuousMoveItemHasPanTiltSpeed.Size = new Size(113, 17);
            this.checkBoxContinuousMoveItemHasPanTiltSpeed.TabIndex = 12;
            this.checkBoxContinuousMoveItemHasPanTiltSpeed.Text = "Has pan/tilt speed";
            this.checkBoxContinuousMoveItemHasPanTiltSpeed.UseVisualStyleBackColor = true;
            this.checkBoxContinuousMoveItemHasPanTiltSpeed.CheckedChanged += new EventHandler(this.checkBoxContinuousMoveItemHasPanTiltSpeed_CheckedChanged);
            //
            // panelAbsoluteMoveItemSettings
            //
            this.panelAbsoluteMoveItemSettings.Controls.Add(this.numericUpDownAbsoluteMoveItemZoomPosition);
            this.panelAbsoluteMoveItemSettings.Controls.Add(this.numericUpDownAbsoluteMoveItemTiltPosition);
            this.panelAbsoluteMoveItemSettings.Controls.Add(this.numericUpDownAbsoluteMoveItemPanPosition);
            this.panelAbsoluteMoveItemSettings.Controls.Add(this.buttonAbsoluteMoveItemReadActualPosition);
            this.panelAbsoluteMoveItemSettings.Controls.Add(this.labelAbsoluteMoveItemZoomPositionInfo);
            this.panelAbsoluteMoveItemSettings.Controls.Add(this.labelAbsoluteMoveItemTiltPositionInfo);
            this.panelAbsoluteMoveItemSettings.Controls.Add(this.labelAbsoluteMoveItemPanPositionInfo);
            this.panelAbsoluteMoveItemSettings.Controls.Add(this.checkBoxAbsoluteMoveItemHasZoomPosition);
            this.panelAbsoluteMoveItemSettings.Controls.Add(this.checkBoxAbsoluteMoveItemHasPanTiltPosition);
            this.panelAbsoluteMoveItemSettings.Location = new Point(12, 62);
            this.panelAbsoluteMoveItemSettings.Margin = new Padding(2, 1, 2, 1);
            this.panelAbsoluteMoveItemSettings.Name = "panelAbsoluteMoveItemSettings";
            this.panelAbsoluteMoveItemSettings.Size = new Size(337, 100);
            this.panelAbsoluteMoveItemSettings.TabIndex = 3;
            //
            // numericUpDownAbsoluteMoveItemZoomPosition
            //
            this.numericUpDownAbsoluteMoveItemZoomPosition.DecimalPlaces = 3;
            this.numericUpDownAbsoluteMoveItemZoomPosition.Location = new Point(130, 48);
            this.numericUpDownAbsoluteMoveItemZoomPosition.Name = "numericUpDownAbsoluteMoveItemZoomPosition";
            this.numericUpDownAbsoluteMoveItemZoomPosition.Size = new Size(100, 20);
            this.numericUpDownAbsoluteMoveItemZoomPosition.TabIndex = 29;
            this.numericUpDownAbsoluteMoveItemZoomPosition.ValueChanged += new EventHandler(this.numericUpDownAbsoluteMoveItemZoomPosition_ValueChanged);
            //
            // numericUpDownAbsoluteMoveItemTiltPosition
            //
            this.numericUpDownAbsoluteMoveItemTiltPosition.DecimalPlaces = 3;
            this.numericUpDownAbsoluteMoveItemTiltPosition.Location = new Point(130, 24);
            this.numericUpDownAbsoluteMoveItemTiltPosition.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
            this.numericUpDownAbsoluteMoveItemTiltPosition.Minimum = new decimal(new int[] { 180, 0, 0, int.MinValue });
            this.numericUpDownAbsoluteMoveItemTiltPosition.Name = "numericUpDownAbsoluteMoveItemTiltPosition";
            this.numericUpDownAbsoluteMoveItemTiltPosition.Size = new Size(100, 20);
            this.numericUpDownAbsoluteMoveItemTiltPosition.TabIndex = 28;
            this.numericUpDownAbsoluteMoveItemTiltPosition.ValueChanged += new EventHandler(this.numericUpDownAbsoluteMoveItemTiltPosition_ValueChanged);
            //
            // numericUpDownAbsoluteMoveItemPanPosition
            //
            this.numericUpDownAbsoluteMoveItemPanPosition.DecimalPlaces = 3;
            this.numericUpDownAbsoluteMoveItemPanPosition.Location = new Point(130, 1);
            this.numericUpDownAbsoluteMoveItemPanPosition.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
            this.numericUpDownAbsoluteMoveItemPanPosition.Minimum = new decimal(new int[] { 180, 0, 0, int.MinValue });
            this.numericUpDownAbsoluteMoveItemPanPosition.Name = "numericUpDownAbsoluteMoveItemPanPosition";
            this.numericUpDownAbsoluteMoveItemPanPosition.Size = new Size(100, 20);
            this.numericUpDownAbsoluteMoveItemPanPosition.TabIndex = 27;
            this.numericUpDownAbsoluteMoveItemPanPosition.ValueChanged += new EventHandler(this.numericUpDownAbsoluteMoveItemPanPosition_ValueChanged);
            //
            // buttonAbsoluteMoveItemReadActualPosition
            //
            this.buttonAbsoluteMoveItemReadActualPosition.Location = new Point(130, 73);
            this.buttonAbsoluteMoveItemReadActualPosition.Margin = new Padding(2, 3, 2, 3);
            this.buttonAbsoluteMoveItemReadActualPosition.Name = "buttonAbsoluteMoveItemReadActualPosition";
            this.buttonAbsoluteMoveItemReadActualPosition.Size = new Size(100, 23);
            this.buttonAbsoluteMoveItemReadActualPosition.TabIndex = 26;
            this.buttonAbsoluteMoveItemReadActualPosition.Text = "Actual position";
            this.buttonAbsoluteMoveItemReadActualPosition.UseVisualStyleBackColor = true;
            this.buttonAbsoluteMoveItemReadActualPosition.Click += new EventHandler(this.buttonAbsoluteMoveItemReadActualPosition_Click);
            //
            // labelAbsoluteMoveItemZoomPositionInfo
            //
            this.labelAbsoluteMoveItemZoomPositionInfo.AutoSize = true;
            this.labelAbsoluteMoveItemZoomPositionInfo.Location = new Point(234, 49);
            this.labelAbsoluteMoveItemZoomPositionInfo.Margin = new Padding(2, 0, 2, 0);
            this.labelAbsoluteMoveItemZoomPositionInfo.Name = "labelAbsoluteMoveItemZoomPositionInfo";
            this.labelAbsoluteMoveItemZoomPositionInfo.Size = new Size(86, 13);
            this.labelAbsoluteMoveItemZoomPositionInfo.TabIndex = 19;
            this.labelAbsoluteMoveItemZoomPositionInfo.Text = "(zoom {0}..{1} %)";
            //
            // labelAbsoluteMoveItemTiltPositionInfo
            //
            this.labelAbsoluteMoveItemTiltPositionInfo.AutoSize = true;
            this.labelAbsoluteMoveItemTiltPositionInfo.Location = new Point(234, 26);
            this.labelAbsoluteMoveItemTiltPositionInfo.Margin = new Padding(2, 0, 2, 0);
            this.labelAbsoluteMoveItemTiltPositionInfo.Name = "labelAbsoluteMoveItemTiltPositionInfo";
            this.labelAbsoluteMoveItemTiltPositionInfo.Size = new Size(81, 13);
            this.labelAbsoluteMoveItemTiltPositionInfo.TabIndex = 18;
            this.labelAbsoluteMoveItemTiltPositionInfo.Text = "(tilt {0}..{1} deg)";
            //
            // labelAbsoluteMoveItemPanPositionInfo
            //
            this.labelAbsoluteMoveItemPanPositionInfo.AutoSize = true;
            this.labelAbsoluteMoveItemPanPositionInfo.Location = new Point(234, 3);
            this.labelAbsoluteMoveItemPanPositionInfo.Margin = new Padding(2, 0, 2, 0);
            this.labelAbsoluteMoveItemPanPositionInfo.Name = "labelAbsoluteMoveItemPanPositionInfo";
            this.labelAbsoluteMoveItemPanPositionInfo.Size = new Size(89, 13);
            this.labelAbsoluteMoveItemPanPositionInfo.TabIndex = 17;
            this.labelAbsoluteMoveItemPanPositionInfo.Text = "(pan {0}..{1} deg)";
            //
            // checkBoxAbsoluteMoveItemHasZoomPosition
            //
            this.checkBoxAbsoluteMoveItemHasZoomPosition.AutoSize = true;
            this.checkBoxAbsoluteMoveItemHasZoomPosition.Location = new Point(0, 49);
            this.checkBoxAbsoluteMoveItemHasZoomPosition.Margin = new Padding(2, 3, 2, 3);
            this.checkBoxAbsoluteMoveItemHasZoomPosition.Name = "checkBoxAbsoluteMoveItemHasZoomPosition";
            this.checkBoxAbsoluteMoveItemHasZoomPosition.Size = new Size(112, 17);
            this.checkBoxAbsoluteMoveItemHasZoomPosition.TabIndex = 14;
            this.checkBoxAbsoluteMoveItemHasZoomPosition.Text = "Has zoom position";
            this.checkBoxAbsoluteMoveItemHasZoomPosition.UseVisualStyleBackColor = true;
            this.checkBoxAbsoluteMoveItemHasZoomPosition.CheckedChanged += new EventHandler(this.checkBoxAbsoluteMoveItemHasZoomPosition_CheckedChanged);
            //
            // checkBoxAbsoluteMoveItemHasPanTiltPosition
            //
            this.checkBoxAbsoluteMoveItemHasPanTiltPosition.AutoSize = true;
            this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Location = new Point(0, 2);
            this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Margin = new Padding(2, 3, 2, 3);
            this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Name = "checkBoxAbsoluteMoveItemHasPanTiltPosition";
            this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Size = new Size(120, 17);
            this.checkBoxAbsoluteMoveItemHasPanTiltPosition.TabIndex = 12;
            this.checkBoxAbsoluteMoveItemHasPanTiltPosition.Text = "Has pan/tilt position";
            this.checkBoxAbsoluteMoveItemHasPanTiltPosition.UseVisualStyleBackColor = true;
            this.checkBoxAbsoluteMoveItemHasPanTiltPosition.CheckedChanged += new EventHandler(this.checkBoxAbsoluteMoveItemHasPanTiltPosition_CheckedChanged);
            //
            // panelGotoPresetItemSettings
            //
            this.panelGotoPresetItemSettings.Controls.Add(this.numericUpDownGotoPresetItemNumber);
            this.panelGotoPresetItemSettings.Controls.Add(this.textBoxGotoPresetItemName);
            this.panelGotoPresetItemSettings.Controls.Add(this.checkBoxGotoPresetItemHasName);
            this.panelGotoPresetItemSettings.Controls.Add(this.checkBoxGotoPresetItemHasNumber);
            this.panelGotoPresetItemSettings.Location = new Point(12, 11);
            this.panelGotoPresetItemSettings.Margin = new Padding(2, 1, 2, 1);
            this.panelGotoPresetItemSettings.Name = "panelGotoPresetItemSettings";
            this.panelGotoPresetItemSettings.Size = new Size(337, 48);
            this.panelGotoPresetItemSettings.TabIndex = 2;
            //
            // numericUpDownGotoPresetItemNumber
            //
            this.numericUpDownGotoPresetItemNumber.Location = new Point(130, 1);
            this.numericUpDownGotoPresetItemNumber.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.numericUpDownGotoPresetItemNumber.Name = "numericUpDownGotoPresetItemNumber";
            this.numericUpDownGotoPresetItemNumber.Size = new Size(100, 20);
            this.numericUpDownGotoPresetItemNumber.TabIndex = 16;
            this.numericUpDownGotoPresetItemNumber.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownGotoPresetItemNumber.ValueChanged += new EventHandler(this.numericUpDownGotoPresetItemNumber_ValueChanged);
            //
            // textBoxGotoPresetItemName
            //
            this.textBoxGotoPresetItemName.Location = new Point(130, 24);
            this.textBoxGotoPresetItemName.Margin = new Padding(2, 3, 2, 3);
            this.textBoxGotoPresetItemName.Name = "textBoxGotoPresetItemName";
            this.textBoxGotoPresetItemName.Size = new Size(100, 20);
            this.textBoxGotoPresetItemName.TabIndex = 15;
            this.textBoxGotoPresetItemName.TextChanged += new EventHandler(this.textBoxGotoPresetItemName_TextChanged);
            //
            // checkBoxGotoPresetItemHasName
            //
            this.checkBoxGotoPresetItemHasName.AutoSize = true;
            this.checkBoxGotoPresetItemHasName.Location = new Point(0, 25);
            this.checkBoxGotoPresetItemHasName.Margin = new Padding(2, 3, 2, 3);
            this.checkBoxGotoPresetItemHasName.Name = "checkBoxGotoPresetItemHasName";
            this.checkBoxGotoPresetItemHasName.Size = new Size(74, 17);
            this.checkBoxGotoPresetItemHasName.TabIndex = 14;
            this.checkBoxGotoPresetItemHasName.Text = "Has name";
            this.checkBoxGotoPresetItemHasName.UseVisualStyleBackColor = true;
            this.checkBoxGotoPresetItemHasName.CheckedChanged += new EventHandler(this.checkBoxGotoPresetItemHasName_CheckedChanged);
            //
            // checkBoxGotoPresetItemHasNumber
            //
            this.checkBoxGotoPresetItemHasNumber.AutoSize = true;
            this.checkBoxGotoPresetItemHasNumber.Location = new Point(0, 2);
            this.checkBoxGotoPresetItemHasNumber.Margin = new Padding(2, 3, 2, 3);
            this.checkBoxGotoPresetItemHasNumber.Name = "checkBoxGotoPresetItemHasNumber";
            this.checkBoxGotoPresetItemHasNumber.Size = new Size(83, 17);
            this.checkBoxGotoPresetItemHasNumber.TabIndex = 12;
            this.checkBoxGotoPresetItemHasNumber.Text = "Has number";
            this.checkBoxGotoPresetItemHasNumber.UseVisualStyleBackColor = true;
            this.checkBoxGotoPresetItemHasNumber.CheckedChanged += new EventHandler(this.checkBoxGotoPresetItemHasNumber_CheckedChanged);
            //
            // label6
            //
            this.label6.AutoSize = true;
            this.label6.Location = new Point(200, 62);
            this.label6.Margin = new Padding(2, 0, 2, 0);
            this.label6.Name = "label6";
            this.label6.Size = new Size(20, 13);
            this.label6.TabIndex = 18;
            this.label6.Text = "ms";
            //
            // FormServerSideTourItem
            //
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(485, 323);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.groupBoxItemSettings);
            this.Controls.Add(this.textBoxDwellTime);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxItemType);
            this.Controls.Add(this.panelBottom);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Margin = new Padding(2, 1, 2, 1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormServerSideTourItem";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "FormServerSideTourItem";
            this.FormClosing += new FormClosingEventHandler(this.FormServerSideTourItem_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.FormServerSideTourItem_FormClosed);
            this.Load += new EventHandler(this.FormServerSideTourItem_Load);
            this.Shown += new EventHandler(this.FormServerSideTourItem_Shown);
            this.panelBottom.ResumeLayout(false);
            this.groupBoxItemSettings.ResumeLayout(false);
            this.panelItemSettings.ResumeLayout(false);
            this.panelRelativeMoveItemSettings.ResumeLayout(false);
            this.panelRelativeMoveItemSettings.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownRelativeMoveItemZoomTranslation)).EndInit();
            ((ISupportInitialize)(this.numericUpDownRelativeMoveItemTiltTranslation)).EndInit();
            ((ISupportInitialize)(this.numericUpDownRelativeMoveItemPanTranslation)).EndInit();
            this.panelContinuousMoveItemSettings.ResumeLayout(false);
            this.panelContinuousMoveItemSettings.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownContinuousMoveItemZoomSpeed)).EndInit();
            ((ISupportInitialize)(this.numericUpDownContinuousMoveItemTiltSpeed)).EndInit();
            ((ISupportInitialize)(this.numericUpDownContinuousMoveItemPanSpeed)).EndInit();
            this.panelAbsoluteMoveItemSettings.ResumeLayout(false);
            this.panelAbsoluteMoveItemSettings.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownAbsoluteMoveItemZoomPosition)).EndInit();
            ((ISupportInitialize)(this.numericUpDownAbsoluteMoveItemTiltPosition)).EndInit();
            ((ISupportInitialize)(this.numericUpDownAbsoluteMoveItemPanPosition)).EndInit();
            this.panelGotoPresetItemSettings.ResumeLayout(false);
            this.panelGotoPresetItemSettings.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownGotoPresetItemNumber)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
