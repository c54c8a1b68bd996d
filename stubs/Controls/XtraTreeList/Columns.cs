// Stand-in for the control suite's tree list columns (DevExpress.ZenmeRix.Controls.XtraTreeList.Columns): caption,
// field, width, position among the shown columns, sort order and the editor settings of its cells.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Columns {
	public class OptionsColumn {
		public bool AllowSort { get; set; } = true;
		public bool AllowMove { get; set; } = true;
		public bool AllowMoveToCustomizationForm { get; set; } = true;
		public bool ShowInCustomizationForm { get; set; } = true;
		public bool ReadOnly { get; set; }
		public bool AllowFocus { get; set; } = true;
		public bool AllowSize { get; set; } = true;
		public bool AllowEdit { get; set; } = true;
	}

	public class TreeListColumn : Component {
		readonly OptionsColumn optionsColumn = new OptionsColumn();
		TreeList treeList;
		string caption = string.Empty, fieldName = string.Empty, name = string.Empty;
		int visibleIndex = -1, width = 75, minWidth = 20;
		SortOrder sortOrder = SortOrder.None;
		RepositoryItem columnEdit;

		public TreeList TreeList { get { return treeList; } internal set { treeList = value; } }
		public OptionsColumn OptionsColumn { get { return optionsColumn; } }
		public int AbsoluteIndex { get { return treeList == null ? -1 : treeList.Columns.IndexOf(this); } }
		public string Caption { get { return caption; } set { caption = value ?? string.Empty; Changed(); } }
		public string FieldName { get { return fieldName; } set { fieldName = value ?? string.Empty; Changed(); } }
		public string Name { get { return Site != null ? Site.Name : name; } set { name = value ?? string.Empty; } }
		/// <summary>
		/// The position among the shown columns; -1 hides the column.
		/// </summary>
		public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value; Changed(); } }
		public bool Visible { get { return visibleIndex >= 0; } set { if(value != Visible) VisibleIndex = value ? int.MaxValue : -1; } }
		public int Width { get { return width; } set { width = Math.Max(minWidth, value); Changed(); } }
		public int MinWidth { get { return minWidth; } set { minWidth = value; if(width < value) width = value; Changed(); } }
		public SortOrder SortOrder {
			get { return sortOrder; }
			set { sortOrder = value; if(treeList != null) treeList.SortNodes(); }
		}
		public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; Changed(); } }
		/// <summary>
		/// Makes the column as wide as its widest shown text.
		/// </summary>
		public void BestFit() { if(treeList != null) Width = treeList.CalcBestWidth(this); }
		void Changed() { if(treeList != null) treeList.LayoutChanged(); }
		public override string ToString() { return caption.Length > 0 ? caption : fieldName; }
	}

	public class TreeListColumnCollection : CollectionBase {
		readonly TreeList treeList;
		public TreeListColumnCollection(TreeList treeList) { this.treeList = treeList; }
		public TreeListColumn this[int index] { get { return (TreeListColumn)List[index]; } }
		/// <summary>
		/// The column with that field name (or name); null when there is none.
		/// </summary>
		public TreeListColumn this[string fieldName] {
			get {
				foreach(TreeListColumn column in List) if(column.FieldName == fieldName) return column;
				foreach(TreeListColumn column in List) if(column.Name == fieldName) return column;
				return null;
			}
		}
		public int Add(TreeListColumn column) { return List.Add(column); }
		public TreeListColumn Add() {
			TreeListColumn column = new TreeListColumn();
			Add(column);
			return column;
		}
		public void AddRange(TreeListColumn[] columns) { foreach(TreeListColumn column in columns) Add(column); }
		public void Remove(TreeListColumn column) { List.Remove(column); }
		public int IndexOf(TreeListColumn column) { return List.IndexOf(column); }
		public TreeListColumn ColumnByFieldName(string fieldName) { return this[fieldName]; }
		/// <summary>
		/// The column a value is asked for with: the column itself, its index or its field name.
		/// </summary>
		public TreeListColumn FindColumn(object columnID) {
			TreeListColumn column = columnID as TreeListColumn;
			if(column != null) return List.Contains(column) ? column : null;
			if(columnID is int) return (int)columnID >= 0 && (int)columnID < Count ? this[(int)columnID] : null;
			string name = columnID as string;
			return name == null ? null : this[name];
		}
		protected override void OnInsertComplete(int index, object value) { ((TreeListColumn)value).TreeList = treeList; treeList.LayoutChanged(); }
		protected override void OnRemoveComplete(int index, object value) { ((TreeListColumn)value).TreeList = null; treeList.LayoutChanged(); }
		protected override void OnClearComplete() { treeList.LayoutChanged(); }
	}
}
