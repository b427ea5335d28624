using System;
using System.Diagnostics;
using System.Threading;

namespace RestartApplication
{
	/// <summary>
	/// RestartApplication -id ID -delay MILLISECONDS -application PATH
	/// Waits the delay, ends the process with the given id if it is still running, then starts the
	/// application again. The program starts it beside its executable when it restarts itself
	/// (Program.Restart, Program.Shutdown).
	/// </summary>
	static class Program
	{
		static int Main (string[] args)
		{
			int id = -1;
			int delay = 0;
			string application = null;

			// Options come in pairs: a name and its value.
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i].ToLower ())
				{
				case "-id":
					id = int.Parse (args[i + 1]);
					break;
				case "-delay":
					delay = int.Parse (args[i + 1]);
					break;
				case "-application":
					application = args[i + 1];
					break;
				default:
					Console.Error.WriteLine ("Unknown argument {0}", args[i]);
					return 2;
				}
			}
			if (id < 0 || string.IsNullOrEmpty (application))
			{
				Console.Error.WriteLine ("Usage: RestartApplication -id ID -delay MILLISECONDS -application PATH");
				return 2;
			}

			Thread.Sleep (delay);

			// A process that has already ended is not found; one still running is ended and waited
			// for, so the new instance never runs beside the old one.
			try
			{
				Process process = Process.GetProcessById (id);
				if (!process.HasExited)
				{
					process.Kill ();
					process.WaitForExit (10000);
				}
			}
			catch (Exception)
			{
			}

			Process.Start (application);
			return 0;
		}
	}
}
