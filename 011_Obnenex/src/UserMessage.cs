/*
 * Holds the User service name and its Login and Logout function names, and registers or
 * unregisters that service's command and response decoders with ServiceManager under the name.
 */
namespace Obnenex
{
    public class UserMessage
    {
        public const string Service = "User";
        public const string LoginFunction = "Login";
        public const string LogoutFunction = "Logout";

        public static bool RegisterService()
        {
            return ServiceManager.RegisterService(Service, new DecodeCommand(UserCommand.DecodeUserCommand), new DecodeResponse(UserResponse.DecodeUserResponse));
        }
        public static void UnregisterService()
        {
            ServiceManager.UnregisterService(Service);
        }
    }
}
