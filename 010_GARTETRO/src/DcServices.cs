/*
 * Drives maintenance operations on one networked device over HTTP: changing its password,
 * downloading and restoring a configuration backup, factory resets, and a firmware upgrade driven
 * by rules. Each operation reads the device from the owning driver and calls fixed CGI paths. It
 * uses either the cached Obnenex HTTP client, which is rebuilt whenever the device credentials
 * change, or DcWebClient, a WebClient subclass with a per-request timeout and retries. The
 * firmware upgrade reads the current versions with the nested VersionInfo parser and asks
 * DcUpgradeRules for an ordered list of actions. It runs those actions in turn; they share the
 * _rebootRequired flag and report percentage progress through an optional delegate. Most failures
 * come back as Obnenex.Error objects that LogError has already written to the caller's log and to
 * the system log.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.IO;
using Path = System.IO.Path;
using System.Text;
using Obnenex;
using static Obnenex.Http;
using Response = Obnenex.Http.Response;

namespace GARTETRO
{
    /// <summary>
    /// Each operation reaches the device through the driver given to the constructor, so it works
    /// on whatever Device that driver holds at the moment of the call. The instance has its own
    /// mutable state: the cached HTTP client, the progress value and the reboot flag. Operations on
    /// one instance share that state.
    /// </summary>
    public class DcServices
    {
        //-----------------------------------------------------
        public DcServices(DcDriver driver)
        {
            // The driver must not be null, because the Device property dereferences it on every
            // access.
            _driver = driver;
        }

        /// <summary>
        /// Registers the callback that the Progress setter invokes with the new value. The setter
        /// calls it only when the value actually changes, and passing null turns reporting off.
        /// </summary>
        public void SetProgressDelegate( ProgressDelegate progressDelegate )
        {
            _progressDelegate = progressDelegate;
        }

        public ProgressDelegate GetProgressDelegate()
        {
            return _progressDelegate;
        }

        //-----------------------------------------------------
        public virtual Obnenex.Error ChangePassword(string newPassword, Obnenex.Log log = null)
        {
            // Sends a GET to security.cgi with the device's current username and the new password.
            // The shared {1} placeholder puts the password into both security_userpass_0 and
            // confirm. Both values are URI-escaped, and null becomes an empty string. Success
            // means only that some response arrived within 3000 ms; the body is not checked. The
            // stored Device.Password is left unchanged here, so a caller that needs it updated,
            // such as ExecuteFactoryDefaultAction, sets it itself.
            Obnenex.Http.Client client = GetHttpClient();
            string path = string.Format("/cgi-bin/security.cgi?security_user={0}&security_userpass_0={1}&confirm={1}", Uri.EscapeDataString(Device.Username ?? string.Empty), Uri.EscapeDataString(newPassword ?? string.Empty) );
            Exception exception;
            using (Response response = client.Get(path, out exception, 3000))
            {
                if (response == null)
                {
                    return LogError(new Obnenex.Error(Obnenex.Error.Codes.Http, null, exception), log);
                }
                // Returns null for success, as every Error-returning operation in this class does;
                // a non-null result is the error that was logged.
                return null;
            }
        }

        //-----------------------------------------------------
        public virtual bool CanBackupToFolder(string folder)
        {
            // Reports yes for any folder. The folder is only really used when BackupToFolder
            // writes the file, and a bad path fails there.
            return true;
        }

        /// <summary>
        /// Takes a backup in two GETs over one client. First exportconfig.cgi is requested, and
        /// only the arrival of a response is checked. Then the file named by BackupFilename is
        /// downloaded from /lang1/linktgz/ and written to the folder under the same name. The
        /// result is null on success or a logged error. That error is Http when a request got no
        /// response, UnexpectedResponse for an empty download, and UnspecifiedError when the local
        /// file could not be written.
        /// </summary>
        public virtual Obnenex.Error BackupToFolder(string folder, Obnenex.Log log = null)
        {
            Obnenex.Http.Client client = GetHttpClient();
            // Keep-alive lets both GETs reuse one connection. The setting stays on the shared
            // cached client for later calls, until changed credentials make GetHttpClient build a
            // new client.
            client.KeepAlive = true;

            //
            //  Fetch the configuration file data
            //
            Exception exception;
            {
                // The body of this response is disposed unread; only a null response, meaning the
                // request failed, stops the backup.
                string exportPath = "/cgi-bin/exportconfig.cgi";
                using (Response response = client.Get(exportPath, out exception, int.MinValue))
                {
                    if (response == null)
                    {
                        return LogError(new Obnenex.Error(Obnenex.Error.Codes.Http, null, exception), log);
                    }
                }
            }

            byte[] data = null;
            {
                string backupPath = string.Format("/lang1/linktgz/{0}", BackupFilename);
                using (Response response = client.Get(backupPath, out exception, int.MinValue))
                {
                    if (response == null)
                    {
                        return LogError(new Obnenex.Error(Obnenex.Error.Codes.Http, null, exception), log);
                    }
                    // The whole file is held in memory. A null or zero-length body is reported as
                    // UnexpectedResponse, so no empty backup file is ever written.
                    data = response.AsBytes();
                    if (data == null || data.Length == 0)
                    {
                        return LogError(new Obnenex.Error(Obnenex.Error.Codes.UnexpectedResponse, null, exception), log);
                    }
                }
            }

            // WriteBinaryFile uses File.Create, so an existing backup of the same name in the
            // folder is replaced.
            string filename = Path.Combine(folder, BackupFilename);
            if (!WriteBinaryFile(filename, data, log))
            {
                return LogError(new Obnenex.Error(Obnenex.Error.Codes.UnspecifiedError, string.Format("Failed to write file {0}", filename ), null), log);
            }

            return null;
        }

        /// <summary>
        /// Restores a saved backup by POSTing it to upgradeconfig.cgi as a multipart body. A
        /// request to keep network settings is refused at once with InvalidArgument, before any
        /// file or network access; keepCertificates is not read. The file must exist in the folder
        /// under BackupFilename and be non-empty. The reply lines go to CheckResponse, whose result
        /// is returned.
        /// </summary>
        public virtual Obnenex.Error RestoreFromFolder(string folder, bool keepNetworkSettings, bool keepCertificates, Obnenex.Log log = null)
        {
            //
            //  Keep Network Settings: Yes or No
            //
            if( keepNetworkSettings )
            {
                return LogError(new Obnenex.Error(Obnenex.Error.Codes.InvalidArgument, string.Format("Can't restore and keep the network settings." ), null), log);
            }

            //
            //  Find the configuration file
            //
            string filename = Path.Combine(folder, BackupFilename);
            // Existence is checked first so that a missing file gets its own message, separate
            // from the read failure below.
            if (!File.Exists(filename))
            {
                return LogError(new Obnenex.Error(Obnenex.Error.Codes.UnspecifiedError, string.Format("File {0} not found", filename), null), log);
            }

            //
            //  Read the configuration file
            //
            byte[] data = ReadBinaryFile(filename);
            if (data == null)
            {
                return LogError(new Obnenex.Error(Obnenex.Error.Codes.UnspecifiedError, string.Format("Failed to read file {0}", filename), null), log);
            }

            //
            //  Connect to the DC
            //
            Obnenex.Http.Client client = GetHttpClient();

            //
            //  Upload to the DC
            //
            string dcPath = string.Format("/cgi-bin/upgradeconfig.cgi");
            // These four settings stay on the shared cached client after this call. Later requests
            // made through GetHttpClient still see them until a new client is created.
            client.KeepAlive = true;
            client.AllowWriteStreamBuffering = true;
            client.MaximumAutomaticRedirections = 1;
            client.AllowAutoRedirect = true;

            Exception exception;
            // The request body is a single part built from the full local path and the bytes just
            // read.
            Part part1 = new BinaryPart("filename", filename, data);
            MultiPart multipart = new MultiPart(new List<Part>() { part1 });
            Log.Info(log, string.Format("{0}: restore configuration from file {1}", Device.GetNameAndIPAddress(), filename), false);
            // The POST may take up to 120000 ms. RestoreFromFolderProgress is passed in as the
            // callback, and it forwards each value to Progress and so to any registered delegate.
            using (Response response = client.Post(dcPath, multipart, out exception, 120000, RestoreFromFolderProgress))
            {
                if (response == null)
                {
                    return LogError(new Obnenex.Error(Obnenex.Error.Codes.Http, null, exception), log);
                }
                // A response that arrived is not enough by itself; the restore counts as accepted
                // only if CheckResponse finds the expected page structure.
                return CheckResponse(response.AsStringList(), log);
            }
        }

        /// <summary>
        /// Runs during the restore POST. Because it goes through the Progress setter, a repeated
        /// value never reaches the delegate twice.
        /// </summary>
        void RestoreFromFolderProgress(int progress)
        {
            Progress = progress;
        }

        /// <summary>
        /// Judges a restore reply from its lines. It looks for the first line that, once trimmed
        /// and lower-cased, starts with "restore", and then for a later line starting with
        /// "&lt;html&gt;". It fails if either is missing or if nothing lies between them. Example:
        /// ["Restore done", "x.conf", "&lt;html&gt;"] gives begin 0 and end 2, so null is returned.
        /// ["Restore done", "&lt;html&gt;"] gives the [#noFiles] error. Failures are logged as
        /// warnings in the caller's log only, not through LogError.
        /// </summary>
        Obnenex.Error CheckResponse(List<string> responseLines, Obnenex.Log log = null)
        {
            Obnenex.Error error = null;

            if (responseLines != null)
            {
                StringList lines = new StringList(responseLines);

                string beginSearch = "restore";
                string endSearch = "<html>";
                int beginLineIndex = -1;
                int endLineIndex = -1;
                int lineIndex = 0;
                // The begin line is never tested for the end marker, because the else branch only
                // handles the lines after it.
                foreach (string line in lines.Lines)
                {
                    if (beginLineIndex < 0)
                    {
                        if (line.Trim().ToLower().StartsWith(beginSearch))
                        {
                            beginLineIndex = lineIndex;
                        }
                    }
                    else
                    {
                        if (endLineIndex < 0)
                        {
                            if (line.Trim().ToLower().StartsWith(endSearch))
                            {
                                endLineIndex = lineIndex;
                                // Stopping at the first end marker keeps endLineIndex at the
                                // earliest match. The missing increment of lineIndex does not
                                // matter once the loop has ended.
                                break;
                            }
                        }
                    }
                    ++lineIndex;
                }

                if (beginLineIndex < 0)
                {
                    string errorMessage = string.Format("Invalid response: possibly the backup file is invalid? [#beginLineIndex]" );
                    Log.Warning(log, string.Format("{0}: {1}", Device.GetNameAndIPAddress(), errorMessage ), false);
                    error = new Obnenex.Error(Obnenex.Error.Codes.UnspecifiedError, errorMessage, null);
                }
                else if (endLineIndex < 0)
                {
                    string errorMessage = string.Format("Invalid response: possibly the backup file is invalid? [#endLineIndex]");
                    Log.Warning(log, string.Format("{0}: {1}", Device.GetNameAndIPAddress(), errorMessage), false);
                    error = new Obnenex.Error(Obnenex.Error.Codes.UnspecifiedError, errorMessage, null);
                }
                else if (endLineIndex - 1 - beginLineIndex == 0)
                {
                    // Reached when the end marker directly follows the begin line. For begin 3 and
                    // end 4, 4 - 1 - 3 is 0, so no line was listed between them.
                    string errorMessage = string.Format("Invalid response: possibly the backup file is invalid? [#noFiles]");
                    Log.Warning(log, string.Format("{0}: {1}", Device.GetNameAndIPAddress(), errorMessage), false);
                    error = new Obnenex.Error(Obnenex.Error.Codes.UnspecifiedError, errorMessage, null);
                }
            }
            else
            {
                // A null list from AsStringList is reported here, separately from the case where a
                // response was missing altogether.
                string errorMessage = string.Format("Invalid response: missing response" );
                Log.Warning(log, string.Format("{0}: {1}", Device.GetNameAndIPAddress(), errorMessage), false);
                error = new Obnenex.Error(Obnenex.Error.Codes.UnspecifiedError, errorMessage, null);
            }

            return error;
        }

        //-----------------------------------------------------
        public virtual bool CanUpgradeFirmwareFromFolder(string folder)
        {
            // Reports yes for any folder. UpgradeFirmwareFromFolder checks that the directory
            // exists itself.
            return true;
        }

        /// <summary>
        /// Runs a firmware upgrade driven by rules, in a fixed order. It reads the device's current
        /// versions, then reads the rules from the folder. Next it asks the rules for the actions
        /// that match the model name, userland version and MAC address, and runs those actions one
        /// after another. Progress moves to 0, 5 and 10 during setup, and the remaining range is
        /// spread over the actions. A failing action does not stop the later ones; it only turns
        /// the final result into an UnspecifiedError.
        /// </summary>
        public virtual Obnenex.Error UpgradeFirmwareFromFolder(string folder, Obnenex.Log log = null)
        {
            if (!Directory.Exists(folder))
            {
                return LogError(new Obnenex.Error(Obnenex.Error.Codes.UnspecifiedError, string.Format("Directory {0} not found", folder), null), log);
            }

            //
            //  Progress
            //
            Progress = 0;

            //
            //  Current version info
            //
            VersionInfo versionInfo = new VersionInfo(Device);
            // VersionInfo.Read returns false only when none of its success tests held and no
            // userland version was found. In that case the run stops before any rule is consulted.
            if (!versionInfo.Read(log))
            {
                return LogError(new Obnenex.Error(Obnenex.Error.Codes.UnspecifiedError, string.Format("Failed to read version info"), null), log);
            }
            versionInfo.LogInfo(log);

            //
            //  Progress
            //
            Progress = 5;

            //
            //  Read the upgrade rules ini file
            //
            DcUpgradeRules upgradeRules = new DcUpgradeRules(log);
            // DcUpgradeRules is given the folder and loads its rules from there. A failure stops
            // the run before any action.
            if (!upgradeRules.ReadFile(folder))
            {
                return LogError(new Obnenex.Error(Obnenex.Error.Codes.UnspecifiedError, string.Format("Failed to read the upgrade rules file"), null), log);
            }

            //
            //  Progress
            //
            Progress = 10;

            //
            //  Firmware actions
            //
            string firmwareModelName = Device.ModelName;
            // The userland version is one of the three keys used to select a rule. It can be null
            // here, because Read also succeeds on mcu or on switch, main and module alone.
            string userland = versionInfo.Userland;
            string macAddress = Device.MacAddress;
            List<string> actions = upgradeRules.GetActions(firmwareModelName, userland, macAddress);
            // A null list means no rule matched. An empty list is accepted and leads straight to
            // Progress 100 and success.
            if (actions == null)
            {
                return LogError(new Obnenex.Error(Obnenex.Error.Codes.UnspecifiedError, string.Format("No upgrade rule found for model {0}, version {1}", firmwareModelName, userland), null), log);
            }

            //
            //  Perform the actions
            //
            int progressStart = Progress;
            // During the loop, Progress runs from progressStart, which is 10 here, up to 100 in
            // equal steps. With 3 actions: after the first it is 10 + (int)(90 * 1 / 3) = 40,
            // after the second 70, and after the third 100.
            int actionCount = actions.Count;
            bool overallSuccess = true;
            // Cleared before the loop, so a "reboot" action only executes after a factory default
            // action or a successful firmware upload earlier in the same run.
            _rebootRequired = false;
            for (int actionIndex = 0; actionIndex < actionCount; ++actionIndex )
            {
                string action = actions[actionIndex];

                if (!Device.IsStarted())
                {
                    LogError(log, string.Format("Device is now Offline, aborting operation" ),true);
                    overallSuccess = false;
                }
                else if( !Device.IsConnected() )
                {
                    LogError(log, string.Format("Device is no longer Connected, aborting operation"), true);
                    overallSuccess = false;
                }

                // Actions are compared case-insensitively. "reboot" and "factorydefault" are named
                // actions. Any text with an '=' after its first character is treated as a firmware
                // upload, and anything else fails the run.
                if (action.ToLower() == "reboot")
                {
                    // When nothing has set the flag yet, the reboot is skipped and counts as
                    // success. The flag is not cleared after a reboot, so a later reboot action in
                    // the same run also executes.
                    if (_rebootRequired)
                    {
                        if (!ExecuteRebootAction(versionInfo, log))
                        {
                            overallSuccess = false;
                        }
                    }
                    else
                    {
                        LogInfo(log, string.Format("Ignoring Reboot instruction, not required at this time."), true );
                    }
                }
                else if (action.ToLower() == "factorydefault")
                {
                    if (!ExecuteFactoryDefaultAction(versionInfo, log))
                    {
                        overallSuccess = false;
                    }
                }
                else if (action.IndexOf('=') > 0)
                {
                    string firmwareFileType;
                    string firmwareFileVersion;
                    string firmwareFilename;
                    bool forcedWrite;
                    // The action text is passed to DcUpgradeRules.SplitUploadFirmwareFileAction,
                    // and its four outputs feed the upload below. The file name it yields is then
                    // combined with the upgrade folder.
                    DcUpgradeRules.SplitUploadFirmwareFileAction(action, out firmwareFileType, out firmwareFileVersion, out firmwareFilename, out forcedWrite);
                    string fullFirmwareFilename = Path.Combine(folder, firmwareFilename);
                    if (!ExecuteUploadFirmwareFileAction(versionInfo, firmwareFileType, firmwareFileVersion, fullFirmwareFilename, forcedWrite, log))
                    {
                        overallSuccess = false;
                    }
                }
                else
                {
                    // An unrecognised action is logged and fails the run, but the remaining
                    // actions are still executed.
                    LogError(log, string.Format("Cannot execute unknown action \"{0}\"", action ), true);
                    overallSuccess = false;
                }

                //
                //  Progress
                //
                Progress = progressStart + (int)((100 - progressStart) * (double)(actionIndex + 1) / actionCount);

            }

            //
            //  Progress
            //
            Progress = 100;

            // Progress reaches 100 even when the run failed. The returned error carries no message
            // of its own, because each failing step has already logged its details.
            if (!overallSuccess)
            {
                return LogError(new Obnenex.Error(Obnenex.Error.Codes.UnspecifiedError, null, null), log);
            }

            return null;
        }

        /// <summary>
        /// Requests restart.cgi with a 60000 ms timeout and up to 2 retries, then waits for the
        /// device to come back online. The wait happens even if the request threw, and a failed
        /// wait turns a successful request into failure. In simulation mode nothing is sent and the
        /// result is true at once.
        /// </summary>
        bool ExecuteRebootAction(VersionInfo versionInfo, Obnenex.Log log = null)
        {
            LogInfo(log, string.Format("Reboot"), true);
            if (SimulateUploadFirmwareFiles)
            {
                LogDebug(log, string.Format("-> simulation mode, success = true"), true);
                return true;
            }

            bool success = false;

            // The address is built from IPAddress and Port, whereas the cached HTTP client
            // connects by Hostname.
            string restartAddress = string.Format(@"http://{0}:{1}/cgi-bin/admin/restart.cgi", Device.IPAddress, Device.Port);

            using (DcWebClient webClient = new DcWebClient(this, log, 60000, DcWebClient.DefaultMaxErrorTimeToRetry, 2, DcWebClient.DefaultRetryDelay))
            {
                // Credentials are attached only when a username is set; otherwise the request is
                // sent without authentication.
                if (!string.IsNullOrEmpty(Device.Username))
                {
                    webClient.Credentials = new NetworkCredential(Device.Username, Device.Password);
                }

                try
                {
                    // This is DcWebClient's own retrying DownloadString. It rethrows once the
                    // retries are used up, or when an attempt failed after longer than
                    // MaxErrorTimeToRetry.
                    string downloadAnswer = webClient.DownloadString(restartAddress);
                    LogInfo(log, string.Format("-> response = {0}", downloadAnswer.Trim()), true);
                    success = true;
                }
                catch (Exception exception)
                {
                    LogError(log, string.Format("Reboot failed: exception: {0}", exception.Message), true);
                }
            }

            if (!WaitForDeviceBackOnline(versionInfo, log))
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Calls factorydefault.cgi, then switches the stored password to the factory default
        /// value, waits for the device, and sets the old password again through ChangePassword.
        /// Device.Password goes back to the old value only if that change succeeded.
        /// _rebootRequired is set whatever the outcome. Simulation mode skips all of this,
        /// including the flag.
        /// </summary>
        bool ExecuteFactoryDefaultAction(VersionInfo versionInfo, Obnenex.Log log = null)
        {
            LogInfo(log, string.Format("Restore factory defaults"), true);
            if (SimulateUploadFirmwareFiles)
            {
                LogDebug(log, string.Format("-> simulation mode, success = true"), true);
                return true;
            }

            //
            //  Record the current password
            //
            bool success = false;
            // Saved first, because Device.Password is overwritten further down.
            string oldPassword = Device.Password;

            //
            //  Restore default settings
            //
            string httpAddress = string.Format(@"http://{0}:{1}/cgi-bin/admin/factorydefault.cgi", Device.IPAddress, Device.Port);

            // This request gets 1 retry, whereas the reboot and prepare requests get 2.
            using (DcWebClient webClient = new DcWebClient(this, log, 60000, DcWebClient.DefaultMaxErrorTimeToRetry, 1, DcWebClient.DefaultRetryDelay))
            {
                if (!string.IsNullOrEmpty(Device.Username))
                {
                    webClient.Credentials = new NetworkCredential(Device.Username, Device.Password);
                }

                try
                {
                    string downloadAnswer = webClient.DownloadString(httpAddress);
                    LogInfo(log, string.Format("-> response = {0}", downloadAnswer.Trim()), true);
                    success = true;
                }
                catch (Exception exception)
                {
                    LogError(log, string.Format("Restore factory defaults failed: exception: {0}", exception.Message), true);
                }
            }

            //
            //  Restore default credentials
            //
            Device.Password = "1234";

            // From here on the device is addressed with the default password. GetHttpClient sees
            // the changed credentials and builds a new client for the ChangePassword call.
            if (!WaitForDeviceBackOnline(versionInfo, log))
            {
                success = false;
            }

            //
            //  Restore the password
            //
            if (ChangePassword(oldPassword, log) != null)
            {
                // If the change fails, Device.Password keeps the default value set above.
                success = false;
            }
            else
            {
                Device.Password = oldPassword;
            }

            //
            //  Remember to reboot if the firmware was updated
            //
            _rebootRequired = true;

            return success;
        }

        /// <summary>
        /// Runs one upload step. It decides whether the upload is needed, calls beforeupgrade.cgi,
        /// uploads the file, and waits for the device to return. A skipped upload counts as
        /// success. Only a completed wait sets _rebootRequired. A failed prepare is logged here;
        /// failed uploads and waits are logged inside their own methods.
        /// </summary>
        bool ExecuteUploadFirmwareFileAction(VersionInfo versionInfo, string firmwareFileType, string firmwareFileVersion, string firmwareFilename, bool forcedWrite, Obnenex.Log log = null)
        {
            LogInfo(log, string.Format("Upload {0} firmware file", firmwareFileType), true);
            bool success = false;
            if (IsUploadFirmwareFileNeeded(versionInfo, firmwareFileType, firmwareFileVersion, forcedWrite, log))
            {
                if (PrepareForUploadFirmwareFile(log))
                {
                    if (UploadFirmwareFile(firmwareFileType, firmwareFileVersion, firmwareFilename, log))
                    {
                        if (WaitForDeviceBackOnline(versionInfo, log))
                        {
                            success = true;
                            //
                            //  Remember to reboot if the firmware was updated
                            //
                            _rebootRequired = true;
                        }
                    }
                }
                else
                {
                    LogError(log, string.Format("Failed to upload {0} firmware file", firmwareFileType), true);
                }
            }
            else
            {
                LogInfo(log, string.Format("Upload {0} firmware file was Canceled", firmwareFileType), true);
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Decides whether to upload by comparing the version from the folder with the device's
        /// version. An upload is needed when version info is missing, when the folder gives no
        /// version, when the device has none for this type, or when the two strings differ. Equal
        /// versions are skipped only while UploadDifferentFirmwareFilesOnly is true and the action
        /// is not forced. Example: device main "1.2", folder "1.2", not forced, default setting
        /// gives false; with forcedWrite it gives true. The comparison is an exact, case-sensitive
        /// string match.
        /// </summary>
        bool IsUploadFirmwareFileNeeded(VersionInfo versionInfo, string firmwareFileType, string firmwareFileVersion, bool forcedWrite, Obnenex.Log log = null)
        {
            bool thisIsNeeded;
            if (versionInfo == null)
            {
                LogInfo(log, string.Format("No current version information available for {0}.", Device.GetNameAndIPAddress()), true);
                thisIsNeeded = true;
            }
            else if (string.IsNullOrEmpty(firmwareFileVersion))
            {
                LogInfo(log, string.Format("The firmware folder does not contain version information."), true);
                thisIsNeeded = true;
            }
            else if (string.IsNullOrEmpty(versionInfo.GetFileVersion(firmwareFileType)))
            {
                LogInfo(log, string.Format("No current {0} version information available for {1}.", firmwareFileType, Device.GetNameAndIPAddress()), true);
                thisIsNeeded = true;
            }
            else if (versionInfo.GetFileVersion(firmwareFileType) != firmwareFileVersion)
            {
                LogInfo(log, string.Format("{0} {1} version is {2}, needs update to version {3}.", Device.GetNameAndIPAddress(), firmwareFileType, versionInfo.GetFileVersion(firmwareFileType), firmwareFileVersion), true);
                thisIsNeeded = true;
            }
            else
            {
                //  Versions are the same, which scenario are we in?
                LogInfo(log, string.Format("{0} {1} version is {2}, same version as found in the firmware folder.", Device.GetNameAndIPAddress(), firmwareFileType, versionInfo.GetFileVersion(firmwareFileType)), true);
                if (UploadDifferentFirmwareFilesOnly && !forcedWrite)
                {
                    //  Scenario 1 - We have chosen not to send the same versions (default)
                    // This is the normal scenario and means both firmwares are the same, don't upload.
                    thisIsNeeded = false;
                }
                else
                { 
                    //  Scenario 2 - We are re-sending the same firmware (used to hardware reset a device by sending the same firmware to it)
                    LogInfo(log, string.Format("{0} firmware will be updated anyway, to version {1}.", firmwareFileType, versionInfo.GetFileVersion(firmwareFileType), firmwareFileVersion), true);
                    thisIsNeeded = true;
				}
            }

            // The decision is logged in every case, including skipped uploads, so the log shows
            // the outcome for each firmware type.
            LogInfo(log, string.Format("Upload {0} firmware file is {1}needed.", firmwareFileType, thisIsNeeded ? "" : "NOT "), true);
            return thisIsNeeded;
        }

        /// <summary>
        /// Calls beforeupgrade.cgi with a 60000 ms timeout and up to 2 retries. An exception whose
        /// HResult equals ProtocolErrorExceptionHResult still counts as success; any other
        /// exception fails the step. Simulation mode returns true without a request.
        /// </summary>
        bool PrepareForUploadFirmwareFile(Obnenex.Log log = null)
        {
            LogInfo(log, string.Format("Prepare for upload" ), true);
            if (SimulateUploadFirmwareFiles)
            {
                LogDebug(log, string.Format("-> simulation mode, success = true"), true);
                return true;
            }

            bool success = false;
            //
            //  Prepare for upload
            //
            string prepareAddress = string.Format(@"http://{0}:{1}/cgi-bin/admin/beforeupgrade.cgi", Device.IPAddress, Device.Port);
            using (DcWebClient webClient = new DcWebClient(this, log, 60000, DcWebClient.DefaultMaxErrorTimeToRetry, 2, DcWebClient.DefaultRetryDelay))
            {
                if (!string.IsNullOrEmpty(Device.Username))
                {
                    webClient.Credentials = new NetworkCredential(Device.Username, Device.Password);
                }

                try
                {
                    string downloadAnswer = webClient.DownloadString(prepareAddress);
                    LogInfo(log, string.Format("-> response = {0}",downloadAnswer.Trim()), true);
                    success = true;
                }
                catch (Exception exception)
                {
                    if (exception.HResult == ProtocolErrorExceptionHResult)
                    {
                        //
                        //  This is "expected" when the DC is being upgraded to a new version: it gets upset if the /admin path doesn't exist.
                        //
                        LogInfo(log, string.Format("Prepare for upload: ignoring exception: {0}", exception.Message), true);
                        success = true;
                    }
                    else
                    {
                        LogError(log, string.Format("Prepare for upload failed: exception: {0}", exception.Message), true);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Uploads the local file to firmwareupgrade.cgi with its escaped base name in the query
        /// string. It allows 600000 ms and makes no retries. The upload reply is decoded as ASCII
        /// only for the log. If the local file is missing, the step fails without contacting the
        /// device.
        /// </summary>
        bool UploadFirmwareFile(string firmwareFileType, string firmwareFileVersion, string firmwareFilename, Obnenex.Log log = null)
        {
            LogInfo(log, string.Format("Upload {0} firmware file {1}", firmwareFileType, firmwareFilename), true);
            if (SimulateUploadFirmwareFiles)
            {
                LogDebug(log, string.Format("-> simulation mode, success = true"), true);
                return true;
            }

            bool success = false;

            if (File.Exists(firmwareFilename))
            {
                string firmwareBaseFilename = Path.GetFileName(firmwareFilename);

                //
                //  Upload
                //
                string firmwareAddress = string.Format(@"http://{0}:{1}/cgi-bin/admin/firmwareupgrade.cgi?filename={2}", Device.IPAddress, Device.Port, Uri.EscapeDataString(firmwareBaseFilename) );
                // Retries of 0 means DcWebClient.UploadFile rethrows the first exception at once.
                using (DcWebClient webClient = new DcWebClient(this, log, 600000, DcWebClient.DefaultMaxErrorTimeToRetry, 0, DcWebClient.DefaultRetryDelay))
                {
                    if (!string.IsNullOrEmpty(Device.Username))
                    {
                        webClient.Credentials = new NetworkCredential(Device.Username, Device.Password);
                    }

                    try
                    {
                        // The base WebClient.UploadFile sends the file as a POST with a multipart
                        // form body.
                        byte[] uploadAnswer = webClient.UploadFile(firmwareAddress, firmwareFilename);
                        LogInfo(log, string.Format("-> response = {0}", new string(ASCIIEncoding.ASCII.GetChars(uploadAnswer)).Trim()), true);
                        success = true;
                    }
                    catch (Exception exception)
                    {
                        //
                        //  This is "NOT expected" when the DC is being upgraded to a new version: it should accept (and respond) to any file even if that file doesn't have an expected name. 
                        //
                        LogError(log, string.Format("Failed to upload firmware file {0}: exception: {1}", firmwareBaseFilename, exception.Message), true);
                    }
                }
            }
            else
            {
                LogError(log, string.Format("Failed to upload firmware: file {0} not found", firmwareFilename), true);
            }

            return success;
        }

        /// <summary>
        /// Delegates the wait to Device.Reconnect, passing the device's DisconnectedTimeout and
        /// 300000 ms as the maximum total timeout, which is the five minutes in the failure
        /// message. The versionInfo argument is not read. Simulation mode returns true at once.
        /// </summary>
        bool WaitForDeviceBackOnline(VersionInfo versionInfo, Obnenex.Log log = null)
        {
            bool success = false;
            LogInfo(log, string.Format("Wait for device to come back online"), true);
            if (SimulateUploadFirmwareFiles)
            {
                LogDebug(log, string.Format("-> simulation mode, success = true"), true);
                return true;
            }

            int maximumTotalTimeoutMilliSeconds = 300000;

            if (Device.Reconnect(false, Device.DisconnectedTimeout, true, maximumTotalTimeoutMilliSeconds))
            {
                LogInfo(log, string.Format("Device is back online"), true);
                success = true;
            }
            else
            {
                LogError(log, string.Format("Device is still offline after 5 minutes waiting"), true);
            }

            return success;
        }

        //-----------------------------------------------------
        public virtual Obnenex.Error FactoryDefaults(bool keepNetworkSettings, Obnenex.Log log = null)
        {
            // Picks a partial restore through factorydefault.cgi when network settings are kept,
            // and a full restore through hardfactorydefault.cgi otherwise. Like ChangePassword, it
            // waits up to 3000 ms and treats any response as success. It neither waits for the
            // device to come back nor changes the stored credentials.
            string path = "/cgi-bin/admin/factorydefault.cgi?button=Partial+Restore&REMOTE_USER=Admin";
            if (!keepNetworkSettings)
            {
                path = "/cgi-bin/admin/hardfactorydefault.cgi?button=Full+Restore&REMOTE_USER=Admin";
            }
            Exception exception;
            Obnenex.Http.Client client = GetHttpClient();
            using (Response response = client.Get(path, out exception, 3000))
            {
                if (response == null)
                {
                    return LogError(new Obnenex.Error(Obnenex.Error.Codes.Http, null, exception), log);
                }
                return null;
            }
        }

        //-----------------------------------------------------
        public virtual string GetFirmwareModel()
        {
            // The model name comes from the driver's device, and FirmwareModel's ToString is
            // returned.
            FirmwareModel firmwareModel = new FirmwareModel(_driver.Device.ModelName);
            return firmwareModel.ToString();
        }
        public virtual Obnenex.Error UpgradeFirmwareFromFile(string filename, Obnenex.Log log = null)
        {
            // Every call gets UnsupportedFunction, and this error is not logged, unlike most
            // others here.
            return new Obnenex.Error(Obnenex.Error.Codes.UnsupportedFunction, null, null);
        }

        //-----------------------------------------------------
        public Obnenex.Error LogError(Obnenex.Error error, Obnenex.Log log)
        {
            // Writes the error's full message to the caller's log and, prefixed with the device
            // name and address, to the system log. It then returns the same error, so callers can
            // write return LogError(...).
            string message = error.GetMessageEx();
            Log.Error(log, message, false);
            SystemLog.Error( string.Format( "{0}: {1}", Device.GetNameAndIPAddress(), message ), false );
            return error;
        }

        /// <summary>
        /// The four message helpers follow one pattern. The text goes to the caller's log as it is,
        /// and to the system log with the device name and address in front, but only when
        /// includeSystemLog is true.
        /// </summary>
        public void LogError(Obnenex.Log log, string message, bool includeSystemLog = true)
        {
            Log.Error(log, message, false);
            if (includeSystemLog)
            {
                SystemLog.Error(string.Format("{0}: {1}", Device.GetNameAndIPAddress(), message), false);
            }
        }


        public void LogWarning(Obnenex.Log log, string message, bool includeSystemLog = true)
        {
            Log.Warning(log, message, false);
            if (includeSystemLog)
            {
                SystemLog.Warning(string.Format("{0}: {1}", Device.GetNameAndIPAddress(), message), false);
            }
        }

        public void LogInfo(Obnenex.Log log, string message, bool includeSystemLog = true)
        {
            Log.Info(log, message, false);
            if (includeSystemLog)
            {
                SystemLog.Info(string.Format("{0}: {1}", Device.GetNameAndIPAddress(), message), false);
            }
        }

        public void LogDebug(Obnenex.Log log, string message, bool includeSystemLog = true)
        {
            Log.Debug(log, message, false );
            if (includeSystemLog)
            {
                SystemLog.Debug(string.Format("{0}: {1}", Device.GetNameAndIPAddress(), message), false);
            }
        }

        //-----------------------------------------------------
        protected Device Device
        {
            // Read through the driver on every access and never cached.
            get {
                return _driver.Device;
            }
        }

        /// <summary>
        /// Created lazily with the device's credentials, and again when they change.
        /// </summary>
        protected Obnenex.Http.Client GetHttpClient()
        {
            // The test is plain string equality. After a password change on Device, for example in
            // ExecuteFactoryDefaultAction, a new client replaces the old one. Settings such as
            // KeepAlive or redirects that were made on the old client are then lost.
            if (_httpClient == null || _httpClient.Username != Device.Username || _httpClient.Password != Device.Password)
            {
                _httpClient = NewHttpClient();
            }
            return _httpClient;
        }

        protected Obnenex.Http.Client NewHttpClient()
        {
            return new Obnenex.Http.Client(Device.Hostname, Device.Port, Device.Username, Device.Password);
        }

        //----------------------------------------------------------
        //  Progress
        //----------------------------------------------------------
        public bool DebugProgress = false;
        /// <summary>
        /// The delegate is notified only on a real change: setting 5 twice calls it once. The debug
        /// line is written on every set while DebugProgress is true, including unchanged values.
        /// </summary>
        protected int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                if (DebugProgress)
                {
                    SystemLog.Debug( string.Format( "SpiServices.Progress = {0}", value ), false );
                }

                if (_progress != value)
                {
                    _progress = value;
                    if (_progressDelegate != null)
                    {
                        _progressDelegate(_progress);
                    }
                }
            }
        }

        //----------------------------------------------------------
        //  Tools: files
        //----------------------------------------------------------
        public byte[] ReadBinaryFile(string filename, Obnenex.Log log = null)
        {
            // Reads a whole file into memory in 8192-byte blocks. Null comes back in three cases:
            // a zero-length file, a read that returns nothing before the expected length, or any
            // exception. Each is logged only in the given log, not in the system log. The length
            // is taken once when the file is opened.
            try
            {
                using(System.IO.FileStream stream = File.OpenRead(filename))
                {
                    long fileLength = stream.Length;
                    if( fileLength <= 0 )
                    {
                        Log.Error(log, string.Format("File {0} is invalid", filename), false );
                        return null;
                    }
                    byte[] data = new byte[fileLength];

                    const int blockSize = 8192;
                    long fileIndex = 0;
                    while ( fileIndex < fileLength )
                    {
                        byte[] block = new byte[blockSize];
                        int readLength = stream.Read(block, 0, blockSize);
                        if (readLength > 0)
                        {
                            // A block that would run past the length seen at open is counted but
                            // not copied, so the array never overflows.
                            if (fileIndex + readLength <= fileLength)
                            {
                                Array.Copy(block, 0, data, fileIndex, readLength);
                            }
                            fileIndex += readLength;
                        }
                        else
                        {
                            Log.Error(log, string.Format("Failed to read file {0}", filename), false );
                            return null;
                        }
                    }

                    return data;
                }
            }
            catch (Exception exception)
            {
                Log.Error(log, string.Format("Failed to read file {0}: exception: {1}", filename, exception.Message), false );
                return null;
            }
        }

        /// <summary>
        /// Creates or overwrites the file and writes all of data. Any exception is logged in the
        /// given log only and gives false.
        /// </summary>
        public bool WriteBinaryFile(string filename, byte[] data, Obnenex.Log log = null)
        {
            bool success = false;
            try
            {
                using (System.IO.FileStream stream = File.Create(filename))
                {
                    stream.Write(data, 0, data.Length);
                }
                success = true;
            }
            catch (Exception exception)
            {
                Log.Error(log, string.Format("Failed to write file {0}: exception: {1}", filename, exception.Message), false );
            }

            return success;
        }

        //----------------------------------------------------------
        //  Tools: Versions
        //----------------------------------------------------------
        class VersionInfo
        {
            /// <summary>
            /// Holds the version strings read from one device. Each stays null until a source
            /// provides it, and the Has methods treat null and empty alike.
            /// </summary>
            Device _device;
            string _userland;
            string _mcu;
            string _switch;
            string _main;
            string _module;
            string _dspFirmware;
            string _dspParam;

            public VersionInfo(Device device)
            {
                _device = device;
            }

            public Device Device { get { return _device; } }

            public string Userland { get { return _userland; } }
            public bool HasUserland()
            {
                return !string.IsNullOrEmpty(_userland);
            }

            public string Mcu { get { return _mcu; } }
            public bool HasMcu()
            {
                return !string.IsNullOrEmpty(_mcu);
            }

            public string Switch { get { return _switch; } }
            public bool HasSwitch()
            {
                return !string.IsNullOrEmpty(_switch);
            }

            public string Main { get { return _main; } }
            public bool HasMain()
            {
                return !string.IsNullOrEmpty(_main);
            }

            public string Module { get { return _module; } }
            public bool HasModule()
            {
                return !string.IsNullOrEmpty(_module);
            }

            public string DspFirmware { get { return _dspFirmware; } }
            public bool HasDspFirmware()
            {
                return !string.IsNullOrEmpty(_dspFirmware);
            }

            public string DspParam { get { return _dspParam; } }
            public bool HasDspParam()
            {
                return !string.IsNullOrEmpty(_dspParam);
            }

            /// <summary>
            /// Collects versions from up to three sources and stops as soon as the set is usable:
            /// switch, main and module are all known, or mcu is. It first parses
            /// /lang1/server_version.html by span ids. Only if that page answered, it then queries
            /// readVersion.cgi for five types in turn, parsing quoted assignments. Finally it tries
            /// /cgi-bin/server_version.cgi. A value that is already found is never overwritten by a
            /// later source.
            /// </summary>
            public bool Read(Obnenex.Log log = null)
            {
                //
                //  Device
                //
                _userland = null;
                // All values are cleared first, so a repeated Read starts fresh and does not keep
                // results from an earlier device state.
                _mcu = null;
                _switch = null;
                _main = null;
                _module = null;
                _dspFirmware = null;
                _dspParam = null;
                // A separate client built from the device's current credentials, not the services'
                // cached one.
                Obnenex.Http.Client client = new Obnenex.Http.Client(_device.Hostname, _device.Port, _device.Username, _device.Password);
                Log.Debug(log, string.Format("GET /lang1/server_version.html"), false );
                Exception exception;
                using (Response response = client.Get("/lang1/server_version.html", out exception, 5000))
                {
                    if (response == null)
                    {
                        Log.Debug(log, string.Format("-> no response" ), false);
                    }
                    else
                    {
                        string server_version_html = response.AsString();
                        Log.Debug(log, string.Format("-> response = {0}", server_version_html.Trim()), false);
                        if (!string.IsNullOrEmpty(server_version_html))
                        {
                            if (!HasUserland())
                            {
                                _userland = FindVersion(server_version_html, "userland", log);
                            }
                            if (!HasMcu())
                            {
                                _mcu = FindVersion(server_version_html, "mcu", log);
                            }
                            if (!HasSwitch())
                            {
                                _switch = FindVersion(server_version_html, "switch", log);
                            }
                            if (!HasMain())
                            {
                                _main = FindVersion(server_version_html, "main", log);
                            }
                            if (!HasModule())
                            {
                                _module = FindVersion(server_version_html, "module", log);
                            }
                            if (!HasDspFirmware())
                            {
                                _dspFirmware = FindVersion(server_version_html, "dspfirmware", log);
                            }
                            if (!HasDspParam())
                            {
                                _dspParam = FindVersion(server_version_html, "dspparam", log);
                            }
                        }
                        // The same success test follows every source. For example, a page giving
                        // only mcu passes, while one giving switch and main but no module does
                        // not.
                        if ( (HasSwitch() && HasMain() && HasModule()) || (HasMcu()) )
                        {
                            Log.Debug(log, string.Format("OK"), false);
                            return true;
                        }

                        // Each type is a separate request. The test after each response ends the
                        // loop early once enough versions are known.
                        string[] names = { "irptz", "mcu", "xarina", "itn", "CPU" };
                        foreach (var name in names)
                        {
                            string path = string.Format("/cgi-bin/readVersion.cgi?type={0}", name );
                            Log.Debug(log, string.Format("GET {0}", path ), false);
                            using (Response response2 = client.Get(path, out exception, int.MinValue))
                            {
                                if (response2 == null)
                                {
                                    Log.Debug(log, string.Format("-> no response"), false);
                                }

                                else
                            {
                                    string read_version_cgi = response2.AsString();
                                    Log.Debug(log, string.Format("-> response = {0}", read_version_cgi.Trim()), false);
                                    if (!string.IsNullOrEmpty(read_version_cgi))
                                    {
                                        if (!HasUserland())
                                        {
                                            // Here the value is the text between the first pair of
                                            // double quotes after a name such as cpuV =, and the
                                            // cpuV value fills userland. The leading newline
                                            // requires the name to begin a line, and the match
                                            // ignores case. Example: a line mainV = "2.1" yields
                                            // 2.1.
                                            _userland = FindVersion(read_version_cgi, "\ncpuV = ", "\"", "\"", log);
                                        }
                                        if (!HasMcu())
                                        {
                                            _mcu = FindVersion(read_version_cgi, "\nmcuV = ", "\"", "\"", log);
                                        }
                                        if (!HasSwitch())
                                        {
                                            _switch = FindVersion(read_version_cgi, "\nswitchV = ", "\"", "\"", log);
                                        }
                                        if (!HasMain())
                                        {
                                            _main = FindVersion(read_version_cgi, "\nmainV = ", "\"", "\"", log);
                                        }
                                        if (!HasModule())
                                        {
                                            _module = FindVersion(read_version_cgi, "\nmoduleV = ", "\"", "\"", log);
                                        }
                                        if (!HasDspFirmware())
                                        {
                                            _dspFirmware = FindVersion(read_version_cgi, "\ndspfirmwareV = ", "\"", "\"", log);
                                        }
                                        if (!HasDspParam())
                                        {
                                            _dspParam = FindVersion(read_version_cgi, "\ndspparamV = ", "\"", "\"", log);
                                        }
                                    }
                                }
                            }
                            if ((HasSwitch() && HasMain() && HasModule()) || (HasMcu()))
                            {
                                Log.Debug(log, string.Format("OK"), false);
                                return true;
                            }
                        }
                    }
                }

                // Tried when the first two sources did not pass the success test, including when
                // the first page gave no response at all.
                Log.Debug(log, string.Format("GET /cgi-bin/server_version.cgi"), false );
                using (Response response = client.Get("/cgi-bin/server_version.cgi", out exception, 5000))
                {
                    if (response == null)
                    {
                        Log.Debug(log, string.Format("-> no response" ), false);
                    }
                    else
                    {
                        string server_version_cgi = response.AsString();
                        Log.Debug(log, string.Format("-> response = {0}", server_version_cgi.Trim()), false);
                        if (!string.IsNullOrEmpty(server_version_cgi))
                        {
                            if (!HasUserland())
                            {
                                _userland = FindVersion(server_version_cgi, "userland", log);
                            }
                            if (!HasMcu())
                            {
                                _mcu = FindVersion(server_version_cgi, "mcu", log);
                            }
                            if (!HasSwitch())
                            {
                                _switch = FindVersion(server_version_cgi, "switch", log);
                            }
                            if (!HasMain())
                            {
                                _main = FindVersion(server_version_cgi, "main", log);
                            }
                            if (!HasModule())
                            {
                                _module = FindVersion(server_version_cgi, "module", log);
                            }
                            if (!HasDspFirmware())
                            {
                                _dspFirmware = FindVersion(server_version_cgi, "dspfirmware", log);
                            }
                            if (!HasDspParam())
                            {
                                _dspParam = FindVersion(server_version_cgi, "dspparam", log);
                            }
                        }
                        if ((HasSwitch() && HasMain() && HasModule()) || (HasMcu()))
                        {
                            Log.Debug(log, string.Format("OK"), false);
                            return true;
                        }
                    }
                }

                // Reached only when no source passed the success test. A userland version alone is
                // then accepted as success.
                if(!HasUserland())
                {
                    Log.Debug(log, string.Format("FAILED"), false);
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Finds searchText case-insensitively, then returns the trimmed text between the next
            /// itemBeginSearchText and the itemEndSearchText that follows it. The text is cut from
            /// the original page, so its letter case is kept. The positions found in the
            /// lower-cased copy are used on the original string. The result is null when any of the
            /// three pieces is missing.
            /// </summary>
            string FindVersion(string htmlPage, string searchText, string itemBeginSearchText, string itemEndSearchText, Obnenex.Log log = null)
            {
                Log.Debug(log, string.Format("FindVersion(searchText = {0})", searchText.Trim()), false);
                string htmlLower = htmlPage.ToLower();

                int index = htmlLower.IndexOf(searchText.ToLower());
                if( index < 0 )
                {
                    Log.Debug(log, string.Format("FindVersion: searchText not found" ), false);
                    return null;
                }
                index += searchText.Length;

                int beginIndex = htmlLower.IndexOf(itemBeginSearchText.ToLower(), index);
                if (beginIndex < 0)
                {
                    Log.Debug(log, string.Format("FindVersion: itemBeginSearchText not found"), false);
                    return null;
                }
                beginIndex += itemBeginSearchText.Length;

                int endIndex = htmlLower.IndexOf(itemEndSearchText.ToLower(), beginIndex);
                if (endIndex < 0)
                {
                    Log.Debug(log, string.Format("FindVersion: itemEndSearchText not found"), false);
                    return null;
                }

                int count = endIndex - beginIndex;
                string version = htmlPage.Substring(beginIndex, count).Trim();
                Log.Debug(log, string.Format("FindVersion: found {0}", version), false);

                return version;
            }

            /// <summary>
            /// Finds the element whose id is firmwareType, matched as id="type" in the lower-cased
            /// page. It walks back to the nearest preceding "&lt;span", or to the start of the
            /// page, cuts out that span with GetNode, and strips its markup with GetNodeData.
            /// Example: &lt;span id="main"&gt;1.4 &lt;b&gt;beta&lt;/b&gt;&lt;/span&gt; gives 1.4.
            /// Null is returned only when the id is missing.
            /// </summary>
            string FindVersion(string htmlPage, string firmwareType, Obnenex.Log log = null)
            {
                Log.Debug(log, string.Format("FindVersion(firmwareType = {0})", firmwareType ), false);
                string htmlLower = htmlPage.ToLower();

                int userlandIndex = htmlLower.IndexOf( string.Format("id=\"{0}\"", firmwareType.ToLower()));
                if (userlandIndex < 0)
                {
                    Log.Debug(log, string.Format("FindVersion: firmwareType not found"), false);
                    return null;
                }

                string node = string.Format("<{0}", "span" );
                for(; userlandIndex>0; userlandIndex-- )
                {
                    if ( IsMatchText( htmlLower, userlandIndex, node ) )
                    {
                        break;
                    }
                }

                string nodeText = GetNodeData(GetNode(htmlPage.Substring(userlandIndex), 0, "span"));
                Log.Debug(log, string.Format("FindVersion: found {0}", nodeText ), false);

                return nodeText;
            }

            /// <summary>
            /// Returns the element at startIndex including its matching closing tag, counting
            /// nested tags of the same name. For
            /// "&lt;span&gt;&lt;span&gt;a&lt;/span&gt;&lt;/span&gt;b" it returns everything up to
            /// the second &lt;/span&gt;. If the opening tag is not at the very start of the text,
            /// or no matching close is found, the rest of the text from startIndex is returned.
            /// </summary>
            string GetNode( string htmlPage, int startIndex, string tagName)
            {
                int htmlLength = htmlPage.Length;
                string htmlLower = htmlPage.ToLower();
                string htmlBeginTag = string.Format("<{0}", tagName.ToLower() );
                int htmlBeginTagLength = htmlBeginTag.Length;
                string htmlEndTag = string.Format("</{0}>", tagName.ToLower() );
                int htmlEndTagLength = htmlEndTag.Length;
                if( htmlLower.IndexOf( htmlBeginTag, startIndex ) == 0 )
                {
                    //
                    //  Starting at the begin tag, keep track of begin and end tags
                    //  until the matching element.
                    //
                    int depth = 0;
                    // The loop stops where a closing tag could still fit. The opening tag is
                    // shorter than the closing one, so its check stays in range too.
                    for (int index = startIndex; index <= htmlLength - htmlEndTagLength; index++)
                    {
                        if (IsMatchText(htmlLower, index, htmlBeginTag))
                        {
                            ++depth;
                        }
                        else if (IsMatchText(htmlLower, index, htmlEndTag))
                        {
                            --depth;
                            if (depth == 0)
                            {
                                return htmlPage.Substring(startIndex, index + htmlEndTagLength - startIndex);
                            }
                        }
                    }
                }
                return htmlPage.Substring(startIndex);
            }

            /// <summary>
            /// No bounds are checked here, so callers must keep startIndex + search.Length within
            /// the text.
            /// </summary>
            bool IsMatchText(string text, int startIndex, string search)
            {
                int length = search.Length;
                for (int ix = 0; ix < length; ++ix)
                {
                    if (text[startIndex + ix] != search[ix])
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Strips markup in one pass with a three-state scanner. After '&lt;' everything is
            /// dropped up to '&gt;', and after '&amp;' everything is dropped up to ';', so an
            /// entity vanishes rather than becoming a character. The rest is trimmed and cut at the
            /// first whitespace. Example: "&lt;span&gt; v2.0 &amp;amp; more&lt;/span&gt;" becomes
            /// "v2.0". A null or empty input gives an empty string.
            /// </summary>
            string GetNodeData(string text)
            {
                // Remove elements '&...;' and '<...>'
                const int Text = 0;
                const int Element = 1;
                const int ExtendedElement = 2;
                int state = Text;
                string result = "";
                if (!string.IsNullOrEmpty(text))
                {
                    for (int ix = 0; ix < text.Length; ++ix)
                    {
                        char c = text[ix];
                        switch (state)
                        {
                            case Text:
                                if (c == '<')
                                {
                                    state = Element;
                                    continue;
                                }
                                if (c == '&')
                                {
                                    state = ExtendedElement;
                                    continue;
                                }
                                result += c;
                                continue;
                            case Element:
                                if (c == '>')
                                {
                                    state = Text;
                                }
                                continue;
                            case ExtendedElement:
                                if (c == ';')
                                {
                                    state = Text;
                                }
                                continue;
                        }
                    }
                }
                result = result.Trim();

                //
                //  Return just a single word of text if possible
                //
                int length = result.Length;
                for (int ix = 0; ix < length; ++ix)
                {
                    if( char.IsWhiteSpace(result, ix ))
                    {
                        return result.Substring(0, ix);
                    }
                }

                return result;
            }

            /// <summary>
            /// Lists only the versions that were found, one per line, in the caller's log.
            /// </summary>
            public void LogInfo(Obnenex.Log log)
            {
                Log.Info(log, string.Format("{0} current version info:", _device.GetNameAndIPAddress()), false);
                if (HasUserland())
                {
                    Log.Info(log, string.Format("   userland = {0}", Userland), false);
                }

                if (HasMcu())
                {
                    Log.Info(log, string.Format("   mcu = {0}", Mcu), false);
                }

                if (HasSwitch())
                {
                    Log.Info(log, string.Format("   switch = {0}", Switch), false);
                }

                if (HasMain())
                {
                    Log.Info(log, string.Format("   main = {0}", Main), false);
                }

                if (HasModule())
                {
                    Log.Info(log, string.Format("   module = {0}", Module), false);
                }

                if (HasDspFirmware())
                {
                    Log.Info(log, string.Format("   dsp firmware = {0}", DspFirmware), false);
                }

                if (HasDspParam())
                {
                    Log.Info(log, string.Format("   dsp param = {0}", DspParam), false);
                }
            }

            /// <summary>
            /// Maps a firmware file type from the rules to the stored version, ignoring case; both
            /// "userland" and "uimage_userland" give the userland value. An unknown type gives
            /// null. IsUploadFirmwareFileNeeded treats that as having no current version, so the
            /// upload goes ahead.
            /// </summary>
            public string GetFileVersion(string firmwareFileType)
            {
                string type = firmwareFileType.ToLower();
                if (type == "userland" || type == "uimage_userland")
                {
                    return Userland;
                }
                if (type == "switch")
                {
                    return Switch;
                }
                if (type == "main")
                {
                    return Main;
                }
                if (type == "module")
                {
                    return Module;
                }
                if (type == "mcu")
                {
                    return Mcu;
                }
                if (type == "dspfirmware")
                {
                    return DspFirmware;
                }
                if (type == "dspparam")
                {
                    return DspParam;
                }

                return null;
            }
        }

        /// <summary>
        /// A WebClient that applies Timeout to every request it creates and adds retry loops to
        /// DownloadString and UploadFile. Those two methods hide the base methods rather than
        /// override them, so the retries apply only when they are called through a DcWebClient
        /// reference.
        /// </summary>
        public class DcWebClient : WebClient
        {
            /// <summary>
            /// These values are in milliseconds. DefaultTimeout applies only when the constructor's
            /// timeout is omitted, and each construction in this class passes its own.
            /// </summary>
            public const int DefaultTimeout = 600000;
            public const int DefaultMaxErrorTimeToRetry = 1500;
            public const int DefaultRetries = 0;
            public const int DefaultRetryDelay = 1000;

            public int Timeout { get; set; }
            public int MaxErrorTimeToRetry { get; set; }
            public int Retries { get; set; }
            public int RetryDelay { get; set; }

            public DcWebClient(
                DcServices owner,
                Obnenex.Log log = null, 
                int timeout = DefaultTimeout,
                int maxErrorTimeToRetry = DefaultMaxErrorTimeToRetry,
                int retries = DefaultRetries,
                int retryDelay = DefaultRetryDelay)
            {
                _owner = owner;
                _log = log;
                Timeout = timeout;
                MaxErrorTimeToRetry = maxErrorTimeToRetry;
                Retries = retries;
                RetryDelay = retryDelay;
            }

            /// <summary>
            /// Every request the base class makes passes through here, so Timeout applies to each
            /// attempt, retries included.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest webRequest = base.GetWebRequest(address);
                webRequest.Timeout = Timeout;
                return webRequest;
            }

            /// <summary>
            /// Retries a download only when the failure came quickly. Each attempt is timed, and an
            /// exception is rethrown if it took longer than MaxErrorTimeToRetry or if Retries
            /// retries have already been made. Example with Retries 2 and the default 1500 ms: two
            /// fast failures, each followed by a 1000 ms pause, then a third failure is rethrown. A
            /// single attempt that times out after 60000 ms is rethrown at once.
            /// </summary>
            public string DownloadString(string address)
            {
                int retry = 0;
                string answer;
                while(true)
                {
                    DateTime beginTime = DateTime.Now;
                    try
                    {
                        answer = base.DownloadString(address);
                        break;
                    }
                    catch (Exception exception)
                    {
                        if (retry >= Retries)
                        {
                            throw exception;
                        }

                        DateTime endTime = DateTime.Now;
                        if (endTime > beginTime + TimeSpan.FromMilliseconds(MaxErrorTimeToRetry))
                        {
                            //  Something may be wrong, or we didn't get a response because the client deliberately doesn't connect with a lower level purely to provoke a response
                            throw exception;
                        }

                        // With a RetryDelay of zero or less, the next attempt follows immediately
                        // and is not logged.
                        if (RetryDelay > 0)
                        {
                            _owner.LogInfo(_log, string.Format("WebClient.DownloadString( {0} ): Exception: {1}: Retry after {2} ms", address, exception.Message, RetryDelay), true);
                            Thread.Sleep(RetryDelay);
                        }

                        ++retry;
                        continue;
                    }
                }

                return answer;
            }

            /// <summary>
            /// Applies the same retry rules as DownloadString, here to a file upload.
            /// </summary>
            public byte[] UploadFile(string uri, string filename)
            {
                int retry = 0;
                byte[] answer;
                while (true)
                {
                    DateTime beginTime = DateTime.Now;
                    try
                    {
                        answer = base.UploadFile(uri, filename);
                        break;
                    }
                    catch (Exception exception)
                    {
                        if (retry >= Retries)
                        {
                            throw exception;
                        }

                        DateTime endTime = DateTime.Now;
                        if (endTime > beginTime + TimeSpan.FromMilliseconds(MaxErrorTimeToRetry))
                        {
                            //  Something may be wrong, or we didn't get a response because the client deliberately doesn't connect with a lower level purely to provoke a response
                            throw exception;
                        }

                        if (RetryDelay > 0)
                        {
                            _owner.LogInfo(_log, string.Format("WebClient.UploadFile( {0} ): Exception: {1}: Retry after {2} ms", string.Format("{0}, {1}", uri, filename), exception.Message, RetryDelay), true);
                            Thread.Sleep(RetryDelay);
                        }

                        ++retry;
                        continue;
                    }
                }

                return answer;
            }

            DcServices _owner;
            Obnenex.Log _log;
        }

        /// <summary>
        /// The driver is the only route to the device, and _httpClient is the cache kept by
        /// GetHttpClient.
        /// </summary>
        DcDriver _driver;
        Obnenex.Http.Client _httpClient;
        ProgressDelegate _progressDelegate;

        /// <summary>
        /// One name serves both as the URL path segment for the download and as the local file
        /// name, so RestoreFromFolder finds exactly what BackupToFolder wrote.
        /// </summary>
        const string BackupFilename = "config_file.bin";
        /// <summary>
        /// Set by a completed firmware upload and by a factory default action that is not
        /// simulated. It is cleared at the start of each UpgradeFirmwareFromFolder run and decides
        /// whether a "reboot" action executes.
        /// </summary>
        bool _rebootRequired;

        //  HRESULT is an int according to https://msdn.microsoft.com/en-us/library/system.exception.hresult%28v=vs.110%29.aspx
        // hex 0x80131509
        const int ProtocolErrorExceptionHResult = -2146233079;

        /// <summary>
        /// The last value set through Progress, starting at 0. The setter compares against it to
        /// suppress repeated notifications.
        /// </summary>
        int _progress;

        /// <summary>
        /// UpgradeFirmwareFromFolder calls it with percentages from 0 to 100, and the restore POST
        /// calls it with whatever values it reports.
        /// </summary>
        public delegate void ProgressDelegate(int progress);

        /// <summary>
        /// Static, so it applies to every instance. While true, an upload whose version equals the
        /// device's is skipped unless the action is forced.
        /// </summary>
        public static bool UploadDifferentFirmwareFilesOnly = true;
        /// <summary>
        /// Static and shared by all instances. While true, the reboot, factory default, prepare,
        /// upload and wait steps log a debug line and succeed without contacting the device.
        /// Version reading and rule lookup still run as normal.
        /// </summary>
        public static bool SimulateUploadFirmwareFiles = false;
    }
}
