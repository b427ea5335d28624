using System;

namespace Obnenex
{
    /// <summary>
    /// Logs a user in on the connection that carries the command; later commands on that
    /// connection run with the user's rights (RcConnection.HasRight). Needs no right itself.
    /// </summary>
    public class UserLoginCommand : UserCommand
    {
        public const string UsernameTag = "Username";
        public const string PasswordTag = "Password";

        private string _username;
        private string _password;

        public UserLoginCommand(string username, string password)
            : base(UserMessage.LoginFunction)
        {
            _username = username;
            _password = password;
        }

        public string Username
        {
            get { return _username; }
        }

        public string Password
        {
            get { return _password; }
        }

        /// <summary>
        /// The password is not shown.
        /// </summary>
        public override string ArgumentsString
        {
            get { return string.Format("username = {0}", _username); }
        }

        public override MyXmlNode Encode(Log log = null)
        {
            MyXmlNode commandNode = base.Encode(log);
            commandNode.AddChild(new MyXmlNode(UsernameTag, _username));
            commandNode.AddChild(new MyXmlNode(PasswordTag, _password));
            return commandNode;
        }

        /// <summary>
        /// Null without a user name; a missing password is an empty one.
        /// </summary>
        public static Command DecodeUserLoginCommand(MyXmlNode commandNode)
        {
            MyXmlNode usernameNode = commandNode.GetChild(UsernameTag);
            if (usernameNode == null || string.IsNullOrEmpty(usernameNode.Value))
            {
                return null;
            }
            MyXmlNode passwordNode = commandNode.GetChild(PasswordTag);
            return new UserLoginCommand(usernameNode.Value, (passwordNode != null && passwordNode.Value != null) ? passwordNode.Value : "");
        }

        /// <summary>
        /// A refused login is answered with NotAllowed and leaves the connection without a user.
        /// </summary>
        public override void ServerSideExecute(RcServer server, RcXmlConnection connection, Log log = null)
        {
            Response response;
            try
            {
                if (connection.Login(_username, _password))
                {
                    response = new UserResponse(Function, 0, null);
                }
                else
                {
                    response = new UserResponse(Function, Response.Status.NotAllowed, string.Format("Login of {0} refused", _username));
                }
            }
            catch (Exception exception)
            {
                response = new UserExceptionResponse(Function, exception);
            }

            response.Encode(log);
            connection.Write(response.Xml);
        }
    }

    /// <summary>
    /// Logs the user out of the connection that carries the command.
    /// </summary>
    public class UserLogoutCommand : UserCommand
    {
        public UserLogoutCommand()
            : base(UserMessage.LogoutFunction)
        {
        }

        public static Command DecodeUserLogoutCommand(MyXmlNode commandNode)
        {
            return new UserLogoutCommand();
        }

        public override void ServerSideExecute(RcServer server, RcXmlConnection connection, Log log = null)
        {
            connection.Logout();

            Response response = new UserResponse(Function, 0, null);
            response.Encode(log);
            connection.Write(response.Xml);
        }
    }
}
