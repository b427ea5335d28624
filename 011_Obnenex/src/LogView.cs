using System.Collections.Generic;

namespace Obnenex
{
	/// <summary>
	/// What changed in a log since a view's last update: whether the view must first be
	/// cleared, and the lines to add.
	/// </summary>
	public class LogViewUpdate
	{
		private bool _clear;
		private List<string> _newLines;

		public LogViewUpdate(bool clear, List<string> newLines)
		{
			_clear = clear;
			_newLines = newLines != null ? newLines : new List<string>();
		}

		/// <summary>
		/// True if the view must remove all its lines before adding the new ones.
		/// </summary>
		public bool Clear
		{
			get { return _clear; }
		}

		/// <summary>
		/// The lines to add, oldest first.
		/// </summary>
		public IEnumerable<string> NewLines
		{
			get { return _newLines; }
		}
	}

	/// <summary>
	/// A view that shows the lines of a log. Attach it with Log.AddView(); the log calls Update()
	/// from Log.UpdateViews().
	/// </summary>
	public abstract class LogView
	{
		/// <summary>
		/// Shows the changes of the log.
		/// </summary>
		public abstract void Update(LogViewUpdate logViewUpdate);
	}
}
