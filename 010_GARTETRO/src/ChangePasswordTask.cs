/*
 * Changes the password on a list of devices by running one DeviceTask per device on a private
 * scheduler sized by NumberOfThreads. Run builds the device tasks, hands them to a Tasks runner,
 * copies the runner's Error, then disposes the runner and every task and stops the scheduler.
 * While the runner exists, Info, Progress and Aborting forward to it. Each device task writes its
 * result to a log of its own and then appends that log to the shared owner log.
 */
using System;
using System.Collections.Generic;
using Obnenex;

namespace GARTETRO
{
	//====================================================================================================
	//	ChangePasswordTask
	//
	//	This task changes the password of the selected devices to the given new password.
	//
	//====================================================================================================
	public class ChangePasswordTask : Task
	{
		/// <summary>
		/// Static, so a change applies to every later Run of any instance. Reading the const
		/// declared below is fine because a const is a compile-time value.
		/// </summary>
		public static int NumberOfThreads = DefaultNumberOfThreads;
		public const int DefaultNumberOfThreads = 8;
		private List<Device> _devices;
		private string _newPassword;
		private Tasks _tasks;

		public ChangePasswordTask(List<Device> devices, string newPassword)
		{ 
			_devices = devices;
			_newPassword = newPassword;
			Name = "Change password";
			Description = "This will change the password for the selected devices to the given new password.";
		}
	
		public override void Run()
		{
			ProgressEnabled = true;
			CancelEnabled = true;

			// The scheduler is disposed at the end of this block on both paths; on the success
			// path Stop is called first.
			using(Scheduler scheduler = new Scheduler(NumberOfThreads)) 
			{
				if(scheduler.Start())
				{
					Log.Info(Log, string.Format("{0} started", Name), false);
					Log.WriteLine(Log, "", true);
					
					List<Task> tasks = new List<Task>();
					foreach(Device device in _devices)
					{
						tasks.Add(new DeviceTask(device, _newPassword, Log));
					}
				
					// _tasks is set here so that Info, Progress and Aborting can reach the runner
					// during _tasks.Run.
					using(_tasks = new Tasks(tasks, scheduler))
					{
						_tasks.Log = Log;
						_tasks.Run();
						base.Error = _tasks.Error;
					}
					// Once this is cleared, Info and Progress fall back to their completed values
					// and Aborting's forward call is swallowed.
					_tasks = null;
					
					// Each task is disposed on its own and exceptions are dropped, so one failing
					// Dispose does not stop the rest.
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
				// Before Run creates the runner and after Run clears it, _tasks is null, the
				// dereference throws, and the catch reports "Complete.".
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
			// Nothing is forwarded, logged or marked Terminated unless the base class accepts the
			// abort.
			if(!base.Aborting()) 
			{
				return false;
			}
			
			try 
			{
				// Swallowed so that an abort after the runner is gone still logs and sets
				// Terminated.
				_tasks.Aborting();
			} 
			catch (Exception) {}
			
			Log.WriteLine(Log, "", true);
			Log.Info(Log, string.Format("{0} aborted", Name), false);
			
			base.Error = new Error(Error.Codes.Terminated);
			return true;
		}

		//====================================================================================================
		/// <summary>
		/// Device task for device owner on the local task scheduler 
		/// </summary>
		// ===================================================================================================
		//	DeviceTask
		//
		//	Inner task class used by ChangePasswordTask.
		//	One of these tasks is created for each device to handle.
		//====================================================================================================
		private class DeviceTask : Task
		{
			private Device _device;
			private string _newPassword;

			public DeviceTask(Device device, string newPassword, Log ownerLog)
			{
				_device = device;
				_newPassword = newPassword;
				Log = ownerLog;
			}

			public override void Run()
			{
				// Lines for this device are gathered in a local log and passed to the owner log
				// with one Append at the end.
				using(Log log = new Log())
				{
					if(_device.ChangePassword(null, null, _newPassword, log)) 
					{
						Log.WriteLine(log, string.Format("{0} password successfully changed.", _device.GetNameAndIPAddress()), false);
					}
					else
					{
						Log.Error(log, string.Format("{0} failed to change password.", _device.GetNameAndIPAddress()), false);
						// Only a failed change sets this task's Error; a success leaves it unset.
						base.Error = new Error(Error.Codes.Failed);
					}
					Log.WriteLine(log, "", true);

					Log.Append(Log, log);
				}
						
				base.Run();
			}
			
			public override string Name 
			{
				get 
				{
					return string.Format("Change password {0}", _device.GetNameAndIPAddress());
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
