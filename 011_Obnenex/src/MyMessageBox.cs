/*
 * Shows message dialogs that can carry custom buttons. One Show overload passes straight to the
 * standard MessageBox. The others build a FormMyMessageBox from a first text, info lines, a last
 * text, optional named true/false options and either a MessageBoxButtons value or a list of Button
 * objects. Each Button pairs a DialogResult with a label, and its click handler sets that result
 * on the form it is given. Every form is disposed by its using block after ShowDialog returns, so
 * the option overloads read the options before that happens.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Obnenex
{
	// use this instead of MessageBox to allow custom buttons
	public class MyMessageBox
	{
		/// <summary>
		/// Pairs the DialogResult a click produces with the label shown; Clicked is virtual, so a
		/// subclass can compute a different result per click.
		/// </summary>
		public class Button
		{
			private string _text;
			private DialogResult _dialogResult;

			/// <summary>
			/// Gives the label used when no text was supplied; values without a case fall back to
			/// the enum name, so DialogResult.None gives "None".
			/// </summary>
			public static string GetDefaultText(DialogResult dialogResult)
			{
				switch (dialogResult)
				{
					case DialogResult.OK:
						return "OK";
					case DialogResult.Cancel:
						return "Cancel";
					case DialogResult.Abort:
						return "Abort";
					case DialogResult.Retry:
						return "Retry";
					case DialogResult.Ignore:
						return "Ignore";
					case DialogResult.Yes:
						return "Yes";
					case DialogResult.No:
						return "No";
					default:
						return dialogResult.ToString();
				}
			}

			public Button(DialogResult dialogResult, string text = null)
			{
				_dialogResult = dialogResult;
				// Null is stored rather than resolved here, so Text looks up the default label
				// each time it is read.
				_text = text; // if null use default text
			}

			// The text to show on the button
			public string Text
			{
				get
				{
					return (_text != null) ? _text : GetDefaultText(_dialogResult); // if null use default text
				}
			}

			// is called when the button is clicked, returns the dialog result to set on the form
			public virtual DialogResult Clicked() { return _dialogResult; }

			/// <summary>
			/// The WinForms control created for this button; the class only stores it here.
			/// </summary>
			private System.Windows.Forms.Button _formButton = null;

			public System.Windows.Forms.Button FormButton { get { return _formButton; } set { _formButton = value; } }

			/// <summary>
			/// The form whose DialogResult a click sets; while it is null, clicks have no effect on
			/// any form.
			/// </summary>
			private Form _form = null;

			public Form Form { get { return _form; } set { _form = value; } }

			// is called when the button is clicked
			public void FormButton_Click(object sender, EventArgs e)
			{
				// Goes through the virtual Clicked so overrides decide the result.
				var dr = Clicked();
				if (_form != null)
				{
					// Setting DialogResult on a form shown with ShowDialog closes it, and
					// ShowDialog then returns this value.
					_form.DialogResult = dr;
				}
			}

			/// <summary>
			/// These preset instances are shared by every preset list and every dialog using them,
			/// so FormButton and Form set on one are seen by all.
			/// </summary>
			public static readonly Button OK = new Button(DialogResult.OK);
			public static readonly Button Cancel = new Button(DialogResult.Cancel);
			public static readonly Button Abort = new Button(DialogResult.Abort);
			public static readonly Button Retry = new Button(DialogResult.Retry);
			public static readonly Button Ignore = new Button(DialogResult.Ignore);
			public static readonly Button Yes = new Button(DialogResult.Yes);
			public static readonly Button No = new Button(DialogResult.No);
		}

		/// <summary>
		/// Each preset list is returned as the same instance on every call, so adding to or
		/// removing from one changes every later dialog that uses it.
		/// </summary>
		public static readonly List<Button> OK = new List<Button> { Button.OK };
		public static readonly List<Button> OKCancel = new List<Button> { Button.OK, Button.Cancel };
		public static readonly List<Button> YesNo = new List<Button> { Button.Yes, Button.No };
		public static readonly List<Button> YesNoCancel = new List<Button> { Button.Yes, Button.No, Button.Cancel };
		public static readonly List<Button> AbortRetryIgnore = new List<Button> { Button.Abort, Button.Retry, Button.Ignore };
		public static readonly List<Button> RetryCancel = new List<Button> { Button.Retry, Button.Cancel };

		public static List<Button> Buttons(MessageBoxButtons buttons)
		{
			switch (buttons)
			{
				case MessageBoxButtons.OK: return OK;
				case MessageBoxButtons.OKCancel: return OKCancel;
				case MessageBoxButtons.YesNo: return YesNo;
				case MessageBoxButtons.YesNoCancel: return YesNoCancel;
				case MessageBoxButtons.AbortRetryIgnore: return AbortRetryIgnore;
				case MessageBoxButtons.RetryCancel: return RetryCancel;
				// Values without their own case, for example any added to the enum later, get a
				// single OK button.
				default: return OK;
			}
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// Plain system message box: no info lines, options or custom buttons.
			return MessageBox.Show(text, caption, buttons, icon);
		}

		public static DialogResult Show(string firstText, StringList infoLines, string lastText, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			using (FormMyMessageBox form = new FormMyMessageBox(firstText, infoLines, lastText, caption, buttons, icon))
			{
				return form.ShowDialog();
			}
		}

		public static DialogResult Show(object ownerForm, string firstText, StringList infoLines, string lastText, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// An owner that is not a Form becomes null through the as cast instead of throwing.
			using (FormMyMessageBox form = new FormMyMessageBox(ownerForm as Form, firstText, infoLines, lastText, caption, buttons, icon))
			{
				return form.ShowDialog();
			}
		}

		public static DialogResult Show(object ownerForm, string firstText, StringList infoLines, string lastText, string caption, List<Button> buttons, MessageBoxIcon icon)
		{
			using (FormMyMessageBox form = new FormMyMessageBox(ownerForm as Form, firstText, infoLines, lastText, caption, buttons, icon))
			{
				return form.ShowDialog();
			}
		}

		public static DialogResult Show(object ownerForm, string firstText, StringList infoLines, List<KeyValuePair<string, bool>> options, string lastText, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, out Dictionary<string, bool> outOptions)
		{
			using (FormMyMessageBox form = new FormMyMessageBox(ownerForm as Form, firstText, infoLines, options, lastText, caption, buttons, icon))
			{
				var dialogResult = form.ShowDialog();
				// Read after the dialog closes but before the using block disposes the form, so
				// the final option states are still available.
				outOptions = form.GetOptions();
				return dialogResult;
			}
		}

		public static DialogResult Show(object ownerForm, string firstText, StringList infoLines, List<KeyValuePair<string, bool>> options, string lastText, string caption, List<Button> buttons, MessageBoxIcon icon, out Dictionary<string, bool> outOptions)
		{
			using (FormMyMessageBox form = new FormMyMessageBox(ownerForm as Form, firstText, infoLines, options, lastText, caption, buttons, icon))
			{
				var dialogResult = form.ShowDialog();
				outOptions = form.GetOptions();
				return dialogResult;
			}
		}
	}
}
