/*
 * Response type for the System service. It decodes through the shared Decoders table, or builds a
 * status-only response for functions whose reply carries nothing else.
 */
using Obnenex;

namespace DeviceIO {
public class SystemResponse : Response {
	#region Constructors
	public SystemResponse(string function, int errorCode, string errorMessage, Log responseLog = null) : base(SystemCommand.Service, function, errorCode, errorMessage, responseLog) {
	}
	#endregion

	#region Methods
	/// <summary>
	/// Response.Decode uses the function name to choose the response decoder listed in
	/// SystemMessage.Decoders.
	/// </summary>
	public static Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog = null) {
		return Response.Decode(SystemCommand.Service, SystemMessage.Decoders, responseNode, function, errorCode, errorMessage, responseLog);
	}
	/// <summary>
	/// The node and the log are ignored. Only the function, error code and message are kept, which
	/// suits functions whose reply carries no data.
	/// </summary>
	public static Response DecodeStatus(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog) {
		return new SystemResponse(function, errorCode, errorMessage);
	}
	#endregion
} // class SystemResponse
} // namespace DeviceIO
