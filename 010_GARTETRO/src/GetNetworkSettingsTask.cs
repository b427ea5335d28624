/*
 * Reads the network settings of a list of devices by running one DeviceTask per device on a
 * private scheduler sized by NumberOfThreads. Run creates the device tasks, passes them to a Tasks
 * runner, copies the runner's Error, disposes the runner and the tasks, and stops the scheduler;
 * Info, Progress and Aborting forward to the runner while it exists. Each device task that gets
 * settings adds them to the owner's list under a lock, and GetNetworkSettingsList returns cloned
 * copies of that list. Each device's log lines are gathered locally and then appended to the owner
 * log.
 */
using System;
using System.Collections.Generic;
using Obnenex;

namespace GARTETRO
{
	//====================================================================================================
	//	GetNetworkSettingsTask
	//
	//	This task queries the devices and tries to get their network settings.
	//
	//====================================================================================================
	public class GetNetworkSettingsTask : Task
	{
		/// <summary>
		/// Static, so a change affects every later Run of any instance; the const it reads is a
		/// compile-time value.
		/// </summary>
		public static int NumberOfThreads = DefaultNumberOfThreads;
		public const int DefaultNumberOfThreads = 8;
		private List<Device> _devices;
		/// <summary>
		/// Only successful reads are added, in the order the device tasks finish, which need not
		/// match the order of _devices. Nothing here clears the list, so a second Run adds to it.
		/// </summary>
		private List<Device.NetworkSettings> _networkSettingsList = new List<Device.NetworkSettings>();
		private Tasks _tasks;

		public GetNetworkSettingsTask(List<Device> devices)
		{ 
			_devices = devices;
			Name = "Get network settings";
			Description = "This will obtain the network settings for the selected devices.";
		}
	
		public override void Run()
		{
			ProgressEnabled = true;
			CancelEnabled = true;

			using(Scheduler scheduler = new Scheduler(NumberOfThreads)) 
			{
				if(scheduler.Start())
				{
					Log.Info(Log, string.Format("{0} started", Name), false);
					Log.WriteLine(Log, "", true);
					
					List<Task> tasks = new List<Task>();
					foreach(Device device in _devices)
					{
						tasks.Add(new DeviceTask(this, device, Log));
					}
				
					// _tasks is set so that Info, Progress and Aborting can reach the runner while
					// _tasks.Run is in progress.
					using(_tasks = new Tasks(tasks, scheduler))
					{
						_tasks.Log = Log;
						_tasks.Run();
						base.Error = _tasks.Error;
					}
					// After this, Info reports "Complete." and Progress reports 100 through their
					// catch blocks.
					_tasks = null;
					
					// Exceptions are dropped per task, so every task gets its Dispose call.
					foreach(Task task in tasks)
					{
						try 
						{
							task.Dispose();
						}
						catch(Exception) {}
					}
					
					scheduler.Stop();
					Log.Info(Log, string.Format("{0} ended", Name), false);
				}
				else
				{
					Log.Error(Log, string.Format("Failed to start local task scheduler"), false);
					base.Error = new Error(Error.Codes.UNKNOWN);
				}
			}
			base.Run();
		}
		
		public override string Info 
		{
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
		
		public override int Progress 
		{
			get 
			{
				try 
				{
					// A null _tasks, before or after Run, throws here and the catch reports 100.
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
		
		public override bool Aborting() 
		{
			if(!base.Aborting()) 
			{
				return false;
			}
			
			try 
			{
				// Swallowed so that an abort with no runner still logs and sets Terminated.
				_tasks.Aborting();
			} 
			catch (Exception) {}
			
			Log.WriteLine(Log, "", true);
			Log.Info(Log, string.Format("{0} aborted", Name), false);
			
			base.Error = new Error(Error.Codes.Terminated);
			return true;
		}

//--------------------------------------------------------------------------------
//	Network settings list handling
//--------------------------------------------------------------------------------
		private void AddNetworkSettings(Device.NetworkSettings networkSettings)
		{
			// Locked because device tasks on the scheduler's threads add to the list while
			// GetNetworkSettingsList may read it.
			lock(_networkSettingsList) 
			{
				try
				{
					_networkSettingsList.Add(networkSettings);
				}
				catch {}
			}
		}

//--------------------------------------------------------------------------------

		public List<Device.NetworkSettings> GetNetworkSettingsList()
		{
			List<Device.NetworkSettings>	list = new List<Device.NetworkSettings>();
			
			lock(_networkSettingsList) 
			{
				try
				{
					foreach(Device.NetworkSettings networkSettings in _networkSettingsList) 
					{
						// Copies are made under the lock, so the caller holds them independently
						// of the shared list. The as cast yields null for any Clone result that is
						// not a NetworkSettings.
						list.Add(networkSettings.Clone() as Device.NetworkSettings);
					}
				}
				catch {}
			}
			// An exception during copying is dropped, and whatever was copied up to that point is
			// returned.
			return list;
		}

		//====================================================================================================
		/// <summary>
		/// Device task for device owner on the local task scheduler 
		/// </summary>
		// ===================================================================================================
		//	DeviceTask
		//
		//	Inner task class used by GetNetworkSettingsTask.
		//	One of these tasks is created for each device to handle.
		//====================================================================================================
		private class DeviceTask : Task
		{
			private GetNetworkSettingsTask _owner;
			private Device _device;

			public DeviceTask(GetNetworkSettingsTask owner, Device device, Log ownerLog)
			{
				_owner = owner;
				_device = device;
				Log = ownerLog;
			}

			public override void Run()
			{
				using(Log log = new Log())
				{
					Device.NetworkSettings networkSettings = _device.GetNetworkSettings();
					// A null result counts as failure: it sets this task's Error and adds nothing
					// to the owner list.
					if(networkSettings != null) 
					{
						Log.WriteLine(log, string.Format("{0} network settings are {1}.", _device.GetNameAndIPAddress(), networkSettings), false);
						try
						{
							_owner.AddNetworkSettings(networkSettings);
						}
						catch {}
					}
					else
					{
						Log.Error(log, string.Format("{0} failed to get network settings.", _device.GetNameAndIPAddress()), false);
						base.Error = new Error(Error.Codes.Failed);
					}
					Log.WriteLine(log, "", true);

					// The local log reaches the shared owner log with one Append, after all of
					// this device's lines are written.
					Log.Append(Log, log);
				}
						
				base.Run();
			}
			
			public override string Name 
			{
				get 
				{
					return string.Format("Get network settings for {0}", _device.GetNameAndIPAddress());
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
		}
	}
}
