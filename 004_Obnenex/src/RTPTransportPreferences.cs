using System;
using System.Runtime.InteropServices;
namespace Obnenex {
	// Summary:
	//     RTP Transport preferences
	[Guid("9A0EF984-A98D-4FA3-A199-54D1260D8684")]
	public enum RTPTransportPreferences {
		// Summary:
		//     Use multicast over UDP, fail if transport could not be established
		rtpMulticastUDP = 0,
		//
		// Summary:
		//     Use UDP, fail if transport could not be established
		rtpUnicastUDP = 1,
		//
		// Summary:
		//     Use TCP, fail if transport could not be established
		rtpUnicastTCP = 2,
		//
		// Summary:
		//     Use UDP if possible, otherwise use TCP
		rtpUnicastPreferUDP = 3,
		//
		// Summary:
		//     Prefer TCP wehenever a transport other than multicast is necessary, no UDP
		//     at all
		rtpUnicastPreferTCP = 4,
		//
		// Summary:
		//     UDP if possible. TCP if necessary. Multicast if possible (UDPv4 only)
		rtpPreferMulticastUDP = 5,
		//
		// Summary:
		//     UnicastUDP if possible. TCP if necessary. No multicast at all
		rtpPreferUnicastUDP = 6,
		//
		// Summary:
		//     Name the viewer uses for rtpUnicastTCP
		RTPTransportPreference_TCP = rtpUnicastTCP,
	}
}
