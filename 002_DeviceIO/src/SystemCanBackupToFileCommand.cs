using System.Xml;
using Obnenex;

namespace DeviceIO
{
    /// <summary>
    /// Asks whether a backup can be written to a file; the file name is optional.
    /// </summary>
    public class SystemCanBackupToFileCommand : SystemCommand
    {

        public const string Function = "CanBackupToFile";
        public const string TagFilename = "Filename";
        private string _filename;
        /// <param name="filename"></param>
        public SystemCanBackupToFileCommand(string filename = null)
            : base(SystemCanBackupToFileCommand.Function)
        {
            // Unlike the other commands, null is kept as given, so Filename can return null.
            _filename = filename;
        }

        /// <summary>
        /// Returns command parameters string
        /// </summary>
        public override string ArgumentsString
        {
            get
            {
                if (HasFile())
                {
                    return string.Format("{0}", _filename);
                }
                else
                {
                    // With no file name, the argument text is whatever the base command returns.
                    return base.ArgumentsString;
                }
            }
        }
        public string Filename
        {
            get { return _filename; }
        }
        public bool HasFile() { return !string.IsNullOrEmpty(_filename); }
        
        /// <summary>
        /// Encodes this command into a XmlNode (message) node.
        /// </summary>
        public override MyXmlNode Encode(Obnenex.Log log = null)
        {
            MyXmlNode commandNode = base.Encode(log);
            // Filename is written only when it is non-empty, so null and "" encode the same way
            // and both decode back as null.
            if (HasFile())
            {
                commandNode.AddChild(new MyXmlNode(TagFilename, Filename));
            }
            return commandNode;
        }

        /// <summary>
        /// Decodes response (response) node 
        /// 
        /// Used for the client API
        /// </summary>
        /// <param name="responseNode">command node to be decoded</param>
        /// <returns>Returns a instance of a Command type</returns>
        public static Obnenex.Command Decode(MyXmlNode responseNode)
        {
            string filename = null;
            MyXmlNode filenameNode = responseNode.GetChild(TagFilename);
            if (filenameNode != null)
            {
                filename = filenameNode.Value;
            }
            // A missing Filename tag gives a command with no file rather than null.
            return new SystemCanBackupToFileCommand(filename);
        }
    }
}
