using Obnenex;

namespace DeviceIO {
/// <summary>
/// Status-only response to a change of the IP address, which is carried by
/// SystemChangeNetworkSettingsCommand.
/// </summary>
public class SystemChangeIpAddressResponse : SystemResponse {
	/// <summary>
	/// Error codes a driver answers with; the numbers are those of Error.Codes, so they read back
	/// as the same codes in any Response.
	/// </summary>
	public enum Type {
		Refused		= (int)Obnenex.Error.Codes.Refused,
		Error		= (int)Obnenex.Error.Codes.Failed
	}

	#region Constructors
	public SystemChangeIpAddressResponse(int errorCode, string errorMessage, Log responseLog = null) : base(SystemChangeNetworkSettingsCommand.Function, errorCode, errorMessage, responseLog) {
	}
	#endregion
} // class SystemChangeIpAddressResponse
} // namespace DeviceIO
