/*
 * Declares an enumeration of seven transport-mode values, numbered explicitly from 0 to 6.
 */
namespace Obnenex
{
	/// <summary>
	/// The numbers are set by hand, so renumbering changes the integer each name stands for.
	/// </summary>
	public enum __MIDL___MIDL_itf_obnenex_controls_0000_0000_0010
	{
		rtpMulticastUDP = 0,
		rtpUnicastUDP = 1,
		rtpUnicastTCP = 2,
		rtpUnicastPreferUDP = 3,
		rtpUnicastPreferTCP = 4,
		rtpPreferMulticastUDP = 5,
		rtpPreferUnicastUDP = 6,
	}
}
