using System;

namespace Obnenex
{
    /// <summary>
    /// Command to copy a file from a file system to another file.
    /// </summary>
    public class FileSystemOperationCopyFileCommand : FileSystemOperationCommand
    {
        /// <summary>
        /// Source and target each carry their own file system, so a copy can cross from one file
        /// system to another.
        /// </summary>
        public const string FromFileSystemTag = "FromFileSystem"; // File system of the file to copy
        public const string FromFilePathTag = "FromFilePath"; // Path of the file to copy
        public const string ToFileSystemTag = "ToFileSystem"; // File system of the new file
        public const string ToFilePathTag = "ToFilePath"; // Path of the new file
        /// <summary>
        /// Written as the text of Boolean.ToString, "True" or "False", which Boolean.TryParse reads
        /// back regardless of case.
        /// </summary>
        public const string OverwriteTag = "Overwrite"; // Overwrite existing file

        private FileSystem _fromFileSystem;
        private FileSystem.Path _fromFilePath;
        private FileSystem _toFileSystem;
        private FileSystem.Path _toFilePath;
        private bool _overwrite;

        public FileSystemOperationCopyFileCommand(FileSystem fromFileSystem, FileSystem.Path fromFilePath, FileSystem toFileSystem, FileSystem.Path toFilePath, bool overwrite)
            : base(FileSystemOperationMessage.CopyFileFunction)
        {
            _fromFileSystem = fromFileSystem;
            _fromFilePath = fromFilePath;

            _toFileSystem = toFileSystem;
            _toFilePath = toFilePath;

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

        public FileSystem.Path ToFilePath
        {
            get { return _toFilePath; }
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
            // Children are written as from, to, then overwrite; the decoder finds them by tag, not
            // by position.
            MyXmlNode commandNode = base.Encode(log);

            // From
            _fromFileSystem.Encode(commandNode, FromFileSystemTag);
            _fromFilePath.Encode(commandNode, FromFilePathTag);

            // To
            _toFileSystem.Encode(commandNode, ToFileSystemTag);
            _toFilePath.Encode(commandNode, ToFilePathTag);

            // Overwrite
            commandNode.AddChild(new MyXmlNode(OverwriteTag, _overwrite.ToString()));

            return commandNode;
        }

        /// <summary>
        /// Decode command from Xml.
        /// </summary>
        /// <param name="commandNode">Xml Node holding the command.</param>
        /// <returns>Decoded Command or null.</returns>
        public static Command DecodeFileSystemOperationCopyFileCommand(MyXmlNode commandNode)
        {
            // Any missing or undecodable part, including a bad Overwrite value, makes the whole
            // command null rather than taking a default.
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
            FileSystem.Path toFilePath = Obnenex.FileSystem.Path.DecodePath(commandNode, ToFilePathTag);
            if (toFilePath == null)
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
            // An Overwrite value that does not parse rejects the command instead of defaulting to
            // false.
            if (!Boolean.TryParse(overwriteNode.Value, out overwrite))
            {
                return null;
            }

            return new FileSystemOperationCopyFileCommand(fromFileSystem, fromFilePath, toFileSystem, toFilePath, overwrite);
        }

        /// <summary>
        /// Execute the copy file command.
        /// </summary>
        /// <param name="log">Optional log for logging.</param>
        /// <returns>Response on execution of command (should not be null).</returns>
        public override Response Execute(Log log = null)
        {
            // Fails with NotAvailable unless ExecuteOperation created the operation first.
            if (!HasFileSystemOperation())
            {
                return new FileSystemOperationResponse(Function, (int)ErrorCode.NotAvailable, "FileSystemOperation not available");
            }

            // Any exception from the copy becomes an exception response, so Execute itself does
            // not throw.
            try
            {
                FileSystemOperation.CopyFile(_fromFileSystem, _fromFilePath, _toFileSystem, _toFilePath, _overwrite);
                return new FileSystemOperationResponse(Function, (int)ErrorCode.OK, null);
            }
            catch (Exception exception)
            {
                return new FileSystemOperationExceptionResponse(Function, exception);
            }
        }
    }
}
