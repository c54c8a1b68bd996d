// Stand-in for the control suite's grid (DevExpress.ZenmeRix.Controls.XtraGrid): a grid control that shows the rows
// of its data source through a grid view, with columns made from the rows' properties, grouping, layout files and
// an HTML export, on the Windows Forms data grid view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;

namespace DevExpress.ZenmeRix.Controls.XtraGrid {
	public class GridNavigator {
		public string Name { get; set; }
	}

	public class ViewCollection : List<BaseView> {
		public void AddRange(BaseView[] views) { base.AddRange(views); }
	}

	public class GridControl : DataGridView, ISupportInitialize {
		readonly ViewCollection viewCollection = new ViewCollection();
		readonly GridNavigator embeddedNavigator = new GridNavigator();
		GridView mainView;
		object dataSource;
		public GridControl() {
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			AutoGenerateColumns = false;
		}
		public GridNavigator EmbeddedNavigator { get { return embeddedNavigator; } }
		public ViewCollection ViewCollection { get { return viewCollection; } }
		public GridView MainView { get { return mainView; } set { mainView = value; if(value != null) value.GridControl = this; } }
		public void BeginInit() { }
		public void EndInit() { RefreshData(); }
		/// <summary>
		/// The rows shown: a list (or list source) whose items' properties make the main view's columns.
		/// </summary>
		public new object DataSource {
			get { return dataSource; }
			set { dataSource = value; RefreshData(); }
		}
		internal IList DataRows {
			get {
				IList list = dataSource as IList;
				if(list == null && dataSource is IListSource) list = ((IListSource)dataSource).GetList();
				return list ?? new object[0];
			}
		}
		/// <summary>
		/// Builds the columns from the rows' properties (keeping the view's settings of known columns) and shows
		/// the rows in group order.
		/// </summary>
		internal void RefreshData() {
			if(mainView == null) return;
			IList rows = DataRows;
			PropertyDescriptorCollection properties = rows.Count > 0 ? TypeDescriptor.GetProperties(rows[0]) : new PropertyDescriptorCollection(null);
			foreach(PropertyDescriptor property in properties)
				if(mainView.Columns.ColumnByFieldName(property.Name) == null) mainView.Columns.Add(new GridColumn { FieldName = property.Name, Caption = property.DisplayName, Visible = true });
			Columns.Clear();
			List<GridColumn> shown = mainView.ShownColumns;
			foreach(GridColumn column in shown) {
				DataGridViewTextBoxColumn gridColumn = new DataGridViewTextBoxColumn();
				gridColumn.Name = column.FieldName;
				gridColumn.HeaderText = column.Caption;
				gridColumn.Width = column.Width;
				gridColumn.ReadOnly = !mainView.OptionsBehavior.Editable;
				Columns.Add(gridColumn);
			}
			RowHeadersVisible = mainView.OptionsView.ShowIndicator;
			Rows.Clear();
			foreach(object row in mainView.SortedRows(rows)) {
				object[] values = new object[shown.Count];
				for(int i = 0; i < shown.Count; i++) values[i] = mainView.GetRowValue(row, shown[i]);
				Rows.Add(values);
			}
		}
		/// <summary>
		/// Writes the shown rows as an HTML table.
		/// </summary>
		public void ExportToHtmlOld(string fileName) {
			using(StreamWriter writer = new StreamWriter(fileName)) {
				writer.WriteLine("<html><body><table border=\"1\">");
				writer.Write("<tr>");
				foreach(DataGridViewColumn column in Columns) writer.Write("<th>" + WebUtility.HtmlEncode(column.HeaderText) + "</th>");
				writer.WriteLine("</tr>");
				foreach(DataGridViewRow row in Rows) {
					writer.Write("<tr>");
					foreach(DataGridViewCell cell in row.Cells) writer.Write("<td>" + WebUtility.HtmlEncode(Convert.ToString(cell.Value)) + "</td>");
					writer.WriteLine("</tr>");
				}
				writer.WriteLine("</table></body></html>");
			}
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Columns {
	public class GridColumn {
		public string FieldName { get; set; }
		public string Caption { get; set; }
		/// <summary>
		/// A new column here is visible unless told otherwise. In the library, a new GridColumn
		/// starts hidden, with Visible false and VisibleIndex -1. So a column added in code and
		/// never made visible shows in this grid but not in the real one.
		/// </summary>
		public bool Visible { get; set; } = true;
		public int VisibleIndex { get; set; }
		public int Width { get; set; } = 75;
		/// <summary>
		/// The place of the column among the grouping columns; -1 when it does not group.
		/// </summary>
		public int GroupIndex { get; set; } = -1;
		internal GridView View { get; set; }
		/// <summary>
		/// Groups the rows by this column, after the columns that already group them.
		/// </summary>
		public void Group() {
			int next = 0;
			foreach(GridColumn column in View.Columns) if(column.GroupIndex >= next) next = column.GroupIndex + 1;
			GroupIndex = next;
			if(View.GridControl != null) View.GridControl.RefreshData();
		}
	}

	public class GridColumnCollection : List<GridColumn> {
		readonly GridView view;
		internal GridColumnCollection(GridView view) { this.view = view; }
		/// <summary>
		/// Add sets each column's VisibleIndex to its place in the list, so columns show in the
		/// order they were added. The library's Add leaves the column's VisibleIndex as it is.
		/// </summary>
		public new void Add(GridColumn column) { column.View = view; column.VisibleIndex = Count; base.Add(column); }
		public GridColumn ColumnByFieldName(string fieldName) { return Find(column => column.FieldName == fieldName); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	public abstract class BaseView : Component, ISupportInitialize {
		public string Name { get; set; }
		public GridControl GridControl { get; set; }
		public void BeginInit() { }
		public void EndInit() { if(GridControl != null) GridControl.RefreshData(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid {
	public class GridOptionsBehavior { public bool Editable { get; set; } = true; }
	public class GridOptionsSelection {
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool UseIndicatorForSelection { get; set; } = true;
	}
	public class GridOptionsView { public bool ShowIndicator { get; set; } = true; }

	/// <summary>
	/// How a grid control shows its rows: the columns, their order and grouping, and the options.
	/// </summary>
	public class GridView : BaseView {
		readonly GridColumnCollection columns;
		public GridView() { columns = new GridColumnCollection(this); }
		public GridColumnCollection Columns { get { return columns; } }
		public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
		public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
		public GridOptionsView OptionsView { get; } = new GridOptionsView();
		/// <summary>
		/// The grouping columns first, in group order, then the other shown columns.
		/// </summary>
		internal List<GridColumn> ShownColumns {
			get {
				List<GridColumn> shown = columns.FindAll(column => column.Visible || column.GroupIndex >= 0);
				shown.Sort((a, b) => a.GroupIndex >= 0 || b.GroupIndex >= 0
					? (a.GroupIndex < 0 ? int.MaxValue : a.GroupIndex).CompareTo(b.GroupIndex < 0 ? int.MaxValue : b.GroupIndex)
					: a.VisibleIndex.CompareTo(b.VisibleIndex));
				return shown;
			}
		}
		internal object GetRowValue(object row, GridColumn column) {
			PropertyDescriptor property = TypeDescriptor.GetProperties(row).Find(column.FieldName, false);
			return property == null ? null : property.GetValue(row);
		}
		internal List<object> SortedRows(IList rows) {
			List<object> sorted = new List<object>();
			foreach(object row in rows) sorted.Add(row);
			List<GridColumn> groups = columns.FindAll(column => column.GroupIndex >= 0);
			groups.Sort((a, b) => a.GroupIndex.CompareTo(b.GroupIndex));
			if(groups.Count == 0) return sorted;
			object[] keys = sorted.ToArray();
			object[] items = sorted.ToArray();
			Array.Sort(keys, items, Comparer<object>.Create((x, y) => {
				foreach(GridColumn column in groups) {
					// Grouping values are compared by their text here, so 10 sorts before 9 and
					// dates sort by how they print. The library sorts grouped rows by the values
					// themselves unless the column's sort mode says otherwise.
					int result = Comparer.Default.Compare(Convert.ToString(GetRowValue(x, column)), Convert.ToString(GetRowValue(y, column)));
					if(result != 0) return result;
				}
				return 0;
			}));
			return new List<object>(items);
		}
		/// <summary>
		/// Writes five attributes per column in a format of its own. A file written by the
		/// library's SaveLayoutToXml uses its serializer's format, which has no Column elements, so
		/// restoring one here changes no column.
		/// </summary>
		public void SaveLayoutToXml(string xmlFile) {
			XmlDocument document = new XmlDocument();
			XmlElement root = document.CreateElement("GridLayout");
			document.AppendChild(root);
			foreach(GridColumn column in columns) {
				XmlElement element = document.CreateElement("Column");
				element.SetAttribute("FieldName", column.FieldName);
				element.SetAttribute("Visible", column.Visible.ToString());
				element.SetAttribute("VisibleIndex", column.VisibleIndex.ToString());
				element.SetAttribute("Width", column.Width.ToString());
				element.SetAttribute("GroupIndex", column.GroupIndex.ToString());
				root.AppendChild(element);
			}
			document.Save(xmlFile);
		}
		public void RestoreLayoutFromXml(string xmlFile) {
			XmlDocument document = new XmlDocument();
			document.Load(xmlFile);
			foreach(XmlElement element in document.DocumentElement.SelectNodes("Column")) {
				GridColumn column = columns.ColumnByFieldName(element.GetAttribute("FieldName"));
				if(column == null) { column = new GridColumn { FieldName = element.GetAttribute("FieldName") }; columns.Add(column); column.Caption = column.FieldName; }
				column.Visible = bool.Parse(element.GetAttribute("Visible"));
				column.VisibleIndex = int.Parse(element.GetAttribute("VisibleIndex"));
				column.Width = int.Parse(element.GetAttribute("Width"));
				column.GroupIndex = int.Parse(element.GetAttribute("GroupIndex"));
			}
			if(GridControl != null) GridControl.RefreshData();
		}
	}
}
