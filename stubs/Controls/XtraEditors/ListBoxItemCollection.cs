// Stand-in for the control suite's list box items (DevExpress.ZenmeRix.Controls.XtraEditors): the items of a
// ListBoxControl, whose BeginUpdate and EndUpdate hold the list's repainting while many change.
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public class ListBoxItemCollection : ListBox.ObjectCollection {
		readonly ListBox owner;
		public ListBoxItemCollection(ListBox owner) : base(owner) { this.owner = owner; }
		public void BeginUpdate() { owner.BeginUpdate(); }
		public void EndUpdate() { owner.EndUpdate(); }
	}
}
