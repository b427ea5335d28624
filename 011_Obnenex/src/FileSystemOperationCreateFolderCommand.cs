/*
 * Carries a request to create one folder on a given file system. A flag is passed on to
 * FileSystemOperation.CreateFolder, telling it whether every missing item along the path should be
 * created. Encode and the static decoder write and read the same three tagged children. Execute
 * runs the creation and reports success, a missing FileSystemOperation or a caught exception as a
 * response.
 */
using System;

namespace Obnenex
{
  public class FileSystemOperationCreateFolderCommand : FileSystemOperationCommand
  {
    public const string FileSystemTag = "FileSystem";
    public const string FolderPathTag = "FolderPath";
    public const string AllPathItemsTag = "AllPathItems";

    private FileSystem _fileSystem;
    private FileSystem.Path _folderPath;
    private bool _allPathItems;

    public FileSystemOperationCreateFolderCommand(FileSystem fileSystem, FileSystem.Path folderPath, bool allPathItems) : base("CreateFolder")
    {
      _fileSystem = fileSystem;
      _folderPath = folderPath;
      _allPathItems = allPathItems;
    }

    public FileSystem FileSystem { get { return _fileSystem; } }
    public FileSystem.Path FolderPath { get { return _folderPath; } }
    public bool AllPathItems { get { return _allPathItems; } }

    public override MyXmlNode Encode(Log log = null)
    {
      MyXmlNode commandNode = base.Encode(log);

      _fileSystem.Encode(commandNode, FileSystemTag);
      _folderPath.Encode(commandNode, FolderPathTag);
      // The flag is stored as "True" or "False" so that the decoder's bool.TryParse reads it back
      // unchanged.
      commandNode.AddChild(new MyXmlNode(AllPathItemsTag, _allPathItems.ToString()));

      return commandNode;
    }

    public static Command DecodeFileSystemOperationCreateFolderCommand(MyXmlNode commandNode)
    {
      // Returns null when the file system, path or flag child is absent, or when the flag is text
      // that bool.TryParse does not accept.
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

      MyXmlNode allPathItemsNode = commandNode.GetChild(AllPathItemsTag);
      if (allPathItemsNode == null)
      {
        return null;
      }

      bool allPathItems;
      if (!bool.TryParse(allPathItemsNode.Value, out allPathItems))
      {
        return null;
      }

      return new FileSystemOperationCreateFolderCommand(fileSystem, folderPath, allPathItems);
    }

    public override Response Execute(Log log = null)
    {
      if (!HasFileSystemOperation())
      {
        return new FileSystemOperationResponse(Function, Status.Defective, "FileSystemOperation not available");
      }

      // Any exception thrown while creating the folder is wrapped in an exception response, so
      // callers read the failure from the response instead of catching it.
      try
      {
        FileSystemOperation.CreateFolder(_fileSystem, _folderPath, _allPathItems);
        return new FileSystemOperationResponse(Function, Status.Ok, null);
      }
      catch (Exception e)
      {
        return new FileSystemOperationExceptionResponse(Function, e);
      }
    }
  }
}
