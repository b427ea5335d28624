/*
 * Holds one application-wide clipboard item as a Data object and mirrors it to the Windows
 * clipboard, with a private singleton behind the static ClearData, SetData, GetData and HasData
 * calls. The Data subclasses form a chain: TextData keeps a string, XmlData keeps an MyXml tree in
 * step with that string, and ParametersData keeps name/value pairs in step with the tree. Setting
 * any one form rebuilds the forms derived from it. SetData copies the item's text to the system
 * clipboard only when the item reports that it has data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnenex;

namespace GARTETRO
{
	/// <summary>
	/// This class shares its name with System.Windows.Forms.Clipboard, which is why the calls to
	/// the system clipboard below spell out the full name.
	/// </summary>
	public class Clipboard
	{
		//==============================================================================
		/// <summary>
		/// Data stored in clipboard class
		/// </summary>
		/// <remarks>
		/// Inherit from Clipboard.Data to store specific data.
		/// </remarks>
		//==============================================================================
		public class Data : ICloneable
		{
			public Data() {}
			public Data(Data data) {}
			public object Clone() { return new Data(this); }
			
			/// <summary>
			/// The base versions report no data and do nothing, so SetData with a plain Data stores
			/// it but never writes to the system clipboard.
			/// </summary>
			public virtual bool HasData() { return false; }
			public virtual void SystemLogDebug() {}
			public virtual void CopyToClipboard() {}
		}

		//==============================================================================
		/// <summary>
		/// Simple text based custom clipboard
		/// </summary>
		//==============================================================================
		public class TextData : Data
		{
			private string _text;
		
			public TextData() {}
			public TextData(TextData textData) {_text = textData._text;}
			public TextData(string text) {_text = text;}
			/// <summary>
			/// Null and empty strings both count as no data.
			/// </summary>
			public override bool HasData() {return !string.IsNullOrEmpty(_text);}
		
			public virtual	string Text
			{
				get {return _text;}
				set {_text = value;}
			}
			
			public override void SystemLogDebug()
			{
				// Logs null, zero lines, one line inline, or a line count followed by each line
				// indented; for example, text that StringList splits into three lines gives a
				// header saying 3 lines and then three indented entries.
				if(_text == null) {SystemLog.Debug(string.Format("  {0}( (null) )", this));}
				else
				{
					List<string>	lines = new StringList(_text).Lines;
					if(lines.Count == 0) {SystemLog.Debug(string.Format("  {0}( (empty) )", this));}
					else if(lines.Count == 1) {SystemLog.Debug(string.Format("  {0}( {1} )", this, lines[0]));}
					else
					{
						SystemLog.Debug(string.Format("  {0}( {1} lines ):", this, lines.Count));
						foreach(string line in lines)
						{
							SystemLog.Debug(string.Format("    {0}", line));
						}
					}
				}
			}
			
			public override void CopyToClipboard() {System.Windows.Forms.Clipboard.SetText(Text);}
		}

		//==============================================================================
		/// <summary>
		/// Xml based custom clipboard
		/// </summary>
		//==============================================================================
		public class XmlData : TextData
		{
			/// <summary>
			/// Kept as a private copy: the constructors and the Xml setter store Clone results
			/// rather than the caller's tree.
			/// </summary>
			private MyXml _xml;

			public XmlData() {}
			/// <summary>
			/// The text is produced from the source tree before base construction runs; the tree
			/// itself is then cloned.
			/// </summary>
			public XmlData(XmlData xmlData) : base(GetXmlText(xmlData._xml)) {_xml = xmlData._xml.Clone();}
			public XmlData(MyXml xml) : base(GetXmlText(xml)) {_xml = xml.Clone();}
			/// <summary>
			/// Depends on the tree, not the text. Text that MyXml.ReadText rejects leaves _xml
			/// null, so HasData is false even though Text is set.
			/// </summary>
			public override bool HasData() {return _xml != null;}
		
			public virtual MyXml Xml
			{
				get{return _xml;}
				set
				{
					_xml = value != null ? value.Clone() : null;
					// Calls the TextData setter directly, so the text is stored without being
					// parsed back into a second tree.
					base.Text = GetXmlText(value);
				}
			}
			public override string Text
			{
				get{return base.Text;} 
				set 
				{
					base.Text = value;
					// Parses the new text. If parsing fails, the text is kept but _xml becomes
					// null.
					_xml = GetXmlFromText(Text);
				}
			}

			private static string GetXmlText(MyXml xml)
			{
				string	text = null;
				if(xml != null) {text = xml.WriteText(false);}
				return text;
			}
		
			private static MyXml GetXmlFromText(string text)
			{
				MyXml	xml = new MyXml();
				if(!xml.ReadText(text))
				{
					// A tree that failed to read is disposed before null is returned, and any
					// exception from that Dispose is ignored.
					try {xml.Dispose();} catch {}
					xml = null;
				}
				return xml;
			}
		}

		//==============================================================================
		/// <summary>
		/// Parameter list based custom clipboard
		/// </summary>
		//==============================================================================
		public class ParametersData : XmlData
		{
			private const string Tag = "Parameters";
			private const string ParameterTag = "Parameter";
			private const string NameAttr = "Name";
			private List<KeyValuePair<string, string>> _parameters;

			public ParametersData() {}
			public ParametersData(ParametersData parametersData) : base(parametersData) {_parameters = CloneParameters(parametersData._parameters);}
			public ParametersData(List<KeyValuePair<string, string>> parameters) : base(GetParametersXml(parameters)) {_parameters = CloneParameters(parameters);}
			/// <summary>
			/// True once a Parameters root was parsed, even with zero pairs; null otherwise.
			/// </summary>
			public override bool HasData() {return _parameters != null;}
		
			public virtual List<KeyValuePair<string, string>> Parameters
			{
				get {return _parameters;}
				set
				{
					_parameters = value != null ? CloneParameters(value) : null;
					// This assignment runs the Xml override below, which re-derives _parameters
					// from the generated tree, so the stored list ends up in parsed form. For
					// example, the pairs (a,1) and ("",2) become XML with two Parameter nodes, and
					// parsing keeps only (a,1).
					Xml = GetParametersXml(value);
				}
			}
			public override MyXml Xml
			{
				get {return base.Xml;}
				set
				{
					// Goes through XmlData's setter, which clones the tree and rewrites the text,
					// before the pairs are read from the stored copy.
					base.Xml = value;
					_parameters = GetParametersFromXml(Xml);
				}
			}
			public override string Text 
			{
				get {return base.Text;}
				set 
				{
					// The chain runs TextData (store the text), then XmlData (parse the tree),
					// then this setter (read the pairs), so all three forms follow the new text.
					base.Text = value;
					_parameters = GetParametersFromXml(Xml);
				}
			}
			
			private static List<KeyValuePair<string, string>> CloneParameters(List<KeyValuePair<string, string>> parameters)
			{
				List<KeyValuePair<string, string>>	clone = null;
				if(parameters != null) 
				{
					clone = new List<KeyValuePair<string, string>>();
					foreach(KeyValuePair<string, string> pair in parameters) 
					{
						// KeyValuePair is a struct, so adding each pair to a new list copies it;
						// the key and value strings are shared, and strings cannot be changed.
						clone.Add(new KeyValuePair<string, string>(pair.Key, pair.Value));
					}
				}
				return clone;
			}

			private static MyXml GetParametersXml(List<KeyValuePair<string, string>> parameters)
			{
				MyXml	xml = null;
				if(parameters != null) 
				{
					xml = new MyXml(Tag);
					MyXmlNode rootNode = xml.Root;
					foreach(KeyValuePair<string, string> pair in parameters) 
					{
						// Each pair becomes a Parameter element whose text is the value and whose
						// Name attribute is the key.
						MyXmlNode parameterNode = new MyXmlNode(ParameterTag, pair.Value);
						parameterNode.AddAttribute(NameAttr, pair.Key);
						rootNode.AddChild(parameterNode);
					}
				}
				return xml;
			}
		
			private static List<KeyValuePair<string, string>> GetParametersFromXml(MyXml xml)
			{
				List<KeyValuePair<string, string>>	parameters = null;
				if(xml != null)
				{
					MyXmlNode root = xml.Root;
					// A root with any other name yields null, so HasData is false for XML that is
					// not a parameter list.
					if(root.Name == Tag)
					{
						parameters = new List<KeyValuePair<string, string>>();
						List<MyXmlNode>	children = root.GetChildren(ParameterTag);
						if(children != null) 
						{
							foreach(MyXmlNode child in children)
							{
								string name;
								// Children with no Name attribute, or with an empty one, are
								// skipped.
								if(child.TryGetAttribute(NameAttr, out name) && !string.IsNullOrEmpty(name))
								{
									parameters.Add(new KeyValuePair<string, string>(name, child.Value));
								}
							}
						}
					}
				}
				return parameters;
			}
		}
		
//--------------------------------------------------------------------------------
//	Singleton
//--------------------------------------------------------------------------------
		private static Clipboard TheOne = new Clipboard();
		/// <summary>
		/// Private, so TheOne is the only instance; every public static method forwards to it.
		/// </summary>
		private Clipboard() {}

		// Debug messages
		public bool Debug = true;
		
		private Data _data;

//==============================================================================
/// <summary>
/// Clear the clipboard
/// </summary>
//==============================================================================
		public static void ClearData() {TheOne._ClearData();}
		private void _ClearData()
		{
			_data = null;
			if(Debug) {SystemLog.Debug(string.Format("Clipboard cleared"));}
			// Clears both the stored item and the Windows clipboard.
			System.Windows.Forms.Clipboard.Clear();
		}

//==============================================================================
/// <summary>
/// Set clipboard to data
/// </summary>
/// <param name="data">Data to be stored in clipboard</param>
//==============================================================================
		public static void SetData(Data data) {TheOne._SetData(data);}
		private void _SetData(Data data)
		{
			// The caller's object is stored by reference, not cloned, so later changes to it show
			// through GetData.
			_data = data;
			if(_data != null) 
			{
				if(Debug) 
				{
					SystemLog.Debug(string.Format("Clipboard data set to:"));
					_data.SystemLogDebug();
				}
				// An item with no data is still stored, but the system clipboard is left as it
				// was.
				if(_data.HasData()) {_data.CopyToClipboard();}
			}
			else
			{
				if(Debug) {SystemLog.Debug(string.Format("Clipboard data set to (null)"));}
				System.Windows.Forms.Clipboard.Clear();
			}
		}
		
//==============================================================================
/// <summary>
/// Get data stored in the clipboard
/// </summary>
/// <returns>Data stored in clipboard</returns>
//==============================================================================
		public static Data GetData() {return TheOne._GetData();}
		private Data _GetData() {return _data;}

//==============================================================================
/// <summary>
/// Check if the clipboard has any data
/// </summary>
/// <returns>True if it does, false otherwise</returns>
//==============================================================================
		public static bool HasData() {return TheOne._HasData();}
		/// <summary>
		/// Checks only that an item is stored, not the item's own HasData; a TextData with empty
		/// text counts as data here.
		/// </summary>
		private bool _HasData() {return _data != null;}
		
//==============================================================================
/// <summary>
/// Load data from file into clipboard
/// </summary>
/// <param name="filename">File to read data from</param>
/// <returns>True if it is successful, false otherwise</returns>
//==============================================================================
		public static bool LoadDataFromFile(string filename) {return TheOne._LoadDataFromFile(filename);}
		private bool _LoadDataFromFile(string filename) {return false;}
		
//==============================================================================
/// <summary>
/// Save data in clipboard to file
/// </summary>
/// <param name="filename">File to write data to</param>
/// <returns>True if it is successful, false otherwise</returns>
//==============================================================================
		public static bool SaveDataToFile(string filename) {return TheOne._SaveDataToFile(filename);}
		private bool _SaveDataToFile(string filename) {return false;}
	}
}
