/*
 * Loads an upgrade rules file from a folder and answers which action lines to run for a device,
 * given its model, its current firmware version and its MAC address. ReadFile drives a
 * line-by-line state machine over the INI-like text. It builds Group objects that map model names
 * and version-prefix lists to ordered step names, then replaces every step name with the action
 * line of its [StepN] section. GetActions works only after a successful ReadFile: it takes the
 * first group naming the model and the first version entry whose prefixes match. For each action
 * it then chooses a variant by the last six hex digits of the MAC address.
 * SplitUploadFirmwareFileAction is a static helper that breaks one action line into type, version,
 * path and forced flag.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using Path = System.IO.Path;
using Obnenex;

#endregion "Using directives"

namespace GARTETRO
{
    /// <summary>
    /// An instance cannot be used until ReadFile returns true, and each ReadFile call replaces all
    /// rules loaded before.
    /// </summary>
    public class DcUpgradeRules
    {
        #region Public methods

        /// <summary>
        /// The log may be null; it is only ever handed on to Log.Error.
        /// </summary>
        public DcUpgradeRules (Log log = null)
        {
            _log = log;
        }
        /// <summary>
        /// Returns true only when the whole file parses and every step listed under [Steps] has a
        /// matching [StepN] section; each problem is reported through Log.Error and makes the
        /// method return false.
        /// </summary>
        public bool ReadFile (string folder)
        {
            // Cleared first so that a failed read leaves IsValid false and no stale target version
            // behind; _groups may still hold groups built before an error, but GetActions will not
            // use them while _filename is null.
            _filename = null;
            _firmwareVersion = null;
            _groups.Clear ();
            string filename = Path.Combine (folder, Filename);
            if (!File.Exists (filename))
            {
                Log.Error (_log, string.Format (
                    "File {0} not found", filename), false);
                return false;
            }
            try
            {
                // Expected layout: [Target], one firmware version line, then one or more [Group]
                // blocks, each with model lines, [Current Version], a versions line and [Steps]
                // with StepN lines, and finally the [StepN] sections, each followed by one action
                // line.
                int state = State.File;
                const string TargetSection = "Target";
                string fileReadError = null;
                // Maps a [StepN] section name to its action line; filled while reading and used
                // afterwards to replace the step names stored in the groups.
                Dictionary<string, string> steps = new Dictionary<string, string> ();
                using (StreamReader stream = new StreamReader (filename))
                {
                    int lineNumber = 0;
                    string line;
                    Group group = null;
                    string currentFirmwareVersion = null; // init to null to please the compiler
                    string currentSectionStep = null; // init to null to please the compiler
                    // Carried across lines: CheckSection sets it from the text after ']' on a
                    // section line, and the next non-section line consumes it.
                    string sectionExtra = null;
                    // Reading stops at the first error, so fileReadError holds only the first
                    // problem found.
                    while (fileReadError == null && (line = stream.ReadLine ()) != null)
                    {
                        lineNumber++;
                        // Trimming makes lines with only spaces count as blank and lets section
                        // and comment markers be indented.
                        line = line.Trim ();
                        if (line.Length == 0 || line [0] == ';')
                        {
                            // skip blank and comment lines
                            continue;
                        }

                        string section;
                        bool isSection = CheckSection (line, out section, ref sectionExtra);
                        // Example: '[Step3]=X' sets sectionExtra to '=X', and a following line
                        // 'UF_A=bin\a.dat' becomes 'X=UF_A=bin\a.dat'. Extra text that does not
                        // start with '=' is simply dropped.
                        if (!isSection && !string.IsNullOrEmpty (sectionExtra))
                        {
                            // There is text following the square brackets, Make 
                            // this text part of the value.
                            if (sectionExtra.StartsWith ("="))
                            {
                                // The step number is separated from the step action by a 
                                // '=' symbol. Discard the step number. 
                                line = sectionExtra.Substring (1).Trim () + "=" + line;
                            }
                            sectionExtra = null;
                        }
                        // Each state accepts only the next element of the layout; anything else
                        // sets fileReadError with the current line number.
                        switch (state)
                        {
                        case State.File:
                            if (isSection && section == TargetSection)
                            {
                                state = State.Target;
                            }
                            else
                            {
                                fileReadError = string.Format ("Line {0}: expected [{1}]", lineNumber, TargetSection);
                            }
                            break;

                        case State.Target:
                            if (!isSection)
                            {
                                // Any non-section line is taken whole as the target firmware
                                // version; it is not parsed or checked.
                                _firmwareVersion = line;
                                state = State.FirmwareVersion;
                            }
                            else
                            {
                                fileReadError = string.Format ("Line {0}: missing firmware version", lineNumber);
                            }
                            break;

                        case State.FirmwareVersion:
                            if (isSection && section == GroupSection)
                            {
                                // Groups are stored in file order, which decides which group
                                // FindGroup returns when a model is listed in more than one group.
                                group = new Group ();
                                _groups.Add (group);
                                state = State.Group;
                            }
                            else
                            {
                                fileReadError = string.Format ("Line {0}: expected [{1}]", lineNumber, GroupSection);
                            }
                            break;

                        case State.Group:
                            if (!isSection)
                            {
                                // Each non-section line in a group is one model name, compared
                                // later without regard to case.
                                group.AddModel (line);
                            }
                            else if (section == CurrentVersionSection)
                            {
                                state = State.GroupExpectCurrentVersion;
                            }
                            else
                            {
                                fileReadError = string.Format ("Line {0}: expected [{1}]", lineNumber, CurrentVersionSection);
                            }
                            break;

                        case State.GroupExpectCurrentVersion:
                            if (!isSection)
                            {
                                // The whole line becomes the key for the following step lines; it
                                // may list several version prefixes separated by ';'.
                                currentFirmwareVersion = line;
                                state = State.GroupExpectSteps;
                            }
                            else
                            {
                                fileReadError = string.Format ("Line {0}: missing current version(s) line", lineNumber);
                            }
                            break;

                        case State.GroupExpectSteps:
                            if (isSection && section == StepsSection)
                            {
                                state = State.GroupStep;
                            }
                            else
                            {
                                fileReadError = string.Format ("Line {0}: expected [{1}]", lineNumber, StepsSection);
                            }
                            break;

                        case State.GroupStep:
                            if (!isSection)
                            {
                                // The StepN line is stored as a name for now and swapped for its
                                // action line once the whole file is read; it must equal a [StepN]
                                // section name exactly, including case.
                                if (line.StartsWith ("Step"))
                                {
                                    // Repeating a [Current Version] block with the same versions
                                    // line appends to the existing list instead of starting a new
                                    // one.
                                    group.AddStep (currentFirmwareVersion, line);
                                }
                                else
                                {
                                    fileReadError = string.Format ("Line {0}: invalid Step line", lineNumber);
                                }
                            }
                            else if (section == CurrentVersionSection)
                            {
                                state = State.GroupExpectCurrentVersion;
                            }
                            else if (section == GroupSection)
                            {
                                group = new Group ();
                                _groups.Add (group);
                                state = State.Group;
                            }
                            else if (section.StartsWith ("Step"))
                            {
                                // The first [StepN] section ends the group part; from here on only
                                // [StepN] sections and their action lines are accepted.
                                currentSectionStep = section;
                                state = State.ReadStep;
                            }
                            else
                            {
                                fileReadError = string.Format ("Line {0}: invalid Step section", lineNumber);
                            }
                            break;

                        case State.ReadStep:
                            if (!isSection)
                            {
                                try
                                {
                                    // Dictionary.Add throws on a duplicate key, which becomes the
                                    // 'already defined' error.
                                    steps.Add (currentSectionStep, line);
                                    // Each step section takes exactly one action line; a second
                                    // non-section line makes AfterReadStep report an error.
                                    state = State.AfterReadStep;
                                }
                                catch (Exception)
                                {
                                    fileReadError = string.Format ("Line {0}: step {1} is already defined", lineNumber, currentSectionStep);
                                }
                            }
                            else
                            {
                                fileReadError = string.Format ("Line {0}: missing step action line", lineNumber);
                            }
                            break;

                        case State.AfterReadStep:
                            if (isSection && section.StartsWith ("Step"))
                            {
                                currentSectionStep = section;
                                state = State.ReadStep;
                            }
                            else
                            {
                                fileReadError = string.Format ("Line {0}: invalid Step section", lineNumber);
                            }
                            break;
                        }
                    }
                }
                // Only AfterReadStep is an acceptable final state, so the file must end with a
                // [StepN] section and its action line; a file that stops anywhere earlier, an
                // empty one included, is incomplete.
                if (fileReadError == null && state != State.AfterReadStep)
                {
                    fileReadError = string.Format ("file is incomplete");
                }
                if (fileReadError == null)
                {
                    // check that all steps mentioned in the groups are defined in the file
                    for (int group = 0; fileReadError == null && group < _groups.Count; group++)
                    {
                        Group g = _groups [group];
                        for (int version = 0; fileReadError == null && version < g.Versions.Count; version++)
                        {
                            KeyValuePair<string, Steps> pair = g.Versions [version];
                            // GetItems returns the Steps object's own list, so writing into it
                            // replaces each step name with its action line in place.
                            List<string> list = pair.Value.GetItems ();
                            for (int item = 0; fileReadError == null && item < list.Count; item++)
                            {
                                string step = list [item];
                                try
                                {
                                    // The indexer throws for an unknown name, reported as 'not
                                    // defined'; [StepN] sections that no group uses are accepted.
                                    string actionLine = steps [step];
                                    list [item] = actionLine;
                                }
                                catch (Exception)
                                {
                                    fileReadError = string.Format ("Step {0} is not defined", step);
                                }
                            }
                        }
                    }
                }
                if (fileReadError != null)
                {
                    Log.Error (_log, fileReadError, false);
                    return false;
                }
                // Setting _filename last marks the rules as valid for IsValid and GetActions.
                _filename = filename;
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions raised inside the try block, such as I/O failures while reading, are
                // logged and turned into a false result.
                Log.Error (_log, string.Format (
                    "File {0} read error: exception: {1}", filename, ex.Message), false);
                return false;
            }
        }
        /// <summary>
        /// A line counts as a section only if it starts with '[' and has a ']' after at least one
        /// name character; for '[Step2]=X' the section is 'Step2' and sectionExtra is '=X'.
        /// sectionExtra is left untouched for a non-section line and set to an empty string when
        /// nothing follows ']'.
        /// </summary>
        public bool CheckSection (string line, out string section, ref string sectionExtra)
        {
            bool isSection = false;
            section = null;
            if (line.Length > 2 && line.StartsWith ("["))
            {
                int sectionStart = 1;
                int sectionEnd = line.IndexOf ("]", sectionStart);
                if (sectionEnd > sectionStart)
                {
                    isSection = true;
                    section = line.Substring (sectionStart, sectionEnd - sectionStart);
                    int extraStart = sectionEnd + 1;
                    sectionExtra = line.Substring (extraStart, line.Length - extraStart);
                }
            }
            return isSection;
        }
        public bool IsValid ()
        {
            return (_filename != null);
        }
        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
        }
        /// <summary>
        /// Returns null when no rules are loaded, the model or version is empty, the MAC address
        /// yields no value, no group lists the model, or no version entry matches. Otherwise it
        /// returns one entry per step in file order; an entry is itself null when the MAC value
        /// lies below every threshold of that action.
        /// </summary>
        public List<string> GetActions (string modelName, string currentFirmwareVersion, string macAddress)
        {
            // Computed first because an unusable MAC address also leads to null.
            int end = GetMacAddressEnd (macAddress);
            if (!IsValid () || string.IsNullOrEmpty (modelName)
            || string.IsNullOrEmpty (currentFirmwareVersion) || end < 0)
            {
                return null;
            }
            Group group = FindGroup (modelName);
            if (group == null)
            {
                return null;
            }
            // Only the first version entry of the group whose prefix list matches is used.
            Steps steps = group.FindSteps (currentFirmwareVersion);
            if (steps == null)
            {
                return null;
            }
            List<string> list = new List<string> ();
            foreach (string step in steps.GetItems ())
            {
                list.Add (GetActionByMacAddress (step, end));
            }
            return list;
        }
        #endregion "Public methods"

        #region Private methods

        /// <summary>
        /// Returns the first group in file order whose model list contains the name, ignoring case.
        /// </summary>
        private Group FindGroup (string modelName)
        {
            foreach (Group g in _groups)
            {
                if (g.HasModel (modelName))
                {
                    return g;
                }
            }
            return null;
        }
        /// <summary>
        /// Keeps the last six hex digits after removing ':' and '-'. Example: '00:1A:2B:3C:4D:5E'
        /// gives '3C4D5E' = 3,951,966. Returns -1 for null or empty input, fewer than six digits,
        /// or non-hex text; the largest result is 0xFFFFFF = 16,777,215, so it fits in an int.
        /// </summary>
        private int GetMacAddressEnd (string macAddress)
        {
            int value = -1;
            if (!string.IsNullOrEmpty (macAddress))
            {
                macAddress = macAddress.Replace (":", "").Replace("-", "");
                if (macAddress.Length >= 6)
                {
                    macAddress = macAddress.Substring (macAddress.Length - 6);
                    try
                    {
                        value = Convert.ToInt32 (macAddress, 16);
                    }
                    catch (Exception)
                    {
                        // mac address is not a hex number -> ignore the result code
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// An action containing ';' is read as pairs of threshold;action with ascending thresholds,
        /// and the last action whose threshold is not above the MAC value wins. Example:
        /// '000000;UF_A;800000;UF_B' with value 3,951,966: 0 passes, so UF_A is kept; 0x800000 =
        /// 8,388,608 is higher, so the loop stops and UF_A is returned.
        /// </summary>
        private string GetActionByMacAddress (string action, int macAddressValue)
        {
            string [] endsThenAction = action.Split (';');
            if (endsThenAction.Length == 1)
            {
                // only one action, in effect the default action
                return action;
            }
            string result = null;
            // A trailing element without a partner is ignored. A threshold that GetMacAddressEnd
            // reads as -1 (shorter than six digits or not hex) never stops the loop. If the first
            // threshold is already above the value, null is returned.
            for (int i = 0; i + 1 < endsThenAction.Length; i += 2)
            {
                if (macAddressValue < GetMacAddressEnd (endsThenAction [i]))
                {
                    break;
                }
                result = endsThenAction [i + 1];
            }
            return result;
        }
        #endregion "Private methods"

        #region Types

        /// <summary>
        /// Expects at least one '=' in the action; without it, indexing the second part throws.
        /// Example: 'UF_A*1.0=bin\a.dat:IMAGESTORE:FORCED' gives type IMAGESTORE, version 1.0, path
        /// bin\a.dat and forcedWrite true; with no '*' the version is an empty string.
        /// </summary>
        public static void SplitUploadFirmwareFileAction (string action,
            out string firmwareFileType, out string firmwareFileVersion, out string firmwareFileRelativePath, out bool forcedWrite)
        {
            // action in UpgradeRules.ini example format: UF_WRITEIFVERSIONDIFFERS_BUILDIN*4.2.2-132222=bin\buildin_firmware.dat
            string[] actionAndDataSource = action.Split ('=');   // VX-S7020-Z8E-I=UF_WRITEIFVERSIONDIFFERS_BUILDIN*4.2.2-132222:IMAGESTORE
            string[] typeAndVersion = actionAndDataSource [0].Split ('*');
            string[] pathAndLocationType = actionAndDataSource [1].Split (':');
            firmwareFileType = typeAndVersion [0];
            firmwareFileVersion = (typeAndVersion.Length > 1 ? typeAndVersion [1] : "");
            firmwareFileRelativePath = pathAndLocationType [0];
            forcedWrite = false;
            // action[1] can be "LITERAL", "IMAGESTORE"
            // or "FORCED" as in        ="IMAGESTORE:FORCED"
            if (pathAndLocationType.Length > 1 && pathAndLocationType [1] != "LITERAL")
            {
                firmwareFileType = pathAndLocationType [1];
            }
            if (pathAndLocationType.Length > 2 && pathAndLocationType [2] == "FORCED")
            {
                forcedWrite = true;
            }
        }

        /// <summary>
        /// Ordered list of steps for one version entry; it always holds at least one item because
        /// it is only created together with a first step.
        /// </summary>
        private class Steps
        {
            #region Public methods

            public Steps (string firstStep)
            {
                AddStep (firstStep);
            }
            public void AddStep (string step)
            {
                _steps.Add (step);
            }
            public List<string> GetItems ()
            {
                return _steps;
            }
            #endregion "Public methods"

            #region Fields
            private List<string> _steps = new List<string> ();
            #endregion "Fields"
        }

        /// <summary>
        /// Holds the model names of one [Group] block and its version entries in file order, each
        /// pairing a versions line with its Steps.
        /// </summary>
        private class Group
        {
            #region Public methods

            public Group ()
            {

            }
            public void AddModel (string model)
            {
                _models.Add (model);
            }
            /// <summary>
            /// Appends to the entry whose key equals the versions line exactly, or else adds a new
            /// entry at the end, which keeps the file order that FindSteps depends on.
            /// </summary>
            public void AddStep (string version, string step)
            {
                foreach (KeyValuePair<string,Steps> pair in _versions)
                {
                    if (pair.Key == version)
                    {
                        pair.Value.AddStep (step);
                        return;
                    }
                }
                _versions.Add (new KeyValuePair<string, Steps> (version, new Steps (step)));
            }
            public List<KeyValuePair<string,Steps>> Versions
            {
                get { return _versions; }
            }
            /// <summary>
            /// Both sides are lowered before comparing, so 'ab-1' matches 'AB-1'.
            /// </summary>
            public bool HasModel (string modelName)
            {
                foreach (string model in _models)
                {
                    if (model.ToLower () == modelName.ToLower ())
                    {
                        return true;
                    }
                }
                return false;
            }
            public Steps FindSteps (string currentFirmwareVersion)
            {
                foreach (KeyValuePair<string,Steps> pair in _versions)
                {
                    if (IsVersionMatch (pair.Key, currentFirmwareVersion))
                    {
                        return pair.Value;
                    }
                }
                return null;
            }
            #endregion "Public methods"

            #region Private methods

            /// <summary>
            /// Case-insensitive prefix match against each ';'-separated entry after trimming.
            /// Example: key '4.1; 4.2' matches current version '4.2.7' through '4.2'. An empty
            /// entry, such as one left by a trailing ';', matches every version.
            /// </summary>
            private bool IsVersionMatch (string shortVersionsList, string currentFirmwareVersion)
            {
                string version = currentFirmwareVersion.ToLower ();
                string[] shortVersions = shortVersionsList.Split (';');
                foreach (string shortVersion in shortVersions)
                {
                    if (version.StartsWith (shortVersion.Trim ().ToLower ()))
                        return true;
                }
                return false;
            }
            #endregion "Private methods"

            #region Fields
            private List<string> _models = new List<string> ();
            private List<KeyValuePair<string, Steps>> _versions = new List<KeyValuePair<string, Steps>> ();
            #endregion "Fields"
        }
        #endregion "Types"

        #region Fields
        /// <summary>
        /// Looked up inside the folder passed to ReadFile.
        /// </summary>
        private const string Filename = "UpgradeRules.ini";
        /// <summary>
        /// Section names are compared with ==, so the file must use exactly this case.
        /// </summary>
        private const string GroupSection = "Group";
        private const string CurrentVersionSection = "Current Version";
        private const string StepsSection = "Steps";

        private Log _log ;
        /// <summary>
        /// Groups in file order; cleared at the start of each ReadFile.
        /// </summary>
        private List<Group> _groups = new List<Group> ();
        /// <summary>
        /// Non-null only after a successful ReadFile; IsValid depends on it.
        /// </summary>
        private string _filename ;
        private string _firmwareVersion;

        /// <summary>
        /// Parser states for ReadFile; each comment names the point in the file that the state
        /// follows.
        /// </summary>
        private struct State
        {
            public const int File = 0;
            public const int Target = 2;           // after section "Target" 
            public const int FirmwareVersion = 3;  // after firmware version
            public const int Group = 4;            // after section "Group"
            public const int GroupExpectCurrentVersion = 5;     // after section "Current Version"
            public const int GroupExpectSteps = 6; // after current version(s) line
            public const int GroupStep = 7;        // after section "Steps"
            public const int ReadStep = 8;         // read a [StepN] item
            public const int AfterReadStep = 9;    // after a step action line
        }
        #endregion "Fields"
    }
}
