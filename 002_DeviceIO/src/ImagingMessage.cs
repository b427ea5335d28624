/*
 * Defines the "Imaging" service messages: a registration hook, a base command and response, and
 * concrete commands keyed by a function name. RegisterService hands the two decode methods to
 * Obnenex.ServiceManager under the service name. The decode methods choose the concrete command or
 * response class from the function string, returning null for any name they do not match. Commands
 * create matching responses through NewResponse, so a reply carries the same service and function
 * as its command.
 */
namespace DeviceIO
{
    public class ImagingMessage
    {
        public const string Service = "Imaging";

        /// <summary>
        /// Returns the registration result from the service manager; UnregisterService removes it
        /// by the same name.
        /// </summary>
        public static bool RegisterService()
        {
            return Obnenex.ServiceManager.RegisterService(Service, ImagingCommand.DecodeImagingCommand, ImagingResponse.DecodeImagingResponse);
        }
        public static void UnregisterService()
        {
            Obnenex.ServiceManager.UnregisterService(Service);
        }
    }

    public class ImagingCommand : Obnenex.Command
    {
        /// <summary>
        /// Holds the same value as ImagingMessage.Service, the name the decoders are registered
        /// under, and is passed to the base Command for every subclass.
        /// </summary>
        public const string Service = "Imaging";

        public ImagingCommand(string function)
            : base(Service, function)
        {
        }

        /// <summary>
        /// Compares function against each command's Function constant in turn; for example "Flip"
        /// yields a new ImagingFlipCommand, and an unmatched name returns null.
        /// </summary>
        public static Obnenex.Command DecodeImagingCommand(Obnenex.MyXmlNode commandNode, string function)
        {
            if (function == ImagingFlipCommand.Function) return ImagingFlipCommand.Decode(commandNode);
            else if (function == ImagingGetVideoInputsCommand.Function) return ImagingGetVideoInputsCommand.Decode(commandNode);
            else if (function == ImagingGetRtspUrisCommand.Function) return ImagingGetRtspUrisCommand.Decode(commandNode);
            else if (function == ImagingUploadPictureCommand.Function) return ImagingUploadPictureCommand.Decode(commandNode);

            return null;
        }
        /// <summary>
        /// Uses this command's Function, so a Flip command's response is reported under function
        /// "Flip".
        /// </summary>
        public override Obnenex.Response NewResponse(int errorCode, string errorMessage)
        {
            return new ImagingResponse(Function, errorCode, errorMessage);
        }
    }

    public class ImagingResponse : Obnenex.Response
    {
        public ImagingResponse(string function, int errorCode, string errorMessage)
            : base(ImagingCommand.Service, function, errorCode, errorMessage)
        {
        }
        public static Obnenex.Response DecodeImagingResponse(Obnenex.MyXmlNode responseNode, string function, int errorCode, string errorMessage, Obnenex.Log responseLog = null)
        {
            // Any nonzero error code returns a plain Obnenex.Response before the function is
            // checked, so callers cannot expect an ImagingResponse subtype on failure.
            if (errorCode != 0)
            {
                return new Obnenex.Response(ImagingCommand.Service, function, errorCode, errorMessage);
            }
            // Flip and UploadPicture get a bare ImagingResponse with no payload read; the other
            // two functions parse their result from responseNode.
            if (function == ImagingFlipCommand.Function) return new ImagingResponse(function, errorCode, errorMessage);
            else if (function == ImagingGetVideoInputsCommand.Function) return ImagingGetVideoInputsResponse.Decode(responseNode);
            else if (function == ImagingGetRtspUrisCommand.Function) return ImagingGetRtspUrisResponse.Decode(responseNode);
            else if (function == ImagingUploadPictureCommand.Function) return new ImagingResponse(function, errorCode, errorMessage);

            return null;
        }
    }
    
    public class ImagingFlipCommand : ImagingCommand
    {
        public const string Function = "Flip";

        public ImagingFlipCommand()
            : base(Function)
        {
        }

        /// <summary>
        /// The command node is not read, since the class has no fields to fill.
        /// </summary>
        public static ImagingFlipCommand Decode(Obnenex.MyXmlNode commandNode)
        {
            return new ImagingFlipCommand();
        }
    }

    public class ImagingGetVideoInputsCommand : ImagingCommand
    {
        public const string Function = "GetVideoInputs";

        public ImagingGetVideoInputsCommand()
            : base(Function)
        {
        }

        /// <summary>
        /// Like Flip, builds a new command without reading the node.
        /// </summary>
        public static Obnenex.Command Decode(Obnenex.MyXmlNode commandNode)
        {
            return new ImagingGetVideoInputsCommand();
        }

    }

}
