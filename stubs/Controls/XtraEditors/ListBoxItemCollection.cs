// Stand-in for the control suite's list box items (DevExpress.ZenmeRix.Controls.XtraEditors): the items of a
// ListBoxControl, whose BeginUpdate and EndUpdate hold the list's repainting while many change, and whose
// ListChanged tells of each item added or removed through it.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public class ListBoxItemCollection : ListBox.ObjectCollection {
		readonly ListBox owner;
		public ListBoxItemCollection(ListBox owner) : base(owner) { this.owner = owner; }
		public void BeginUpdate() { owner.BeginUpdate(); }
		public void EndUpdate() { owner.EndUpdate(); }
		public event ListChangedEventHandler ListChanged;
		void OnListChanged(ListChangedType type, int index) {
			if (ListChanged != null)
				ListChanged(this, new ListChangedEventArgs(type, index));
		}
		public new int Add(object item) {
			int index = base.Add(item);
			OnListChanged(ListChangedType.ItemAdded, index);
			return index;
		}
		public new void Insert(int index, object item) {
			base.Insert(index, item);
			OnListChanged(ListChangedType.ItemAdded, index);
		}
		public new void RemoveAt(int index) {
			base.RemoveAt(index);
			OnListChanged(ListChangedType.ItemDeleted, index);
		}
		public new void Remove(object item) {
			int index = IndexOf(item);
			if (index >= 0)
				RemoveAt(index);
		}
		public new void Clear() {
			base.Clear();
			OnListChanged(ListChangedType.Reset, -1);
		}
	}
}
