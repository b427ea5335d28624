using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace Scripting
{
	/// <summary>
	/// Console implementation for the scripting engines
	///
	/// Has a list of Console.Views to which it distributes text. On Clear it
	/// clears the list of lines and informs all views to do the same. It
	/// maintains only a given number of lines; excess lines are deleted
	/// from the front of the list.
	/// </summary>
	public class Console : IDisposable
	{
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing && _mutex != null)
				{
					try
					{
						_mutex.Dispose();
					}
					catch (Exception)	{} // ignore; nothing we can do about it...
					_mutex = null;
				}

				_disposed = true;
			}
		}

		~Console()
		{
			if (!_disposed)
			{
				// The finalizer only logs. The mutex is released only through Dispose.
				Obnenex.SystemLog.Error("Scripting.~Console: not disposed!");
			}
		}

		//------------------------------
		// Static Public Singleton Methods
		//------------------------------

		/// <summary>
		/// The maximum nr of lines that a print console may contain. When more lines need
		/// to be added, a block of Console.DeleteLineCount lines will be deleted from the
		/// list (from the front).
		/// </summary>
		static public int MaxLineCount { get { return Console.TheOne._MaxLineCount; } set { Console.TheOne._MaxLineCount = value; } }

		/// <summary>
		/// See Console.MaxLineCount.
		/// This inner property is used inside the instance, rather than calling Console.TheOne._MaxLineCount,
		/// because we want to avoid a chain of calls which could be interpreted as recursive.
		/// </summary>
		private int _MaxLineCount { get { return _maxLineCount; } set { _maxLineCount = Math.Max(value, 1); } }

		/// <summary>
		/// When the list exceeds Console.MaxLineCount, a block a lines with this size
		/// is deleted (from the front of the list).
		/// </summary>
		static public int DeleteLineCount { get { return Console.TheOne._DeleteLineCount; } set { Console.TheOne._DeleteLineCount = value; } }

		/// <summary>
		/// See Console.DeleteLineCount.
		/// This inner property is used inside the instance, rather than calling Console.TheOne._DeleteLineCount,
		/// because we want to avoid a chain of calls which could be interpreted as recursive.
		/// </summary>
		private int _DeleteLineCount { get { return _deleteLineCount; } set { _deleteLineCount = Math.Min(Math.Max(value, 1), _maxLineCount); } }

		static public void WriteLine(string line)
		{
			TheOne._WriteLine(line);
		}

		/// <summary>
		/// This inner method is used inside the instance, rather
		/// than calling Console.TheOne.WriteLine(), because we want
		/// to avoid a chain of calls which could be interpreted as
		/// recursive.
		/// </summary>
		private void _WriteLine(string line)
		{
			_mutex.WaitOne();

			// When full, a block is removed before adding. With the defaults, 1000 lines become
			// 900, then 901 after the add. Min keeps the range valid if fewer lines remain than
			// the block size.
			if (_lines.Count >= _maxLineCount)
				_lines.RemoveRange(0, Math.Min(_deleteLineCount, _lines.Count));

			_lines.Add(line);

			// This counts every line written, even lines already trimmed. _UpdateViews caps the
			// count against the list.
			++_newLinesCount;

			_mutex.ReleaseMutex();
		}

		static public void Write(string content)
		{
			int currentPosition = 0;
			string currentLine  = "";

			foreach (char c in content)
				if      (c == '\n')
				{
					WriteLine(currentLine);
					currentLine     = "";
					currentPosition = 0;
				}
				else if (c == '\r')
				{
					// A carriage return drops the pending text instead of overwriting it in place.
					currentLine     = "";
					currentPosition = 0;
				}
				else if (c == '\t')
				{
					// Pads to the next multiple of 4. At position 6, 4 - 2 = 2 spaces are added,
					// reaching 8.
					int count = 4 - (currentPosition % 4);
					while (count-- > 0)
					{
						currentLine += " ";
						currentPosition++;
					}
				}
				else if (c == 8)   // <backspace>
				{
					// A backspace at the line start is ignored. Otherwise it removes one
					// character, so the position stays equal to the line length.
					if (currentPosition > 0)
					{
						currentPosition--;
						currentLine     = currentLine.Substring(0, currentLine.Length - 1);
					}
				}
				else
				{
					currentLine += c.ToString();
					currentPosition++;
				}

			// Trailing text without a newline becomes its own line. Write("ab") then Write("cd")
			// gives two lines, and empty content writes nothing.
			if (currentLine.Length > 0)
				WriteLine(currentLine);
		}

		static public void Clear()
		{
			TheOne._Clear();
		}

		/// <summary>
		/// This inner method is used inside the instrannce, rather
		/// than calling Console.TheOne.Clear(), because we want
		/// to avoid a chain of calls which could be interpreted as
		/// recursive.
		/// </summary>
		private void _Clear()
		{
			_mutex.WaitOne();
			_lines.Clear();
			_newLinesCount = 0;
			_cleared       = true;
			_mutex.ReleaseMutex();
		}

		static public bool Save(string filename)
		{
			return TheOne._Save(filename);
		}

		/// <summary>
		/// This inner method is used inside the instrannce, rather
		/// than calling Console.TheOne.Save(), because we want
		/// to avoid a chain of calls which could be interpreted as
		/// recursive.
		/// </summary>
		private bool _Save(string filename)
		{
			var success = true;

			// The mutex is held for the whole file write, so lines cannot change mid-save.
			_mutex.WaitOne();

			try
			{
				using (var writer = new StreamWriter(filename))
				{
					// Writing stops at the first failed line. A failure to open the file also
					// returns false.
					for (int i = 0; success && i < _lines.Count; ++i)
					{
						try
						{
							writer.WriteLine(_lines[i]);
						}
						catch (Exception)
						{
							success = false;
						}
					}
				}
			}
			catch (Exception)
			{
				success = false;
			}

			_mutex.ReleaseMutex();

			return success;
		}

		static public void AddView(View view)
		{
			TheOne._AddView(view);
		}

		/// <summary>
		/// This inner method is used inside the instrannce, rather
		/// than calling Console.TheOne.AddView(), because we want
		/// to avoid a chain of calls which could be interpreted as
		/// recursive.
		/// </summary>
		private void _AddView(View view)
		{
			_mutex.WaitOne();
			_views.Add(view);
			_mutex.ReleaseMutex();
		}

		static public void RemoveView(View view)
		{
			TheOne._RemoveView(view);
		}

		/// <summary>
		/// This inner method is used inside the instrannce, rather
		/// than calling Console.TheOne.RemoveView(), because we want
		/// to avoid a chain of calls which could be interpreted as
		/// recursive.
		/// </summary>
		private void _RemoveView(View view)
		{
			_mutex.WaitOne();

			var index = _views.IndexOf(view);
			// A view that is not registered is ignored.
			if (index >= 0 &&
			    index < _views.Count)
				_views.RemoveAt(index);

			_mutex.ReleaseMutex();
		}

		static public void UpdateViews()
		{
			TheOne._UpdateViews();
		}

		/// <summary>
		/// This inner method is used inside the instrannce, rather
		/// than calling Console.TheOne.UpdateViews(), because we want
		/// to avoid a chain of calls which could be interpreted as
		/// recursive.
		/// </summary>
		private void _UpdateViews()
		{
			// Copy just the lines that need to go to each view:
			//
			var newLines = new List<string>();

			_mutex.WaitOne();

			// Reading and resetting the flag under the mutex means each Clear reaches the views
			// only once. The views then get cleared=true along with the lines written since the
			// clear.
			var cleared = _cleared;
			_cleared    = false;

			var count       = _lines.Count;
			// Trimming from the front can remove lines that were counted as new, so the count is
			// capped at what is left. With the defaults, if 1500 lines arrive between updates, at
			// most the last 1000 are sent.
			var newLineSize = Math.Min(_newLinesCount, count);
			_newLinesCount  = 0;

			for (var i = count - newLineSize; i < count; ++i)
				newLines.Add(_lines[i]);

			var views = new List<View>(_views);

			// Views are notified after the mutex is released, so Update runs without holding the
			// lock.
			_mutex.ReleaseMutex();

			// Notify each view:
			//
			if (cleared ||
			    newLines.Count > 0)
				foreach (var view in views)
					view.Update(cleared, newLines);
		}

		//------------------------------
		// Private Members
		//------------------------------

		private static Console TheOne = new Console();

		private int _maxLineCount    = DefaultMaxLineCount;
		private int _deleteLineCount = DefaultDeleteLineCount;
		private Mutex _mutex = new Mutex();
		private bool _cleared = false;
		private List<string> _lines = new List<string>();
		private int _newLinesCount = 0;
		private List<View> _views = new List<View>();

		private bool _disposed = false;

		public const int DefaultMaxLineCount    = 1000;
		public const int DefaultDeleteLineCount =  100;

		public class View
		{
			public virtual void Update(bool cleared, List<string> newLines)
			{
			}
		}
	}
}
