/*
 * The System Reboot command, which has no arguments.
 */
using Obnenex;

namespace DeviceIO {
public class SystemRebootCommand : SystemCommand {
	#region Xml 
	public const string Function						= "Reboot";
	#endregion



	#region Constructors
	public SystemRebootCommand() : base(Function) {
	}
	#endregion


	#region Methods
	/// <summary>
	/// The node's contents are not read; every decoded Reboot command is the same.
	/// </summary>
	public static Command Decode(MyXmlNode commandNode) {
		return new SystemRebootCommand();
	}
	#endregion
} // class SystemRebootCommand
} // namespace DeviceIO
