/*
 * Implements password change, configuration backup and restore, firmware upgrade and factory reset
 * through Isapi requests, overriding the not-supported defaults of SpiServices. Each public
 * operation builds a fresh Isapi client from the current device address, port and credentials, and
 * disposes it when done. Every response goes through GetErrorFromIsapiStatusResponse, so a null
 * return means success and a failure comes back as a logged Obnenex.Error. Password change needs
 * two calls in order: it reads the users list to find the id of the device's own user, then writes
 * that user with the new password. Firmware upgrade also feeds request progress into the inherited
 * Progress property.
 */
using System;
using System.IO;
using Path = System.IO.Path;
using Obnenex;
using Http = Obnenex.Http;

namespace GARTETRO
{
	/// <summary>
	/// Services for devices reached through an Isapi client; each operation opens its own client
	/// and maps the Isapi response to an Obnenex.Error, with null meaning success.
	/// </summary>
	public class SpiHvServices : SpiServices
	{
		/// <summary>
		/// Backup and restore both use this fixed file name under the chosen folder, so a restore
		/// only finds what a backup to the same folder wrote.
		/// </summary>
		const string BackupFilename = "config";

		public SpiHvServices(SpiDriver driver) : base(driver)
		{
		}

		public override Obnenex.Error ChangePassword(string newPassword, Obnenex.Log log = null)
		{
			// Checked before any connection is opened, so both null and empty passwords fail here
			// with an Exception code.
			if (string.IsNullOrEmpty(newPassword))
			{
				return LogError(new Obnenex.Error(Obnenex.Error.Codes.Exception, "Empty password is not allowed"), log);
			}

			using (var isapiClient = NewIsapiClient())
			{
				// Get user id from username
				Isapi.Ipmd.Security.User user = null;
				{
					var operation = "get users list";
					using (var isapiResponse = Isapi.Ipmd.Security.Users.Get(isapiClient))
					{
						var error = GetErrorFromIsapiStatusResponse(operation, log, isapiResponse);
						if (error != null)
						{
							return error;
						}
						var response = isapiResponse as Isapi.Ipmd.Security.Users.GetRequest.Response;
						if (response == null)
						{
							return LogError(new Obnenex.Error(Obnenex.Error.Codes.ResponseInvalid, string.Format("{0} {1} failed: invalid response", Device.GetNameAndIPAddress(), operation)), log);
						}
						var users = response.Data;
						if (users == null || users.Count == 0)
						{
							return LogError(new Obnenex.Error(Obnenex.Error.Codes.ResponseInvalid, string.Format("{0} {1} failed: users list is empty", Device.GetNameAndIPAddress(), operation)), log);
						}
						// The match is exact and case-sensitive on Device.Username and skips
						// entries with no name; if names repeat, the first match wins.
						user = users.Find(x => !string.IsNullOrEmpty(x.userName) && x.userName == Device.Username);
						if (user == null)
						{
							return LogError(new Obnenex.Error(Obnenex.Error.Codes.ResponseInvalid, string.Format("{0} {1} failed: user not found in users list", Device.GetNameAndIPAddress(), operation)), log);
						}
					}
				}
				// Only the id, the name and the new password are sent; the id found in the list is
				// used both in the request path and in the body.
				var userToChange = new Isapi.Ipmd.Security.User();
				var userId = user.id;
				userToChange.id = userId;
				userToChange.userName = user.userName;
				userToChange.password = newPassword;
				using (var isapiResponse = Isapi.Ipmd.Security.User.Write(isapiClient, userId, userToChange))
				{
					return GetErrorFromIsapiStatusResponse("change user password", log, isapiResponse);
				}
			}
		}

		public override bool CanBackupToFolder(string folder)
		{
			return true;
		}

		public override Obnenex.Error BackupToFolder(string folder, Obnenex.Log log = null)
		{
			var filename = Path.Combine(folder, BackupFilename);
			using (var isapiClient = NewIsapiClient())
			{
				using (var isapiResponse = Isapi.Ipmd.Commands.BackupConfiguration(isapiClient, filename))
				{
					return GetErrorFromIsapiStatusResponse("backup configuration", log, isapiResponse);
				}
			}
		}

		public override Obnenex.Error RestoreFromFolder(string folder, bool keepNetworkSettings, bool keepCertificates, Obnenex.Log log = null)
		{
			// The Isapi restore has no option to keep network settings, so the request is refused
			// with ParameterInvalid before anything is sent.
			if (keepNetworkSettings)
			{
				return LogError(new Obnenex.Error(Obnenex.Error.Codes.ParameterInvalid, string.Format("Can't restore and keep the network settings.")), log);
			}

			var filename = Path.Combine(folder, BackupFilename);
			using (var isapiClient = NewIsapiClient())
			{
				using (var isapiResponse = Isapi.Ipmd.Commands.RestoreConfiguration(isapiClient, filename))
				{
					return GetErrorFromIsapiStatusResponse("restore configuration", log, isapiResponse);
				}
			}
		}

		public override bool CanUpgradeFirmwareFromFile(string filename)
		{
			return true;
		}

		public override Obnenex.Error UpgradeFirmwareFromFile(string filename, Obnenex.Log log = null)
		{
			using (var isapiClient = NewIsapiClient())
			{
				var request = new Isapi.Ipmd.Commands.UpdateFirmwareRequest(isapiClient, filename);
				// Reset before subscribing so progress starts from zero; because the setter only
				// notifies on a change, an earlier upgrade that ended at 100 makes this report 0.
				Progress = 0;
				request.ProgressUpdated += UpgradeFirmwareFromFileProgressUpdated;
				try
				{
					using (var isapiResponse = request.GetResponse(log))
					{
						return GetErrorFromIsapiStatusResponse("upgrade firmware", log, isapiResponse);
					}
				}
				finally
				{
					// Unsubscribed in finally so the handler is released even when GetResponse
					// throws.
					request.ProgressUpdated -= UpgradeFirmwareFromFileProgressUpdated;
				}
			}
		}

		void UpgradeFirmwareFromFileProgressUpdated(object sender, Isapi.Ipmd.Commands.UpdateFirmwareRequest.ProgressUpdatedEventArgs e)
		{
			Progress = e.Progress;
		}

		public override Obnenex.Error FactoryDefaults(bool keepNetworkSettings, Obnenex.Log log = null)
		{
			using (var isapi = NewIsapiClient())
			{
				var isapiResponse = Isapi.Ipmd.Commands.FactoryReset(isapi, keepNetworkSettings);
				return GetErrorFromIsapiStatusResponse(string.Format("reset factory defaults ({0} network settings)", keepNetworkSettings ? "keep" : "default"), log, isapiResponse);
			}
		}

		/// <summary>
		/// A null response maps to NoResponse unless ignoreNoResponseError is set, in which case it
		/// is only logged as info and treated as success. An Isapi error keeps its own code and
		/// inner exception, and any other response returns null.
		/// </summary>
		Obnenex.Error GetErrorFromIsapiStatusResponse(string operation, Obnenex.Log log, Isapi.Response isapiResponse, bool ignoreNoResponseError = false)
		{
			if (isapiResponse == null)
			{
				if (ignoreNoResponseError)
				{
					Obnenex.Log.Info(log, string.Format("{0} {1} ignored missing or invalid response", Device.GetNameAndIPAddress(), operation));
					return null;
				}
				return LogError(new Obnenex.Error(Obnenex.Error.Codes.NoResponse, string.Format("{0} {1} failed: missing or invalid response", Device.GetNameAndIPAddress(), operation)), log);
			}
			if (isapiResponse.IsError())
			{
				return LogError(new Obnenex.Error(isapiResponse.Error.Code, string.Format("{0} {1} failed: response error: {2}", Device.GetNameAndIPAddress(), operation, isapiResponse.Error.GetMessageEx()), isapiResponse.Error.InnerException), log);
			}
			return null;
		}

		/// <summary>
		/// Uses Device.IPAddress, whereas the HTTP clients in SpiServices use Device.Hostname.
		/// </summary>
		Isapi.Client NewIsapiClient()
		{
			return new Isapi.Client(Device.IPAddress, Device.Port, Device.Username, Device.Password);
		}
	}
}
