/*
 * The System Identify command, which has no arguments.
 */
using Obnenex;

namespace DeviceIO {
public class SystemIdentifyCommand : SystemCommand {
#region Xml 
	public const string Function						= "Identify";
	#endregion



	#region Constructors
	public SystemIdentifyCommand() : base(Function) {
	}
	#endregion


	#region Methods
	/// <summary>
	/// The node's contents are not read; every decoded Identify command is the same.
	/// </summary>
	public static Command Decode(MyXmlNode commandNode) {
		return new SystemIdentifyCommand();
	}
	#endregion
} // class SystemIdentifyCommand
} // namespace DeviceIO
