/*
 * Shows a ListBoxControl above a row of buttons and turns clicks into changes to its items. New
 * and Duplicate get an item from the owner's event, then insert and select it. Delete asks
 * ItemDeleting first, and Up and Down move the selection one place. UpdateButtons enables each
 * button from the selected index and runs on every selection change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// A list whose items the user adds, duplicates, deletes and puts in order with the buttons below
	/// it. The owner makes the items: ItemAdding hands in a new one, ItemDuplicating the copy of the
	/// selected one, and ItemDeleting may refuse a deletion.
	/// </summary>
	public class OrderableListBoxControl : UserControl, ISupportInitialize
	{
		readonly ListBoxControl _List = new ListBoxControl();
		readonly FlowLayoutPanel _Buttons = new FlowLayoutPanel();
		readonly Button _AddButton;
		readonly Button _DuplicateButton;
		readonly Button _DeleteButton;
		readonly Button _UpButton;
		readonly Button _DownButton;

		public event EventHandler ItemAdded;
		public event ItemAddingEventHandler ItemAdding;
		public event ItemDuplicatingEventHandler ItemDuplicating;
		public event ItemDeletingEventHandler ItemDeleting;
		public event ItemMovedEventHandler ItemMoved;
		public event ItemSelectedEventHandler ItemSelected;

		public OrderableListBoxControl()
		{
			_AddButton = AddButton("&New", new EventHandler(ehAddClick));
			_DuplicateButton = AddButton("D&uplicate", new EventHandler(ehDuplicateClick));
			_DeleteButton = AddButton("&Delete", new EventHandler(ehDeleteClick));
			_UpButton = AddButton("Up", new EventHandler(ehUpClick));
			_DownButton = AddButton("Down", new EventHandler(ehDownClick));
			_Buttons.Dock = DockStyle.Bottom;
			_Buttons.AutoSize = true;
			_List.Dock = DockStyle.Fill;
			_List.SelectedIndexChanged += new EventHandler(ehSelectedIndexChanged);
			// The panel is added last, so WinForms docks it to the bottom first and the Fill list
			// takes the space left above it.
			Controls.Add(_List);
			Controls.Add(_Buttons);
			// The list starts empty, so only New is enabled at first.
			UpdateButtons();
		}

		Button AddButton(string text, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.AutoSize = true;
			button.Click += click;
			_Buttons.Controls.Add(button);
			return button;
		}

		void UpdateButtons()
		{
			int index = _List.SelectedIndex;
			_DuplicateButton.Enabled = index >= 0;
			_DeleteButton.Enabled = index >= 0;
			_UpButton.Enabled = index > 0;
			// With 3 items, index 2 disables Down (2 < 2 is false) and index 0 disables Up; an
			// index of -1, no selection, disables all four.
			_DownButton.Enabled = index >= 0 && index < _List.Items.Count - 1;
		}

		void ehSelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateButtons();
			if (ItemSelected != null)
				ItemSelected(this, new ItemSelectedEventArgs());
		}

		void Insert(int index, object item)
		{
			_List.Items.Insert(index, item);
			_List.SelectedIndex = index;
			if (ItemAdded != null)
				ItemAdded(this, EventArgs.Empty);
		}

		void ehAddClick(object sender, EventArgs e)
		{
			ItemAddingEventArgs args = new ItemAddingEventArgs();
			if (ItemAdding != null)
				ItemAdding(this, args);
			// With no handler, or one that leaves Item null, nothing is added; otherwise the item
			// goes to the end of the list.
			if (args.Item != null)
				Insert(_List.Items.Count, args.Item);
		}

		void ehDuplicateClick(object sender, EventArgs e)
		{
			if (!HasSelection)
				return;
			ItemDuplicatingEventArgs args = new ItemDuplicatingEventArgs(SelectedItem);
			if (ItemDuplicating != null)
				ItemDuplicating(this, args);
			// The copy goes right after the original: duplicating index 1 inserts at 2 and selects
			// it.
			if (args.NewItem != null)
				Insert(SelectedIndex + 1, args.NewItem);
		}

		void ehDeleteClick(object sender, EventArgs e)
		{
			if (!HasSelection)
				return;
			ItemDeletingEventArgs args = new ItemDeletingEventArgs();
			if (ItemDeleting != null)
				ItemDeleting(this, args);
			// Cancel is checked before anything is removed, so a refusing handler leaves the items
			// and the selection as they were.
			if (args.Cancel)
				return;
			int index = SelectedIndex;
			_List.Items.RemoveAt(index);
			// Deleting index 2 of 3 selects index 1, the new last row; deleting the only item
			// gives -1, no selection.
			_List.SelectedIndex = Math.Min(index, _List.Items.Count - 1);
			UpdateButtons();
		}

		void MoveSelected(int offset)
		{
			int index = SelectedIndex;
			object item = SelectedItem;
			// After the removal the later items have shifted up, so index + offset is already the
			// target: with A,B,C,D and B moved down, removal leaves A,C,D and inserting at 2 gives
			// A,C,B,D.
			_List.Items.RemoveAt(index);
			_List.Items.Insert(index + offset, item);
			_List.SelectedIndex = index + offset;
			if (ItemMoved != null)
				ItemMoved(this, new ItemMovedEventArgs());
		}

		void ehUpClick(object sender, EventArgs e)
		{
			// These checks keep the target of MoveSelected inside 0 to Count - 1.
			if (SelectedIndex > 0)
				MoveSelected(-1);
		}

		void ehDownClick(object sender, EventArgs e)
		{
			if (HasSelection && SelectedIndex < _List.Items.Count - 1)
				MoveSelected(1);
		}

		public void BeginInit()
		{
			// Layout stays suspended until EndInit, so the two calls must be paired.
			SuspendLayout();
		}

		public void EndInit()
		{
			ResumeLayout();
		}

		/// <summary>
		/// Changes made through this collection skip ItemAdded, ItemMoved and the other events that
		/// the button handlers raise.
		/// </summary>
		public ListBoxItemCollection Items
		{
			get { return _List.Items; }
		}

		public int SelectedIndex
		{
			get { return _List.SelectedIndex; }
			set { _List.SelectedIndex = value; }
		}

		public object SelectedItem
		{
			get { return _List.SelectedItem; }
			set { _List.SelectedItem = value; }
		}

		public bool HasSelection
		{
			get { return _List.SelectedIndex >= 0; }
		}

		public bool ShowAddButton
		{
			get { return _AddButton.Visible; }
			set { _AddButton.Visible = value; }
		}

		public bool ShowDeleteButton
		{
			get { return _DeleteButton.Visible; }
			set { _DeleteButton.Visible = value; }
		}
	}
}
