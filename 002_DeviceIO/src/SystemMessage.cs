/*
 * Defines the System service: its name, a table that maps each function name to a command decoder
 * and a response decoder, and calls that register or unregister the service with
 * Obnenex.ServiceManager. The registered entry points are SystemCommand.Decode and
 * SystemResponse.Decode, and both look the function up in Decoders to pick the matching decoder.
 * Each table key is a string literal that must equal the Function constant of its command class.
 * For example, "FactoryDefaults" matches SystemFactoryDefaultsCommand.Function, and "Reboot"
 * matches SystemRebootCommand.Function. Decoders is a static readonly field, so it is built once,
 * when SystemMessage is first used.
 */
using System;
using System.Collections.Generic;

namespace DeviceIO {
public class SystemMessage {
	/// <summary>
	/// RegisterService registers under this constant, while SystemCommand and SystemResponse build
	/// messages with SystemCommand.Service. Both are "System" and must stay equal for registered
	/// messages to match.
	/// </summary>
	public const string Service		= "System";
	
	
	
	/// <summary>
	/// Functions whose reply carries only status use SystemResponse.DecodeStatus; the others have a
	/// dedicated response decoder. A function must be listed here for its messages to decode.
	/// </summary>
	public static readonly Obnenex.ObjectTree Decoders = new Obnenex.ObjectTree(
																new List<KeyValuePair<string,Object>>() {
																	new KeyValuePair<string, Object>
																		( "TestConnection"
																		, new Obnenex.Message.Decoder(SystemTestConnectionCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	, new KeyValuePair<string, Object>
																		( "GetParameters"
																		, new Obnenex.Message.Decoder(SystemGetParametersCommand.Decode, SystemGetParametersResponse.Decode)
																		)
																	, new KeyValuePair<string, Object>
																		( "SetParameters"
																		, new Obnenex.Message.Decoder(SystemSetParametersCommand.Decode, SystemSetParametersResponse.Decode)
																		)
																	, new KeyValuePair<string, Object>
																		( "GetAllParameters"
																		, new Obnenex.Message.Decoder(SystemGetAllParametersCommand.Decode, SystemGetAllParametersResponse.Decode)
																		)
																	, new KeyValuePair<string, Object>
																		( "Reboot"
																		, new Obnenex.Message.Decoder(SystemRebootCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	, new KeyValuePair<string, Object>
																		( "Identify"
																		, new Obnenex.Message.Decoder(SystemIdentifyCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	, new KeyValuePair<string, Object>
																		( "GetNetworkSettings"
																		, new Obnenex.Message.Decoder(SystemGetNetworkSettingsCommand.Decode, SystemGetNetworkSettingsResponse.Decode)
																		)
																	, new KeyValuePair<string, Object>
																		( "FactoryDefaults"
																		, new Obnenex.Message.Decoder(SystemFactoryDefaultsCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	, new KeyValuePair<string, Object>
																		( "ChangeNetworkSettings"
																		, new Obnenex.Message.Decoder(SystemChangeNetworkSettingsCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	, new KeyValuePair<string, Object>
																		( "ChangeDeviceName"
																		, new Obnenex.Message.Decoder(SystemChangeDeviceNameCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	,new KeyValuePair<string, Object>
																		("ChangePassword"
																		, new Obnenex.Message.Decoder(SystemChangePasswordCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	, new KeyValuePair<string, Object>
																		( "BackupToFolder"
																		, new Obnenex.Message.Decoder(SystemBackupToFolderCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	, new KeyValuePair<string, Object>
																		( "RestoreFromFolder"
																		, new Obnenex.Message.Decoder(SystemRestoreFromFolderCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	, new KeyValuePair<string, Object>
																		( "BackupToFile"
																		, new Obnenex.Message.Decoder(SystemBackupToFileCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	, new KeyValuePair<string, Object>
																		( "RestoreFromFile"
																		, new Obnenex.Message.Decoder(SystemRestoreFromFileCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	, new KeyValuePair<string, Object>
																		( "CanBackupToFolder"
																		, new Obnenex.Message.Decoder(SystemCanBackupToFolderCommand.Decode, SystemCanBackupToFolderResponse.Decode)
																		)
																	, new KeyValuePair<string, Object>
																		( "CanBackupToFile"
																		, new Obnenex.Message.Decoder(SystemCanBackupToFileCommand.Decode, SystemCanBackupToFileResponse.Decode)
																		)
																	, new KeyValuePair<string, Object>
																		( "CanUpgradeFirmwareFromFolder"
																		, new Obnenex.Message.Decoder(SystemCanUpgradeFirmwareFromFolderCommand.Decode, SystemCanUpgradeFirmwareFromFolderResponse.Decode)
																		)
																	, new KeyValuePair<string, Object>
																		( "UpgradeFirmwareFromFolder"
																		, new Obnenex.Message.Decoder(SystemUpgradeFirmwareFromFolderCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	, new KeyValuePair<string, Object>
																		( "CanUpgradeFirmwareFromFile"
																		, new Obnenex.Message.Decoder(SystemCanUpgradeFirmwareFromFileCommand.Decode, SystemCanUpgradeFirmwareFromFileResponse.Decode)
																		)
																	, new KeyValuePair<string, Object>
																		( "UpgradeFirmwareFromFile"
																		, new Obnenex.Message.Decoder(SystemUpgradeFirmwareFromFileCommand.Decode, SystemResponse.DecodeStatus)
																		)
																	, new KeyValuePair<string, Object>
																		( "GetProgress"
																		, new Obnenex.Message.Decoder(SystemGetProgressCommand.Decode, SystemGetProgressResponse.Decode)
																		)
																});
	
	
	
	/// <summary>
	/// Passes the service name together with the command and response entry points, and returns
	/// ServiceManager's result. That bool is the only sign of whether registration succeeded.
	/// </summary>
	public static bool RegisterService() {
		return Obnenex.ServiceManager.RegisterService(Service, SystemCommand.Decode, SystemResponse.Decode);
	}
	/// <summary>
	/// Removes the service by the same name used in RegisterService; no result is returned.
	/// </summary>
	public static void UnregisterService() {
		Obnenex.ServiceManager.UnregisterService(Service);
	}
}
}
