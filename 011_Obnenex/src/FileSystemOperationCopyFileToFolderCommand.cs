using System;

namespace Obnenex
{
    /// <summary>
    /// Command to copy a file from a file system to a folder on a file system.
    /// </summary>
    public class FileSystemOperationCopyFileToFolderCommand : FileSystemOperationCommand
    {
        /// <summary>
        /// Same layout as CopyFile except that the target is tagged as a folder path, ToFolderPath.
        /// </summary>
        public const string FromFileSystemTag = "FromFileSystem"; // File system of the file to copy
        public const string FromFilePathTag = "FromFilePath"; // Path of the file to copy
        public const string ToFileSystemTag = "ToFileSystem"; // File system of the folder
        public const string ToFolderPathTag = "ToFolderPath"; // Path of the folder
        public const string OverwriteTag = "Overwrite"; // Overwrite existing file

        private FileSystem _fromFileSystem;
        private FileSystem.Path _fromFilePath;
        private FileSystem _toFileSystem;
        private FileSystem.Path _toFolderPath;
        private bool _overwrite;

        public FileSystemOperationCopyFileToFolderCommand(FileSystem fromFileSystem, FileSystem.Path fromFilePath, FileSystem toFileSystem, FileSystem.Path toFolderPath, bool overwrite)
            : base(FileSystemOperationMessage.CopyFileToFolderFunction)
        {
            _fromFileSystem = fromFileSystem;
            _fromFilePath = fromFilePath;

            _toFileSystem = toFileSystem;
            _toFolderPath = toFolderPath;

            _overwrite = overwrite;
        }

        public FileSystem FromFileSystem
        {
            get { return _fromFileSystem; }
        }

        public FileSystem.Path FromFilePath
        {
            get { return _fromFilePath; }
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
            // From file system, from path, to file system, folder path and overwrite are written
            // in that order; decoding finds them by tag.
            MyXmlNode commandNode = base.Encode(log);

            // From
            _fromFileSystem.Encode(commandNode, FromFileSystemTag);
            _fromFilePath.Encode(commandNode, FromFilePathTag);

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
        public static Command DecodeFileSystemOperationCopyFileToFolderCommand(MyXmlNode commandNode)
        {
            // Each required child that is missing or undecodable makes the decoder return null at
            // once.
            FileSystem fromFileSystem = Obnenex.FileSystem.DecodeFileSystem(commandNode, FromFileSystemTag);
            if (fromFileSystem == null)
            {
                return null;
            }
            FileSystem.Path fromFilePath = Obnenex.FileSystem.Path.DecodePath(commandNode, FromFilePathTag);
            if (fromFilePath == null)
            {
                return null;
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
            // Only a value Boolean.TryParse accepts is allowed, in any case; anything else rejects
            // the whole command.
            if (!Boolean.TryParse(overwriteNode.Value, out overwrite))
            {
                return null;
            }

            return new FileSystemOperationCopyFileToFolderCommand(fromFileSystem, fromFilePath, toFileSystem, toFolderPath, overwrite);
        }

        /// <summary>
        /// Execute the copy file command.
        /// </summary>
        /// <param name="log">Optional log for logging.</param>
        /// <returns>Response on execution of command (should not be null).</returns>
        public override Response Execute(Log log = null)
        {
            // The operation only exists after ExecuteOperation, so without it this answers
            // NotAvailable instead of copying.
            if (!HasFileSystemOperation())
            {
                return new FileSystemOperationResponse(Function, (int)ErrorCode.NotAvailable, "FileSystemOperation not available");
            }

            // Exceptions from the copy are turned into an exception response, so callers always
            // get a response and never a throw.
            try
            {
                FileSystemOperation.CopyFileToFolder(_fromFileSystem, _fromFilePath, _toFileSystem, _toFolderPath, _overwrite);
                return new FileSystemOperationResponse(Function, (int)ErrorCode.OK, null);
            }
            catch (Exception exception)
            {
                return new FileSystemOperationExceptionResponse(Function, exception);
            }
        }
    }
}
