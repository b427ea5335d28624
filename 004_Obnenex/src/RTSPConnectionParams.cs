using System;
namespace Obnenex {
	// Summary:
	//     Parameters of an RTSP connection, passed to AsyncConnectByRTSP
	public interface RTSPConnectionParams {
		// Summary:
		//     RTSP URI of the stream
		string URI { get; set; }
		//
		// Summary:
		//     RTP transport to request
		RTPTransportPreferences RTPTransportPreference { get; set; }
		//
		// Summary:
		//     User name for RTSP authentication
		string Username { get; set; }
		//
		// Summary:
		//     Password for RTSP authentication
		string Password { get; set; }
	}
	// Summary:
	//     Managed RTSPConnectionParams that the caller creates with new and fills in
	public class RTSPConnectionParamsClass : RTSPConnectionParams {
		public string URI { get; set; }
		public RTPTransportPreferences RTPTransportPreference { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
	}
}
