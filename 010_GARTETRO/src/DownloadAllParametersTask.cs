/*
 * Downloads all parameters from a list of devices in parallel. Run wraps each device in a
 * DeviceTask and runs them as one batch on a local scheduler with NumberOfThreads threads, then
 * copies the batch error into this task. While the batch runs, _tasks points to it so Info,
 * Progress and Aborting can pass through to it. Once _tasks is cleared, reading it throws, and the
 * catch blocks return "Complete." and 100 instead.
 */
namespace GARTETRO {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Obnenex;

	public class DownloadAllParametersTask : Obnenex.Task {
		/// <summary>
		/// Static, so a change applies to every later Run; it is read only when Run creates the
		/// scheduler, and starts at 8.
		/// </summary>
		public static Int32 NumberOfThreads = DefaultNumberOfThreads;
		public const Int32 DefaultNumberOfThreads = 8;
		private List<Device> _devices;
		private Obnenex.Tasks _tasks;

		public DownloadAllParametersTask(List<Device> devices) {
			_devices = devices;
			Name = "Download all parameters";
			base.Description = "Downloading all parameters from the connected devices in the device list";
		}

		override public void Run() {
			ProgressEnabled = true;
			CancelEnabled = true;
			// Local task scheduler
			using (Task.Scheduler taskScheduler = new Task.Scheduler(NumberOfThreads)) {
				if (taskScheduler.Start()) {
					Log.Info(base.Log, string.Format("{0} started", Name));
					Log.WriteLine(base.Log, "", true);
					List<Obnenex.Task> tasks = new List<Obnenex.Task>();
					foreach (Device device in _devices) {
						tasks.Add(new DeviceTask(device, base.Log));
					}
					// _tasks is set before the batch runs so that Info, Progress and Aborting,
					// called while Run is busy, reach the live batch; it is cleared once the using
					// block has disposed it.
					using (Obnenex.Tasks batch = _tasks = new Obnenex.Tasks(tasks, taskScheduler, -1)) {
						batch.Log = base.Log;
						batch.Run();
						base.Error = batch.Error;
					}
					_tasks = null;
					// Each device task is disposed on its own, and its exceptions are swallowed so
					// one failure does not skip the rest.
					foreach (Obnenex.Task task in tasks) {
						try {
							task.Dispose();
						}
						catch (Exception) {
						}
					}
					taskScheduler.Stop();
					Log.Info(base.Log, string.Format("{0} ended", Name));
				}
				else {
					Log.Error(base.Log, string.Format("Failed to start local task scheduler"));
					base.Error = new Error(Error.Codes.UNKNOWN);
				}
			}
			// Reached both after a completed batch and after a scheduler start failure.
			base.Run();
		}

		override public string Info {
			get {
				try {
					return _tasks.Info;
				}
				catch (Exception) {
					return "Complete.";
				}
			}
			set {
				base.Info = value;
			}
		}

		override public int Progress {
			get {
				try {
					return _tasks.Progress;
				}
				catch (Exception) {
					return 100;
				}
			}
			set {
				base.Progress = value;
			}
		}

		override public bool Aborting() {
			if (!base.Aborting()) return false;
			// Task was cancelled
			try {
				// Caught because no batch may be running, with _tasks still null.
				_tasks.Aborting();
			}
			catch (Exception) {
			}
			Log.WriteLine(base.Log, "", true);
			Log.Info(base.Log, string.Format("{0} aborted", Name));
			base.Error = new Obnenex.Error(Obnenex.Error.Codes.Canceled);
			return true;
		}

		// Creates a task to download all parameters from a single device.
		private class DeviceTask : Obnenex.Task {
			private Device _device;

			public DeviceTask(Device device, Obnenex.Log ownerLog) {
				_device = device;
				base.Log = ownerLog;
			}

			override public void Run() {
				using (Log deviceLog = new Log()) {
					Log.Info(deviceLog, string.Format("Download {0} parameters", _device.GetNameAndIPAddress()));
					// A device that is offline or lacks parameter support ends with an OK error,
					// so it is not counted as a failure. Only a null result from
					// UpdateAllParameters sets an error.
					if (_device.IsConnected()) {
						if (_device.CanGetParameters() && _device.CanUpdateAllParameters()) {
							List<Variable> variables = _device.UpdateAllParameters(true);
							if (variables != null) {
								Log.Info(deviceLog, string.Format("{0} parameters downloaded: {1} parameters available.", _device.GetNameAndIPAddress(), variables.Count));
								Log.WriteLine(deviceLog, string.Format("{0} download parameters completed successfully.", _device.GetNameAndIPAddress()));
							}
							else {
								Log.Error(deviceLog, string.Format("{0} download parameters operation failed.", _device.GetNameAndIPAddress()));
								base.Error = new Error(Error.Codes.SecurityError);
							}
						}
						else {
							Log.Info(deviceLog, string.Format("{0} does not support parameters.", _device.GetNameAndIPAddress()));
							base.Error = new Error(Error.Codes.OK);
						}
					}
					else {
						Log.Info(deviceLog, string.Format("{0} is not connected.", _device.GetNameAndIPAddress()));
						base.Error = new Error(Error.Codes.OK);
					}
					Log.WriteLine(deviceLog, "", true);
					// Each device writes to its own log and appends it in one step, so lines from
					// devices running in parallel stay grouped in the owner log.
					Log.Append(base.Log, deviceLog);
				}
				base.Run();
			}

			override public string Name {
				get { return string.Format("Download all parameters {0}", _device.GetNameAndIPAddress()); }
				set { base.Info = value; }
			}

			override public string Info {
				get { return _device.GetNameAndIPAddress(); }
				set { base.Info = value; }
			}
		}
	}
}
