using System;
using System.IO;

namespace Obnenex
{
  /// <summary>
  /// Local filesystem.
  /// </summary>
  public class LocalFileSystem : FileSystem
  {
    /// <summary>
    /// Tag.
    /// </summary>
    public new const string Tag = @"LocalFileSystem";

    #region Constructors / destructor

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="log"></param>
    public LocalFileSystem( Log log = null ) : base( log )
    {}

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="foldersTreeView"></param>
    /// <param name="folderListView"></param>
    /// <param name="log"></param>
    public LocalFileSystem( System.Windows.Forms.TreeView foldersTreeView, System.Windows.Forms.ListView folderListView, Log log = null ) : base( foldersTreeView, folderListView, log )
    {}

    #endregion

    /// <summary>
    /// Convert to string.
    /// </summary>
    /// <returns>String.</returns>
    public override String ToString()
    {
      // The tag also prefixes every debug and error log line, through the "{0}" in each message.
      return Tag;
    }
    
    /// <summary>
    /// Check whether this is the local filesystem.
    /// </summary>
    /// <returns>True if local filesystem.</returns>
    public override bool IsLocal()
    {
      // Always true for this class.
      return true;
    }

    #region Platform-specific functions

    #region Storing / loading

    /// <summary>
    /// Encode.
    /// </summary>
    /// <param name="parentNode">XML parent node.</param>
    /// <param name="tag">XML tag.</param>
    public override MyXmlNode Encode( MyXmlNode parentNode, string tag )
    {
      // The output has the form <tag><LocalFileSystem/></tag>. The inner element marks the type
      // and holds no settings, because the local file system has no state to store.
      MyXmlNode returnNode = new MyXmlNode( tag );
      MyXmlNode node = new MyXmlNode( Tag );
      returnNode.AddChild( node );
      // The new node is attached to the parent before it is returned, so callers must not add it a
      // second time.
      parentNode.AddChild( returnNode );
      return returnNode;
    }

    /// <summary>
    /// Decode.
    /// </summary>
    /// <param name="parentNode">XML parent node.</param>
    /// <param name="tag">XML tag.</param>
    /// <returns>File system.</returns>
    public static FileSystem DecodeLocalFileSystem( MyXmlNode parentNode, string tag )
    {
      // Null is returned when either the outer tag or the inner type element is missing. This lets
      // a caller try other file system decoders on the same node.
      MyXmlNode node = parentNode.GetChild( tag );
      if ( node == null )
      { return null; }
      MyXmlNode typeNode = node.GetChild( Tag );
      if ( typeNode == null )
      { return null; }
      // The decoded instance has no log, tree view or list view attached. Those are not stored by
      // Encode.
      return new LocalFileSystem();
    }

    #endregion

    #region Directories

    /// <summary>
    /// Create directory.
    /// </summary>
    /// <param name="path">Directory path to create.</param>
    /// <param name="directorySecurity">Directory security. Optional, default null.</param>
    /// <returns>Directory information.</returns>
    public override DirectoryInfo CreateDirectory( Path path, DirectorySecurity directorySecurity = null )
    {
      // Every operation first logs its call with the arguments at debug level. On failure it logs
      // the same text with the exception message at error level, then rethrows, so callers still
      // see the exception.
      string str = String.Format( @"{0}.CreateDirectory( {1}, {2} )", this, path, directorySecurity );
      LogDebug( str );
      DirectoryInfo returnValue;
      try
      {
        System.IO.DirectoryInfo directoryInfo;
        if ( directorySecurity == null )
        {
          // Directory.CreateDirectory also creates any missing parent folders. It succeeds without
          // error when the directory already exists, so the creation notice below is sent in that
          // case too.
          directoryInfo = Directory.CreateDirectory( path );
        }
        else
        {
          // The ACL given here is applied only to the newly created directory. Parent folders
          // created along the way get default security.
          directoryInfo = Directory.CreateDirectory( path, directorySecurity.Value );
        }
        returnValue = new DirectoryInfo( directoryInfo );
        // The manager is notified only after the wrapper is built, so a failure in either step
        // leaves listeners unaware.
        FileSystemsManager.DirectoryCreated( this, path );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Delete directory.
    /// </summary>
    /// <param name="path">Directory path to delete.</param>
    /// <param name="recursive">True to delete recursively.</param>
    public override void DeleteDirectory( Path path, bool recursive )
    {
      string str = String.Format( @"{0}.DeleteDirectory( {1}, {2} )", this, path, recursive );
      LogDebug( str );
      try
      {
        // Without recursive, deleting a non-empty directory throws, and the deletion notice is
        // skipped.
        Directory.Delete( path, recursive );
        FileSystemsManager.DirectoryDeleted( this, path );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }

    /// <summary>
    /// Check whether directory exists.
    /// </summary>
    /// <param name="path">Directory path.</param>
    /// <returns>True if exists.</returns>
    public override bool DirectoryExists( Path path )
    {
      string str = String.Format( @"{0}.DirectoryExists( {1} )", this, path );
      LogDebug( str );
      bool returnValue = false;
      try
      {
        // Directory.Exists returns false rather than throwing for bad or inaccessible paths, so
        // the catch here rarely runs.
        returnValue = Directory.Exists( path );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Gets directory information for the specified <paramref name="path"/>.
    /// </summary>
    /// <param name="path">Path to get directory information from.</param>
    /// <returns>Directory information for the specified <paramref name="path"/>.</returns>
    public override DirectoryInfo GetDirectoryInfo( Path path )
    {
      string str = String.Format( @"{0}.GetDirectoryInfo( {1} )", this, path );
      LogDebug( str );
      DirectoryInfo returnValue;
      try
      {
        // Building a System.IO.DirectoryInfo does not touch the disk. A missing directory gives an
        // info object rather than an error here.
        returnValue = new DirectoryInfo( new System.IO.DirectoryInfo( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Gets a <see cref="DirectorySecurity"/> object that encapsulates the access control list (ACL) entries for a specified directory.
    /// </summary>
    /// <param name="path">Path to get directory access control from.</param>
    /// <param name="includeSections">What DirectorySecurity to include (optional, default all).</param>
    /// <returns><see cref="DirectorySecurity"/> object that encapsulates the access control list (ACL) entries for a specified directory.</returns>
    public override DirectorySecurity GetDirectoryAccessControl( Path path, AccessControlSections includeSections = null )
    {
      string str = String.Format( @"{0}.GetDirectoryAccessControl( {1} )", this, path );
      LogDebug( str );
      DirectorySecurity returnValue;
      try
      {
        // A null includeSections reads all sections. Otherwise only the requested sections are
        // read, which can need fewer rights.
        if ( includeSections == null )
        {
          returnValue = new DirectorySecurity( Directory.GetAccessControl( path ) );
        }
        else
        {
          returnValue = new DirectorySecurity( Directory.GetAccessControl( path, includeSections.Value ) );
        }
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Applies access control list (ACL) entries to the directory described by the specified <paramref name="path"/>.
    /// </summary>
    /// <param name="path">Path to the directory to get the access control list (ACL) information for.</param>
    /// <param name="directorySecurity">ACL information.</param>
    public override void SetDirectoryAccessControl( Path path, DirectorySecurity directorySecurity )
    {
      string str = String.Format( @"{0}.SetDirectoryAccessControl( {1}, {2} )", this, path, directorySecurity );
      LogDebug( str );
      try
      {
        // The ACL is applied to an existing directory. This call does not notify
        // FileSystemsManager because no entry is added or removed.
        Directory.SetAccessControl( path, directorySecurity.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }
    
    /// <summary>
    /// Gets the creation date and time of the specified directory.
    /// </summary>
    /// <param name="path">Path to the directory to create or replace.</param>
    /// <returns>Date and time the directory was created.</returns>
    public override DateTime GetDirectoryCreationTime( Path path )
    {
      string str = String.Format( @"{0}.GetDirectoryCreationTime( {1} )", this, path );
      LogDebug( str );
      DateTime returnValue;
      try
      {
        // The system value is local time. For a missing path the library returns a fixed
        // placeholder time rather than throwing, and that value is wrapped as-is.
        returnValue = new DateTime( Directory.GetCreationTime( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Set the creation date and time of the specified directory.
    /// </summary>
    /// <param name="path">Path to the directory to create or replace.</param>
    /// <param name="dateTime">Date and time to set.</param>
    public override void SetDirectoryCreationTime( Path path, DateTime dateTime )
    {
      string str = String.Format( @"{0}.SetDirectoryCreationTime( {1}, {2} )", this, path, dateTime.ToString() );
      LogDebug( str );
      try
      {
        // dateTime.Value is interpreted as local time by the library. Use the Utc variant for UTC
        // values.
        Directory.SetCreationTime( path, dateTime.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }

    /// <summary>
    /// Gets the creation date and time, in coordinated universal time (UTC), of the specified directory.
    /// </summary>
    /// <param name="path">Path to the directory to create or replace.</param>
    /// <returns>Date and time the directory was created.</returns>
    public override DateTime GetDirectoryCreationTimeUtc( Path path )
    {
      string str = String.Format( @"{0}.GetDirectoryCreationTimeUtc( {1} )", this, path );
      LogDebug( str );
      DateTime returnValue;
      try
      {
        // The value is in UTC and is not converted to local time.
        returnValue = new DateTime( Directory.GetCreationTimeUtc( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the creation date and time, in coordinated universal time (UTC), of the specified directory.
    /// </summary>
    /// <param name="path">Path to the directory to create or replace.</param>
    /// <param name="dateTime">Date and time to set.</param>
    public override void SetDirectoryCreationTimeUtc( Path path, DateTime dateTime )
    {
      string str = String.Format( @"{0}.SetDirectoryCreationTimeUtc( {1}, {2} )", this, path, dateTime.ToString() );
      LogDebug( str );
      try
      {
        Directory.SetCreationTimeUtc( path, dateTime.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }

    /// <summary>
    /// Gets the date and time the specified directory was last accessed.
    /// </summary>
    /// <param name="path">Path to the directory.</param>
    /// <returns>Date and time the directory was last accessed.</returns>
    public override DateTime GetDirectoryLastAccessTime( Path path )
    {
      string str = String.Format( @"{0}.GetDirectoryLastAccessTime( {1} )", this, path );
      LogDebug( str );
      DateTime returnValue;
      try
      {
        returnValue = new DateTime( Directory.GetLastAccessTime( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the date and time the directory was last accessed.
    /// </summary>
    /// <param name="path">Path to the directory.</param>
    /// <param name="dateTime">Date and time to set.</param>
    public override void SetDirectoryLastAccessTime( Path path, DateTime dateTime )
    {
      string str = String.Format( @"{0}.SetDirectoryLastAccessTime( {1}, {2} )", this, path, dateTime.ToString() );
      LogDebug( str );
      try
      {
       Directory.SetLastAccessTime( path, dateTime.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }
    
    /// <summary>
    /// Gets the date and time, in coordinated universal time (UTC), that the specified directory was last accessed.
    /// </summary>
    /// <param name="path">Path to the directory.</param>
    /// <returns>Date and time the directory was last accessed.</returns>
    public override DateTime GetDirectoryLastAccessTimeUtc( Path path )
    {
      string str = String.Format( @"{0}.GetDirectoryLastAccessTimeUtc( {1} )", this, path );
      LogDebug( str );
      DateTime returnValue;
      try
      {
        returnValue = new DateTime( Directory.GetLastAccessTimeUtc( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the date and time, in coordinated universal time (UTC), that the specified directory was last accessed.
    /// </summary>
    /// <param name="path">Path to the directory.</param>
    /// <param name="dateTime">Date and time to set.</param>
    public override void SetDirectoryLastAccessTimeUtc( Path path, DateTime dateTime )
    {
      string str = String.Format( @"{0}.SetDirectoryLastAccessTimeUtc( {1}, {2} )", this, path, dateTime.ToString() );
      LogDebug( str );
      try
      {
        Directory.SetLastAccessTimeUtc( path, dateTime.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }
    
    /// <summary>
    /// Gets the date and time that the specified directory was last written to.
    /// </summary>
    /// <param name="path">Path to the directory.</param>
    /// <returns>Date and time the directory was last written to.</returns>
    public override DateTime GetDirectoryLastWriteTime( Path path )
    {
      string str = String.Format( @"{0}.GetDirectoryLastWriteTime( {1} )", this, path );
      LogDebug( str );
      DateTime returnValue;
      try
      {
        returnValue = new DateTime( Directory.GetLastWriteTime( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the date and time a directory was last written to.
    /// </summary>
    /// <param name="path">Path to the directory.</param>
    /// <param name="dateTime">Date and time to set.</param>
    public override void SetDirectoryLastWriteTime( Path path, DateTime dateTime )
    {
      string str = String.Format( @"{0}.SetDirectoryLastWriteTime( {1}, {2} )", this, path, dateTime.ToString() );
      LogDebug( str );
      try
      {
        Directory.SetLastWriteTime( path, dateTime.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }
    
    /// <summary>
    /// Gets the date and time, in coordinated universal time (UTC), that the specified directory was last written to.
    /// </summary>
    /// <param name="path">Path to the directory.</param>
    /// <returns>Date and time the directory was last written to.</returns>
    public override DateTime GetDirectoryLastWriteTimeUtc( Path path )
    {
      string str = String.Format( @"{0}.GetDirectoryLastWriteTimeUtc( {1} )", this, path );
      LogDebug( str );
      DateTime returnValue;
      try
      {
        returnValue = new DateTime( Directory.GetLastWriteTimeUtc( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the date and time, in coordinated universal time (UTC), that a directory was last written to.
    /// </summary>
    /// <param name="path">Path to the directory to create or replace.</param>
    /// <param name="dateTime">Date and time to set.</param>
    public override void SetDirectoryLastWriteTimeUtc( Path path, DateTime dateTime )
    {
      string str = String.Format( @"{0}.SetDirectoryLastWriteTimeUtc( {1}, {2} )", this, path, dateTime.ToString() );
      LogDebug( str );
      try
      {
        Directory.SetLastWriteTimeUtc( path, dateTime.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }

    /// <summary>
    /// Gets the current working directory of the application.
    /// </summary>
    /// <returns>Current working directory.</returns>
    public override Path GetCurrentDirectory()
    {
      string str = String.Format( @"{0}.GetCurrentDirectory()", this );
      LogDebug( str );
      Path returnValue;
      try
      {
        // The path is read fresh on each call, so it reflects any earlier SetCurrentDirectory.
        returnValue = new Path( Directory.GetCurrentDirectory() );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the application's current working directory to the specified directory.
    /// </summary>
    /// <param name="currentDirectory">Directory path.</param>
    public override void SetCurrentDirectory( Path currentDirectory )
    {
      string str = String.Format( @"{0}.SetCurrentDirectory( {1} )", this, currentDirectory );
      LogDebug( str );
      try
      {
        // The working directory is shared by the whole process, so relative paths elsewhere in the
        // program resolve differently after this call.
        Directory.SetCurrentDirectory( currentDirectory );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }

    /// <summary>
    /// Returns the names of subdirectories (including their paths) that match the specified <paramref name="searchPattern"/> and <paramref name="searchOption"/> in the specified <paramref name="path"/>.
    /// </summary>
    /// <param name="path">Path to directory to search.</param>
    /// <param name="searchPattern">Search filter pattern (optional, default "*").</param>
    /// <param name="searchOption">Search option (optional, default top directory only).</param>
    /// <returns>Array of directory paths.</returns>
    public override Path[] GetDirectories( Path path, string searchPattern, SearchOption searchOption )
    {
      string str = String.Format( @"{0}.GetDirectories( {1}, {2}, {3} )", this, path, searchPattern, searchOption );
      LogDebug( str );
      string[] directories;
      Path[] returnValue;
      try
      {
        // The overload is chosen by which optional arguments are present. A null pattern ignores
        // searchOption entirely and searches the top directory only with "*". A pattern without an
        // option also searches the top directory only.
        if ( searchPattern == null )
        {
          directories = Directory.GetDirectories( path );
        }
        else if ( searchOption == null )
        {
          directories = Directory.GetDirectories( path, searchPattern );
        }
        else
        {
          // SearchOption.AllDirectories walks every subfolder. A folder that cannot be read makes
          // the whole call throw rather than return partial results.
          directories = Directory.GetDirectories( path, searchPattern, searchOption.Value );
        }
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      // This conversion runs outside the try block. Errors in the Path constructor are therefore
      // not logged here.
      returnValue = new Path[ directories.Length ];
      for ( int i = 0; i < directories.Length; ++i )
      {
        returnValue[i] = new Path( directories[i] );
      }
      return returnValue;
    }
    
    /// <summary>
    /// Gets a <see cref="Path"/> object representing the volume and root directory for the specified path.
    /// </summary>
    /// <param name="path">The path to get the volume directory for.</param>
    /// <returns>A <see cref="Path"/> object that represents the volume and root directory.</returns>
    public override Path GetDirectoryRoot( Path path )
    {
      string str = String.Format( @"{0}.GetDirectoryRoot( {1} )", this, path );
      LogDebug( str );
      Path returnValue;
      try
      {
        // For "C:\dir\file" this gives "C:\". For a UNC path it gives the server and share.
        returnValue = new Path( Directory.GetDirectoryRoot( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    #endregion

    #region Files

    /// <summary>
    /// Returns the names of files (including their paths) that match the specified <paramref name="searchPattern"/> and <paramref name="searchOption"/> in the specified directory.
    /// </summary>
    /// <param name="path">Path to directory to search file system entries for <paramref name="searchPattern"/>, <paramref name="searchOption"/>.</param>
    /// <param name="searchPattern">Search filter pattern (optional, default "*").</param>
    /// <param name="searchOption">Search option (optional, default top directory only).</param>
    /// <returns>An array of file system entries.</returns>
    public override Path[] GetFiles( Path path, string searchPattern, SearchOption searchOption )
    {
      string str = String.Format( @"{0}.GetFiles( {1}, {2}, {3} )", this, path, searchPattern, searchOption );
      LogDebug( str );
      string[] files;
      Path[] returnValue;
      try
      {
        // The same overload rule applies as in GetDirectories: a null pattern means "*" in the top
        // directory, whatever searchOption says.
        if ( searchPattern == null )
        {
          files = Directory.GetFiles( path );
        }
        else if ( searchOption == null )
        {
          files = Directory.GetFiles( path, searchPattern );
        }
        else
        {
          files = Directory.GetFiles( path, searchPattern, searchOption.Value );
        }
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      returnValue = new Path[ files.Length ];
      for ( int i = 0; i < files.Length; ++i )
      {
        returnValue[i] = new Path( files[i] );
      }
      return returnValue;
    }
    
    /// <summary>
    /// Returns an array of file paths that match the specified search pattern and option.
    /// </summary>
    /// <param name="path">Path to directory to search file system entries for <paramref name="searchPattern"/>, <paramref name="searchOption"/>.</param>
    /// <param name="searchPattern">Search filter pattern (optional, default "*").</param>
    /// <param name="searchOption">Search option (optional, default top directory only).</param>
    /// <returns>An array of file system entries.</returns>
    public override Path[] GetFileSystemEntries( Path path, string searchPattern, SearchOption searchOption )
    {
      string str = String.Format( @"{0}.GetFileSystemEntries( {1}, {2}, {3} )", this, path, searchPattern, searchOption );
      LogDebug( str );
      string[] entries;
      Path[] returnValue;
      try
      {
        // The same overload rule applies as in GetDirectories. The returned entries mix files and
        // folders with no marker telling them apart.
        if ( searchPattern == null )
        {
          entries = Directory.GetFileSystemEntries( path );
        }
        else if ( searchOption == null )
        {
          entries = Directory.GetFileSystemEntries( path, searchPattern );
        }
        else
        {
          entries = Directory.GetFileSystemEntries( path, searchPattern, searchOption.Value );
        }
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      returnValue = new Path[ entries.Length ];
      for ( int i = 0; i < entries.Length; ++i )
      {
        returnValue[i] = new Path( entries[i] );
      }
      return returnValue;
    }
    
    /// <summary>
    /// Gets file information for the specified <paramref name="path"/>.
    /// </summary>
    /// <param name="path">Path to get file information from.</param>
    /// <returns>File information for the specified <paramref name="path"/>.</returns>
    public override FileInfo GetFileInfo( Path path )
    {
      string str = String.Format( @"{0}.GetFileInfo( {1} )", this, path );
      LogDebug( str );
      FileInfo returnValue;
      try
      {
        // As with directories, the FileInfo is built without checking that the file exists.
        returnValue = new FileInfo( new System.IO.FileInfo( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Retrieves the logical drives on this computer in the form "&lt;drive letter&gt;:\".
    /// </summary>
    /// <returns>Logical drives.</returns>
    public override Path[] GetLogicalDrives()
    {
      string str = String.Format( @"{0}.GetLogicalDrives()", this );
      LogDebug( str );
      string[] entries;
      Path[] returnValue;
      try
      {
        entries = Directory.GetLogicalDrives();
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      returnValue = new Path[ entries.Length ];
      for ( int i = 0; i < entries.Length; ++i )
      {
        // Each drive string from the system, such as "C:\", is passed through Path.GetDrive before
        // being wrapped.
        returnValue[i] = new Path( Path.GetDrive( entries[i] ) );
      }
      return returnValue;
    }

    /// <summary>
    /// Gets the parent directory of the specified directory path.
    /// </summary>
    /// <param name="path">Path to directory.</param>
    /// <returns>The parent directory, or null if <paramref name="path"/> is the root directory, including the root of a UNC server or share name.</returns>
    public override DirectoryInfo GetParentDirectory( Path path )
    {
      string str = String.Format( @"{0}.GetParentDirectory( {1} )", this, path );
      LogDebug( str );
      DirectoryInfo returnValue;
      try
      {
        // Directory.GetParent returns null for a root path, and that null is passed straight to
        // the wrapper constructor.
        returnValue = new DirectoryInfo( Directory.GetParent( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Moves a file or a directory and its contents to a new location.
    /// </summary>
    /// <param name="sourceDirName">Path to directory to move.</param>
    /// <param name="destDirName">New path to directory.</param>
    public override void MoveDirectory( Path sourceDirName, Path destDirName )
    {
      string str = String.Format( @"{0}.MoveDirectory( {1}, {2} )", this, sourceDirName, destDirName );
      LogDebug( str );
      try
      {
        // The manager is told of the move only after Directory.Move succeeded. It receives the
        // source as deleted and the destination as created, in that order, so listeners drop the
        // old entry before the new one appears.
        Directory.Move( sourceDirName, destDirName );
        FileSystemsManager.DirectoryDeleted( this, sourceDirName );
        FileSystemsManager.DirectoryCreated( this, destDirName );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }

    /// <summary>
    /// Copies an existing file to a new file. Overwriting a file of the same name is allowed.
    /// </summary>
    /// <param name="sourceFileName">Path to source file.</param>
    /// <param name="destFileName">Path to destination file.</param>
    /// <param name="overwrite">True to overwrite if destination file exists.</param>
    public override void CopyFile( Path sourceFileName, Path destFileName, bool overwrite )
    {
      string str = String.Format( @"{0}.CopyFile( {1}, {2}, {3} )", this, sourceFileName, destFileName, overwrite );
      LogDebug( str );
      try
      {
        // With overwrite false, an existing destination makes File.Copy throw and no creation
        // notice is sent. With overwrite true, a replaced file is still reported as created.
        File.Copy( sourceFileName, destFileName, overwrite );
        FileSystemsManager.FileCreated( this, destFileName );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }

    /// <summary>
    /// Moves a specified file to a new location.
    /// </summary>
    /// <param name="sourceFileName">Path to source file.</param>
    /// <param name="destFileName">Path to destination file.</param>
    public override void MoveFile( Path sourceFileName, Path destFileName )
    {
      string str = String.Format( @"{0}.MoveFile( {1}, {2} )", this, sourceFileName, destFileName );
      LogDebug( str );
      try
      {
        // File.Move fails when the destination exists. In that case no notification is sent. On
        // success the source is reported deleted before the destination is reported created.
        File.Move( sourceFileName, destFileName );
        FileSystemsManager.FileDeleted( this, sourceFileName );
        FileSystemsManager.FileCreated( this, destFileName );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }

    /// <summary>
    /// Deletes the specified file.
    /// </summary>
    /// <param name="path">Path to file.</param>
    public override void DeleteFile( Path path )
    {
      string str = String.Format( @"{0}.DeleteFile( {1} )", this, path );
      LogDebug( str );
      try
      {
        // File.Delete does not throw when the file is missing. So a deletion notice is sent even
        // for a path that did not exist.
        File.Delete( path );
        FileSystemsManager.FileDeleted( this, path );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }

    /// <summary>
    /// Determines whether the specified <paramref name="path"/> refers to an existing file.
    /// </summary>
    /// <param name="path">Path to file.</param>
    /// <returns>True if the file exists, false otherwise.</returns>
    public override bool FileExists( Path path )
    {
      string str = String.Format( @"{0}.FileExists( {1} )", this, path );
      LogDebug( str );
      bool returnValue;
      try
      {
        // File.Exists returns false for a directory path, for a null or invalid path, and when
        // access is denied.
        returnValue = File.Exists( path );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Gets a <see cref="FileSecurity"/> object that encapsulates the access control list (ACL) entries for a specified file.
    /// </summary>
    /// <param name="path">Path to file to get access control for.</param>
    /// <param name="includeSections">What FileSecurity to include (optional, default all).</param>
    /// <returns><see cref="FileSecurity"/> object that encapsulates the access control list (ACL) entries for a specified file.</returns>
    public override FileSecurity GetFileAccessControl( Path path, AccessControlSections includeSections = null )
    {
      string str = String.Format( @"{0}.GetFileAccessControl( {1} )", this, path );
      LogDebug( str );
      FileSecurity returnValue;
      try
      {
        // The section rule is the same as for directories: null means all sections.
        if ( includeSections == null )
        {
          returnValue = new FileSecurity( File.GetAccessControl( path ) );
        }
        else
        {
          returnValue = new FileSecurity( File.GetAccessControl( path, includeSections.Value ) );
        }
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Applies access control list (ACL) entries described by a <see cref="FileSecurity"/> object to the specified file.
    /// </summary>
    /// <param name="path">Path to the file to add or remove access control list (ACL).</param>
    /// <param name="fileSecurity">ACL information.</param>
    public override void SetFileAccessControl( Path path, FileSecurity fileSecurity )
    {
      string str = String.Format( @"{0}.SetFileAccessControl( {1}, {2} )", this, path, fileSecurity );
      LogDebug( str );
      try
      {
        File.SetAccessControl( path, fileSecurity.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }

    /// <summary>
    /// Gets the <see cref="FileAttributes"/> of the file on the specified path.
    /// </summary>
    /// <param name="path">Path to file to get file attributes for.</param>
    /// <returns>the <see cref="FileAttributes"/> of the file on the specified path.</returns>
    public override FileAttributes GetFileAttributes( Path path )
    {
      string str = String.Format( @"{0}.GetFileAttributes( {1} )", this, path );
      LogDebug( str );
      FileAttributes returnValue;
      try
      {
        returnValue = new FileAttributes( File.GetAttributes( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the specified file attributes on the specified file path.
    /// </summary>
    /// <param name="path">Path to file.</param>
    /// <param name="fileAttributes">File attributes to set.</param>
    public override void SetFileAttributes( Path path, FileAttributes fileAttributes )
    {
      string str = String.Format( @"{0}.SetFileAttributes( {1}, {2} )", this, path, fileAttributes );
      LogDebug( str );
      try
      {
        // Attributes replace the file's whole attribute set rather than being added to it.
        File.SetAttributes( path, fileAttributes.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }
    
    /// <summary>
    /// Gets the creation date and time of the specified file.
    /// </summary>
    /// <param name="path">Path to file to get created time for.</param>
    /// <returns>Creation datetime.</returns>
    public override DateTime GetFileCreationTime( Path path )
    {
      string str = String.Format( @"{0}.GetFileCreationTime( {1} )", this, path );
      LogDebug( str );
      DateTime returnValue;
      try
      {
        returnValue = new DateTime( File.GetCreationTime( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the created date and time for the specified file.
    /// </summary>
    /// <param name="path">Path to file to create or replace.</param>
    /// <param name="dateTime">Date and time to set.</param>
    public override void SetFileCreationTime( Path path, DateTime dateTime )
    {
      string str = String.Format( @"{0}.SetFileCreationTime( {1}, {2} )", this, path, dateTime.ToString() );
      LogDebug( str );
      try
      {
        File.SetCreationTime( path, dateTime.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }
    
    /// <summary>
    /// Gets the creation date and time, in coordinated universal time (UTC), of the specified file.
    /// </summary>
    /// <param name="path">Path to file to get created time for.</param>
    /// <returns>Creation datetime.</returns>
    public override DateTime GetFileCreationTimeUtc( Path path )
    {
      string str = String.Format( @"{0}.GetFileCreationTimeUtc( {1} )", this, path );
      LogDebug( str );
      DateTime returnValue;
      try
      {
        returnValue = new DateTime( File.GetCreationTimeUtc( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the created date and time, in coordinated universal time (UTC), for the specified file.
    /// </summary>
    /// <param name="path">Path to file to create or replace.</param>
    /// <param name="dateTime">Date and time to set.</param>
    public override void SetFileCreationTimeUtc( Path path, DateTime dateTime )
    {
      string str = String.Format( @"{0}.SetFileCreationTimeUtc( {1}, {2} )", this, path, dateTime.ToString() );
      LogDebug( str );
      try
      {
        File.SetCreationTimeUtc( path, dateTime.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }
    
    /// <summary>
    /// Returns the date and time the specified file was last accessed.
    /// </summary>
    /// <param name="path">Path to file to get last access time for.</param>
    /// <returns>Last accessed datetime.</returns>
    public override DateTime GetFileLastAccessTime( Path path )
    {
      string str = String.Format( @"{0}.GetFileLastAccessTime( {1} )", this, path );
      LogDebug( str );
      DateTime returnValue;
      try
      {
        returnValue = new DateTime( File.GetLastAccessTime( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the date and time the specified file was last accessed.
    /// </summary>
    /// <param name="path">Path to file to create or replace.</param>
    /// <param name="dateTime">Date and time to set.</param>
    public override void SetFileLastAccessTime( Path path, DateTime dateTime )
    {
      string str = String.Format( @"{0}.SetFileLastAccessTime( {1}, {2} )", this, path, dateTime.ToString() );
      LogDebug( str );
      try
      {
        File.SetLastAccessTime( path, dateTime.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }
    
    /// <summary>
    /// Returns the date and time, in coordinated universal time (UTC), that the specified file was last accessed.
    /// </summary>
    /// <param name="path">Path to file to create or replace.</param>
    /// <returns>This date and time is expressed in UTC time.</returns>
    public override DateTime GetFileLastAccessTimeUtc( Path path )
    {
      string str = String.Format( @"{0}.GetFileLastAccessTimeUtc( {1} )", this, path );
      LogDebug( str );
      DateTime returnValue;
      try
      {
        returnValue = new DateTime( File.GetLastAccessTimeUtc( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the date and time, in coordinated universal time (UTC), that the specified file was last accessed.
    /// </summary>
    /// <param name="path">Path to file to create or replace.</param>
    /// <param name="dateTime">Date and time to set.</param>
    public override void SetFileLastAccessTimeUtc( Path path, DateTime dateTime )
    {
      string str = String.Format( @"{0}.SetFileLastAccessTimeUtc( {1}, {2} )", this, path, dateTime.ToString() );
      LogDebug( str );
      try
      {
        File.SetLastAccessTimeUtc( path, dateTime.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }
    
    /// <summary>
    /// Returns the date and time the specified file was last written to.
    /// </summary>
    /// <param name="path">file to create or replace.</param>
    /// <returns>The date and time that the file was last written to.</returns>
    public override DateTime GetFileLastWriteTime( Path path )
    {
      string str = String.Format( @"{0}.GetFileLastWriteTime( {1} )", this, path );
      LogDebug( str );
      DateTime returnValue;
      try
      {
        returnValue = new DateTime( File.GetLastWriteTime( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the date and time that the specified file was last written to.
    /// </summary>
    /// <param name="path">file to create or replace.</param>
    /// <param name="dateTime">Date and time to set.</param>
    public override void SetFileLastWriteTime( Path path, DateTime dateTime )
    {
      string str = String.Format( @"{0}.SetFileLastWriteTime( {1}, {2} )", this, path, dateTime.ToString() );
      LogDebug( str );
      try
      {
        File.SetLastWriteTime( path, dateTime.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }
    
    /// <summary>
    /// Returns the date and time, in coordinated universal time (UTC), that the specified file was last written to.
    /// </summary>
    /// <param name="path">file to create or replace.</param>
    /// <returns>The date and time that the file was last written to, in UTC.</returns>
    public override DateTime GetFileLastWriteTimeUtc( Path path )
    {
      string str = String.Format( @"{0}.GetFileLastWriteTimeUtc( {1} )", this, path );
      LogDebug( str );
      DateTime returnValue;
      try
      {
        returnValue = new DateTime( File.GetLastWriteTimeUtc( path ) );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Sets the date and time, in coordinated universal time (UTC), that the specified file was last written to.
    /// </summary>
    /// <param name="path">file to create or replace.</param>
    /// <param name="dateTime">Date and time to set, in UTC.</param>
    public override void SetFileLastWriteTimeUtc( Path path, DateTime dateTime )
    {
      string str = String.Format( @"{0}.SetFileLastWriteTimeUtc( {1}, {2} )", this, path, dateTime.ToString() );
      LogDebug( str );
      try
      {
        File.SetLastWriteTimeUtc( path, dateTime.Value );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }

    /// <summary>
    /// Creates or overwrites the specified file.
    /// </summary>
    /// <param name="path">Path to file to create.</param>
    /// <param name="bufferSize">Size of buffer to use. Optional, default 1024 bytes.</param>
    /// <param name="fileOptions">File options. Optional, default none.</param>
    /// <returns>File handle.</returns>
    public override Handle CreateFile( Path path, int bufferSize = 1024, FileOptions fileOptions = null )
    {
      string str = String.Format( @"{0}.CreateFile( {1}, {2}, {3} )", this, path, bufferSize, fileOptions );
      LogDebug( str );
      Handle handle;
      try
      {
        // File.Create truncates an existing file to zero length. The creation notice below is sent
        // either way.
        System.IO.FileStream fileStream = File.Create( path, bufferSize, fileOptions == null ? System.IO.FileOptions.None : fileOptions.Value );
        // The notice goes out only after the file exists on disk. If File.Create throws, no
        // notification is sent and the error is logged and rethrown.
        FileSystemsManager.FileCreated( this, path );
        // The stream is wrapped so that CloseFile, ReadFile and WriteFile can find it again
        // through the LocalResourceHandle. The caller must pass the handle to CloseFile to release
        // the file.
        FileStreamResource resource = new FileStreamResource( fileStream );
        handle = new LocalResourceHandle( resource );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return handle;
    }

    /// <summary>
    /// Opens a file.
    /// </summary>
    /// <param name="path">Path to file to open.</param>
    /// <param name="mode">File mode. Optional, default open file.</param>
    /// <param name="access">file access. Optional, default read.</param>
    /// <returns>File handle.</returns>
    public override Handle OpenFile( Path path, FileMode mode = null, FileAccess access = null )
    {
      // The defaults are applied before the log line is built, so the logged mode and access are
      // the values actually used, never null.
      if ( mode == null )
      { mode = new FileMode( System.IO.FileMode.Open ); }
      if ( access == null )
      { access = new FileAccess( System.IO.FileAccess.Read ); }
      string str = String.Format( @"{0}.OpenFile( {1}, {2}, {3} )", this, path, mode, access );
      LogDebug( str );
      Handle handle;
      try
      {
        System.IO.FileStream fileStream = File.Open( path, mode.Value, access.Value );
        // Any handle opened with write access is reported as a created file, even when the mode
        // opened an existing file. Listeners are told the file may have changed. Read-only opens
        // send no notification.
        if ( access.Value.HasFlag( System.IO.FileAccess.ReadWrite ) ||
            access.Value.HasFlag( System.IO.FileAccess.Write ) )
        {
          FileSystemsManager.FileCreated( this, path );
        }
        FileStreamResource resource = new FileStreamResource( fileStream );
        handle = new LocalResourceHandle( resource );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return handle;
    }

    /// <summary>
    /// Opens a file in text format.
    /// </summary>
    /// <param name="path">Path to file to open.</param>
    /// <returns>File handle.</returns>
    public override Handle OpenTextFile( Path path )
    {
      string str = String.Format( @"{0}.OpenTextFile( {1} )", this, path );
      LogDebug( str );
      Handle handle;
      try
      {
        // File.OpenText reads UTF-8 with byte order mark detection. This handle holds a
        // StreamReaderResource, so only ReadTextFileLine, ReadTextFileToEnd and CloseFile work
        // with it. ReadFile and WriteFile expect a FileStreamResource.
        StreamReader streamReader = File.OpenText( path );
        StreamReaderResource resource = new StreamReaderResource( streamReader );
        handle = new LocalResourceHandle( resource );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return handle;
    }
    
    /// <summary>
    /// Closes the specified file.
    /// </summary>
    /// <param name="handle">File handle.</param>
    public override void CloseFile( Handle handle )
    {
      string str = String.Format( @"{0}.CloseFile( {1} )", this, handle );
      LogDebug( str );
      // A handle holds either a FileStreamResource or a StreamReaderResource. Each of the two
      // blocks below disposes one kind. For the other kind the cast gives null, the member access
      // throws, and the exception is swallowed. An error while disposing a file stream, such as a
      // failed final flush, is logged and rethrown.
      try
      {
        ((handle as LocalResourceHandle).Resource as FileStreamResource).FileStream.Dispose();
      }
      catch( NullReferenceException )
      {}
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      // This block runs even when the first one succeeded. A handle that holds a file stream only
      // makes this second cast fail quietly.
      try
      {
        ((handle as LocalResourceHandle).Resource as StreamReaderResource).StreamReader.Dispose();
      }
      catch( Exception )
      {}
    }
    
    /// <summary>
    /// Reads data from the specified file.
    /// </summary>
    /// <param name="handle">File handle.</param>
    /// <param name="count">Number of bytes to read.</param>
    /// <returns>Data that was read.</returns>
    public override BinaryData ReadFile( Handle handle, int count )
    {
      string str = String.Format( @"{0}.ReadFile( {1}, {2} )", this, handle, count );
      LogDebug( str );
      BinaryData returnValue;
      try
      {
        // The buffer is sized to the request, so a negative count throws here before any read
        // happens.
        byte[] data = new byte[ count ];
        // FileStream.Read may return fewer bytes than asked for, even before the end of the file.
        // Only the first countReceived bytes of the buffer are valid. For example, count 1024 with
        // 300 bytes left gives countReceived 300.
        int countReceived = ( ( handle as LocalResourceHandle).Resource as FileStreamResource).FileStream.Read( data, 0, count );
        // Zero bytes read means the end of the stream. Callers get null rather than an empty
        // BinaryData and should stop reading on null. A count of 0 also returns null, because
        // nothing is read.
        returnValue = countReceived > 0 ? new BinaryData( data, 0, countReceived ) : null;
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Writes data to the specified file.
    /// </summary>
    /// <param name="handle">File handle.</param>
    /// <param name="data">Data to write.</param>
    public override void WriteFile( Handle handle, BinaryData data )
    {
      // Only the data length is logged, never the content, which keeps large writes out of the
      // log.
      string str = String.Format( @"{0}.WriteFile( {1}, {2} )", this, handle, data.Length );
      LogDebug( str );
      try
      {
        ((handle as LocalResourceHandle).Resource as FileStreamResource).FileStream.Write( data.Data, 0, data.Length );
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
    }

    /// <summary>
    /// Reads a line from the specified file.
    /// </summary>
    /// <param name="handle">File handle.</param>
    /// <returns>String that was read.</returns>
    public override string ReadTextFileLine( Handle handle )
    {
      string str = String.Format( @"{0}.ReadTextFileLine( {1} )", this, handle );
      LogDebug( str );
      string returnValue;
      try
      {
        // StreamReader.ReadLine returns null at the end of the file. That null is passed through
        // unchanged as the end marker.
        returnValue = ((handle as LocalResourceHandle).Resource as StreamReaderResource).StreamReader.ReadLine();
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    /// <summary>
    /// Reads to the end of the stream.
    /// </summary>
    /// <param name="handle">File handle.</param>
    /// <returns>String that was read.</returns>
    public override string ReadTextFileToEnd( Handle handle )
    {
      string str = String.Format( @"{0}.ReadTextFileToEnd( {1} )", this, handle );
      LogDebug( str );
      string returnValue;
      try
      {
        // An empty string is returned when the reader is already at the end.
        returnValue = ((handle as LocalResourceHandle).Resource as StreamReaderResource).StreamReader.ReadToEnd();
      }
      catch( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw e;
      }
      return returnValue;
    }

    #endregion

    #endregion
  }
}
