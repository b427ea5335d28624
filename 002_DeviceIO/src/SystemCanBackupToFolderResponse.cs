/*
 * Holds the yes/no answer to a CanBackupToFolder request, labelled with that command's Function
 * name and error code 0. It maps the answer to and from a CanBackup XML child, and Decode mirrors
 * Encode, so a flag written here reads back unchanged.
 */
using Obnenex;

namespace DeviceIO
{
    /// <summary>
    /// Describes the SystemCanBackupToFolder response.
    /// </summary>
    public class SystemCanBackupToFolderResponse : SystemResponse
    {
        const string TagCanBackup = "CanBackup";

        bool _canBackup;

        public SystemCanBackupToFolderResponse(bool canBackup) : base(SystemCanBackupToFolderCommand.Function, 0, null, null)
        {
            _canBackup = canBackup;
        }

        /// <summary>
        /// Generate a string to represent the arguments to the response.
        /// </summary>
        public override string ArgumentsString
        {
            get
            {
                return string.Format("{0}", _canBackup);
            }
        }

        public bool CanBackup
        {
            get { return _canBackup; }
        }

        /// <summary>
        /// Return the response in XML format.
        /// </summary>
        public override MyXmlNode Encode(Log log = null)
        {
            MyXmlNode node = base.Encode(log);
            {
                // Written even when false; Decode treats a missing child as false too, so both
                // cases read back the same.
                node.AddChild(new MyXmlNode(TagCanBackup, _canBackup.ToString()));
            }
            return node;
        }

        public static Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog)
        {
            bool canBackup = false;
            MyXmlNode canBackupNode = responseNode.GetChild(TagCanBackup);
            if (canBackupNode != null)
            {
                try
                {
                    // The bare catch swallows the exception bool.Parse throws on text such as 1 or
                    // yes, leaving canBackup false.
                    canBackup = bool.Parse(canBackupNode.Value);
                }
                catch { /* ignore */}
            }

            return new SystemCanBackupToFolderResponse(canBackup);
        }
    }
}
