using System;

namespace Obnenex
{
  /// <summary>
  /// Remote filesystem: the file system of another machine, reached through the RcCommandServer
  /// running there. Every operation is sent as a command of the "FileSystem" service
  /// (FileSystemMessage) and carried out by the server on its local file system. Failures, and
  /// commands that the logged-in user has no right for, throw an exception.
  /// The server checks rights per connection: after Login the connection stays open and every
  /// command runs as that user; without a login each command opens a connection of its own.
  /// </summary>
  public class RemoteFileSystem : FileSystem
  {
    /// <summary>
    /// Tag.
    /// </summary>
    public new const string Tag = @"RemoteFileSystem";
    public const string HostnameTag = @"Hostname";
    public const string PortTag = @"Port";

    /// <summary>
    /// Time to wait for each response (ms).
    /// </summary>
    public const int DefaultResponseTimeout = 30000;

    private RcCommandClient _client;
    private int             _responseTimeout = DefaultResponseTimeout;
    private bool            _loggedIn = false;
    private bool            _disposed = false;

    #region Constructors / destructor

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="hostname">Host of the RcCommandServer.</param>
    /// <param name="port">Port of the RcCommandServer.</param>
    /// <param name="log">Log (optional).</param>
    public RemoteFileSystem( string hostname, int port, Log log = null ) : base( log )
    {
      _client = new RcCommandClient( hostname, port, RcCommandClient.DefaultPreStopDelay, log );
    }

    /// <summary>
    /// Constructor of a view of the remote file system.
    /// </summary>
    public RemoteFileSystem( string hostname, int port, System.Windows.Forms.TreeView foldersTreeView, System.Windows.Forms.ListView folderListView, Log log = null ) : base( foldersTreeView, folderListView, log )
    {
      _client = new RcCommandClient( hostname, port, RcCommandClient.DefaultPreStopDelay, log );
    }

    protected override void Dispose( bool disposing )
    {
      if ( !_disposed )
      {
        if ( disposing )
        {
          try { Logout(); }
          catch ( Exception ) {}
          try { _client.Dispose(); }
          catch ( Exception ) {}
        }
        _disposed = true;
      }
      base.Dispose( disposing );
    }

    #endregion

    /// <summary>
    /// Client that sends the commands.
    /// </summary>
    public RcCommandClient Client
    {
      get { return _client; }
    }

    public int ResponseTimeout
    {
      get { return _responseTimeout; }
      set { _responseTimeout = value; }
    }

    public override String ToString()
    {
      return String.Format( "{0}( {1}:{2} )", Tag, _client.Hostname, _client.Port );
    }

    public override bool IsRemote()
    {
      return true;
    }

    #region Session

    public bool IsLoggedIn()
    {
      return _loggedIn;
    }

    /// <summary>
    /// Opens the connection and logs the user in on it; the connection stays open until Logout.
    /// Returns false when the server refuses the user.
    /// </summary>
    public bool Login( string username, string password )
    {
      string str = String.Format( @"{0}.Login( {1} )", this, username );
      LogDebug( str );
      if ( !_client.IsStarted() && !_client.Start() )
      {
        throw new Exception( String.Format( "{0}: cannot connect", str ) );
      }
      Response response;
      try
      {
        response = _client.ExecuteRemoteCommand( new UserLoginCommand( username, password ), _responseTimeout );
      }
      catch ( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        _loggedIn = false;
        return false;
      }
      _loggedIn = response != null && response.IsOK();
      return _loggedIn;
    }

    /// <summary>
    /// Logs out and closes the connection.
    /// </summary>
    public void Logout()
    {
      if ( _client.IsStarted() )
      {
        if ( _loggedIn )
        {
          try { _client.ExecuteRemoteCommand( new UserLogoutCommand(), _responseTimeout ); }
          catch ( Exception e ) { LogError( String.Format( "{0}.Logout: {1}", this, e.Message ) ); }
        }
        _client.Stop();
      }
      _loggedIn = false;
    }

    /// <summary>
    /// Sends a command and returns its response as the expected type. Errors are logged and
    /// thrown, as the local file system does.
    /// </summary>
    private T Execute<T>( Command command ) where T : Response
    {
      string str = String.Format( @"{0}.{1}( {2} )", this, command.Function, command.ArgumentsString );
      LogDebug( str );
      Response response;
      try
      {
        response = _client.ExecuteRemoteCommand( command, _responseTimeout );
      }
      catch ( Exception e )
      {
        LogError( String.Format( "{0}: {1}", str, e.Message ) );
        throw;
      }
      T result = response as T;
      if ( result == null || !response.IsOK() )
      {
        string error = String.Format( "{0}: {1}", str, response == null ? "no response" : "invalid response " + response.ToString() );
        LogError( error );
        throw new Exception( error );
      }
      return result;
    }

    #endregion

    #region Storing / loading

    /// <summary>
    /// Encode: &lt;tag&gt;&lt;RemoteFileSystem&gt;&lt;Hostname/&gt;&lt;Port/&gt;&lt;/RemoteFileSystem&gt;&lt;/tag&gt;.
    /// No credentials are stored.
    /// </summary>
    public override MyXmlNode Encode( MyXmlNode parentNode, string tag )
    {
      MyXmlNode returnNode = new MyXmlNode( tag );
      MyXmlNode node = new MyXmlNode( Tag );
      node.AddChild( new MyXmlNode( HostnameTag, _client.Hostname ) );
      node.AddChild( new MyXmlNode( PortTag, _client.Port.ToString() ) );
      returnNode.AddChild( node );
      parentNode.AddChild( returnNode );
      return returnNode;
    }

    /// <summary>
    /// Decode; null when the tag, the type element, the host or the port is missing.
    /// </summary>
    public static FileSystem DecodeRemoteFileSystem( MyXmlNode parentNode, string tag )
    {
      MyXmlNode node = parentNode.GetChild( tag );
      if ( node == null )
      { return null; }
      MyXmlNode typeNode = node.GetChild( Tag );
      if ( typeNode == null )
      { return null; }
      MyXmlNode hostnameNode = typeNode.GetChild( HostnameTag );
      MyXmlNode portNode = typeNode.GetChild( PortTag );
      int port;
      if ( hostnameNode == null || String.IsNullOrEmpty( hostnameNode.Value ) || portNode == null || !Int32.TryParse( portNode.Value, out port ) )
      { return null; }
      return new RemoteFileSystem( hostnameNode.Value, port );
    }

    #endregion

    #region Directories

    public override DirectoryInfo CreateDirectory( Path path, DirectorySecurity directorySecurity = null )
    {
      DirectoryInfo directoryInfo = Execute<FileSystemDirectoryInfoResponse>( new FileSystemCreateDirectoryCommand( path, directorySecurity ) ).DirectoryInfo;
      FileSystemsManager.DirectoryCreated( this, path );
      return directoryInfo;
    }

    public override void DeleteDirectory( Path path, bool recursive )
    {
      Execute<Response>( new FileSystemDeleteDirectoryCommand( path, recursive ) );
      FileSystemsManager.DirectoryDeleted( this, path );
    }

    public override bool DirectoryExists( Path path )
    {
      return Execute<FileSystemBoolResponse>( new FileSystemPathCommand( FileSystemMessage.DirectoryExistsFunction, path ) ).Value;
    }

    public override DirectoryInfo GetDirectoryInfo( Path path )
    {
      return Execute<FileSystemDirectoryInfoResponse>( new FileSystemPathCommand( FileSystemMessage.GetDirectoryInfoFunction, path ) ).DirectoryInfo;
    }

    public override DirectorySecurity GetDirectoryAccessControl( Path path, AccessControlSections includeSections = null )
    {
      return new DirectorySecurity( Execute<FileSystemSecurityResponse>( new FileSystemGetAccessControlCommand( FileSystemMessage.GetDirectoryAccessControlFunction, path, includeSections ) ).Sddl );
    }

    public override void SetDirectoryAccessControl( Path path, DirectorySecurity directorySecurity )
    {
      Execute<Response>( new FileSystemSetAccessControlCommand( FileSystemMessage.SetDirectoryAccessControlFunction, path, directorySecurity.Sddl ) );
    }

    private DateTime GetTime( string function, Path path )
    {
      return Execute<FileSystemGetTimeResponse>( new FileSystemGetTimeCommand( function, path ) ).DateTime;
    }

    private void SetTime( string function, Path path, DateTime dateTime )
    {
      Execute<Response>( new FileSystemSetTimeCommand( function, path, dateTime ) );
    }

    public override DateTime GetDirectoryCreationTime( Path path ) { return GetTime( "GetDirectoryCreationTime", path ); }
    public override void SetDirectoryCreationTime( Path path, DateTime dateTime ) { SetTime( "SetDirectoryCreationTime", path, dateTime ); }
    public override DateTime GetDirectoryCreationTimeUtc( Path path ) { return GetTime( "GetDirectoryCreationTimeUtc", path ); }
    public override void SetDirectoryCreationTimeUtc( Path path, DateTime dateTime ) { SetTime( "SetDirectoryCreationTimeUtc", path, dateTime ); }

    public override DateTime GetDirectoryLastAccessTime( Path path )
    {
      return Execute<FileSystemGetTimeResponse>( new FileSystemGetDirectoryLastAccessTimeCommand( path ) ).DateTime;
    }

    public override void SetDirectoryLastAccessTime( Path path, DateTime dateTime )
    {
      Execute<Response>( new FileSystemSetDirectoryLastAccessTimeCommand( path, dateTime ) );
    }

    public override DateTime GetDirectoryLastAccessTimeUtc( Path path )
    {
      return Execute<FileSystemGetTimeResponse>( new FileSystemGetDirectoryLastAccessTimeUtcCommand( path ) ).DateTime;
    }

    public override void SetDirectoryLastAccessTimeUtc( Path path, DateTime dateTime )
    {
      Execute<Response>( new FileSystemSetDirectoryLastAccessTimeUtcCommand( path, dateTime ) );
    }

    public override DateTime GetDirectoryLastWriteTime( Path path )
    {
      return Execute<FileSystemGetTimeResponse>( new FileSystemGetDirectoryLastWriteTimeCommand( path ) ).DateTime;
    }

    public override void SetDirectoryLastWriteTime( Path path, DateTime dateTime )
    {
      Execute<Response>( new FileSystemSetDirectoryLastWriteTimeCommand( path, dateTime ) );
    }

    public override DateTime GetDirectoryLastWriteTimeUtc( Path path )
    {
      return Execute<FileSystemGetTimeResponse>( new FileSystemGetDirectoryLastWriteTimeUtcCommand( path ) ).DateTime;
    }

    public override void SetDirectoryLastWriteTimeUtc( Path path, DateTime dateTime )
    {
      Execute<Response>( new FileSystemSetDirectoryLastWriteTimeUtcCommand( path, dateTime ) );
    }

    /// <summary>
    /// The current directory of the server process.
    /// </summary>
    public override Path GetCurrentDirectory()
    {
      return Execute<FileSystemGetCurrentDirectoryResponse>( new FileSystemGetCurrentDirectoryCommand() ).CurrentDirectory;
    }

    public override void SetCurrentDirectory( Path currentDirectory )
    {
      Execute<Response>( new FileSystemSetCurrentDirectoryCommand( currentDirectory ) );
    }

    public override Path[] GetDirectories( Path path, string searchPattern = null, SearchOption searchOption = null )
    {
      return Execute<FileSystemPathsResponse>( new FileSystemSearchCommand( FileSystemMessage.GetDirectoriesFunction, path, searchPattern, searchOption ) ).Paths;
    }

    public override Path GetDirectoryRoot( Path path )
    {
      return Execute<FileSystemPathResponse>( new FileSystemPathCommand( FileSystemMessage.GetDirectoryRootFunction, path ) ).Path;
    }

    #endregion

    #region Files

    public override Path[] GetFiles( Path path, string searchPattern = null, SearchOption searchOption = null )
    {
      return Execute<FileSystemPathsResponse>( new FileSystemSearchCommand( FileSystemMessage.GetFilesFunction, path, searchPattern, searchOption ) ).Paths;
    }

    public override Path[] GetFileSystemEntries( Path path, string searchPattern = null, SearchOption searchOption = null )
    {
      return Execute<FileSystemPathsResponse>( new FileSystemSearchCommand( FileSystemMessage.GetFileSystemEntriesFunction, path, searchPattern, searchOption ) ).Paths;
    }

    public override FileInfo GetFileInfo( Path path )
    {
      return Execute<FileSystemFileInfoResponse>( new FileSystemPathCommand( FileSystemMessage.GetFileInfoFunction, path ) ).FileInfo;
    }

    public override Path[] GetLogicalDrives()
    {
      return Execute<FileSystemPathsResponse>( new FileSystemGetLogicalDrivesCommand() ).Paths;
    }

    public override DirectoryInfo GetParentDirectory( Path path )
    {
      return Execute<FileSystemDirectoryInfoResponse>( new FileSystemPathCommand( FileSystemMessage.GetParentDirectoryFunction, path ) ).DirectoryInfo;
    }

    public override void MoveDirectory( Path sourceDirName, Path destDirName )
    {
      Execute<Response>( new FileSystemMoveCommand( FileSystemMessage.MoveDirectoryFunction, sourceDirName, destDirName ) );
      FileSystemsManager.DirectoryDeleted( this, sourceDirName );
      FileSystemsManager.DirectoryCreated( this, destDirName );
    }

    public override void CopyFile( Path sourceFileName, Path destFileName, bool overwrite )
    {
      Execute<Response>( new FileSystemCopyFileCommand( sourceFileName, destFileName, overwrite ) );
      FileSystemsManager.FileCreated( this, destFileName );
    }

    public override void MoveFile( Path sourceFileName, Path destFileName )
    {
      Execute<Response>( new FileSystemMoveCommand( FileSystemMessage.MoveFileFunction, sourceFileName, destFileName ) );
      FileSystemsManager.FileDeleted( this, sourceFileName );
      FileSystemsManager.FileCreated( this, destFileName );
    }

    public override void DeleteFile( Path path )
    {
      Execute<Response>( new FileSystemPathCommand( FileSystemMessage.DeleteFileFunction, path ) );
      FileSystemsManager.FileDeleted( this, path );
    }

    public override bool FileExists( Path path )
    {
      return Execute<FileSystemBoolResponse>( new FileSystemPathCommand( FileSystemMessage.FileExistsFunction, path ) ).Value;
    }

    public override FileSecurity GetFileAccessControl( Path path, AccessControlSections includeSections = null )
    {
      return new FileSecurity( Execute<FileSystemSecurityResponse>( new FileSystemGetAccessControlCommand( FileSystemMessage.GetFileAccessControlFunction, path, includeSections ) ).Sddl );
    }

    public override void SetFileAccessControl( Path path, FileSecurity fileSecurity )
    {
      Execute<Response>( new FileSystemSetAccessControlCommand( FileSystemMessage.SetFileAccessControlFunction, path, fileSecurity.Sddl ) );
    }

    public override FileAttributes GetFileAttributes( Path path )
    {
      return Execute<FileSystemAttributesResponse>( new FileSystemPathCommand( FileSystemMessage.GetFileAttributesFunction, path ) ).FileAttributes;
    }

    public override void SetFileAttributes( Path path, FileAttributes fileAttributes )
    {
      Execute<Response>( new FileSystemSetFileAttributesCommand( path, fileAttributes ) );
    }

    public override DateTime GetFileCreationTime( Path path ) { return GetTime( "GetFileCreationTime", path ); }
    public override void SetFileCreationTime( Path path, DateTime dateTime ) { SetTime( "SetFileCreationTime", path, dateTime ); }
    public override DateTime GetFileCreationTimeUtc( Path path ) { return GetTime( "GetFileCreationTimeUtc", path ); }
    public override void SetFileCreationTimeUtc( Path path, DateTime dateTime ) { SetTime( "SetFileCreationTimeUtc", path, dateTime ); }
    public override DateTime GetFileLastAccessTime( Path path ) { return GetTime( "GetFileLastAccessTime", path ); }
    public override void SetFileLastAccessTime( Path path, DateTime dateTime ) { SetTime( "SetFileLastAccessTime", path, dateTime ); }
    public override DateTime GetFileLastAccessTimeUtc( Path path ) { return GetTime( "GetFileLastAccessTimeUtc", path ); }
    public override void SetFileLastAccessTimeUtc( Path path, DateTime dateTime ) { SetTime( "SetFileLastAccessTimeUtc", path, dateTime ); }
    public override DateTime GetFileLastWriteTime( Path path ) { return GetTime( "GetFileLastWriteTime", path ); }
    public override void SetFileLastWriteTime( Path path, DateTime dateTime ) { SetTime( "SetFileLastWriteTime", path, dateTime ); }
    public override DateTime GetFileLastWriteTimeUtc( Path path ) { return GetTime( "GetFileLastWriteTimeUtc", path ); }
    public override void SetFileLastWriteTimeUtc( Path path, DateTime dateTime ) { SetTime( "SetFileLastWriteTimeUtc", path, dateTime ); }

    /// <summary>
    /// The file stays open on the server until CloseFile; the handle numbers it there.
    /// </summary>
    public override Handle CreateFile( Path path, int bufferSize = 1024, FileOptions fileOptions = null )
    {
      Handle handle = Execute<FileSystemHandleResponse>( new FileSystemCreateFileCommand( path, bufferSize, fileOptions ) ).Handle;
      FileSystemsManager.FileCreated( this, path );
      return handle;
    }

    public override Handle OpenFile( Path path, FileMode mode = null, FileAccess access = null )
    {
      Handle handle = Execute<FileSystemHandleResponse>( new FileSystemOpenFileCommand( path, mode, access ) ).Handle;
      if ( access != null && ( access.Value & System.IO.FileAccess.Write ) != 0 )
      {
        FileSystemsManager.FileCreated( this, path );
      }
      return handle;
    }

    public override Handle OpenTextFile( Path path )
    {
      return Execute<FileSystemHandleResponse>( new FileSystemPathCommand( FileSystemMessage.OpenTextFileFunction, path ) ).Handle;
    }

    public override void CloseFile( Handle handle )
    {
      Execute<Response>( new FileSystemHandleCommand( FileSystemMessage.CloseFileFunction, handle ) );
    }

    /// <summary>
    /// Null at the end of the file, as the local file system.
    /// </summary>
    public override BinaryData ReadFile( Handle handle, int count )
    {
      return Execute<FileSystemDataResponse>( new FileSystemReadFileCommand( handle, count ) ).Data;
    }

    public override void WriteFile( Handle handle, BinaryData data )
    {
      Execute<Response>( new FileSystemWriteFileCommand( handle, data ) );
    }

    public override string ReadTextFileLine( Handle handle )
    {
      return Execute<FileSystemTextResponse>( new FileSystemHandleCommand( FileSystemMessage.ReadTextFileLineFunction, handle ) ).Text;
    }

    public override string ReadTextFileToEnd( Handle handle )
    {
      return Execute<FileSystemTextResponse>( new FileSystemHandleCommand( FileSystemMessage.ReadTextFileToEndFunction, handle ) ).Text;
    }

    #endregion
  }
}
