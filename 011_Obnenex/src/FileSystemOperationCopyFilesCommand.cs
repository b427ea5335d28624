/*
 * Copies a list of files from one file system into a folder on another, built either directly or
 * from an XML command node. Encode writes children in this order: the source file system, a
 * FromPaths element holding one Path child per file, the target file system, the target folder and
 * the Overwrite flag. The decoder reads the same parts back and gives null if any required part is
 * missing or unparsable. Execute works only after ExecuteOperation has supplied a
 * FileSystemOperation, then delegates to its CopyFiles and turns any exception into an exception
 * response.
 */
using System;
using System.Collections.Generic;

namespace Obnenex
{
    /// <summary>
    /// Command to copy multiple files from a file system to a folder on a file system.
    /// </summary>
    public class FileSystemOperationCopyFilesCommand : FileSystemOperationCommand
    {
        public const string FromFileSystemTag = "FromFileSystem"; // File system of the files to copy
        public const string FromPathsTag = "FromPaths"; // Path list of the files to copy
        /// <summary>
        /// Names each child inside the FromPaths element, not a top-level child of the command
        /// node.
        /// </summary>
        public const string FromPathTag = "Path";
        public const string ToFileSystemTag = "ToFileSystem"; // File system of the folder
        public const string ToFolderPathTag = "ToFolderPath"; // Path of the folder
        public const string OverwriteTag = "Overwrite"; // Overwrite existing file

        private FileSystem _fromFileSystem;
        /// <summary>
        /// The caller's list is stored by reference, so adding to or removing from it after
        /// construction changes what Encode writes and what Execute copies.
        /// </summary>
        private List<FileSystem.Path> _fromPaths;
        private FileSystem _toFileSystem;
        private FileSystem.Path _toFolderPath;
        private bool _overwrite;

        public FileSystemOperationCopyFilesCommand(FileSystem fromFileSystem, List<FileSystem.Path> fromPaths, FileSystem toFileSystem, FileSystem.Path toFolderPath, bool overwrite)
            : base(FileSystemOperationMessage.CopyFilesFunction)
        {
            _fromFileSystem = fromFileSystem;
            _fromPaths = fromPaths;

            _toFileSystem = toFileSystem;
            _toFolderPath = toFolderPath;

            _overwrite = overwrite;
        }

        public FileSystem FromFileSystem
        {
            get { return _fromFileSystem; }
        }

        public List<FileSystem.Path> FromPaths
        {
            get { return _fromPaths; }
        }

        public FileSystem ToFileSystem
        {
            get { return _toFileSystem; }
        }

        public FileSystem.Path ToFolderPath
        {
            get { return _toFolderPath; }
        }

        public bool Overwrite
        {
            get { return _overwrite; }
        }

        /// <summary>
        /// Encode command to Xml.
        /// </summary>
        /// <param name="log">Optional log for logging.</param>
        /// <returns>Xml Node holding the encoded command.</returns>
        public override MyXmlNode Encode(Log log = null)
        {
            MyXmlNode commandNode = base.Encode(log);

            // From
            _fromFileSystem.Encode(commandNode, FromFileSystemTag);

            // The container node is created with a null value and filled before being attached; an
            // empty path list still yields an empty FromPaths element, which the decoder accepts.
            MyXmlNode pathsNode = new MyXmlNode(FromPathsTag, null);
            foreach (FileSystem.Path path in _fromPaths)
            {
                // Each path is written as a child of pathsNode rather than of commandNode, which
                // keeps the file paths apart from the single ToFolderPath.
                path.Encode(pathsNode, FromPathTag);
            }
            commandNode.AddChild(pathsNode);

            // To
            _toFileSystem.Encode(commandNode, ToFileSystemTag);
            _toFolderPath.Encode(commandNode, ToFolderPathTag);

            // Overwrite
            commandNode.AddChild(new MyXmlNode(OverwriteTag, _overwrite.ToString()));

            return commandNode;
        }

        /// <summary>
        /// Decode command from Xml.
        /// </summary>
        /// <param name="commandNode">Xml Node holding the command.</param>
        /// <returns>Decoded Command or null.</returns>
        public static Command DecodeFileSystemOperationCopyFilesCommand(MyXmlNode commandNode)
        {
            FileSystem fromFileSystem = Obnenex.FileSystem.DecodeFileSystem(commandNode, FromFileSystemTag);
            if (fromFileSystem == null)
            {
                return null;
            }

            // From paths
            MyXmlNode pathsNode = commandNode.GetChild(FromPathsTag);
            // A missing FromPaths element rejects the whole command, whereas a present but empty
            // one decodes to an empty list.
            if (pathsNode == null)
            {
                return null;
            }

            List<FileSystem.Path> fromPaths = new List<FileSystem.Path>();

            List<MyXmlNode> pathNodes = pathsNode.GetChildren(FromPathTag);
            foreach (MyXmlNode pathNode in pathNodes)
            {
                // Paths are built straight from the node text instead of through DecodePath, so no
                // entry here is null-checked or rejected.
                fromPaths.Add(new FileSystem.Path(pathNode.Value));
            }

            FileSystem toFileSystem = Obnenex.FileSystem.DecodeFileSystem(commandNode, ToFileSystemTag);
            if (toFileSystem == null)
            {
                return null;
            }
            FileSystem.Path toFolderPath = Obnenex.FileSystem.Path.DecodePath(commandNode, ToFolderPathTag);
            if (toFolderPath == null)
            {
                return null;
            }

            // Overwrite
            MyXmlNode overwriteNode = commandNode.GetChild(OverwriteTag);
            if (overwriteNode == null)
            {
                return null;
            }
            bool overwrite;
            // Boolean.TryParse accepts "True" or "False" in any letter case, which matches what
            // bool.ToString writes in Encode; any other text, such as "yes", makes decoding return
            // null.
            if (!Boolean.TryParse(overwriteNode.Value, out overwrite))
            {
                return null;
            }

            return new FileSystemOperationCopyFilesCommand(fromFileSystem, fromPaths, toFileSystem, toFolderPath, overwrite);
        }

        /// <summary>
        /// Execute the copy files command.
        /// </summary>
        /// <param name="log">Optional log for logging.</param>
        /// <returns>Response on execution of command (should not be null).</returns>
        public override Response Execute(Log log = null)
        {
            // Without a prior ExecuteOperation call there is no operation to copy with, so the
            // command reports NotAvailable instead of throwing.
            if (!HasFileSystemOperation())
            {
                return new FileSystemOperationResponse(Function, (int)ErrorCode.NotAvailable, "FileSystemOperation not available");
            }

            try
            {
                // Any exception from the copy is caught below, so Execute answers with a response
                // instead of throwing.
                FileSystemOperation.CopyFiles(_fromFileSystem, _fromPaths, _toFileSystem, _toFolderPath, _overwrite);
                // Success carries ErrorCode.OK and no error message.
                return new FileSystemOperationResponse(Function, (int)ErrorCode.OK, null);
            }
            catch (Exception exception)
            {
                return new FileSystemOperationExceptionResponse(Function, exception);
            }
        }
    }
}
