/*
 * Base class for commands of the System service. It decodes through the SystemMessage.Decoders
 * table and answers with a plain SystemResponse.
 */
using Obnenex;

namespace DeviceIO {
public class SystemCommand : Command {
	public const string Service = "System";
	#region Constructors
	public SystemCommand(string function) : base(Service, function) {
	}
	#endregion

	#region Methods
	/// <summary>
	/// Command.Decode picks the decoder for this function from SystemMessage.Decoders, so a
	/// function missing from that table cannot be decoded here.
	/// </summary>
	public static Command Decode(MyXmlNode commandNode, string function) {
		return Command.Decode(SystemMessage.Decoders, commandNode, function);
	}
	/// <summary>
	/// Builds a status-only response that carries this command's function name.
	/// </summary>
	public override Response NewResponse(int errorCode, string errorMessage) {
		return new SystemResponse(Function, errorCode, errorMessage);
	}
	#endregion
} // class SystemCommand
} // namespace DeviceIO
