/*
 * Carries a single yes/no answer for the CanBackupToFile function and maps it to and from XML. The
 * public constructor fixes error code 0 and no message. Encode writes the flag as a CanBackup
 * child, and Decode reads it back through bool.Parse.
 */
using Obnenex;
using System;

namespace DeviceIO
{
    /// <summary>
    /// Describes the SystemCanBackupToFile response.
    /// </summary>
    public class SystemCanBackupToFileResponse : SystemResponse
    {
        const string TagCanBackup = "CanBackup";

        bool _canBackup;

        public SystemCanBackupToFileResponse(bool canBackup) : base(SystemCanBackupToFileCommand.Function, 0, null, null)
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
            MyXmlNode responseNode = base.Encode(log);
            // bool.ToString writes True or False, which bool.Parse in Decode accepts in any letter
            // case.
            responseNode.AddChild(new MyXmlNode(TagCanBackup, _canBackup.ToString()));
            return responseNode;
        }

        public static Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog)
        {
            // A missing CanBackup child, or text that bool.Parse rejects such as yes, leaves the
            // answer false rather than throwing.
            bool canBackup = false;
            MyXmlNode canBackupNode = responseNode.GetChild(TagCanBackup);
            if (canBackupNode != null)
            {
                try
                {
                    canBackup = bool.Parse(canBackupNode.Value);
                }
                catch (Exception) { /* ignore */}
            }

            return new SystemCanBackupToFileResponse(canBackup);
        }
    }
}
