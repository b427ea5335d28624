using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Obnenex
{
  /// <summary>
  /// File system: the operations on files and directories that a local (LocalFileSystem) or a
  /// remote (RemoteFileSystem) storage offers, with the value types they exchange. A file system
  /// created with a tree view and a list view is a view of its storage: it registers with
  /// FileSystemsManager and keeps the views in step with the changes reported there.
  /// </summary>
  public abstract class FileSystem : IDisposable
  {
    /// <summary>
    /// Tag.
    /// </summary>
    public const string Tag = @"FileSystem";

    private Log      _log            = null;
    private TreeView _foldersTreeView = null;
    private ListView _folderListView  = null;
    private bool     _disposed        = false;

    #region Constructors / destructor

    /// <summary>
    /// Constructor of a file system without views.
    /// </summary>
    /// <param name="log">Log (optional).</param>
    protected FileSystem( Log log = null )
    {
      _log = log;
    }

    /// <summary>
    /// Constructor of a file system that shows its storage in a folders tree view and a folder
    /// list view. Tree nodes and list items are keyed (Name) by their full path.
    /// </summary>
    /// <param name="foldersTreeView">Tree of folders.</param>
    /// <param name="folderListView">Contents of the folder selected in the tree.</param>
    /// <param name="log">Log (optional).</param>
    protected FileSystem( TreeView foldersTreeView, ListView folderListView, Log log = null )
    {
      _log = log;
      _foldersTreeView = foldersTreeView;
      _folderListView = folderListView;
      FileSystemsManager.RegisterFileSystem( this );
    }

    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    protected virtual void Dispose( bool disposing )
    {
      if ( !_disposed )
      {
        if ( disposing && HasViews() )
        {
          FileSystemsManager.UnregisterFileSystem( this );
        }
        _disposed = true;
      }
    }

    #endregion

    public Log Log
    {
      get { return _log; }
      set { _log = value; }
    }

    public TreeView FoldersTreeView
    {
      get { return _foldersTreeView; }
    }

    public ListView FolderListView
    {
      get { return _folderListView; }
    }

    public bool HasViews()
    {
      return _foldersTreeView != null || _folderListView != null;
    }

    public void LogDebug( string line )
    {
      if ( _log != null )
        _log.Debug( line );
    }

    public void LogError( string line )
    {
      if ( _log != null )
        _log.Error( line );
    }

    /// <summary>
    /// Check whether this is the local filesystem.
    /// </summary>
    public virtual bool IsLocal()
    {
      return false;
    }

    /// <summary>
    /// Check whether this is a remote filesystem.
    /// </summary>
    public virtual bool IsRemote()
    {
      return !IsLocal();
    }

    #region Storing / loading

    /// <summary>
    /// Encode as a child node tag of the parent node; returns that child.
    /// </summary>
    public abstract MyXmlNode Encode( MyXmlNode parentNode, string tag );

    /// <summary>
    /// Decode the file system encoded under tag in the parent node, or null.
    /// </summary>
    public static FileSystem DecodeFileSystem( MyXmlNode parentNode, string tag )
    {
      if ( parentNode == null )
      { return null; }
      FileSystem fileSystem = LocalFileSystem.DecodeLocalFileSystem( parentNode, tag );
      if ( fileSystem == null )
      {
        fileSystem = RemoteFileSystem.DecodeRemoteFileSystem( parentNode, tag );
      }
      return fileSystem;
    }

    #endregion

    #region Operations

    // Directories
    public abstract DirectoryInfo CreateDirectory( Path path, DirectorySecurity directorySecurity = null );
    public abstract void DeleteDirectory( Path path, bool recursive );
    public abstract bool DirectoryExists( Path path );
    public abstract DirectoryInfo GetDirectoryInfo( Path path );
    public abstract DirectorySecurity GetDirectoryAccessControl( Path path, AccessControlSections includeSections = null );
    public abstract void SetDirectoryAccessControl( Path path, DirectorySecurity directorySecurity );
    public abstract DateTime GetDirectoryCreationTime( Path path );
    public abstract void SetDirectoryCreationTime( Path path, DateTime dateTime );
    public abstract DateTime GetDirectoryCreationTimeUtc( Path path );
    public abstract void SetDirectoryCreationTimeUtc( Path path, DateTime dateTime );
    public abstract DateTime GetDirectoryLastAccessTime( Path path );
    public abstract void SetDirectoryLastAccessTime( Path path, DateTime dateTime );
    public abstract DateTime GetDirectoryLastAccessTimeUtc( Path path );
    public abstract void SetDirectoryLastAccessTimeUtc( Path path, DateTime dateTime );
    public abstract DateTime GetDirectoryLastWriteTime( Path path );
    public abstract void SetDirectoryLastWriteTime( Path path, DateTime dateTime );
    public abstract DateTime GetDirectoryLastWriteTimeUtc( Path path );
    public abstract void SetDirectoryLastWriteTimeUtc( Path path, DateTime dateTime );
    public abstract Path GetCurrentDirectory();
    public abstract void SetCurrentDirectory( Path currentDirectory );
    public abstract Path[] GetDirectories( Path path, string searchPattern = null, SearchOption searchOption = null );
    public abstract Path GetDirectoryRoot( Path path );

    // Files
    public abstract Path[] GetFiles( Path path, string searchPattern = null, SearchOption searchOption = null );
    public abstract Path[] GetFileSystemEntries( Path path, string searchPattern = null, SearchOption searchOption = null );
    public abstract FileInfo GetFileInfo( Path path );
    public abstract Path[] GetLogicalDrives();
    public abstract DirectoryInfo GetParentDirectory( Path path );
    public abstract void MoveDirectory( Path sourceDirName, Path destDirName );
    public abstract void CopyFile( Path sourceFileName, Path destFileName, bool overwrite );
    public abstract void MoveFile( Path sourceFileName, Path destFileName );
    public abstract void DeleteFile( Path path );
    public abstract bool FileExists( Path path );
    public abstract FileSecurity GetFileAccessControl( Path path, AccessControlSections includeSections = null );
    public abstract void SetFileAccessControl( Path path, FileSecurity fileSecurity );
    public abstract FileAttributes GetFileAttributes( Path path );
    public abstract void SetFileAttributes( Path path, FileAttributes fileAttributes );
    public abstract DateTime GetFileCreationTime( Path path );
    public abstract void SetFileCreationTime( Path path, DateTime dateTime );
    public abstract DateTime GetFileCreationTimeUtc( Path path );
    public abstract void SetFileCreationTimeUtc( Path path, DateTime dateTime );
    public abstract DateTime GetFileLastAccessTime( Path path );
    public abstract void SetFileLastAccessTime( Path path, DateTime dateTime );
    public abstract DateTime GetFileLastAccessTimeUtc( Path path );
    public abstract void SetFileLastAccessTimeUtc( Path path, DateTime dateTime );
    public abstract DateTime GetFileLastWriteTime( Path path );
    public abstract void SetFileLastWriteTime( Path path, DateTime dateTime );
    public abstract DateTime GetFileLastWriteTimeUtc( Path path );
    public abstract void SetFileLastWriteTimeUtc( Path path, DateTime dateTime );
    public abstract Handle CreateFile( Path path, int bufferSize = 1024, FileOptions fileOptions = null );
    public abstract Handle OpenFile( Path path, FileMode mode = null, FileAccess access = null );
    public abstract Handle OpenTextFile( Path path );
    public abstract void CloseFile( Handle handle );
    public abstract BinaryData ReadFile( Handle handle, int count );
    public abstract void WriteFile( Handle handle, BinaryData data );
    public abstract string ReadTextFileLine( Handle handle );
    public abstract string ReadTextFileToEnd( Handle handle );

    #endregion

    #region Changes reported by FileSystemsManager (views)

    /// <summary>
    /// A file was created: it is listed when the list view shows its folder.
    /// </summary>
    public virtual void FileCreated( Path path )
    {
      LogDebug( String.Format( "{0}.FileCreated( {1} )", this, path ) );
      InvokeOnViews( delegate { AddListItem( path, false ); } );
    }

    /// <summary>
    /// A file was deleted: its list item goes.
    /// </summary>
    public virtual void FileDeleted( Path path )
    {
      LogDebug( String.Format( "{0}.FileDeleted( {1} )", this, path ) );
      InvokeOnViews( delegate { RemoveListItems( path ); } );
    }

    /// <summary>
    /// A file changed: its list item shows the new size and time.
    /// </summary>
    public virtual void FileUpdated( Path path, FileInfo fileInfo )
    {
      LogDebug( String.Format( "{0}.FileUpdated( {1} )", this, path ) );
      InvokeOnViews( delegate { UpdateListItem( path, fileInfo != null ? (long?)fileInfo.Length : null, fileInfo != null ? fileInfo.TimeStamps : null ); } );
    }

    /// <summary>
    /// A directory was created: it is added under its parent in the tree and listed when the
    /// list view shows its parent.
    /// </summary>
    public virtual void DirectoryCreated( Path path )
    {
      LogDebug( String.Format( "{0}.DirectoryCreated( {1} )", this, path ) );
      InvokeOnViews( delegate
      {
        Path parent = path.Parent;
        if ( _foldersTreeView != null && parent != null )
        {
          foreach ( TreeNode parentNode in FindTreeNodes( parent ) )
          {
            if ( parentNode.Nodes.Find( path.Value, false ).Length == 0 )
            {
              parentNode.Nodes.Add( path.Value, path.Name );
            }
          }
        }
        AddListItem( path, true );
      } );
    }

    /// <summary>
    /// A directory was deleted: its tree nodes and list items go.
    /// </summary>
    public virtual void DirectoryDeleted( Path path )
    {
      LogDebug( String.Format( "{0}.DirectoryDeleted( {1} )", this, path ) );
      InvokeOnViews( delegate
      {
        foreach ( TreeNode node in FindTreeNodes( path ) )
        {
          node.Remove();
        }
        RemoveListItems( path );
      } );
    }

    /// <summary>
    /// A directory changed: its list item shows the new time.
    /// </summary>
    public virtual void DirectoryUpdated( Path path, DirectoryInfo directoryInfo )
    {
      LogDebug( String.Format( "{0}.DirectoryUpdated( {1} )", this, path ) );
      InvokeOnViews( delegate { UpdateListItem( path, null, directoryInfo != null ? directoryInfo.TimeStamps : null ); } );
    }

    /// <summary>
    /// Runs the view update on the views' thread; does nothing for a file system without views.
    /// </summary>
    private void InvokeOnViews( MethodInvoker update )
    {
      Control control = (Control)_foldersTreeView ?? _folderListView;
      if ( control == null || control.IsDisposed )
      { return; }
      if ( control.InvokeRequired )
      {
        control.BeginInvoke( update );
      }
      else
      {
        update();
      }
    }

    private List<TreeNode> FindTreeNodes( Path path )
    {
      List<TreeNode> nodes = new List<TreeNode>();
      if ( _foldersTreeView != null && path != null )
      {
        nodes.AddRange( _foldersTreeView.Nodes.Find( path.Value, true ) );
      }
      return nodes;
    }

    /// <summary>
    /// The folder shown by the list view: the folder selected in the tree.
    /// </summary>
    private Path ListedFolder
    {
      get
      {
        if ( _foldersTreeView == null || _foldersTreeView.SelectedNode == null )
        { return null; }
        return new Path( _foldersTreeView.SelectedNode.Name );
      }
    }

    private void AddListItem( Path path, bool isDirectory )
    {
      if ( _folderListView == null || path.Parent == null || path.Parent != ListedFolder )
      { return; }
      if ( _folderListView.Items.Find( path.Value, false ).Length == 0 )
      {
        ListViewItem item = _folderListView.Items.Add( path.Value, path.Name, isDirectory ? 0 : 1 );
        item.Tag = path;
      }
    }

    private void RemoveListItems( Path path )
    {
      if ( _folderListView == null )
      { return; }
      foreach ( ListViewItem item in _folderListView.Items.Find( path.Value, false ) )
      {
        _folderListView.Items.Remove( item );
      }
    }

    /// <summary>
    /// Sub-items: size (files only) then time of last write.
    /// </summary>
    private void UpdateListItem( Path path, long? length, TimeStamps timeStamps )
    {
      if ( _folderListView == null )
      { return; }
      foreach ( ListViewItem item in _folderListView.Items.Find( path.Value, false ) )
      {
        while ( item.SubItems.Count < 3 )
        {
          item.SubItems.Add( "" );
        }
        if ( length.HasValue )
        {
          item.SubItems[1].Text = length.Value.ToString();
        }
        if ( timeStamps != null && timeStamps.LastWriteTime != null )
        {
          item.SubItems[2].Text = timeStamps.LastWriteTime.ToString();
        }
      }
    }

    #endregion

    #region Value types

    /// <summary>
    /// Path of a file or directory on the file system it belongs to. Its items are the names
    /// between separators; a path that starts at the root has an empty first item ("/a/b" has
    /// the items "", "a", "b"; "C:\a" has "C:", "a"). Both '\' and '/' separate items; new items
    /// are joined with the separator the path already uses.
    /// </summary>
    public class Path
    {
      public const string Tag = @"Path";

      private string _value;

      public Path( string value )
      {
        _value = value ?? "";
      }

      public Path( Path path )
      {
        _value = path != null ? path._value : "";
      }

      public string Value
      {
        get { return _value; }
      }

      public override string ToString()
      {
        return _value;
      }

      public static implicit operator string( Path path )
      {
        return path != null ? path._value : null;
      }

      /// <summary>
      /// New path: this path with one more item.
      /// </summary>
      public static Path operator +( Path path, string item )
      {
        Path result = new Path( path );
        result.AddItem( item );
        return result;
      }

      public static bool operator ==( Path a, Path b )
      {
        if ( ReferenceEquals( a, b ) )
        { return true; }
        if ( ReferenceEquals( a, null ) || ReferenceEquals( b, null ) )
        { return false; }
        return a._value == b._value;
      }

      public static bool operator !=( Path a, Path b )
      {
        return !( a == b );
      }

      public override bool Equals( object obj )
      {
        Path path = obj as Path;
        return !ReferenceEquals( path, null ) && path._value == _value;
      }

      public override int GetHashCode()
      {
        return _value.GetHashCode();
      }

      private char Separator
      {
        get
        {
          if ( _value.IndexOf( '\\' ) >= 0 )
          { return '\\'; }
          if ( _value.IndexOf( '/' ) >= 0 )
          { return '/'; }
          if ( _value.Length == 2 && _value[1] == ':' )
          { return '\\'; }
          return System.IO.Path.DirectorySeparatorChar;
        }
      }

      private static bool IsSeparator( char c )
      {
        return c == '\\' || c == '/';
      }

      /// <summary>
      /// The items; a trailing separator adds no empty item.
      /// </summary>
      public List<string> Items
      {
        get
        {
          List<string> items = new List<string>( _value.Split( '\\', '/' ) );
          while ( items.Count > 1 && items[items.Count - 1].Length == 0 )
          {
            items.RemoveAt( items.Count - 1 );
          }
          return items;
        }
      }

      public void AddItem( string item )
      {
        List<string> items = Items;
        items.Add( item );
        _value = String.Join( Separator.ToString(), items );
      }

      /// <summary>
      /// Last item (file or directory name).
      /// </summary>
      public string Name
      {
        get
        {
          List<string> items = Items;
          return items[items.Count - 1];
        }
      }

      /// <summary>
      /// Path without its last item, null for a path of one item. The parent of an item in a root
      /// is the root itself ("/" or "C:\").
      /// </summary>
      public Path Parent
      {
        get
        {
          List<string> items = Items;
          if ( items.Count <= 1 )
          { return null; }
          char separator = Separator;
          items.RemoveAt( items.Count - 1 );
          string value = String.Join( separator.ToString(), items );
          if ( items.Count == 1 && ( value.Length == 0 || value.EndsWith( ":" ) ) )
          {
            value += separator;
          }
          return new Path( value );
        }
      }

      /// <summary>
      /// Drive of a drive path: "C:\" of "C:", "C:\" or "C:\a\b". Other texts (the mount points
      /// that a Unix system gives as its drives, UNC paths) are returned as they are.
      /// </summary>
      public static string GetDrive( string path )
      {
        if ( path != null && path.Length >= 2 && path[1] == ':' && Char.IsLetter( path[0] ) )
        {
          return path.Substring( 0, 2 ) + ( ( path.Length >= 3 && IsSeparator( path[2] ) ) ? path[2] : '\\' );
        }
        return path;
      }

      public MyXmlNode Encode( MyXmlNode parentNode )
      {
        return Encode( parentNode, Tag );
      }

      public MyXmlNode Encode( MyXmlNode parentNode, string tag )
      {
        MyXmlNode node = new MyXmlNode( tag, _value );
        parentNode.AddChild( node );
        return node;
      }

      public static Path Decode( MyXmlNode parentNode )
      {
        return DecodePath( parentNode, Tag );
      }

      public static Path DecodePath( MyXmlNode parentNode, string tag )
      {
        MyXmlNode node = parentNode != null ? parentNode.GetChild( tag ) : null;
        if ( node == null )
        { return null; }
        return new Path( node.Value );
      }
    }

    /// <summary>
    /// Date and time; on the wire in round-trip format, keeping its kind (local or UTC).
    /// </summary>
    public class DateTime
    {
      public const string Tag = @"DateTime";

      private System.DateTime _value;

      public DateTime( System.DateTime value )
      {
        _value = value;
      }

      public System.DateTime Value
      {
        get { return _value; }
      }

      public override string ToString()
      {
        return _value.ToString( CultureInfo.CurrentCulture );
      }

      public MyXmlNode Encode( MyXmlNode parentNode, string tag = Tag )
      {
        MyXmlNode node = new MyXmlNode( tag, _value.ToString( "o", CultureInfo.InvariantCulture ) );
        parentNode.AddChild( node );
        return node;
      }

      public static DateTime Decode( MyXmlNode parentNode, string tag = Tag )
      {
        MyXmlNode node = parentNode != null ? parentNode.GetChild( tag ) : null;
        System.DateTime value;
        if ( node == null || !System.DateTime.TryParse( node.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value ) )
        { return null; }
        return new DateTime( value );
      }
    }

    /// <summary>
    /// Creation, last access and last write times of a file or directory.
    /// </summary>
    public class TimeStamps
    {
      public const string Tag = @"TimeStamps";
      public const string CreationTimeTag = @"CreationTime";
      public const string LastAccessTimeTag = @"LastAccessTime";
      public const string LastWriteTimeTag = @"LastWriteTime";

      private DateTime _creationTime;
      private DateTime _lastAccessTime;
      private DateTime _lastWriteTime;

      /// <summary>
      /// All three times the same (for instance a directory created now).
      /// </summary>
      public TimeStamps( DateTime dateTime ) : this( dateTime, dateTime, dateTime )
      {}

      public TimeStamps( DateTime creationTime, DateTime lastAccessTime, DateTime lastWriteTime )
      {
        _creationTime = creationTime;
        _lastAccessTime = lastAccessTime;
        _lastWriteTime = lastWriteTime;
      }

      public DateTime CreationTime { get { return _creationTime; } }
      public DateTime LastAccessTime { get { return _lastAccessTime; } }
      public DateTime LastWriteTime { get { return _lastWriteTime; } }

      public override string ToString()
      {
        return String.Format( "created {0}, accessed {1}, written {2}", _creationTime, _lastAccessTime, _lastWriteTime );
      }

      public MyXmlNode Encode( MyXmlNode parentNode, string tag = Tag )
      {
        MyXmlNode node = new MyXmlNode( tag );
        if ( _creationTime != null ) _creationTime.Encode( node, CreationTimeTag );
        if ( _lastAccessTime != null ) _lastAccessTime.Encode( node, LastAccessTimeTag );
        if ( _lastWriteTime != null ) _lastWriteTime.Encode( node, LastWriteTimeTag );
        parentNode.AddChild( node );
        return node;
      }

      public static TimeStamps Decode( MyXmlNode parentNode, string tag = Tag )
      {
        MyXmlNode node = parentNode != null ? parentNode.GetChild( tag ) : null;
        if ( node == null )
        { return null; }
        return new TimeStamps( DateTime.Decode( node, CreationTimeTag ), DateTime.Decode( node, LastAccessTimeTag ), DateTime.Decode( node, LastWriteTimeTag ) );
      }
    }

    /// <summary>
    /// What is known of a file: its path, whether it exists, and for an existing file its length,
    /// attributes and times.
    /// </summary>
    public class FileInfo
    {
      public const string Tag = @"FileInfo";
      public const string ExistsTag = @"Exists";
      public const string LengthTag = @"Length";

      private Path           _path;
      private bool           _exists;
      private long           _length;
      private FileAttributes _attributes;
      private TimeStamps     _timeStamps;

      public FileInfo( System.IO.FileInfo fileInfo )
      {
        _path = new Path( fileInfo.FullName );
        _exists = fileInfo.Exists;
        if ( _exists )
        {
          _length = fileInfo.Length;
          _attributes = new FileAttributes( fileInfo.Attributes );
          _timeStamps = new TimeStamps( new DateTime( fileInfo.CreationTime ), new DateTime( fileInfo.LastAccessTime ), new DateTime( fileInfo.LastWriteTime ) );
        }
      }

      public FileInfo( Path path, bool exists, long length, FileAttributes attributes, TimeStamps timeStamps )
      {
        _path = path;
        _exists = exists;
        _length = length;
        _attributes = attributes;
        _timeStamps = timeStamps;
      }

      public Path Path { get { return _path; } }
      public bool Exists { get { return _exists; } }
      public long Length { get { return _length; } }
      public FileAttributes Attributes { get { return _attributes; } }
      public TimeStamps TimeStamps { get { return _timeStamps; } }

      public override string ToString()
      {
        return _exists ? String.Format( "{0} ( {1} bytes, {2} )", _path, _length, _attributes ) : String.Format( "{0} ( not found )", _path );
      }

      public MyXmlNode Encode( MyXmlNode parentNode, string tag = Tag )
      {
        MyXmlNode node = new MyXmlNode( tag );
        _path.Encode( node );
        node.AddChild( new MyXmlNode( ExistsTag, _exists.ToString() ) );
        node.AddChild( new MyXmlNode( LengthTag, _length.ToString( CultureInfo.InvariantCulture ) ) );
        if ( _attributes != null ) _attributes.Encode( node );
        if ( _timeStamps != null ) _timeStamps.Encode( node );
        parentNode.AddChild( node );
        return node;
      }

      public static FileInfo Decode( MyXmlNode parentNode, string tag = Tag )
      {
        MyXmlNode node = parentNode != null ? parentNode.GetChild( tag ) : null;
        if ( node == null )
        { return null; }
        Path path = Path.Decode( node );
        MyXmlNode existsNode = node.GetChild( ExistsTag );
        MyXmlNode lengthNode = node.GetChild( LengthTag );
        bool exists;
        long length;
        if ( path == null || existsNode == null || lengthNode == null
          || !Boolean.TryParse( existsNode.Value, out exists )
          || !Int64.TryParse( lengthNode.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out length ) )
        { return null; }
        return new FileInfo( path, exists, length, FileAttributes.Decode( node ), TimeStamps.Decode( node ) );
      }
    }

    /// <summary>
    /// What is known of a directory: its path, whether it exists, and for an existing one its
    /// attributes and times.
    /// </summary>
    public class DirectoryInfo
    {
      public const string Tag = @"DirectoryInfo";
      public const string ExistsTag = @"Exists";

      private Path           _path;
      private bool           _exists;
      private FileAttributes _attributes;
      private TimeStamps     _timeStamps;

      /// <summary>
      /// A null directory (the parent of a root) gives an info without path that does not exist.
      /// </summary>
      public DirectoryInfo( System.IO.DirectoryInfo directoryInfo )
      {
        if ( directoryInfo == null )
        { return; }
        _path = new Path( directoryInfo.FullName );
        _exists = directoryInfo.Exists;
        if ( _exists )
        {
          _attributes = new FileAttributes( directoryInfo.Attributes );
          _timeStamps = new TimeStamps( new DateTime( directoryInfo.CreationTime ), new DateTime( directoryInfo.LastAccessTime ), new DateTime( directoryInfo.LastWriteTime ) );
        }
      }

      public DirectoryInfo( Path path, bool exists, FileAttributes attributes, TimeStamps timeStamps )
      {
        _path = path;
        _exists = exists;
        _attributes = attributes;
        _timeStamps = timeStamps;
      }

      public Path Path { get { return _path; } }
      public bool Exists { get { return _exists; } }
      public FileAttributes Attributes { get { return _attributes; } }
      public TimeStamps TimeStamps { get { return _timeStamps; } }

      public override string ToString()
      {
        return _exists ? String.Format( "{0} ( {1} )", _path, _attributes ) : String.Format( "{0} ( not found )", _path );
      }

      public MyXmlNode Encode( MyXmlNode parentNode, string tag = Tag )
      {
        MyXmlNode node = new MyXmlNode( tag );
        if ( _path != null ) _path.Encode( node );
        node.AddChild( new MyXmlNode( ExistsTag, _exists.ToString() ) );
        if ( _attributes != null ) _attributes.Encode( node );
        if ( _timeStamps != null ) _timeStamps.Encode( node );
        parentNode.AddChild( node );
        return node;
      }

      public static DirectoryInfo Decode( MyXmlNode parentNode, string tag = Tag )
      {
        MyXmlNode node = parentNode != null ? parentNode.GetChild( tag ) : null;
        if ( node == null )
        { return null; }
        MyXmlNode existsNode = node.GetChild( ExistsTag );
        bool exists;
        if ( existsNode == null || !Boolean.TryParse( existsNode.Value, out exists ) )
        { return null; }
        return new DirectoryInfo( Path.Decode( node ), exists, FileAttributes.Decode( node ), TimeStamps.Decode( node ) );
      }
    }

    /// <summary>
    /// Handle of an open file. A remote file system numbers the files its server keeps open.
    /// </summary>
    public class Handle
    {
      public const string Tag = @"Handle";

      private int _value;

      public Handle( int value )
      {
        _value = value;
      }

      public int Value
      {
        get { return _value; }
      }

      public override string ToString()
      {
        return String.Format( "Handle( {0} )", _value );
      }

      public MyXmlNode Encode( MyXmlNode parentNode, string tag = Tag )
      {
        MyXmlNode node = new MyXmlNode( tag, _value.ToString( CultureInfo.InvariantCulture ) );
        parentNode.AddChild( node );
        return node;
      }

      public static Handle Decode( MyXmlNode parentNode, string tag = Tag )
      {
        MyXmlNode node = parentNode != null ? parentNode.GetChild( tag ) : null;
        int value;
        if ( node == null || !Int32.TryParse( node.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value ) )
        { return null; }
        return new Handle( value );
      }
    }

    /// <summary>
    /// Encoding of the enumeration wrappers below: the enumeration's names ("Read, Write" for
    /// flags).
    /// </summary>
    private static MyXmlNode EncodeEnum<T>( MyXmlNode parentNode, string tag, T value ) where T : struct
    {
      MyXmlNode node = new MyXmlNode( tag, value.ToString() );
      parentNode.AddChild( node );
      return node;
    }

    private static bool DecodeEnum<T>( MyXmlNode parentNode, string tag, out T value ) where T : struct
    {
      value = default( T );
      MyXmlNode node = parentNode != null ? parentNode.GetChild( tag ) : null;
      return node != null && node.Value != null && Enum.TryParse<T>( node.Value, out value );
    }

    public class SearchOption
    {
      public const string Tag = @"SearchOption";
      private System.IO.SearchOption _value;
      public SearchOption( System.IO.SearchOption value ) { _value = value; }
      public System.IO.SearchOption Value { get { return _value; } }
      public override string ToString() { return _value.ToString(); }
      public MyXmlNode Encode( MyXmlNode parentNode, string tag = Tag ) { return EncodeEnum( parentNode, tag, _value ); }
      public static SearchOption Decode( MyXmlNode parentNode, string tag = Tag )
      {
        System.IO.SearchOption value;
        return DecodeEnum( parentNode, tag, out value ) ? new SearchOption( value ) : null;
      }
    }

    public class FileMode
    {
      public const string Tag = @"FileMode";
      private System.IO.FileMode _value;
      public FileMode( System.IO.FileMode value ) { _value = value; }
      public System.IO.FileMode Value { get { return _value; } }
      public override string ToString() { return _value.ToString(); }
      public MyXmlNode Encode( MyXmlNode parentNode, string tag = Tag ) { return EncodeEnum( parentNode, tag, _value ); }
      public static FileMode Decode( MyXmlNode parentNode, string tag = Tag )
      {
        System.IO.FileMode value;
        return DecodeEnum( parentNode, tag, out value ) ? new FileMode( value ) : null;
      }
    }

    public class FileAccess
    {
      public const string Tag = @"FileAccess";
      private System.IO.FileAccess _value;
      public FileAccess( System.IO.FileAccess value ) { _value = value; }
      public System.IO.FileAccess Value { get { return _value; } }
      public override string ToString() { return _value.ToString(); }
      public MyXmlNode Encode( MyXmlNode parentNode, string tag = Tag ) { return EncodeEnum( parentNode, tag, _value ); }
      public static FileAccess Decode( MyXmlNode parentNode, string tag = Tag )
      {
        System.IO.FileAccess value;
        return DecodeEnum( parentNode, tag, out value ) ? new FileAccess( value ) : null;
      }
    }

    public class FileOptions
    {
      public const string Tag = @"FileOptions";
      private System.IO.FileOptions _value;
      public FileOptions( System.IO.FileOptions value ) { _value = value; }
      public System.IO.FileOptions Value { get { return _value; } }
      public override string ToString() { return _value.ToString(); }
      public MyXmlNode Encode( MyXmlNode parentNode, string tag = Tag ) { return EncodeEnum( parentNode, tag, _value ); }
      public static FileOptions Decode( MyXmlNode parentNode, string tag = Tag )
      {
        System.IO.FileOptions value;
        return DecodeEnum( parentNode, tag, out value ) ? new FileOptions( value ) : null;
      }
    }

    public class FileAttributes
    {
      public const string Tag = @"FileAttributes";
      private System.IO.FileAttributes _value;
      public FileAttributes( System.IO.FileAttributes value ) { _value = value; }
      public System.IO.FileAttributes Value { get { return _value; } }
      public override string ToString() { return _value.ToString(); }
      public MyXmlNode Encode( MyXmlNode parentNode, string tag = Tag ) { return EncodeEnum( parentNode, tag, _value ); }
      public static FileAttributes Decode( MyXmlNode parentNode, string tag = Tag )
      {
        System.IO.FileAttributes value;
        return DecodeEnum( parentNode, tag, out value ) ? new FileAttributes( value ) : null;
      }
    }

    public class AccessControlSections
    {
      public const string Tag = @"AccessControlSections";
      private System.Security.AccessControl.AccessControlSections _value;
      public AccessControlSections( System.Security.AccessControl.AccessControlSections value ) { _value = value; }
      public System.Security.AccessControl.AccessControlSections Value { get { return _value; } }
      public override string ToString() { return _value.ToString(); }
      public MyXmlNode Encode( MyXmlNode parentNode, string tag = Tag ) { return EncodeEnum( parentNode, tag, _value ); }
      public static AccessControlSections Decode( MyXmlNode parentNode, string tag = Tag )
      {
        System.Security.AccessControl.AccessControlSections value;
        return DecodeEnum( parentNode, tag, out value ) ? new AccessControlSections( value ) : null;
      }
    }

    /// <summary>
    /// Access control list of a directory; on the wire in its SDDL form (Sddl).
    /// </summary>
    public class DirectorySecurity
    {
      private System.Security.AccessControl.DirectorySecurity _value;
      public DirectorySecurity( System.Security.AccessControl.DirectorySecurity value ) { _value = value; }
      public DirectorySecurity( string sddl )
      {
        _value = new System.Security.AccessControl.DirectorySecurity();
        _value.SetSecurityDescriptorSddlForm( sddl ?? "" );
      }
      public System.Security.AccessControl.DirectorySecurity Value { get { return _value; } }
      public string Sddl { get { return _value.GetSecurityDescriptorSddlForm( System.Security.AccessControl.AccessControlSections.All ); } }
      public override string ToString() { return Sddl; }
    }

    /// <summary>
    /// Access control list of a file; on the wire in its SDDL form (Sddl).
    /// </summary>
    public class FileSecurity
    {
      private System.Security.AccessControl.FileSecurity _value;
      public FileSecurity( System.Security.AccessControl.FileSecurity value ) { _value = value; }
      public FileSecurity( string sddl )
      {
        _value = new System.Security.AccessControl.FileSecurity();
        _value.SetSecurityDescriptorSddlForm( sddl ?? "" );
      }
      public System.Security.AccessControl.FileSecurity Value { get { return _value; } }
      public string Sddl { get { return _value.GetSecurityDescriptorSddlForm( System.Security.AccessControl.AccessControlSections.All ); } }
      public override string ToString() { return Sddl; }
    }

    #endregion
  }
}
