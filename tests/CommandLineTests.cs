using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GARTETRO;
using Xunit;
using Path = System.IO.Path;

namespace Tests
{
	/// <summary>
	/// Shares the "Settings" collection with the other tests that write the program's settings
	/// file.
	/// </summary>
	[Collection("Settings")]
	public class CommandLineTests
	{
		[Fact]
		public void CleanRemovesTheSettingsFileThatOptionsWrote()
		{
			Options options = new Options();
			options.Settings.WriteString("Tests/Clean", "x");
			options.Settings.Flush();
			string file = Path.Combine(options.Settings.WriteFolder, Obnenex.PersistentSettings.AppExeFname + ".xml");
			Assert.True(File.Exists(file));
			Assert.True(new CommandLine.CleanCommand().Execute());
			Assert.False(File.Exists(file));
		}

		[Fact]
		public void TheProgramRefusesALooseArgumentWithAnErrorBox()
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			string settings = Path.Combine(folder, "GARTETRO.xml");
			// Deleted first, so the check below proves that the refused run wrote no settings
			// file.
			File.Delete(settings);
			Process program = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "GARTETRO.exe") + "\" loose") { UseShellExecute = false, RedirectStandardError = true });
			try
			{
				bool shown = false;
				// Polls the X window tree up to 60 times at 500 ms, about 30 s, and stops early
				// once the program has exited.
				for (int i = 0; i < 60 && !shown && !program.HasExited; i++)
				{
					Thread.Sleep(500);
					Process windows = Process.Start(new ProcessStartInfo("xwininfo", "-root -tree") { UseShellExecute = false, RedirectStandardOutput = true });
					shown = windows.StandardOutput.ReadToEnd().Contains("\"Command-line error\"");
					windows.WaitForExit();
				}
				// If the program exited without the box, the failure message is its standard
				// error.
				Assert.True(shown, program.HasExited ? program.StandardError.ReadToEnd() : "still running");
				Assert.False(File.Exists(settings));
			}
			finally
			{
				// An error box that is still open would leave the program running after the test.
				if (!program.HasExited)
					program.Kill();
			}
		}
	}
}
