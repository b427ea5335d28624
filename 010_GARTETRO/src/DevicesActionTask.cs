using System;
using System.Collections.Generic;

namespace GARTETRO
{
	public abstract class DevicesActionTask : Obnenex.Task
	{
		/// <summary>
		/// The maximum number of device threads that are allowed to run in parallel.
		/// </summary>
		public static int NumberOfThreads = DefaultNumberOfThreads;

		/// <summary>
		/// The maximum number of device threads that are allowed to run in parallel.
		/// </summary>
		public const int DefaultNumberOfThreads = 8;

		/// <summary>
		/// The devices to handle.
		/// </summary>
		private List<Device> _devices;

		/// <summary>
		/// The task that handles the device tasks in parallel.
		/// </summary>
		private Obnenex.Tasks _tasks;

		/// <summary>
		/// Initializes a new task that runs one action on each of the given devices, in parallel.
		/// </summary>
		/// <param name="devices">The devices to handle.</param>
		/// <param name="name">The task's name, also the start of each device task's name.</param>
		/// <param name="description">The task's description.</param>
		protected DevicesActionTask(List<Device> devices, string name, string description)
		{
			_devices = devices;

			Name = name;
			Description = description;
		}

		/// <summary>
		/// The action as it reads in the log lines, e.g. "reboot".
		/// </summary>
		protected abstract string ActionText { get; }

		/// <summary>
		/// The first log line of one device's action.
		/// </summary>
		protected abstract string GetStartLine(Device device);

		/// <summary>
		/// Performs the action on one device; true if it succeeded.
		/// </summary>
		protected abstract bool Perform(Device device, Obnenex.Log log);

		/// <summary>
		/// Called after the action succeeded on one device.
		/// </summary>
		protected virtual void Succeeded(Device device, Obnenex.Log log)
		{
		}

		/// <summary>
		/// True if a device task reports the device's own progress.
		/// </summary>
		protected virtual bool ReportsDeviceProgress
		{
			get { return false; }
		}

		/// <summary>
		/// Performs the operation on all devices in parallel.
		/// </summary>
		public override void Run ()
		{
			ProgressEnabled = true;
			CancelEnabled = true;

			// Limit the maximum number of simultaneous device threads
			using (Obnenex.Task.Scheduler scheduler = new Obnenex.Task.Scheduler (NumberOfThreads))
			{
				// Start the scheduler
				if (scheduler.Start())
				{
					Obnenex.Log.Info (Log, String.Format ("{0} started", Name), false);
					Obnenex.Log.WriteLine (Log, "", true);

					// Create a separate task for each device
					List<Obnenex.Task> deviceTasks = new List<Obnenex.Task>();
					foreach (Device device in _devices)
					{
						// Every device task writes into this task's Log.
						deviceTasks.Add(new DeviceTask (this, device, Log));
					}

					// Run the device tasks in parallel
					using (_tasks = new Obnenex.Tasks(deviceTasks, scheduler))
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

					// Dispose of all device tasks
					foreach (Obnenex.Task task in deviceTasks)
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
			private DevicesActionTask _owner;
			private Device _device;

			public DeviceTask (DevicesActionTask owner, Device device, Obnenex.Log ownerLog)
			{
				_owner = owner;
				_device = device;

				// Local output channel
				Log = ownerLog;
			}

			public override void Run()
			{
				// Each device writes to its own log, which is appended to the shared log in one
				// step at the end, so lines from parallel actions stay grouped per device.
				using (Obnenex.Log threadLog = new Obnenex.Log())
				{
					bool success = false;
					Obnenex.Log.WriteLine (threadLog, _owner.GetStartLine (_device), false);

					// Perform the operation
					try
					{
						// An exception leaves success false, so it is logged and reported as
						// OperationFailed like any other failed action.
						success = _owner.Perform (_device, threadLog);
					}
					catch (Exception) 
					{
					}
					if (success)
					{ 
						Obnenex.Log.WriteLine (threadLog, String.Format ("{0} {1} completed successfully.", _device.GetNameAndIPAddress(), _owner.ActionText), false);
						_owner.Succeeded (_device, threadLog);
					}
					else
					{
						Obnenex.Log.Error (threadLog, String.Format ("{0} {1} operation failed.", _device.GetNameAndIPAddress(), _owner.ActionText), false);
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
					return String.Format ("{0} {1}", _owner.Name, _device.GetNameAndIPAddress());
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
					return _owner.ReportsDeviceProgress ? _device.GetProgress () : base.Progress;
				}
			}
		}
	}
}
