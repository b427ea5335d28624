using System;
using System.Diagnostics;
using System.Threading;

namespace KillProcess
{
	/// <summary>
	/// KillProcess -id ID -delay MILLISECONDS
	/// Waits the delay, then ends the process with the given id if it is still running. The
	/// program starts it beside its executable when it exits (Program.Shutdown), so that a process
	/// kept alive by a thread that did not stop still ends.
	/// </summary>
	static class Program
	{
		static int Main (string[] args)
		{
			int id = -1;
			int delay = 0;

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
				default:
					Console.Error.WriteLine ("Unknown argument {0}", args[i]);
					return 2;
				}
			}
			if (id < 0)
			{
				Console.Error.WriteLine ("Usage: KillProcess -id ID -delay MILLISECONDS");
				return 2;
			}

			Thread.Sleep (delay);

			// A process that has already ended is not found: nothing is left to do.
			try
			{
				Process process = Process.GetProcessById (id);
				if (!process.HasExited)
				{
					process.Kill ();
				}
			}
			catch (Exception)
			{
			}
			return 0;
		}
	}
}
