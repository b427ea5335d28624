/*
 * Tests whether IP addresses are free by pinging them: an address that answers is treated as in
 * use, and one that does not is treated as available. IPAddressAvailabilityTester checks one
 * address either directly through TestIPAddressAvailable or, in CheckAvailable, inside a nested
 * task shown in a progress dialog, with an optional message box for the result.
 * TestIPAddressAvailabilityTask checks the new static IP address of each
 * ChangeNetworkSettingsDetails entry on a private scheduler, with one DeviceTask per entry, and
 * writes each result to the owner log.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnenex;

namespace GARTETRO
{
	//====================================================================================================
	//	IPAddressAvailabilityTester
	//
	//	Class used to determine if an IP address is available.
	//
	//====================================================================================================
	public class IPAddressAvailabilityTester
	{
		public  string Hostname {get;}

		//====================================================================================================
		/// <summary>
		/// Check if IP address is available
		/// </summary>
		/// <param name="hostname">IP address as string</param>
		/// <returns>True if IP address is available(can not be pinged), false otherwise</returns>
		// ===================================================================================================
		//	TestIPAddressAvailable
		//
		//====================================================================================================
		public static bool TestIPAddressAvailable(string hostname)
		{
			// The ping runs on the calling thread. Whenever IsOK is false, for whatever reason,
			// the address is reported as available.
			PingTask pingTask = new PingTask(hostname, 3000);
			pingTask.Run();
			return !pingTask.IsOK();
		}
		
		public IPAddressAvailabilityTester(string hostname)
		{
			Hostname = hostname;
		}

		//====================================================================================================
		/// <summary>
		/// Check if this IP address is available
		/// </summary>
		/// <param name="showMessageBox">Set to true to show a message box, false otherwise</param>
		/// <returns>True if IP address is available(can not be pinged), false otherwise</returns>
		// ===================================================================================================
		//	CheckAvailable
		//
		//====================================================================================================
		public bool CheckAvailable(bool showMessageBox = false)
		{
			bool available = false;
			// This is the nested Task below, so its Available result can be read after the dialog
			// closes.
			using(Task task = new Task(Hostname))
			{
				TaskWorker worker = new TaskWorker(task);
				worker.Name = string.Format("Check if {0} is available", Hostname);
				using(FormWorker formWorker = new FormWorker(worker))
				{
					// Modal: this call returns only when the dialog closes, and Available is read
					// afterwards.
					formWorker.ShowDialog();
				}
				// Available starts as false, so if Run never reached its assignment, the address
				// is reported as not available.
				available = task.Available;
				
			}
			if(showMessageBox) 
			{
				if(available) 
				{
					MessageBox.Show(string.Format("IP address {0} is available.", Hostname), "Available", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else
				{
					MessageBox.Show(string.Format("IP address {0} is NOT available, it is already in use.", Hostname), "NOT Available", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			return available;
		}
		
		/// <summary>
		/// Inside this class the name Task means this nested class, not Obnenex.Task.
		/// </summary>
		private class Task : Obnenex.Task
		{
			public string Hostname {get;}
			public bool Available {get; set;}
		
			public Task(string hostname)
			{
				Hostname = hostname;
				Available = false;
			}
			
			public override void Run() 
			{
				// Runs the same ping check as the static method, inside the worker started by
				// CheckAvailable.
				Available = TestIPAddressAvailable(Hostname);
				base.Run();
			}
		}
	}
	
	
	//====================================================================================================
	//	TestIPAddressAvailabilityTask
	//
	//	This task tests for the given network settings whether their new IP addresses 
	//	are still available.
	//
	//====================================================================================================
	public class TestIPAddressAvailabilityTask : Task
	{
		/// <summary>
		/// Static and shared by all instances; it sets the thread count of the scheduler created in
		/// each Run.
		/// </summary>
		public static int NumberOfThreads = DefaultNumberOfThreads;
		public const int DefaultNumberOfThreads = 8;
		/// <summary>
		/// Entries may be null or incomplete; DeviceTask checks each one before pinging.
		/// </summary>
		private List<ChangeNetworkSettingsDetails> _detailsList;
		private Tasks _tasks;

		public TestIPAddressAvailabilityTask(List<ChangeNetworkSettingsDetails> detailsList)
		{ 
			_detailsList = detailsList;
			Name = "Test IP address availability";
			Description = "This will test the IP address availability for the given devices.";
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
					foreach(ChangeNetworkSettingsDetails details in _detailsList)
					{
						tasks.Add(new DeviceTask(details, Log));
					}
				
					// Exposed through _tasks so that Info, Progress and Aborting can forward to
					// the runner while it runs.
					using(_tasks = new Tasks(tasks, scheduler))
					{
						_tasks.Log = Log;
						_tasks.Run();
						base.Error = _tasks.Error;
					}
					_tasks = null;
					
					// Each Dispose is tried on its own, so one exception does not skip the rest.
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
					// With no runner, before Run or after it clears _tasks, the null dereference
					// is caught and "Complete." is returned.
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
			if(!base.Aborting()) 
			{
				return false;
			}
			
			try 
			{
				// Swallowed so that the abort is still logged and marked Terminated when no runner
				// exists.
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
		//	Inner task class used by TestIPAddressAvailabilityTask.
		//	One of these tasks is created for each device to handle.
		//====================================================================================================
		private class DeviceTask : Task
		{
			private ChangeNetworkSettingsDetails _details;

			public DeviceTask(ChangeNetworkSettingsDetails details, Log ownerLog)
			{
				_details = details;
				Log = ownerLog;
			}

			public override void Run()
			{
				using(Log log = new Log())
				{
					// The checks run in order, and each rejected case writes one error line and
					// sends no ping; for example, DHCP settings log "New network settings are
					// DHCP". None of these paths sets Error.
					if(_details == null) 
					{
						Log.Error(log, string.Format("Invalid arguments"), false);
					} 
					else if(_details.NewNetworkSettings == null) 
					{
						Log.Error(log, string.Format("No new network settings given"), false);
					} 
					else if(_details.NewNetworkSettings.Dhcp) 
					{
						Log.Error(log, string.Format("New network settings are DHCP"), false);
					} 
					else if(_details.NewNetworkSettings.IPAddress == null) 
					{
						Log.Error(log, string.Format("No new IP address given"), false);
					} 
					else
					{
						string rtn = "";
						string ipAddressString = _details.NewNetworkSettings.IPAddress.ToString();

						// Both outcomes are ordinary log lines and leave Error unset; an address
						// in use is reported, not treated as a failure.
						if(IPAddressAvailabilityTester.TestIPAddressAvailable(ipAddressString)) 
						{
							rtn = string.Format("IP address {0} is available.", ipAddressString);
						}
						else
						{
							rtn = string.Format("IP address {0} is NOT available, it is already in use.", ipAddressString);
						}

						Log.WriteLine(log, rtn, false);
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
					string ipAddressString = "";
					try
					{
						// A null anywhere along this chain throws and is caught, which leaves the
						// address empty in the name.
						ipAddressString = _details.NewNetworkSettings.IPAddress.ToString();
					}
					catch {}
					return string.Format("Test IP address availability for {0}", ipAddressString);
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
					string ipAddressString = "";
					try
					{
						// Same fallback as Name: a missing entry, missing settings or missing
						// address gives an empty string.
						ipAddressString = _details.NewNetworkSettings.IPAddress.ToString();
					}
					catch {}
					return ipAddressString;
				}
				set 
				{
					base.Info = value;
				}
			}
		}
	}
}
