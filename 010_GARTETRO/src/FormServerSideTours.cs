/*
 * Lets the user edit a device's server side tours and each tour's ordered items, then hand the
 * result back to the device. Load takes the device's tour collection, or a new empty one, and
 * fills the tours list box. Selecting a tour rebuilds the items list box from that tour. Every
 * add, edit, remove, move or paste changes the in-memory collection and sets Modified, which
 * re-runs UpdateControls to enable or disable the buttons. Apply assigns the collection back to
 * the device and flags the main document as modified. Play commands go straight to the device, and
 * ShowInfo or ShowError messages are hidden later by a timer tick.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;



#endregion usings

namespace GARTETRO
{
	#region View

	public partial class FormServerSideTours : System.Windows.Forms.Form
	{
		/// <summary>
		/// Static switch read in several places: when false, Load centres the form on the main
		/// form. It also decides whether OK and Cancel close by setting DialogResult or by calling
		/// Close, whether OK is visible, and whether the cancel button reads Cancel or Close.
		/// </summary>
		public static bool ShowModal;

		#region Overrides

		/// <summary>
		/// View registered with the main form's view manager. When asked to update, it calls the
		/// standard control Update on its form if the form is a FormServerSideTours.
		/// </summary>
		public class DeviceView : GARTETRO.DeviceView
		{
			public DeviceView(Form form, Device device)
				: base(form, device)
			{
			}

			public override void Update()
			{
				var form = this.Form as FormServerSideTours;
				if (form != null)
				{
					form.Update();
				}
			}
		}

		/// <summary>
		/// Stored in the form's Tag during Load. PrepareForClose clears _modified so that
		/// FormClosing closes without asking to discard changes.
		/// </summary>
		public class Control : View.Control
		{
			private FormServerSideTours _form;

			public Control(FormServerSideTours form)
			{
				_form = form;
			}

			public override void PrepareForClose()
			{
				_form._modified = false;
			}
		}

		#endregion Overrides

		#region Private

		private FormServerSideTours.DeviceView _view;
		private Device _device;
		private ServerSideTours _serverSideTours;
		private bool _modified;
		/// <summary>
		/// Minimum gap between two accepted item moves, checked by CanMove against _lastMove.
		/// </summary>
		private const int MoveHoldoffMilliseconds = 100;
		private DateTime _lastMove = DateTime.MinValue;

		#endregion Private

		#region Interface

		/// <summary>
		/// The view needs only this form and the device, so it is built before InitializeComponent.
		/// It is registered later, in Load.
		/// </summary>
		public FormServerSideTours(Device device)
		{
			_view = new DeviceView(this, device);
			_device = device;
			InitializeComponent();
		}

		private void FormServerSideTours_Load(object sender, EventArgs e)
		{
			// Centres on the main form using integer division; e.g. main Top 100, Height 800, form
			// Height 397 gives Top = 100 + 403 / 2 = 301.
			if (!ShowModal)
			{
				var rect = Program.MainForm.Bounds;
				this.Top = rect.Top + (rect.Height - this.Height) / 2;
				this.Left = rect.Left + (rect.Width - this.Width) / 2;
			}

			this.Tag = new Control(this);

			// Registration errors are swallowed so the form still opens.
			try
			{
				Program.MainForm.ViewManager.RegisterView(_view);
			}
			catch { }

			// A null collection falls back to an empty one, so AddTour and the list refresh always
			// have a collection to work on.
			_serverSideTours = _device.ServerSideTours;
			if (_serverSideTours == null)
			{
				_serverSideTours = new ServerSideTours();
			}

			// Selecting the first tour raises SelectedIndexChanged, which fills the items list, so
			// the tours list must be filled first.
			RefreshToursListBox();
			SelectFirstTour();
		}

		private void FormServerSideTours_Shown(object sender, EventArgs e)
		{
			this.Text = String.Format("{0} server side tours", _device.GetNameAndIPAddress());
		}

		/// <summary>
		/// Disposes the working collection and unregisters the view. Errors in either step are
		/// swallowed so closing always finishes.
		/// </summary>
		private void FormServerSideTours_FormClosed(object sender, FormClosedEventArgs e)
		{
			try
			{
				_serverSideTours.Dispose();
			}
			catch { }
			_serverSideTours = null;

			_modified = false;
			try
			{
				Program.MainForm.ViewManager.UnregisterView(_view);
			}
			catch { }
		}

		private void FormServerSideTours_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Runs on every close path, including Close in non-modal mode and DialogResult in
			// modal mode. Apply clears Modified first, so OK never triggers this prompt.
			if (_modified)
			{
				var result = System.Windows.Forms.MessageBox.Show(String.Format("You have not yet applied the modifications.\nPress OK to discard the changes."), "Modified", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
				if (result != DialogResult.OK)
				{
					e.Cancel = true;
				}
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Apply returns true on both of its branches, so OK always closes after applying.
			if (Apply()) // if applying was successful...
			{
				if (ShowModal)
				{
					this.DialogResult = DialogResult.OK; // Close
				}
				else
				{
					this.Close();
				}
			}
		}

		private void buttonApply_Click(object sender, EventArgs e)
		{
			if (Apply())
			{
				UpdateControls();
			}
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			if (ShowModal)
			{
				this.DialogResult = DialogResult.Cancel; // Close
			}
			else
			{
				this.Close();
			}
		}

		#region Tours

		private void listBoxTours_Enter(object sender, System.EventArgs e)
		{
			listBoxTours.BackColor = SystemColors.Window;
		}

		private void listBoxTours_Leave(object sender, System.EventArgs e)
		{
			listBoxTours.BackColor = SystemColors.Control;
		}

		/// <summary>
		/// A new tour selection replaces the item list and moves the item selection to the top.
		/// </summary>
		private void listBoxTours_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			RefreshItemsListBox();
			SelectFirstItem();
		}

		private void buttonAddTour_MouseHover(object sender, EventArgs e)
		{
			ShowInfo("Add new server side tour");
		}

		private void buttonAddTour_Click(object sender, EventArgs e)
		{
			AddTour();
		}

		private void buttonRemoveTour_MouseHover(object sender, EventArgs e)
		{
			ShowInfo("Remove the selected server side tour");
		}

		private void buttonRemoveTour_Click(object sender, EventArgs e)
		{
			RemoveTour();
		}

		private void buttonEditTour_MouseHover(object sender, EventArgs e)
		{
			ShowInfo("Edit the selected server side tour");
		}

		private void buttonEditTour_Click(object sender, EventArgs e)
		{
			EditTour();
		}

		/// <summary>
		/// The hover text depends only on whether the device reports a running tour, matching the
		/// toggle done by PlayTour.
		/// </summary>
		private void buttonPlayTour_MouseHover(object sender, EventArgs e)
		{
			Obnenex.PtzTour currRunningTour;
			var success = _device.PtzGetStartedServerSideTour(out currRunningTour);
			if (currRunningTour == null)
			{
				ShowInfo("Start the selected server side tour");
			}
			else
			{
				ShowInfo("Stop the currently running server side tour");
			}
		}

		private void buttonPlayTour_Click(object sender, EventArgs e)
		{
			PlayTour();
		}

		private void listBoxTours_DoubleClick(object sender, System.EventArgs e)
		{
			EditTour();
		}

		/// <summary>
		/// Plain Insert and Delete add and remove; Ctrl+Enter edits. Other modifier combinations
		/// are ignored.
		/// </summary>
		private void listBoxTours_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (!e.Alt && !e.Control && !e.Shift)
			{
				switch (e.KeyCode)
				{
				case Keys.Insert:
					AddTour();
					break;

				case Keys.Delete:
					RemoveTour();
					break;
				}
			}
			else if (!e.Alt && e.Control && !e.Shift)
			{
				switch (e.KeyCode)
				{
				case Keys.Enter:
					EditTour();
					break;
				}
			}
		}

		/// <summary>
		/// The typed characters match the button captions.
		/// </summary>
		private void listBoxTours_KeyPress(object sender, KeyPressEventArgs e)
		{
			switch (e.KeyChar)
			{
			case '+':
				AddTour();
				break;

			case '-':
				RemoveTour();
				break;

			case '=':
				EditTour();
				break;

			case '!':
				PlayTour();
				break;
			}
		}

		#endregion Tours

		#region Items

		private void listBoxItems_Enter(object sender, System.EventArgs e)
		{
			listBoxItems.BackColor = SystemColors.Window;
		}

		private void listBoxItems_Leave(object sender, System.EventArgs e)
		{
			listBoxItems.BackColor = SystemColors.Control;
		}

		private void listBoxItems_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void buttonAddItem_MouseHover(object sender, EventArgs e)
		{
			ShowInfo("Add new tour item");
		}

		private void buttonAddItem_Click(object sender, EventArgs e)
		{
			AddItem();
		}

		private void buttonRemoveItem_MouseHover(object sender, EventArgs e)
		{
			ShowInfo("Remove the selected tour item");
		}

		private void buttonRemoveItem_Click(object sender, EventArgs e)
		{
			RemoveItem();
		}

		private void buttonEditItem_MouseHover(object sender, EventArgs e)
		{
			ShowInfo("Edit the selected tour item");
		}

		private void buttonEditItem_Click(object sender, EventArgs e)
		{
			EditItem();
		}

		private void buttonMoveItemUp_MouseHover(object sender, EventArgs e)
		{
			ShowInfo("Move the selected tour item up");
		}

		private void buttonMoveItemUp_Click(object sender, EventArgs e)
		{
			MoveSelectedItemUp();
		}

		private void buttonMoveItemDown_MouseHover(object sender, EventArgs e)
		{
			ShowInfo("Move the selected tour item down");
		}

		private void buttonMoveItemDown_Click(object sender, EventArgs e)
		{
			MoveSelectedItemDown();
		}

		private void buttonPlayItem_MouseHover(object sender, EventArgs e)
		{
			ShowInfo("Activate the selected tour item");
		}

		private void buttonPlayItem_Click(object sender, EventArgs e)
		{
			PlayItem();
		}

		private void listBoxItems_DoubleClick(object sender, System.EventArgs e)
		{
			EditItem();
		}

		private void listBoxItems_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (!e.Alt && !e.Control && !e.Shift)
			{
				switch (e.KeyCode)
				{
				case Keys.Insert:
					AddItem();
					break;

				case Keys.Delete:
					RemoveItem();
					break;
				}
			}
			else if (!e.Alt && e.Control && !e.Shift)
			{
				switch (e.KeyCode)
				{
				case Keys.Enter:
					EditItem();
					break;

				case Keys.X:
					CutItem();
					break;

				case Keys.C:
					CopyItem();
					break;

				case Keys.V:
					PasteItem();
					break;
				}
			}
		}

		private void listBoxItems_KeyPress(object sender, KeyPressEventArgs e)
		{
			switch (e.KeyChar)
			{
			case '+':
				AddItem();
				break;

			case '-':
				RemoveItem();
				break;

			case '=':
				EditItem();
				break;

			case '<':
				MoveSelectedItemUp();
				break;

			case '>':
				MoveSelectedItemDown();
				break;

			case '!':
				PlayItem();
				break;
			}
		}

		#endregion Items

		#endregion Interface

		#region Tour methods

		/// <summary>
		/// A new tour starts with an empty item list, is appended at the end of the collection, and
		/// becomes the selection.
		/// </summary>
		private void AddTour()
		{
			using (var formTour = new FormServerSideTour("Add server side tour", null))
			{
				if (formTour.ShowDialog() == DialogResult.OK)
				{
					var tour = new ServerSideTour(formTour.GetPtzTour(), new List<ServerSideTour.Item>());
					_serverSideTours.Add(tour);
					RefreshToursListBox();
					SelectedTour = tour;
					Modified = true;
				}
			}
		}

		/// <summary>
		/// The description is built before removal because SelectedTour no longer refers to the
		/// tour afterwards.
		/// </summary>
		private void RemoveTour()
		{
			string info;

			if (SelectedTour == null)
				return;

			info = String.Format("Removed {0}", SelectedTour);
			_serverSideTours.Remove(SelectedTour.Key);
			RefreshToursListBox();
			SelectFirstTour();
			Modified = true;
			ShowInfo(info);
		}

		private void EditTour()
		{
			if (SelectedTour == null)
				return;

			// Passes the tour key to the dialog so it can prefill.
			using (var formTour = new FormServerSideTour(String.Format("Edit server side tour {0}", SelectedTour), SelectedTour.Key))
			{
				if (formTour.ShowDialog() == DialogResult.OK)
				{
					// The replacement tour keeps the old item list. Removing and inserting at the
					// same index keeps the tour order.
					var tour = new ServerSideTour(formTour.GetPtzTour(), SelectedTour.Items);
					_serverSideTours.RemoveAt(SelectedTourIndex);
					_serverSideTours.Insert(SelectedTourIndex, tour);
					RefreshToursListBox();
					SelectedTour = tour;
					Modified = true;
				}
			}
		}

		/// <summary>
		/// Acts as a toggle. If the device reports any running tour, it stops the running tours
		/// regardless of which tour is selected; otherwise it starts the selected one.
		/// </summary>
		private void PlayTour()
		{
			string info;
			string error;
			Obnenex.PtzTour currRunningTour;
			bool success;

			if (SelectedTour == null)
				return;

			success = _device.PtzGetStartedServerSideTour(out currRunningTour);
			if (success)
			{
				if (currRunningTour == null) // nothing currently running
				{
					success = _device.PtzStartServerSideTour(SelectedTour.Key);

					if (success)
					{
						info = String.Format("Started {0}", SelectedTour.Key);
						ShowInfo(info);
					}
					else
					{
						error = String.Format("Failed to start {0}", SelectedTour.Key);
						ShowError(error);
					}
				}
				else
				{
					success = _device.PtzStopServerSideTours();
					if (success)
					{
						info = String.Format("Stopped {0}", currRunningTour);
						ShowInfo(info);
					}
					else
					{
						error = String.Format("Failed to stop {0}", currRunningTour);
						ShowError(error);
					}
				}
			}
			else
			{
				error = String.Format("Failed to get server side tour start/stop status", SelectedTour.Key);
				ShowError(error);
			}
		}

		#endregion Tour methods

		#region Item methods

		private void AddItem()
		{
			using (var formItem = new FormServerSideTourItem("Add server side tour item", null, _device))
			{
				if (formItem.ShowDialog() == DialogResult.OK)
				{
					var item = formItem.GetItem();
					AddItem(item);
				}
			}
		}

		/// <summary>
		/// Inserts the given item after the selected item
		/// </summary>
		private void AddItem(ServerSideTour.Item item)
		{
			if (SelectedTour != null)
			{
				// e.g. with three items and index 1 selected, the item is inserted at 2 and index
				// 2 is selected. With no selection, or the last item selected, it is appended.
				var index = SelectedItemIndex;
				if (index < 0 || index == listBoxItems.Items.Count - 1) // nothing selected or at end of list
				{
					SelectedTour.Items.Add(item);
					index = listBoxItems.Items.Count - 1;
				}
				else
				{
					++index;
					SelectedTour.Items.Insert(index, item);
				}
				RefreshItemsListBox();
				SelectedItemIndex = index;
				Modified = true;
			}
		}

		private void EditItem()
		{
			// Passes the selected item to the dialog so it can prefill the edit.
			using (var formItem = new FormServerSideTourItem(String.Format("Edit item {0}", SelectedItem), SelectedItem, _device))
			{
				if (formItem.ShowDialog() == DialogResult.OK)
				{
					var item = formItem.GetItem();
					ReplaceSelectedItem(item);
				}
			}
		}

		private void RemoveItem()
		{
			string info;

			// The text is captured before removal, while SelectedItem still refers to the item.
			info = String.Format("Removed {0}", SelectedItem);
			RemoveSelectedItem();
			ShowInfo(info);
		}

		private void RemoveSelectedItem()
		{
			if (SelectedTour != null)
			{
				// After removal the same index is kept, so the following item becomes selected.
				// e.g. with four items, removing index 3 leaves three and selects index 2. An
				// emptied list keeps no selection.
				var index = SelectedItemIndex;
				if (index >= 0 && index < listBoxItems.Items.Count)
				{
					SelectedTour.Items.RemoveAt(index);
					RefreshItemsListBox();
					if (listBoxItems.Items.Count > 0)
					{
						if (index < listBoxItems.Items.Count)
						{
							SelectedItemIndex = index;
						}
						else
						{
							SelectedItemIndex = listBoxItems.Items.Count - 1;
						}
					}
					Modified = true;
				}
			}
		}

		private void ReplaceSelectedItem(ServerSideTour.Item newItem)
		{
			if (SelectedTour != null)
			{
				var index = SelectedItemIndex;
				// Keeps the item at the same position. The last item is re-added with Add because
				// Insert at Count would be needed otherwise.
				if (index >= 0 && index < SelectedTour.Items.Count)
				{
					if (index < SelectedTour.Items.Count - 1)
					{
						SelectedTour.Items.RemoveAt(index);
						SelectedTour.Items.Insert(index, newItem);
					}
					else
					{
						SelectedTour.Items.RemoveAt(index);
						SelectedTour.Items.Add(newItem);
					}
					RefreshItemsListBox();
					SelectedItemIndex = index;
					Modified = true;
				}
			}
		}

		private Boolean CanMove()
		{
			// Rejects a move within 100 ms of the previous accepted one. A move at 10:00:00.050
			// after one at 10:00:00.000 is ignored; only accepted moves reset the clock.
			if (DateTime.Now < (_lastMove + TimeSpan.FromMilliseconds(MoveHoldoffMilliseconds)))
				return false;

			_lastMove = DateTime.Now;
			return true;
		}

		private void MoveSelectedItemUp()
		{
			if (CanMove())
			{
				var itemIndex = SelectedItemIndex;
				// Index 0 or no selection (-1) does nothing. Otherwise the item swaps with its
				// predecessor and stays selected.
				if (SelectedTour != null && itemIndex > 0)
				{
					var item = SelectedItem;
					SelectedTour.Items.RemoveAt(itemIndex);
					--itemIndex;
					SelectedTour.Items.Insert(itemIndex, item);
					RefreshItemsListBox();
					SelectedItemIndex = itemIndex;
					Modified = true;
				}
			}
		}

		private void MoveSelectedItemDown()
		{
			if (CanMove())
			{
				var itemIndex = SelectedItemIndex;
				// e.g. with five items: index 2 is removed and inserted at 3; index 3 (second
				// last) is removed and re-added at the end, index 4; index 4 does nothing.
				if (SelectedTour != null && itemIndex >= 0 && itemIndex < SelectedTour.Items.Count - 1)
				{
					var item = SelectedItem;
					if (itemIndex < SelectedTour.Items.Count - 2) // not last to second last
					{
						SelectedTour.Items.RemoveAt(itemIndex);
						++itemIndex;
						SelectedTour.Items.Insert(itemIndex, item);
					}
					else // in second last position, insert into last
					{
						SelectedTour.Items.RemoveAt(itemIndex);
						SelectedTour.Items.Add(item);
						++itemIndex;
					}
					RefreshItemsListBox();
					SelectedItemIndex = itemIndex;
					Modified = true;
				}
			}
		}

		private void PlayItem()
		{
			string info;
			string error;
			bool success;

			if (this.SelectedTour == null)
				return;

			// Sends the tour key and the item's list index. UpdateControls enables the matching
			// button only when there are no unapplied changes.
			success = _device.PtzActivateServerSideTourItem(this.SelectedTour.Key, this.SelectedItemIndex);

			if (success)
			{
				info = String.Format("Activated {0}", this.SelectedItem);
				ShowInfo(info);
			}
			else
			{
				error = String.Format("Failed to activate {0}", this.SelectedItem);
				ShowError(error);
			}

		}

		private void CutItem()
		{
			if (this.SelectedItem != null)
			{
				var item = this.SelectedItem;

				// The clipboard holds the item's ToString text, which PasteItem turns back into an
				// item with Item.Decode.
				Clipboard.SetData(
					new Clipboard.TextData(item.ToString()));

				// RemoveItem shows its own "Removed" message, which the following ShowInfo
				// replaces at once.
				RemoveItem();

				this.ShowInfo(String.Format("Cut {0}", item));
			}
		}

		private void CopyItem()
		{
			if (this.SelectedItem != null)
			{
				Clipboard.SetData(
					new Clipboard.TextData(this.SelectedItem.ToString()));

				this.ShowInfo(String.Format("Copy {0}", this.SelectedItem));
			}
		}

		private void PasteItem()
		{
			// Only text data is used. Text that Decode cannot turn into an item (null result) is
			// ignored. A decoded item is inserted after the selected item, like Add.
			if (Clipboard.HasData() && Clipboard.GetData() is Clipboard.TextData)
			{
				var text = (Clipboard.GetData() as Clipboard.TextData).Text;
				var item = ServerSideTour.Item.Decode(text);

				if (item != null)
				{
					AddItem(item);
					this.ShowInfo(String.Format("Paste {0}", item));
				}
			}
		}
		#endregion Item methods

		#region Data methods

		private bool Modified
		{
			get
			{
				return _modified;
			}
			// Every change re-runs UpdateControls, so OK, Apply and both play buttons follow the
			// unapplied state.
			set
			{
				_modified = value;
				UpdateControls();
			}
		}

		/// <summary>
		/// Applies the modifications in the form to the device and document.
		/// Return true if apply was successful, false otherwise.
		/// </summary>
		private bool Apply()
		{
			bool result = false;

			// With nothing modified, it succeeds without touching the device or the document.
			if (!Modified)
			{
				result = true;
			}
			else
			{
				// Hands the edited collection to the device and marks the main document modified
				// so it is saved with the rest of the document.
				_device.ServerSideTours = _serverSideTours;

				Program.MainForm.Document.Modified = true;
				Modified = false;
				UpdateControls();
				result = true;
			}

			return result;
		}

		#endregion Data methods

		#region Misc methods

		private void UpdateControls()
		{
			bool tourSelected = (SelectedTour != null);
			bool itemSelected = (SelectedItem != null);

			okButton.Visible = ShowModal;
			okButton.Enabled = Modified;
			buttonApply.Enabled = Modified;
			cancelButton.Text = ShowModal ? "Cancel" : "Close";

			buttonAddTour.Enabled = true;
			buttonRemoveTour.Enabled = tourSelected;
			// Playing is allowed only when the device already holds what the form shows, i.e. no
			// unapplied changes.
			buttonPlayTour.Enabled = !Modified & tourSelected;
			buttonEditTour.Enabled = tourSelected;

			buttonAddItem.Enabled = tourSelected;
			buttonRemoveItem.Enabled = itemSelected;
			buttonEditItem.Enabled = itemSelected;
			buttonMoveItemUp.Enabled = itemSelected;
			buttonMoveItemDown.Enabled = itemSelected;
			buttonPlayItem.Enabled = !Modified & itemSelected;
		}

		#region Tours List Box

		private void RefreshToursListBox()
		{
			// The selection is restored by object reference after the rebuild. Setting it raises
			// SelectedIndexChanged, which rebuilds the items list; any exception is swallowed.
			var selectedTour = SelectedTour;
			listBoxTours.BeginUpdate();
			listBoxTours.Items.Clear();
			if (_serverSideTours != null)
			{
				foreach (var tour in _serverSideTours)
				{
					listBoxTours.Items.Add(tour);
				}
			}
			try
			{
				SelectedTour = selectedTour;
			}
			catch { }
			listBoxTours.EndUpdate();
			UpdateControls();
		}

		private void SelectFirstTour()
		{
			var tours = listBoxTours.Items;
			if (tours.Count > 0)
			{
				SelectedTour = tours[0] as ServerSideTour;
				UpdateControls();
			}
			else
			{
				// With no tours, the handler is called directly so the items list is emptied and
				// its title reset to "Items".
				listBoxTours_SelectedIndexChanged(null, null);
			}
		}

		private ServerSideTour SelectedTour
		{
			get
			{
				return listBoxTours.SelectedItem as ServerSideTour;
			}
			set
			{
				listBoxTours.SelectedItem = value;
			}
		}

		private int SelectedTourIndex
		{
			get
			{
				return listBoxTours.SelectedIndex;
			}
		}

		#endregion Tours List Box

		#region Items List Box

		private void RefreshItemsListBox()
		{
			// The previous item is reselected by reference after the rebuild. Callers that change
			// the list then set SelectedItemIndex explicitly.
			var selectedItem = SelectedItem;
			listBoxItems.BeginUpdate();
			listBoxItems.Items.Clear();
			var tour = SelectedTour;
			if (tour != null)
			{
				textBoxItemsTitle.Text = String.Format("{0} items", tour.ToString());
				foreach (var item in tour.Items)
				{
					listBoxItems.Items.Add(item);
				}
			}
			else
			{
				textBoxItemsTitle.Text = "Items";
			}
			listBoxItems.EndUpdate();
			try
			{
				SelectedItem = selectedItem;
			}
			catch { }
			UpdateControls();
		}

		private void SelectFirstItem()
		{
			var items = listBoxItems.Items;
			if (items.Count > 0)
			{
				SelectedItem = items[0] as ServerSideTour.Item;
			}
			else
			{
				listBoxItems_SelectedIndexChanged(null, null);
			}
			UpdateControls();
		}

		private ServerSideTour.Item SelectedItem
		{
			get
			{
				return listBoxItems.SelectedItem as ServerSideTour.Item;
			}
			set
			{
				listBoxItems.SelectedItem = value;
			}
		}

		private int SelectedItemIndex
		{
			get
			{
				return listBoxItems.SelectedIndex;
			}
			// Callers check the range first, because ListBox throws for indexes outside -1 to
			// Count - 1.
			set
			{
				listBoxItems.SelectedIndex = value;
			}
		}

		#endregion Items List Box
		#endregion Misc methods

		#region Info

		/// <summary>
		/// Shared by ShowInfo, ShowError and the timer: the message stays visible until
		/// _hideInfoTime has passed.
		/// </summary>
		private bool _infoShown;
		private DateTime _hideInfoTime;

		/// <summary>
		/// Each call replaces any message on screen and restarts its expiry: three seconds by
		/// default, or seven seconds in red for errors.
		/// </summary>
		private void ShowInfo(string info, int showMilliseconds = 3000)
		{
			textBoxInfo.Text = info;
			textBoxInfo.ForeColor = SystemColors.WindowText;
			textBoxInfo.Visible = true;
			_hideInfoTime = DateTime.Now + TimeSpan.FromMilliseconds(showMilliseconds);
			_infoShown = true;
		}

		private void ShowError(string message, int showMilliseconds = 7000)
		{
			textBoxInfo.Text = message;
			textBoxInfo.ForeColor = Color.Red;
			textBoxInfo.Visible = true;
			_hideInfoTime = DateTime.Now + TimeSpan.FromMilliseconds(showMilliseconds);
			_infoShown = true;
		}

		private void HideInfo()
		{
			textBoxInfo.Visible = false;
			_infoShown = false;
		}

		private void timerInfo_Tick(object sender, EventArgs e)
		{
			// The timer's interval is not set, so the WinForms default of 100 ms applies and a
			// message disappears within about one tick after it expires.
			if (_infoShown && DateTime.Now > _hideInfoTime)
			{
				HideInfo();
			}
		}

		#endregion Info

	}

	#endregion View

}
