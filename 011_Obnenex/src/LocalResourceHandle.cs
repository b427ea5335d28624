using System;

namespace Obnenex
{
  /// <summary>
  /// Handle of a file opened on the local file system: it holds the resource (FileStreamResource
  /// or StreamReaderResource) that the file operations use. Its number is the one under which a
  /// server registered the resource (RcServer.RegisterResource), 0 while unregistered.
  /// </summary>
  public class LocalResourceHandle : FileSystem.Handle
  {
    private Resource _resource;

    public LocalResourceHandle( Resource resource, int value = 0 ) : base( value )
    {
      _resource = resource;
    }

    public Resource Resource
    {
      get { return _resource; }
    }

    public override string ToString()
    {
      return String.Format( "LocalResourceHandle( {0}, {1} )", Value, _resource );
    }
  }
}
