/*
 * Contains builtin functions for accessing Console and Messagebox functionality.
 */

using System;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnenex;

namespace Scripting {
/// <summary>
/// Exposes Windows Forms message boxes, file dialogs and console output to scripts as callable
/// functions, plus constant functions that give scripts the integer codes those calls take and
/// return. AddTo puts one instance of every function class into a Container. Functions with
/// arguments pop them from the EvaluatorStack last argument first, so the pop order is the reverse
/// of the order listed in each Description. The three enums copy their integer values from the
/// matching Windows Forms enums. That lets a script integer be cast straight back to the framework
/// type, and lets a framework result be handed to the script unchanged. WriteConsoleLine and
/// WriteConsoleXml both go through _WriteConsoleLine, which reads a static flag.
/// ForwardConsoleToSystemLog sets that flag, so it is shared by every caller in the process.
/// </summary>
public class ConsoleFunctions {

   /// <summary>
   /// Each member takes its number from System.Windows.Forms.MessageBoxButtons, so ShowMessageBox
   /// can cast the script's integer back with no lookup table; a renumbered member here would make
   /// scripts show the wrong buttons.
   /// </summary>
   public enum MessageBoxButtons {
      OK = (int) System.Windows.Forms.MessageBoxButtons.OK,
      OKCancel = (int) System.Windows.Forms.MessageBoxButtons.OKCancel,
      YesNo = (int) System.Windows.Forms.MessageBoxButtons.YesNo,
      YesNoCancel = (int) System.Windows.Forms.MessageBoxButtons.YesNoCancel,
      AbortRetryIgnore = (int) System.Windows.Forms.MessageBoxButtons.AbortRetryIgnore,
      RetryCancel = (int) System.Windows.Forms.MessageBoxButtons.RetryCancel
   }

   /// <summary>
   /// Values equal the Windows Forms MessageBoxIcon numbers for the same reason; only these five
   /// are exposed to scripts through the icon constant functions below.
   /// </summary>
   public enum MessageBoxIcons {
      None = (int) System.Windows.Forms.MessageBoxIcon.None,
      Error = (int) System.Windows.Forms.MessageBoxIcon.Error,
      Question = (int) System.Windows.Forms.MessageBoxIcon.Question,
      Exclamation = (int) System.Windows.Forms.MessageBoxIcon.Exclamation,
      Information = (int) System.Windows.Forms.MessageBoxIcon.Information
   }

   /// <summary>
   /// Mirrors DialogResult so the integer returned by ShowMessageBox compares equal to the value of
   /// the OK, Cancel, Yes, No, Abort, Retry or Ignore constant functions.
   /// </summary>
   public enum DialogResults {
      None = (int) System.Windows.Forms.DialogResult.None,
      OK = (int) System.Windows.Forms.DialogResult.OK,
      Cancel = (int) System.Windows.Forms.DialogResult.Cancel,
      Yes = (int) System.Windows.Forms.DialogResult.Yes,
      No = (int) System.Windows.Forms.DialogResult.No,
      Abort = (int) System.Windows.Forms.DialogResult.Abort,
      Retry = (int) System.Windows.Forms.DialogResult.Retry,
      Ignore = (int) System.Windows.Forms.DialogResult.Ignore
   }

   /// <summary>
   /// Adds one new instance of each function class, and each carries the name it passes to its base
   /// constructor, such as "NoIcon" or "ShowMessageBox"; a class left out of this list is never
   /// added to the container.
   /// </summary>
   public static void AddTo(Container container) {
      container.AddIdentifier(new NoIcon());
      container.AddIdentifier(new ErrorIcon());
      container.AddIdentifier(new QuestionIcon());
      container.AddIdentifier(new ExclamationIcon());
      container.AddIdentifier(new InformationIcon());

      container.AddIdentifier(new OKButton());
      container.AddIdentifier(new OKCancelButton());
      container.AddIdentifier(new YesNoButton());
      container.AddIdentifier(new YesNoCancelButton());
      container.AddIdentifier(new AbortRetryIgnoreButton());
      container.AddIdentifier(new RetryCancelButton());

      container.AddIdentifier(new OK());
      container.AddIdentifier(new Cancel());
      container.AddIdentifier(new Yes());
      container.AddIdentifier(new No());
      container.AddIdentifier(new Abort());
      container.AddIdentifier(new Retry());
      container.AddIdentifier(new Ignore());

      container.AddIdentifier(new ShowMessageBox());

      container.AddIdentifier(new DefaultExt());
      container.AddIdentifier(new DefaultFilter());
      container.AddIdentifier(new DefaultOpenFileDialogTitle());
      container.AddIdentifier(new DefaultSaveFileDialogTitle());
      container.AddIdentifier(new DefaultFilename());
      container.AddIdentifier(new ShowOpenFileDialog());
      container.AddIdentifier(new ShowSaveFileDialog());

      container.AddIdentifier(new WriteConsoleLine());
      container.AddIdentifier(new WriteConsoleXml());
      container.AddIdentifier(new ForwardConsoleToSystemLog());
   }


   // =============================================================================
   public class NoIcon : Function {
      /// <summary>
      /// Icon constant: IsConstant reports true, GetValue reads nothing from the stack, and it
      /// returns the MessageBoxIcons member as an Int; the other icon, button and dialog result
      /// classes follow this same pattern.
      /// </summary>
      public NoIcon() :
      base("NoIcon", Value.Types.Int) {}

      /// <summary>
      /// Marks the value as independent of arguments; GetValue below never touches the stack.
      /// </summary>
      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) MessageBoxIcons.None);
      }
   }
   public class ErrorIcon : Function {
      public ErrorIcon() :
      base("ErrorIcon", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) MessageBoxIcons.Error);
      }
   }
   public class QuestionIcon : Function {
      public QuestionIcon() :
      base("QuestionIcon", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) MessageBoxIcons.Question);
      }
   }
   public class ExclamationIcon : Function {
      public ExclamationIcon() :
      base("ExclamationIcon", Value.Types.Int) {}
      
      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) MessageBoxIcons.Exclamation);
      }
   }
   public class InformationIcon : Function {
      public InformationIcon() :
      base("InformationIcon", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) MessageBoxIcons.Information);
      }
   }


   // =============================================================================
   public class OKButton : Function {
      /// <summary>
      /// Button constants, passed as the third argument of ShowMessageBox; OKButton yields the
      /// integer of MessageBoxButtons.OK.
      /// </summary>
      public OKButton() :
      base("OKButton", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) MessageBoxButtons.OK);
      }
   }
   public class OKCancelButton : Function {
      public OKCancelButton() :
      base("OKCancelButton", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) MessageBoxButtons.OKCancel);
      }
   }
   public class YesNoButton : Function {
      public YesNoButton() :
      base("YesNoButton", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) MessageBoxButtons.YesNo);
      }
   }
   public class YesNoCancelButton : Function {
      public YesNoCancelButton() :
      base("YesNoCancelButton", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) MessageBoxButtons.YesNoCancel);
      }
   }
   public class AbortRetryIgnoreButton : Function {
      public AbortRetryIgnoreButton() :
      base("AbortRetryIgnoreButton", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) MessageBoxButtons.AbortRetryIgnore);
      }
   }
   public class RetryCancelButton : Function {
      public RetryCancelButton() :
      base("RetryCancelButton", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) MessageBoxButtons.RetryCancel);
      }
   }


   // =============================================================================
   public class OK : Function {
      /// <summary>
      /// Dialog result constants, meant to be compared with the integer ShowMessageBox returns; Yes
      /// is equal to a return from clicking Yes on a YesNoButton box.
      /// </summary>
      public OK() :
      base("OK", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) DialogResults.OK);
      }
   }
   public class Cancel : Function {
      public Cancel() :
      base("Cancel", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) DialogResults.Cancel);
      }
   }
   public class Yes : Function {
      public Yes() :
      base("Yes", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) DialogResults.Yes);
      }
   }
   public class No : Function {
      public No() :
      base("No", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) DialogResults.No);
      }
   }
   public class Abort : Function {
      public Abort() :
      base("Abort", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) DialogResults.Abort);
      }
   }
   public class Retry : Function {
      public Retry() :
      base("Retry", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) DialogResults.Retry);
      }
   }
   public class Ignore : Function {
      public Ignore() :
      base("Ignore", Value.Types.Int) {}

      public override bool IsConstant() { return true; }

      public override Value GetValue(EvaluatorStack stack) {
         return new Int((int) DialogResults.Ignore);
      }
   }


   // =============================================================================
   public class ShowMessageBox : Function {
      public ShowMessageBox() :
      base("ShowMessageBox", Value.Types.Int) {}

      /// <summary>
      /// Four values must be on the stack when GetValue runs: text, caption, buttons and icon.
      /// </summary>
      public override int ArgumentCount => 4;

      /// <summary>
      /// The last argument sits on top, so icon is popped first and text last; a call with ("Hi",
      /// "Title", YesNoButton, QuestionIcon) pops QuestionIcon, then YesNoButton, then "Title",
      /// then "Hi".
      /// </summary>
      public override Value GetValue(EvaluatorStack stack) {
         var icon = stack.PopInt();
         var buttons = stack.PopInt();
         var caption = stack.PopString();
         var text = stack.PopString();
         // Because the enums share numbers, buttons.Value and icon.Value cast directly to the
         // framework enums, and the DialogResult from Show is cast to int and returned as one of
         // the DialogResults values.
         return new Int((int) System.Windows.Forms.MessageBox.Show(
            text.Value,
            caption.Value,
            (System.Windows.Forms.MessageBoxButtons) buttons.Value,
            (System.Windows.Forms.MessageBoxIcon) icon.Value
         ));
      }

      /// <summary>
      /// Parameters are listed in call order, the reverse of the pop order in GetValue, and the
      /// return parameter uses the function's own Int type.
      /// </summary>
      public override FunctionDescription Description =>
         new FunctionDescription(this,
            "Show message box and return user selected button as dialog result.",
            new List<FunctionDescription.Parameter> {
               new FunctionDescription.Parameter("text",
                  Value.Types.String, "Message text"),
               new FunctionDescription.Parameter("caption",
                  Value.Types.String, "Message box caption text"),
               new FunctionDescription.Parameter("buttons",
                  Value.Types.Int, "MessageBoxButtons: " +
                     "\n- OKButton " +
                     "\n- OKCancelButton " +
                     "\n- YesNoButton " +
                     "\n- YesNoCancelButton " +
                     "\n- AbortRetryIgnoreButton " +
                     "\n- RetryCancelButton"
               ),
               new FunctionDescription.Parameter("icon",
                  Value.Types.Int, "MessageBoxIcons: " +
                     "\n- NoIcon " +
                     "\n- ErrorIcon " +
                     "\n- QuestionIcon " +
                     "\n- ExclamationIcon " +
                     "\n- InformationIcon"
               )
            },
            new FunctionDescription.Parameter("dialogResult",
               Type, "DialogResults: " +
                     "\n- OK " +
                     "\n- Cancel " +
                     "\n- Yes " +
                     "\n- No " +
                     "\n- Abort " +
                     "\n- Retry " +
                     "\n- Ignore"
            )
         );
   }


   // =============================================================================
   public class DefaultExt : Function {
      /// <summary>
      /// String constants such as this one hold the fallbacks that the file dialog functions use
      /// when given an empty string.
      /// </summary>
      public DefaultExt() :
      base("DefaultExt", Value.Types.String) {}

      public override bool IsConstant() { return true; }

      /// <summary>
      /// Exposed as a const so ShowOpenFileDialog, ShowSaveFileDialog and their descriptions use
      /// the same text that this function returns.
      /// </summary>
      public const string ConstantValue = "txt";

      public override Value GetValue(EvaluatorStack stack) {
         return new String(ConstantValue);
      }
   }

   public class DefaultFilter : Function {
      public DefaultFilter() :
      base("DefaultFilter", Value.Types.String) {}

      public override bool IsConstant() { return true; }

      /// <summary>
      /// Uses the Windows Forms filter format of description|pattern pairs, all separated by bars,
      /// so the dialog shows two entries: Txt files and All files.
      /// </summary>
      public const string ConstantValue = "Txt files (*.txt)|*.txt|All files (*.*)|*.*";

      public override Value GetValue(EvaluatorStack stack) {
         return new String(ConstantValue);
      }
   }
   /// <summary>
   /// Used only by ShowOpenFileDialog as its fallback title.
   /// </summary>
   public class DefaultOpenFileDialogTitle : Function {
      public DefaultOpenFileDialogTitle() :
      base("DefaultOpenFileDialogTitle", Value.Types.String) {}

      public override bool IsConstant() { return true; }

      public const string ConstantValue = "Open file";

      public override Value GetValue(EvaluatorStack stack) {
         return new String(ConstantValue);
      }
   }
   /// <summary>
   /// Used only by ShowSaveFileDialog as its fallback title.
   /// </summary>
   public class DefaultSaveFileDialogTitle : Function {
      public DefaultSaveFileDialogTitle() :
      base("DefaultSaveFileDialogTitle", Value.Types.String) {}

      public override bool IsConstant() { return true; }

      public const string ConstantValue = "Save file";

      public override Value GetValue(EvaluatorStack stack) {
         return new String(ConstantValue);
      }
   }
   /// <summary>
   /// Fallback text put in the file name box when the script passes an empty default filename.
   /// </summary>
   public class DefaultFilename : Function {
      public DefaultFilename() :
      base("DefaultFilename", Value.Types.String) {}

      public override bool IsConstant() { return true; }

      public const string ConstantValue = "Untitled";

      public override Value GetValue(EvaluatorStack stack) {
         return new String(ConstantValue);
      }
   }
   public class ShowOpenFileDialog : Function {
      public ShowOpenFileDialog() :
      base("ShowOpenFileDialog", Value.Types.String) {}

      /// <summary>
      /// Takes title, defaultExt, filter and defaultFilename, in that order in the script call.
      /// </summary>
      public override int ArgumentCount => 4;

      public override Value GetValue(EvaluatorStack stack) {
         // Popped in reverse: defaultFilename was pushed last, so it comes off first and title
         // comes off last.
         string defaultFilename = stack.PopString().Value;
         string filter = stack.PopString().Value;
         string defaultExt = stack.PopString().Value;
         string title = stack.PopString().Value;
         var openFileDialog = new System.Windows.Forms.OpenFileDialog();
         // Each property falls back to its default when its argument is null or empty, so a call
         // with four empty strings opens a dialog titled "Open file", with extension "txt", the
         // two-entry filter and file name "Untitled".
         openFileDialog.Title = string.IsNullOrEmpty(title) ? DefaultOpenFileDialogTitle.ConstantValue : title;
         openFileDialog.DefaultExt = string.IsNullOrEmpty(defaultExt) ? DefaultExt.ConstantValue : defaultExt;
         openFileDialog.Filter = string.IsNullOrEmpty(filter) ? DefaultFilter.ConstantValue : filter;
         openFileDialog.FileName = string.IsNullOrEmpty(defaultFilename) ? DefaultFilename.ConstantValue : defaultFilename;
         // Stays empty unless the user confirms with OK, so cancelling or closing the dialog
         // returns an empty string to the script.
         string filenameResult = string.Empty;
         if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
            filenameResult = openFileDialog.FileName;
         }
         // The result is taken before Dispose, and any exception from Dispose is swallowed, so the
         // filename is returned either way.
         try {
            openFileDialog.Dispose();
         }
         catch(Exception) {}
         return new String(filenameResult);
      }

      public override FunctionDescription Description =>
         new FunctionDescription(this,
            "Show an open file dialog to let the user enter a filename, " +
            "then on OK return this filename.\n" +
            "If the user cancels the operation, an empty string is returned.",
            new List<FunctionDescription.Parameter> {
               new FunctionDescription.Parameter("title",
                  Value.Types.String,
                  $"the title for the dialog (if empty string specified, default = {DefaultOpenFileDialogTitle.ConstantValue})"),
               new FunctionDescription.Parameter("defaultExt",
                  Value.Types.String,
                  $"the default extension (if empty string specified, default = {DefaultExt.ConstantValue})"),
               new FunctionDescription.Parameter("filter",
                  Value.Types.String,
                  $"the filter list (if empty string specified, default = {DefaultFilter.ConstantValue})"),
               new FunctionDescription.Parameter("defaultFilename",
                  Value.Types.String,
                  $"the default filename (if empty string specified, default = {DefaultFilename.ConstantValue})")
            },
            new FunctionDescription.Parameter("filename",
               Type, "the selected filename, or empty string if canceled")
         );
   }
   public class ShowSaveFileDialog : Function {
      public ShowSaveFileDialog() :
      base("ShowSaveFileDialog", Value.Types.String) {}

      /// <summary>
      /// Takes title, defaultExt, filter and defaultFilename, in that order in the script call.
      /// </summary>
      public override int ArgumentCount => 4;

      public override Value GetValue(EvaluatorStack stack) {
         // Popped in reverse of the call order, the same as ShowOpenFileDialog.
         string defaultFilename = stack.PopString().Value;
         string filter = stack.PopString().Value;
         string defaultExt = stack.PopString().Value;
         string title = stack.PopString().Value;
         var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
         // The same fallbacks as the open dialog apply, except the title, which falls back to
         // "Save file".
         saveFileDialog.Title = string.IsNullOrEmpty(title) ? DefaultSaveFileDialogTitle.ConstantValue : title;
         saveFileDialog.DefaultExt = string.IsNullOrEmpty(defaultExt) ? DefaultExt.ConstantValue : defaultExt;
         saveFileDialog.Filter = string.IsNullOrEmpty(filter) ? DefaultFilter.ConstantValue : filter;
         saveFileDialog.FileName = string.IsNullOrEmpty(defaultFilename) ? DefaultFilename.ConstantValue : defaultFilename;
         // An empty string means the user did not confirm with OK.
         string filenameResult = string.Empty;
         if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
            filenameResult = saveFileDialog.FileName;
         }
         // Dispose failures are ignored, so the filename chosen is still returned.
         try {
            saveFileDialog.Dispose();
         }
         catch(Exception) {}
         return new String(filenameResult);
      }

      public override FunctionDescription Description =>
         new FunctionDescription(this,
            "Show a save file dialog to let the user enter a filename, " +
            "then on OK return this filename.\n" +
            "If the user cancels the operation, an empty string is returned.",
            new List<FunctionDescription.Parameter> {
               new FunctionDescription.Parameter("title",
                  Value.Types.String,
                  $"the title for the dialog (if empty string specified, default = {DefaultSaveFileDialogTitle.ConstantValue})"),
               new FunctionDescription.Parameter("defaultExt",
                  Value.Types.String,
                  $"the default extension (if empty string specified, default = {DefaultExt.ConstantValue})"),
               new FunctionDescription.Parameter("filter",
                  Value.Types.String,
                  $"the filter list (if empty string specified, default = {DefaultFilter.ConstantValue})"),
               new FunctionDescription.Parameter("defaultFilename",
                  Value.Types.String,
                  $"the default filename (if empty string specified, default = {DefaultFilename.ConstantValue})")
            },
            new FunctionDescription.Parameter("filename",
               Type, "the selected filename, or empty string if canceled")
         );
   }

   // =============================================================================
   public class WriteConsoleLine : Function {
      /// <summary>
      /// Declared with Void type and returns a Void value after writing.
      /// </summary>
      public WriteConsoleLine() :
      base("WriteConsoleLine", Value.Types.Void) {}

      public override int ArgumentCount => 1;

      /// <summary>
      /// Pops the one string argument and sends it through the shared helper, so the SystemLog
      /// forwarding flag applies.
      /// </summary>
      public override Value GetValue(EvaluatorStack stack) {
         var line = stack.PopString();
         _WriteConsoleLine(line.Value);
         return new Void();
      }

      public override FunctionDescription Description =>
         new FunctionDescription(this,
            "Write the given line string to Console.\n" +
            "Also writes the line to SystemLog.",
            new List<FunctionDescription.Parameter> {
               new FunctionDescription.Parameter("line",
                  Value.Types.String, "Line string")
            },
            new FunctionDescription.Parameter("",
               Type, "")
         );
   }
   public class WriteConsoleXml : Function {
      public WriteConsoleXml() :
      base("WriteConsoleXml", Value.Types.Void) {}

      public override int ArgumentCount => 1;

      public override Value GetValue(EvaluatorStack stack) {
         // The argument is an integer handle, not XML text; it is resolved through the resource
         // manager of the script that owns the stack.
         var xmlHandle = stack.PopInt();
         // An unknown handle, or one that does not refer to MyXml, makes GetXml throw a
         // ScriptingException before anything is written.
         var xml = GetXml(stack.Parent.Script.ResourceManager, xmlHandle.Value);
         // The text produced by WriteText is split into lines by StringList, and each line is
         // written on its own, so every line is also forwarded to SystemLog when forwarding is on.
         var strings = new StringList(xml.WriteText(false));
         foreach (var line in strings.Lines) {
            _WriteConsoleLine(line);
         }
         return new Void();
      }

      public override FunctionDescription Description =>
         new FunctionDescription(this,
            "Write the given XML to Console.\n" +
            "Also writes the XML to SystemLog.",
            new List<FunctionDescription.Parameter> {
               new FunctionDescription.Parameter("xml", Value.Types.Int, "(handle for) the xml")
            },
            new FunctionDescription.Parameter("",
               Type, "")
         );
   }

   /// <summary>
   /// Toggles the static flag that _WriteConsoleLine reads, so the setting affects all later
   /// console writes, not just those from the calling script.
   /// </summary>
   public class ForwardConsoleToSystemLog : Function {
      public ForwardConsoleToSystemLog() :
      base("ForwardConsoleToSystemLog", Value.Types.Void) {}

      public override int ArgumentCount => 1;

      public override Value GetValue(EvaluatorStack stack) {
         // Pops one bool; true turns forwarding on and false turns it off.
         var value = stack.PopBool();
         ForwardConsoleToSystemLogEnabled = value.Value;
         return new Void();
      }

      public override FunctionDescription Description =>
         new FunctionDescription(this,
            "Enable or disable forwarding of the " +
            "WriteConsoleLine output to the SystemLog.",
            new List<FunctionDescription.Parameter> {
               new FunctionDescription.Parameter("enabled",
                  Value.Types.Bool, "enabled flag")
            },
            new FunctionDescription.Parameter("",
               Type, "")
         );
   }

   // =============================================================================

   protected static MyXml GetXml(ResourceManager objectManager, int xmlHandle) {
      // The as-cast turns an object of another type into null, so both a failed lookup and a wrong
      // type reach the exception below.
      MyXml xml = objectManager.Find(xmlHandle) as MyXml;
      if (xml == null) {
         throw new ScriptingException(string.Format(
            "Invalid Xml handle '{0}'", xmlHandle));
      }
      return xml;
   }
   
   /// <summary>
   /// Always writes to the Console; it also copies the line to SystemLog only while
   /// ForwardConsoleToSystemLogEnabled is true.
   /// </summary>
   private static void _WriteConsoleLine(string line) {
      Console.WriteLine(line);
      if (ForwardConsoleToSystemLogEnabled) {
         SystemLog.WriteLine(line, false);
      }
   }

   /// <summary>
   /// Starts as true, so console output is forwarded until a script passes false to
   /// ForwardConsoleToSystemLog; being static, it is shared by every function instance.
   /// </summary>
   private static bool ForwardConsoleToSystemLogEnabled = true;
}

} // namespace Scripting
