using System;
using System.Runtime.InteropServices;
namespace Obnenex {
	// Summary:
	//     Coclass interface of AudioVideoReceiver (IID of its default interface
	//     IAudioVideoReceiver)
	[ComImport]
	[Guid("EC9A707D-15F4-4108-9F75-1DF68A836F87")]
	[CoClass(typeof(AudioVideoReceiverClass))]
	public interface AudioVideoReceiver : IAudioVideoReceiver, _IAudioVideoReceiverEvents_Event {
	}
	// Summary:
	//     Coclass interface of DirectSoundDevices (IID of IDirectSoundDevices)
	[ComImport]
	[Guid("47E71E32-23F8-4F93-A6E6-265B6892FD66")]
	[CoClass(typeof(DirectSoundDevicesClass))]
	public interface DirectSoundDevices : IDirectSoundDevices {
	}
	// Summary:
	//     Coclass interface of RenderDiagnostics (IID of IRenderDiagnostics)
	[ComImport]
	[Guid("FBFCA2EA-DF93-4F92-9A8A-D0259C6EB902")]
	[CoClass(typeof(RenderDiagnosticsClass))]
	public interface RenderDiagnostics : IRenderDiagnostics {
	}
	// Summary:
	//     Stream diagnostics returned by StreamDiagnostics() and passed with OnPacketLost.
	//     Its default interface is not part of this interop, so it carries no members and no
	//     IID here: the object is handed on as it is.
	public interface StreamDiagnostics {
	}
}
