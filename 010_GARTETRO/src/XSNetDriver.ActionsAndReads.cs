/*
 * Reads and interprets command-line output from a network device over the driver's terminal and
 * records the results as driver parameters through AddParam. The static Read_ entry points recover
 * the driver from a variable's root tag and call instance getters. Each getter skips the device
 * while its hold-off interval since the last successful run has not passed; otherwise it runs a
 * show command through ExecuteCommand and parses the returned lines. Running-config parsing splits
 * each line into words, strips a negation prefix, and dispatches on the first keyword to a chain
 * of static handlers, each consuming further words and passing the advanced index on, with one
 * RunningConfigState shared by all handlers of a read and reset at top-level lines. A MAC-address
 * normaliser and a reboot action sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Obnenex;

namespace GARTETRO {
	public partial class XSNetDriver : Driver {
		#region (limited) MAC address format handling

		/// <summary>
		/// Normalises a MAC address written with any separators into upper-case pairs joined by
		/// '-'. Non-hex characters are dropped rather than rejected, and the digit count is not
		/// checked against six pairs. Example: "00:1a:2b:3C:4d:5e" yields "00-1A-2B-3C-4D-5E";
		/// null, empty, or input containing no hex digits yields "".
		/// </summary>
		private string FormatMacAddress(string screenMacAddress) {
			// returns xx-xx-xx-xx-xx-xx
			if (string.IsNullOrEmpty(screenMacAddress)) return "";
			List<char> available = new List<char>();
			foreach (char ch in screenMacAddress) {
				if (IsHexDigit(ch)) {
					available.Add(ch);
				}
			}
			int number_of_words = available.Count;
			// An odd digit count gets a leading '0' so every pair is complete: "abc" becomes
			// "0abc" and then "0A-BC". Without it, available[i+1] would index past the end on the
			// last pair.
			if ((number_of_words % 2) != 0) {
				available.Insert(0, '0');
				number_of_words += 1;
			}
			StringBuilder result_builder = new StringBuilder();
			for (int i = 0; i < number_of_words; i += 2) {
				if (i > 0) {
					result_builder.Append('-');
				}
				result_builder.Append(available[i]);
				result_builder.Append(available[i+1]);
			}
			// Upper-casing here covers the lower-case digits copied through unchanged above.
			return result_builder.ToString().ToUpper();
		}

		private bool IsHexDigit(char ch) {
			return GetHexDigit(ch) >= 0;
		}
		/// <summary>
		/// Maps one ASCII hex character to its value 0 to 15, accepting both letter cases; any
		/// other character gives -1, which IsHexDigit treats as not hex.
		/// </summary>
		private int GetHexDigit(char ch) {
			if (ch >= '0' && ch <= '9') {
				return ch - '0';
			}
			else if (ch >= 'A' && ch <= 'F') {
				return ch - 'A' + 10;
			}
			else if (ch >= 'a' && ch <= 'f') {
				return ch - 'a' + 10;
			}
			else {
				return -1;
			}
		}

		#endregion (limited) MAC address format handling

		#region Actions

		/// <summary>
		/// Sends the reload command in privileged mode and then disconnects the terminal. The
		/// result is true regardless of the command outcome, because ExecuteCommand's return value
		/// is not inspected.
		/// </summary>
		private bool Reboot() {
			if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.{1}()", "XSNetDriver", "Reboot"));
			ExecuteCommand("Reboot", "reload", Terminal.Mode.Privileged
				, null
				, "please wait"
				);
			_terminal.Disconnect();
			return true;
		}

		#endregion Actions

		#region Reads

		/// <summary>
		/// Static read callback: the driver instance is taken from the Tag of the variable's root.
		/// Any exception while reaching it, for example from a null param or Root, is swallowed and
		/// leaves driver null, so the read reports false with no exception set.
		/// </summary>
		private static bool Read_IpInterfacesBrief(Variable param, out Exception catchedException) {
			XSNetDriver driver = null;
			try {
				driver = param.Root.Tag as XSNetDriver;
			}
			catch (Exception) { }
			catchedException = null;
			if (driver == null) return false;
			return driver.GetIpInterfacesBrief(out catchedException);
		}
		/// <summary>
		/// Overload for callers that don't need the exception; it is discarded.
		/// </summary>
		private bool GetIpInterfacesBrief() {
			Exception catchedException;
			return GetIpInterfacesBrief(out catchedException);
		}
		private bool GetIpInterfacesBrief(out Exception catchedException) {
			catchedException = null;
			// Hold-off: a call within HoldOffTime_GetIpInterfacesBrief of the last successful
			// parse returns true without contacting the device, so back-to-back reads reuse the
			// parameters from that parse. The timestamp only advances at the end of a successful
			// parse, so a failed read is retried on the next call.
			if (DateTime.Now < _last_GetIpInterfacesBrief + HoldOffTime_GetIpInterfacesBrief) {
				return true;
			}
			if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.{1}()", "XSNetDriver", "GetIpInterfacesBrief"));
			List<string> lines = ExecuteCommand("GetIpInterfacesBrief", "show ip interface brief", Terminal.Mode.Exec);
			// A null result from ExecuteCommand counts as failure and leaves
			// _last_GetIpInterfacesBrief unchanged.
			if (lines == null) return false;
			int start = -1;
			// Lines before the table header are skipped. Each line is lower-cased and trimmed
			// before the prefix comparison with Word_Interface; if no line matches, the read
			// fails.
			for (int i = 0; i < lines.Count; i++) {
				if (lines[i].ToLower().Trim().StartsWith(Word_Interface)) {
					start = i;
					break;
				}
			}
			if (start < 0) return false;
			// Each row after the header is taken positionally as name, IP address, status,
			// protocol, and only as far as the row reaches: a two-word row sets just the IP
			// address, and a blank row adds nothing.
			for (int i = start + 1; i < lines.Count; i++) {
				List<string> words = LineToWords(lines[i]);
				if (words.Count > 0) {
					// The name goes through InterfaceName before being formatted into the
					// parameter paths, e.g. "eth100.218" becomes "eth100_218".
					string interfaceName = InterfaceName(words[0]);
					if (words.Count > 1) {
						string value = words[1];
						AddParam(string.Format(ParamPath_InterfaceXIPAddress, interfaceName), new StringValue(value), VarDef_InterfaceXIPAddress);
					}
					if (words.Count > 2) {
						string value = words[2];
						AddParam(string.Format(ParamPath_InterfaceXStatus, interfaceName), new StringValue(value), VarDef_InterfaceXStatus);
					}
					if (words.Count > 3) {
						string value = words[3];
						AddParam(string.Format(ParamPath_InterfaceXProtocol, interfaceName), new StringValue(value), VarDef_InterfaceXProtocol);
					}
				}
			}
			_last_GetIpInterfacesBrief = DateTime.Now;
			return true;
		}
		/// <summary>
		/// Replaces every '.' with '_'; all other characters are kept.
		/// </summary>
		private static string InterfaceName(string interfaceName) {
			return interfaceName.Replace('.', '_');
		}

		#region GetRouteTable

		/// <summary>
		/// Only checks that the command produced output; the lines are neither parsed nor stored,
		/// and no hold-off applies to this command.
		/// </summary>
		private bool GetRouteTable() {
			/*
			Gateway of last resort is 192.168.1.3 to network 0.0.0.0

			S    0.0.0.0/0 (1) via 192.168.1.3, eth100.218
			10.0.0.0/8 [1/2] via 172.20.0.1
			172.20.0.0/14 [0/2] is directly connected, swp10
			192.168.0.0/24 is subnetted, 1 subnets
			C    192.168.1.0 is directly connected, eth100.218
			 */
			if (ExecuteCommand("GetRouteTable", "show route-table", Terminal.Mode.Exec) == null) return false;
			return true;
		}

		#endregion GetRouteTable


		#region GetRunningConfig

		/// <summary>
		/// Same pattern as Read_IpInterfacesBrief: the driver comes from param.Root.Tag, and the
		/// read is false if it can't be obtained.
		/// </summary>
		private static bool Read_RunningConfig(Variable param, out Exception catchedException) {
			XSNetDriver driver = null;
			try {
				driver = param.Root.Tag as XSNetDriver;
			}
			catch (Exception) { }
			catchedException = null;
			if (driver == null) return false;
			return driver.GetRunningConfig(out catchedException);
		}
		private bool GetRunningConfig() {
			Exception catchedException;
			return GetRunningConfig(out catchedException);
		}
		private bool GetRunningConfig(out Exception catchedException) {
			catchedException = null;
			// Hold-off as in GetIpInterfacesBrief, keyed on _last_GetRunningConfig; the listing
			// itself is requested in privileged mode.
			if (DateTime.Now < _last_GetRunningConfig + HoldOffTime_GetRunningConfig) {
				return true;
			}
			if (Debug) Obnenex.SystemLog.Debug(string.Format("{0}.{1}()", "XSNetDriver", "GetRunningConfig"));
			List<string> lines = ExecuteCommand("GetRunningConfig", "show running-config", Terminal.Mode.Privileged);
			if (lines == null) return false;
			// One state object serves the whole listing; handlers read state.state to know which
			// block a line belongs to.
			var state = new RunningConfigState();
			foreach (string line in lines) {
				// A line is treated as a child of the previous block only if it starts with a
				// space and has more than one character; Trim then removes the indentation before
				// splitting.
				bool isChild = (line.Length > 1 && line[0] == ' ');
				List<string> words = LineToWords(line.Trim());
				// Blank lines and "!" separator lines close any open block by returning to Base
				// and carry no data.
				if (words.Count == 0 || (words.Count > 0 && words[0] == "!")) {
					state.state = RunningConfigState.States.Base;
					continue;
				}
				// A non-indented line always starts a new top-level context, so its handler never
				// sees a block state left by earlier lines.
				if (!isChild) {
					state.state = RunningConfigState.States.Base;
				}
				int wordsIndex = 0;
				bool negated = false;
				// A leading NegatedPrefix word is consumed and reaches the handlers as
				// negated=true; the SNMP enable handler, for example, then stores false.
				if (wordsIndex < words.Count && words[wordsIndex] == NegatedPrefix) {
					wordsIndex++;
					negated = true;
				}
				// A line made of the prefix alone aborts the whole read with false, leaving the
				// hold-off timestamp unchanged so the next call runs the command again.
				if (wordsIndex >= words.Count) {
					SystemLog.Debug(string.Format("{0}.{1}( {2} ): {3}", "XSNetDriver", "GetRunningConfig", WordsToLine(words), ConfigStateLineInvalid));
					return false;
				}
				// The handler is chosen by exact, case-sensitive match of the first keyword
				// against RunningConfigLineHandlers. Find returns the first matching pair, or a
				// default pair whose Value is null when nothing matches.
				var handleLine = RunningConfigLineHandlers.Find(
					delegate(KeyValuePair<string, HandleLineDelegate> x) {
						return words[wordsIndex] == x.Key;
					});
				HandleLineDelegate handler = null;
				try {
					handler = handleLine.Value;
				}
				catch (Exception) { }
				if (handler != null) {
					// Handlers receive the index of the word after the keyword. A false result
					// only logs a warning; parsing continues with the next line.
					bool result = handler(this, state, negated, words, wordsIndex+1);
					if (!result) {
						SystemLog.Warning(string.Format("{0}.{1}( {2} ): {3}", "XSNetDriver", "GetRunningConfig", WordsToLine(words), ConfigStateLineFailed));
					}
				}
				else {
					// Unknown keywords are skipped, and logged only when DebugIgnoredLines is set.
					if (DebugIgnoredLines) SystemLog.Debug(string.Format("{0}.{1}( {2} ): {3}", "XSNetDriver", "GetRunningConfig", WordsToLine(words), ConfigStateLineIgnored));
				}
			}
			// Reached only if no line aborted the loop.
			_last_GetRunningConfig = DateTime.Now;
			return true;
		}

		/// <summary>
		/// Each HandleLine_ method here dispatches on state.state, with Base the only state
		/// handled; in any other state the line is reported through InvalidState and that result is
		/// returned.
		/// </summary>
		private static bool HandleLine_Hostname(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			switch (state.state) {
				case RunningConfigState.States.Base: return HandleBaseLine_Hostname(driver, state, negated, words, wordsIndex);
				default: return InvalidState("HandleLine_Hostname", words);
			}
		}
		private static bool HandleBaseLine_Hostname(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_Hostname", words, wordsIndex)) return false;
			// The name is all words after the keyword joined by WordsToLine, so a multi-word name
			// is kept whole.
			driver.AddParam(ParamPath_DeviceName, new StringValue(WordsToLine(words, wordsIndex)), VarDef_DeviceName);
			return true;
		}

		private static bool HandleLine_Bridge(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			switch (state.state) {
				case RunningConfigState.States.Base: return HandleBaseLine_Bridge(driver, state, negated, words, wordsIndex);
				default: return InvalidState("HandleLine_Bridge", words);
			}
		}
		/// <summary>
		/// The word after the keyword selects the form: a number is a bridge group id,
		/// Word_BridgeShutdown starts a shutdown line, anything else is ignored. The parsed int
		/// only tests the form; the group id is passed on as the original text.
		/// </summary>
		private static bool HandleBaseLine_Bridge(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_Bridge", words, wordsIndex)) return false;
			int wordValue;
			if (int.TryParse(words[wordsIndex], out wordValue)) {
				string groupName = words[wordsIndex++];
				return HandleBaseLine_BridgeGroup(driver, state, negated, groupName, words, wordsIndex);
			}
			else if (words[wordsIndex] == Word_BridgeShutdown) {
				// The assignment inside the argument list passes the index just past the matched
				// word; the same idiom recurs in the handlers below.
				return HandleBaseLine_BridgeShutdown(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else {
				SystemLog.Debug(string.Format("{0}.{1}( {2} ): {3}", "XSNetDriver", "HandleLine_Bridge", WordsToLine(words), ConfigStateLineIgnored));
				return LineIgnored("HandleBaseLine_Bridge", words);
			}
		}
		/// <summary>
		/// This method and the next two each match one expected word in turn:
		/// Word_BridgeGroupProtocol, Word_BridgeGroupProtocolRstp, then
		/// Word_BridgeGroupProtocolRstpVlanBridge. Any mismatch hands the line to LineIgnored.
		/// </summary>
		private static bool HandleBaseLine_BridgeGroup(XSNetDriver driver, RunningConfigState state, bool negated, string groupName, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleLine_BridgeGroup", words, wordsIndex)) return false;
			if (words[wordsIndex] == Word_BridgeGroupProtocol) {
				wordsIndex++;
				return HandleBaseLine_BridgeGroupProtocol(driver, state, negated, groupName, words, wordsIndex);
			}
			else {
				return LineIgnored("HandleLine_BridgeGroup", words);
			}
		}
		private static bool HandleBaseLine_BridgeGroupProtocol(XSNetDriver driver, RunningConfigState state, bool negated, string groupName, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleLine_BridgeGroupProtocol", words, wordsIndex)) return false;
			if (words[wordsIndex] == Word_BridgeGroupProtocolRstp) {
				wordsIndex++;
				return HandleBaseLine_BridgeGroupProtocolRstp(driver, state, negated, groupName, words, wordsIndex);
			}
			else {
				return LineIgnored("HandleLine_BridgeGroupProtocol", words);
			}
		}
		private static bool HandleBaseLine_BridgeGroupProtocolRstp(XSNetDriver driver, RunningConfigState state, bool negated, string groupName, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleLine_BridgeGroupProtocolRstp", words, wordsIndex)) return false;
			if (words[wordsIndex] == Word_BridgeGroupProtocolRstpVlanBridge) {
				wordsIndex++;
				return HandleBaseLine_BridgeGroupProtocolRstpVlanBridge(driver, state, negated, groupName, words, wordsIndex);
			}
			else {
				return LineIgnored("HandleLine_BridgeGroupProtocolRstp", words);
			}
		}
		/// <summary>
		/// End of the group chain: the line must end here and is then handed to LineIgnored, so
		/// even a fully matching bridge group line adds no parameter.
		/// </summary>
		private static bool HandleBaseLine_BridgeGroupProtocolRstpVlanBridge(XSNetDriver driver, RunningConfigState state, bool negated, string groupName, List<string> words, int wordsIndex) {
			if (!CheckNoMoreWordsAvailable("HandleLine_BridgeGroupProtocolRstpVlanBridge", words, wordsIndex)) return false;
			return LineIgnored("HandleLine_BridgeGroupProtocolRstpVlanBridge", words);
		}

		/// <summary>
		/// The word after Word_BridgeShutdown is taken as the group name and the line must end
		/// after it; like the group chain, this records nothing.
		/// </summary>
		private static bool HandleBaseLine_BridgeShutdown(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleLine_BridgeShutdown", words, wordsIndex)) return false;
			string groupName = words[wordsIndex++];
			return HandleBaseLine_BridgeShutdownGroup(driver, state, negated, groupName, words, wordsIndex);
		}
		private static bool HandleBaseLine_BridgeShutdownGroup(XSNetDriver driver, RunningConfigState state, bool negated, string groupName, List<string> words, int wordsIndex) {
			if (!CheckNoMoreWordsAvailable("HandleLine_BridgeShutdownGroup", words, wordsIndex)) return false;
			return LineIgnored("HandleLine_BridgeShutdownGroup", words);
		}


		/// <summary>
		/// Unlike the other HandleLine_ methods, an snmp line seen outside Base is logged as
		/// ignored and reported as success, so it never causes the failed-line warning in
		/// GetRunningConfig.
		/// </summary>
		private static bool HandleLine_SnmpServer(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			switch (state.state) {
				case RunningConfigState.States.Base: return HandleBaseLine_SnmpServer(driver, state, negated, words, wordsIndex);
				default: {
						SystemLog.Debug(string.Format("{0}.{1}( {2} ): {3}", "XSNetDriver", "HandleLine_SnmpServer", WordsToLine(words), ConfigStateLineIgnored));
						return true;
					}
			}
		}
		/// <summary>
		/// Dispatches on the word after the keyword to one handler per SNMP setting; "enable" is
		/// compared as a literal, the rest through Word_ constants. Unmatched words go to
		/// LineIgnored.
		/// </summary>
		private static bool HandleBaseLine_SnmpServer(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServer", words, wordsIndex)) return false;
			if (words[wordsIndex] == Word_SnmpServerCommunity) {
				return HandleBaseLine_SnmpServerCommunity(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_SnmpServerMacNotification) {
				return HandleBaseLine_SnmpServerMacNotification(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_SnmpServerContact) {
				return HandleBaseLine_SnmpServerContact(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_SnmpServerDescription) {
				return HandleBaseLine_SnmpServerDescription(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == "enable") {
				return HandleBaseLine_SnmpServerEnable(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_SnmpServerLocation) {
				return HandleBaseLine_SnmpServerLocation(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_SnmpServerTrapCommunity) {
				return HandleBaseLine_SnmpServerTrapCommunity(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_SnmpServerTrapIPAddress) {
				return HandleBaseLine_SnmpServerTrapsXIPAddress(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_SnmpServerTrapType) {
				return HandleBaseLine_SnmpServerTrapType(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_SnmpServerV3User) {
				return HandleBaseLine_SnmpServerV3User(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else {
				return LineIgnored("HandleBaseLine_SnmpServer", words);
			}
		}
		/// <summary>
		/// The next word picks the get or set community; each form takes exactly one further word
		/// as the community string.
		/// </summary>
		private static bool HandleBaseLine_SnmpServerCommunity(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServer", words, wordsIndex)) return false;
			if (words[wordsIndex] == Word_SnmpServerCommunityGet) {
				return HandleBaseLine_SnmpServerCommunityGet(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_SnmpServerCommunitySet) {
				return HandleBaseLine_SnmpServerCommunitySet(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else {
				return LineIgnored("HandleBaseLine_SnmpServer", words);
			}
		}
		/// <summary>
		/// Exactly one value word is required: a missing or extra word fails the line before
		/// anything is stored.
		/// </summary>
		private static bool HandleBaseLine_SnmpServerCommunityGet(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerCommunityGet", words, wordsIndex)) return false;
			string communityString = words[wordsIndex++];
			if (!CheckNoMoreWordsAvailable("HandleBaseLine_SnmpServerCommunityGet", words, wordsIndex)) return false;
			driver.AddParam(ParamPath_SnmpServerGetCommunityString, new StringValue(communityString), VarDef_SnmpServerGetCommunityString);
			return true;
		}
		private static bool HandleBaseLine_SnmpServerCommunitySet(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerCommunitySet", words, wordsIndex)) return false;
			string communityString = words[wordsIndex++];
			if (!CheckNoMoreWordsAvailable("HandleBaseLine_SnmpServerCommunitySet", words, wordsIndex)) return false;
			driver.AddParam(ParamPath_SnmpServerSetCommunityString, new StringValue(communityString), VarDef_SnmpServerSetCommunityString);
			return true;
		}

		/// <summary>
		/// Both numeric settings below take one word, which must parse as an int and is stored as
		/// an IntValue.
		/// </summary>
		private static bool HandleBaseLine_SnmpServerMacNotification(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerMacNotification", words, wordsIndex)) return false;
			if (words[wordsIndex] == Word_SnmpServerMacNotificationInterval) {
				return HandleBaseLine_SnmpServerMacNotificationInterval(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_SnmpServerMacNotificationHistorySize) {
				return HandleBaseLine_SnmpServerMacNotificationHistorySize(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else {
				return LineIgnored("HandleBaseLine_SnmpServerMacNotification", words);
			}
		}
		private static bool HandleBaseLine_SnmpServerMacNotificationInterval(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerMacNotificationInterval", words, wordsIndex)) return false;
			string wordValue = words[wordsIndex++];
			if (!CheckNoMoreWordsAvailable("HandleBaseLine_SnmpServerMacNotificationInterval", words, wordsIndex)) return false;
			int value;
			// The no-more-words check runs before parsing, so "5 x" fails on the trailing word,
			// while "x" alone reaches here and fails with an "invalid" message.
			if (!int.TryParse(wordValue, out value)) return LineInvalid("HandleBaseLine_SnmpServerMacNotificationInterval", words
				, string.Format("invalid {0}", Word_SnmpServerMacNotificationInterval));
			driver.AddParam(ParamPath_SnmpServerMacNotificationInterval, new IntValue(value), VarDef_SnmpServerMacNotificationInterval);
			return true;
		}
		private static bool HandleBaseLine_SnmpServerMacNotificationHistorySize(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerMacNotificationHistorySize", words, wordsIndex)) return false;
			string wordValue = words[wordsIndex++];
			if (!CheckNoMoreWordsAvailable("HandleBaseLine_SnmpServerMacNotificationHistorySize", words, wordsIndex)) return false;
			int value;
			if (!int.TryParse(wordValue, out value)) return LineInvalid("HandleBaseLine_SnmpServerMacNotificationHistorySize", words
				, string.Format("invalid {0}", Word_SnmpServerMacNotificationHistorySize));
			driver.AddParam(ParamPath_SnmpServerMacNotificationHistorySize, new IntValue(value), VarDef_SnmpServerMacNotificationHistorySize);
			return true;
		}

		/// <summary>
		/// Contact, description and location keep all remaining words joined by WordsToLine, so
		/// values containing spaces survive.
		/// </summary>
		private static bool HandleBaseLine_SnmpServerContact(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerContact", words, wordsIndex)) return false;
			driver.AddParam(ParamPath_SnmpServerContact, new StringValue(WordsToLine(words, wordsIndex)), VarDef_SnmpServerContact);
			return true;
		}

		private static bool HandleBaseLine_SnmpServerDescription(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerDescription", words, wordsIndex)) return false;
			driver.AddParam(ParamPath_SnmpServerDescription, new StringValue(WordsToLine(words, wordsIndex)), VarDef_SnmpServerDescription);
			return true;
		}

		/// <summary>
		/// Takes no further words; the stored flag is !negated, so a plain line stores true and a
		/// negated one false.
		/// </summary>
		private static bool HandleBaseLine_SnmpServerEnable(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckNoMoreWordsAvailable("HandleBaseLine_SnmpServerEnable", words, wordsIndex)) return false;
			driver.AddParam(ParamPath_SnmpServerEnable, new BoolValue(!negated), VarDef_SnmpServerEnable);
			return true;
		}

		private static bool HandleBaseLine_SnmpServerLocation(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerLocation", words, wordsIndex)) return false;
			driver.AddParam(ParamPath_SnmpServerLocation, new StringValue(WordsToLine(words, wordsIndex)), VarDef_SnmpServerLocation);
			return true;
		}

		/// <summary>
		/// Expects exactly two words: a trap number and a community string. The availability check
		/// is made at wordsIndex+1 so it covers the second word read. The number must parse as an
		/// int and is formatted into the parameter path, giving trap 3 a path of its own.
		/// </summary>
		private static bool HandleBaseLine_SnmpServerTrapCommunity(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerTrapCommunity", words, wordsIndex+1)) return false;
			string wordValue = words[wordsIndex++];
			string value = words[wordsIndex++];
			if (!CheckNoMoreWordsAvailable("HandleBaseLine_SnmpServerTrapCommunity", words, wordsIndex)) return false;
			int number;
			if (!int.TryParse(wordValue, out number)) return LineInvalid("HandleBaseLine_SnmpServerTrapCommunity", words
				, string.Format("invalid {0} trap number", Word_SnmpServerTrapCommunity));
			driver.AddParam(string.Format(ParamPath_SnmpServerTrapsXCommunityString, number), new StringValue(value), VarDef_SnmpServerTrapsXCommunityString);
			return true;
		}

		/// <summary>
		/// Same two-word form as the trap community line, with the second word stored as that
		/// trap's IP address.
		/// </summary>
		private static bool HandleBaseLine_SnmpServerTrapsXIPAddress(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerTrapsXIPAddress", words, wordsIndex+1)) return false;
			string wordValue = words[wordsIndex++];
			string value = words[wordsIndex++];
			if (!CheckNoMoreWordsAvailable("HandleBaseLine_SnmpServerTrapsXIPAddress", words, wordsIndex)) return false;
			int number;
			if (!int.TryParse(wordValue, out number)) return LineInvalid("HandleBaseLine_SnmpServerTrapsXIPAddress", words
				, string.Format("invalid {0} trap number", Word_SnmpServerTrapIPAddress));
			driver.AddParam(string.Format(ParamPath_SnmpServerTrapsXIPAddress, number), new StringValue(value), VarDef_SnmpServerTrapsXIPAddress);
			return true;
		}

		/// <summary>
		/// Only the "enable" sub-form is understood; under it, link-down and link-up each must end
		/// the line and store !negated as a BoolValue.
		/// </summary>
		private static bool HandleBaseLine_SnmpServerTrapType(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerTrapType", words, wordsIndex)) return false;
			if (words[wordsIndex] == "enable") {
				return HandleBaseLine_SnmpServerTrapTypeEnable(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else {
				return LineIgnored("HandleBaseLine_SnmpServerTrapType", words);
			}
		}
		private static bool HandleBaseLine_SnmpServerTrapTypeEnable(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerTrapTypeEnable", words, wordsIndex)) return false;
			if (words[wordsIndex] == Word_SnmpServerTrapTypeEnableLinkDown) {
				return HandleBaseLine_SnmpServerTrapTypeEnableLinkDown(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_SnmpServerTrapTypeEnableLinkUp) {
				return HandleBaseLine_SnmpServerTrapTypeEnableLinkUp(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else {
				return LineIgnored("HandleBaseLine_SnmpServerTrapTypeEnable", words);
			}
		}
		private static bool HandleBaseLine_SnmpServerTrapTypeEnableLinkDown(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckNoMoreWordsAvailable("HandleBaseLine_SnmpServerTrapTypeEnableLinkDown", words, wordsIndex)) return false;
			driver.AddParam(ParamPath_SnmpServerTrapTypeLinkDown, new BoolValue(!negated), VarDef_SnmpServerTrapTypeLinkDown);
			return true;
		}
		private static bool HandleBaseLine_SnmpServerTrapTypeEnableLinkUp(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckNoMoreWordsAvailable("HandleBaseLine_SnmpServerTrapTypeEnableLinkUp", words, wordsIndex)) return false;
			driver.AddParam(ParamPath_SnmpServerTrapTypeLinkUp, new BoolValue(!negated), VarDef_SnmpServerTrapTypeLinkUp);
			return true;
		}

		/// <summary>
		/// Exactly one word, stored verbatim as the v3 user field.
		/// </summary>
		private static bool HandleBaseLine_SnmpServerV3User(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_SnmpServerV3User", words, wordsIndex)) return false;
			string userField = words[wordsIndex++];
			if (!CheckNoMoreWordsAvailable("HandleBaseLine_SnmpServerV3User", words, wordsIndex)) return false;
			driver.AddParam(ParamPath_SnmpServerV3User, new StringValue(userField), VarDef_SnmpServerV3User);
			return true;
		}

		#region DHCP-server

		/// <summary>
		/// Same Base-only dispatch as the hostname and bridge handlers.
		/// </summary>
		private static bool HandleLine_DhcpServer(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			switch (state.state) {
				case RunningConfigState.States.Base: return HandleBaseLine_DhcpServer(driver, state, negated, words, wordsIndex);
				default: return InvalidState("HandleLine_DhcpServer", words);
			}
		}
		/// <summary>
		/// Routes the range, subnet-mask and lease-time forms by the word after the keyword; any
		/// other word is ignored.
		/// </summary>
		private static bool HandleBaseLine_DhcpServer(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_DhcpServer", words, wordsIndex)) return false;
			if (words[wordsIndex] == Word_DhcpServerRange) {
				return HandleBaseLine_DhcpServerRange(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_DhcpServerSubnetMask) {
				return HandleBaseLine_DhcpServerSubnetMask(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else if (words[wordsIndex] == Word_DhcpServerLeaseTime) {
				return HandleBaseLine_DhcpServerLeaseTime(driver, state, negated, words, wordsIndex = wordsIndex + 1);
			}
			else {
				return LineIgnored("HandleBaseLine_DhcpServer", words);
			}
		}
		/// <summary>
		/// Needs exactly two words, stored as range minimum and maximum in the order they appear;
		/// neither is checked as an address, and the two are not compared.
		/// </summary>
		private static bool HandleBaseLine_DhcpServerRange(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleBaseLine_DhcpServer", words, wordsIndex+1)) return false;
			string in_value = words[wordsIndex++];
			string out_value = words[wordsIndex++];
			if (!CheckNoMoreWordsAvailable("HandleBaseLine_DhcpServer", words, wordsIndex)) return false;
			driver.AddParam(ParamPath_DhcpServerRangeMin, new StringValue(in_value), VarDef_DhcpServerRangeMin);
			driver.AddParam(ParamPath_DhcpServerRangeMax, new StringValue(out_value), VarDef_DhcpServerRangeMax);
			return true;
		}
		/// <summary>
		/// Exactly one word, stored verbatim as the subnet mask.
		/// </summary>
		private static bool HandleBaseLine_DhcpServerSubnetMask(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex) {
			if (!CheckWordsAvailable("HandleLine_DhcpServerSubnetMask", words, wordsIndex)) return false;
			string value = words[wordsIndex++];
			if (!CheckNoMoreWordsAvailable("HandleLine_DhcpServerSubnetMask", words, wordsIndex)) return false;
			driver.AddParam(ParamPath_DhcpServerSubnetMask, new StringValue(value), VarDef_DhcpServerSubnetMask);
			return true;
		}

		#endregion DHCP-server

		#endregion GetRunningConfig


		#endregion Reads
	}
}
