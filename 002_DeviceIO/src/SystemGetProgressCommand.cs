/*
 * Requests the device's progress value; the command has no arguments, so Encode returns the base
 * node unchanged.
 */
using Obnenex;

namespace DeviceIO
{
   /// <summary>
    /// System command GetProgress 
    /// </summary>
    public class SystemGetProgressCommand : SystemCommand
    {
        public const string Function= "GetProgress";

        public SystemGetProgressCommand() : base(Function)
		{
		}

        public override MyXmlNode Encode( Log log=null )
		{
			MyXmlNode commandNode= base.Encode(log);

            return commandNode;
		}


		/// <summary>
		/// Ignores the node's content, since there is nothing to read.
		/// </summary>
		public static Obnenex.Command Decode( MyXmlNode responseNode )
		{
            return new SystemGetProgressCommand();
		}
	}

    

}
