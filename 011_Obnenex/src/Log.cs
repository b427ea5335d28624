using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Obnenex
{
	/// <summary>
	/// A log of text lines kept in memory. Lines can be filtered by level, are optionally
	/// prefixed with a time stamp, and can be shown in any number of log views, saved to a
	/// file or embedded in an XML node. The log remembers whether anything, an error or a
	/// warning was written to it. It is thread safe; the views are only updated by
	/// UpdateViews(), which must be called in the thread that owns the views.
	/// SystemLog.Adapter derives from it to forward all calls to the system log.
	/// </summary>
	public class Log : IDisposable
	{
		/// <summary>
		/// Log levels, from the least to the most verbose.
		/// </summary>
		public enum Levels
		{
			Error,
			Warning,
			Info,
			Debug
		}

		/// <summary>
		/// Default value of MaxLineCount.
		/// </summary>
		public const int DefaultMaxLineCount = 10000;

		/// <summary>
		/// Default value of DeleteLineCount.
		/// </summary>
		public const int DefaultDeleteLineCount = 1000;

		/// <summary>
		/// Default value of Level.
		/// </summary>
		public const Levels DefaultLevel = Levels.Info;

		/// <summary>
		/// Format of the time stamp that prefixes a line.
		/// </summary>
		public const string TimeStampFormat = "yyyy-MM-dd HH:mm:ss.fff";

		/// <summary>
		/// Tag of the node written by EncodeXml().
		/// </summary>
		public const string Tag = "Log";

		/// <summary>
		/// Tag of each line node written by EncodeXml().
		/// </summary>
		public const string TagLine = "Line";

		/// <summary>
		/// Per view bookkeeping: the sequence number of the next line the view has not yet
		/// received, and whether the view must be cleared and refilled.
		/// </summary>
		private class ViewState
		{
			public LogView View;
			public long NextSequence;
			public bool Clear;
		}

		private readonly object _lock = new object();
		private List<string> _lines = new List<string>();
		// Sequence number of _lines[0]; each line written gets the next number.
		private long _firstSequence = 0;
		private List<ViewState> _views = new List<ViewState>();

		private int _maxLineCount = DefaultMaxLineCount;
		private int _deleteLineCount = DefaultDeleteLineCount;
		private Levels _level = DefaultLevel;

		private bool _writtenTo = false;
		private bool _errorOccurred = false;
		private bool _warningOccurred = false;

		private bool _disposed = false;

		/// <summary>
		/// Constructor.
		/// </summary>
		public Log()
		{
		}

		/// <summary>
		/// Dispose the object: detaches all views and drops the lines.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Implementation of Dispose(), called by Dispose().
		/// </summary>
		/// <param name="disposing">True when disposed by Dispose().</param>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					lock (_lock)
					{
						_views.Clear();
						_lines.Clear();
					}
				}
				_disposed = true;
			}
		}


		// ======================================================
		//
		// settings
		//
		// ======================================================

		/// <summary>
		/// Gets or sets the maximum number of lines kept in the log. When it is exceeded the
		/// oldest lines are deleted, DeleteLineCount at a time. Zero or less keeps all lines.
		/// </summary>
		public virtual int MaxLineCount
		{
			set
			{
				lock (_lock)
				{
					_maxLineCount = value;
					TrimLines();
				}
			}
			get
			{
				return _maxLineCount;
			}
		}

		/// <summary>
		/// Gets or sets the number of lines deleted when MaxLineCount is exceeded.
		/// </summary>
		public virtual int DeleteLineCount
		{
			set
			{
				_deleteLineCount = value;
			}
			get
			{
				return _deleteLineCount;
			}
		}

		/// <summary>
		/// Gets or sets the level of the entries written by Debug(), Info(), Warning() and Error().
		/// An entry is written when its level is at most this level.
		/// </summary>
		public virtual Levels Level
		{
			set
			{
				_level = value;
			}
			get
			{
				return _level;
			}
		}


		// ======================================================
		//
		// state
		//
		// ======================================================

		/// <summary>
		/// True if any line was written to the log.
		/// </summary>
		internal bool IsWrittenTo()
		{
			return _writtenTo;
		}

		/// <summary>
		/// True if an error entry was written to the log.
		/// </summary>
		internal bool IsErrorOccurred()
		{
			return _errorOccurred;
		}

		/// <summary>
		/// True if a warning entry was written to the log.
		/// </summary>
		internal bool IsWarningOccurred()
		{
			return _warningOccurred;
		}

		/// <summary>
		/// Returns a copy of the lines currently kept in the log.
		/// </summary>
		internal List<string> GetLines()
		{
			lock (_lock)
			{
				return new List<string>(_lines);
			}
		}

		/// <summary>
		/// Returns the lines currently kept in the log as one text, one line each.
		/// </summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			foreach (string line in GetLines())
			{
				text.AppendLine(line);
			}
			return text.ToString();
		}


		// ======================================================
		//
		// log
		//
		// ======================================================

		/// <summary>
		/// Writes a debug entry, if Level is Debug.
		/// </summary>
		public virtual void Debug(string line, bool noTimeStamp = false)
		{
			WriteEntry(Levels.Debug, "DEBUG  : " + line, noTimeStamp);
		}

		/// <summary>
		/// Writes an info entry, if Level is at least Info.
		/// </summary>
		public virtual void Info(string line, bool noTimeStamp = false)
		{
			WriteEntry(Levels.Info, "INFO   : " + line, noTimeStamp);
		}

		/// <summary>
		/// Writes a warning entry, if Level is at least Warning, and records that a warning occurred.
		/// </summary>
		public virtual void Warning(string line, bool noTimeStamp = false)
		{
			_warningOccurred = true;
			WriteEntry(Levels.Warning, "WARNING: " + line, noTimeStamp);
		}

		/// <summary>
		/// Writes an error entry and records that an error occurred.
		/// </summary>
		public virtual void Error(string line, bool noTimeStamp = false)
		{
			_errorOccurred = true;
			WriteEntry(Levels.Error, "ERROR  : " + line, noTimeStamp);
		}

		/// <summary>
		/// Writes a line with a time stamp. No level filtering is done.
		/// </summary>
		public virtual void WriteLine(string line)
		{
			WriteLine(line, false);
		}

		/// <summary>
		/// Writes a line. No level filtering is done.
		/// </summary>
		/// <param name="line">Line to write.</param>
		/// <param name="noTimeStamp">If true the line is written without a time stamp.</param>
		public virtual void WriteLine(string line, bool noTimeStamp)
		{
			if (line == null)
			{
				line = "";
			}
			if (!noTimeStamp)
			{
				line = DateTime.Now.ToString(TimeStampFormat) + " " + line;
			}
			AddLine(line);
		}

		/// <summary>
		/// Writes a line that comes from another application. The line is written as is,
		/// prefixed with the application name, since it carries the time stamp of its sender.
		/// </summary>
		public virtual void WriteLine(string application, string line)
		{
			WriteLine(String.IsNullOrEmpty(application) ? line : String.Format("{0}: {1}", application, line), true);
		}

		/// <summary>
		/// Writes an XML document, one line at a time, without time stamps.
		/// </summary>
		/// <param name="xml">XML document to write.</param>
		/// <param name="includeXmlDeclaration">If true, the XML declaration is written first.</param>
		public virtual void WriteXml(MyXml xml, bool includeXmlDeclaration = true)
		{
			if (xml == null)
			{
				return;
			}
			foreach (string line in StringList.StringToList(xml.WriteText(includeXmlDeclaration)))
			{
				WriteLine(line, true);
			}
		}

		/// <summary>
		/// Embeds the lines of the log in a "Log" node, one "Line" node a line, added to the
		/// given parent node.
		/// </summary>
		/// <param name="parent">Node to add the log node to.</param>
		public void EncodeXml(MyXmlNode parent)
		{
			if (parent == null)
			{
				return;
			}
			MyXmlNode logNode = new MyXmlNode(Tag);
			foreach (string line in GetLines())
			{
				logNode.AddChild(new MyXmlNode(TagLine, line));
			}
			parent.AddChild(logNode);
		}

		/// <summary>
		/// Writes an entry if the log level allows it.
		/// </summary>
		private void WriteEntry(Levels level, string line, bool noTimeStamp)
		{
			if (level <= Level)
			{
				WriteLine(line, noTimeStamp);
			}
		}

		/// <summary>
		/// Adds a finished line to the log.
		/// </summary>
		private void AddLine(string line)
		{
			lock (_lock)
			{
				_lines.Add(line);
				_writtenTo = true;
				TrimLines();
			}
		}

		/// <summary>
		/// Deletes the oldest lines when there are more than MaxLineCount. The views are refilled
		/// at their next update, so that they follow the deletion. Called with the lock held.
		/// </summary>
		private void TrimLines()
		{
			if (_maxLineCount > 0 && _lines.Count > _maxLineCount)
			{
				int count = Math.Max(_deleteLineCount, _lines.Count - _maxLineCount);
				count = Math.Min(count, _lines.Count);
				_lines.RemoveRange(0, count);
				_firstSequence += count;
				foreach (ViewState state in _views)
				{
					state.Clear = true;
				}
			}
		}


		// ======================================================
		//
		// file
		//
		// ======================================================

		/// <summary>
		/// Saves the lines of the log to a file.
		/// </summary>
		/// <param name="filename">File name.</param>
		/// <param name="append">True to append to the file, false to overwrite it.</param>
		/// <returns>True if the file was written.</returns>
		public virtual bool Save(string filename, bool append = false)
		{
			try
			{
				using (StreamWriter writer = new StreamWriter(filename, append, Encoding.UTF8))
				{
					foreach (string line in GetLines())
					{
						writer.WriteLine(line);
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}


		// ======================================================
		//
		// views
		//
		// ======================================================

		/// <summary>
		/// Clears the log and, at their next update, its views. The error and warning records
		/// are kept.
		/// </summary>
		public virtual void Clear()
		{
			lock (_lock)
			{
				_firstSequence += _lines.Count;
				_lines.Clear();
				foreach (ViewState state in _views)
				{
					state.Clear = true;
				}
			}
		}

		/// <summary>
		/// Attaches a view. At the next update it is filled with all lines of the log.
		/// </summary>
		public virtual void AddView(LogView view)
		{
			if (view == null)
			{
				return;
			}
			lock (_lock)
			{
				if (_views.Find(delegate (ViewState s) { return s.View == view; }) == null)
				{
					ViewState state = new ViewState();
					state.View = view;
					state.NextSequence = _firstSequence;
					state.Clear = true;
					_views.Add(state);
				}
			}
		}

		/// <summary>
		/// Detaches a view.
		/// </summary>
		public virtual void RemoveView(LogView view)
		{
			lock (_lock)
			{
				_views.RemoveAll(delegate (ViewState s) { return s.View == view; });
			}
		}

		/// <summary>
		/// Passes the lines written since the last update to every view. Must be called in the
		/// thread that owns the views (the UI thread for controls).
		/// </summary>
		public virtual void UpdateViews()
		{
			List<KeyValuePair<LogView, LogViewUpdate>> updates = new List<KeyValuePair<LogView, LogViewUpdate>>();
			lock (_lock)
			{
				long nextSequence = _firstSequence + _lines.Count;
				foreach (ViewState state in _views)
				{
					LogViewUpdate update = null;
					if (state.Clear)
					{
						update = new LogViewUpdate(true, new List<string>(_lines));
					}
					else if (state.NextSequence < nextSequence)
					{
						int index = (int)Math.Max(0, state.NextSequence - _firstSequence);
						update = new LogViewUpdate(false, _lines.GetRange(index, _lines.Count - index));
					}
					state.Clear = false;
					state.NextSequence = nextSequence;
					if (update != null)
					{
						updates.Add(new KeyValuePair<LogView, LogViewUpdate>(state.View, update));
					}
				}
			}
			// The views are updated outside the lock, so a view may write to the log.
			foreach (KeyValuePair<LogView, LogViewUpdate> update in updates)
			{
				update.Key.Update(update.Value);
			}
		}


		// ======================================================
		//
		// static helpers, that do nothing for a null log
		//
		// ======================================================

		/// <summary>
		/// Writes a debug entry to the log, if not null.
		/// </summary>
		public static void Debug(Log log, string line, bool noTimeStamp = false)
		{
			if (log != null)
			{
				log.Debug(line, noTimeStamp);
			}
		}

		/// <summary>
		/// Writes an info entry to the log, if not null.
		/// </summary>
		public static void Info(Log log, string line, bool noTimeStamp = false)
		{
			if (log != null)
			{
				log.Info(line, noTimeStamp);
			}
		}

		/// <summary>
		/// Writes a warning entry to the log, if not null.
		/// </summary>
		public static void Warning(Log log, string line, bool noTimeStamp = false)
		{
			if (log != null)
			{
				log._warningOccurred = true;
				log.Warning(line, noTimeStamp);
			}
		}

		/// <summary>
		/// Writes an error entry to the log, if not null.
		/// </summary>
		public static void Error(Log log, string line, bool noTimeStamp = false)
		{
			if (log != null)
			{
				log._errorOccurred = true;
				log.Error(line, noTimeStamp);
			}
		}

		/// <summary>
		/// Writes a plain line to the log, if not null. Without a line an empty line is written.
		/// Plain lines default to no time stamp.
		/// </summary>
		public static void WriteLine(Log log, string line = "", bool noTimeStamp = true)
		{
			if (log != null)
			{
				log.WriteLine(line, noTimeStamp);
			}
		}

		/// <summary>
		/// Appends the lines of the source log to the target log, as they are, and carries over
		/// the error and warning records. Does nothing if either is null.
		/// </summary>
		public static void Append(Log target, Log source)
		{
			if (target == null || source == null || target == source)
			{
				return;
			}
			foreach (string line in source.GetLines())
			{
				target.WriteLine(line, true);
			}
			if (source._errorOccurred)
			{
				target._errorOccurred = true;
			}
			if (source._warningOccurred)
			{
				target._warningOccurred = true;
			}
		}
	}
}
