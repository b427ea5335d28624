using System;
using System.Runtime.InteropServices;
namespace Obnenex {
	// Summary:
	//     Stream states
	[Guid("D536451F-30C8-4DFD-86BC-5E64AADEB73C")]
	public enum RxStreamState {
		// Summary:
		//     No stream
		rxsIdle = 0,
		//
		// Summary:
		//     Link lost
		rxsTimeout = 1,
		//
		// Summary:
		//     Link Ok
		rxsOk = 2,
	}
}
