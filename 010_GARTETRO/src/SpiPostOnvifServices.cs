/*
 * Drives the device through plain HTTP CGI requests, using the shared cached client from
 * GetHttpClient. Backup downloads the configuration and writes it to a fixed file name, which
 * restore later reads back from the same folder and posts to the device. Settings such as
 * KeepAlive or ContentType set here stay on the cached client for later calls. Success is judged
 * differently for each operation: password change and factory reset accept any non-null response,
 * restore expects an OK-style text reply, and firmware upgrade parses an XML result through
 * CheckResponse.
 */
using System;
using System.IO;
using Path = System.IO.Path;
using System.Collections.Generic;
using Obnenex;
using Http = Obnenex.Http;

namespace GARTETRO
{
	public class SpiPostOnvifServices : SpiSpiServices
	{
		/// <summary>
		/// Backup and restore share this name, so both use the same file under the folder.
		/// </summary>
		const string BackupFilename = "backup";

		public SpiPostOnvifServices(SpiDriver driver) : base(driver)
		{
		}

		public override Obnenex.Error ChangePassword(string newPassword, Obnenex.Log log = null)
		{
			var httpClient = GetHttpClient();
			// Username and password are percent-escaped so characters such as '&',
			// '#' or '+' stay part of the values.
			var relativeUrl = String.Format("/params/set.cgi?Services.UserManagement.StoreUser=[],[{0},Admin,{1}]", Uri.EscapeDataString(Device.Username ?? ""), Uri.EscapeDataString(newPassword ?? ""));
			Exception error;
			using (var response = httpClient.Get(relativeUrl, out error))
			{
				if (response == null)
				{
					// Only a missing response counts as failure; the exception reported by Get
					// becomes the inner exception, and the reply body is not inspected.
					return LogError(new Error(Error.Codes.NoResponse, null, error), log);
				}
				return null;
			}
		}

		public override bool CanBackupToFolder(string folder)
		{
			return true;
		}

		public override Obnenex.Error BackupToFolder(string folder, Obnenex.Log log = null)
		{
			var httpClient = GetHttpClient();
			var relativeUrl = string.Format("/backup/backup.cgi");
			// Set on the cached client and left set for later calls that go through GetHttpClient.
			httpClient.KeepAlive = true;
			Exception error;
			using (var response = httpClient.Get(relativeUrl, out error, int.MinValue))
			{
				if (response == null)
				{
					return LogError(new Error(Error.Codes.NoResponse, null, error), log);
				}
				byte[] data = response.AsBytes();
				// An empty download counts as invalid, so no zero-byte backup file is written.
				if (data == null || data.Length == 0)
				{
					return LogError(new Error(Error.Codes.ResponseInvalid, null, error), log);
				}
				// WriteBinaryFile uses File.Create, so any existing file with this name is
				// replaced.
				var filename = Path.Combine(folder, BackupFilename);
				if (!WriteBinaryFile(filename, data, log))
				{
					return LogError(new Error(Error.Codes.Exception, string.Format("Failed to backup {0}", Device.GetNameAndIPAddress())), log);
				}
				return null;
			}
		}

		public override Obnenex.Error RestoreFromFolder(string folder, bool keepNetworkSettings, bool keepCertificates, Obnenex.Log log = null)
		{
			var filename = Path.Combine(folder, BackupFilename);
			// Checked before reading so a missing backup gives a clear message; ReadBinaryFile
			// also returns null for an empty file.
			if (!File.Exists(filename))
			{
				return LogError(new Error(Error.Codes.Exception, string.Format("File {0} not found", filename)), log);
			}
			byte[] data = ReadBinaryFile(filename);
			if (data == null)
			{
				return LogError(new Error(Error.Codes.Exception, string.Format("Failed to read file {0}", filename)), log);
			}
			const string ContentType = "application/x-www-form-urlencoded";
			// bool.ToString gives True or False, which is lowered for the query, e.g.
			// keepnetwork=true&keepcertificates=false.
			string url = string.Format("/restore/restore.cgi?keepnetwork={0}&keepcertificates={1}", keepNetworkSettings.ToString().ToLower(), keepCertificates.ToString().ToLower());
			var httpClient = GetHttpClient();
			// ContentType stays set on the cached client after this call.
			httpClient.ContentType = ContentType;
			Exception error;
			using (var httpResponse = httpClient.Post(url, data, out error, int.MinValue))
			{
				if (httpResponse == null)
				{
					return LogError(new Error(Error.Codes.NoResponse, null, error), log);
				}

				string result = httpResponse.AsString().Trim();
				if (String.IsNullOrEmpty(result))
				{
					return LogError(new Error(Error.Codes.ResponseInvalid, null, error), log);
				}
				// Strips one pair of surrounding quotes: the reply OK in double quotes, four
				// characters, becomes OK. A bare pair of quotes has length 2 and is left as is.
				if (result.Length > 2 && result[0] == '"' && result[result.Length-1] == '"')
				{
					result = result.Substring(1, result.Length - 2);
				}
				// The comparison is case-insensitive through ToLower. Only ok or restore in
				// progress count as success; any other text is returned as the error message.
				if (result.ToLower() != "ok" && result.ToLower() != "restore in progress")
				{
					return LogError(new Error(Error.Codes.Exception, string.Format("{0} returns {1}", Device.GetNameAndIPAddress(), result)), log);
				}
				Obnenex.Log.Info(log, string.Format("{0} returns {1}", Device.GetNameAndIPAddress(), result));
				return null;
			}
		}

		public override bool CanUpgradeFirmwareFromFile(string filename)
		{
			return true;
		}

		public override Obnenex.Error UpgradeFirmwareFromFile(string filename, Obnenex.Log log = null)
		{
			// Passing log lets read failures, such as an empty file, show up in the caller's log
			// before the generic error.
			byte[] data = ReadBinaryFile(filename, log);
			if (data == null)
			{
				return LogError(new Error(Error.Codes.Exception, "Invalid firmware file"), log);
			}
			var httpClient = GetHttpClient();
			var relativeUrl = string.Format("/firmware/upgrade.cgi");
			httpClient.KeepAlive = true;
			Obnenex.Log.Info(log, string.Format("{0}: upgrade firmware from file {1}", Device.GetNameAndIPAddress(), filename));
			httpClient.AllowWriteStreamBuffering = true;
			// At most one automatic redirect is followed.
			httpClient.MaximumAutomaticRedirections = 1;
			httpClient.AllowAutoRedirect = true;
			Exception error;
			// The form carries two parts in this order: the firmware bytes as a binary part, then
			// a text part, with names and values sent as given.
			Http.Part part1 = new Http.BinaryPart("filename", "uImage_userland", data);
			Http.Part part2 = new Http.TextPart("upgradefw", null, "3");
			var multiPart = new Http.MultiPart(new List<Http.Part> { part1, part2 });
			// Upload progress is routed into Progress, which notifies the delegate registered with
			// SetProgressDelegate.
			using (var httpResponse = httpClient.Post(relativeUrl, multiPart, out error, 180000, UpgradeFirmwareFromFileProgress))
			{
				if (httpResponse == null)
				{
					return LogError(new Obnenex.Error(Obnenex.Error.Codes.NoResponse, null, error), log);
				}
				// A non-null HTTP response is not enough here; the body must be an XML result
				// whose status is success.
				return CheckResponse(httpResponse.AsStringList(), log);
			}
		}

		void UpgradeFirmwareFromFileProgress(int progress)
		{
			Progress = progress;
		}

		/// <summary>
		/// Parses the reply as XML with a result root, reads status, reboot, message and timestamp
		/// in that order, and logs the values it finds on one info line. The first problem found is
		/// returned, so a non-success status wins over later missing nodes. Example: status Failed
		/// with no message node gives the error Status = Failed, while status success with no
		/// reboot node gives the missing reboot node error. Null lines or non-XML text return an
		/// error at once.
		/// </summary>
		Obnenex.Error CheckResponse(List<string> responseLines, Obnenex.Log log = null)
		{
			Obnenex.Error firstError = null;
			if (responseLines != null)
			{
				var responseText = new StringList(responseLines);
				var xml = new MyXml(null);
				if (xml.ReadText(responseText.Text))
				{
					if (xml.Root.Name == "result")
					{
						var status = new System.Text.StringBuilder();
						var node1 = xml.Root.GetChild("status");
						if (node1 != null)
						{
							string value = node1.Value;
							string text = string.Format("Status = {0}", value);
							status.AppendFormat("{0}{1}", status.Length > 0 ? ", " : "", text);
							// The status check is case-insensitive, so Success and SUCCESS both
							// clear the error.
							firstError = value.ToLower() == "success" ? null : new Obnenex.Error(Obnenex.Error.Codes.Exception, text);
						}
						else
						{
							string text = string.Format("Invalid response: missing status node");
							Obnenex.Log.Warning(log, string.Format("{0}: {1}", Device.GetNameAndIPAddress(), text));
							firstError = new Obnenex.Error(Obnenex.Error.Codes.Exception, text);
						}
						var node2 = xml.Root.GetChild("reboot");
						if (node2 != null)
						{
							string value = node2.Value;
							string text = string.Format("Reboot = {0}", value);
							status.AppendFormat("{0}{1}", status.Length > 0 ? ", " : "", text);
						}
						else
						{
							string text = string.Format("Invalid response: missing reboot node");
							Obnenex.Log.Warning(log, string.Format("{0}: {1}", Device.GetNameAndIPAddress(), text));
							firstError = firstError == null ? new Obnenex.Error(Obnenex.Error.Codes.Exception, text) : firstError;
						}
						var node3 = xml.Root.GetChild("message");
						if (node3 != null)
						{
							string value = node3.Value;
							string text = string.Format("Message = {0}", value);
							status.AppendFormat("{0}{1}", status.Length > 0 ? ", " : "", text);
						}
						else
						{
							string text = string.Format("Invalid response: missing message node");
							Obnenex.Log.Warning(log, string.Format("{0}: {1}", Device.GetNameAndIPAddress(), text));
							firstError = firstError == null ? new Obnenex.Error(Obnenex.Error.Codes.Exception, text) : firstError;
						}
						var node4 = xml.Root.GetChild("timestamp");
						if (node4 != null)
						{
							string value = node4.Value;
							string text = string.Format("Timestamp = {0}", value);
							status.AppendFormat("{0}{1}", status.Length > 0 ? ", " : "", text);
						}
						else
						{
							string text = string.Format("Invalid response: missing timestamp node");
							Obnenex.Log.Warning(log, string.Format("{0}: {1}", Device.GetNameAndIPAddress(), text));
							firstError = firstError == null ? new Obnenex.Error(Obnenex.Error.Codes.Exception, text) : firstError;
						}
						Obnenex.Log.Info(log, string.Format("{0}: {1}", Device.GetNameAndIPAddress(), status.ToString()));
					}
					else
					{
						string text = string.Format("Invalid response: missing result node");
						Obnenex.Log.Warning(log, string.Format("{0}: {1}", Device.GetNameAndIPAddress(), string.Format(text)));
						// firstError is still null on this path, so this always sets the missing
						// result node error.
						firstError = firstError == null ? new Obnenex.Error(Obnenex.Error.Codes.Exception, text) : firstError;
					}
				}
				else
				{
					string text = string.Format("Invalid response: not xml node");
					Obnenex.Log.Warning(log, string.Format("{0}: {1}", Device.GetNameAndIPAddress(), text));
					firstError = new Obnenex.Error(Obnenex.Error.Codes.Exception, text);
				}
			}
			else
			{
				string message = string.Format("Invalid response: missing response");
				Obnenex.Log.Warning(log, string.Format("{0}: {1}", Device.GetNameAndIPAddress(), string.Format("Invalid response: missing response")));
				firstError = new Obnenex.Error(Obnenex.Error.Codes.Exception, message);
			}
			return firstError;
		}

		public override Obnenex.Error FactoryDefaults(bool keepNetworkSettings, Obnenex.Log log = null)
		{
			var httpClient = GetHttpClient();
			var relativeUrl = "/params/json.cgi";
			// keepNetworkSettings only chooses which of these two JSON bodies is sent as the
			// General.Reset value.
			var body = keepNetworkSettings ? "{\"General\":{\"Reset\":\"User defaults + reboot\"}}" : "{\"General\":{\"Reset\":\"User and network defaults + reboot\"}}";
			Exception error;
			using (var response = httpClient.Post(relativeUrl, body, out error))
			{
				if (response == null)
				{
					return LogError(new Error(Error.Codes.NoResponse, null, error), log);
				}
				// Any non-null response is taken as success; the reply body is not checked.
				return null;
			}
		}
	}
}
