using System.Collections.Generic;

namespace Obnenex
{
    /// <summary>
    /// Command to drag (copy) files from a file system to another.
    /// </summary>
    public class FileSystemOperationDragFilesCommand : FileSystemOperationCommand
    {
        /// <summary>
        /// These tag names form the XML layout read back by the decoder below; changing one on
        /// either side breaks round trips.
        /// </summary>
        public const string FileSystemTag = "FileSystem"; // File system of all the files
        public const string PathsTag = "Paths"; // paths of files to drag (copy)
        public const string PathTag = "Path"; // individual path

        private FileSystem _fileSystem;
        private List<FileSystem.Path> _paths;

        public FileSystemOperationDragFilesCommand(FileSystem fileSystem, List<FileSystem.Path> paths)
            : base(FileSystemOperationMessage.DragFilesFunction)
        {
            _fileSystem = fileSystem;
            _paths = paths;
        }

        public FileSystem FileSystem
        {
            get { return _fileSystem; }
        }

        public List<FileSystem.Path> Paths
        {
            get { return _paths; }
        }

        /// <summary>
        /// Encode command to Xml.
        /// </summary>
        /// <param name="log">Optional log for logging.</param>
        /// <returns>Xml Node holding the encoded command.</returns>
        public override MyXmlNode Encode(Log log = null)
        {
            // The base node is built first so the function and service travel with the payload.
            MyXmlNode commandNode = base.Encode(log);

            // Add file system of all given files
            _fileSystem.Encode(commandNode, FileSystemTag);

            // Add path or paths of files to drag
            MyXmlNode pathsNode = new MyXmlNode(PathsTag, null);
            // An empty list still writes an empty Paths node, which decodes back to an empty list
            // rather than failing.
            foreach (FileSystem.Path path in _paths)
            {
                path.Encode(pathsNode, PathTag);
            }
            commandNode.AddChild(pathsNode);

            return commandNode;
        }

        /// <summary>
        /// Decode command from Xml.
        /// </summary>
        /// <param name="commandNode">Xml Node holding the command.</param>
        /// <returns>Decoded Command or null.</returns>
        public static Command DecodeFileSystemOperationDragFilesCommand(MyXmlNode commandNode)
        {
            // A missing file system or Paths node makes the whole command decode to null.
            FileSystem fileSystem = Obnenex.FileSystem.DecodeFileSystem(commandNode, FileSystemTag);
            if (fileSystem == null)
            {
                return null;
            }

            // Paths node
            MyXmlNode pathsNode = commandNode.GetChild(PathsTag);
            if (pathsNode == null)
            {
                return null;
            }

            List<FileSystem.Path> paths = new List<FileSystem.Path>();

            // get path or paths to drag files
            List<MyXmlNode> pathNodes = pathsNode.GetChildren(PathTag);
            // Path children are read in document order, so the decoded list keeps the order in
            // which they were encoded.
            foreach (MyXmlNode pathNode in pathNodes)
            {
                // Each Path child is read from its text value, without a null check of its own.
                paths.Add(new FileSystem.Path(pathNode.Value));
            }

            return new FileSystemOperationDragFilesCommand(fileSystem, paths);
        }
    }
}
