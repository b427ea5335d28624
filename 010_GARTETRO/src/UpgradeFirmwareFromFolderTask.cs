using System;
using System.Collections.Generic;

namespace GARTETRO
{
	public class UpgradeFirmwareFromFolderTask : Obnenex.Task
	{
		/// <summary>
		/// The maximum number of firmware upgrade threads that are allowed to run in parallel.
		/// </summary>
		public static int NumberOfThreads = DefaultNumberOfThreads;

		/// <summary>
		/// The maximum number of firmware upgrade threads that are allowed to run in parallel.
		/// </summary>
		public const int DefaultNumberOfThreads = 8;

		/// <summary>
		/// The devices of which the firmware needs to be upgraded.
		/// </summary>
		private List<Device> _devices;

		/// <summary>
		/// The folder that contains the firmware file(s) or folders.
		/// </summary>
		/// <remarks>
		/// This argument has the same value for all devices.
		/// </remarks>
		private string _folder;

		/// <summary>
		/// The task that handles the offline firmware device upgrade tasks in parallel.
		/// </summary>
		private Obnenex.Tasks _tasks;

		/// <summary>
		/// Initializes a new offline firmware upgrade task by a specific device type and firmware file.
		/// </summary>
		/// <param name="devices">The devices of which the firmware needs to be upgraded.</param>
		/// <param name="folder">The file or folder that contains the firmware file(s) or folders.</param>
		public UpgradeFirmwareFromFolderTask(List<Device> devices, string folder)
		{
			_devices = devices;
			_folder = folder;

			Name = "Firmware upgrade";
			Description = "Upgrading the firmware of the given devices";
		}

		/// <summary>
		/// Performs the offline upgrade operation.
		/// </summary>
		public override void Run ()
		{
			ProgressEnabled = true;
			CancelEnabled = true;

			// Limit the maximum number of simultaneous firmware threads
			using (Obnenex.Task.Scheduler scheduler = new Obnenex.Task.Scheduler (NumberOfThreads))
			{
				// Start the scheduler
				if (scheduler.Start())
				{
					Obnenex.Log.Info (Log, String.Format ("{0} started", Name), false);
					Obnenex.Log.WriteLine (Log, "", true);

					// Create a separate task for each device
					List<Obnenex.Task> upgradeTasks = new List<Obnenex.Task>();
					foreach (Device device in _devices)
                        {
                            // Every device task shares the same folder and writes into this task's
                            // Log.
                            upgradeTasks.Add(new DeviceTask (device, _folder, Log));
                        }

                    // Run the upgrade tasks in parallel
                    using (_tasks = new Obnenex.Tasks(upgradeTasks, scheduler))
                    {
                        _tasks.Log = Log;
                        _tasks.Run ();
						// Copied inside the using block so the result is read before the task set
						// is disposed.
						Error = _tasks.Error;
                    }
                    // Cleared after disposal so Info, Progress and Aborting fall into their catch
                    // paths rather than use the disposed task set.
                    _tasks = null;

                    // Dispose of all upgrade tasks
                    foreach (Obnenex.Task task in upgradeTasks)

                    {
						// A failing Dispose is ignored so the remaining tasks are still disposed
						// and the scheduler is still stopped.
						try { task.Dispose (); }
						catch (Exception) {}
					}

					// Stop the scheduler
					scheduler.Stop ();

					// Done
					if (Obnenex.Error.IsOK (Error))
						Obnenex.Log.Info (Log, String.Format ("{0} completed successfully", Name), false);
					else
						Obnenex.Log.Info (Log, String.Format ("{0} completed with error {1}", Name, Error), false);
				}

				// Failed to start scheduler
				else
				{
					Obnenex.Log.Error (Log, String.Format ("Failed to start local task scheduler"), false);
					Error = new Obnenex.Error (Obnenex.Error.Codes.UNKNOWN);
				}
			}

			// Done
			base.Run ();
		}

		/// <summary>
		/// Gets the info of the ongoing device communication operation.
		/// </summary>
		public override string Info 
		{
			// _tasks is null before Run creates it and after Run clears it, so the catch then
			// reports "Complete." instead of throwing.
			get 
			{
				try 
				{ 
					return _tasks.Info; 
				}
				catch (Exception) 
				{ 
					return "Complete."; 
				}
			}
			set 
			{
				base.Info = value;
			}
		}

		/// <summary>
		/// The progress of the current communication operation, in percentage 0 .. 100%.
		/// </summary>
		public override int Progress 
		{
			get 
			{
				// Same null handling as Info: outside Run the progress reads as 100.
				try 
				{ 
					return _tasks.Progress; 
				}
				catch (Exception) 
				{ 
					return 100; 
				}
			}
			set
			{
				base.Progress = value;
			}
		}

		/// <summary>
		/// Aborts the communication operation.
		/// </summary>
		/// <returns>True if the operation is aborted, False if it cannot be aborted.</returns>
		public override bool Aborting()
		{
			if (!base.Aborting())
				return false;

			// _tasks may be null when abort comes before or after the parallel run; the abort is
			// still logged and reported.
			try 
			{
				_tasks.Aborting();
			}
			catch (Exception) 
			{
			}

			Obnenex.Log.WriteLine (Log, "", true);
			Obnenex.Log.Info (Log, String.Format ("{0} aborted", Name), false);
			// Overrides any error already set, so an aborted job always reports Aborted.
			Error = new Obnenex.Error (Obnenex.Error.Codes.Aborted);
			return true;
		}

		private class DeviceTask : Obnenex.Task
		{
			private Device _device;
			private string _folder;

			public DeviceTask (Device device, string folder, Obnenex.Log ownerLog)
			{
				_device = device;
				_folder = folder;

				// Local output channel
				Log = ownerLog;
			}

			public override void Run()
			{
				// Each device writes to its own log, which is appended to the shared log in one
				// step at the end, so lines from parallel upgrades stay grouped per device.
				using (Obnenex.Log threadLog = new Obnenex.Log())
				{
					bool success = false;
					Obnenex.Log.WriteLine (threadLog, String.Format ("{0} model {1} firmware upgrade using folder {2}.", _device.GetNameAndIPAddress(), _device.ModelName, _folder), false);

					// Perform the firmware upgrade operation
					try
					{
						// An exception leaves success false, so it is logged and reported as
						// OperationFailed like any other failed upgrade.
						success = _device.UpgradeFirmwareFromFolder (_folder, threadLog);
					}
					catch (Exception) 
					{
					}					
					if (success)
					{ 
						Obnenex.Log.WriteLine (threadLog, String.Format ("{0} firmware upgrade completed successfully.", _device.GetNameAndIPAddress()), false);
					}
					else
					{
						Obnenex.Log.Error (threadLog, String.Format ("{0} firmware upgrade operation failed.", _device.GetNameAndIPAddress()), false);
						Error = new Obnenex.Error (Obnenex.Error.Codes.OperationFailed);
					}
					Obnenex.Log.WriteLine (threadLog, "", true);

					// Log the operation result
					Obnenex.Log.Append (Log, threadLog);
				}

				base.Run();
			}

			public override string Name 
			{
				get
				{
					return String.Format ("Firmware upgrade {0}", _device.GetNameAndIPAddress());
				}
				set
				{
					base.Info = value;
				}
			}

			public override string Info 
			{
				get
				{
					return _device.GetNameAndIPAddress();
				}
				set
				{
					base.Info = value;
				}
			}

			public override int Progress 
			{
				get
				{
					return _device.GetProgress ();
				}
			}
		}
	}
}
