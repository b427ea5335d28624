/*
 * Manages one device over HTTP: it changes the password, backs up and restores the configuration,
 * resets to factory defaults and runs rule-driven firmware upgrades, all on top of the SpiServices
 * base. A nested version reader gets the current component versions from whichever status page the
 * device answers. The upgrade runner checks those versions against the actions DcUpgradeRules
 * returns for the device's model, userland version and MAC address. Upgrade steps use a WebClient
 * subclass that adds per-request timeouts and bounded retries. The steps share a reboot-required
 * flag, which decides whether a later reboot action actually runs.
 */
using System;
using System.Collections.Generic;
using Obnenex;
using GARTETRO;

namespace GARTETRO
{
    /// <summary>
    /// Error-returning operations follow one convention: null means success, and a failure is an
    /// Obnenex.Error built by LogError, which also logs it.
    /// </summary>
    public class SpiDcServices : SpiServices
    {
        #region Public properties

        // ................................

        public static bool UploadDifferentFirmwareFilesOnly = true;

        /// <summary>
        /// When true, the reboot, factory-default, prepare, upload and wait steps of an upgrade log
        /// a debug line and report success without contacting the device. Static, so it affects
        /// every instance at once.
        /// </summary>
        public static bool SimulateUploadFirmwareFiles = false;

        #endregion

        #region VersionInfo class

        // ................................

        class VersionInfo
        {
            /// <summary>
            /// Each field holds one component version string. A null or empty value counts as
            /// unknown in the matching Has method.
            /// </summary>
            private Device _device;
            private string _userland;
            private string _mcu;
            private string _switch;
            private string _main;
            private string _module;
            private string _dspFirmware;
            private string _dspParam;

            /// <summary>
            /// Only the device is stored here. All version fields stay null until Read fills them.
            /// </summary>
            public VersionInfo(Device device)
            {
                _device = device;
            }

            public Device Device { get { return(_device); } }

            public string Userland { get { return(_userland); } }
            public bool HasUserland() { return(!string.IsNullOrEmpty(_userland)); }
            public string Mcu { get { return(_mcu); } }
            public bool HasMcu() { return(!string.IsNullOrEmpty(_mcu)); }
            public string Switch { get { return(_switch); } }
            public bool HasSwitch() { return(!string.IsNullOrEmpty(_switch)); }
            public string Main { get { return(_main); } }
            public bool HasMain() { return(!string.IsNullOrEmpty(_main)); }
            public string Module { get { return(_module); } }
            public bool HasModule() { return(!string.IsNullOrEmpty(_module)); }
            public string DspFirmware { get { return(_dspFirmware); } }
            public bool HasDspFirmware() { return(!string.IsNullOrEmpty(_dspFirmware)); }
            public string DspParam { get { return(_dspParam); } }
            public bool HasDspParam() { return(!string.IsNullOrEmpty(_dspParam)); }

            /// <summary>
            /// First clears every field, so nothing carries over from a previous call. Then it
            /// tries up to three sources in order, and each source fills only fields that are still
            /// empty. It stops with true as soon as switch, main and module are all known, or mcu
            /// alone is known. If no source meets that, true is still returned when userland is
            /// known; otherwise false.
            /// </summary>
            public bool Read(Obnenex.Log log = null)
            {
                _userland = null;
                _mcu = null;
                _switch = null;
                _main = null;
                _module = null;
                _dspFirmware = null;
                _dspParam = null;

                // One client serves all requests below. It uses the device's hostname, port and
                // credentials.
                var httpClient = new Obnenex.Http.Client(_device.Hostname, _device.Port, _device.Username, _device.Password);
                Exception exception;

                // For some DC/EN models (X75, X75v4, X80, X100v4, X1005): first try /lang1/server_version.html (don't wait too long)

                Log.Debug(log, $"GET /lang1/server_version.html");
                // Only when this page answers at all does the per-type readVersion loop below run.
                // With no response, control jumps straight to the server_version.cgi fallback.
                using (var response = httpClient.Get("/lang1/server_version.html", out exception, 5000))
                {
                    if (response == null)
                    {
                        Log.Debug(log, $"-> no response");
                    }
                    else
                    {
                        // The page is HTML in which each version sits in an element carrying an id
                        // attribute. The two-argument FindVersion reads it.
                        var serverVersion = response.AsString();
                        Log.Debug(log, $"-> response = {serverVersion.Trim()}"); 
                        if (!string.IsNullOrEmpty(serverVersion))
                        {
                            if (!HasUserland())      { _userland = FindVersion(serverVersion, "userland", log); }
                            if (!HasMcu())           { _mcu = FindVersion(serverVersion, "mcu", log); }
                            if (!HasSwitch())        { _switch = FindVersion(serverVersion, "switch", log); }
                            if (!HasMain())          { _main = FindVersion(serverVersion, "main", log); }
                            if (!HasModule())        { _module = FindVersion(serverVersion, "module", log); }
                            if (!HasDspFirmware())   { _dspFirmware = FindVersion(serverVersion, "dspfirmware", log); }
                            if (!HasDspParam())      { _dspParam = FindVersion(serverVersion, "dspparam", log); }
                        }
                        
                        // Same success test used after every source: the switch/main/module trio,
                        // or mcu on its own, is enough to stop early.
                        if ((HasSwitch() && HasMain() && HasModule()) || HasMcu())
                        {
                            Log.Debug(log, $"OK");
                            return (true); // OK!
                        }

                        // For some DC/EN models (X75, X75v4, X80, X100v4, X1005): then try /cgi-bin/readVersion.cgi?type={irptz|mcu|xarina|itn|CPU} (can take a long time if timeout=0!)

                        var types = new string[] { "irptz", "mcu", "xarina", "itn", "CPU" };
                        // Each type is requested separately. Fields found in earlier responses are
                        // kept, so a later type only fills the gaps. The loop returns as soon as
                        // the success test passes.
                        foreach (string type in types)
                        {
                            string url = $"/cgi-bin/readVersion.cgi?type={type}";
                            Log.Debug(log, $"GET {url}");
                            // Unlike the two server_version requests, no third argument is passed
                            // here.
                            using (var readVersionResponse = httpClient.Get(url, out exception))
                            {
                                if (readVersionResponse == null)
                                {
                                    Log.Debug(log, $"-> no response");
                                }
                                else
                                {
                                    var readVersion = readVersionResponse.AsString();
                                    Log.Debug(log, $"-> response = {readVersion.Trim()}");

                                    if (!string.IsNullOrEmpty(readVersion))
                                    {
                                        // These responses are read as lines of the form name =
                                        // "value". The leading newline in each search text makes
                                        // it match only at the start of a line. The cpuV entry
                                        // feeds the userland field.
                                        if (!HasUserland())      { _userland = FindVersion(readVersion, "\ncpuV = ", "\"", "\"", log); }
                                        if (!HasMcu())           { _mcu = FindVersion(readVersion, "\nmcuV = ", "\"", "\"", log); }
                                        if (!HasSwitch())        { _switch = FindVersion(readVersion, "\nswitchV = ", "\"", "\"", log); }
                                        if (!HasMain())          { _main = FindVersion(readVersion, "\nmainV = ", "\"", "\"", log); }
                                        if (!HasModule())        { _module = FindVersion(readVersion, "\nmoduleV = ", "\"", "\"", log); }
                                        if (!HasDspFirmware())   { _dspFirmware = FindVersion(readVersion, "\ndspfirmwareV = ", "\"", "\"", log); }
                                        if (!HasDspParam())      { _dspParam = FindVersion(readVersion, "\ndspparamV = ", "\"", "\"", log); }
                                    }

                                    // Checked after every type response, so a device that answers
                                    // the first type with enough versions skips the remaining
                                    // requests.
                                    if ((HasSwitch() && HasMain() && HasModule()) || HasMcu())
                                    {
                                        Log.Debug(log, $"OK");
                                        return (true); // OK!
                                    }
                                }
                            }
                        }
                    }
                }

                // For other DC/EN models (DC300v3, DE1201, DE1201v3, DE3200): as fallback try /cgi-bin/server_version.cgi

                Log.Debug(log, $"GET /cgi-bin/server_version.cgi");
                // Reached when the first page gave no response, or when neither it nor the
                // readVersion types met the success test. It is parsed with the same id-based
                // lookup as the first page.
                using (var response = httpClient.Get("/cgi-bin/server_version.cgi", out exception, 5000))
                {
                    if (response == null)
                    {
                        Log.Debug(log, $"-> no response");
                    }
                    else
                    {
                        var serverVersion = response.AsString();
                        Log.Debug(log, $"-> response = {serverVersion.Trim()}"); 
                        if (!string.IsNullOrEmpty(serverVersion))
                        {
                            if (!HasUserland())      { _userland = FindVersion(serverVersion, "userland", log); }
                            if (!HasMcu())           { _mcu = FindVersion(serverVersion, "mcu", log); }
                            if (!HasSwitch())        { _switch = FindVersion(serverVersion, "switch", log); }
                            if (!HasMain())          { _main = FindVersion(serverVersion, "main", log); }
                            if (!HasModule())        { _module = FindVersion(serverVersion, "module", log); }
                            if (!HasDspFirmware())   { _dspFirmware = FindVersion(serverVersion, "dspfirmware", log); }
                            if (!HasDspParam())      { _dspParam = FindVersion(serverVersion, "dspparam", log); }
                        }

                        if ((HasSwitch() && HasMain() && HasModule()) || HasMcu())
                        {
                            Log.Debug(log, $"OK");
                            return (true); // OK!
                        }
                    }
                }

                // If we found at least the userland version, that is good enough

                if (!HasUserland())
                {
                    Log.Debug(log, $"FAILED");
                    return(false);
                }

                // The userland version alone is enough for the upgrade rules lookup, which is
                // keyed on it.
                return(true);
            }

            /// <summary>
            /// Finds searchText case-insensitively, then returns the trimmed text between the next
            /// begin marker and the following end marker, or null if any of the three is missing.
            /// Example: for the input containing \nmainV = "2.1.0"\n, searchText \nmainV = with
            /// quote markers yields 2.1.0.
            /// </summary>
            private String FindVersion(string htmlPage, string searchText, string itemBeginSearchText, string itemEndSearchText, Obnenex.Log log = null)
            {
                Log.Debug(log, $"FindVersion(searchText = {searchText.Trim()})");

                // Searches run on a lowercased copy, but the substring is cut from the original so
                // the version keeps its case. This assumes lowercasing does not change the
                // string's length.
                string page = htmlPage.ToLower();

                int searchTextIndex = page.IndexOf(searchText.ToLower());
                if (searchTextIndex < 0)
                {
                    Log.Debug(log, $"FindVersion: searchText not found");
                    return(null);
                }
                // The begin marker is searched only after the end of the matched label. Without
                // this, a quote earlier in the text could be picked up.
                searchTextIndex += searchText.Length;

                int startIndex = page.IndexOf(itemBeginSearchText.ToLower(), searchTextIndex);
                if (startIndex < 0)
                {
                    Log.Debug(log, $"FindVersion: itemBeginSearchText not found");
                    return(null);
                }
                // Skipping past the begin marker leaves startIndex on the first character of the
                // value. With quote markers, that is the character after the opening quote.
                startIndex += itemBeginSearchText.Length;

                int endIndex = page.IndexOf(itemEndSearchText.ToLower(), startIndex);
                if (endIndex < 0)
                {
                    Log.Debug(log, $"FindVersion: itemEndSearchText not found");
                    return(null);
                }

                // An empty value (two adjacent markers) gives length 0 and returns an empty
                // string, which the Has methods treat as unknown.
                int versionLength = endIndex - startIndex;

                var result = htmlPage.Substring(startIndex, versionLength).Trim();
                Log.Debug(log, $"FindVersion: found {result}");
                return(result);
            }

            /// <summary>
            /// Locates the element whose id attribute equals firmwareType, takes the whole
            /// enclosing span element, and returns the first word of its visible text. Example: for
            /// the element with id main and text 3.20 build, it returns 3.20. It returns null only
            /// when the id is absent.
            /// </summary>
            private String FindVersion(string htmlPage, string firmwareType, Obnenex.Log log = null)
            {
                Log.Debug(log, $"FindVersion(firmwareType = {firmwareType})");

                string page = htmlPage.ToLower();

                // The id is matched with double quotes exactly as written. A single-quoted or
                // unquoted id attribute is not found.
                int id = page.IndexOf($"id=\"{firmwareType.ToLower()}\"");
                if (id < 0)
                {
                    Log.Debug(log, $"FindVersion: firmwareType not found");
                    return(null);
                }

                // id -> beginIndex
                string beginTag = String.Format("<{0}", "span");
                // Walks backward from the id to the nearest preceding span opening tag. If none
                // exists, the loop stops at index 0 and the whole page is taken from its start.
                for (; id > 0 && !IsMatchText(page, id, beginTag); id--);

                // The sub-page starts at the span tag, so GetNode is called with index 0, where
                // its opening-tag check succeeds.
                var subHtmlPage = htmlPage.Substring(id);
                string node = GetNode(subHtmlPage, 0, "span"); // beginIndex -> endIndex
                string result = GetNodeData(node); // begin/endIndex -> version

                Log.Debug(log, $"FindVersion: found {result}");
                return(result);
            }

            /// <summary>
            /// Returns the element that begins with tagName at startIndex, including its closing
            /// tag, by counting nested opening and closing tags. If there is no opening tag there,
            /// or the closing tags never balance, it returns the rest of the string from
            /// startIndex. Matching is case-insensitive, but the returned text keeps its original
            /// case.
            /// </summary>
            private string GetNode(string htmlPage, int startIndex, string tagName)
            {
                int n = htmlPage.Length;

                tagName = tagName.ToLower();

                string page = htmlPage.ToLower();

                string beginTag = String.Format("<{0}", tagName);
                int beginLength = beginTag.Length;

                string endTag = String.Format("</{0}>", tagName);
                int endLength = endTag.Length;

                // IndexOf equal to 0 means the tag sits at the very start of the page. The caller
                // always passes 0 here.
                if (page.IndexOf(beginTag, startIndex) == 0)
                {
                    // Incremented on each opening tag and decremented on each closing tag. The
                    // element ends where the count returns to zero. Example: for two nested spans
                    // holding a, the count goes 1, 2, 1, 0, and the cut is made after the second
                    // closing tag.
                    int nested = 0;

                    // The upper bound keeps a full closing tag inside the string at every position
                    // checked. The opening tag is shorter, so its comparison also stays in range.
                    for (int p = startIndex; p <= n - endLength; p++)
                    {
                        if (IsMatchText(page, p, beginTag))
                        {
                            nested++;
                        }
                        else if (IsMatchText(page, p, endTag))
                        {
                            nested--;
                            if (nested == 0)
                            {
                                return (htmlPage.Substring(startIndex, p + endLength - startIndex));
                            }
                        }
                    }
                }

                // Fallback when no balanced element is found, so the caller still gets text to
                // strip.
                return htmlPage.Substring(startIndex);
            }

            /// <summary>
            /// Ordinal, case-sensitive comparison of search against text at startIndex. The caller
            /// must keep startIndex plus the search length within the text, and passes lowercased
            /// text when case must not matter.
            /// </summary>
            private bool IsMatchText(string text, int startIndex, string search)
            {
                int l = search.Length;

                for (int i = 0; i < l; i++)
                {
                    if (text[startIndex + i] != search[i])
                    {
                        return (false);
                    }
                }

                return (true);
            }

            /// <summary>
            /// Strips markup with a three-state scan, then keeps only the first
            /// whitespace-delimited word. Null or empty input gives an empty string. Example: the
            /// text of a span element holding &amp;nbsp;V2.10 (beta) reduces to V2.10 (beta) and
            /// then to V2.10.
            /// </summary>
            private string GetNodeData(string text)
            {
                var data = "";
                // 0 copies text, 1 skips everything up to the next closing angle bracket, 2 skips
                // an entity up to its semicolon.
                int mode = 0;

                if (!string.IsNullOrEmpty(text))
                {
                    foreach (var ch in text)
                    {
                        switch (mode)
                        {
                            case 0:
                                // <entryText>
                                if (ch == '<')
                                {
                                    mode = 1;
                                    continue;
                                }

                                // &nbsp;
                                if (ch == '&')
                                {
                                    mode = 2;
                                    continue;
                                }

                                // entryText
                                data += ch;
                                break;

                            case 1:
                                if (ch == '>')
                                {
                                    mode = 0;
                                }
                                break;

                            case 2:
                                // Entities are dropped entirely rather than turned into
                                // characters, so a non-breaking space adds nothing between words.
                                if (ch == ';')
                                {
                                    mode = 0;
                                }
                                break;
                        }
                    }
                }

                // Trimming first means leading whitespace cannot produce an empty first word.
                data = data.Trim();

                int n = data.Length;

                // Cuts at the first whitespace, so trailing details such as build notes are
                // dropped from the version.
                for (int i = 0; i < n; i++)
                {
                    if (Char.IsWhiteSpace(data[i]))
                    {
                        return(data.Substring(0, i));
                    }
                }

                return(data);
            }

            /// <summary>
            /// Writes one header line, then one line for each version that is known. Unknown
            /// components are left out instead of being printed as empty.
            /// </summary>
            public void LogInfo(Obnenex.Log log)
            {
                Obnenex.Log.Info(log, $"{_device.GetNameAndIPAddress()} current version info:");
                if (HasUserland())    Obnenex.Log.Info(log, $"   userland = {Userland}");
                if (HasMcu())         Obnenex.Log.Info(log, $"   mcu = {Mcu}");
                if (HasSwitch())      Obnenex.Log.Info(log, $"   switch = {Switch}");
                if (HasMain())        Obnenex.Log.Info(log, $"   main = {Main}");
                if (HasModule())      Obnenex.Log.Info(log, $"   module = {Module}");
                if (HasDspFirmware()) Obnenex.Log.Info(log, $"   dsp firmware = {DspFirmware}");
                if (HasDspParam())    Obnenex.Log.Info(log, $"   dsp param = {DspParam}");
            }

            /// <summary>
            /// Maps a firmware file type from the upgrade rules to the stored version,
            /// case-insensitively. Two type names share the userland field. An unrecognised type
            /// returns null, which the upload check treats as no current version, so the file is
            /// uploaded.
            /// </summary>
            public string GetFileVersion(string firmwareFileType)
            {
                var type = firmwareFileType.ToLower();

                if (type == "userland" ||
                    type == "uimage_userland")
                {
                    return Userland;
                }
                else if (type == "switch")
                {
                    return Switch;
                }
                else if (type == "main")
                {
                    return Main;
                }
                else if (type == "module")
                {
                    return Module;
                }
                else if (type == "mcu")
                {
                    return Mcu;
                }
                else if (type == "dspfirmware")
                {
                    return DspFirmware;
                }
                else if (type == "dspparam")
                {
                    return DspParam;
                }

                return null;
            }
        }

        // ................................

        #endregion

        #region DcWebClient class

        // ................................

        public class DcWebClient : System.Net.WebClient
        {
            /// <summary>
            /// The timeouts are in milliseconds, as the comments state. With no retries by default,
            /// a plain instance behaves like WebClient apart from the timeout.
            /// </summary>
            public const int DefaultTimeout             = 600 * 1000;   // default 10 minutes
            public const int DefaultMaxErrorTimeToRetry = 1500;         // default 1.5 seconds
            public const int DefaultRetries             = 0;            // no retries by default
            public const int DefaultRetryDelay          = 1000;         // default 1 seconds

            #region Private members

            /// <summary>
            /// Used only to write retry messages to the log.
            /// </summary>
            private SpiServices _owner;
            private Obnenex.Log  _log;

            #endregion

            #region Public properties

            /// <summary>
            /// Applied to every request this client creates, through the GetWebRequest override.
            /// </summary>
            public int Timeout { get; set; }
            /// <summary>
            /// An attempt that fails after running longer than this many milliseconds is not
            /// retried. A slow failure such as a timeout is rethrown at once, and only quick
            /// failures are repeated.
            /// </summary>
            public int MaxErrorTimeToRetry { get; set; }
            public int Retries { get; set; }
            public int RetryDelay { get; set; }
            
            #endregion

            #region Construction

            /// <summary>
            /// Defaults come from the constants above. Callers override them by named argument, as
            /// the upgrade steps do.
            /// </summary>
            public DcWebClient(SpiServices owner, Obnenex.Log log = null, int timeout = DefaultTimeout, int maxErrorTimeToRetry = DefaultMaxErrorTimeToRetry, int retries = DefaultRetries, int retryDelay = DefaultRetryDelay)
            {
                _owner = owner;
                _log = log;
                Timeout = timeout;
                MaxErrorTimeToRetry = maxErrorTimeToRetry;
                Retries = retries;
                RetryDelay = retryDelay;
            }

            #endregion

            #region WebClient override methods

            protected override System.Net.WebRequest GetWebRequest(Uri address)
            {
                var webRequest = base.GetWebRequest(address);
                // WebClient has no timeout property of its own. Setting it on each created request
                // is how Timeout takes effect.
                webRequest.Timeout = Timeout;
                return webRequest;
            }

            #endregion

            #region WebClient methods but with Retries

            //
            // This is the same as the WebClient.DownloadString() but with retries
            //
            public string DownloadString(string address)
            {
                // These methods hide the base methods, so the retry logic runs only when the call
                // goes through a DcWebClient reference. Up to Retries plus one attempts are made.
                // Example: with Retries 2, the first two failures increment the counter to 1 and
                // then 2, and the third failure is rethrown.
                int retry = 0;

                while (true)
                {
                    // Timed per attempt, so the retry-time limit applies to each single failure,
                    // not to the total time spent.
                    var beginTime = DateTime.Now;

                    try
                    {
                        return(base.DownloadString(address));
                    }
                    catch (Exception exception)
                    {
                        // The counter is compared before it is incremented, so Retries counts
                        // extra attempts, not total attempts.
                        if (retry++ >= Retries)
                        {
                            throw exception;
                        }
                        else
                        {
                            if (DateTime.Now > beginTime + TimeSpan.FromMilliseconds(MaxErrorTimeToRetry))
                            {
                                throw exception;
                            }
                            else
                            {
                                // With a zero RetryDelay, the next attempt starts at once and
                                // nothing is logged.
                                if (RetryDelay > 0)
                                {
                                    _owner.LogInfo(_log, $"WebClient.DownloadString( {address} ): Exception: {exception.Message}: Retry after {RetryDelay} ms", true);
                                    System.Threading.Thread.Sleep(RetryDelay);
                                }
                            }
                        }
                    }
                }
            }

            //
            // This is the same as the WebClient.UploadFile() but with retries
            //
            public byte[] UploadFile(string uri, string filename)
            {
                // Same retry scheme as DownloadString. The upload step creates this client with
                // zero retries, so there the file is sent only once.
                int retry = 0;

                while (true)
                {
                    var beginTime = DateTime.Now;

                    try
                    {
                        return (base.UploadFile(uri, filename));
                    }
                    catch (Exception exception)
                    {
                        if (retry++ >= Retries)
                        {
                            throw exception;
                        }
                        else
                        {
                            if (DateTime.Now > beginTime + TimeSpan.FromMilliseconds(MaxErrorTimeToRetry))
                            {
                                throw exception;
                            }
                            else
                            {
                                if (RetryDelay > 0)
                                {
                                    _owner.LogInfo(_log, $"WebClient.UploadFile( {uri + ", " + filename} ): Exception: {exception.Message}: Retry after {RetryDelay} ms", true);
                                    System.Threading.Thread.Sleep(RetryDelay);
                                }
                            }
                        }
                    }
                }
            }

            #endregion
        }

        // ................................

        #endregion

        #region Private members

        private const string BackupFilename = "config_file.bin";

        /// <summary>
        /// Reset at the start of each upgrade run. A factory reset, or an upload that completes,
        /// sets it, and a reboot action runs only while it is set. Nothing clears it after a
        /// reboot, so later reboot actions in the same run also execute.
        /// </summary>
        private bool _rebootRequired;

        /// <summary>
        /// Compared with the HResult of exceptions from the prepare-for-upload request. A match is
        /// treated as success.
        /// </summary>
        private const int ProtocolErrorExceptionHResult = -2146233079;

        #endregion

        #region Construction

        /// <summary>
        /// All device data and the HTTP helpers come from the base class.
        /// </summary>
        public SpiDcServices(SpiDriver driver)
            : base(driver)
        {
            // Empty
        }

        #endregion

        #region SpiDriver virtual method implementations

        // ................................

        public override Obnenex.Error ChangePassword(string newPassword, Obnenex.Log log = null)
        {
            // The request is authenticated with the credentials the device holds at this point.
            var httpClient = GetHttpClient();
            // The new password is sent twice, as value and as confirmation. Both values are
            // URL-escaped, and a null username or password becomes an empty string.
            string command = string.Format("/cgi-bin/security.cgi?security_user={0}&security_userpass_0={1}&confirm={1}", Uri.EscapeDataString(Device.Username ?? string.Empty), Uri.EscapeDataString(newPassword ?? string.Empty));

            // Only a missing response counts as failure. The response content is not inspected.
            using (var response = httpClient.Get(command, out Exception exception, 3000))
            {
                if (response == null)
                {
                    return(LogError(new Obnenex.Error(Obnenex.Error.Codes.Exception, null, exception), log));
                }
            }

            return(null);
        }

        // ................................

        public override bool CanBackupToFolder(string folder)
        {
            return(true);
        }

        public override Obnenex.Error BackupToFolder(string folder, Obnenex.Log log = null)
        {
            // KeepAlive lets the export request and the download that follows reuse one
            // connection.
            var httpClient = GetHttpClient();
            httpClient.KeepAlive = true;

            // get backup file

            Exception exception;
            // Asks the device to prepare the configuration export. The body is ignored, and the
            // file is fetched in the next request.
            using (var response = httpClient.Get("/cgi-bin/exportconfig.cgi", out exception))
            {
                if (response == null)
                {
                    return (LogError(new Obnenex.Error(Obnenex.Error.Codes.Exception, null, exception), log));
                }
            }

            // STEP 2,  download binary file from the DC camera

            byte[] buffer;
            using (var response = httpClient.Get("/lang1/linktgz/config_file.bin", out exception))
            {
                if (response == null)
                {
                    return (LogError(new Obnenex.Error(Obnenex.Error.Codes.Exception, null, exception), log));
                }

                // An empty download is reported as an invalid message rather than written as a
                // zero-byte backup.
                buffer = response.AsBytes();
                if (buffer == null || buffer.Length == 0)
                {
                    return (LogError(new Obnenex.Error(Obnenex.Error.Codes.InvalidMessage, null, exception), log));
                }
            }

            // STEP 3, Write binary file to the backup folder

            var backupFilename = System.IO.Path.Combine(folder, BackupFilename);
            if (!WriteBinaryFile(backupFilename, buffer, log))
            {
                return (LogError(new Obnenex.Error(Obnenex.Error.Codes.FileError, String.Format("Failed to write file {0}", backupFilename)), log));
            }

            // success

            return(null);
        }

        // ................................

        public override Obnenex.Error RestoreFromFolder(string folder, bool keepNetworkSettings, bool keepCertificates, Obnenex.Log log = null)
        {
            // This device can only restore the complete configuration, so a request to keep
            // network settings is refused before anything is read or sent.
            if (keepNetworkSettings)
            {
                return(LogError(new Obnenex.Error(Obnenex.Error.Codes.InvalidParameters, String.Format("Can't restore and keep the network settings.")), log));
            }

            var backupFilename = System.IO.Path.Combine(folder, BackupFilename);
            if (!System.IO.File.Exists(backupFilename))
            {
                return(LogError(new Obnenex.Error(Obnenex.Error.Codes.FileError, string.Format("File {0} not found", backupFilename)), log));
            }

            // The same file name the backup writes, so a folder made by BackupToFolder can be
            // restored directly.
            byte[] fileData = ReadBinaryFile(backupFilename);
            if (fileData == null)
            {
                return(LogError(new Obnenex.Error(Obnenex.Error.Codes.FileError, String.Format("Failed to read file {0}", backupFilename)), log));
            }

            // Buffering and a single automatic redirect are allowed because the upload answers
            // with a result page that CheckResponse then reads.
            var httpClient = GetHttpClient();
            string command = string.Format(@"/cgi-bin/upgradeconfig.cgi");
            httpClient.KeepAlive = true;
            httpClient.AllowWriteStreamBuffering = true;
            httpClient.MaximumAutomaticRedirections = 1;
            httpClient.AllowAutoRedirect = true;

            // The file goes as one multipart part named filename, carrying the local path and the
            // raw bytes.
            var fileHttpPart = new Obnenex.Http.BinaryPart("filename", backupFilename, fileData);
            var httpMultiPart = new Obnenex.Http.MultiPart(new List<Obnenex.Http.Part> { fileHttpPart });

            Obnenex.Log.Info(log, $"{Device.GetNameAndIPAddress()}: restore configuration from file {backupFilename}");

            // The progress callback copies upload progress into the Progress property while the
            // post runs.
            using (var response = httpClient.Post(command, httpMultiPart, out Exception exception, 2 * 60 * 1000, RestoreFromFolderProgress))
            {
                if (response == null)
                {
                    return(LogError(new Obnenex.Error(Obnenex.Error.Codes.Exception, null, exception), log));
                }
                else
                {
                    // Success depends on the content of the result page, not only on getting a
                    // response.
                    return (CheckResponse(response.AsStringList(), log));
                }
            }
        }

        /// <summary>
        /// Callback for the restore post. It forwards progress values unchanged.
        /// </summary>
        private void RestoreFromFolderProgress(int progress)
        {
            Progress = progress;
        }

        /// <summary>
        /// Reads the result page of a configuration restore. It finds the first line beginning with
        /// restore, then the first later line beginning with the html tag, and counts the lines
        /// between them as restored files. It returns an error when either marker is missing or the
        /// count is zero. Errors are logged as warnings here, not through LogError.
        /// </summary>
        private Obnenex.Error CheckResponse(List<string> responseLines, Obnenex.Log log = null)
        {
            Obnenex.Error error = null;

            if (responseLines != null)
            {
                // Wrapped in the library's StringList so its Lines can be enumerated.
                Obnenex.StringList response = new Obnenex.StringList(responseLines);

                var beginSearchText = "restore";
                var endSearchText = "<html>";
                int beginLineIndex = -1;
                int endLineIndex = -1;

                int i = 0;
                // i tracks the index of the current line and stops advancing at the break once the
                // end marker is found.
                foreach (var line in response.Lines)
                {
                    if (beginLineIndex < 0)
                    {
                        // Markers are compared after trimming and lowercasing, so indentation and
                        // capitalisation do not matter.
                        if (line.Trim().ToLower().StartsWith(beginSearchText))
                        { 
                            beginLineIndex = i;
                        }
                    }
                    else if (endLineIndex < 0)
                    {
                        if (line.Trim().ToLower().StartsWith(endSearchText))
                        {
                            endLineIndex = i;
                            break;
                        }
                    }
                    i++;
                }

                if (beginLineIndex < 0)
                {
                    var message = String.Format("Invalid response: possibly the backup file is invalid? [#beginLineIndex]");
                    Obnenex.Log.Warning(log, $"{Device.GetNameAndIPAddress()}: {message}");
                    error = new Obnenex.Error(Obnenex.Error.Codes.FileError, message);
                }
                else if (endLineIndex < 0)
                {
                    var message = String.Format("Invalid response: possibly the backup file is invalid? [#endLineIndex]");
                    Obnenex.Log.Warning(log, $"{Device.GetNameAndIPAddress()}: {message}");
                    error = new Obnenex.Error(Obnenex.Error.Codes.FileError, message);
                }
                else
                {
                    // Example: lines Restore:, a.conf, b.conf and the html tag give indices 0 and
                    // 3, so 3 - 1 - 0 = 2 files. Adjacent marker lines give 0.
                    var nrFiles = endLineIndex - 1 - beginLineIndex;
                    if (nrFiles == 0)
                    {
                        var message = String.Format("Invalid response: possibly the backup file is invalid? [#noFiles]");
                        Obnenex.Log.Warning(log, $"{Device.GetNameAndIPAddress()}: {message}");
                        error = new Obnenex.Error(Obnenex.Error.Codes.FileError, message);
                    }
                }
            }
            else
            {
                var message = String.Format("Invalid response: missing response");
                Obnenex.Log.Warning(log, $"{Device.GetNameAndIPAddress()}: {message}");
                error = new Obnenex.Error(Obnenex.Error.Codes.FileError, message);
            }

            return (error);
        }

        // ................................

        public override bool CanUpgradeFirmwareFromFolder(string folder)
        {
            return(true);
        }

        /// <summary>
        /// Reads the device versions and the folder's rules, then runs each action the rules return
        /// for this device in order. A failed action marks the run as failed but does not stop the
        /// actions after it. The result is a single FileError if any action failed, otherwise null.
        /// </summary>
        public override Obnenex.Error UpgradeFirmwareFromFolder(string folder, Obnenex.Log log = null)
        {
            if (!System.IO.Directory.Exists(folder))
            {
                return(LogError(new Obnenex.Error(Obnenex.Error.Codes.FileError, string.Format("Directory {0} not found", folder)), log));
            }

            // Progress reaches 5 after the version read and 10 after the rules read. The action
            // loop then covers the remaining 90.
            Progress = 0;

            // Versions are read once here and not read again after uploads, so every upload check
            // compares against the versions found at the start.
            var versionInfo = new VersionInfo(Device);
            if (!versionInfo.Read(log))
            {
                return(LogError(new Obnenex.Error(Obnenex.Error.Codes.FileError, string.Format("Failed to read version info")), log));
            }
            versionInfo.LogInfo(log);

            Progress = 5;

            // The rules file is read from the same folder that holds the firmware files.
            var upgradeRules = new DcUpgradeRules(log);
            if (!upgradeRules.ReadFile(folder))
            {
                return(LogError(new Obnenex.Error(Obnenex.Error.Codes.FileError, string.Format("Failed to read the upgrade rules file")), log));
            }

            Progress = 10;

            var model = Device.ModelName;
            var userland = versionInfo.Userland;
            var macAddress = Device.MacAddress;

            // Rules are selected by model, current userland version and MAC address. Null means no
            // rule applies, so nothing is done.
            List<string> actions = upgradeRules.GetActions(model, userland, macAddress);
            if (actions == null)
            {
                return(LogError(new Obnenex.Error(Obnenex.Error.Codes.FileError, $"No upgrade rule found for model {model}, version {userland}"), log));
            }

            //
            var progress1 = Progress;
            var nrActions = actions.Count;
            bool allActionsSucceeded = true;
            // Cleared for each run, so a factory reset or upload from an earlier run cannot
            // trigger a reboot now.
            _rebootRequired = false;

            for (int i = 0; i < nrActions; i++)
            {
                string action = actions[i];

                if (!Device.IsStarted())
                {
                    LogError(log, $"Device is now Offline, aborting operation", true);
                    allActionsSucceeded = false;
                }
                else if (!Device.IsConnected())
                {
                    LogError(log, $"Device is no longer Connected, aborting operation", true);
                    allActionsSucceeded = false;
                }

                // Action keywords are matched case-insensitively. A reboot with nothing pending is
                // logged and counts as success.
                if (action.ToLower() == "reboot")
                {
                    if (_rebootRequired)
                    {
                        if (!ExecuteRebootAction(versionInfo, log))
                        {
                            allActionsSucceeded = false;
                        }
                    }
                    else
                    {
                        LogInfo(log, $"Ignoring Reboot instruction, not required at this time.", true);
                    }
                }
                else if (action.ToLower() == "factorydefault")
                {
                    if (!ExecuteFactoryDefaultAction(versionInfo, log))
                    {
                        allActionsSucceeded = false;
                    }
                }
                else if (action.IndexOf('=') > 0)
                {
                    // Any action containing an equals sign after its first character is taken as a
                    // firmware file upload. Its parts come from DcUpgradeRules and are then joined
                    // to the folder path.
                    string firmwareFileType;
                    string firmwareFileVersion;
                    string firmwareFilename;
                    bool forcedWrite;

                    DcUpgradeRules.SplitUploadFirmwareFileAction(action, out firmwareFileType, out firmwareFileVersion, out firmwareFilename, out forcedWrite);
                    string firmwareFilepath = System.IO.Path.Combine(folder, firmwareFilename);
                    if (!ExecuteUploadFirmwareFileAction(versionInfo, firmwareFileType, firmwareFileVersion, firmwareFilepath, forcedWrite, log))
                    {
                        allActionsSucceeded = false;
                    }
                }
                else
                {
                    LogError(log, $"Cannot execute unknown action \"{action}\"", true);
                    allActionsSucceeded = false;
                }

                // Spreads the remaining range evenly over the actions, with integer division.
                // Example: starting at 10 with 4 actions, Progress goes to 32, 55, 77 and 100.
                Progress = progress1 + (int) (((100 - progress1) * (1 + i) / nrActions));
            }

            //
            Progress = 100;

            // Progress is already 100 here, even when the run failed.
            if (!allActionsSucceeded)
            {
                return(LogError(new Obnenex.Error(Obnenex.Error.Codes.FileError), log));
            }

            return(null);
        }

        /// <summary>
        /// Sends the restart request with a one-minute timeout and up to two retries, then waits
        /// for the device to reconnect. It waits even if the request failed, and it returns true
        /// only when both the request and the wait succeed.
        /// </summary>
        private bool ExecuteRebootAction(VersionInfo versionInfo, Obnenex.Log log = null)
        {
            LogInfo(log, $"Reboot", true);

            if (SimulateUploadFirmwareFiles)
            {
                LogDebug(log, $"-> simulation mode, success = true", true);
                return (true);
            }

            bool success = false;

            // A direct URL built from the device's IP address and port, used with a DcWebClient
            // instead of the base HTTP client.
            var uri = String.Format("http://{0}:{1}/cgi-bin/admin/restart.cgi", Device.IPAddress, Device.Port);

            // Credentials are attached only when a username is set. Otherwise the request goes
            // without authentication.
            using (var client = new DcWebClient(this, log, timeout: 60 * 1000, retries: 2))
            {
                if (!string.IsNullOrEmpty(Device.Username))
                {
                    client.Credentials = new System.Net.NetworkCredential(Device.Username, Device.Password);
                }

                try
                {
                    var response = client.DownloadString(uri);
                    LogInfo(log, $"-> response = {response.Trim()}", true);
                    success = true;
                }
                catch (Exception exception)
                {
                    LogError(log, $"Reboot failed: exception: {exception.Message}", true);
                }
            }

            if (!WaitForDeviceBackOnline(versionInfo, log))
            {
                success = false;
            }

            return (success);
        }

        /// <summary>
        /// Resets the device, waits for it to come back, then sets the saved password again. It
        /// always marks a reboot as required, even when a step failed, so a later reboot action in
        /// the rules will run.
        /// </summary>
        private bool ExecuteFactoryDefaultAction(VersionInfo versionInfo, Obnenex.Log log = null)
        {
            LogInfo(log, $"Restore factory defaults", true);

            if (SimulateUploadFirmwareFiles)
            {
                LogDebug(log, $"-> simulation mode, success = true", true);
                return (true);
            }

            bool success = false;

            // The reset returns the password to the default, so the current one must be kept to
            // set it again afterwards.
            var oldPassword = Device.Password; // save, needed to change the password after reboot

            var uri = String.Format("http://{0}:{1}/cgi-bin/admin/factorydefault.cgi", Device.IPAddress, Device.Port);

            // Only one retry, and a failure that took longer than 1.5 seconds is not retried.
            using (var client = new DcWebClient(this, log, timeout: 60 * 1000, maxErrorTimeToRetry: 1500, retries: 1))
            {
                if (!string.IsNullOrEmpty(Device.Username))
                {
                    client.Credentials = new System.Net.NetworkCredential(Device.Username, Device.Password);
                }

                try
                {
                    var response = client.DownloadString(uri);
                    LogInfo(log, $"-> response = {response.Trim()}", true);
                    success = true;
                }
                catch (Exception exception)
                {
                    LogError(log, $"Restore factory defaults failed: exception: {exception.Message}", true);
                }
            }

            Device.Password = "1234"; //after factory defaults the password is always 1234

            if (!WaitForDeviceBackOnline(versionInfo, log))
            {
                success = false;
            }

            // ChangePassword logs in with the default password now in Device.Password and sets the
            // saved one; once that succeeds, Device.Password is set back to the saved one too.
            if (ChangePassword(oldPassword, log) != null)
            {
                success = false;
            }
            else
            {
                Device.Password = oldPassword;
            }

            // Set after all outcomes above, including failures.
            _rebootRequired = true;

            return (success);
        }

        /// <summary>
        /// Checks whether the file is needed, prepares the device, uploads and waits for the device
        /// to reconnect. A reboot is marked as required only if all of these succeed. A skipped
        /// upload counts as success and leaves the reboot flag unchanged.
        /// </summary>
        private bool ExecuteUploadFirmwareFileAction(VersionInfo versionInfo, string firmwareFileType, string firmwareFileVersion, string firmwareFilename, bool forcedWrite, Obnenex.Log log = null)
        {
            LogInfo(log, $"Upload {firmwareFileType} firmware file", true);

            bool success = false;

            // Each step runs only if the previous one succeeded, so a failed prepare prevents any
            // upload.
            if (IsUploadFirmwareFileNeeded(versionInfo, firmwareFileType, firmwareFileVersion, forcedWrite, log))
            {
                if (PrepareForUploadFirmwareFile(log))
                {
                    if (UploadFirmwareFile(firmwareFileType, firmwareFileVersion, firmwareFilename, log))
                    {
                        if (WaitForDeviceBackOnline(versionInfo, log))
                        {
                            success = true;
                            _rebootRequired = true;
                        }
                    }
                }
                else
                {
                    LogError(log, $"Failed to upload {firmwareFileType} firmware file", true);
                }
            }
            else
            {
                LogInfo(log, $"Upload {firmwareFileType} firmware file was Canceled", true);
                success = true;
            }

            return (success);
        }

        /// <summary>
        /// Decides whether to upload by comparing the version from the rules with the version read
        /// from the device. An unknown version on either side means upload. Different versions mean
        /// upload. Equal versions skip the upload only when UploadDifferentFirmwareFilesOnly is set
        /// and the action is not forced.
        /// </summary>
        private bool IsUploadFirmwareFileNeeded(VersionInfo versionInfo, string firmwareFileType, string firmwareFileVersion, bool forcedWrite, Obnenex.Log log = null)
        {
            bool isNeeded;

            if (versionInfo == null)
            {
                LogInfo(log, $"No current version information available for {Device.GetNameAndIPAddress()}.", true);
                isNeeded = true;
            }
            else if (string.IsNullOrEmpty(firmwareFileVersion))
            {
                LogInfo(log, $"The firmware folder does not contain version information.", true);
                isNeeded = true;
            }
            else
            {
                // Returns null for file types GetFileVersion does not map, which leads to an
                // upload below.
                var currentFileVersion = versionInfo.GetFileVersion(firmwareFileType);

                if (string.IsNullOrEmpty(currentFileVersion))
                {
                    LogInfo(log, $"No current {firmwareFileType} version information available for {Device.GetNameAndIPAddress()}.", true);
                    isNeeded = true;
                }
                else if (currentFileVersion != firmwareFileVersion)
                {
                    // The comparison is exact and ordinal. Example: 1.2.3 on the device and 1.2.4
                    // in the folder give an upload, and so would 1.2.3 against v1.2.3.
                    LogInfo(log, $"{Device.GetNameAndIPAddress()} {firmwareFileType} version is {currentFileVersion}, needs update to version {firmwareFileVersion}.", true);
                    isNeeded = true;
                }
                else
                {
                    LogInfo(log, $"{Device.GetNameAndIPAddress()} {firmwareFileType} version is {currentFileVersion}, same version as found in the firmware folder.", true);

                    // Example: both at 1.2.3, the static switch true and no forced flag give
                    // false. Setting either the forced flag or clearing the switch gives true.
                    if (UploadDifferentFirmwareFilesOnly && !forcedWrite)
                    {
                        isNeeded = false;
                    }
                    else
                    {
                        LogInfo(log, $"{firmwareFileType} firmware will be updated anyway, to version {currentFileVersion}.", true);
                        isNeeded = true;
                    }
                }
            }

            LogInfo(log, $"Upload {firmwareFileType} firmware file is {(isNeeded ? "" : "NOT ")}needed.", true);

            return (isNeeded);
        }

        /// <summary>
        /// Calls the device's pre-upgrade request with a one-minute timeout and two retries.
        /// Besides a normal response, an exception whose HResult matches
        /// ProtocolErrorExceptionHResult also counts as ready.
        /// </summary>
        private bool PrepareForUploadFirmwareFile(Obnenex.Log log = null)
        {
            LogInfo(log, $"Prepare for upload", true);

            if (SimulateUploadFirmwareFiles)
            {
                LogDebug(log, $"-> simulation mode, success = true", true);
                return (true);
            }

            bool success = false;

            var uri = String.Format("http://{0}:{1}/cgi-bin/admin/beforeupgrade.cgi", Device.IPAddress, Device.Port);

            using (var client = new DcWebClient(this, log, timeout: 60 * 1000, retries: 2))
            {
                if (!string.IsNullOrEmpty(Device.Username))
                {
                    client.Credentials = new System.Net.NetworkCredential(Device.Username, Device.Password);
                }

                try
                {
                    var response = client.DownloadString(uri);
                    LogInfo(log, $"-> response = {response.Trim()}", true);
                    success = true;
                }
                catch (Exception exception)
                {
                    // Only this HResult is accepted. Any other exception, after the retries, fails
                    // the preparation.
                    if (exception.HResult == ProtocolErrorExceptionHResult)
                    {
                        LogInfo(log, $"Prepare for upload: ignoring exception: {exception.Message}", true);
                        success = true;
                    }
                    else
                    {
                        LogError(log, $"Prepare for upload failed: exception: {exception.Message}", true);
                    }
                }
            }

            return (success);
        }

        /// <summary>
        /// Posts the file with a ten-minute timeout and no retries, so the file is never sent
        /// twice. The file's own name goes in the query string. A missing local file fails without
        /// any request being made.
        /// </summary>
        private bool UploadFirmwareFile(string firmwareFileType, string firmwareFileVersion, string firmwareFilename, Obnenex.Log log = null)
        {
            LogInfo(log, $"Upload {firmwareFileType} firmware file {firmwareFilename}", true);

            if (SimulateUploadFirmwareFiles)
            {
                LogDebug(log, $"-> simulation mode, success = true", true);
                return (true);
            }

            bool success = false;

            if (System.IO.File.Exists(firmwareFilename))
            {
                var fileName = System.IO.Path.GetFileName(firmwareFilename);

                var uri = String.Format("http://{0}:{1}/cgi-bin/admin/firmwareupgrade.cgi?filename={2}", Device.IPAddress, Device.Port, fileName);

                using (var client = new DcWebClient(this, log, timeout: 600 * 1000, maxErrorTimeToRetry: 1500, retries: 0))
                {
                    if (!string.IsNullOrEmpty(Device.Username))
                    {
                        client.Credentials = new System.Net.NetworkCredential(Device.Username, Device.Password);
                    }

                    try
                    {
                        var response = client.UploadFile(uri, firmwareFilename);
                        // The response bytes are decoded as ASCII only for logging. Success
                        // depends solely on the upload not throwing.
                        LogInfo(log, $"-> response = {new string(System.Text.Encoding.ASCII.GetChars(response)).Trim()}", true);
                        success = true;

                        // Note: The result contains a FORCE REBOOT timer, which triggers after about 80-90 seconds
                        //       -> Use the rules.csv file FileVersion=FileName[!] option to prevent this
                    }
                    catch (Exception exception)
                    {
                        LogError(log, $"Failed to upload firmware file {fileName}: exception: {exception.Message}", true);
                    }
                }
            }
            else
            {
                LogError(log, $"Failed to upload firmware: file {firmwareFilename} not found", true);
            }

            return (success);
        }


        /// <summary>
        /// Hands the wait to Device.Reconnect with a forced disconnect and a reconnect limit of 5 *
        /// 60 * 1000, which matches the five minutes in the failure message.
        /// </summary>
        private bool WaitForDeviceBackOnline(VersionInfo versionInfo, Obnenex.Log log = null)
        {
            bool success = false;

            LogInfo(log, $"Wait for device to come back online", true);

            if (SimulateUploadFirmwareFiles)
            {
                LogDebug(log, $"-> simulation mode, success = true", true);
                return (true);
            }

            if (Device.Reconnect(restartDevice: false, timeout: GARTETRO.Device.DisconnectedTimeout, forceDisconnect: true, reconnectTimeout: 5*60*1000))
            {
                LogInfo(log, $"Device is back online", true);
                success = true;
            }
            else
            {
                LogError(log, $"Device is still offline after 5 minutes waiting", true);
            }

            return (success);
        }

        // ................................

        public override Obnenex.Error FactoryDefaults(bool keepNetworkSettings, Obnenex.Log log = null)
        {
            // Keeping network settings selects the partial restore request. Otherwise the full
            // restore request is used.
            var command = keepNetworkSettings ? "/cgi-bin/admin/factorydefault.cgi?button=Partial+Restore&REMOTE_USER=Admin" : "/cgi-bin/admin/hardfactorydefault.cgi?button=Full+Restore&REMOTE_USER=Admin";

            // As in ChangePassword, only a missing response counts as failure, and the device's
            // reply is not checked.
            using (var response = GetHttpClient().Get(command, out Exception exception, 3000))
            {
                if (response == null)
                {
                    return (LogError(new Obnenex.Error(Obnenex.Error.Codes.Exception, null, exception), log));
                }
            }

            return(null);
        }

        // ................................

        #endregion
    }
}
