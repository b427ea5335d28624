using System;

namespace Obnenex
{
	/// <summary>
	/// Work that can be executed with or without a FormWorker dialog showing its progress and
	/// offering to cancel it. Derived classes implement Run() and may override Aborting() to stop
	/// their work when the user cancels. TaskWorker executes a Task this way.
	/// </summary>
	public abstract class Worker
	{
		private string _name = "";
		private string _description = "";
		private string _info = "";
		private int _progress = 0;
		private bool _progressEnabled = false;
		private bool _cancelEnabled = true;
		private Log _log = null;
		private Error _error = null;

		#region Properties

		/// <summary>
		/// Name of the work, shown as title of the FormWorker.
		/// </summary>
		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Description of the work.
		/// </summary>
		public virtual string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Informative message of what is currently being done.
		/// </summary>
		public virtual string Info
		{
			get { return _info; }
			set { _info = value; }
		}

		/// <summary>
		/// Progress in percent (0 to 100).
		/// </summary>
		public virtual int Progress
		{
			get { return _progress; }
			set { _progress = value; }
		}

		/// <summary>
		/// True if Progress is maintained.
		/// </summary>
		public virtual bool ProgressEnabled
		{
			get { return _progressEnabled; }
			set { _progressEnabled = value; }
		}

		/// <summary>
		/// True if the work can be cancelled.
		/// </summary>
		public virtual bool CancelEnabled
		{
			get { return _cancelEnabled; }
			set { _cancelEnabled = value; }
		}

		/// <summary>
		/// Requests the work to abort; called when the user cancels.
		/// </summary>
		/// <returns>True if the request is accepted.</returns>
		public virtual bool Aborting()
		{
			return true;
		}

		/// <summary>
		/// Records that the work was aborted; called after a cancelled run has ended.
		/// </summary>
		public virtual void Aborted()
		{
			if (Error.IsOK(_error))
			{
				_error = new Error(Error.Codes.Aborted, String.Format("{0} aborted", Name));
			}
		}

		#endregion

		#region Log

		/// <summary>
		/// The log written by the work; may be null.
		/// </summary>
		public virtual Log Log
		{
			get { return _log; }
			set { _log = value; }
		}

		public virtual void LogWriteLine(string line, bool noTimeStamp = true)
		{
			Obnenex.Log.WriteLine(Log, line, noTimeStamp);
		}

		public virtual void LogError(string line, bool noTimeStamp = false)
		{
			Obnenex.Log.Error(Log, line, noTimeStamp);
		}

		public virtual void LogWarning(string line, bool noTimeStamp = false)
		{
			Obnenex.Log.Warning(Log, line, noTimeStamp);
		}

		public virtual void LogInfo(string line, bool noTimeStamp = false)
		{
			Obnenex.Log.Info(Log, line, noTimeStamp);
		}

		public virtual void LogDebug(string line, bool noTimeStamp = false)
		{
			Obnenex.Log.Debug(Log, line, noTimeStamp);
		}

		public virtual bool IsLogWrittenTo()
		{
			Log log = Log;
			return log != null && log.IsWrittenTo();
		}

		public virtual bool IsLogErrorOccurred()
		{
			Log log = Log;
			return log != null && log.IsErrorOccurred();
		}

		public virtual bool IsLogWarningOccurred()
		{
			Log log = Log;
			return log != null && log.IsWarningOccurred();
		}

		/// <summary>
		/// A sentence telling whether errors or warnings were written to the log; empty if none.
		/// </summary>
		public virtual string GetLogErrorOccurredString()
		{
			return Task.GetLogErrorOccurredString(Log);
		}

		/// <summary>
		/// The lines of the log as one text.
		/// </summary>
		public virtual string GetLogWrittenString()
		{
			Log log = Log;
			return log != null ? log.ToString() : "";
		}

		#endregion

		#region Error

		/// <summary>
		/// Result of the work; null or an OK error means success.
		/// </summary>
		public virtual Error Error
		{
			get { return _error; }
			set { _error = value; }
		}

		#endregion

		#region Run

		/// <summary>
		/// Does the work. Called in the calling thread by Execute(false), in a thread of its own by
		/// a FormWorker.
		/// </summary>
		public abstract void Run();

		/// <summary>
		/// Runs the work, showing its progress in a FormWorker dialog if showForm is true.
		/// </summary>
		/// <param name="showForm">True to run it behind a FormWorker dialog.</param>
		/// <returns>The resulting Error (null or OK on success).</returns>
		public Error Execute(bool showForm = true)
		{
			Log ownLog = null;
			if (Log == null)
			{
				ownLog = new Log();
			}
			Log log;
			Error error = Execute(out log, showForm, ownLog);
			if (ownLog != null)
			{
				Log = null;
				ownLog.Dispose();
			}
			return error;
		}

		/// <summary>
		/// Runs the work, showing its progress in a FormWorker dialog if showForm is true, and
		/// returns the log it wrote. A new log is attached first if the worker has none.
		/// </summary>
		/// <param name="log">The log of the worker.</param>
		/// <param name="showForm">True to run it behind a FormWorker dialog.</param>
		/// <returns>The resulting Error (null or OK on success).</returns>
		public Error Execute(out Log log, bool showForm = true)
		{
			return Execute(out log, showForm, Log == null ? new Log() : null);
		}

		private Error Execute(out Log log, bool showForm, Log newLog)
		{
			if (newLog != null)
			{
				Log = newLog;
			}
			log = Log;
			if (showForm)
			{
				using (FormWorker form = new FormWorker(this))
				{
					form.ShowDialog();
				}
			}
			else
			{
				try
				{
					Run();
				}
				catch (Exception exception)
				{
					SetException(exception);
				}
			}
			return Error;
		}

		/// <summary>
		/// Records an exception that escaped Run(), unless an error was already set.
		/// </summary>
		internal void SetException(Exception exception)
		{
			string line = String.Format("{0}: exception: {1}", Name, exception.Message);
			SystemLog.Error(line, false);
			Obnenex.Log.Error(Log, line);
			if (Obnenex.Error.IsOK(Error))
			{
				Error = new Error(Obnenex.Error.Codes.Exception, line, exception);
			}
		}

		#endregion

		public override string ToString()
		{
			return String.IsNullOrEmpty(Name) ? GetType().Name : Name;
		}
	}
}
