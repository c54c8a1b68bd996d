using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DX_CoreDialogs
{
	/// <summary>
	/// The dialog that picks one of a list: the items whose FilterText holds what is typed in the
	/// filter box (ignoring case) are listed by their DisplayText. OK picks the selected item; where
	/// text not in the list is allowed and no item is selected, OK picks the typed text.
	/// </summary>
	public class FilterBoxForm : Form
	{
		readonly IFilterable[] _Items;
		readonly bool _AllowNotInList;
		Label lblPrompt;
		TextBox txtFilter;
		ListBox lstItems;
		Button btnOK;
		Button btnCancel;

		public FilterBoxForm(IFilterable[] items, string title, string prompt, int selectedIndex, bool allowNotInList)
		{
			_Items = items;
			_AllowNotInList = allowNotInList;
			InitializeComponent();
			Text = title;
			lblPrompt.Text = prompt;
			FillList();
			if (selectedIndex >= 0 && selectedIndex < lstItems.Items.Count)
				lstItems.SelectedIndex = selectedIndex;
		}

		void InitializeComponent()
		{
			lblPrompt = new Label();
			txtFilter = new TextBox();
			lstItems = new ListBox();
			btnOK = new Button();
			btnCancel = new Button();
			SuspendLayout();
			lblPrompt.SetBounds(8, 8, 304, 16);
			txtFilter.SetBounds(8, 28, 304, 20);
			txtFilter.TextChanged += new EventHandler(txtFilter_TextChanged);
			lstItems.SetBounds(8, 54, 304, 160);
			lstItems.DisplayMember = "DisplayText";
			lstItems.DoubleClick += new EventHandler(lstItems_DoubleClick);
			btnOK.SetBounds(156, 222, 75, 23);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnCancel.SetBounds(237, 222, 75, 23);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(320, 253);
			Controls.AddRange(new Control[] { lblPrompt, txtFilter, lstItems, btnOK, btnCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}

		void FillList()
		{
			string filter = txtFilter.Text;
			lstItems.BeginUpdate();
			lstItems.Items.Clear();
			foreach (IFilterable item in _Items)
				if (item != null && (item.FilterText ?? String.Empty).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
					lstItems.Items.Add(item);
			if (lstItems.Items.Count > 0 && !_AllowNotInList)
				lstItems.SelectedIndex = 0;
			lstItems.EndUpdate();
		}

		void txtFilter_TextChanged(object sender, EventArgs e)
		{
			FillList();
		}

		void lstItems_DoubleClick(object sender, EventArgs e)
		{
			if (lstItems.SelectedItem == null)
				return;
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The item picked, the typed text where that is allowed and no item is selected, else null.
		/// </summary>
		public object SelectedItem
		{
			get
			{
				if (lstItems.SelectedItem != null)
					return lstItems.SelectedItem;
				if (_AllowNotInList && txtFilter.Text.Length > 0)
					return txtFilter.Text;
				return null;
			}
		}
	}
}
