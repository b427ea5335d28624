/*
 * Encodes, decodes and runs a request to delete one file, identified by a file system and a path.
 * Encode adds both values under their tags to the base node. The static decoder rebuilds the
 * command only when both values decode. Execute calls FileSystemOperation.DeleteFile and turns
 * success, a missing FileSystemOperation or any exception into a response.
 */
using System;

namespace Obnenex
{
  public class FileSystemOperationDeleteFileCommand : FileSystemOperationCommand
  {
    public const string FileSystemTag = "FileSystem";
    public const string FilePathTag = "FilePath";

    private FileSystem _fileSystem;
    private FileSystem.Path _filePath;

    public FileSystemOperationDeleteFileCommand(FileSystem fileSystem, FileSystem.Path filePath) : base("DeleteFile")
    {
      _fileSystem = fileSystem;
      _filePath = filePath;
    }

    public FileSystem FileSystem { get { return _fileSystem; } }
    public FileSystem.Path FilePath { get { return _filePath; } }

    public override MyXmlNode Encode(Log log = null)
    {
      MyXmlNode commandNode = base.Encode(log);

      _fileSystem.Encode(commandNode, FileSystemTag);
      _filePath.Encode(commandNode, FilePathTag);

      return commandNode;
    }

    public static Command DecodeFileSystemOperationDeleteFileCommand(MyXmlNode commandNode)
    {
      // A missing file system or path returns null rather than a partial command.
      FileSystem fileSystem = Obnenex.FileSystem.DecodeFileSystem(commandNode, FileSystemTag);
      if (fileSystem == null)
      {
        return null;
      }

      FileSystem.Path filePath = Obnenex.FileSystem.Path.DecodePath(commandNode, FilePathTag);
      if (filePath == null)
      {
        return null;
      }

      return new FileSystemOperationDeleteFileCommand(fileSystem, filePath);
    }

    public override Response Execute(Log log = null)
    {
      // The delete is attempted only when a FileSystemOperation is available; otherwise a
      // Defective response is returned.
      if (!HasFileSystemOperation())
      {
        return new FileSystemOperationResponse(Function, Status.Defective, "FileSystemOperation not available");
      }

      try
      {
        FileSystemOperation.DeleteFile(_fileSystem, _filePath);
        return new FileSystemOperationResponse(Function, Status.Ok, null);
      }
      catch (Exception e)
      {
        return new FileSystemOperationExceptionResponse(Function, e);
      }
    }
  }
}
