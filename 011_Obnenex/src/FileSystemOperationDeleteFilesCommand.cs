/*
 * Deletes a list of files on one file system through FileSystemOperation.DeleteFiles, and can be
 * encoded to and decoded from a node tree. The paths are grouped under a FilePaths child, with one
 * Path child for each path. The decoder rebuilds one path for each Path child it finds. Execute
 * reports success, a missing FileSystemOperation or any exception as a response.
 */
using System;
using System.Collections.Generic;

namespace Obnenex
{
  public class FileSystemOperationDeleteFilesCommand : FileSystemOperationCommand
  {
    public const string FileSystemTag = "FileSystem";
    public const string FilePathsTag = "FilePaths";
    public const string FilePathTag = "Path";

    private FileSystem _fileSystem;
    private List<FileSystem.Path> _filePaths;

    /// <summary>
    /// The list is kept by reference. Later changes to it, made by the caller or through the
    /// FilePaths property, change what Encode writes and what Execute deletes.
    /// </summary>
    public FileSystemOperationDeleteFilesCommand(FileSystem fileSystem, List<FileSystem.Path> filePaths) : base("DeleteFiles")
    {
      _fileSystem = fileSystem;
      _filePaths = filePaths;
    }

    public FileSystem FileSystem { get { return _fileSystem; } }
    public List<FileSystem.Path> FilePaths { get { return _filePaths; } }

    public override MyXmlNode Encode(Log log = null)
    {
      MyXmlNode commandNode = base.Encode(log);

      _fileSystem.Encode(commandNode, FileSystemTag);
      // The group node is created with no value and filled before it is attached. An empty list
      // still writes the FilePaths node, so the decoder finds it.
      MyXmlNode filePathsNode = new MyXmlNode(FilePathsTag, (string)null);
      foreach (FileSystem.Path filePath in _filePaths)
      {
        filePath.Encode(filePathsNode, FilePathTag);
      }
      commandNode.AddChild(filePathsNode);

      return commandNode;
    }

    public static Command DecodeFileSystemOperationDeleteFilesCommand(MyXmlNode commandNode)
    {
      FileSystem fileSystem = Obnenex.FileSystem.DecodeFileSystem(commandNode, FileSystemTag);
      if (fileSystem == null)
      {
        return null;
      }

      MyXmlNode filePathsNode = commandNode.GetChild(FilePathsTag);
      if (filePathsNode == null)
      {
        return null;
      }

      List<FileSystem.Path> filePaths = new List<FileSystem.Path>();
      List<MyXmlNode> childNodes = filePathsNode.GetChildren(FilePathTag);
      foreach (MyXmlNode childNode in childNodes)
      {
        // Each path is built directly from the child's Value rather than through DecodePath.
        filePaths.Add(new FileSystem.Path(childNode.Value));
      }

      return new FileSystemOperationDeleteFilesCommand(fileSystem, filePaths);
    }

    public override Response Execute(Log log = null)
    {
      if (!HasFileSystemOperation())
      {
        return new FileSystemOperationResponse(Function, Status.Defective, "FileSystemOperation not available");
      }

      try
      {
        FileSystemOperation.DeleteFiles(_fileSystem, _filePaths);
        return new FileSystemOperationResponse(Function, Status.Ok, null);
      }
      catch (Exception e)
      {
        return new FileSystemOperationExceptionResponse(Function, e);
      }
    }
  }
}
