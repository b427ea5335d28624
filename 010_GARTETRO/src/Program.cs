/*
 * Starts the application: command-line input is checked first and may report errors or run a
 * command and exit without any window. Otherwise it runs three phases in order. Begin loads
 * services and Options, starts logging, profilers, credentials, device messaging, drivers,
 * detectors and channels. MainRun then runs the main form's message loop. End stops these and
 * saves the log. Shutdown finally launches a helper executable that kills or restarts this process
 * after a delay. Restart sets static flags that Main passes to Shutdown once the form has closed.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Path = System.IO.Path;
using System.Diagnostics;
using System.Drawing;
using Obnenex;

namespace GARTETRO
{
	/// <summary>
	/// Program
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			// at this moment CommandLine and Options classes relies on
			// available services
			CommandLine commandLine = new CommandLine ();

			// Any command-line error is reported and the program exits before services, Options or
			// the window exist, and Shutdown is never called.
			if (commandLine.HasErrors ())
			{
				commandLine.ShowErrors ();
				return;
			}

			// A command-line action runs instead of the GUI; Begin, End and Shutdown are skipped.
			if (commandLine.CanExecute ())
			{
				commandLine.Execute ();
				return;
			}
			
			// Each phase is guarded separately. If Begin fails, Main reports it and returns, so
			// neither End nor Shutdown runs. If the form fails, End still runs. Errors from End
			// are dropped. When the flag is false, any exception leaves Main and Shutdown is not
			// reached.
			if (HandleUncatchedExceptions)
			{
				try
				{
					MainBegin ();
				}
				catch (Exception x)
				{
					MessageBox.Show (Application.ProductName + $": Failed to start: Exception: {x.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				try
				{
					MainRun ();
				}
				catch (Exception x)
				{
					MessageBox.Show (Application.ProductName + $": Exception: {x.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					// No need to call return here because code after the try-catch block is just the usual shutdown
				}

				try
				{
					MainEnd ();
				}
				catch (Exception)
				{
				}
			}
			else
			{
				MainBegin ();
				MainRun ();
				MainEnd ();
			}

			// The 1000 ms delay is passed to the helper process as its -delay argument.
			Shutdown (1000, RestartAtShutdown, ResetDefaults);
		}

		private static void MainBegin ()
		{
			string error_message = Begin ();
			if (!string.IsNullOrEmpty (error_message))
			{
				// Throwing stops Main before MainRun, so the window is not opened and End is not
				// called; Main reports the message.
				throw new Exception (error_message);
			}
		}

		private static void MainRun ()
		{
			// . enable support for theming

			Application.EnableVisualStyles ();

			// Windows Forms requires this before the first window is created, which is why it
			// comes before the MainForm constructor.
			Application.SetCompatibleTextRenderingDefault (false);

			// . Start the next Form

			MainForm = new MainForm ();
			// Blocks until the main form closes; Restart works by making this call return.
			Application.Run (MainForm);

			try
			{
				MainForm.Dispose ();
			}
			catch (Exception)
			{
			}

			MainForm = null;

		}

		private static void MainEnd ()
		{
			End ();
		}

		/// <summary>
		/// Needs MainForm to be non-null, so it can only be used while the message loop runs. The
		/// flags are read later by Main when it calls Shutdown.
		/// </summary>
		public static void Restart (bool resetDefaults = false)
		{
			Program.ResetDefaults = resetDefaults;
			RestartAtShutdown = true;
			Program.MainForm.RaiseShutdownRequest ();
			// this will indirectly lead to call of function ApplicationShutdown ()
			// that will call function Shutdown ()
		}
		
		/// <summary>
		/// If resetDefaults is set, settings are reset and flushed before the helper starts. For
		/// process 4321 and delay 1000, KillProcess.exe gets "-id 4321 -delay 1000".
		/// RestartApplication.exe also gets the quoted executable path. Both helpers are expected
		/// beside the executable. If starting one fails, the error is swallowed and nothing else
		/// happens.
		/// </summary>
		public static void Shutdown (int killDelayMilliseconds, bool restart, bool resetDefaults)
		{
			if (resetDefaults)
			{
				Program.Options.Settings.Reset ();
				Program.Options.Settings.Flush ();
			}

			
			try
			{
				string appPath = Path.GetDirectoryName (Application.ExecutablePath);
				string execute = null;
				string parameters = null;

				if (restart)
				{
					execute = Path.Combine (appPath, "RestartApplication.exe");
					parameters =
						string.Format
						(
						 "-id {0} -delay {1} -application \"{2}\"",
						 Process.GetCurrentProcess ().Id,
						 killDelayMilliseconds,
						 Application.ExecutablePath
						);
				}
				else
				{
					execute = Path.Combine (appPath, "KillProcess.exe");
					parameters =
						string.Format
						(
						 "-id {0} -delay {1}",
						 Process.GetCurrentProcess ().Id,
						 killDelayMilliseconds
						);
				}
				Process.Start (new ProcessStartInfo (execute, parameters));
			}
			catch
			{
			}

		}



		#region services functions
		
		public const string
			ScriptingService = "Scripting",
			SqrfwNoRulesService = "SqrfwNoRules";
		
		public static bool
			ScriptingServiceEnabled
		{
			get { return Services.GetAccess (ScriptingService); }
		}

		public static bool
			SqrfwNoRulesServiceEnabled
		{
			get { return Services.GetAccess (SqrfwNoRulesService); }
		}

		#endregion

		#region Mode

		public static Modes
			Mode
		{
			get { return s_mode; }
			set { s_mode = value; }
		}

		/// <summary>
		/// Offline is the only mode that denies reading; writing needs ReadWrite, which Normal also
		/// equals.
		/// </summary>
		public static bool
			CanRead ()
		{
			return (s_mode == Modes.ReadOnly || s_mode == Modes.ReadWrite);
		}

		public static bool
			CanWrite ()
		{
			return (s_mode == Modes.ReadWrite);
		}

		public static Color
			BackgroundColor
		{
			get
			{
				switch (Mode)
				{
				case Modes.ReadWrite:
					return SystemColors.Window;
				case Modes.Offline:
					return SystemColors.InactiveBorder;
				case Modes.ReadOnly:
					return SystemColors.ControlLight;
				}
				// Reached only for a value outside the three named modes, such as a cast integer.
				return Color.Red;
			}
		}

		public enum
			Modes
		{
			Offline,
			ReadOnly,
			ReadWrite,
			/// <summary>
			/// An alias with the same value as ReadWrite, so a switch cannot list both.
			/// </summary>
			Normal=ReadWrite,
		};

		static Modes
			s_mode = Modes.ReadWrite;

		#endregion

		#region public data

		public static Options
			Options = null;

		//
		public static MainForm
			MainForm = null;

		public static Services Services = new Services ();

		#endregion

		#region public data

		static void SignOn ()
		{
  			var osVersion = Environment.OSVersion;
  			var platformId = osVersion.Platform;
  			var platformIdStr = platformId.ToString ();
  			var version = osVersion.Version;
  			var versionString = osVersion.VersionString;

			SystemLog.Info
			(
				string.Format
				(
					"OSVersion: platformId = {0}, osVersion = {1}, osVersionString = {2}",
					platformId, version, versionString
				)
			);
			SystemLog.Info
			(
				string.Format
				(
					"Hardware: machineName = {0}, machineId = {1}",
					Obnenex.Services.GetThisMachineName (), Obnenex.Services.GetThisMachineId ()
				)
			);
			var services = Services.GetAllServices ();
			if (null != services && 0 < services.Count)
			{
				SystemLog.Info
				(
					string.Format
					(
						"Services: "
					)
				);
				foreach (var service in Services.GetAllServices ())
				{
					SystemLog.Info
					(
						string.Format
						(
							"   {0} = {1}",
							service.Key, service.Value
						)
					);
				}
			}
			
		}
		
		static void SignOff ()
		{
			SystemLog.Info
			(
				string.Format
				(
					"Exit"
				)
			);
			
			SystemLog.WriteLine ("");
			
			// Options is set in Begin, and SignOff is only called from End, so Options exists
			// here.
			if (Options.SaveSystemLogAtExit)
			{
				try
				{
					// The log file is written beside the executable; a failed save does not stop
					// shutdown.
					SystemLog.Save (Path.Combine (Path.GetDirectoryName (Application.ExecutablePath), Options.SaveSystemLogAtExitFilename), Options.SaveSystemLogAtExitAppend);
				}
				catch (Exception)
				{
				}
			}
		}
		
		static string
			Begin ()
		{
			// Services are read before SignOn, because SignOn logs their names and values.
			Services.Read (Path.GetDirectoryName (Application.ExecutablePath));
			
			SignOn ();
			
			Options = new Options ();
			
			NetUtils.Network.Adapters.Settings = Options.Settings;

			Options.Apply ();

			SystemLog.Info ($"Using the following networks:");
			int network_index = 0;
			// Only networks that are usable and enabled are numbered, starting from 1.
			foreach (NetUtils.Network network in NetUtils.Network.Adapters.Networks)
			{
				if (network.IsUsable () && network.Enabled)
				{
					SystemLog.Info ($"Network {++network_index}: {network}");
				}
			}

			if (Options.SystemLogServerConnectionEnabled)
			{
				if (!Obnenex.SystemLog.StartClient (Options.SystemLogServerHostname, Options.SystemLogServerPort, Options.SystemLogServerReconnectDelay, 2000))
				{
					// The settings link is undone before the error is returned, and MainBegin
					// turns the message into an exception. The other steps already done are left
					// as they are.
					NetUtils.Network.Adapters.Settings = null;
					return "Error starting SystemLog client";
				}
			}

			// Entries are split on commas and blanks are skipped, so "a, ,b" adds profilers "a"
			// and "b".
			foreach (string profiler in Options.Profilers.Split (','))
			{
				if (0 < profiler.Trim ().Length)
				{
					Profiler.Manager.AddProfiler (new Profiler (profiler.Trim ()));
				}
			}

			Device.CredentialsManager.Open (Options.Settings);

			DeviceIO.SystemMessage.RegisterService ();
			DeviceIO.PtzMessage.RegisterService ();
			DeviceIO.ImagingMessage.RegisterService ();

			Obnenex.Device.Manager.Start (Options.MaxDeviceBackgroundThreadCount);

			Driver.Manager.RegisterDriver ("SPI", new SpiDriverFactory ());
			Driver.Manager.RegisterDriver ("ISAPI", new IsapiDriverFactory ());
			Driver.Manager.RegisterDriver ("DC", new DcDriverFactory ());
			Driver.Manager.RegisterDriver ("MX", new MxDriverFactory ());
			Driver.Manager.RegisterDriver ("SNMP", new SnmpDriverFactory ());
			Driver.Manager.RegisterDriver ("MAPI", new MapiDriverFactory ());
			Driver.Manager.RegisterDriver ("XSNet", new XSNetDriverFactory ());
			Driver.Manager.RestoreFromSettings (Options.Settings);

			DeviceDetector.Manager.RegisterDetector ("UPnP");
			DeviceDetector.Manager.RegisterDetector ("ISAPI");
			DeviceDetector.Manager.RegisterDetector ("MX");
			DeviceDetector.Manager.RegisterDetector ("DcLegacy");
			DeviceDetector.Manager.RegisterDetector ("Sunell");
			DeviceDetector.Manager.RestoreFromSettings (Options.Settings);

			// Called only after both drivers and detectors have been registered and restored.
			Options.DetermineAutoDetectDriversOrder ();

			Filter.Manager.RestoreFromSettings (Options.Settings);

			MxChannel.Manager.Start ();
			MxVarDefDb.Start ();

			return null;
		}

		/// <summary>
		/// Stops the parts from Begin mostly in reverse order. Settings are flushed last, after
		/// SignOff has written its log entries.
		/// </summary>
		static void End ()
		{
			MxVarDefDb.Stop ();
			MxChannel.Manager.Stop ();
			DeviceDetector.Manager.UnregisterAllDetectors ();
			Driver.Manager.UnregisterAllDrivers ();
			Obnenex.Device.Manager.Stop ();

			DeviceIO.ImagingMessage.UnregisterService ();
			DeviceIO.PtzMessage.UnregisterService ();
			DeviceIO.SystemMessage.UnregisterService ();

			Device.CredentialsManager.Close ();

			try
			{
				// Thread-stop errors are swallowed so the log client and settings are still
				// closed.
				Obnenex.MyThreadWatchdog.StopAllThreads (1);
			}
			catch (Exception)
			{
			}

			Obnenex.SystemLog.StopClient ();

			NetUtils.Network.Adapters.Settings = null;

			SignOff ();

			Options.Settings.Flush ();
		}

		/// <summary>
		/// Set only by Restart and read by Main when it calls Shutdown.
		/// </summary>
		static bool RestartAtShutdown = false, ResetDefaults = false;

		/// <summary>
		/// Read once in Main, after command-line handling, so it must be changed before then to
		/// have any effect.
		/// </summary>
		public static bool HandleUncatchedExceptions = true;

		#endregion


	}
}
