/*
 * Represents the CanBackupToFolder system command with an optional folder and converts it to and
 * from XML. HasFolder decides both what ArgumentsString shows and whether Encode writes a Folder
 * child, so null and empty are handled alike.
 */
using Obnenex;

namespace DeviceIO
{
    /// <summary>
    /// Describes the SystemCanBackupToFolder command.
    /// </summary>
    public class SystemCanBackupToFolderCommand : SystemCommand
    {
        public const string Function = "CanBackupToFolder";
        public const string TagFolder = "Folder";

        string _folder;

        /// <summary>
        /// The folder defaults to null, so the command can be sent with no folder at all.
        /// </summary>
        public SystemCanBackupToFolderCommand(string folder = null) : base(Function)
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
                if (HasFolder())
                {
                    return string.Format("{0}", _folder);
                }
                else
                {
                    // With no folder, the text comes from the base class instead of an empty
                    // string.
                    return base.ArgumentsString;
                }
            }
        }

        public string Folder
        {
            get { return _folder; }
        }

        public bool HasFolder()
        {
            return !string.IsNullOrEmpty(_folder);
        }


        /// <summary>
        /// Return the command in XML format.
        /// </summary>
        public override MyXmlNode Encode(Log log = null)
        {
            MyXmlNode commandNode = base.Encode(log);
            if (HasFolder())
            {
                commandNode.AddChild(new MyXmlNode(TagFolder, Folder));
            }
            return commandNode;
        }

        public static Command Decode(MyXmlNode responseNode)
        {
            // If no Folder child exists, the command is rebuilt with null, the same state the
            // parameterless constructor gives.
            string folder = null;
            MyXmlNode folderNode = responseNode.GetChild(TagFolder);
            if (folderNode != null)
            {
                folder = folderNode.Value;
            }

            return new SystemCanBackupToFolderCommand(folder);
        }
    }
}
