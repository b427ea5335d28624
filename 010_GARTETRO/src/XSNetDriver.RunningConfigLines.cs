/*
 * Turns a switch's running configuration and command output into device parameters, and sends
 * write commands back to the switch. Each running-config handler receives the line split into
 * words plus the index of the next unread word. It matches one keyword, passes the index on with a
 * pre-increment, and at the end stores a value with AddParam. A `line` line moves the shared
 * RunningConfigState from Base to Line and stores a line name that later `login` lines use. Static
 * Read_/Write_ adapters find the driver through the variable tree's root tag and call instance
 * methods, which run terminal commands and then mirror the result into parameters.
 */
using Obnenex;
using System;
using System.Collections.Generic;
using System.Threading;

namespace GARTETRO
{
	public partial class XSNetDriver : Driver
	{
		#region - RunningConfig Line - Base

		/// <summary>
		/// Accepts only a bare `ntp enable` with nothing after it. The stored flag is the inverse
		/// of negated, so a `no` prefix records false.
		/// </summary>
		private static bool HandleBaseLine_NtpEnable(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			// Handlers return true when a line was accepted, including lines that were ignored or
			// arrived in the wrong state. They return false only when the line is malformed, and
			// that result comes from LineInvalid.
			if (CheckNoMoreWordsAvailable("HandleBaseLine_NtpEnable", words, wordsIndex) == false)
				return false;

			driver.AddParam(ParamPath_NtpEnable, new BoolValue(!negated), VarDef_NtpEnable);
			return true;
		}

		private static bool HandleLine_Vlan(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			// VLAN lines are handled only in the Base state. In any other state the line is logged
			// through InvalidState and still counts as handled.
			switch (state.state)
			{
				case RunningConfigState.States.Base: return HandleBaseLine_Vlan(driver, state, negated, words, wordsIndex);
			}
			return InvalidState("HandleLine_Vlan", words);
		}

		private static bool HandleBaseLine_Vlan(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleBaseLine_Vlan", words, wordsIndex) == false)
				return false;

			// The pre-increment passes on the index of the word after the matched keyword, so the
			// next handler starts at the value.
			if (words[wordsIndex] == Word_VlanMode)
				return HandleBaseLine_VlanMode(driver, state, negated, words, ++wordsIndex);

			return LineIgnored("HandleBaseLine_Vlan", words);
		}

		private static bool HandleBaseLine_VlanMode(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleBaseLine_VlanMode", words, wordsIndex) == false)
				return false;

			// Reads the value and advances the index, so the following check can reject extra
			// trailing words. For example, in `vlan mode 2 x` the word x makes the line invalid.
			String vlanMode = words[wordsIndex++];
			if (CheckNoMoreWordsAvailable("HandleBaseLine_VlanMode", words, wordsIndex) == false)
				return false;

			int value;
			// The mode must be a plain integer. A value such as "2a" fails TryParse, and
			// LineInvalid then returns false for the whole line.
			if (int.TryParse(vlanMode, out value) == false)
				return LineInvalid("HandleBaseLine_VlanMode", words, String.Format("invalid {0}", Word_VlanMode));

			driver.AddParam(ParamPath_VlanMode, new IntValue(value), VarDef_VlanMode);
			return true;
		}

		private static bool HandleLine_Clock(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			switch (state.state)
			{
				case RunningConfigState.States.Base: return HandleBaseLine_Clock(driver, state, negated, words, wordsIndex);
			}
			return InvalidState("HandleLine_Clock", words);
		}

		private static bool HandleBaseLine_Clock(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleBaseLine_Clock", words, wordsIndex) == false)
				return false;

			if (words[wordsIndex] == Word_ClockTimezone)
				return HandleBaseLine_ClockTimezone(driver, state, negated, words, ++wordsIndex);

			return LineIgnored("HandleBaseLine_Clock", words);
		}

		private static bool HandleBaseLine_ClockTimezone(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleBaseLine_ClockTimezone", words, wordsIndex) == false)
				return false;

			// Every remaining word is kept as one string, so a timezone spread over several words
			// is stored whole rather than split.
			driver.AddParam(ParamPath_ClockTimezone, new StringValue(WordsToLine(words, wordsIndex)), VarDef_ClockTimezone);
			return true;
		}

		private static bool HandleLine_Line(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			switch (state.state)
			{
				case RunningConfigState.States.Base: return HandleBaseLine_Line(driver, state, negated, words, wordsIndex);
			}
			return InvalidState("HandleLine_Line", words);
		}

		private static bool HandleBaseLine_Line(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleBaseLine_Line", words, wordsIndex) == false)
				return false;

			// Always start with the 'line console 0' line, remember the name
			state.lineName = LineName(WordsToLine(words, wordsIndex));
			state.state = RunningConfigState.States.Line;
			return true;
		}

		/// <summary>Make line name safe for use as VDP path child item name</summary>
		private static string LineName(string lineName)
		{
			// Spaces become underscores, so the rest of a line such as "console 0" becomes the
			// child name "console_0".
			return lineName.Replace(' ', '_');
		}

		private static bool HandleLine_Login(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			switch (state.state)
			{
				// Login is valid only after a `line` line has set the Line state, because the
				// parameter path is built from state.lineName.
				case RunningConfigState.States.Line: return HandleBaseLine_Login(driver, state, negated, words, wordsIndex);
			}
			return InvalidState("HandleLine_Login", words);
		}

		private static bool HandleBaseLine_Login(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckNoMoreWordsAvailable("HandleBaseLine_Line", words, wordsIndex) == false)
				return false;

			// The line name is substituted into the path template. A bare `login` stores true and
			// `no login` stores false.
			driver.AddParam(String.Format(ParamPath_LineXLogin, state.lineName), new BoolValue(!negated), VarDef_LineXLogin);
			return true;
		}

		private static bool HandleLine_Poe(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			switch (state.state)
			{
				// The same `poe` keyword is handled differently by scope. At Base level it sets
				// the system budget. Inside an interface block it sets per-interface settings that
				// are keyed by state.interfaceName.
				case RunningConfigState.States.Base: return HandleBaseLine_Poe(driver, state, negated, words, wordsIndex);
				case RunningConfigState.States.Interface: return HandleInterfaceLine_Poe(driver, state, negated, words, wordsIndex);
			}
			return InvalidState("HandleLine_Poe", words);
		}

		private static bool HandleBaseLine_Poe(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleBaseLine_Poe", words, wordsIndex) == false)
				return false;

			if (words[wordsIndex] == Word_PoeSystemPowerBudget)
				return HandleBaseLine_PoeSystemPowerBudget(driver, state, negated, words, ++wordsIndex);

			return LineIgnored("HandleBaseLine_Poe", words);
		}

		private static bool HandleBaseLine_PoeSystemPowerBudget(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleBaseLine_PoeSystemPowerBudget", words, wordsIndex) == false)
				return false;

			String budgetString = words[wordsIndex++];
			if (CheckNoMoreWordsAvailable("HandleBaseLine_PoeSystemPowerBudget", words, wordsIndex) == false)
				return false;

			double budget;
			// Parsing goes through Obnenex.ValueString.TryToDouble, not double.TryParse. Here the
			// budget value is not range-checked.
			if (new Obnenex.ValueString(budgetString).TryToDouble(out budget) == false)
				return LineInvalid("HandleBaseLine_PoeSystemPowerBudget", words, String.Format("invalid {0}", Word_PoeSystemPowerBudget));

			driver.AddParam(ParamPath_PoeSystemPowerBudget, new DoubleValue(budget), VarDef_PoeSystemPowerBudget);
			return true;
		}

		private static bool HandleInterfaceLine_Poe(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleInterfaceLine_Poe", words, wordsIndex) == false)
				return false;

			// The sub-keywords are compared in turn, and the first match wins. A word that matches
			// none of them is logged as ignored and still returns true.
			if (words[wordsIndex] == "enable")
				return HandleInterfaceLine_PoeEnable(driver, state, negated, words, ++wordsIndex);

			if (words[wordsIndex] == Word_PoeFixedPowerLimit)
				return HandleInterfaceLine_PoeFixedPowerLimit(driver, state, negated, words, ++wordsIndex);

			if (words[wordsIndex] == Word_PoePowerClassification)
				return HandleInterfaceLine_PoePowerClassification(driver, state, negated, words, ++wordsIndex);

			if (words[wordsIndex] == Word_PoePowerDownAlarm)
				return HandleInterfaceLine_PoePowerDownAlarm(driver, state, negated, words, ++wordsIndex);

			if (words[wordsIndex] == Word_PoePowerPriority)
				return HandleInterfaceLine_PoePowerPriority(driver, state, negated, words, ++wordsIndex);

			if (words[wordsIndex] == Word_PoeScheduleTime)
				return HandleInterfaceLine_PoeScheduleTime(driver, state, negated, words, ++wordsIndex);

			if (words[wordsIndex] == Word_PoeScheduling)
				return HandleInterfaceLine_PoeScheduling(driver, state, negated, words, ++wordsIndex);

			return LineIgnored("HandleInterfaceLine_Poe", words);
		}

		private static bool HandleInterfaceLine_PoeEnable(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckNoMoreWordsAvailable("HandleInterfaceLine_PoeEnable", words, wordsIndex) == false)
				return false;

			// Stores true for `poe enable` and false for `no poe enable`, on the interface named
			// in the current interface block.
			driver.AddParam(String.Format(ParamPath_InterfaceXPoeEnable, state.interfaceName), new BoolValue(!negated), VarDef_InterfaceXPoeEnable);
			return true;
		}

		private static bool HandleInterfaceLine_PoeFixedPowerLimit(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleInterfaceLine_PoeFixedPowerLimit", words, wordsIndex) == false)
				return false;

			String powerLimitString = words[wordsIndex++];
			if (CheckNoMoreWordsAvailable("HandleInterfaceLine_PoeFixedPowerLimit", words, wordsIndex) == false)
				return false;

			double powerLimit;
			// The limit must parse and must lie between 0 and PoeFixedPowerLimitMax, both ends
			// included. For example, -1 is rejected and so is any value above the maximum, and
			// either case makes the line invalid.
			if ((new Obnenex.ValueString(powerLimitString).TryToDouble(out powerLimit) == false) || (powerLimit < 0) || (powerLimit > PoeFixedPowerLimitMax))
				return LineInvalid("HandleInterfaceLine_PoeFixedPowerLimit", words, String.Format("invalid {0}", Word_PoeFixedPowerLimit));

			driver.AddParam(String.Format(ParamPath_InterfaceXPoeFixedPowerLimit, state.interfaceName), new DoubleValue(powerLimit), VarDef_InterfaceXPoeFixedPowerLimit);
			return true;
		}

		private static bool HandleInterfaceLine_PoePowerClassification(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleInterfaceLine_PoePowerClassification", words, wordsIndex) == false)
				return false;

			if (words[wordsIndex] == "enable")
				HandleInterfaceLine_PoePowerClassificationEnable(driver, state, negated, words, ++wordsIndex);

			return LineIgnored("HandleInterfaceLine_PoePowerClassification", words);
		}

		private static bool HandleInterfaceLine_PoePowerClassificationEnable(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckNoMoreWordsAvailable("HandleInterfaceLine_PoePowerClassificationEnable", words, wordsIndex) == false)
				return false;

			driver.AddParam(String.Format(ParamPath_InterfaceXPoePowerClassificationEnable, state.interfaceName), new BoolValue(!negated), VarDef_InterfaceXPoePowerClassificationEnable);
			return true;
		}

		private static bool HandleInterfaceLine_PoePowerDownAlarm(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleInterfaceLine_PoePowerDownAlarm", words, wordsIndex) == false)
				return false;

			if (words[wordsIndex] == "enable")
				HandleInterfaceLine_PoePowerDownAlarmEnable(driver, state, negated, words, ++wordsIndex);

			return LineIgnored("HandleInterfaceLine_PoePowerDownAlarm", words);
		}

		private static bool HandleInterfaceLine_PoePowerDownAlarmEnable(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckNoMoreWordsAvailable("HandleInterfaceLine_PoePowerDownAlarmEnable", words, wordsIndex) == false)
				return false;

			driver.AddParam(String.Format(ParamPath_InterfaceXPoePowerDownAlarmEnable, state.interfaceName), new BoolValue(!negated), VarDef_InterfaceXPoePowerDownAlarmEnable);
			return true;
		}

		private static bool HandleInterfaceLine_PoePowerPriority(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleInterfaceLine_PoePowerPriority", words, wordsIndex) == false)
				return false;

			// Exactly one priority word must follow. It is handed to EnumStringValue together with
			// InterfaceXPoePowerPriorityList, and no check against that list is made here.
			String priorityString = words[wordsIndex++];
			if (CheckNoMoreWordsAvailable("HandleInterfaceLine_PoePowerPriority", words, wordsIndex) == false)
				return false;


			driver.AddParam(String.Format(ParamPath_InterfaceXPoePowerPriority, state.interfaceName), new Obnenex.EnumStringValue(InterfaceXPoePowerPriorityList, priorityString), VarDef_InterfaceXPoePowerPriority);
			return true;
		}

		private static bool HandleInterfaceLine_PoeScheduleTime(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			// power inline schedule time 1 Mon 08:00 to Mon 11:59
			// power inline schedule time 2 Mon 17:00 to Mon 17:59
			if (CheckWordsAvailable("HandleInterfaceLine_PoeScheduleTime", words, wordsIndex) == false)
				return false;

			String indexString = words[wordsIndex++];
			if (CheckWordsAvailable("HandleInterfaceLine_PoeScheduleTime", words, wordsIndex) == false)
				return false;

			int index = -1;
			if ((int.TryParse(indexString, out index) == false) || (index < 0) || (index > 6))
				return LineInvalid("HandleInterfaceLine_PoeScheduleTime", words, String.Format("invalid {0}", Word_PoeScheduleTime));
				
			return LineIgnored("HandleInterfaceLine_PoeScheduleTime", words);
		}

		private static bool HandleInterfaceLine_PoeScheduling(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckWordsAvailable("HandleInterfaceLine_PoeScheduling", words, wordsIndex) == false)
				return false;

			// Only `scheduling enable` is stored. Any other word after the keyword is logged as
			// ignored.
			if (words[wordsIndex] == "enable")
				return HandleInterfaceLine_PoeSchedulingEnable(driver, state, negated, words, ++wordsIndex);

			return LineIgnored("HandleInterfaceLine_PoeScheduling", words);
		}

		private static bool HandleInterfaceLine_PoeSchedulingEnable(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
		{
			if (CheckNoMoreWordsAvailable("HandleInterfaceLine_PoeSchedulingEnable", words, wordsIndex) == false)
				return false;

			// Like the other enable flags, the stored value is !negated, written under the current
			// interface's name.
			driver.AddParam(String.Format(ParamPath_InterfaceXPoeSchedulingEnable, state.interfaceName), new BoolValue(!negated), VarDef_InterfaceXPoeSchedulingEnable);
			return true;
		}

		#endregion

		/// <summary>
		/// Logs "missing word(s)" and returns false when the index has run past the last word. For
		/// example, a line whose only word is `clock` reaches here with index 1 and count 1.
		/// </summary>
		private static bool CheckWordsAvailable(String function, List<String> words, int wordsIndex)
		{
			if (IsWordsAvailable(words, wordsIndex))
				return true;

			return LineInvalid(function, words, "missing word(s)");
		}

		/// <summary>
		/// This is the reverse check: it passes only when the index equals the word count. For
		/// example, the words ntp, enable, x reach here with index 2 out of 3, so the line is
		/// rejected as having too many words.
		/// </summary>
		private static bool CheckNoMoreWordsAvailable(String function, List<String> words, int wordsIndex)
		{
			if (IsWordsAvailable(words, wordsIndex) == false)
				return true;

			return LineInvalid(function, words, "too many words on line");
		}

		private static bool IsWordsAvailable(List<String> words, int wordsIndex)
		{
			return (wordsIndex < words.Count);
		}

		private static bool LineInvalid(String function, List<String> words, String message = null)
		{
			// The log line has the form Driver.Function( full line ): invalid-state text, followed
			// by ": message" when a message is given. The full line is rebuilt from word 0 so the
			// original command can be seen.
			SystemLog.Debug(String.Format("{0}.{1}( {2} ): {3}{4}", typeof(XSNetDriver).Name, function, WordsToLine(words, 0), ConfigStateLineInvalid, String.IsNullOrEmpty(message) ? "" : String.Format(": {0}", message)));
			return false;
		}

		/// <summary>
		/// Lines that match no keyword are accepted so that parsing goes on. They are logged only
		/// when DebugIgnoredLines is set, which keeps the log quiet for the many unsupported
		/// commands.
		/// </summary>
		private static bool LineIgnored(String function, List<String> words)
		{
			if (DebugIgnoredLines)
			    SystemLog.Debug(String.Format("{0}.{1}( {2} ): {3}", typeof(XSNetDriver).Name, function, WordsToLine(words, 0), ConfigStateLineIgnored));
			return true;
		}

		/// <summary>
		/// Returns true, the same as LineIgnored, so a known command in the wrong block is logged
		/// but does not fail the parse.
		/// </summary>
		private static bool InvalidState(String function, List<String> words)
		{
			SystemLog.Debug(String.Format("{0}.{1}( {2} ): {3}", typeof(XSNetDriver).Name, function, WordsToLine(words, 0), ConfigStateInvalidState));
			return true;
		}

		#region - GetMemoryUsage()

		/// <summary>
		/// Read adapter for the memory parameters. Any exception raised while finding the driver
		/// through the root tag is swallowed, and with no driver the method returns false with no
		/// exception set.
		/// </summary>
		private static bool Read_MemoryUsage(Variable param, out Exception catchedException)
		{
			XSNetDriver driver = null;
			try { driver = param.Root.Tag as XSNetDriver; }
			catch (Exception) { }

			catchedException = null;
			if (driver == null)
				return false;

			return driver.GetMemoryUsage(out catchedException);
		}

		private bool GetMemoryUsage()
		{
			Exception catchedException;
			return GetMemoryUsage(out catchedException);
		}

		private bool GetMemoryUsage(out Exception catchedException)
		{
			catchedException = null;

			// Within HoldOffTime_GetMemoryUsage of the last successful read, the method returns
			// true without querying the device. The parameters then keep their earlier values.
			if (DateTime.Now < (_last_GetMemoryUsage + HoldOffTime_GetMemoryUsage))
				return true;

			List<String> lines = ExecuteCommand("GetMemoryUsage", "show memory-usage");
			if (lines == null)
				return false;

			// This is a three-step scan. State 0 waits for a header that mentions total, used and
			// free. State 1 waits for the dashed separator. State 2 parses data rows. Each line is
			// lowercased first, so the header match does not depend on case.
			int state = 0;
			foreach (String line in lines)
			{
				String l = line.ToLower();
				switch(state)
				{
					case 0: // wait
						if (l.Contains("total") && l.Contains("used") && l.Contains("free")) 
							state = 1;
						break;
					case 1: // wait
						if (l.Contains("-------------"))
							state = 2;
						break;
					case 2: // parse
						// The first row after the separator whose first three words are all
						// integers supplies the values. For example, "1024 512 512" gives total
						// 1024, used 512 and free 512. Rows that do not parse are skipped, and the
						// scan moves on.
						List<String> words = LineToWords(l);
						int total;
						int used;
						int free;
						if ((words.Count >= 3) &&
						    (int.TryParse(words[0], out total)) &&
							(int.TryParse(words[1], out used)) &&
							(int.TryParse(words[2], out free)))
						{
							AddParam(ParamPath_MemoryTotal, new IntValue(total), VarDef_Memory);
							AddParam(ParamPath_MemoryUsed, new IntValue(used), VarDef_Memory);
							AddParam(ParamPath_MemoryFree, new IntValue(free), VarDef_Memory);

							// The timestamp is set only on success, so a failed or unparsable read
							// is tried again on the next call without waiting out the hold-off.
							_last_GetMemoryUsage = DateTime.Now;
							return true;
						}
						break;
				}
			}

			// Reached when the output ends before a numeric row is found. That includes output
			// with no header at all.
			return false;
		}

		#endregion

		#region - Retrieve functions

		#region - GetAllMulticastGroups

		private bool GetAllMulticastGroups()
		{
			// Like the retrieve functions below, this reports only whether ExecuteCommand returned
			// a line list at all. A null result means the command failed.
			List<String> lines = ExecuteCommand("GetAllMulticastGroups", "show multicast-groups all");
			if (lines == null)
				return false;

			return true;
		}

		#endregion

		#region - GetPrivilegeLevel

		private bool GetPrivilegeLevel()
		{
			if (ExecuteCommand("GetPrivilegeLevel", "show privilege") == null)
				return false;

			return true;
		}

		#endregion

		#region - GetSystemProcessStatus

		private bool GetSystemProcessStatus()
		{
			if (ExecuteCommand("GetSystemProcessStatus", "show process") == null)
				return false;

			return true;
		}

		#endregion

		#region - GetRateControl

		private bool GetRateControl()
		{
			if (ExecuteCommand("GetRateControl", "show ratecontrol") == null)
				return false;

			return true;
		}

		#endregion

		#region - GetRingState

		private bool GetRingState()
		{
			if (ExecuteCommand("GetRingState", "show ring state") == null)
				return false;

			return true;
		}

		#endregion

		#region - GetRingPortState

		private bool GetRingPortState()
		{
			if (ExecuteCommand("GetRingPortState", "show ring port-state") == null)
				return false;

			return true;
		}

		#endregion

		#region - GetSpanningTree

		private bool GetSpanningTree()
		{
			if (ExecuteCommand("GetSpanningTree", "show spanning-tree") == null)
				return false;

			return true;
		}

		#endregion

		#region - GetStormControl

		private bool GetStormControl()
		{
			if (ExecuteCommand("GetStormControl", "show storm-control") == null)
				return false;

			return true;
		}

		#endregion

		#region - GetSystemLog

		private bool GetSystemLog()
		{
			if (ExecuteCommand("GetSystemLog", "show system-log") == null)
				return false;

			return true;
		}

		#endregion

		#region - GetSystemTime

		private bool GetSystemTime()
		{
			if (ExecuteCommand("GetSystemTime", "show system-time") == null)
				return false;

			return true;
		}

		#endregion

		#region - GetUserPriority

		private bool GetUserPriority(string intf)
		{
			// The interface name is put straight into the command text. For example, "1/1" becomes
			// "show user-priority interface 1/1".
			if (ExecuteCommand("GetUserPriority", String.Format("show user-priority interface {0}", intf)) == null)
				return false;

			return true;
		}

		#endregion

		#region - GetUsers

		private bool GetUsers()
		{
			if (ExecuteCommand("GetUsers", "show users") == null)
				return false;

			return true;
		}

		#endregion

		#region - GetPortUtilization

		private bool GetPortUtilization()
		{
			if (ExecuteCommand("GetPortUtilization", "show utilization") == null)
				return false;

			return true;
		}

		#endregion

		#region - GetVlanAllBridge

		private bool GetVlanAllBridge()
		{
			if (ExecuteCommand("GetVlanAllBridge", "show vlan all bridge 1") == null)
				return false;

			return true;
		}

		#endregion

		#endregion

		#region Write functions

		#region - Hostname
		/// <summary>
		/// Write adapter: it finds the driver through the variable's root tag and converts the new
		/// value to a string. It returns false without an exception when no driver is attached.
		/// </summary>
		private static bool Write_Hostname(Variable param, Obnenex.Value value, out Exception catchedException)
		{
			XSNetDriver driver = null;
			try { driver = param.Root.Tag as XSNetDriver; }
			catch (Exception) { }

			catchedException = null;
			String hostname = value.CastToString().Value;
			if (driver == null)
				return false;

			return driver.WriteHostname(hostname, out catchedException);
		}

		private bool WriteHostname(String hostname)
		{
			Exception catchedException;
			return WriteHostname(hostname, out catchedException);
		}

		private bool WriteHostname(String hostname, out Exception catchedException)
		{
			if (Debug)
				SystemLog.Debug(String.Format("{0}( {1} )", "WriteHostname", hostname));

			catchedException = null;
			// Null and empty hostnames are rejected before any command is sent to the device.
			if (String.IsNullOrEmpty(hostname))
			{
				SystemLog.Error(String.Format("{0}: invalid arguments", "WriteHostname"));
				return false;
			}

			// The command runs in configuration mode, and "(config)#" is passed as the expected
			// prompt. A null result means the command failed, and nothing is then updated locally.
			if (ExecuteCommand("WriteHostname", "hostname " + hostname, Terminal.Mode.Configuration, null, "(config)#") == null)
				return false;

			GetDeviceInfo(false).FriendlyName = _terminal.Name;
			GetDeviceInfo(false).Device.Name = _terminal.Name;
			// The device-name parameter is updated after the write so that the cached value
			// matches what was sent, without waiting to read it back.
			AddParam(ParamPath_DeviceName, new StringValue(hostname), VarDef_DeviceName);

			return true;
		}
		#endregion

		#region - InterfaceXIPAddress
		private static bool Write_InterfaceXIPAddress(Variable param, Obnenex.Value value, out Exception catchedException)
		{
			XSNetDriver driver = null;
			try { driver = param.Root.Tag as XSNetDriver; }
			catch (Exception) { }

			catchedException = null;
			// The interface name comes from the parameter's own path, so one write function serves
			// every interface.
			String interfaceName = GetInterfaceNameFromParam(param);
			String ipAddress = value.CastToString().Value;
			if (driver == null)
				return false;

			return driver.WriteInterfaceXIPAddress(interfaceName, ipAddress, out catchedException);
		}

		private bool WriteInterfaceXIPAddress(String interfaceName, String ipAddress)
		{
			Exception catchedException;
			return WriteInterfaceXIPAddress(interfaceName, ipAddress, out catchedException);
		}

		private bool WriteInterfaceXIPAddress(String interfaceName, String ipAddress, out Exception catchedException)
		{
			if (Debug)
				SystemLog.Debug(String.Format("{0}( {1}, {2})", "WriteInterfaceXIPAddress", interfaceName, ipAddress));

			catchedException = null;
			if (String.IsNullOrEmpty(interfaceName) || String.IsNullOrEmpty(ipAddress))
			{
				SystemLog.Error(String.Format("{0}: invalid arguments", "WriteInterfaceXIPAddress"));
				return false;
			}

			// The command is run inside the named interface's configuration mode. The parameter is
			// updated only when the command returns output.
			if (ExecuteCommand("WriteInterfaceXIPAddress", "ip address " + ipAddress, Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
				return false;

			AddParam(String.Format(ParamPath_InterfaceXIPAddress, interfaceName), new StringValue(ipAddress), VarDef_InterfaceXIPAddress);
			return true;
		}
		#endregion

		#region - IpAddressAndSubnet
		private static bool Write_IpAddressAndSubnet(Variable param, Obnenex.Value value, out Exception catchedException)
		{
			catchedException = null;

			XSNetDriver driver = null;
			try { driver = param.Root.Tag as XSNetDriver; }
			catch (Exception) { }

			// The value is passed on as one string holding both the address and the subnet. The
			// instance method parses it with IPAddressAndSubnet.
			String ipAddress = value.CastToString().Value;
			if (driver == null)
				return false;

			return driver.WriteIpAddressAndSubnet(ipAddress, out catchedException);
		}

		private bool WriteIpAddressAndSubnet(String ipAddressAndSubnet)
		{
			Exception catchedException;
			return WriteIpAddressAndSubnet(ipAddressAndSubnet, out catchedException);
		}

		private bool WriteIpAddressAndSubnet(String ipAddressAndSubnetString, out Exception catchedException)
		{
			if (Debug)
				SystemLog.Debug(String.Format("{0}( {1} )", "WriteIpAddressAndSubnet", ipAddressAndSubnetString));

			catchedException = null;
			if (String.IsNullOrEmpty(ipAddressAndSubnetString))
				return false;

			// The address is set on interface vlan1.1. The result of WriteLine is not checked,
			// because the link to the old address can drop once the change takes effect.
			WriteLine("WriteIpAddressAndSubnet", "ip address " + ipAddressAndSubnetString, Terminal.Mode.InterfaceConfiguration, "vlan1.1");

			IPAddressAndSubnet ipAddressAndSubnet = new IPAddressAndSubnet(ipAddressAndSubnetString);
			IPAddressValue ipAddressValue = ipAddressAndSubnet.IpAddress;
			IPAddressValue subnetMaskValue = ipAddressAndSubnet.SubnetMask;

			// The current and static parameters, and the device info, are all set from the written
			// value. The device manager is then told about the change, so the new address is used
			// for the next connection.
			AddParam(ParamPath_CurrentIpAddress, ipAddressValue, VarDef_CurrentIpAddress);
			AddParam(ParamPath_StaticIpAddress, ipAddressValue, VarDef_StaticIpAddress);
			AddParam(ParamPath_CurrentSubnetMask, subnetMaskValue, VarDef_CurrentSubnetMask);
			AddParam(ParamPath_StaticSubnetMask, subnetMaskValue, VarDef_StaticSubnetMask);
			GetDeviceInfo(false).ConfigIpAddress = ((Obnenex.Value)ipAddressAndSubnet.IpAddress).CastToString().Value;
			GetDeviceInfo(false).ConfigSubnetMask = ((Obnenex.Value)ipAddressAndSubnet.SubnetMask).CastToString().Value;
			GetDeviceInfo(false).ActualIpAddress = ((Obnenex.Value)ipAddressAndSubnet.IpAddress).CastToString().Value;
			GetDeviceInfo(false).ActualSubnetMask = ((Obnenex.Value)ipAddressAndSubnet.SubnetMask).CastToString().Value;
			GetDeviceInfo(false).Device.IPAddress = ipAddressAndSubnet.IpAddress.Value;
			GetDeviceInfo(false).Device.Hostname = ((Obnenex.Value)ipAddressAndSubnet.IpAddress).CastToString().Value;
			Obnenex.Device.Manager.DeviceUpdated(GetDeviceInfo(false).Device);

			// Now reconnect the terminal to the device
			Thread.Sleep(1500);
			DeleteTerminal();
			Thread.Sleep(3500);
			NewTerminal();
			int i = 1;
			// The driver tries up to five times. The first try is logged at debug level and later
			// ones as warnings. Success breaks out with i at 1 to 5. If all five tries fail, the
			// loop ends with i at 6.
			for (; i <= 5; i++)
			{
				if (i == 1)
					SystemLog.Debug(String.Format("{0}: Reconnect to {1} (new IP address {2})", "WriteIpAddressAndSubnet", GetDeviceInfo(false).Device.Name, ((Obnenex.Value)ipAddressValue).CastToString().Value));
				else
					SystemLog.Warning(String.Format("{0}: Retrying to Reconnect to {1} (new IP address {2})", "WriteIpAddressAndSubnet", GetDeviceInfo(false).Device.Name, ((Obnenex.Value)ipAddressValue).CastToString().Value));
				if (_terminal.AssureConnection())
					break;
			}
			// With i greater than 5, one last AssureConnection call decides the outcome. If it
			// also fails, the method reports a communication error through catchedException.
			if ((i > 5) && (_terminal.AssureConnection() == false))
			{
				SystemLog.Warning(String.Format("{0}: Failed to Reconnect to {1} (new IP address {2})", "WriteIpAddressAndSubnet", GetDeviceInfo(false).Device.Name, ((Obnenex.Value)ipAddressValue).CastToString().Value));
				catchedException = new Obnenex.Error.Exception(new Obnenex.Error(Obnenex.Error.Codes.CommunicatioError));
				return false;
			}

			// Only once the connection is restored is `write memory` run from privileged mode,
			// which saves the new address into the device's stored configuration.
			if (ExecuteCommand("WriteIpAddressAndSubnet", "write memory", Terminal.Mode.Privileged) == null)
				return false;

			return true;
		}
		#endregion

		#region - IPAddress
		private static bool Write_IpAddress(Variable param, Obnenex.Value value, out Exception catchedException)
		{
			XSNetDriver driver = null;
			try { driver = param.Root.Tag as XSNetDriver; }
			catch (Exception) { }

			catchedException = null;
			IPAddressValue ipAddressValue = null;
			// A value that cannot be parsed as an address leaves ipAddressValue null, and
			// WriteIpAddress then returns false without sending anything.
			try { ipAddressValue = new IPAddressValue(value.CastToString().Value); }
			catch (Exception) { }

			if (driver == null)
				return false;

			return driver.WriteIpAddress(ipAddressValue, out catchedException);
		}

		private bool WriteIpAddress(IPAddressValue ipAddressValue)
		{
			Exception catchedException;
			return WriteIpAddress(ipAddressValue, out catchedException);
		}

		private bool WriteIpAddress(IPAddressValue ipAddressValue, out Exception catchedException)
		{
			if (Debug)
				SystemLog.Debug(String.Format("{0}( {1} )", "WriteIpAddress", ipAddressValue));

			catchedException = null;
			if (ipAddressValue == null)
				return false;

			// The new address and the time it was requested are kept in fields before the combined
			// address-and-subnet write is called.
			_writeIpAddressValue = ipAddressValue;
			_writeIpAddressValueTime = DateTime.Now;
			return WriteIpAddressAndSubnet(out catchedException);
		}
		#endregion

		#region - SubnetMask
		private static bool Write_SubnetMask(Variable param, Obnenex.Value value, out Exception catchedException)
		{
			XSNetDriver driver = null;
			try { driver = param.Root.Tag as XSNetDriver; }
			catch (Exception) { }

			catchedException = null;
			IPAddressValue subnetAddressValue = null;
			// As with the IP address, a value that fails to parse becomes null instead of
			// throwing, and it is passed on to WriteSubnetMask as null.
			try { subnetAddressValue = new IPAddressValue(value.CastToString().Value); }
			catch (Exception) { }

			if (driver == null)
				return false;

			return driver.WriteSubnetMask(subnetAddressValue, out catchedException);
		}
		#endregion

		#endregion

	}
}
