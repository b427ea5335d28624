using Obnenex;

namespace DeviceIO {
/// <summary>
/// Status-only response to SystemRebootCommand.
/// </summary>
public class SystemRebootResponse : SystemResponse {
	/// <summary>
	/// Error codes a driver answers with; the numbers are those of Error.Codes, so they read back
	/// as the same codes in any Response.
	/// </summary>
	public enum Type {
		Refused		= (int)Obnenex.Error.Codes.Refused,
		Error		= (int)Obnenex.Error.Codes.Failed
	}

	#region Constructors
	public SystemRebootResponse(int errorCode, string errorMessage, Log responseLog = null) : base(SystemRebootCommand.Function, errorCode, errorMessage, responseLog) {
	}
	#endregion
} // class SystemRebootResponse
} // namespace DeviceIO
