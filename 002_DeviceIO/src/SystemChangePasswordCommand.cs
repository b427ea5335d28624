using Obnenex;

namespace DeviceIO
{
    /// <summary>
    /// SystemChangePasswordCommand
    /// command: /system/changepassword
    /// arguments: user, oldPassword, newPassword
    /// </summary>    
    public class SystemChangePasswordCommand : SystemCommand
    {
        public const string Function = "ChangePassword";
        public const string TagUsername = "Username";
        public const string TagOldPassword = "OldPassword";
        public const string TagNewPassword = "NewPassword";


        string _username;
        string _oldPassword;
        string _newPassword;

        /// <param name="username"></param>
        /// <param name="oldPassword"></param>
        /// <param name="newPassword"></param>
        public SystemChangePasswordCommand(string username, string oldPassword, string newPassword)
            :
            base(SystemChangePasswordCommand.Function)
        {
            // Each argument is normalised to "", so the Has* checks and Encode only ever test for
            // empty.
            _username = string.IsNullOrEmpty(username) ? "" : username;
            _oldPassword = string.IsNullOrEmpty(oldPassword) ? "" : oldPassword;
            _newPassword = string.IsNullOrEmpty(newPassword) ? "" : newPassword;
        }

        /// <summary>
        /// Returns  command parameters 
        /// </summary>
        public override string ArgumentsString
        {
            // Produces "user, old, new", with both passwords masked as "***"; absent values show as
            // empty between the commas, e.g. ", , ***".
            get { return string.Format("{0}, {1}, {2}", _username, HasOldPassword() ? "***" : "", HasNewPassword() ? "***" : ""); }
        }


        /// <summary>
        /// Return Username
        /// </summary>
        public string Username
        {
            get { return _username; }
        }
     
        /// <summary>
        /// Returns a value indicating wether the Username is present
        /// </summary>
        public bool HasUsername() { return !string.IsNullOrEmpty(_username); }

        /// <summary>
        ///  Return OldPassword
        /// </summary>
        public string OldPassword
        {
            get { return _oldPassword; }
        }

        /// <summary>
        /// Returns a value indicating wether OldPassword is present
        /// </summary>
        public bool HasOldPassword() { return !string.IsNullOrEmpty(_oldPassword); }

        /// <summary>
        /// Return NewPassword
        /// </summary>
        public string NewPassword
        {
            get { return _newPassword; }
        }

        /// <summary>
        /// Returns a value indicating wether NewPasswrod is present
        /// </summary>
        public bool HasNewPassword() { return !string.IsNullOrEmpty(_newPassword); }

        /// <summary>
        /// Encodes this command into a Commands (message) node.
        /// </summary>
        public override Obnenex.MyXmlNode Encode(Obnenex.Log log = null)
        {
            Obnenex.MyXmlNode commandNode = base.Encode(log);
            // Empty fields are left out of the node rather than written as empty tags; Decode then
            // reads the missing tag as null, which the constructor turns back into "", so a round
            // trip keeps the same values.
            if (HasUsername())
            {
                commandNode.AddChild(new Obnenex.MyXmlNode(TagUsername, _username));
            }
            if (HasOldPassword())
            {
                commandNode.AddChild(new Obnenex.MyXmlNode(TagOldPassword, _oldPassword));
            }
            if (HasNewPassword())
            {
                commandNode.AddChild(new Obnenex.MyXmlNode(TagNewPassword, _newPassword));
            }
            return commandNode;
        }

        /// <summary>
        /// Decodes Commands (request) node 
        /// </summary>
        /// <param name = "commandNode" > command node to be decoded</param>
        /// <returns>Returns a instance of a Command type</returns>
        public static Obnenex.Command Decode(Obnenex.MyXmlNode commandNode)
        {
            // Every tag is optional here: a node with none of them still decodes to a command with
            // all three fields empty, never to null.
            string username = null;
            Obnenex.MyXmlNode usernameNode = commandNode.GetChild(TagUsername);
            if (usernameNode != null)
            {
                username = usernameNode.Value;
            }
            string oldPassword = null;
            Obnenex.MyXmlNode oldPasswordNode = commandNode.GetChild(TagOldPassword);
            if (oldPasswordNode != null)
            {
                oldPassword = oldPasswordNode.Value;
            }
            string newPassword = null;
            Obnenex.MyXmlNode newPasswordNode = commandNode.GetChild(TagNewPassword);
            if (newPasswordNode != null)
            {
                newPassword = newPasswordNode.Value;
            }
            return new SystemChangePasswordCommand(username, oldPassword, newPassword);
        }
    }
}
