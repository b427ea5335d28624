using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Obnenex {
	// Summary:
	//     Interface used for asynchronous operations Used in OnAsyncJobFinished as an
	//     output parameter
	[Guid("7C546A86-0D09-4A36-BA19-369EE280E6CA")]
	[TypeLibType((Int16)(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual))]
	[ComImport]
	public interface IAsyncJobResult {
		// Summary:
		//     Result of the job.
		[DispId(1)]
		int Result {
			// Read-only and set by the control; the value is the control's own job result code,
			// and no success or failure values for it are defined on this interface.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			get;
		}
		//
		// Summary:
		//     Wait for the current job to finish
		//
		// Parameters:
		//   Timeout:
		//     Maximum amount of time to wait in milliseconds
		//
		// Returns:
		//     Boolean
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool Wait([In] int Timeout);
	}
}
