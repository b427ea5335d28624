/*
 * Moves a folder from a source file system into a parent folder on a destination file system, with
 * an overwrite flag, through FileSystemOperation.MoveFolder. Its fields and tags match those of
 * the copy-folder command. Encode writes five tagged children onto the base node. The static
 * decoder reads them in order and returns null at the first one that is missing or cannot be
 * parsed. Execute wraps the outcome in a response.
 */
using System;

namespace Obnenex
{
  public class FileSystemOperationMoveFolderCommand : FileSystemOperationCommand
  {
    /// <summary>
    /// These names are shared by Encode and the decoder. A node written with different child names
    /// decodes to null.
    /// </summary>
    public const string FromFileSystemTag = "FromFileSystem";
    public const string FromFolderPathTag = "FromFolderPath";
    public const string ToFileSystemTag = "ToFileSystem";
    public const string ToParentFolderPathTag = "ToParentFolderPath";
    public const string OverwriteTag = "Overwrite";

    private FileSystem _fromFileSystem;
    private FileSystem.Path _fromFolderPath;
    private FileSystem _toFileSystem;
    private FileSystem.Path _toParentFolderPath;
    private bool _overwrite;

    public FileSystemOperationMoveFolderCommand(FileSystem fromFileSystem, FileSystem.Path fromFolderPath, FileSystem toFileSystem, FileSystem.Path toParentFolderPath, bool overwrite) : base("MoveFolder")
    {
      _fromFileSystem = fromFileSystem;
      _fromFolderPath = fromFolderPath;
      _toFileSystem = toFileSystem;
      _toParentFolderPath = toParentFolderPath;
      _overwrite = overwrite;
    }

    public FileSystem FromFileSystem { get { return _fromFileSystem; } }
    public FileSystem.Path FromFolderPath { get { return _fromFolderPath; } }
    public FileSystem ToFileSystem { get { return _toFileSystem; } }
    public FileSystem.Path ToParentFolderPath { get { return _toParentFolderPath; } }
    public bool Overwrite { get { return _overwrite; } }

    public override MyXmlNode Encode(Log log = null)
    {
      MyXmlNode commandNode = base.Encode(log);

      _fromFileSystem.Encode(commandNode, FromFileSystemTag);
      _fromFolderPath.Encode(commandNode, FromFolderPathTag);
      _toFileSystem.Encode(commandNode, ToFileSystemTag);
      _toParentFolderPath.Encode(commandNode, ToParentFolderPathTag);
      // The flag is stored as "True" or "False", which bool.TryParse reads back in the decoder.
      commandNode.AddChild(new MyXmlNode(OverwriteTag, _overwrite.ToString()));

      return commandNode;
    }

    public static Command DecodeFileSystemOperationMoveFolderCommand(MyXmlNode commandNode)
    {
      // No default is filled in for an absent part. A node missing only Overwrite passes the four
      // earlier checks and still returns null.
      FileSystem fromFileSystem = FileSystem.DecodeFileSystem(commandNode, FromFileSystemTag);
      if (fromFileSystem == null)
      {
        return null;
      }

      FileSystem.Path fromFolderPath = FileSystem.Path.DecodePath(commandNode, FromFolderPathTag);
      if (fromFolderPath == null)
      {
        return null;
      }

      FileSystem toFileSystem = FileSystem.DecodeFileSystem(commandNode, ToFileSystemTag);
      if (toFileSystem == null)
      {
        return null;
      }

      FileSystem.Path toParentFolderPath = FileSystem.Path.DecodePath(commandNode, ToParentFolderPathTag);
      if (toParentFolderPath == null)
      {
        return null;
      }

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

      return new FileSystemOperationMoveFolderCommand(fromFileSystem, fromFolderPath, toFileSystem, toParentFolderPath, overwrite);
    }

    public override Response Execute(Log log = null)
    {
      // Without an available FileSystemOperation, the move is not attempted and a Defective
      // response with a fixed message is returned instead.
      if (!HasFileSystemOperation())
      {
        return new FileSystemOperationResponse(Function, Status.Defective, "FileSystemOperation not available");
      }

      // Any exception the move throws becomes an exception response tagged with Function.
      try
      {
        FileSystemOperation.MoveFolder(_fromFileSystem, _fromFolderPath, _toFileSystem, _toParentFolderPath, _overwrite);
        return new FileSystemOperationResponse(Function, Status.Ok, null);
      }
      catch (Exception e)
      {
        return new FileSystemOperationExceptionResponse(Function, e);
      }
    }
  }
}
