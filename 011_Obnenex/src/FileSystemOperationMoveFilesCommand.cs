/*
 * Moves several files from one source file system into a single folder on a destination file
 * system. The list, the target folder and the overwrite flag are passed to
 * FileSystemOperation.MoveFiles. Encode writes the source file system, then a FromPaths group
 * holding one Path child per source path, then the destination file system and folder, then the
 * flag. The static decoder reads these back and returns null when a required part is missing or
 * the flag does not parse. Execute reports success, a missing FileSystemOperation or any caught
 * exception as a response.
 */
using System;
using System.Collections.Generic;

namespace Obnenex
{
  public class FileSystemOperationMoveFilesCommand : FileSystemOperationCommand
  {
    public const string FromFileSystemTag = "FromFileSystem";
    public const string FromPathsTag = "FromPaths";
    public const string FromPathTag = "Path";
    public const string ToFileSystemTag = "ToFileSystem";
    public const string ToFolderPathTag = "ToFolderPath";
    public const string OverwriteTag = "Overwrite";

    private FileSystem _fromFileSystem;
    private List<FileSystem.Path> _fromPaths;
    private FileSystem _toFileSystem;
    private FileSystem.Path _toFolderPath;
    private bool _overwrite;

    /// <summary>
    /// The source list is held by reference and exposed unchanged through FromPaths. Changes made
    /// to it after construction alter what is encoded and what is moved.
    /// </summary>
    public FileSystemOperationMoveFilesCommand(FileSystem fromFileSystem, List<FileSystem.Path> fromPaths, FileSystem toFileSystem, FileSystem.Path toFolderPath, bool overwrite) : base("MoveFiles")
    {
      _fromFileSystem = fromFileSystem;
      _fromPaths = fromPaths;
      _toFileSystem = toFileSystem;
      _toFolderPath = toFolderPath;
      _overwrite = overwrite;
    }

    public FileSystem FromFileSystem { get { return _fromFileSystem; } }
    public List<FileSystem.Path> FromPaths { get { return _fromPaths; } }
    public FileSystem ToFileSystem { get { return _toFileSystem; } }
    public FileSystem.Path ToFolderPath { get { return _toFolderPath; } }
    public bool Overwrite { get { return _overwrite; } }

    public override MyXmlNode Encode(Log log = null)
    {
      MyXmlNode commandNode = base.Encode(log);

      _fromFileSystem.Encode(commandNode, FromFileSystemTag);
      // The group node has no value of its own. Each path is encoded into it before it is
      // attached, and an empty list still produces the group, so the decoder finds it.
      MyXmlNode fromPathsNode = new MyXmlNode(FromPathsTag, (string)null);
      foreach (FileSystem.Path fromPath in _fromPaths)
      {
        fromPath.Encode(fromPathsNode, FromPathTag);
      }
      commandNode.AddChild(fromPathsNode);
      _toFileSystem.Encode(commandNode, ToFileSystemTag);
      _toFolderPath.Encode(commandNode, ToFolderPathTag);
      commandNode.AddChild(new MyXmlNode(OverwriteTag, _overwrite.ToString()));

      return commandNode;
    }

    public static Command DecodeFileSystemOperationMoveFilesCommand(MyXmlNode commandNode)
    {
      FileSystem fromFileSystem = FileSystem.DecodeFileSystem(commandNode, FromFileSystemTag);
      if (fromFileSystem == null)
      {
        return null;
      }

      MyXmlNode fromPathsNode = commandNode.GetChild(FromPathsTag);
      if (fromPathsNode == null)
      {
        return null;
      }

      List<FileSystem.Path> fromPaths = new List<FileSystem.Path>();
      List<MyXmlNode> childNodes = fromPathsNode.GetChildren(FromPathTag);
      foreach (MyXmlNode childNode in childNodes)
      {
        // Paths are built directly from each child's Value rather than through DecodePath, one for
        // each Path child in the group.
        fromPaths.Add(new FileSystem.Path(childNode.Value));
      }

      FileSystem toFileSystem = FileSystem.DecodeFileSystem(commandNode, ToFileSystemTag);
      if (toFileSystem == null)
      {
        return null;
      }

      FileSystem.Path toFolderPath = FileSystem.Path.DecodePath(commandNode, ToFolderPathTag);
      if (toFolderPath == null)
      {
        return null;
      }

      MyXmlNode overwriteNode = commandNode.GetChild(OverwriteTag);
      if (overwriteNode == null)
      {
        return null;
      }

      bool overwrite;
      // Only text that bool.TryParse accepts, such as "True" or "false", is taken. Anything else
      // makes the decode return null.
      if (!bool.TryParse(overwriteNode.Value, out overwrite))
      {
        return null;
      }

      return new FileSystemOperationMoveFilesCommand(fromFileSystem, fromPaths, toFileSystem, toFolderPath, overwrite);
    }

    public override Response Execute(Log log = null)
    {
      if (!HasFileSystemOperation())
      {
        return new FileSystemOperationResponse(Function, Status.Defective, "FileSystemOperation not available");
      }

      try
      {
        FileSystemOperation.MoveFiles(_fromFileSystem, _fromPaths, _toFileSystem, _toFolderPath, _overwrite);
        return new FileSystemOperationResponse(Function, Status.Ok, null);
      }
      catch (Exception e)
      {
        return new FileSystemOperationExceptionResponse(Function, e);
      }
    }
  }
}
