using Obnenex;

namespace DeviceIO {
/// <summary>
/// Status-only response to SystemChangeNetworkSettingsCommand.
/// </summary>
public class SystemChangeNetworkSettingsResponse : SystemResponse {
	/// <summary>
	/// Error codes a driver answers with; the numbers are those of Error.Codes, so they read back
	/// as the same codes in any Response.
	/// </summary>
	public enum Type {
		Refused		= (int)Obnenex.Error.Codes.Refused,
		Error		= (int)Obnenex.Error.Codes.Failed
	}

	#region Constructors
	public SystemChangeNetworkSettingsResponse(int errorCode, string errorMessage, Log responseLog = null) : base(SystemChangeNetworkSettingsCommand.Function, errorCode, errorMessage, responseLog) {
	}
	#endregion
} // class SystemChangeNetworkSettingsResponse
} // namespace DeviceIO
