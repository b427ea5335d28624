/*
 * Builds a custom message box: a caption, an optional icon column, an optional first line, a
 * scrolling list of info lines, an optional checklist of options and an optional last line, all
 * above a row of buttons. Each constructor stores its arguments, turning a MessageBoxButtons value
 * into a MyMessageBox.Button list where needed. It then runs InitializeComponent and
 * CreateButtons, which makes one WinForms button per entry and links that entry to its control and
 * to this form. Load fills in the texts and hides empty sections, and CenterButtons repositions
 * the button row whenever the form resizes. After the box closes, GetOptions reads back which
 * options are checked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Obnenex
{
   public partial class FormMyMessageBox : Form
   {
      /// <summary>
      /// When set, this becomes Owner in Load so that the box centers on that form.
      /// </summary>
      System.Windows.Forms.Form _owner = null;
      List<MyMessageBox.Button> _buttons = new List<MyMessageBox.Button>();
      /// <summary>
      /// Stays false until CreateButtons has made the controls, so CenterButtons does nothing if
      /// SizeChanged fires earlier.
      /// </summary>
      bool _buttonsCreated = false;
      string _firstText = null;
      StringList _infoLines = null;
      /// <summary>
      /// Pairs each option text with its initial checked state; GetOptions later uses the text as
      /// its key.
      /// </summary>
      List<KeyValuePair<string, bool>> _options = null;
      string _lastText = null;
      string _caption = null;
      MessageBoxIcon _icon = MessageBoxIcon.None;

      /// <summary>
      /// Button size, plus the gap used both as the top margin inside panelButtons and as the
      /// horizontal spacing between buttons.
      /// </summary>
      const int ButtonWidth         = 100;
      const int ButtonHeight        = 28;
      const int InterButtonDistance = 16;

      /// <summary>
      /// Without an owner, the box stays centered on the screen.
      /// </summary>
      public FormMyMessageBox(string firstText, StringList infoLines, string lastText, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
      {
         _owner       = null;
         _firstText    = firstText;
         _infoLines   = infoLines;
         _lastText    = lastText;
         _caption     = caption;
         _buttons     = MyMessageBox.Buttons(buttons);
         _icon        = icon;

         InitializeComponent();

         CreateButtons();
      }

      public FormMyMessageBox(System.Windows.Forms.Form owner, string firstText, StringList infoLines, string lastText, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
      {
         _owner       = owner;
         _firstText    = firstText;
         _infoLines   = infoLines;
         _lastText    = lastText;
         _caption     = caption;
         _buttons     = MyMessageBox.Buttons(buttons);
         _icon        = icon;

         InitializeComponent();

         CreateButtons();
      }

      /// <summary>
      /// The caller's button list is kept by reference; CreateButtons sets FormButton and Form on
      /// each of its entries.
      /// </summary>
      public FormMyMessageBox(System.Windows.Forms.Form owner, string firstText, StringList infoLines, string lastText, string caption, List<MyMessageBox.Button> buttons, MessageBoxIcon icon)
      {
         _owner       = owner;
         _firstText    = firstText;
         _infoLines   = infoLines;
         _lastText    = lastText;
         _caption     = caption;
         _buttons     = buttons;
         _icon        = icon;

         InitializeComponent();

         CreateButtons();
      }

      public FormMyMessageBox(System.Windows.Forms.Form owner, string firstText, StringList infoLines, List<KeyValuePair<string, bool>> options, string lastText, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
      {
         _owner       = owner;
         _firstText    = firstText;
         _infoLines   = infoLines;
         _options     = options;
         _lastText    = lastText;
         _caption     = caption;
         _buttons     = MyMessageBox.Buttons(buttons);
         _icon        = icon;

         InitializeComponent();

         CreateButtons();
      }

      public FormMyMessageBox(System.Windows.Forms.Form owner, string firstText, StringList infoLines, List<KeyValuePair<string, bool>> options, string lastText, string caption, List<MyMessageBox.Button> buttons, MessageBoxIcon icon)
      {
         _owner       = owner;
         _firstText    = firstText;
         _infoLines   = infoLines;
         _options     = options;
         _lastText    = lastText;
         _caption     = caption;
         _buttons     = buttons;
         _icon        = icon;

         InitializeComponent();

         CreateButtons();
      }

      private void CreateButtons()
      {
         // Create buttons
         int i = 10000;
         foreach (MyMessageBox.Button button in _buttons)
         {
            i++;

            System.Windows.Forms.Button b = new System.Windows.Forms.Button();

            // Add button to panel
            panelButtons.Controls.Add(b);

            // Position button in panel
            b.Location = new System.Drawing.Point(0, 0 + InterButtonDistance);

            // Name button
            b.Name     = string.Format("button{0}", i);
            // Every button starts at x 0, 16 pixels below the top of the panel; CenterButtons sets
            // Left afterwards.
            b.Size     = new System.Drawing.Size(ButtonWidth, ButtonHeight);
            b.TabIndex = i;
            b.Text     = button.Text;
            b.UseVisualStyleBackColor = true;

            // Register FormButton_Click as handler for click events on this button
            b.Click += button.FormButton_Click;

            // Linking the entry to its control lets CenterButtons read FormButton.Width, and it
            // gives the entry the form it belongs to.
            button.FormButton = b;
            button.Form = this;
         }

         // Must be set before CenterButtons runs, because that method returns early otherwise.
         _buttonsCreated = true;

         // Center buttons
         CenterButtons();
      }

      private void FormMyMessageBox_Load(object sender, EventArgs e)
      {
         // Default: Center MessageBox on screen
         this.StartPosition = FormStartPosition.CenterScreen;

         // If a form is registered as MessageBox owner, center MessageBox on owner
         if (_owner != null)
         {
            // Owner is assigned here rather than in the constructor, and CenterParent places the
            // box over it.
            this.Owner = _owner;
            this.StartPosition = FormStartPosition.CenterParent;
         }

         // Show caption
         ShowCaption();

         // Show or hide icon
         ShowOrHideIcon();

         // Each of these steps except ShowInfo hides its own panel when it has nothing to show,
         // and docking then closes the gap.
         ShowFirstLine();
         ShowInfo();
         ShowOptions();
         ShowLastLine();
      }

      private void FormMyMessageBox_Shown(object sender, EventArgs e)
      {
      }

      private void FormMyMessageBox_FormClosing(object sender, FormClosingEventArgs e)
      {
      }

      private void FormMyMessageBox_FormClosed(object sender, FormClosedEventArgs e)
      {
      }

      private void panelIcon_Paint(object sender, PaintEventArgs e)
      {
         // Every paint fetches a fresh icon through GetIcon and draws it again.
         DrawIcon(e.Graphics);
      }

      private void FormMyMessageBox_SizeChanged(object sender, EventArgs e)
      {
         CenterButtons();
      }

      void ShowCaption()
      {
         if (!string.IsNullOrEmpty(_caption))
         {
            this.Text = _caption;
         }
      }

      void ShowOrHideIcon()
      {
         if (!HasIcon())
         {
            // Shrinks the left column by the icon width minus one: 84 - (60 - 1) = 25 pixels,
            // which leaves the 24-pixel left padding plus one.
            panelLeft.Width -= panelIcon.Width - 1;
         }
      }

      void DrawIcon(Graphics g)
      {
         Icon icon = GetIcon();
         if (icon == null)
         {
            return;
         }

         int x = 0;
         int y = 0;
         // The icon is stretched to fill the whole 60 x 61 panel, starting at its top-left corner.
         g.DrawIcon(
            icon,
            new Rectangle(x, y, panelIcon.Width, panelIcon.Height)
         );

         try
         {
            // Errors from disposing the icon are ignored.
            icon.Dispose();
         }
         catch (Exception)
         {
         }
      }

      bool HasIcon()
      {
         Icon icon = GetIcon();
         bool ret = icon != null;

         // When GetIcon returned null, Dispose throws a NullReferenceException, which is caught
         // here; ret is already false in that case.
         try
         {
            icon.Dispose();
         }
         catch (Exception)
         {
         }

         return ret;
      }

      Icon GetIcon()
      {
         Icon icon = null;
        // Hand also covers the Error and Stop aliases. None, and any value not listed, gives null,
        // and so no icon column.
        switch (_icon)
        {
           case MessageBoxIcon.Asterisk:     icon = SystemIcons.Information; break; // == Information
           case MessageBoxIcon.Question:     icon = SystemIcons.Question;    break;
           case MessageBoxIcon.Exclamation:  icon = SystemIcons.Exclamation; break; // == Warning
           case MessageBoxIcon.Hand:         icon = SystemIcons.Error;       break;
        }
        return icon;
      }

      void ShowFirstLine()
      {
         if (!string.IsNullOrEmpty(_firstText))
         {
            textBoxFirstLine.Text = _firstText;
         }
         else
         {
            panelFirstLine.Visible = false;
         }
      }

      void ShowInfo()
      {
         // The info list stays visible even when _infoLines is null; it is just left empty.
         listBoxInfo.Items.Clear();
         if (_infoLines != null)
         {
            foreach (string line in _infoLines.Lines)
            {
               listBoxInfo.Items.Add(line);
            }
         }
      }

      void ShowOptions()
      {
         bool hasOptions = (_options != null && _options.Count > 0);

         if (hasOptions)
         {
            panelOptions.Visible = true;

            // Items are added as plain strings with their initial check state, so GetOptions can
            // read them back with "as string".
            checkedListBoxOptions.Items.Clear();

            foreach (var option in _options)
            {
               checkedListBoxOptions.Items.Add(option.Key, option.Value);
            }
         }
         else
         {
            panelOptions.Visible = false;
         }
      }

      public Dictionary<string, bool> GetOptions()
      {
         // Stays null when the box had no options; otherwise it gets one entry per checklist item,
         // keyed by the item's text.
         Dictionary<string, bool> ret = null;

         bool hasOptions = (_options != null && _options.Count > 0);
         if (hasOptions)
         {
            ret = new Dictionary<string, bool>();

            int count = checkedListBoxOptions.Items.Count;
            for (int i = 0; i < count; i++)
            {
               // Find item
               var itemObj  = checkedListBoxOptions.Items[i];
               string item  = itemObj as string;

               // Find check state
               bool isChecked = checkedListBoxOptions.GetItemChecked(i);

               // Store key/value
               try
               {
                  // A repeated option text overwrites the earlier entry, so the last state wins;
                  // an item that cannot be stored is skipped.
                  ret[item] = isChecked;
               }
               catch
               {
               }
            }
         }

         return ret;
      }

      void ShowLastLine()
      {
         if (!string.IsNullOrEmpty(_lastText))
         {
            textBoxLastLine.Text = _lastText;
         }
         else
         {
            panelLastLine.Visible = false;
         }
      }

      void CenterButtons()
      {
         if (_buttonsCreated == false)
         {
            return;
         }

         // Example: three 100-pixel buttons with 16-pixel gaps give relLeft values of 0, 116 and
         // 232 and a totalWidth of 332. In a 430-pixel panel, left is 49, so the buttons sit at
         // 49, 165 and 281.
         int totalWidth = 0;
         List<int> relLeft = new List<int>();

         // Find total width of all buttons
         for (int i = 0; i < _buttons.Count; i++)
         {
            if (i > 0)
            {
               totalWidth += InterButtonDistance;
            }

            relLeft.Add(totalWidth);

            totalWidth += _buttons[i].FormButton.Width;
         }

         // Find left coordinate of each button
         int left;
         // This uses integer division. If the buttons are wider than the panel, left is negative
         // and the row overflows both sides equally.
         left = (panelButtons.Width - totalWidth) / 2;
         for (int i = 0; i < _buttons.Count; i++)
         {
            _buttons[i].FormButton.Left = left + relLeft[i];
         }
      }
      /// <summary>
      /// These controls are created and laid out by InitializeComponent.
      /// </summary>
      private System.Windows.Forms.Panel panelButtons;
      private System.Windows.Forms.Panel panelMain;
      private System.Windows.Forms.Panel panelLeft;
      private System.Windows.Forms.Panel panelIcon;
      private System.Windows.Forms.Panel panelRight;
      private System.Windows.Forms.Panel panelInfo;
      private System.Windows.Forms.ListBox listBoxInfo;
      private System.Windows.Forms.Panel panelLastLine;
      private System.Windows.Forms.TextBox textBoxLastLine;
      private System.Windows.Forms.Panel panelFirstLine;
      private System.Windows.Forms.TextBox textBoxFirstLine;
      private System.Windows.Forms.Panel panelOptions;
      private System.Windows.Forms.CheckedListBox checkedListBoxOptions;
   }
}
