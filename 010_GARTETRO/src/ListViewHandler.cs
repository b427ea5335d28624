/*
 * Keeps a WinForms ListView's column widths in proportion to the control's width, and saves or
 * restores them in a settings store under keys built from the list view's Name. The Resize handler
 * calls ResizeColumns, which scales every column by the ratio of the new width to
 * _lastListViewWidth, the baseline shared with AutoSizeColumns. Events are attached only once
 * EventHandlingEnabled is set true. Each programmatic width change is wrapped in
 * BeginUpdate/EndUpdate, which turn handling off and then on again, even if it was off before.
 */
using Obnenex;
using System;
using System.Windows.Forms;


namespace GARTETRO
{
//---------------------------------------------------------
// class ListViewHandler 
//---------------------------------------------------------
	public class ListViewHandler
	{
		private const	int					MinListViewWidth = 64;
		private const	int					ListViewWidthPadding = 32;
		private const	int					MinColumnWidth = 4;
		private const	string				fmtColumnCount = "ColumnCount";
		private const	string				fmtColumn = "Column{0}";
		private const	string				fmtWidth = "Width";
		
		private ListView				_listView = null;
		private	int						_lastListViewWidth = 0;
		private	bool					_eventHandlingEnabled = false;
		private EventHandler			_resizeEventHandler = null;
    private	ColumnWidthChangedEventHandler	
										_columnWidthChangedEventHandler = null;
    
	
	
	// Construction
		public ListViewHandler(ListView listView)
		{
			// Store and adjust
			_listView = listView;
			// The starting width is the baseline for the first proportional resize. No events are
			// attached until EventHandlingEnabled is set.
			_lastListViewWidth = _listView.Width;
			
			// Create events
			_resizeEventHandler = new EventHandler(ListView_Resized);
			_columnWidthChangedEventHandler = new ColumnWidthChangedEventHandler(ListView_ColumnWidthChanged);
		}
		
		
		
	// Properties
		public bool EventHandlingEnabled
		{
			get
			{
				return _eventHandlingEnabled;
			}
			set
			{
				// Subscribing or unsubscribing only when the value changes keeps the handlers from
				// being attached twice.
				if (!_eventHandlingEnabled && value)
				{
					// Turned on events
					_listView.Resize += _resizeEventHandler;
					_listView.ColumnWidthChanged += _columnWidthChangedEventHandler;
				}
				else if (_eventHandlingEnabled && !value)
				{
					// Turned off events
					_listView.Resize -= _resizeEventHandler;
					_listView.ColumnWidthChanged -= _columnWidthChangedEventHandler;
				}
				
				_eventHandlingEnabled = value;
			}
		}
		
		
		
	// Event handling
		private void ListView_Resized(object sender, EventArgs e)
		{
			if (EventHandlingEnabled)
			{
				ResizeColumns();
			}
		}
		
		
		
		private void ListView_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
		}
		
		
		
	// Load and Save
		public void ReadFromSettings(PersistentSettings settings)
		{
			BeginUpdate();
			
			// The count is read with 0 as the fallback argument, so with no stored count the loop
			// restores nothing.
			int nColumns = settings.GetInt(string.Format("{0}/{1}", _listView.Name, fmtColumnCount), 0);
			
			// The loop stops at the smaller of the stored count and the real column count, so
			// extra saved entries or extra columns are left alone.
			for (int i = 0; i < nColumns && i < _listView.Columns.Count; ++i)
			{
				int width = settings.GetInt(string.Format("{0}/{1}/{2}", _listView.Name, string.Format(fmtColumn, i), fmtWidth), 0);
				_listView.Columns[i].Width = width;
			}
			
			EndUpdate();
		}
		
		
		
		public void WriteToSettings(PersistentSettings settings)
		{
			for (int i = 0; i < _listView.Columns.Count; ++i)
			{
				int width = _listView.Columns[i].Width;
				// For a list view named "lv", the key is "lv/Column0/Width".
				settings.WriteInt(string.Format("{0}/{1}/{2}", _listView.Name, string.Format(fmtColumn, i), fmtWidth), width);
			}
			
			settings.WriteInt(string.Format("{0}/{1}", _listView.Name, fmtColumnCount), _listView.Columns.Count);
		}
		
		
		
	// Column widths
		public void AutoSizeColumns()
		{
			if (_listView.Columns.Count > 0)
			{
				int		totalColumnWidths = 0;
				double	resizeFactor;
				
				// Calculate sum
				_lastListViewWidth = _listView.Width;
			
				for (int i = 0; i < _listView.Columns.Count; ++i)
				{
					totalColumnWidths += _listView.Columns[i].Width;
				}
				
				// The floor of 4 pixels per column keeps the divisor above zero when all columns
				// are hidden at width 0.
				if (totalColumnWidths < MinColumnWidth * _listView.Columns.Count)
				{
					totalColumnWidths = MinColumnWidth * _listView.Columns.Count;
				}
				
				// For example, a width of 432 minus 32 padding gives 400; with columns of 100 and
				// 100, the factor is 2.
				resizeFactor = (double)(_lastListViewWidth - ListViewWidthPadding) / (double)totalColumnWidths;
				
				ResizeColumns(resizeFactor);
			}
		}
		
		
		public void ResizeColumns()
		{
			// Proportional scaling happens only when both the old and new widths exceed 64 and
			// differ. For example, 200 to 400 gives a ratio of 2. The baseline is updated in every
			// case.
			if (_listView.Width > MinListViewWidth)
			{
				// Get the change since last resize
				if (_lastListViewWidth > MinListViewWidth && _listView.Width != _lastListViewWidth)
				{
					// Find new width
					double ratio = (double)_listView.Width / (double)_lastListViewWidth;
					ResizeColumns(ratio);
				}
			}
			
			// Update
			_lastListViewWidth = _listView.Width;
		}
		
		
		private void ResizeColumns(double resizeFactor)
		{
			// Resize columns according to resizeFactor
			BeginUpdate();
			
			for (int i = 0; i < _listView.Columns.Count; ++i)
			{
				int colWidth = _listView.Columns[i].Width;
				// Adding 0.5 rounds to the nearest pixel, so 33 × 1.5 = 49.5 gives 50. Hidden
				// columns stay at 0, and results below 4 are skipped.
				int newColWidth = (int)(colWidth * resizeFactor + 0.5);
				
				if (newColWidth != colWidth && newColWidth >= MinColumnWidth)
				{
					_listView.Columns[i].Width = newColWidth;
				}
			}
			
			EndUpdate();
		}
		
		
		
		public void SetColumnVisible(int columnIndex, bool visible)
		{
			// Re-check width
			if (columnIndex >= 0 && columnIndex < _listView.Columns.Count)
			{
				// Hiding sets the width to 0, then refits the visible columns to the control.
				if (!visible && _listView.Columns[columnIndex].Width > 0)
				{
					// Turned off
					_listView.Columns[columnIndex].Width = 0;
					AutoSizeColumns();
				}
				else if (visible && _listView.Columns[columnIndex].Width == 0)
				{
					// Turned on
					_listView.Columns[columnIndex].Width = (int)((double)_listView.Width / (double)_listView.Columns.Count);
					AutoSizeColumns();
				}
			}
		}
		
		
		
	// Event handling
		private void BeginUpdate()
		{
			// Disable update messages and re-sizing events
			EventHandlingEnabled = false;
			// Handling is switched off first, so the width changes below don't fire ResizeColumns
			// again.
			_listView.BeginUpdate();
		}
		
		
		
		private void EndUpdate()
		{
			// Enable update messages and re-enable re-sizing events
			_listView.EndUpdate();
			EventHandlingEnabled = true;
		}
	}
}
