using System;
using System.Collections.Generic;
using DeviceIO;
using Obnenex;

namespace GARTETRO
{
	/// <summary>
	/// The device's actions: each is sent to the driver as the DeviceIO command of that action,
	/// and each Can* check tells whether the connected device's driver serves that command.
	/// </summary>
	public partial class Device
	{
		#region Command execution

		/// <summary>
		/// The driver of a connected device, or null.
		/// </summary>
		private Driver GetConnectedDriver()
		{
			lock (_lock)
			{
				return (State == States.Connected) ? _driver : null;
			}
		}

		/// <summary>
		/// True when the device is connected and its driver serves the function of the service.
		/// </summary>
		private bool CanExecute(string service, string function)
		{
			Driver driver = GetConnectedDriver();
			return driver != null && driver.HasService(service, function);
		}

		/// <summary>
		/// Sends a command to the driver of the connected device. The response log, and the error
		/// of a failed command, are added to the given log. Null when the device is not connected
		/// or its driver does not serve the command.
		/// </summary>
		private Response Execute(Command command, Log log = null)
		{
			Driver driver = GetConnectedDriver();
			if (driver == null)
			{
				Log.Error(log, string.Format("{0}: {1}.{2}: the device is not connected", GetNameAndIPAddress(), command.Service, command.Function), false);
				return null;
			}

			if (Debug)
			{
				SystemLog.Debug(string.Format("Device( {0} ).Execute( {1} )", this, command), false);
			}

			Response response = null;
			try
			{
				response = driver.ExecuteCommand(command);
			}
			catch (Exception x)
			{
				Log.Error(log, string.Format("{0}: {1}.{2}: Exception: {3}", GetNameAndIPAddress(), command.Service, command.Function, x.Message), false);
				return null;
			}

			if (response == null)
			{
				Log.Error(log, string.Format("{0}: {1}.{2} is not supported by driver {3}", GetNameAndIPAddress(), command.Service, command.Function, CurrentDriverName), false);
			}
			else
			{
				AppendResponseLog(response, log);
				if (response.IsError())
				{
					Log.Error(log, string.Format("{0}: {1}.{2} failed: {3}", GetNameAndIPAddress(), command.Service, command.Function, response.StatusString), false);
				}
			}

			if (Debug)
			{
				SystemLog.Debug(string.Format("Device( {0} ).Execute( {1} ): {2}", this, command, response != null ? response.ToString() : "no response"), false);
			}

			NoteCommandResult(response);
			return response;
		}

		/// <summary>
		/// Sends a command; true when the device carried it out.
		/// </summary>
		private bool ExecuteOK(Command command, Log log = null)
		{
			Response response = Execute(command, log);
			return response != null && response.IsOK();
		}

		/// <summary>
		/// Copies the lines of the response's log (which the drivers fill while they work) to the
		/// given log. The response keeps its log to itself and embeds it when encoded, so it is read
		/// back from the encoded response.
		/// </summary>
		private static void AppendResponseLog(Response response, Log log)
		{
			if (log == null || response == null)
			{
				return;
			}
			try
			{
				MyXmlNode responseNode = response.Encode();
				MyXmlNode logNode = (responseNode != null) ? responseNode.GetChild(Log.Tag) : null;
				if (logNode != null)
				{
					foreach (MyXmlNode lineNode in logNode.GetChildren(Log.TagLine))
					{
						log.WriteLine(lineNode.Value, true);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion

		#region System: reboot, factory defaults, identify

		public bool CanReboot()
		{
			return CanExecute(SystemMessage.Service, SystemRebootCommand.Function);
		}

		/// <summary>
		/// Reboots the device. Its connection is checked again once it had time to go down.
		/// </summary>
		public bool Reboot(Log log = null)
		{
			bool result = ExecuteOK(new SystemRebootCommand(), log);
			if (result)
			{
				DelayConnectionCheck(DisconnectedTimeout);
			}
			return result;
		}

		public bool CanFactoryDefaults()
		{
			return CanExecute(SystemMessage.Service, SystemFactoryDefaultsCommand.Function);
		}

		/// <summary>
		/// Resets the device to its factory defaults, keeping its network settings when asked.
		/// </summary>
		public bool FactoryDefaults(bool keepNetworkSettings, Log log = null)
		{
			bool result = ExecuteOK(new SystemFactoryDefaultsCommand(keepNetworkSettings), log);
			if (result)
			{
				DelayConnectionCheck(DisconnectedTimeout);
			}
			return result;
		}

		public bool CanIdentify()
		{
			return CanExecute(SystemMessage.Service, SystemIdentifyCommand.Function);
		}

		/// <summary>
		/// Has the device show itself (e.g. blink a LED).
		/// </summary>
		public bool Identify(Log log = null)
		{
			return ExecuteOK(new SystemIdentifyCommand(), log);
		}

		#endregion

		#region System: name, password, network settings

		public bool CanChangeDeviceName()
		{
			return CanExecute(SystemMessage.Service, SystemChangeDeviceNameCommand.Function);
		}

		/// <summary>
		/// Renames the actual device; on success the device takes the name too.
		/// </summary>
		public bool ChangeDeviceName(string name, Log log = null)
		{
			bool result = ExecuteOK(new SystemChangeDeviceNameCommand(name), log);
			if (result)
			{
				Name = name;
			}
			return result;
		}

		public bool CanChangePassword()
		{
			return CanExecute(SystemMessage.Service, SystemChangePasswordCommand.Function);
		}

		/// <summary>
		/// Changes the password on the device. A null username or old password stands for the
		/// device's own. On success the device keeps the new password and its driver is restarted,
		/// so that it logs in with it.
		/// </summary>
		public bool ChangePassword(string username, string oldPassword, string newPassword, Log log = null)
		{
			string user = username ?? Username;
			string old = oldPassword ?? Password;
			bool result = ExecuteOK(new SystemChangePasswordCommand(user, old, newPassword), log);
			if (result)
			{
				if (user == Username)
				{
					Password = newPassword;
					RememberCredentials();
					Driver driver = GetConnectedDriver();
					if (driver != null)
					{
						try
						{
							driver.Reset();
							lock (_lock)
							{
								_driverAccessStamp = GetAccessStamp();
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}
			return result;
		}

		public bool CanGetNetworkSettings()
		{
			return CanExecute(SystemMessage.Service, SystemGetNetworkSettingsCommand.Function);
		}

		/// <summary>
		/// Reads the device's network settings; null on failure. The device takes over the mask and
		/// gateway read.
		/// </summary>
		public NetworkSettings GetNetworkSettings(Log log = null)
		{
			SystemGetNetworkSettingsResponse response = Execute(new SystemGetNetworkSettingsCommand(), log) as SystemGetNetworkSettingsResponse;
			if (response == null || !response.IsOK())
			{
				return null;
			}
			NetworkSettings networkSettings = new NetworkSettings(this, response.Dhcp,
				response.HasIPAddress() ? response.IPAddress : null,
				response.HasSubnetMask() ? response.SubnetMask : null,
				response.HasDefaultGateway() ? response.DefaultGateway : null);
			if (networkSettings.HasSubnetMask())
			{
				SubnetMask = networkSettings.SubnetMask;
			}
			if (networkSettings.HasDefaultGateway())
			{
				DefaultGateway = networkSettings.DefaultGateway;
			}
			return networkSettings;
		}

		public bool CanChangeNetworkSettings()
		{
			return CanExecute(SystemMessage.Service, SystemChangeNetworkSettingsCommand.Function);
		}

		/// <summary>
		/// Gives the device new network settings; it reboots to take them.
		/// </summary>
		public bool ChangeNetworkSettings(NetworkSettings networkSettings, Log log = null)
		{
			if (networkSettings == null)
			{
				return false;
			}
			bool result = ExecuteOK(new SystemChangeNetworkSettingsCommand(networkSettings.Dhcp,
				networkSettings.IPAddress, networkSettings.SubnetMask, networkSettings.DefaultGateway, true), log);
			if (result)
			{
				DelayConnectionCheck(DisconnectedTimeout);
			}
			return result;
		}

		#endregion

		#region System: backup, restore, firmware, progress

		/// <summary>
		/// True when the device can back up its configuration to the folder (any folder for null).
		/// </summary>
		public bool CanBackupToFolder(string folder)
		{
			Driver driver = GetConnectedDriver();
			if (driver == null)
			{
				return false;
			}
			if (driver.HasService(SystemMessage.Service, SystemCanBackupToFolderCommand.Function))
			{
				SystemCanBackupToFolderResponse response = Execute(new SystemCanBackupToFolderCommand(folder)) as SystemCanBackupToFolderResponse;
				return response != null && response.IsOK() && response.CanBackup;
			}
			return driver.HasService(SystemMessage.Service, SystemBackupToFolderCommand.Function);
		}

		public bool BackupToFolder(string folder, Log log = null)
		{
			return ExecuteOK(new SystemBackupToFolderCommand(folder), log);
		}

		public bool CanRestoreFromFolder()
		{
			return CanExecute(SystemMessage.Service, SystemRestoreFromFolderCommand.Function);
		}

		public bool RestoreFromFolder(string folder, bool keepNetworkSettings, bool keepSslCertificates, Log log = null)
		{
			return ExecuteOK(new SystemRestoreFromFolderCommand(folder, keepNetworkSettings, keepSslCertificates), log);
		}

		/// <summary>
		/// True when the device can upgrade its firmware from the file (any file for null).
		/// </summary>
		public bool CanUpgradeFirmwareFromFile(string filename)
		{
			Driver driver = GetConnectedDriver();
			if (driver == null)
			{
				return false;
			}
			if (driver.HasService(SystemMessage.Service, SystemCanUpgradeFirmwareFromFileCommand.Function))
			{
				SystemCanUpgradeFirmwareFromFileResponse response = Execute(new SystemCanUpgradeFirmwareFromFileCommand(filename)) as SystemCanUpgradeFirmwareFromFileResponse;
				return response != null && response.IsOK() && response.CanUpgradeFirmware;
			}
			return driver.HasService(SystemMessage.Service, SystemUpgradeFirmwareFromFileCommand.Function);
		}

		public bool UpgradeFirmwareFromFile(string filename, Log log = null)
		{
			return ExecuteOK(new SystemUpgradeFirmwareFromFileCommand(filename), log);
		}

		/// <summary>
		/// True when the device can upgrade its firmware from the folder (any folder for null).
		/// </summary>
		public bool CanUpgradeFirmwareFromFolder(string folder)
		{
			Driver driver = GetConnectedDriver();
			if (driver == null)
			{
				return false;
			}
			if (driver.HasService(SystemMessage.Service, SystemCanUpgradeFirmwareFromFolderCommand.Function))
			{
				SystemCanUpgradeFirmwareFromFolderResponse response = Execute(new SystemCanUpgradeFirmwareFromFolderCommand(folder)) as SystemCanUpgradeFirmwareFromFolderResponse;
				return response != null && response.IsOK() && response.CanUpgradeFirmware;
			}
			return driver.HasService(SystemMessage.Service, SystemUpgradeFirmwareFromFolderCommand.Function);
		}

		public bool UpgradeFirmwareFromFolder(string folder, Log log = null)
		{
			return ExecuteOK(new SystemUpgradeFirmwareFromFolderCommand(folder), log);
		}

		public bool CanGetProgress()
		{
			return CanExecute(SystemMessage.Service, SystemGetProgressCommand.Function);
		}

		/// <summary>
		/// Progress (0 to 100) of the long operation the driver is busy with; 0 when unknown. The
		/// driver is asked even while the device is not connected, e.g. while it reboots during a
		/// firmware upgrade.
		/// </summary>
		public int GetProgress()
		{
			Driver driver;
			lock (_lock)
			{
				driver = _driver;
			}
			if (driver == null || !driver.HasService(SystemMessage.Service, SystemGetProgressCommand.Function))
			{
				return 0;
			}
			SystemGetProgressResponse response = null;
			try
			{
				response = driver.ExecuteCommand(new SystemGetProgressCommand()) as SystemGetProgressResponse;
			}
			catch (Exception)
			{
			}
			return (response != null && response.IsOK()) ? response.Progress : 0;
		}

		#endregion

		#region System: parameters

		public bool CanGetParameters()
		{
			return CanExecute(SystemMessage.Service, SystemGetParametersCommand.Function);
		}

		public bool CanUpdateAllParameters()
		{
			return CanExecute(SystemMessage.Service, SystemGetAllParametersCommand.Function);
		}

		/// <summary>
		/// Writing needs a driver that sets parameters and a program that may write.
		/// </summary>
		public bool CanWriteParameters()
		{
			return Program.CanWrite() && CanExecute(SystemMessage.Service, SystemSetParametersCommand.Function);
		}

		/// <summary>
		/// The parameter dialog needs the parameters to be read.
		/// </summary>
		public bool CanEditParameters()
		{
			return CanGetParameters() || CanUpdateAllParameters();
		}

		/// <summary>
		/// The parameters at the paths ("*" for all, "A.B.*" for a branch). With update they are
		/// read from the device, otherwise the values the driver holds are returned. Null on
		/// failure.
		/// </summary>
		public List<Obnenex.Variable> GetParameters(List<string> paths, bool update = false, bool includeDefinitions = false, Log log = null)
		{
			SystemGetParametersResponse response = Execute(new SystemGetParametersCommand(paths, update, includeDefinitions), log) as SystemGetParametersResponse;
			return (response != null && response.IsOK()) ? response.Parameters : null;
		}

		/// <summary>
		/// The value of one parameter; null when it is not found.
		/// </summary>
		public Obnenex.Value GetParameter(string path, bool update = false)
		{
			List<Obnenex.Variable> parameters = GetParameters(new List<string>() { path }, update);
			if (parameters != null)
			{
				foreach (Obnenex.Variable parameter in parameters)
				{
					if (string.Equals(parameter.GetPath('.'), path, StringComparison.OrdinalIgnoreCase))
					{
						return parameter.Value;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Reads the parameters at the paths from the device.
		/// </summary>
		public List<Obnenex.Variable> UpdateParameters(List<string> paths, bool includeDefinitions = false)
		{
			return GetParameters(paths, true, includeDefinitions);
		}

		/// <summary>
		/// Reads all parameters from the device. Null on failure.
		/// </summary>
		public List<Obnenex.Variable> UpdateAllParameters(bool includeDefinitions = false)
		{
			SystemGetAllParametersResponse response = Execute(new SystemGetAllParametersCommand(true, includeDefinitions)) as SystemGetAllParametersResponse;
			return (response != null && response.IsOK()) ? response.Parameters : null;
		}

		/// <summary>
		/// Writes the parameters to the device; returns the values the device took, null on
		/// failure.
		/// </summary>
		public List<Obnenex.Variable> WriteParameters(List<Obnenex.Variable> parameters, Log log = null)
		{
			SystemSetParametersResponse response = Execute(new SystemSetParametersCommand(parameters, true), log) as SystemSetParametersResponse;
			return (response != null && response.IsOK()) ? response.Parameters : null;
		}

		#endregion

		#region Imaging: video and pictures

		public bool CanGetVideoInputs()
		{
			return CanExecute(ImagingMessage.Service, ImagingGetVideoInputsCommand.Function);
		}

		/// <summary>
		/// The video inputs of the device; null on failure.
		/// </summary>
		public List<VideoInput> GetVideoInputs(Log log = null)
		{
			ImagingGetVideoInputsResponse response = Execute(new ImagingGetVideoInputsCommand(), log) as ImagingGetVideoInputsResponse;
			if (response == null || !response.IsOK())
			{
				return null;
			}
			lock (_lock)
			{
				_videoInputCount = (response.VideoInputs != null) ? response.VideoInputs.Count : 0;
			}
			return response.VideoInputs;
		}

		/// <summary>
		/// True when the connected device has video: video inputs, as counted when it connected,
		/// or else RTSP URIs to give.
		/// </summary>
		public bool IsVideoSupported()
		{
			if (!IsConnected())
			{
				return false;
			}
			int videoInputCount;
			lock (_lock)
			{
				videoInputCount = _videoInputCount;
			}
			if (CanGetVideoInputs() && videoInputCount >= 0)
			{
				return videoInputCount > 0;
			}
			return CanGetRtspUris();
		}

		public bool CanGetRtspUris()
		{
			return CanExecute(ImagingMessage.Service, ImagingGetRtspUrisCommand.Function);
		}

		/// <summary>
		/// The RTSP URIs of the video input (-1 for all), limited to the codecs when given; null on
		/// failure.
		/// </summary>
		public List<string> GetVideoRtspUris(int videoInput, List<string> codecs = null)
		{
			ImagingGetRtspUrisResponse response = Execute(new ImagingGetRtspUrisCommand(videoInput, codecs)) as ImagingGetRtspUrisResponse;
			return (response != null && response.IsOK()) ? response.RtspUris : null;
		}

		public bool CanUploadPicture()
		{
			return CanExecute(ImagingMessage.Service, ImagingUploadPictureCommand.Function);
		}

		/// <summary>
		/// Uploads a picture file to a channel of a video input (e.g. an overlay image).
		/// </summary>
		public bool UploadPicture(int videoInput, int channel, string filename, Log log = null)
		{
			return ExecuteOK(new ImagingUploadPictureCommand(videoInput, channel, filename), log);
		}

		#endregion
	}
}
