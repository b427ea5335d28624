using System;
using System.Collections.Generic;
using System.Threading;

namespace Obnenex
{
	/// <summary>
	/// Periodically requests a task scheduler to run a list of tasks, every Interval
	/// milliseconds while Enabled. A task that is still queued or running when the timer fires
	/// again is not requested twice.
	/// </summary>
	public class TimerTask : IDisposable
	{
		/// <summary>
		/// Default interval in milliseconds.
		/// </summary>
		public const int DefaultInterval = 100;

		private readonly object _lock = new object();
		private readonly object _tickLock = new object();
		private Task.Scheduler _scheduler;
		private List<Task> _tasks = new List<Task>();
		private System.Threading.Timer _timer = null;
		private int _interval = DefaultInterval;
		private bool _enabled = false;
		private bool _disposed = false;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="scheduler">The scheduler that runs the tasks.</param>
		public TimerTask(Task.Scheduler scheduler)
		{
			_scheduler = scheduler;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					Enabled = false;
					lock (_lock)
					{
						_tasks.Clear();
					}
				}
				_disposed = true;
			}
		}

		~TimerTask()
		{
			if (!_disposed)
			{
				SystemLog.Error("Obnenex.~TimerTask: not disposed!", false);
			}
		}

		/// <summary>
		/// Interval between two run requests in milliseconds.
		/// </summary>
		public int Interval
		{
			get { return _interval; }
			set
			{
				lock (_lock)
				{
					_interval = Math.Max(1, value);
					if (_timer != null)
					{
						_timer.Change(_interval, _interval);
					}
				}
			}
		}

		/// <summary>
		/// Starts or stops the timer.
		/// </summary>
		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				System.Threading.Timer oldTimer = null;
				lock (_lock)
				{
					if (value && _timer == null)
					{
						_timer = new System.Threading.Timer(OnTimer, null, _interval, _interval);
					}
					else if (!value && _timer != null)
					{
						oldTimer = _timer;
						_timer = null;
					}
					_enabled = value;
				}
				if (oldTimer != null)
				{
					// Waits for a tick that is being handled to end.
					using (ManualResetEvent disposed = new ManualResetEvent(false))
					{
						if (oldTimer.Dispose(disposed))
						{
							disposed.WaitOne(Task.Scheduler.ThreadStopWaitMilliseconds);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds a task to be run periodically.
		/// </summary>
		/// <returns>True if added, false if null or already added.</returns>
		public bool AddTask(Task task)
		{
			if (task == null)
			{
				return false;
			}
			lock (_lock)
			{
				if (_tasks.Exists(delegate (Task t) { return t == task; }))
				{
					return false;
				}
				_tasks.Add(task);
			}
			return true;
		}

		/// <summary>
		/// Removes a task; a run request for it that is still queued is cancelled.
		/// </summary>
		public void RemoveTask(Task task)
		{
			bool removed;
			lock (_lock)
			{
				removed = _tasks.RemoveAll(delegate (Task t) { return t == task; }) > 0;
			}
			if (removed)
			{
				_scheduler.CancelRunRequest(task);
			}
		}

		/// <summary>
		/// Timer callback: requests the scheduler to run every task. A tick that comes while the
		/// previous one is still being handled is skipped.
		/// </summary>
		private void OnTimer(object state)
		{
			if (!Monitor.TryEnter(_tickLock))
			{
				return;
			}
			try
			{
				List<Task> tasks;
				lock (_lock)
				{
					if (!_enabled)
					{
						return;
					}
					tasks = new List<Task>(_tasks);
				}
				foreach (Task task in tasks)
				{
					// False means the task is still queued or running from an earlier tick.
					_scheduler.RunRequest(task);
				}
			}
			catch (Exception exception)
			{
				SystemLog.Error(String.Format("TimerTask.OnTimer: exception: {0}", exception.Message), false);
			}
			finally
			{
				Monitor.Exit(_tickLock);
			}
		}
	}
}
