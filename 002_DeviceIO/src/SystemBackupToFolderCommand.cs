/*
 * Wraps a folder path as the BackupToFolder system command and converts it to and from an XML
 * node. Encode adds the folder as a Folder child under whatever base.Encode produces, and Decode
 * rebuilds the command from that child.
 */
using Obnenex;

namespace DeviceIO
{
    /// <summary>
    /// Describes the SystemBackupToFolder command.
    /// </summary>
    public class SystemBackupToFolderCommand : SystemCommand
    {
        public const string Function = "BackupToFolder";
        public const string TagFolder = "Folder";

        string _folder;

        public SystemBackupToFolderCommand(string folder) : base(Function)
        {
            _folder = folder;
        }

        /// <summary>
        /// Generate a string to represent the arguments to the command.
        /// </summary>
        public override string ArgumentsString
        {
            get
            {
                // A null folder formats as an empty string.
                return string.Format("{0}", _folder);
            }
        }

        public string Folder
        {
            get { return _folder; }
        }

        /// <summary>
        /// Return the command in XML format.
        /// </summary>
        public override MyXmlNode Encode(Log log = null)
        {
            MyXmlNode commandNode = base.Encode(log);
            // A null or empty folder writes no Folder child, so Decode hands back null; an empty
            // string does not survive the round trip.
            if (!string.IsNullOrEmpty(_folder))
            {
                commandNode.AddChild(new MyXmlNode(TagFolder, _folder));
            }
            return commandNode;
        }

        public static Command Decode(MyXmlNode responseNode)
        {
            string folder = null;
            MyXmlNode folderNode = responseNode.GetChild(TagFolder);
            if (folderNode != null)
            {
                folder = folderNode.Value;
            }

            return new SystemBackupToFolderCommand(folder);
        }
    }
}
