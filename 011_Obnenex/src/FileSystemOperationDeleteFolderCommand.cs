/*
 * Requests the deletion of a folder on one file system, with a Recursive flag passed unchanged to
 * FileSystemOperation.DeleteFolder. Encode and the static decoder share the three tags. The
 * decoder returns null unless all three children are present and the flag parses as a boolean.
 * Execute returns a response for success, for a missing FileSystemOperation or for a caught
 * exception.
 */
using System;

namespace Obnenex
{
  public class FileSystemOperationDeleteFolderCommand : FileSystemOperationCommand
  {
    public const string FileSystemTag = "FileSystem";
    public const string FolderPathTag = "FolderPath";
    public const string RecursiveTag = "Recursive";

    private FileSystem _fileSystem;
    private FileSystem.Path _folderPath;
    private bool _recursive;

    public FileSystemOperationDeleteFolderCommand(FileSystem fileSystem, FileSystem.Path folderPath, bool recursive) : base("DeleteFolder")
    {
      _fileSystem = fileSystem;
      _folderPath = folderPath;
      _recursive = recursive;
    }

    public FileSystem FileSystem { get { return _fileSystem; } }
    public FileSystem.Path FolderPath { get { return _folderPath; } }
    public bool Recursive { get { return _recursive; } }

    public override MyXmlNode Encode(Log log = null)
    {
      MyXmlNode commandNode = base.Encode(log);

      _fileSystem.Encode(commandNode, FileSystemTag);
      _folderPath.Encode(commandNode, FolderPathTag);
      // The flag is written as "True" or "False". bool.TryParse in the decoder accepts these in
      // any case but rejects other spellings such as "1", and then decoding returns null.
      commandNode.AddChild(new MyXmlNode(RecursiveTag, _recursive.ToString()));
      return commandNode;
    }

    public static Command DecodeFileSystemOperationDeleteFolderCommand(MyXmlNode commandNode)
    {
      FileSystem fileSystem = Obnenex.FileSystem.DecodeFileSystem(commandNode, FileSystemTag);
      if (fileSystem == null)
      {
        return null;
      }

      FileSystem.Path folderPath = Obnenex.FileSystem.Path.DecodePath(commandNode, FolderPathTag);
      if (folderPath == null)
      {
        return null;
      }

      MyXmlNode recursiveNode = commandNode.GetChild(RecursiveTag);
      if (recursiveNode == null)
      {
        return null;
      }

      bool recursive;
      if (!bool.TryParse(recursiveNode.Value, out recursive))
      {
        return null;
      }

      return new FileSystemOperationDeleteFolderCommand(fileSystem, folderPath, recursive);
    }

    public override Response Execute(Log log = null)
    {
      if (!HasFileSystemOperation())
      {
        return new FileSystemOperationResponse(Function, Status.Defective, "FileSystemOperation not available");
      }

      // Exceptions from the delete are caught here and returned as an exception response carrying
      // the Function name, so Execute does not throw from this call.
      try
      {
        FileSystemOperation.DeleteFolder(_fileSystem, _folderPath, _recursive);
        return new FileSystemOperationResponse(Function, Status.Ok, null);
      }
      catch (Exception e)
      {
        return new FileSystemOperationExceptionResponse(Function, e);
      }
    }
  }
}
