using System;
using System.Collections.Generic;
using System.Threading;

namespace Obnenex
{
	/// <summary>
	/// A piece of work. Derived classes do their work in Run() and end it with base.Run(), which
	/// makes the task ready (see Ready()); the task then reports its result through Error and,
	/// when a log is attached, through Log. A task is run directly by calling Run(), by a
	/// Task.Scheduler on one of its worker threads (RunRequest()), or behind a FormWorker by a
	/// TaskWorker.
	/// </summary>
	/// <remarks>IMPORTANT: dispose of a task when it is no longer used.</remarks>
	public class Task : IDisposable
	{
		/// <summary>
		/// Enables debug logging of the task scheduling.
		/// </summary>
		public static bool Debug = false;

		/// <summary>
		/// Enables debug logging of the locking done by tasks and schedulers.
		/// </summary>
		public static bool DebugLocking = false;

		/// <summary>
		/// Default lock timeout in milliseconds.
		/// </summary>
		public const int DefaultLockMillisecondsTimeout = 10000;

		/// <summary>
		/// Time in milliseconds after which a lock that is not obtained is reported as an error
		/// (the wait then goes on).
		/// </summary>
		public static int LockMillisecondsTimeout = DefaultLockMillisecondsTimeout;

		/// <summary>
		/// Name of the profiler that times the stopping of a task scheduler.
		/// </summary>
		public const string ProfilerName_Stop = "Task.Stop";

		/// <summary>
		/// Task profiling resolution in milliseconds.
		/// </summary>
		public static int Profiler_MinElapsedTimeMilliseconds = 100;

		private string _name;
		private string _description = "";
		private string _info = "";
		private int _progress = 0;
		private bool _progressEnabled = false;
		private bool _cancelEnabled = false;

		private Log _log = null;
		private Error _error = null;

		private bool _ready = false;
		private ManualResetEvent _readyEvent = new ManualResetEvent(false);

		// The scheduler that was last asked to run this task.
		private Scheduler _scheduler = null;

		private bool _disposed = false;

		/// <summary>
		/// Constructor.
		/// </summary>
		public Task()
		{
			_name = GetType().Name;
		}

		/// <summary>
		/// Dispose the task.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Implements IDisposable and frees resources if disposing is true. Derived classes
		/// override it to dispose their own resources and end with base.Dispose(disposing).
		/// </summary>
		/// <param name="disposing">True if called from Dispose(), false from a finalizer.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					try
					{
						_readyEvent.Close();
					}
					catch (Exception)
					{
						// Ignore exception.
					}
				}
				_disposed = true;
			}
		}


		#region Run

		/// <summary>
		/// Does the work of the task. Derived classes override it and end with base.Run(), which
		/// makes the task ready while keeping the Error they set.
		/// </summary>
		public virtual void Run()
		{
			Ready(null);
		}

		/// <summary>
		/// Makes the task ready: sets the error, if given, and signals ReadyEvent.
		/// </summary>
		/// <param name="error">The error of the task, or null to keep the current Error.</param>
		public void Ready(Error error)
		{
			if (error != null)
			{
				Error = error;
			}
			_ready = true;
			try
			{
				_readyEvent.Set();
			}
			catch (Exception)
			{
				// The event is gone once the task is disposed.
			}
		}

		/// <summary>
		/// True once the task has finished its run (Ready() has been called).
		/// </summary>
		public bool IsReady()
		{
			return _ready;
		}

		/// <summary>
		/// Signalled when the task is ready.
		/// </summary>
		public WaitHandle ReadyEvent
		{
			get { return _readyEvent; }
		}

		/// <summary>
		/// Waits until the task is ready.
		/// </summary>
		/// <param name="millisecondsTimeout">Maximum wait time; -1 waits for ever.</param>
		/// <returns>True if the task is ready, false on timeout.</returns>
		public bool WaitUntilReady(int millisecondsTimeout)
		{
			if (_ready)
			{
				return true;
			}
			return _readyEvent.WaitOne(millisecondsTimeout);
		}

		/// <summary>
		/// Requests the task to abort; called when the user cancels it (see FormWorker). A task
		/// accepts by default: its run is then given some time to end before it is stopped.
		/// Derived classes that can stop their work early override it, return false if
		/// base.Aborting() does, and then stop their work (e.g. by passing the request to their
		/// child tasks) and return true.
		/// </summary>
		/// <returns>True if the abort request is accepted.</returns>
		public virtual bool Aborting()
		{
			return true;
		}

		/// <summary>
		/// Records that the run of the task was aborted. A task that is not yet ready is made
		/// ready with an Aborted error, so whoever waits for it is released.
		/// </summary>
		public virtual void Aborted()
		{
			if (IsOK())
			{
				Error = new Error(Error.Codes.Aborted, String.Format("{0} aborted", Name));
			}
			if (!_ready)
			{
				Ready(null);
			}
		}

		/// <summary>
		/// Stops the run of the task on the scheduler thread that runs it. Derived classes that
		/// hold blocking resources override it to release them and then call base.StopRun().
		/// </summary>
		/// <exception cref="InvalidOperationException">The task is ready or was never run by a scheduler.</exception>
		public virtual void StopRun()
		{
			Scheduler scheduler = _scheduler;
			if (_ready || scheduler == null)
			{
				throw new InvalidOperationException(String.Format("{0}.StopRun: task is not running", this));
			}
			scheduler.StopRun(this);
		}

		/// <summary>
		/// Prepares the task for a new run by a scheduler.
		/// </summary>
		private void ScheduleRun(Scheduler scheduler)
		{
			_scheduler = scheduler;
			_ready = false;
			_readyEvent.Reset();
		}

		#endregion


		#region Properties

		/// <summary>
		/// Name of the task (a short title).
		/// </summary>
		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Description of what the task does.
		/// </summary>
		public virtual string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Informative message of what the task is currently doing.
		/// </summary>
		public virtual string Info
		{
			get { return _info; }
			set { _info = value; }
		}

		/// <summary>
		/// Progress of the task in percent (0 to 100).
		/// </summary>
		public virtual int Progress
		{
			get { return _progress; }
			set { _progress = value; }
		}

		/// <summary>
		/// True if Progress is maintained by the task.
		/// </summary>
		public bool ProgressEnabled
		{
			get { return _progressEnabled; }
			set { _progressEnabled = value; }
		}

		/// <summary>
		/// True if the task can be cancelled (see Aborting()).
		/// </summary>
		public bool CancelEnabled
		{
			get { return _cancelEnabled; }
			set { _cancelEnabled = value; }
		}

		/// <summary>
		/// Result of the task; null or an OK error means success.
		/// </summary>
		public Error Error
		{
			get { return _error; }
			set { _error = value; }
		}

		/// <summary>
		/// True if the task has an error.
		/// </summary>
		public bool HasError()
		{
			return Obnenex.Error.IsError(_error);
		}

		/// <summary>
		/// True if the task has no error.
		/// </summary>
		public bool IsOK()
		{
			return Obnenex.Error.IsOK(_error);
		}

		#endregion


		#region Log

		/// <summary>
		/// The log the task writes to; may be null.
		/// </summary>
		public Log Log
		{
			get { return _log; }
			set { _log = value; }
		}

		/// <summary>
		/// Writes a plain line to the log; by default without a time stamp.
		/// </summary>
		public void LogWriteLine(string line, bool noTimeStamp = true)
		{
			Obnenex.Log.WriteLine(_log, line, noTimeStamp);
		}

		public void LogError(string line, bool noTimeStamp = false)
		{
			Obnenex.Log.Error(_log, line, noTimeStamp);
		}

		public void LogWarning(string line, bool noTimeStamp = false)
		{
			Obnenex.Log.Warning(_log, line, noTimeStamp);
		}

		public void LogInfo(string line, bool noTimeStamp = false)
		{
			Obnenex.Log.Info(_log, line, noTimeStamp);
		}

		public void LogDebug(string line, bool noTimeStamp = false)
		{
			Obnenex.Log.Debug(_log, line, noTimeStamp);
		}

		/// <summary>
		/// True if anything was written to the log.
		/// </summary>
		public bool IsLogWrittenTo()
		{
			return _log != null && _log.IsWrittenTo();
		}

		/// <summary>
		/// True if an error was written to the log.
		/// </summary>
		public bool IsLogErrorOccurred()
		{
			return _log != null && _log.IsErrorOccurred();
		}

		/// <summary>
		/// True if a warning was written to the log.
		/// </summary>
		public bool IsLogWarningOccurred()
		{
			return _log != null && _log.IsWarningOccurred();
		}

		/// <summary>
		/// A sentence telling whether errors or warnings were written to the log; empty if none.
		/// </summary>
		public string GetLogErrorOccurredString()
		{
			return GetLogErrorOccurredString(_log);
		}

		/// <summary>
		/// The lines of the log as one text; empty if there is no log.
		/// </summary>
		public string GetLogWrittenString()
		{
			return _log != null ? _log.ToString() : "";
		}

		/// <summary>
		/// A sentence telling whether errors or warnings were written to the log; empty if none.
		/// </summary>
		internal static string GetLogErrorOccurredString(Log log)
		{
			if (log != null && log.IsErrorOccurred())
			{
				return log.IsWarningOccurred()
					? "Errors and warnings occurred, see the log."
					: "Errors occurred, see the log.";
			}
			if (log != null && log.IsWarningOccurred())
			{
				return "Warnings occurred, see the log.";
			}
			return "";
		}

		#endregion


		// ==============================================================
		//
		// Scheduler
		//
		// ==============================================================

		/// <summary>
		/// Runs tasks on a fixed number of worker threads. Tasks are run in the order of their
		/// run requests; a task is queued only once at a time.
		/// </summary>
		public class Scheduler : IDisposable
		{
			/// <summary>
			/// Default time to wait for a worker thread to stop before it is aborted.
			/// </summary>
			public const int DefaultThreadStopWaitMilliseconds = 2000;

			private static int _threadStopWaitMilliseconds = DefaultThreadStopWaitMilliseconds;

			/// <summary>
			/// Time in milliseconds that Stop() waits for a worker thread to end before it aborts
			/// it. A negative value selects the default.
			/// </summary>
			public static int ThreadStopWaitMilliseconds
			{
				get { return _threadStopWaitMilliseconds; }
				set { _threadStopWaitMilliseconds = value >= 0 ? value : DefaultThreadStopWaitMilliseconds; }
			}

			/// <summary>
			/// A worker thread and the task it is running, if any.
			/// </summary>
			private class WorkerThread
			{
				public Thread Thread;
				public Task Task;
			}

			private readonly object _lock = new object();
			private int _threadCount;
			private List<WorkerThread> _workers = null;
			private List<Task> _queue = new List<Task>();
			private bool _started = false;
			private volatile bool _stopRequest = false;
			private bool _disposed = false;

			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="threadCount">Number of worker threads (at least 1).</param>
			public Scheduler(int threadCount)
			{
				_threadCount = Math.Max(1, threadCount);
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
						try
						{
							Stop();
						}
						catch (Exception)
						{
							// Ignore exception.
						}
					}
					_disposed = true;
				}
			}

			~Scheduler()
			{
				if (!_disposed)
				{
					SystemLog.Error("Obnenex.Task.~Scheduler: not disposed!", false);
				}
			}

			/// <summary>
			/// Starts the worker threads.
			/// </summary>
			/// <returns>True if started, false if already started.</returns>
			public bool Start()
			{
				Lock("Start");
				try
				{
					if (_started)
					{
						SystemLog.Warning(String.Format("{0}.Start: already started", this), false);
						return false;
					}
					_stopRequest = false;
					_workers = new List<WorkerThread>();
					for (int i = 0; i < _threadCount; i++)
					{
						WorkerThread worker = new WorkerThread();
						worker.Thread = new Thread(ThreadProc);
						worker.Thread.IsBackground = true;
						worker.Thread.Name = String.Format("Task.Scheduler thread {0}", i);
						_workers.Add(worker);
					}
					foreach (WorkerThread worker in _workers)
					{
						worker.Thread.Start(worker);
					}
					_started = true;
				}
				finally
				{
					Release("Start");
				}
				if (Debug) SystemLog.Debug(String.Format("{0}.Start: started {1} threads", this, _threadCount), false);
				return true;
			}

			/// <summary>
			/// Stops the worker threads. A thread that does not end within
			/// ThreadStopWaitMilliseconds is aborted. Queued tasks are not run; they are made
			/// ready with an Aborted error.
			/// </summary>
			public void Stop()
			{
				List<WorkerThread> workers;
				List<Task> queued;
				Lock("Stop");
				try
				{
					if (!_started || _stopRequest)
					{
						return;
					}
					_stopRequest = true;
					workers = _workers;
					queued = new List<Task>(_queue);
					_queue.Clear();
					Monitor.PulseAll(_lock);
				}
				finally
				{
					Release("Stop");
				}

				// The time taken to stop the threads is profiled.
				string timerName = String.Format("Obnenex.Task.Scheduler( {0} ).Stop", GetHashCode());
				Profiler.Manager.StartTimer(ProfilerName_Stop, timerName, Profiler_MinElapsedTimeMilliseconds);

				foreach (WorkerThread worker in workers)
				{
					if (worker.Thread == Thread.CurrentThread)
					{
						continue;
					}
					try
					{
						if (!worker.Thread.Join(ThreadStopWaitMilliseconds))
						{
							SystemLog.Warning(String.Format("{0}.Stop: aborting thread running {1}", this, worker.Task), false);
							worker.Thread.Abort();
							worker.Thread.Join(ThreadStopWaitMilliseconds);
						}
					}
					catch (Exception)
					{
						// Ignore exception.
					}
				}
				Profiler.Manager.MarkTimer(ProfilerName_Stop, timerName, "threads stopped");

				foreach (Task task in queued)
				{
					try
					{
						if (!task.IsReady())
						{
							task.Ready(new Error(Error.Codes.Aborted, String.Format("{0} not run: scheduler stopped", task)));
						}
					}
					catch (Exception)
					{
						// Ignore exception.
					}
				}

				Lock("Stop");
				_workers = null;
				_started = false;
				Release("Stop");

				if (Debug) SystemLog.Debug(String.Format("{0}.Stop: stopped", this), false);
				Profiler.Manager.StopTimer(ProfilerName_Stop, timerName);
			}

			/// <summary>
			/// Requests the scheduler to run the task on one of its threads.
			/// </summary>
			/// <returns>
			/// True if the request was accepted, false if the scheduler is not started or the task
			/// is already queued or running.
			/// </returns>
			public bool RunRequest(Task task)
			{
				if (task == null)
				{
					return false;
				}
				Lock("RunRequest");
				try
				{
					if (!_started || _stopRequest)
					{
						SystemLog.Error(String.Format("{0}.RunRequest( {1} ): not started", this, task), false);
						return false;
					}
					if (IsQueued(task) || IsRunning(task))
					{
						if (Debug) SystemLog.Debug(String.Format("{0}.RunRequest( {1} ): already queued or running", this, task), false);
						return false;
					}
					task.ScheduleRun(this);
					_queue.Add(task);
					Monitor.Pulse(_lock);
				}
				finally
				{
					Release("RunRequest");
				}
				if (Debug) SystemLog.Debug(String.Format("{0}.RunRequest( {1} )", this, task), false);
				return true;
			}

			/// <summary>
			/// Removes the task from the queue, if it has not started running yet.
			/// </summary>
			public void CancelRunRequest(Task task)
			{
				bool removed = false;
				Lock("CancelRunRequest");
				try
				{
					removed = _queue.RemoveAll(delegate (Task t) { return t == task; }) > 0;
				}
				finally
				{
					Release("CancelRunRequest");
				}
				if (Debug) SystemLog.Debug(String.Format("{0}.CancelRunRequest( {1} ){2}", this, task, removed ? "" : ": not queued"), false);
			}

			/// <summary>
			/// Stops a running task by aborting the thread that runs it; the thread then carries on
			/// with the next task and the stopped task is made ready with an Aborted error. A task
			/// that is still queued is removed from the queue and made ready the same way.
			/// </summary>
			public void StopRun(Task task)
			{
				bool found = false;
				bool dequeued = false;
				Lock("StopRun");
				try
				{
					if (_workers != null)
					{
						foreach (WorkerThread worker in _workers)
						{
							if (worker.Task == task)
							{
								found = true;
								if (worker.Thread != Thread.CurrentThread)
								{
									worker.Thread.Abort();
								}
								break;
							}
						}
					}
					if (!found)
					{
						dequeued = _queue.RemoveAll(delegate (Task t) { return t == task; }) > 0;
					}
				}
				finally
				{
					Release("StopRun");
				}
				if (dequeued)
				{
					task.Ready(new Error(Error.Codes.Aborted, String.Format("{0} aborted", task)));
				}
				if (!found && !dequeued)
				{
					SystemLog.Warning(String.Format("{0}.StopRun( {1} ): task is not running", this, task), false);
				}
				else if (Debug)
				{
					SystemLog.Debug(String.Format("{0}.StopRun( {1} )", this, task), false);
				}
			}

			public override string ToString()
			{
				return String.Format("Task.Scheduler( {0} )", _threadCount);
			}

			private bool IsQueued(Task task)
			{
				return _queue.Exists(delegate (Task t) { return t == task; });
			}

			private bool IsRunning(Task task)
			{
				return _workers != null && _workers.Exists(delegate (WorkerThread w) { return w.Task == task; });
			}

			/// <summary>
			/// WorkerThread thread procedure: takes the next queued task and runs it, until stopped.
			/// </summary>
			private void ThreadProc(object parameter)
			{
				WorkerThread worker = (WorkerThread)parameter;
				while (true)
				{
					try
					{
						Task task = null;
						Lock("ThreadProc");
						try
						{
							while (!_stopRequest && _queue.Count == 0)
							{
								Monitor.Wait(_lock);
							}
							if (_stopRequest)
							{
								break;
							}
							task = _queue[0];
							_queue.RemoveAt(0);
							worker.Task = task;
						}
						finally
						{
							Release("ThreadProc");
						}
						RunTask(worker, task);
					}
					catch (ThreadAbortException)
					{
						// An abort meant for a task that had just ended; carry on unless stopping.
						if (!_stopRequest)
						{
							Thread.ResetAbort();
						}
					}
					catch (Exception exception)
					{
						SystemLog.Error(String.Format("{0}.ThreadProc: exception: {1}", this, exception.Message), false);
					}
				}
			}

			/// <summary>
			/// Runs the task in the worker thread.
			/// </summary>
			private void RunTask(WorkerThread worker, Task task)
			{
				Error error = null;
				if (Debug) SystemLog.Debug(String.Format("{0}: run {1}", this, task), false);
				try
				{
					task.Run();
				}
				catch (ThreadAbortException)
				{
					error = new Error(Error.Codes.Aborted, String.Format("{0} aborted", task));
					Thread.ResetAbort();
				}
				catch (Exception exception)
				{
					error = new Error(Error.Codes.Exception, String.Format("{0}: exception: {1}", task, exception.Message), exception);
					SystemLog.Error(String.Format("{0}: {1}", this, error.GetMessageEx()), false);
				}
				finally
				{
					Lock("RunTask");
					worker.Task = null;
					Release("RunTask");
				}
				if (error != null)
				{
					if (Debug) SystemLog.Debug(String.Format("{0}: {1}", this, error.GetMessageEx()), false);
					try
					{
						if (!task.IsReady())
						{
							task.Ready(error);
						}
					}
					catch (Exception)
					{
						// Ignore exception.
					}
				}
			}

			/// <summary>
			/// Locks the scheduler; logs an error if the lock is not obtained within the lock
			/// timeout and then keeps waiting for it.
			/// </summary>
			private void Lock(string caller)
			{
				if (DebugLocking) SystemLog.Debug(String.Format("{0}.Lock( {1} )", this, caller), false);
				if (!Monitor.TryEnter(_lock, LockMillisecondsTimeout))
				{
					SystemLog.Error(String.Format("{0}.Lock( {1} ): Timeout waiting for lock.", this, caller), false);
					Monitor.Enter(_lock);
				}
			}

			private void Release(string caller)
			{
				if (DebugLocking) SystemLog.Debug(String.Format("{0}.Release( {1} )", this, caller), false);
				Monitor.Exit(_lock);
			}
		}
	}
}
