/*
 * Parses control frames out of a channel's incoming byte stream and hands each valid command to
 * the channel. DataReceived feeds bytes one at a time into ByteReceived, a state machine over the
 * frame ':' ';' four hex length digits ';' command text ';' four hex checksum digits. Command text
 * may escape characters with '/', and AddCommandChar stores each decoded character and adds it to
 * a running checksum. When the checksum matches, CommandReceived splits the text into a name and
 * comma-separated arguments and passes a Command to Channel.ControlCommandReceived. Parsing runs
 * only while Enabled is true.
 */
using System.Collections.Generic;

namespace DeviceIO
{
	public class ChannelControl
	{
		//==============================
		public class Command
		{
			public const string EnableTransparentModeCommand = "EnableTransparentMode";
			public const string DisableTransparentModeCommand = "DisableTransparentMode";

			private string m_command;
			private List<string> m_arguments;

			/// <summary>
			/// Arguments is null when the command text had no '(' at all (see CommandReceived).
			/// </summary>
			public Command(string command, List<string> arguments)
			{
				m_command = command;
				m_arguments = arguments;
			}

			public string GetCommand() { return m_command; }
			public List<string> GetArguments() { return m_arguments; }
		}
		//==============================

		private enum States
		{
			/// <summary>
			/// States follow the frame in order, each naming the part the parser expects next; Idle
			/// means parsing is switched off.
			/// </summary>
			Idle,
			StartChar,
			StartSeparator,
			CommandLength,
			CommandLengthSeparator,
			Command,
			CommandStuff,
			CommandHexCharDigit1,
			CommandHexCharDigit0,
			CommandSeparator,
			Checksum
		}

		/// <summary>
		/// In most states ':' abandons the current frame and starts a new one, ';' separates fields
		/// and '/' escapes the next character.
		/// </summary>
		private const char StartChar = ':';
		private const char Separator = ';';
		private const char StuffChar = '/';
		private const char CR = '\r';
		private const char LF = '\n';
		private const char Tab = '\t';

		public ChannelControl(Channel channel)
		{
			m_channel = channel;
		}

		public bool Enabled
		{
			get { return m_state != States.Idle; }
			set
			{ 
				// Enabling while already enabled keeps the current state, so a frame in progress
				// is not reset; disabling drops any partial frame and a later enable starts again
				// at StartChar.
				if (value == true)
				{
					if (m_state == States.Idle)
					{ // not yet enabled
						m_state = States.StartChar;
					}
				}
				else
				{
					m_state = States.Idle;
				}
			}
		}

		/// <summary>
		/// Only the first bytesRead bytes of buffer are parsed, and nothing is done while disabled.
		/// </summary>
		public void DataReceived(byte[] buffer, int bytesRead)
		{
			if (m_state == States.Idle)
			{
				return; // feature not enabled
			}
			for (int i = 0; i < bytesRead; i++)
			{
				ByteReceived(buffer[i]);
			}
		}

		private void ByteReceived(byte b)
		{
			// Each byte becomes the char with the same code from 0 to 255, so multibyte text is
			// not decoded.
			char ch = (char)b;

			switch (m_state)
			{
				case States.StartChar:
					{
						if (ch == StartChar)
						{
							m_state = States.StartSeparator;
						}
						else // still searching for start char
						{
							// remain in state: States.StartChar
						}
					}
					break;

				case States.StartSeparator:
					{
						// Repeated ':' keep waiting for the ';', while any other character sends
						// the parser back to searching.
						if (ch == StartChar)
						{
							m_state = States.StartSeparator;
						}
						else if (ch == Separator)
						{
							m_receivedCommandLength = 0;
							m_index = 0;
							m_state = States.CommandLength;
						}
						else
						{
							m_state = States.StartChar;
						}
					}
					break;

				case States.CommandLength:
					{
						// A ':' inside a frame restarts at a new frame, which lets the parser
						// resynchronise after a truncated frame.
						if (ch == StartChar)
						{
							m_state = States.StartSeparator;
						}
						else
						{
							int hc = GetHexDigit(ch);
							if (hc >= 0)
							{
								// Four hex digits, most significant first: "000C" accumulates 0,
								// 0, 0, then 12, giving a length of 12, so lengths range from 0 to
								// 65535.
								m_receivedCommandLength = (m_receivedCommandLength << 4) | hc;
								if (++m_index == 4)
								{
									m_state = States.CommandLengthSeparator;
								}
							}
							else // illegal command length character
							{
								m_state = States.StartChar;
							}
						}
					}
					break;

				case States.CommandLengthSeparator:
					{
						if (ch == StartChar)
						{
							m_state = States.StartSeparator;
						}
						else if (ch == Separator)
						{
							// The buffer is sized in decoded characters, so each escape sequence
							// counts as one; a zero length skips the Command state and yields an
							// empty command.
							m_receivedCommand = new char[m_receivedCommandLength];
							m_index = 0;
							m_calculatedChecksum = 0;
							m_state = (m_receivedCommandLength > 0) ? States.Command : States.CommandSeparator;
						}
						else
						{
							m_state = States.StartChar;
						}
					}
					break;

				case States.Command:
					{
						if (ch == StartChar)
						{
							m_state = States.StartSeparator;
						}
						else if (ch == StuffChar)
						{
							m_state = States.CommandStuff;
						}
						else // accept any other character
						{
							// AddCommandChar picks the next state, moving to CommandSeparator once
							// the declared number of characters is stored.
							AddCommandChar(ch);
						}
					}
					break;

				case States.CommandStuff:
					{
						// Inside an escape ':' is taken literally instead of restarting, which
						// lets ':', ';' and '/' appear in command text; the letters are
						// case-insensitive, so "/R" also gives CR.
						if ((ch == StartChar) || (ch == Separator) || (ch == StuffChar))
						{
							AddCommandChar(ch);
						}
						else if (char.ToLower(ch) == 'r')
						{
                            AddCommandChar(CR);
						}
						else if (char.ToLower(ch) == 'n')
						{
                            AddCommandChar(LF);
						}
                        else if (char.ToLower(ch) == 't')
                        {
                            AddCommandChar(Tab);
                        }
                        else if (char.ToLower(ch) == 'x')
						{ // hexadecimal char follows
							m_state = States.CommandHexCharDigit1;
						}
						else // command stuffing error
						{
							m_state = States.StartChar;
						}
					}
					break;

				case States.CommandHexCharDigit1:
					{
						// A hex escape takes two digits, high first: "/x41" gives 0x41 = 65, the
						// character 'A'; any non-hex character, ':' included, aborts the frame.
						m_receivedCommandHexCharDigit1 = GetHexDigit(ch);
						if (m_receivedCommandHexCharDigit1 >= 0)
						{ // valid hex digit found
							m_state = States.CommandHexCharDigit0;
						}
						else
						{
							m_state = States.StartChar;
						}
					}
					break;

				case States.CommandHexCharDigit0:
					{
						m_receivedCommandHexCharDigit0 = GetHexDigit(ch);
						if (m_receivedCommandHexCharDigit0 >= 0)
						{ // valid hex digit found
							AddCommandChar((char)
								((m_receivedCommandHexCharDigit1 << 4) | m_receivedCommandHexCharDigit0));
						}
						else
						{
							m_state = States.StartChar;
						}
					}
					break;

				case States.CommandSeparator:
					{
						if (ch == StartChar)
						{
							m_state = States.StartSeparator;
						}
						else if (ch == Separator)
						{
							m_receivedChecksum = 0;
							m_index = 0;
							m_state = States.Checksum;
						}
						else
						{
							m_state = States.StartChar;
						}
					}
					break;

				case States.Checksum:
					{
						if (ch == StartChar)
						{
							m_state = States.StartSeparator;
						}
						else
						{
							int hc = GetHexDigit(ch);
							if (hc >= 0)
							{
								// The received value is compared with the sum of the decoded
								// character codes: "AB" gives 65 + 66 = 131 = 0x0083, so the frame
								// ends ";0083". A frame whose checksum does not match is dropped
								// silently, and either way the parser returns to StartChar.
								m_receivedChecksum = (m_receivedChecksum << 4) | hc;
								if (++m_index == 4)
								{ // complete checksum received
									if (m_receivedChecksum == m_calculatedChecksum)
									{ // command checksum matches received checksum
										CommandReceived(new string(m_receivedCommand));
									}
									m_state = States.StartChar;
								}
							}
							else
							{
								m_state = States.StartChar;
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Returns 0 to 15 for a hex digit in either case and -1 otherwise; callers treat a
		/// negative result as a frame error.
		/// </summary>
		private static int GetHexDigit(char ch)
		{
			if ((ch >= '0') && (ch <= '9'))
			{
				return ch - '0';
			}
			if ((ch >= 'A') && (ch <= 'F'))
			{
				return ch - 'A' + 10;
			}
			if ((ch >= 'a') && (ch <= 'f'))
			{
				return ch - 'a' + 10;
			}
			return -1;
		}

		private void AddCommandChar(char ch)
		{
			// Only the Command, escape and hex states call this, and they are reached only while
			// fewer than the declared number of characters are stored, so m_index stays within the
			// buffer.
			m_receivedCommand[m_index] = ch;
			m_calculatedChecksum += ch;
			if (++m_index < m_receivedCommandLength)
			{
				m_state = States.Command;
			}
			else
			{
				m_state = States.CommandSeparator;
			}
		}

		private void CommandReceived(string command)
		{
            // Split the command into the command string and the command arguments.
            // Splits the following:
            // "EnableTransparentMode(ChannelToYourDevice)" => Command = "EnableTransparentMode", arguments = { "ChannelToYourDevice" }
            // "  DisableTransparentMode " => Command = "DisableTransparentMode", arguments = { }
            string cmd = "";
            List<string> args = null;
            // Text after the first ')' is ignored, and "Cmd()" yields one empty argument while
            // "Cmd" yields a null argument list.
            int i = command.IndexOf('(');
            if (i < 0)
            {
                cmd = command.Trim();
            }
            else
            {
                cmd = command.Substring(0, i).Trim();
                args = new List<string>();
                int j = i + 1;
                int k = command.IndexOf(')', j);
                if (k < j)
                {
                    k = command.Length; // missing  ) at end of command string or invalid command string
                }
                string[] sa = command.Substring(j, k - j).Split(',');
                foreach (string s in sa)
                {
                    args.Add(s.Trim());
                }
            }

            m_channel.ControlCommandReceived(new ChannelControl.Command(cmd, args));
        }

		private Channel m_channel;
		private States m_state = States.Idle;
		private int m_receivedCommandLength = 0;
		private char[] m_receivedCommand = null;
		private int m_index = 0; // used for getting command length, checksum and stuffing hex char
		private int m_receivedCommandHexCharDigit1 = 0;
		private int m_receivedCommandHexCharDigit0 = 0;
		/// <summary>
		/// Sum of the decoded characters of the current frame, reset when the length separator is
		/// read.
		/// </summary>
		private int m_calculatedChecksum = 0;
		private int m_receivedChecksum = 0;
	}
}
