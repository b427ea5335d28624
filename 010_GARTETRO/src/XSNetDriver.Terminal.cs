/*
 * Runs a Telnet session to a device command line: it logs in, tracks the command-line mode from
 * the prompts it sees, and runs commands whose replies it collects line by line. ExecuteCommand
 * writes a line, enables the receiver and blocks on _receivedLinesEvent. Incoming bytes pass
 * through DataByteReceived into Receive, which builds lines, answers --More-- pages and, once
 * CheckPrompt recognises a prompt, stops the receiver and signals the event. _mode, _prompt,
 * _customPrompt, _receivedLines and _lastReceivedCharTime are shared between the calling thread
 * and the receiving side. Connect or AssureConnection must succeed before commands; the
 * mode-switch methods rely on CheckPrompt to update _mode. Helpers for address/prefix strings and
 * subnet masks sit alongside.
 */
namespace GARTETRO
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Threading;
	using Obnenex;
	

	/// <summary>
	/// Implements the driver for devices having a XS.net interface
	/// </summary>
	public partial class XSNetDriver : Driver
	{
		/// <summary>
		/// Implements a Telnet terminal that has additional support for the Cisco command line interface.
		/// </summary>
		public partial class Terminal : Telnet.Terminal
		{
			/// <summary>
			/// Gate the logging in this class: Debug enables most messages, DebugReceiver adds
			/// per-line receive logs only together with Debug, and DebugIO logs TX/RX traffic
			/// independently.
			/// </summary>
			public static bool Debug = false;
			public static bool DebugIO = false;
			public static bool DebugReceiver = false;
			
			
			public static int Port = 23;
			public static int VirtualScreenWidth = 80;
			public static int VirtualScreenHeight = 40;
			public static int TimeoutSeconds = 10;
			/// <summary>
			/// Write sleeps this long before each send; Disconnect sleeps
			/// PostLogoutWaitTimeMilliseconds after the logout before closing.
			/// </summary>
			public static int PreWriteWaitTimeMilliseconds = 1;
			public static int PostLogoutWaitTimeMilliseconds = 50;
			
			
			public static int CommandResponseTimeoutMilliseconds = 10000;
			public static int ReceiverTimeoutMilliseconds = 1000;
			
			
			/// <summary>
			/// Set to Exec by Connect, to Disconnected by Disconnect, and otherwise derived by
			/// CheckPrompt from the suffix of the last prompt seen.
			/// </summary>
			public enum Mode { Disconnected, Exec, Privileged, Configuration, InterfaceConfiguration }
			
			/// <summary>
			/// Either alternative may match after the username: "Password:" asks for the password,
			/// while '&gt;' means the device went straight to its prompt.
			/// </summary>
			private static List<string> PasswordPromptRegExs = new List<string>(){@"Password\:", @"\>"};
			/// <summary>
			/// After the password, '&gt;' means the login worked; "login:" means the device is
			/// asking again because the login was rejected.
			/// </summary>
			private static List<string> LoginOkPromptRegExs = new List<string> { @"\>", @"login\:" };
			
			
			/// <summary>
			/// Makes sure there is an open, logged in connection.
			/// Connects and executes the login protocol when disconnected.
			/// </summary>
			public bool AssureConnection()
			{
				if (Debug)
					SystemLog.Debug(String.Format("{0}.AssureConnection",this), false);
				
				// A mode other than Disconnected over a closed socket is stale; Disconnect resets
				// _mode so the Connect branch below runs.
				if (_mode != Mode.Disconnected && !IsOpenConnection())
					Disconnect();

				if (_mode == Mode.Disconnected)
					return Connect();
				
				// Already connected: a blank-command round trip proves the device still answers
				// and refreshes the prompt, mode and device name.
				return CheckConnection();
			}
			
			
			/// <summary>
			/// Opens a new connection when disconnected.
			/// Executes the login protocol.
			/// </summary>
			public bool Connect()
			{
				if (Debug)
					SystemLog.Debug(String.Format("{0}.Connect",this), false);
				
				// Only allowed from Disconnected; callers that may already be connected should use
				// AssureConnection instead.
				if (_mode != Mode.Disconnected)
				{
					SystemLog.Error(String.Format("{0}.Connect: not disconnected",this), false);
					return false;
				}
				
				if (!base.Connect())
				{
					SystemLog.Error(String.Format("{0}.Connect: failed to connect terminal",this), false);
					return false;
				}
				
				// wait for the login prompt
				if (Debug)
					SystemLog.Debug(String.Format("{0}.Connect: Wait for login prompt",this), false);
				
				// WaitForString and WaitForRegExs call Disconnect themselves on timeout, so this
				// and the later timeout returns need no Disconnect of their own. The login prompt
				// gets 1 second; the later prompts get 5.
				if (WaitForString(LoginPrompt, false, 1) == null)
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.Connect: Timeout waiting for login prompt",this), false);
					return false;
				}
				
				// send the username
				if (Debug)
					SystemLog.Debug(String.Format("{0}.Connect: Send username",this), false);
				
				if (!WriteLine(Driver.Device.Username))
				{
					SystemLog.Error(String.Format("{0}.Connect: failed to send username",this), false);
					Disconnect();
					return false;
				}
				
				// wait for the password prompt
				if (Debug)
					SystemLog.Debug(String.Format("{0}.Connect: Wait for password prompt (or view mode prompt)",this), false);
				
				var regExMatch = WaitForRegExs(PasswordPromptRegExs, 5);
				if (regExMatch == null)
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.Connect: Timeout waiting for password prompt (or view mode prompt)",this), false);
					return false;
				}
				
				// if this is a view mode prompt no password is required
				if (regExMatch.ToLower() == ">".ToLower())
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.Connect: No password was required and we are now logged in.",this), false);
					_mode = Mode.Exec;
					return true;
				}
				
				// send the password
				if (Debug)
					SystemLog.Debug(String.Format("{0}.Connect: Send password",this), false);
				
				if (!WriteLine(Driver.Device.Password))
				{
					SystemLog.Error(String.Format("{0}.Connect: failed to send password",this), false);
					Disconnect();
					return false;
				}
				
				// wait for the view mode prompt
				if (Debug)
					SystemLog.Debug(String.Format("{0}.Connect: Wait for view mode prompt",this), false);
				
				var promptMatch = WaitForRegExs(LoginOkPromptRegExs, 5);
				if (promptMatch == null)
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.Connect: Timeout waiting for view mode prompt",this), false);
					return false;
				}
				
				// if we received a login prompt, the login failed
				if (promptMatch.ToLower() == LoginPrompt.ToLower())
				{
					SystemLog.Error(String.Format("{0}.Connect: login error",this), false);
					Disconnect();
					return false;
				}
				
				// otherwise we can assume the login was OK and we're now in view mode
				if (Debug)
					SystemLog.Debug(String.Format("{0}.Connect: We received the view mode prompt and we are now logged in.",this), false);
				_mode = Mode.Exec;
				// Clearing _prompt lets the first prompt seen by CheckConnection be learned
				// afresh, which also sets the device name.
				_prompt = null;
				
				return CheckConnection();
			}
			
			
			/// <summary>
			/// Terminates the current authenticated connection.
			/// When you've gained privileged or configuration access, you
			/// may want to execute <see cref="ExecuteCommand"/>( "exit", null ) first.
			/// </summary>
			public void Disconnect()
			{
				if (Debug)
					SystemLog.Debug(String.Format("{0}.Disconnect",this), false);
				
				// Returns early only when the state and the socket both show disconnected; either
				// one alone still gets the reset and Close below.
				if (_mode == Mode.Disconnected && !IsOpenConnection())
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.Disconnect: already disconnected",this), false);
					return;
				}
				
				// State is reset before the logout attempt, so it reads Disconnected even if the
				// logout or Close throws.
				_mode = Mode.Disconnected;
				_prompt = null;
				
				if (IsOpenConnection())
				{
					try
					{
						SendLogout();
						Thread.Sleep(PostLogoutWaitTimeMilliseconds);
					}
					catch (Exception) { } // don't care
				}
				
				try
				{ 
					Close(); 
				}
				catch (Exception) { } // don't care
			}
			

			/// <summary>
			/// Needs Configuration mode. If the socket has dropped, it first reconnects and steps
			/// Exec, Privileged and Configuration in that order, then sends "interface
			/// &lt;name&gt;".
			/// </summary>
			private bool SwitchFromConfigurationToInterfaceConfiguration(string interfaceName)
			{
				if (!IsOpenConnection())
				{
					if (!AssureConnection())                          // switch Disconnected -> Exec
						return false;

					if (!SwitchFromExecToPrivileged())              // switch Exec -> Privileged
						return false;

					if (!SwitchFromPrivilegedToConfiguration())     // switch Privileged -> Configuration
						return false;
				}
				
				string oldPrompt = _prompt;    // store prompt as SendCommand will kill it
				_prompt = Terminal.InterfaceConfigurationModePrompt;
				
				// switch Configuration -> InterfaceConfiguration by sending the command
				if ((ExecuteCommand(string.Format("interface {0}", interfaceName)) != null) && (_mode == Mode.InterfaceConfiguration))
				{
					_interfaceName = interfaceName;  // remember the interface we're configuring
					return true;
				}
				
				_prompt = oldPrompt;   // restore original prompt
				return false;
			}
			
			/// <summary>
			/// A dropped connection is rebuilt up to Configuration, which is already the target, so
			/// the method returns true there without sending exit.
			/// </summary>
			private bool SwitchFromInterfaceConfigurationToConfiguration()
			{
				if (!IsOpenConnection())
				{
					if (!AssureConnection())                          // switch Disconnected -> Exec
						return false;

					if (!SwitchFromExecToPrivileged())              // switch Exec -> Privileged
						return false;

					if (!SwitchFromPrivilegedToConfiguration())     // switch Privileged -> Configuration
						return false;
					
					return true;
				}
				
				string oldPrompt = _prompt;    // store prompt as SendCommand will kill it
				_prompt = Terminal.ConfigurationModePrompt;
				
				// switch InterfaceConfiguration -> Configuration by sending the exit command
				if ((ExecuteCommand("exit") != null) && (_mode == Mode.Configuration))
					return true;
				
				_prompt = oldPrompt;   // restore original prompt
				return false;
			}


			public bool CheckConnection()
			{
				if (Debug)
					SystemLog.Debug(String.Format("{0}.CheckConnection",this), false);
				
				// Clearing _prompt makes CheckPrompt accept any of the generic prompt suffixes and
				// re-learn the mode and device name from the reply.
				_prompt = null;
				return ExecuteCommand(" ") != null;    // send spaces to trigger the prompt
			}
			
			
			
			/// <summary>
			/// Sends a command and optionally waits for a custom type prompt.
			/// This method is thread safe.
			/// </summary>
			/// <returns>List of response lines, not including the echoed command</returns>
			public List<string> ExecuteCommand(string command, string customPrompt = null)
			{
				// The lock serialises callers, because the receiver state, the custom prompt and
				// the event are shared per terminal.
				lock (_execution)
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.ExecuteCommand( {1}, {2} )",this, command != null ? string.Format("\"{0}\"", command) : "(null)", customPrompt != null ? string.Format("\"{0}\"", customPrompt) : "(null)"), false);
					
					if (command == null)
					{
						SystemLog.Error(String.Format("{0}.ExecuteCommand: invalid command parameter",this), false);
						return null;
					}
					
					// CheckPrompt reads this while bytes arrive; every exit path below clears it
					// so it does not carry over into the next command.
					_customPrompt = customPrompt;
						
					// start the receiver
					ReceiverEnabled = true;

					// send the command
					if (!WriteLine(command))
					{
						if (Debug)
							SystemLog.Debug(String.Format("{0}.ExecuteCommand: WriteLine failed",this), false);
						ReceiverEnabled = false;
						_customPrompt = null;
						return null;
					}
					
					// wait for the response
					int remainingTimeoutMilliseconds = _commandResponseTimoutMilliseconds;
					
					if (Debug)
						SystemLog.Debug(String.Format("{0}.ExecuteCommand: Wait for command response, timeout = {1} ms",this, remainingTimeoutMilliseconds), false);
					
					// reset the watchdog which timeouts when no new characters are received
					_lastReceivedCharTime = DateTime.Now;
					
					// The first wait uses the full command timeout. After that the loop waits
					// again in 3000 ms steps as long as characters keep arriving. For example,
					// with a 1000 ms receiver timeout, a reply that pauses 1500 ms after its last
					// character fails at the next check, while a steady stream keeps the loop
					// going.
					while (true)
					{
						// wait some time ...
						if (_receivedLinesEvent.WaitOne(remainingTimeoutMilliseconds))
						{
							// done!
							break;
						}
						
						// check watchdog ...
						if ((int)DateTime.Now.Subtract(_lastReceivedCharTime).TotalMilliseconds > _receiverTimeoutMilliseconds)
						{
							ReceiverEnabled = false;
							_customPrompt = null;
							SystemLog.Error(String.Format("{0}.ExecuteCommand: response timeout",this), false);
							return null;
						}

						// check again in 3s ...
						remainingTimeoutMilliseconds = 3000;
						
						if (Debug)
							SystemLog.Debug(String.Format("{0}.ExecuteCommand: still receiving, waiting for another {1} ms",this, remainingTimeoutMilliseconds), false);
					}
					
					// remove the echoed command, if present
					if ((_receivedLines != null) && (_receivedLines.Count > 0) && (_receivedLines[0] == command))
						_receivedLines.RemoveAt(0);
					
					// show the response we're returning
					if (Debug)
					{
						if (_receivedLines == null)
							SystemLog.Debug(String.Format("{0}.ExecuteCommand: Received response: _receivedLines = null!",this), false);
						else
						{
							SystemLog.Debug(String.Format("{0}.ExecuteCommand: Received response: _receivedLines = {1} lines:",this, _receivedLines.Count), false);
							foreach (var line in _receivedLines)
							{
								SystemLog.Debug(String.Format("{0}.ExecuteCommand: {1}",this, line), false);
							}
						}
					}

					// Returns the same list the receiver filled; the next command's
					// ReceiverEnabled := true creates a new list, so this one is not appended to
					// afterwards.
					_customPrompt = null;
					return _receivedLines;
				}
			}
		
			/// <summary>
			/// Acts only on a state change: enabling an already enabled receiver neither clears the
			/// list nor resets the event.
			/// </summary>
			private bool ReceiverEnabled
			{
				get { return _receiverEnabled; }
				set
				{
					if (!_receiverEnabled && value)
					{
						// start the receiver
						if (Debug)
							SystemLog.Debug(String.Format("{0}.ReceiverEnabled := true",this), false);
						_receivedLinesEvent.Reset();
						// Starts with one empty line so Receive can always append to the last
						// element.
						_receivedLines = new List<string>() { "" };
						_receiverEnabled = true;
					}
					else if (_receiverEnabled && !value)
					{
						// stop the receiver, keep the response in _receivedLines
						if (Debug)
							SystemLog.Debug(String.Format("{0}.ReceiverEnabled := false",this), false);
						_receiverEnabled = false;
					}
				}
			}
			
			/// <summary>
			/// While a command is running, this list may still be growing on the receiving side.
			/// </summary>
			public List<string> ReceivedLines
			{
				get { return _receivedLines; }
			}
			
			/// <summary>
			/// The receiver sees each byte only while enabled; every byte is still passed on to the
			/// base terminal.
			/// </summary>
			protected override bool DataByteReceived(byte receivedByte)
			{
				if (_receiverEnabled)
					Receive(receivedByte);
				
				return base.DataByteReceived(receivedByte);
			}
		
			/// <summary>
			/// Decodes the byte as ASCII and runs after every byte, so a prompt is detected as soon
			/// as its last character arrives, with no trailing newline needed.
			/// </summary>
			private void Receive(byte receivedByte)
			{
				var receivedChars = System.Text.Encoding.ASCII.GetChars(new byte[] { receivedByte });
				if (receivedChars.Length != 1)
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.Receive( {1} ): receivedChars.Length is not 1 (but {2})",this, receivedByte, receivedChars.Length), false);
					return;
				}
				
				// reset the timeout watchdog
				_lastReceivedCharTime = DateTime.Now;
				
				var ch = receivedChars[0];
				// LF starts a new line and CR is dropped. For example, "abc\r\nRouter>" gives {
				// "abc", "Router>" }, and the final "Router>" is then checked as a prompt.
				switch (ch)
				{
					case (char)0x0a:	// \n -> LF (unix line end)
						if (Debug && DebugReceiver)
							SystemLog.Debug(String.Format("{0}.Received '\\n': line = \"{1}\"",this, _receivedLines[_receivedLines.Count - 1]), false);
						if (DebugIO)
							SystemLog.Debug(String.Format("{0}: RX: {1}",this, _receivedLines[_receivedLines.Count - 1]), false);
						_receivedLines.Add("");
						break;
					
					case (char)0x0d:	// \r -> CR ignore this char
						break;
					
					default:
						_receivedLines[_receivedLines.Count - 1] += ch;
						break;
				}
				
				// --More-- handling
				string lastLine = _receivedLines[_receivedLines.Count - 1].Trim();
				// The last line is trimmed before the comparison, so padding around the More
				// prompt still matches, but extra text on the same line does not.
				if (lastLine == MorePrompt)
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.Receive: detected More prompt, sending Space",this), false);
					
					// clear this --More-- line
					_receivedLines[_receivedLines.Count - 1] = "";
					
					// send Space for the next page
					Write(" ", false);
					
					// reset the watchdog, otherwise we'd timeout during this more procedure
					_commandResponseTimoutTime = DateTime.Now.AddMilliseconds(_commandResponseTimoutMilliseconds);
					// The prompt check is skipped for this byte because the line was just emptied.
					return;
				}
				
				// check prompts
				if (CheckPrompt(lastLine))
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.Receive: detected prompt, signaling receivedLines event",this), false);
					
					// The receiver is stopped before the prompt line is removed and the event is
					// set, so the waiting thread gets a list that no longer changes.
					ReceiverEnabled = false;
					
					// remove the prompt from the response lines
					_receivedLines.RemoveAt(_receivedLines.Count - 1);
					
					// signal the foreground thread that the _receivedLines are available
					_receivedLinesEvent.Set();
				}
			}
		
			
			private bool CheckPrompt(string lastLine)
			{
				bool found = false;
				
				// A custom prompt matches anywhere in the line. Otherwise the remembered _prompt
				// must end the line. Only when neither is set are the generic suffixes tried, and
				// each of those requires at least one character before the suffix, so a bare ">"
				// or "#" is not a prompt.
				if (!string.IsNullOrEmpty(_customPrompt))
				{
					if (lastLine.Contains(_customPrompt))
					{
						if (Debug)
							SystemLog.Debug(String.Format("{0}.CheckPrompt( \"{1}\" ): _customPrompt {2} detected",this, lastLine, _customPrompt), false);
						found = true;
					}
				}
				else if (!string.IsNullOrEmpty(_prompt))
				{
					if (lastLine.EndsWith(_prompt))
					{
						if (Debug)
							SystemLog.Debug(String.Format("{0}.CheckPrompt( \"{1}\" ): _prompt {2} detected",this, lastLine, _prompt), false);
						found = true;
					}
				}
				else if ((lastLine.Length > ">".Length) && lastLine.EndsWith(">"))
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.CheckPrompt( \"{1}\" ): Exec mode prompt detected",this, lastLine, _prompt), false);
					found = true;
				}
				else if ((lastLine.Length > "#".Length) && lastLine.EndsWith("#"))
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.CheckPrompt( \"{1}\" ): Privileged mode prompt detected",this, lastLine, _prompt), false);
					found = true;
				}
				else if ((lastLine.Length > ConfigurationModePrompt.Length) && lastLine.EndsWith(ConfigurationModePrompt))
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.CheckPrompt( \"{1}\" ): Configuration mode prompt detected",this, lastLine, _prompt), false);
					found = true;
				}
				else if ((lastLine.Length > InterfaceConfigurationModePrompt.Length) && lastLine.EndsWith(InterfaceConfigurationModePrompt))
				{
					if (Debug)
						SystemLog.Debug(String.Format("{0}.CheckPrompt( \"{1}\" ): Interface Configuration mode prompt detected",this, lastLine, _prompt), false);
					found = true;
				}
				
				if (found)
				{
					// remember the prompt we found, we need it later
					_prompt = lastLine;
					
					// The mode follows the suffix and the device name is the rest of the line. For
					// example, "Switch>" gives Exec and the name "Switch". A stored prompt ending
					// in none of the suffixes leaves the mode as it was.
					if (_prompt.EndsWith(">"))
					{
						if (Debug)
							SystemLog.Debug(String.Format("{0}.CheckPrompt: mode := Exec",this), false);
						_mode = Mode.Exec;
						
						// update the device name
						string deviceName = _prompt.Substring(0, _prompt.Length - ">".Length);
						// _name is overwritten only when it differs, so a name change is logged
						// once.
						if (string.IsNullOrEmpty(_name) || (_name != deviceName))
						{
							_name = deviceName;
							if (Debug)
								SystemLog.Debug(String.Format("{0}.CheckPrompt: Name := {1}",this, _name), false);
						}
					}
					else if (_prompt.EndsWith(InterfaceConfigurationModePrompt))
					{
						if (Debug)
							SystemLog.Debug(String.Format("{0}.CheckPrompt: mode := InterfaceConfiguration",this), false);
						_mode = Mode.InterfaceConfiguration;
						
						// update the device name
						string deviceName = _prompt.Substring(0, _prompt.Length - InterfaceConfigurationModePrompt.Length);
						if (string.IsNullOrEmpty(_name) || (_name != deviceName))
						{
							_name = deviceName;
							if (Debug)
								SystemLog.Debug(String.Format("{0}.CheckPrompt: Name := {1}",this, _name), false);
						}
					}
					else if (_prompt.EndsWith(ConfigurationModePrompt))
					{
						if (Debug)
							SystemLog.Debug(String.Format("{0}.CheckPrompt: mode := Configuration",this), false);
						_mode = Mode.Configuration;
						
						// update the device name
						string deviceName = _prompt.Substring(0, _prompt.Length - ConfigurationModePrompt.Length);
						if (string.IsNullOrEmpty(_name) || (_name != deviceName))
						{
							_name = deviceName;
							if (Debug)
								SystemLog.Debug(String.Format("{0}.CheckPrompt: Name := {1}",this, _name), false);
						}
					}
					else if (_prompt.EndsWith("#"))
					{
						if (Debug)
							SystemLog.Debug(String.Format("{0}.CheckPrompt: mode := Privileged",this), false);
						_mode = Mode.Privileged;
						
						// update the device name
						string deviceName = _prompt.Substring(0, _prompt.Length - "#".Length);
						if (string.IsNullOrEmpty(_name) || (_name != deviceName))
						{
							_name = deviceName;
							if (Debug)
								SystemLog.Debug(String.Format("{0}.CheckPrompt: Name := {1}",this, _name), false);
						}
					}
					else
					{
						if (Debug)
							SystemLog.Debug(String.Format("{0}.CheckPrompt: mode is unchanged, is {1}",this, _mode), false);
					}
				}
				
				return found;
			}
			
			/// <summary>
			/// Logs through TextForLog, so the password sent during Connect is masked; the actual
			/// send is delegated to Write with a line end.
			/// </summary>
			public bool WriteLine(string line)
			{
				if (Debug)
					SystemLog.Debug(String.Format("{0}.WriteLine( {1} )",this, TextForLog(line)), false);
				
				if (DebugIO)
					SystemLog.Debug(String.Format("{0}: TX: {1}",this, TextForLog(line)), false);
				
				return Write(line, true);
			}
			
			/// <summary>
			/// Fails without sending when the socket is not open or the text contains CR or LF. A
			/// null text passes the line-break check and goes on to SendResponse.
			/// </summary>
			public bool Write(string text, bool endLine)
			{
				if (Debug)
					SystemLog.Debug(String.Format("{0}.Write( {1}, {2} )",this, TextForLog(text), endLine), false);
				
				if (!IsOpenConnection())
				{
					SystemLog.Error(String.Format("{0}.WriteLine: not connected",this), false);
					return false;
				}
				
				// a line break would send the rest of the text as a further command line
				if ((text != null) && (text.IndexOfAny(new[] { '\r', '\n' }) >= 0))
				{
					SystemLog.Error(String.Format("{0}.WriteLine: text contains a line break",this), false);
					return false;
				}
				
				// give the driver a millisecond to complete its task
				Thread.Sleep(PreWriteWaitTimeMilliseconds);
				
				// endLine is passed on to SendResponse. Receive uses false to answer a More prompt
				// with a bare space.
				if (!SendResponse(text, endLine))
				{
					SystemLog.Error(String.Format("{0}.WriteLine: failed to send",this), false);
					return false;
				}
				
				return true;
			}
			
			// keeps the device password out of the log
			private string TextForLog(string text)
			{
				if (text == null)
					return "(null)";
				
				// Only text exactly equal to the device password is masked; text that merely
				// contains the password is logged as is.
				if ((Driver != null) && (Driver.Device != null) && !string.IsNullOrEmpty(Driver.Device.Password) && (text == Driver.Device.Password))
					return "********";
				
				return text;
			}
			
			/// <summary>
			/// Wraps the base wait: a null result is treated as a timeout, which logs an error and
			/// disconnects the terminal before returning null.
			/// </summary>
			public string WaitForString(string matchString, bool caseSensitive, int timeoutSeconds)
			{
				if (Debug)
					SystemLog.Debug(String.Format("{0}.WaitForString( {1}, {2}, {3} )",this, matchString != null ? matchString : "(null)", caseSensitive, timeoutSeconds), false);
				
				var response = base.WaitForString(matchString, caseSensitive, timeoutSeconds);
				if (response == null)
				{
					SystemLog.Error(String.Format("{0}.WaitForString: timeout",this), false);
					Disconnect();
					return null;
				}
				
				if (Debug)
					SystemLog.Debug(String.Format("{0}.WaitForString: found \"{1}\"",this, response), false);
				return response;
			}

			
			public string WaitForRegExs(List<string> regExs, int timeoutSeconds)
			{
				if (Debug)
					SystemLog.Debug(String.Format("{0}.WaitForRegExs( {1}, {2} )",this, StringListToString(regExs), timeoutSeconds), false);
			
				// validate input
				if ((regExs == null) || (regExs.Count == 0))
				{
					SystemLog.Error(String.Format("{0}.WaitForRegExs: invalid parameter",this), false);
					return null;
				}
				
				// construct the OR-ed regEx string
				StringBuilder sb = new StringBuilder();
				// The patterns are joined as alternatives. For example, { "Password\:", "\>" }
				// becomes "Password\:|\>", and the text that matched is returned.
				foreach (string regEx in regExs)
				{
					if (sb.Length > 0)
						sb.Append('|');

					sb.Append(regEx);
				}
				
				// wait for any of the regular expressions
				string response = base.WaitForRegEx(sb.ToString(), timeoutSeconds);
				// As in WaitForString, a timeout closes the session, so callers only need to
				// return.
				if (response == null)
				{
					SystemLog.Error(String.Format("{0}.WaitForRegExs: timeout",this), false);
					Disconnect();
					return null;
				}
				
				if (Debug)
					SystemLog.Debug(String.Format("{0}.WaitForRegExs: found \"{1}\"",this, response), false);
				return response;
			}
			
			/// <summary>
			/// Formats a list for the debug log. For example, { "a", "b" } becomes "{ a, b }", with
			/// "(null)" and "(empty)" as placeholders.
			/// </summary>
			private static string StringListToString(List<string> stringList)
			{
				if (stringList == null)
					return "(null)";
				if (stringList.Count == 0)
					return "(empty)";
				
				StringBuilder sb = new StringBuilder();
				foreach (var item in stringList)
				{
					if (sb.Length > 0)
						sb.Append(", ");
					sb.Append(item);
				}
				
				return "{ " + sb.ToString() + " }";
			}
		}
	
	
		/// <summary>
		/// Signature taking the driver, the running parse state, a negation flag, and a word list
		/// with a start index, and returning a bool.
		/// </summary>
		private delegate bool HandleLineDelegate(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex);
	
		/// <summary>
		/// Mutable state holding which block is open (Base, Interface or Line) and the name stored
		/// for that block.
		/// </summary>
		private class RunningConfigState
		{
			public enum States { Base, Interface, Line }
			public States state;
			public string interfaceName;
			public string lineName;
		}
		
		/// <summary>
		/// Converts between "address/bits" text and an address plus dotted subnet mask; IsValid
		/// reports whether the conversion in the constructor succeeded.
		/// </summary>
		private class IPAddressAndSubnet
		{
			private bool _valid;
			private string _ipAddressAndSubnet;
			private IPAddressValue _ipAddress;
			private IPAddressValue _subnetMask;
			
			public IPAddressAndSubnet(string ipAddressAndSubnet)
			{
				// Only the address and mask fields are filled from the text; the combined string
				// field is not set here.
				_valid = TrySplitIPAddressAndSubnet(ipAddressAndSubnet, out _ipAddress, out _subnetMask);
			}
			
			public IPAddressAndSubnet(IPAddressValue ipAddress, IPAddressValue subnetMask)
			{
				// Only the combined string is filled here; the address and mask fields stay at
				// their defaults.
				_valid = TryCombineIPAddressAndSubnet(ipAddress, subnetMask, out _ipAddressAndSubnet);
			}

			
			public bool IsValid()
			{
				return _valid;
			}
			
			public string IpAddressAndSubnet
			{
				get { return _ipAddressAndSubnet; }
			}
			
			public IPAddressValue IpAddress
			{
				get { return _ipAddress; }
			}
			
			public IPAddressValue SubnetMask
			{
				get { return _subnetMask; }
			}
			
			public static bool TrySplitIPAddressAndSubnet(string ipAddressAndSubnet, out IPAddressValue ipAddressValue, out IPAddressValue subnetMaskValue)
			{
				ipAddressValue = null;
				subnetMaskValue = null;
				
				if (string.IsNullOrEmpty(ipAddressAndSubnet))
					return false;
				
				string[] words = ipAddressAndSubnet.Split('/');
				
				if (words.Length != 2)
					return false;
				
				System.Net.IPAddress ipAddress;
				if (!System.Net.IPAddress.TryParse(words[0], out ipAddress))
					return false;
				ipAddressValue = new IPAddressValue(ipAddress);
				
				int subnetBits;
				// Prefix lengths from 4 to 31 are accepted, so "/32" and "/3" both return false.
				// The address out value is already set at that point.
				if (!int.TryParse(words[1], out subnetBits) || (subnetBits < 4) || (subnetBits > 31))
					return false;
				subnetMaskValue = SubnetMaskFromBits(subnetBits);
				
				return true;
			}
			
			public static bool TryCombineIPAddressAndSubnet(IPAddressValue ipAddress, IPAddressValue subnetMask, out string ipAddressAndSubnet)
			{
				ipAddressAndSubnet = string.Format("{0}/{1}", ipAddress, BitsFromSubnetMask(subnetMask));
				return true;
			}
			
			public static IPAddressValue SubnetMaskFromBits(int subnetBits)
			{
				// Sets bits from the top of a 32-bit value down. For example, 24 bits gives
				// 0xFFFFFF00, which formats as 255.255.255.0. The maskBit check stops the loop
				// after 32 bits.
				long mask = 0;
				long maskBit = 0x80000000;
				while ((subnetBits-- > 0) && (maskBit != 0))
				{
					mask |= maskBit;
					maskBit = maskBit >> 1;
				}
				
				return new IPAddressValue( string.Format("{0}.{1}.{2}.{3}", (mask >> 24) & 0xff, (mask >> 16) & 0xff, (mask >> 8) & 0xff, mask & 0xff) );
			}
			
			public static int BitsFromSubnetMask(IPAddressValue subnetMask)
			{
				// Reads the mask through CastToLong, so the mask must yield a value there.
				long mask = subnetMask.CastToLong().Value;
				long maskBit = 0x80000000;
				int bits = 0;
				while ((maskBit != 0) && ((mask & maskBit) != 0))
				{
					bits++;
					maskBit = maskBit >> 1;
				}
				
				return bits;
			}
		}
		
	}
}
