/*
 * Decodes messages of the User service from XML nodes by choosing on the function name, and
 * defines the command, response and exception-response types that service uses. Command decoding
 * hands Login and Logout to their own decoders and returns null for any other function. Response
 * decoding first checks the error code and only then looks at the function name.
 */
using System;

namespace Obnenex
{
    public class UserCommand : Command
    {
        public UserCommand(string function)
            : base(UserMessage.Service, function)
        {
        }
        public static Command DecodeUserCommand(MyXmlNode commandNode, string function)
        {
            if(function == UserMessage.LoginFunction)
            {
                return UserLoginCommand.DecodeUserLoginCommand(commandNode);
            }
            else if(function == UserMessage.LogoutFunction)
            {
                return UserLogoutCommand.DecodeUserLogoutCommand(commandNode);
            }
            return null;
        }
    }
    public class UserResponse : Response
    {
        public UserResponse(string function, int errorCode, string errorMessage)
            : base(UserMessage.Service, function, errorCode, errorMessage, null)
        {

        }
        public static Response DecodeUserResponse(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog = null)
        {
            // A nonzero error code is checked before the function name, so even an unknown
            // function gets a plain Response here rather than null.
            if (errorCode != 0)
            {
                return new Response(UserMessage.Service, function, errorCode, errorMessage, null);
            }
            if (function == UserMessage.LoginFunction)
            {
                // Login and Logout responses carry no payload, so both branches build the same
                // object; responseNode and responseLog are not read.
                return new UserResponse(function, errorCode, errorMessage);
            }
            else if (function == UserMessage.LogoutFunction)
            {
                return new UserResponse(function, errorCode, errorMessage);
            }
            return null;
        }
    }
    public class UserExceptionResponse : ExceptionResponse
    {
        public UserExceptionResponse(string function, Exception exception)
            : base(UserMessage.Service,function, exception)
        {

        }
    };

}
