/*
 * Moves one file into a destination folder, rather than to a full file path. The target is given
 * as a file system and a folder path, together with an overwrite flag for
 * FileSystemOperation.MoveFileToFolder. Encode writes the five values as tagged children of the
 * base node. The static decoder returns a new command only when all five are present and the flag
 * parses; otherwise it returns null. Execute runs the move when a FileSystemOperation is available
 * and reports the result or any exception as a response.
 */
using System;

namespace Obnenex
{
  public class FileSystemOperationMoveFileToFolderCommand : FileSystemOperationCommand
  {
    public const string FromFileSystemTag = "FromFileSystem";
    public const string FromFilePathTag = "FromFilePath";
    public const string ToFileSystemTag = "ToFileSystem";
    public const string ToFolderPathTag = "ToFolderPath";
    public const string OverwriteTag = "Overwrite";

    private FileSystem _fromFileSystem;
    private FileSystem.Path _fromFilePath;
    private FileSystem _toFileSystem;
    private FileSystem.Path _toFolderPath;
    private bool _overwrite;

    /// <summary>
    /// The references are stored without validation. Encode later calls Encode on each path and
    /// file system, so none of them may be null when the command is encoded.
    /// </summary>
    public FileSystemOperationMoveFileToFolderCommand(FileSystem fromFileSystem, FileSystem.Path fromFilePath, FileSystem toFileSystem, FileSystem.Path toFolderPath, bool overwrite) : base("MoveFileToFolder")
    {
      _fromFileSystem = fromFileSystem;
      _fromFilePath = fromFilePath;
      _toFileSystem = toFileSystem;
      _toFolderPath = toFolderPath;
      _overwrite = overwrite;
    }

    public FileSystem FromFileSystem { get { return _fromFileSystem; } }
    public FileSystem.Path FromFilePath { get { return _fromFilePath; } }
    public FileSystem ToFileSystem { get { return _toFileSystem; } }
    public FileSystem.Path ToFolderPath { get { return _toFolderPath; } }
    public bool Overwrite { get { return _overwrite; } }

    public override MyXmlNode Encode(Log log = null)
    {
      MyXmlNode commandNode = base.Encode(log);

      _fromFileSystem.Encode(commandNode, FromFileSystemTag);
      _fromFilePath.Encode(commandNode, FromFilePathTag);
      _toFileSystem.Encode(commandNode, ToFileSystemTag);
      _toFolderPath.Encode(commandNode, ToFolderPathTag);
      // bool.ToString produces "True" or "False". The decoder only needs to handle that form,
      // although TryParse also accepts other casings.
      commandNode.AddChild(new MyXmlNode(OverwriteTag, _overwrite.ToString()));

      return commandNode;
    }

    public static Command DecodeFileSystemOperationMoveFileToFolderCommand(MyXmlNode commandNode)
    {
      FileSystem fromFileSystem = FileSystem.DecodeFileSystem(commandNode, FromFileSystemTag);
      if (fromFileSystem == null)
      {
        return null;
      }

      FileSystem.Path fromFilePath = FileSystem.Path.DecodePath(commandNode, FromFilePathTag);
      if (fromFilePath == null)
      {
        return null;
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

      // A missing Overwrite child, or a value that TryParse rejects such as "yes", makes the whole
      // decode fail rather than defaulting to false.
      MyXmlNode overwriteNode = commandNode.GetChild(OverwriteTag);
      if (overwriteNode == null)
      {
        return null;
      }

      bool overwrite;
      if (!bool.TryParse(overwriteNode.Value, out overwrite))
      {
        return null;
      }

      return new FileSystemOperationMoveFileToFolderCommand(fromFileSystem, fromFilePath, toFileSystem, toFolderPath, overwrite);
    }

    public override Response Execute(Log log = null)
    {
      if (!HasFileSystemOperation())
      {
        return new FileSystemOperationResponse(Function, Status.Defective, "FileSystemOperation not available");
      }

      // Exceptions are caught and returned as an exception response, so callers inspect the
      // response instead of catching.
      try
      {
        FileSystemOperation.MoveFileToFolder(_fromFileSystem, _fromFilePath, _toFileSystem, _toFolderPath, _overwrite);
        return new FileSystemOperationResponse(Function, Status.Ok, null);
      }
      catch (Exception e)
      {
        return new FileSystemOperationExceptionResponse(Function, e);
      }
    }
  }
}
