// Stand-in for the control suite's tree list nodes (DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes): a node holds
// one value a column (or the row of a bound data source), its child nodes, its images and its expanded state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes {
	public class TreeListNode {
		readonly TreeList treeList;
		readonly TreeListNodes nodes;
		readonly int id;
		TreeListNode parentNode;
		object[] values;
		object dataRow;
		bool expanded, hasChildren;
		int imageIndex = -1, selectImageIndex = -1, stateImageIndex = -1;

		protected internal TreeListNode(int id, TreeListNodes owner) {
			this.id = id;
			treeList = owner.TreeList;
			parentNode = owner.ParentNode;
			nodes = new TreeListNodes(treeList, this);
			values = new object[0];
		}
		public TreeList TreeList { get { return treeList; } }
		public int Id { get { return id; } }
		public TreeListNodes Nodes { get { return nodes; } }
		public TreeListNode ParentNode { get { return parentNode; } internal set { parentNode = value; } }
		public TreeListNodes Owner { get { return parentNode == null ? treeList.Nodes : parentNode.Nodes; } }
		public object Tag { get; set; }
		public int Level { get { return parentNode == null ? 0 : parentNode.Level + 1; } }
		public TreeListNode RootNode { get { return parentNode == null ? this : parentNode.RootNode; } }
		public TreeListNode FirstNode { get { return nodes.FirstNode; } }
		public TreeListNode LastNode { get { return nodes.LastNode; } }
		public TreeListNode NextNode { get { int index = Owner.IndexOf(this); return index + 1 < Owner.Count ? Owner[index + 1] : null; } }
		/// <summary>
		/// True when the node has child nodes, or when it was told so to show its expand button before they exist.
		/// </summary>
		public bool HasChildren { get { return hasChildren || nodes.Count > 0; } set { hasChildren = value; treeList.LayoutChanged(); } }
		public bool Expanded {
			get { return expanded; }
			set { if(expanded != value) treeList.SetNodeExpanded(this, value); }
		}
		internal void SetExpandedCore(bool value) { expanded = value; }
		public bool Selected {
			get { return treeList.Selection.Contains(this); }
			set { if(value) treeList.Selection.Add(this); else treeList.Selection.Remove(this); }
		}
		public bool Focused { get { return treeList.FocusedNode == this; } }
		public int ImageIndex { get { return imageIndex; } set { imageIndex = value; treeList.InvalidateNode(this); } }
		public int SelectImageIndex { get { return selectImageIndex; } set { selectImageIndex = value; treeList.InvalidateNode(this); } }
		public int StateImageIndex { get { return stateImageIndex; } set { stateImageIndex = value; treeList.InvalidateNode(this); } }
		public object DataRow { get { return dataRow; } }

		internal void SetData(object data) {
			object[] array = data as object[];
			if(array != null) { values = (object[])array.Clone(); dataRow = null; }
			else if(data == null) { values = new object[0]; dataRow = null; }
			else { dataRow = data; values = new object[0]; }
		}
		/// <summary>
		/// The value of a column, given as the column, its index or its field name; a bound node reads the field
		/// of its data row.
		/// </summary>
		public object GetValue(object columnID) {
			if(dataRow != null) {
				string field = GetFieldName(columnID);
				PropertyDescriptor property = field == null ? null : TypeDescriptor.GetProperties(dataRow).Find(field, false);
				return property == null ? null : property.GetValue(dataRow);
			}
			int index = GetValueIndex(columnID);
			return index >= 0 && index < values.Length ? values[index] : null;
		}
		public void SetValue(object columnID, object value) {
			if(dataRow != null) {
				string field = GetFieldName(columnID);
				PropertyDescriptor property = field == null ? null : TypeDescriptor.GetProperties(dataRow).Find(field, false);
				if(property == null || property.IsReadOnly) throw new ArgumentException("The field cannot be set: " + field, "columnID");
				property.SetValue(dataRow, value);
			}
			else {
				int index = GetValueIndex(columnID);
				if(index < 0) throw new ArgumentException("No column " + columnID + " in the tree list.", "columnID");
				if(index >= values.Length) Array.Resize(ref values, index + 1);
				values[index] = value;
			}
			treeList.OnNodeValueChanged(this, treeList.Columns.FindColumn(columnID));
		}
		public object this[object columnID] { get { return GetValue(columnID); } set { SetValue(columnID, value); } }
		/// <summary>
		/// The value as its column shows it: through the column's editor settings, or as plain text.
		/// </summary>
		public string GetDisplayText(object columnID) {
			object value = GetValue(columnID);
			TreeListColumn column = treeList.Columns.FindColumn(columnID);
			if(column != null && column.ColumnEdit != null) return column.ColumnEdit.GetDisplayText(value);
			return value == null ? string.Empty : value.ToString();
		}
		int GetValueIndex(object columnID) {
			if(columnID is int) return (int)columnID;
			TreeListColumn column = treeList.Columns.FindColumn(columnID);
			return column == null ? -1 : column.AbsoluteIndex;
		}
		string GetFieldName(object columnID) {
			TreeListColumn column = treeList.Columns.FindColumn(columnID);
			if(column != null) return column.FieldName;
			return columnID as string;
		}
		public bool HasAsParent(TreeListNode node) {
			for(TreeListNode parent = parentNode; parent != null; parent = parent.parentNode)
				if(parent == node) return true;
			return false;
		}
		public void ExpandAll() {
			Expanded = true;
			foreach(TreeListNode child in nodes) child.ExpandAll();
		}
		public override string ToString() { return GetDisplayText(0); }
	}

	/// <summary>
	/// The child nodes of a node, or the root nodes of a tree list.
	/// </summary>
	public class TreeListNodes : IEnumerable<TreeListNode>, ICollection {
		readonly TreeList treeList;
		readonly TreeListNode parentNode;
		readonly List<TreeListNode> list = new List<TreeListNode>();
		internal TreeListNodes(TreeList treeList, TreeListNode parentNode) {
			this.treeList = treeList;
			this.parentNode = parentNode;
		}
		public TreeList TreeList { get { return treeList; } }
		public TreeListNode ParentNode { get { return parentNode; } }
		public int Count { get { return list.Count; } }
		public TreeListNode this[int index] { get { return list[index]; } }
		public TreeListNode FirstNode { get { return list.Count == 0 ? null : list[0]; } }
		public TreeListNode LastNode { get { return list.Count == 0 ? null : list[list.Count - 1]; } }
		public int IndexOf(TreeListNode node) { return list.IndexOf(node); }
		public bool Contains(TreeListNode node) { return list.Contains(node); }
		public TreeListNode Add(object nodeData) { return treeList.AppendNode(nodeData, parentNode); }
		public void Remove(TreeListNode node) { treeList.DeleteNode(node); }
		public void Clear() {
			for(int i = list.Count - 1; i >= 0; i--) treeList.DeleteNode(list[i]);
		}
		internal void InsertCore(int index, TreeListNode node) {
			node.ParentNode = parentNode;
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), node);
		}
		internal void RemoveCore(TreeListNode node) { list.Remove(node); }
		internal void ClearCore() { list.Clear(); }
		internal void SortCore(Comparison<TreeListNode> comparison) {
			TreeListNode[] sorted = list.ToArray();
			MergeSort(sorted, comparison);
			list.Clear();
			list.AddRange(sorted);
			foreach(TreeListNode node in list) node.Nodes.SortCore(comparison);
		}
		static void MergeSort(TreeListNode[] items, Comparison<TreeListNode> comparison) {
			// A stable sort keeps nodes that compare equal in the order they were added.
			if(items.Length < 2) return;
			TreeListNode[] left = new TreeListNode[items.Length / 2], right = new TreeListNode[items.Length - left.Length];
			Array.Copy(items, left, left.Length);
			Array.Copy(items, left.Length, right, 0, right.Length);
			MergeSort(left, comparison);
			MergeSort(right, comparison);
			for(int i = 0, l = 0, r = 0; i < items.Length; i++)
				items[i] = r >= right.Length || l < left.Length && comparison(left[l], right[r]) <= 0 ? left[l++] : right[r++];
		}
		void ICollection.CopyTo(Array array, int index) { ((ICollection)list).CopyTo(array, index); }
		object ICollection.SyncRoot { get { return list; } }
		bool ICollection.IsSynchronized { get { return false; } }
		public IEnumerator<TreeListNode> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations {
	/// <summary>
	/// Work done on every node that a tree list's iterator visits.
	/// </summary>
	public abstract class TreeListOperation {
		public abstract void Execute(TreeListNode node);
		public virtual bool NeedsVisitChildren(TreeListNode node) { return true; }
	}

	public class TreeListNodesIterator {
		readonly TreeList treeList;
		public TreeListNodesIterator(TreeList treeList) { this.treeList = treeList; }
		public void DoOperation(TreeListOperation operation) { DoOperation(treeList.Nodes, operation); }
		public void DoOperation(TreeListNodes nodes, TreeListOperation operation) {
			foreach(TreeListNode node in new List<TreeListNode>(nodes)) {
				operation.Execute(node);
				if(operation.NeedsVisitChildren(node)) DoOperation(node.Nodes, operation);
			}
		}
	}
}
