/*
 * Stores application settings as slash-separated paths in an XML tree and saves them to a file
 * named after the executable with an .xml extension. The target folder depends on a probe: if a
 * temporary file can be created and deleted in the executable's folder, that folder is written;
 * otherwise a per-application folder under the common application data folder is used. Loading
 * starts from an empty tree and merges the executable-folder file first, then the data-folder
 * file, flattening each into WriteString calls so later values override earlier ones. Every typed
 * getter goes through GetString and every writer through WriteString, and both resolve paths with
 * GetNode; changes reach disk only through Flush or the finalizer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Obnenex
{
	public class PersistentSettings
	{
		/// <summary>
		/// Root element name a file must have for ReadFrom to merge it; Reset also gives this name
		/// to the root it creates.
		/// </summary>
		private const string RootName = "PersistentSettings";

		public static string AppExeFolder
		{
			get
			{
				return System.IO.Path.GetDirectoryName ( Application.ExecutablePath );
			}
		}

		public static string AppExeFname
		{
			get
			{
				return System.IO.Path.GetFileNameWithoutExtension ( Application.ExecutablePath );
			}
		}

		public static string CommonAppDataFolder
		{
			get
			{
				return Environment.GetFolderPath ( Environment.SpecialFolder.CommonApplicationData );
			}
		}

		public static string AppDataFolder
		{
			get
			{
				// For an executable named App this is the App subfolder of the common application
				// data folder.
				return System.IO.Path.Combine ( CommonAppDataFolder, AppExeFname );
			}
		}

		/// <summary>
		/// Tests write access by writing and then deleting a .tmp file named from the current
		/// second. Every exception is swallowed and only File.Exists is checked afterwards, so a
		/// leftover file that cannot be removed, a failed write or a failed delete each return
		/// false.
		/// </summary>
		public static bool TestExeFolderWriteAccess ()
		{
			string tmpFname = System.IO.Path.Combine ( AppExeFolder, string.Format ( "{0}.tmp", DateTime.Now.ToString ( "yyyy-MM-dd_HHmmss" ) ) );
			// A file left by an earlier probe in the same second is removed first; if that fails,
			// the folder counts as not writable.
			if ( File.Exists ( tmpFname ) )
			{
				try { File.Delete ( tmpFname ); }
				catch { }
				if ( File.Exists ( tmpFname ) )
				{
					return false;
				}
			}
			try { File.WriteAllText ( tmpFname, "contents" ); }
			catch { }
			if ( !File.Exists ( tmpFname ) )
			{
				return false;
			}
			try { File.Delete ( tmpFname ); }
			catch { }
			if ( File.Exists ( tmpFname ) )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A writable executable folder means portable. IsInstalledDeployment is the exact negation
		/// and runs the probe again.
		/// </summary>
		public static bool IsPortableDeployment ()
		{
			return TestExeFolderWriteAccess ();
		}

		public static bool IsInstalledDeployment ()
		{
			return !TestExeFolderWriteAccess ();
		}

		/// <summary>
		/// Deletes the settings file from both folders, then the whole data folder with its
		/// contents. Each step has its own try so one failure does not skip the later steps;
		/// messages are collected in sb.
		/// </summary>
		public static void Clean ()
		{
			string exeFolder = AppExeFolder;
			string appDataFolder = AppDataFolder;
			string exeFname = string.Format ( "{0}.xml", AppExeFname );

			StringBuilder sb = new StringBuilder ();

			try
			{
				string fn = System.IO.Path.Combine ( exeFolder, exeFname );
				sb.AppendFormat ( "Delete file \"{0}\"\n", fn );
				File.Delete ( fn );
			}
			catch ( Exception ex )
			{
				sb.AppendFormat ( "Exception: {0}\n", ex.Message );
			}

			try
			{
				string fn = System.IO.Path.Combine ( appDataFolder, exeFname );
				sb.AppendFormat ( "Delete file \"{0}\"\n", fn );
				File.Delete ( fn );
			}
			catch ( Exception ex )
			{
				sb.AppendFormat ( "Exception: {0}\n", ex.Message );
			}

			try
			{
				string fldr = appDataFolder;
				sb.AppendFormat ( "Delete directory \"{0}\"\n", fldr );
				Directory.Delete ( fldr, true );
			}
			catch ( Exception ex )
			{
				sb.AppendFormat ( "Exception: {0}\n", ex.Message );
			}
		}

		/// <summary>
		/// Read in order _readFolder1 then _readFolder2; _readFolder2 is null in exe-only mode.
		/// </summary>
		private string _readFolder1 = null;
		private string _readFolder2 = null;
		private string _writeFolder = null;
		private string _filename = null;
		/// <summary>
		/// Document that Write saves. It stays null for an instance built around a given root, so
		/// Flush writes nothing until Reset runs.
		/// </summary>
		private MyXml _xml = null;
		private MyXmlNode _root = null;

		public static bool Debug = false;

		/// <summary>
		/// Reads settings immediately; pass true to read and write only the executable folder.
		/// </summary>
		public PersistentSettings ( bool useExePathOnly = false )
		{
			DefineFolders ( useExePathOnly );
			Read ();
		}

		/// <summary>
		/// Wraps an existing tree without reading any file. Reset or Reload replaces this root with
		/// a fresh one.
		/// </summary>
		public PersistentSettings ( MyXmlNode root, bool useExePathOnly = false )
		{
			DefineFolders ( useExePathOnly );
			_root = root;
		}

		private void DefineFolders ( bool useExePathOnly )
		{
			if ( useExePathOnly )
			{
				_readFolder1 = AppExeFolder;
				_readFolder2 = null;
				_writeFolder = _readFolder1;
			}
			else
			{
				_readFolder1 = AppExeFolder;
				_readFolder2 = AppDataFolder;
				// Writes go to the executable folder when the probe succeeds, otherwise to the
				// data folder, which is created here; creation errors are ignored.
				_writeFolder = TestExeFolderWriteAccess () ? _readFolder1 : _readFolder2;
				try { Directory.CreateDirectory ( _writeFolder ); }
				catch { }
			}
			// The same file name is used in every folder, e.g. App.xml.
			_filename = string.Format ( "{0}.xml", AppExeFname );
		}

		public string ReadFolder1
		{
			get
			{
				return _readFolder1;
			}
		}

		public string ReadFolder2
		{
			get
			{
				return _readFolder2;
			}
		}

		public string WriteFolder
		{
			get
			{
				return _writeFolder;
			}
		}

		public string Folder
		{
			get
			{
				return WriteFolder;
			}
		}

		/// <summary>
		/// An unflushed instance still saves to disk when it is finalized.
		/// </summary>
		~PersistentSettings ()
		{
			Flush ();
		}

		public void Reload ()
		{
			Read ();
		}

		public void Reset ()
		{
			_xml = new MyXml ( RootName );
			_root = _xml.Root;
		}

		public void Flush ()
		{
			Write ();
		}

		/// <summary>
		/// A path present in both files ends with the data-folder value, because the second
		/// WriteString overwrites the first. A file is skipped when ReadFile returns false.
		/// </summary>
		private void Read ()
		{
			Reset ();
			if ( !string.IsNullOrEmpty ( _readFolder1 ) )
			{
				string fname = System.IO.Path.Combine ( _readFolder1, _filename );
				SystemLog.Info ( string.Format ( "PersistentSettings.Read(): reading from file {0}", fname ), false );
				MyXml xml = new MyXml ( RootName );
				if ( xml.ReadFile ( fname ) )
				{
					ReadFrom ( xml );
				}
			}
			if ( !string.IsNullOrEmpty ( _readFolder2 ) )
			{
				string fname = System.IO.Path.Combine ( _readFolder2, _filename );
				SystemLog.Info ( string.Format ( "PersistentSettings.Read(): reading from file {0}", fname ), false );
				MyXml xml = new MyXml ( RootName );
				if ( xml.ReadFile ( fname ) )
				{
					ReadFrom ( xml );
				}
			}
		}

		private void ReadFrom ( MyXml xml )
		{
			MyXmlNode root = xml.Root;
			// A file whose root has another name contributes nothing; the comparison is
			// case-sensitive.
			if ( root.Name.Equals ( RootName ) )
			{
				foreach ( MyXmlNode node in root.Children )
				{
					ReadFrom ( node, "" );
				}
			}
		}

		/// <summary>
		/// Flattens a subtree into path/value pairs, copying leaves only. For example, a Window
		/// node holding a Width leaf with 800 becomes WriteString("Window/Width", "800"); text on a
		/// node that has children is dropped.
		/// </summary>
		private void ReadFrom ( MyXmlNode node, string leadingPath )
		{
			if ( node.Children.Count == 0 )
			{
				WriteString ( leadingPath + node.Name, node.Value );
			}
			else
			{
				foreach ( MyXmlNode child in node.Children )
				{
					ReadFrom ( child, leadingPath + node.Name + "/" );
				}
			}
		}

		private void Write ()
		{
			if ( _xml != null && !string.IsNullOrEmpty ( _writeFolder ) )
			{
				string fname = System.IO.Path.Combine ( _writeFolder, _filename );
				SystemLog.Info ( string.Format ( "PersistentSettings.Write(): writing to file {0}", fname ), false );
				_xml.WriteFile ( fname );
			}
		}

		/// <summary>
		/// defaultValue is returned only when the path is missing; a stored empty value comes back
		/// as "".
		/// </summary>
		public string GetString ( string path, string defaultValue = null )
		{
			string result = defaultValue;
			MyXmlNode node = GetNode ( path, false );
			if ( node != null )
			{
				result = node.Value;
			}
			if ( Debug ) SystemLog.Debug ( string.Format ( "PersistentSettings.GetString( {0}, {1} ) returns {2}", path, defaultValue, result ), false );
			return result;
		}

		public void WriteString ( string path, string value )
		{
			if ( Debug ) SystemLog.Debug ( string.Format ( "PersistentSettings.WriteString( {0}, {1} )", path, value ), false );
			MyXmlNode node = GetNode ( path, true );
			if ( node != null )
			{
				// null is stored as "", so reading it back gives "" rather than the getter's
				// default.
				node.Value = value != null ? value : "";
			}
		}

		/// <summary>
		/// Splits on '\n' and trims each line, which also removes the '\r' that AppendLine adds on
		/// Windows; blank lines are dropped. A missing path returns null, and an empty value
		/// returns an empty list.
		/// </summary>
		public List<string> GetStringList ( string path )
		{
			List<string> list = null;
			string value = GetString ( path );
			if ( value != null )
			{
				string[] array = value.Split ( new char[] { '\n' } );
				list = new List<string> ();
				foreach ( string line in array )
				{
					string v = line.Trim ();
					if ( v.Length > 0 )
					{
						list.Add ( v );
					}
				}
			}
			return list;
		}

		/// <summary>
		/// A newline follows each item, so ["a", "b"] stores a, newline, b, newline. Blank items
		/// and surrounding spaces are lost on a round trip through GetStringList. A null list
		/// stores "".
		/// </summary>
		public void WriteStringList ( string path, List<string> stringList )
		{
			StringBuilder sb = new StringBuilder ();
			if ( stringList != null )
			{
				foreach ( string line in stringList )
				{
					sb.AppendLine ( line );
				}
			}
			WriteString ( path, sb.ToString () );
		}

		/// <summary>
		/// bool.Parse accepts True or False in any case; any other text leaves defaultValue.
		/// </summary>
		public bool GetBool ( string path, bool defaultValue = false )
		{
			bool result = defaultValue;
			string value = GetString ( path );
			if ( value != null )
			{
				try { result = bool.Parse ( value ); }
				catch ( Exception ) { }
			}
			if ( Debug ) SystemLog.Debug ( string.Format ( "PersistentSettings.GetBool( {0}, {1} ) returns {2}", path, defaultValue, value ), false );
			return result;
		}

		public void WriteBool ( string path, bool value )
		{
			if ( Debug ) SystemLog.Debug ( string.Format ( "PersistentSettings.WriteBool( {0}, {1} )", path, value ), false );
			WriteString ( path, value.ToString () );
		}

		public double GetDouble ( string path, double defaultValue = 0 )
		{
			double result = defaultValue;
			string value = GetString ( path, null );
			if ( value != null )
			{
				try { result = new ValueString ( value ).ToDouble (); }
				catch ( Exception ) { }
			}
			if ( Debug ) SystemLog.Debug ( string.Format ( "PersistentSettings.GetDouble( {0}, {1} ) returns {2}", path, defaultValue, value ), false );
			return result;
		}

		/// <summary>
		/// format is a composite format for string.Format. For example, "{0:F2}" writes 1.5 as 1.50
		/// under a culture that uses '.' as the decimal separator.
		/// </summary>
		public void WriteDouble ( string path, double value, string format = "{0}" )
		{
			if ( Debug ) SystemLog.Debug ( string.Format ( "PersistentSettings.WriteDouble( {0}, {1}, {2} )", path, value, format ), false );
			WriteString ( path, string.Format ( format, value ) );
		}

		/// <summary>
		/// int.Parse uses the current culture; non-numeric or overflowing text returns
		/// defaultValue. GetLong does the same with long.
		/// </summary>
		public int GetInt ( string path, int defaultValue = 0 )
		{
			int result = defaultValue;
			string value = GetString ( path );
			if ( value != null )
			{
				try { result = int.Parse ( value ); }
				catch ( Exception ) { }
			}
			if ( Debug ) SystemLog.Debug ( string.Format ( "PersistentSettings.GetInt( {0}, {1} ) returns {2}", path, defaultValue, value ), false );
			return result;
		}

		public void WriteInt ( string path, int value )
		{
			if ( Debug ) SystemLog.Debug ( string.Format ( "PersistentSettings.WriteInt( {0}, {1} )", path, value ), false );
			WriteString ( path, value.ToString () );
		}

		public long GetLong ( string path, long defaultValue = 0 )
		{
			long result = defaultValue;
			string value = GetString ( path );
			if ( value != null )
			{
				try { result = long.Parse ( value ); }
				catch ( Exception ) { }
			}
			if ( Debug ) SystemLog.Debug ( string.Format ( "PersistentSettings.GetLong( {0}, {1} ) returns {2}", path, defaultValue, value ), false );
			return result;
		}

		public void WriteLong ( string path, long value )
		{
			if ( Debug ) SystemLog.Debug ( string.Format ( "PersistentSettings.WriteLong( {0}, {1} )", path, value ), false );
			WriteString ( path, value.ToString () );
		}

		public MyXmlNode Root
		{
			get
			{
				return _root;
			}
		}

		/// <summary>
		/// "Window/Width" descends to the child Window, then to its child Width. With create true,
		/// missing segments are added, so null comes back only when create is false and a segment
		/// is missing.
		/// </summary>
		public MyXmlNode GetNode ( string path, bool create )
		{
			string[] items = path.Split ( new char[] { '/' } );
			return GetNode ( items, 0, _root, create );
		}

		/// <summary>
		/// True only when the node exists and has a parent to detach it from.
		/// </summary>
		public bool RemoveNode ( string path )
		{
			bool result = false;
			string[] items = path.Split ( new char[] { '/' } );
			MyXmlNode nodeToRemove = GetNode ( items, 0, _root, false );
			if ( nodeToRemove != null )
			{
				MyXmlNode parent = nodeToRemove.Parent;
				if ( parent != null )
				{
					parent.RemoveChild ( nodeToRemove );
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// index is the segment to match among parent's children. Names compare case-insensitively
		/// and the first match wins; created nodes keep the segment's original case. Once index
		/// passes the last segment, the node reached is returned.
		/// </summary>
		private MyXmlNode GetNode ( string[] pathItems, int index, MyXmlNode parent, bool create )
		{
			if ( index < pathItems.Length )
			{
				foreach ( MyXmlNode node in parent.Children )
				{
					if ( node.Name.ToLower ().Equals ( pathItems[ index ].ToLower () ) )
					{
						return GetNode ( pathItems, index + 1, node, create );
					}
				}
				if ( create )
				{
					MyXmlNode node = new MyXmlNode ( pathItems[ index ] );
					parent.AddChild ( node );
					return GetNode ( pathItems, index + 1, node, create );
				}
				else
				{
					return null;
				}
			}
			else if ( index > 0 )
			{
				return parent;
			}
			else
			{
				return null;
			}
		}
	}
}
