/*
 * Parses the process's command-line arguments once, in the constructor, into at most one Command
 * plus a list of plain parameters, and collects any problems as error text. Callers check
 * HasErrors or CanExecute, then call Execute to run the command or ShowErrors to display the
 * messages. The only recognized command is clean, which calls Options.Clean.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Obnenex;
using System.Windows.Forms;

namespace GARTETRO
{
	//==========================================================================
	//	CommandLine
	//
	//==========================================================================
	public class CommandLine
	{
		private const string CleanOption = "clean";

		private	Command	_command;
		private StringBuilder _errorMessage = new StringBuilder();
		private List<string> _parameters = new List<string>();
		
		public CommandLine()
		{
			string[]	arguments = System.Environment.GetCommandLineArgs();
			int			count = arguments.Length;
			
			try 
			{
				// First argument is always this executable's filename 
				int index = 1;
				while(index < count)
				{
					// Each handler returns how many arguments it consumed; both return 1, so the
					// loop advances one argument at a time.
					index += HandleArgument(arguments, index);
				}
				
				if(!HasErrors() && _parameters.Count > 0) 
				{
					// No command takes parameters, so any plain argument is an error. For example,
					// "-clean x" adds a single "Too many arguments" message, however many
					// parameters follow.
					Error("Too many arguments in command line");
				}
			}
			catch(Exception exception) 
			{
				// An exception while parsing becomes an error message instead of escaping the
				// constructor.
				Error(exception.Message);
			}
		}

		private int HandleArgument(string[] arguments, int startIndex)
		{
			if(IsOption(arguments[startIndex])) {return HandleOption(arguments, startIndex);}
			return HandleParameter(arguments, startIndex);
		}
		
		private bool IsOption(string argument)
		{
			// A lone "-" or "/" is only one character long and is treated as a parameter.
			return argument.Length > 1 && (argument[0] == '-' || argument[0] == '/');
		}
		
		private int HandleOption(string[] arguments, int startIndex)
		{
			int				useCount = 1;
			string			option = arguments[startIndex].Substring(1);
		
			// Convert to lower case
			option = option.ToLower();
		
			if(option == CleanOption)
			{
				// A second clean option is an error. Options that match nothing are consumed
				// without any message.
				if(_command != null)
				{
					Error(string.Format("Unexpected argument {0}", option));
					return useCount;
				}
				_command = new CleanCommand();
			}
			return useCount;
		}
		
		private int HandleParameter(string[] arguments, int startIndex)
		{
			int				useCount = 1;
			string			parameter = arguments[startIndex];
			
			_parameters.Add(parameter);
			return useCount;
		}
		
		private void Error(string message)
		{
			_errorMessage.AppendLine(message);
		}
		
		public bool HasErrors()
		{
			return _errorMessage.Length > 0;
		}
		
		public void ShowErrors()
		{
			MessageBox.Show(_errorMessage.ToString(), 
							"Command-line error", 
							MessageBoxButtons.OK, 
							MessageBoxIcon.Warning);
		}
		
		public bool CanExecute()
		{
			// Errors block execution even when a command was parsed.
			return !HasErrors() && _command != null;
		}

		public bool Execute()
		{
			if(!CanExecute()) {return false;}
			return _command.Execute();
		}
		
//==========================================================================
//	Command
//==========================================================================
		public class Command
		{
			public virtual bool Execute() {return false;}
		}

		public class CleanCommand : Command 
		{
			public override bool Execute() 
			{
				Options.Clean();
				return true;
			}
		}
	}
}
