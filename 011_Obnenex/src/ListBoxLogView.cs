/*
 * Shows log lines in a WinForms ListBox: each update may clear it, appends new lines inside
 * BeginUpdate/EndUpdate, and keeps following the tail.
 */
using System.Windows.Forms;

namespace Obnenex
{
  public class ListBoxLogView : LogView
  {
    private ListBox m_listBox;

    public ListBoxLogView(ListBox listBox)
    {
      m_listBox = listBox;
    }

    public override void Update(LogViewUpdate logViewUpdate)
    {
      m_listBox.BeginUpdate();

      if (logViewUpdate.Clear)
      {
        m_listBox.Items.Clear();
      }

      int count = m_listBox.Items.Count;
      int selectedIndex = m_listBox.SelectedIndex;
      // Follow new lines only if the box was empty or its last item was selected; with item 2 of
      // 10 selected, the selection stays.
      bool newItemSelected = count == 0 || selectedIndex == count - 1;
      foreach (string line in logViewUpdate.NewLines)
      {
        m_listBox.Items.Add(line);
      }
      count = m_listBox.Items.Count;
      if (count > 0 && newItemSelected)
      {
        m_listBox.SelectedIndex = count - 1;
      }

      m_listBox.EndUpdate();
    }
  }
}
