/*
 * Sends system-level commands to the device over HTTP: reboot, firmware upload, configuration
 * backup and restore, factory reset and an NTP server test. Each static helper builds a request
 * through the Client and returns an Isapi Response, and a Response built with a null error is what
 * they return on success. Firmware update and configuration restore both finish by calling Reboot
 * when the device's status reply says a reboot is required. During a firmware upload a helper
 * thread polls the upgrade status once per Idle call and pushes a percentage into the request's
 * Progress, which raises ProgressUpdated when the value changes.
 */
using System;
using System.IO;
using Obnenex;
using ObnenexHttp = Obnenex.Http;

namespace Isapi
{
	namespace Ipmd
	{
		public static class Commands
		{
			/// <summary>
			/// configurationData is used with GET for backup and with PUT for restore.
			/// </summary>
			const string Uri_Reboot = "/ISAPI/System/reboot";
			const string Uri_UpdateFirmware = "/ISAPI/System/updateFirmware";
			const string Uri_ConfigurationData = "/ISAPI/System/configurationData";
			const string Uri_FactoryReset = "/ISAPI/System/factoryReset";

			/// <summary>
			/// Sends a PUT with no body and returns the device's status reply as is; UpdateFirmware
			/// and RestoreConfiguration also call this when the device asks for a reboot.
			/// </summary>
			public static Response Reboot(Client client)
			{
				var httpRequest = client.NewHttpRequest(ObnenexHttp.Methods.Put, Uri_Reboot);
				var response = Client.GetStatusResponse(httpRequest);
				return response;
			}

			/// <summary>
			/// The request object is created here and not exposed, so ProgressUpdated cannot be
			/// subscribed to through this wrapper; construct UpdateFirmwareRequest directly to get
			/// progress events.
			/// </summary>
			public static Response UpdateFirmware(Client client, string filename, Log log = null)
			{
				var request = new UpdateFirmwareRequest(client, filename);
				var response = request.GetResponse(log);
				return response;
			}

			/// <summary>
			/// One firmware upload: GetResponse blocks until the upload and any follow-up reboot
			/// are done, and Progress is fed by the polling thread while it runs.
			/// </summary>
			public class UpdateFirmwareRequest
			{
				public event ProgressUpdatedEventHandler ProgressUpdated;

				private Client _client;
				private string _filename;
				/// <summary>
				/// Holds the polling thread only while GetResponse is uploading; it is cleared
				/// afterwards.
				/// </summary>
				private GetUpgradeStatusThread _getUpgradeStatusThread = null;
				private int _progress = 0;

				public UpdateFirmwareRequest(Client client, string filename)
				{
					_client = client;
					_filename = filename;
				}

				/// <summary>
				/// Polls the device's upgrade status and converts it into Progress values on the
				/// owning request, using a small state machine.
				/// </summary>
				private class GetUpgradeStatusThread : MyThread
				{
					public enum States
					{
						Idle,
						Upgrading,
						Finished,
					}

					private UpdateFirmwareRequest _owner;
					private Client _client;
					private States _state;
					private UpgradeStatus _upgradeStatus = null;

					/// <summary>
					/// ThreadIdle is handed to the base as the idle callback; it casts back to this
					/// type to reach the instance state.
					/// </summary>
					public GetUpgradeStatusThread(UpdateFirmwareRequest owner, Client client) : base("GetUpgradeStatus", null, ThreadIdle, null, null, -1)
					{
						_owner = owner;
						_client = client;
						_state = States.Idle;
					}

					static void ThreadIdle(MyThread thread)
					{
						(thread as GetUpgradeStatusThread).Idle();
					}

					/// <summary>
					/// Replaces _upgradeStatus only when the reply is the typed success response;
					/// error replies arrive as a plain Isapi.Response, and the previous status is
					/// kept.
					/// </summary>
					bool GetUpgradeStatus()
					{
						var response = UpgradeStatus.Get(_client);

						if (response == null) {
							return false;
						}

						if (!(response is UpgradeStatus.GetRequest.Response)) {
							return false;
						}

						_upgradeStatus = (response as UpgradeStatus.GetRequest.Response).Data;
						return true;
					}

					/// <summary>
					/// Runs one poll: wait one second, refresh the status, then step the state
					/// machine. Idle moves to Upgrading once the device reports upgrading,
					/// Upgrading moves to Finished when the flag clears, and Finished returns to
					/// Upgrading if the flag is set again.
					/// </summary>
					void Idle()
					{
						System.Threading.Thread.Sleep(1000);

						// The result is ignored; after a failed poll the last known status is
						// evaluated again.
						GetUpgradeStatus();

						switch (_state) {
							case States.Idle:
								if (_upgradeStatus != null) {
									if (_upgradeStatus.upgrading) {
										_state = States.Upgrading;
										Progress = _upgradeStatus.percent;
									}
									else {
										// Until the device reports an upgrade in progress,
										// progress cycles as a sign of life: starting from 0 it
										// goes 1, 2, …, 10, then back to 1.
										if (Progress < 10) {
											Progress += 1;
										}
										else {
											Progress = 1;
										}
									}
								}
								break;

							case States.Upgrading:
								if (_upgradeStatus.upgrading) {
									Progress = _upgradeStatus.percent;
								}
								else {
									_state = States.Finished;
								}
								break;

							case States.Finished:
								if (_upgradeStatus.upgrading) {
									_state = States.Upgrading;
									Progress = _upgradeStatus.percent;
								}
								break;
						}
					}

					/// <summary>
					/// Goes through the owner so that events fire. Any exception, such as one
					/// thrown by a ProgressUpdated handler, is swallowed so that polling continues,
					/// and the getter reports 0 if reading fails.
					/// </summary>
					int Progress
					{
						get
						{
							try {
								return _owner.Progress;
							}
							catch {
								return 0;
							}
						}

						set
						{
							try {
								_owner.Progress = value;
							}
							catch {
							}
						}
					}
				}

				/// <summary>
				/// Reads the firmware file, uploads it while polling runs, stops polling, reboots
				/// the device if it asked for a reboot, then logs the result and returns it. Any
				/// error recorded along the way becomes the returned Response.
				/// </summary>
				public Response GetResponse(Log log = null)
				{
					Response response = null;

					// Read the firmware desription file
					byte[] bytes;
					try {
						// The whole file is loaded before polling starts, so an unreadable file
						// returns an error without any network traffic.
						bytes = File.ReadAllBytes(_filename);
					}
					catch (Exception catchedException) {
						response = new Response(new Obnenex.Error(Obnenex.Error.Codes.Fail, string.Format("Failed to read file {0}", _filename), catchedException));
						Log.Error(log, response.ToString());
						return response;
					}

					bool deviceSentConfirmation = false;
					// Leaving the using block disposes the thread. Stop is called first, and any
					// exception it throws is ignored, so a failed upload still stops polling.
					using (_getUpgradeStatusThread = new GetUpgradeStatusThread(this, _client)) {
						// Polling is started before the PUT so that progress is reported while the
						// upload is in progress.
						_getUpgradeStatusThread.Start();

						try {
							// Send file
							var httpRequest = _client.NewHttpRequest(ObnenexHttp.Methods.Put, Uri_UpdateFirmware, new ObnenexHttp.Client.BinaryContent(bytes));
							var httpResponse = Client.GetStatusResponse(httpRequest);

							// A reply that requests a reboot counts as confirmation, and the
							// normal status check is skipped for it.
							deviceSentConfirmation = ResponseStatus.IsRebootRequired(httpResponse);

							// If the device says it needs to reboot, it's possible that it now is rebooting, doing the upgrade.
							if (!deviceSentConfirmation) {
								var statusCheckError = ResponseStatus.CheckResponseStatus(httpResponse);
								if (Obnenex.Error.IsError(statusCheckError)) {
									response = new Response(statusCheckError);
								}
							}
						}
						catch (Exception catchedException) {
							// An exception during the upload becomes a Fail response, but the code
							// still goes on to stop the polling thread.
							response = new Response(new Obnenex.Error(Obnenex.Error.Codes.Fail, "Failed to send firmware", catchedException));
						}

						try {
							_getUpgradeStatusThread.Stop();
						}
						catch {
						}
					}
					// Clears the field so the request no longer refers to the disposed thread.
					_getUpgradeStatusThread = null;


					// The reboot is sent only after polling has stopped; any status error from it
					// replaces the result.
					if (deviceSentConfirmation) {
						var rebootResponse = Reboot(_client);
						var statusCheckError = ResponseStatus.CheckResponseStatus(rebootResponse);
						if (Obnenex.Error.IsError(statusCheckError)) {
							response = new Response(statusCheckError);
						}
					}

					// If no step recorded an error, the result is success.
					if (response == null) {
						response = new Response(null);
					}

					if (response.IsOK()) {
						Log.Info(log, response.ToString());
					}
					else {
						Log.Error(log, response.ToString());
					}

					return response;
				}

				/**
				 * Progress. Zero to start, 100 when done
				 */
				public int Progress
				{
					get
					{
						return _progress;
					}
					// ProgressUpdated is raised only when the value changes, so the poller setting
					// the same percent on every call raises a single event. Handlers run on
					// whichever thread sets the value.
					set
					{
						if (_progress != value) {
							_progress = value;
							if (ProgressUpdated != null) {
								ProgressUpdated(this, new ProgressUpdatedEventArgs(_progress));
							}
						}
					}
				}

				public class ProgressUpdatedEventArgs
				{
					public int Progress { get; protected set; }

					public ProgressUpdatedEventArgs(int progress)
					{
						Progress = progress;
					}
				}

				public delegate void ProgressUpdatedEventHandler(object sender, ProgressUpdatedEventArgs e);
			}

			/// <summary>
			/// Downloads the configuration with GET and writes the raw bytes to filename,
			/// overwriting the file. On failure it returns Timeout (no reply), or Fail (reading the
			/// body or writing the file) with the caught exception attached.
			/// </summary>
			public static Response BackupConfiguration(Client client, string filename)
			{
				var httpRequest = client.NewHttpRequest(ObnenexHttp.Methods.Get, Uri_ConfigurationData);

				Exception catchedException;
				var httpResponse = httpRequest.GetResponse(out catchedException);

				if (httpResponse == null) {
					return new Response(new Obnenex.Error(Obnenex.Error.Codes.Timeout));
				}

				byte[] bytes = null;
				try {
					bytes = httpResponse.AsBytes();
				}
				catch (Exception catchedException_) {
					return new Response(new Obnenex.Error(Obnenex.Error.Codes.Fail, "Failed to receive configuration data", catchedException_));
				}

				try {
					File.WriteAllBytes(filename, bytes);
				}
				catch (Exception catchedException_) {
					return new Response(new Obnenex.Error(Obnenex.Error.Codes.Fail, string.Format("Failed to write backup file {0}", filename), catchedException_));
				}

				return new Response(null);
			}

			/// <summary>
			/// Uploads a backup file with PUT. If the device asks for a reboot, the reboot is sent
			/// and its outcome becomes the result.
			/// </summary>
			public static Response RestoreConfiguration(Client client, string filename)
			{
				byte[] bytes;
				try {
					bytes = File.ReadAllBytes(filename);
				}
				catch (Exception catchedException) {
					return new Response(new Obnenex.Error(Obnenex.Error.Codes.Fail, string.Format("Failed to read backup file {0}", filename), catchedException));
				}

				var httpRequest = client.NewHttpRequest(ObnenexHttp.Methods.Put, Uri_ConfigurationData, new ObnenexHttp.Client.BinaryContent(bytes));
				var response = Client.GetStatusResponse(httpRequest);

				// A null status reply is reported as Timeout.
				if (response == null) {
					return new Response(new Obnenex.Error(Obnenex.Error.Codes.Timeout, string.Format("No response received at restore configuration operation")));
				}

				// On the reboot path the result reflects only the reboot call: a null reply or an
				// error becomes Fail, and otherwise a plain success Response is returned.
				if (ResponseStatus.IsRebootRequired(response)) {
					var rebootResponse = Reboot(client);

					if (rebootResponse == null) {
						return new Response(new Obnenex.Error(Obnenex.Error.Codes.Fail, string.Format("Reboot instruction did not return response")));
					}

					if (Response.IsError(rebootResponse.Error)) {
						return new Response(new Obnenex.Error(Obnenex.Error.Codes.Fail, string.Format("Failed to reboot device after restore configuration")));
					}

					return new Response(null);
				}

				// Otherwise the device's own status reply is returned unchanged, including any
				// error it carries.
				return response;
			}

			/// <summary>
			/// The query string selects the reset depth. For example, keepNetworkSettings true
			/// gives "/ISAPI/System/factoryReset?basic", and false gives "?full".
			/// </summary>
			public static Response FactoryReset(Client client, bool keepNetworkSettings = false)
			{
				string uri = string.Format("{0}?{1}", Uri_FactoryReset, keepNetworkSettings ? "basic" : "full");
				var httpRequest = client.NewHttpRequest(ObnenexHttp.Methods.Put, uri);
				var response = Client.GetStatusResponse(httpRequest);

				return response;
			}

			public static Response NtpTest(Client client, NtpTestDescription ntpTestDescription)
			{
				var request = new NtpTestRequest(client, ntpTestDescription);
				var response = request.GetResponse();
				return response;
			}

			/// <summary>
			/// POSTs an NTP server description as XML and decodes the device's test result into a
			/// typed Response.
			/// </summary>
			public class NtpTestRequest : Request
			{
				public const string Uri = "/ISAPI/System/time/ntpServers/test";

				/// <summary>
				/// The description is posted as the body, so the given server is the one tested.
				/// </summary>
				public NtpTestRequest(Client client, NtpTestDescription ntpTestDescription) : base(client, client.NewHttpRequest(ObnenexHttp.Methods.Post, Uri, new ObnenexHttp.Client.TextContent(Encode(ntpTestDescription))))
				{
				}

				/// <summary>
				/// Serializes the description into a new XML document and returns it as text with
				/// the false flag passed to WriteText.
				/// </summary>
				private static string Encode(NtpTestDescription ntpTestDescription)
				{
					var xml = new Obnenex.MyXml();
					NtpTestDescription.Encode(ntpTestDescription, xml.Root);
					return xml.WriteText(false);
				}

				/// <summary>
				/// An error from the base request is passed through with its error. A body that
				/// does not parse as XML, or does not decode as an NtpTestResult, becomes
				/// BadFormat.
				/// </summary>
				public override Isapi.Response GetResponse(out Exception catchedException)
				{
					using (var baseResponse = base.GetResponse(out catchedException)) {
						if (!baseResponse.IsOK()) {
							var errorResponse = new Isapi.Response(baseResponse.Error);
							return errorResponse;
						}

						// The body text is read inside the using block, before the base response
						// is disposed.
						var text = (baseResponse as HttpResponse).Data.AsString();

						var ntpTestResult = Decode(text);

						if (ntpTestResult == null) {
							var errorResponse = new Isapi.Response(new Obnenex.Error(Obnenex.Error.Codes.BadFormat));
							return errorResponse;
						}

						var response = new Response(ntpTestResult);
						return response;
					}
				}

				static private NtpTestResult Decode(string text)
				{
					var xml = new Obnenex.MyXml(null);

					if (!xml.ReadText(text)) {
						return null;
					}

					var data = NtpTestResult.Decode(xml.Root);
					return data;
				}

				/// <summary>
				/// Hides the inherited Response name inside this request, so GetResponse returns
				/// this typed subclass on success and a plain Isapi.Response on error.
				/// </summary>
				public new class Response : Isapi.Response
				{
					private NtpTestResult _data;

					public Response(NtpTestResult data) : base(null)
					{
						_data = data;
					}

					public NtpTestResult Data
					{
						get
						{
							return _data;
						}
					}
				}
			}
		}
	}
}
