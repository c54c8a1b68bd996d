// Stand-in for the control suite's tree list layout (DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo): where the
// header, each shown row with its button, images and cells, and the empty area lie, and what is at a point.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo {
	/// <summary>
	/// The rectangles of the parts of a tree list; a view info may move them in CalcViewRects.
	/// </summary>
	public class ViewRects {
		public Rectangle Window;
		public Rectangle Client;
		public Rectangle ClipRectangle;
		public Rectangle ColumnPanel;
		public Rectangle Rows;
		public Rectangle Footer;
		public int IndicatorWidth;
		public int ColumnTotalWidth;
	}

	public class ColumnInfo {
		public ColumnInfo(TreeListColumn column, Rectangle bounds) { Column = column; Bounds = bounds; }
		public TreeListColumn Column { get; private set; }
		public Rectangle Bounds { get; internal set; }
	}

	public class CellInfo {
		public CellInfo(TreeListColumn column, Rectangle bounds) { Column = column; Bounds = bounds; }
		public TreeListColumn Column { get; private set; }
		public Rectangle Bounds { get; private set; }
	}

	/// <summary>
	/// One shown row: its node, bounds, the parts of its tree column and a CellInfo a shown column.
	/// </summary>
	public class RowInfo {
		readonly ArrayList cells = new ArrayList();
		public RowInfo(TreeListNode node, Rectangle bounds) { Node = node; Bounds = bounds; }
		public TreeListNode Node { get; private set; }
		public Rectangle Bounds { get; private set; }
		public Rectangle IndicatorBounds { get; internal set; }
		public Rectangle ButtonBounds { get; internal set; }
		public Rectangle StateImageBounds { get; internal set; }
		public Rectangle SelectImageBounds { get; internal set; }
		public Rectangle DataBounds { get; internal set; }
		public ArrayList Cells { get { return cells; } }
	}

	public class RowsInfo {
		readonly ArrayList rows = new ArrayList();
		public ArrayList Rows { get { return rows; } }
		/// <summary>
		/// The row shown for the node; null when the node is not shown.
		/// </summary>
		public RowInfo this[TreeListNode node] {
			get {
				foreach(RowInfo row in rows) if(row.Node == node) return row;
				return null;
			}
		}
	}

	public class TreeListHitTest {
		public TreeListHitTest(HitInfoType hitInfoType, RowInfo rowInfo, TreeListColumn column) {
			HitInfoType = hitInfoType; RowInfo = rowInfo; Column = column;
		}
		public HitInfoType HitInfoType { get; private set; }
		public RowInfo RowInfo { get; private set; }
		public TreeListNode Node { get { return RowInfo == null ? null : RowInfo.Node; } }
		public TreeListColumn Column { get; private set; }
	}

	public class TreeListViewInfo {
		public const int LevelIndent = 18;
		const int IndicatorSize = 12;
		readonly TreeList treeList;
		readonly ViewRects viewRects = new ViewRects();
		readonly RowsInfo rowsInfo = new RowsInfo();
		readonly List<ColumnInfo> columnsInfo = new List<ColumnInfo>();
		Rectangle emptyArea;
		bool isValid;

		public TreeListViewInfo(TreeList treeList) { this.treeList = treeList; }
		public TreeList TreeList { get { return treeList; } }
		public ViewRects ViewRects { get { return viewRects; } }
		public RowsInfo RowsInfo { get { return rowsInfo; } }
		public List<ColumnInfo> ColumnsInfo { get { return columnsInfo; } }
		public Rectangle EmptyArea { get { return emptyArea; } }
		public bool IsValid { get { return isValid; } set { isValid = value; } }
		public int RowHeight {
			get {
				if(treeList.RowHeight > 0) return treeList.RowHeight;
				int height = treeList.Appearance.Row.GetFont().Height + 4;
				if(treeList.SelectImageList != null) height = Math.Max(height, treeList.SelectImageList.ImageSize.Height + 2);
				if(treeList.StateImageList != null) height = Math.Max(height, treeList.StateImageList.ImageSize.Height + 2);
				return height;
			}
		}
		public int ColumnPanelHeight { get { return treeList.OptionsView.ShowColumns ? treeList.Font.Height + 8 : 0; } }
		/// <summary>
		/// How many rows fit in the rows area at the row height.
		/// </summary>
		public int VisibleRowCount { get { return Math.Max(1, viewRects.Rows.Height / Math.Max(1, RowHeight)); } }

		public void CalcViewInfo() {
			CalcViewRects();
			CalcColumnsInfo();
			CalcRowsInfo();
		}
		protected virtual void CalcViewRects() {
			Rectangle window = treeList.ViewArea;
			viewRects.Window = window;
			viewRects.Client = treeList.BorderStyle == XtraEditors.Controls.BorderStyles.NoBorder ? window : Rectangle.Inflate(window, -1, -1);
			viewRects.ClipRectangle = viewRects.Client;
			viewRects.IndicatorWidth = treeList.OptionsView.ShowIndicator ? IndicatorSize : 0;
			viewRects.ColumnPanel = new Rectangle(viewRects.Client.X, viewRects.Client.Y, viewRects.Client.Width, ColumnPanelHeight);
			// The footer is always laid out with zero height at the bottom of the client area, so
			// it never takes room from the rows area here. The tree list itself reserves a summary
			// footer when its view options show one.
			viewRects.Footer = new Rectangle(viewRects.Client.X, viewRects.Client.Bottom, viewRects.Client.Width, 0);
			viewRects.ColumnTotalWidth = viewRects.Client.Width - viewRects.IndicatorWidth;
		}
		void CalcColumnsInfo() {
			columnsInfo.Clear();
			List<TreeListColumn> shown = treeList.VisibleColumns;
			int total = 0;
			foreach(TreeListColumn column in shown) total += column.Width;
			int x = viewRects.Client.X + viewRects.IndicatorWidth, available = Math.Max(0, viewRects.ColumnTotalWidth);
			for(int i = 0; i < shown.Count; i++) {
				int width = shown[i].Width;
				if(treeList.OptionsView.AutoWidth && total > 0)
					width = i == shown.Count - 1 ? viewRects.Client.X + viewRects.IndicatorWidth + available - x : shown[i].Width * available / total;
				columnsInfo.Add(new ColumnInfo(shown[i], new Rectangle(x, viewRects.ColumnPanel.Y, Math.Max(0, width), viewRects.ColumnPanel.Height)));
				x += width;
			}
		}
		/// <summary>
		/// Lays out the rows shown from the top visible node down to the bottom of the view.
		/// </summary>
		public void CalcRowsInfo() {
			rowsInfo.Rows.Clear();
			int top = viewRects.Client.Y + viewRects.ColumnPanel.Height;
			viewRects.Rows = Rectangle.FromLTRB(viewRects.Client.X, top, viewRects.Client.Right, viewRects.Client.Bottom);
			List<TreeListNode> visible = treeList.VisibleNodes;
			int y = top;
			for(int i = Math.Max(0, treeList.TopVisibleNodeIndex); i < visible.Count && y < viewRects.Rows.Bottom; i++) {
				TreeListNode node = visible[i];
				int height = treeList.GetNodeHeight(node, RowHeight);
				RowInfo row = new RowInfo(node, new Rectangle(viewRects.Client.X, y, viewRects.Client.Width, height));
				CalcRowParts(row);
				rowsInfo.Rows.Add(row);
				y += height;
			}
			emptyArea = Rectangle.FromLTRB(viewRects.Client.X, Math.Min(y, viewRects.Rows.Bottom), viewRects.Client.Right, viewRects.Rows.Bottom);
			isValid = true;
		}
		public void BriefCalcRowsInfo() {
			CalcViewRects();
			CalcColumnsInfo();
			CalcRowsInfo();
		}
		void CalcRowParts(RowInfo row) {
			Rectangle bounds = row.Bounds;
			row.IndicatorBounds = new Rectangle(bounds.X, bounds.Y, viewRects.IndicatorWidth, bounds.Height);
			int levels = row.Node.Level + (treeList.OptionsView.ShowRoot ? 1 : 0);
			int x = bounds.X + viewRects.IndicatorWidth + levels * LevelIndent;
			row.ButtonBounds = levels > 0 && treeList.OptionsView.ShowButtons && row.Node.HasChildren
				? new Rectangle(x - LevelIndent + (LevelIndent - 9) / 2, bounds.Y + (bounds.Height - 9) / 2, 9, 9) : Rectangle.Empty;
			row.StateImageBounds = ImageBounds(treeList.StateImageList, treeList.GetStateImageIndex(row.Node) >= 0, ref x, bounds);
			row.SelectImageBounds = ImageBounds(treeList.SelectImageList, true, ref x, bounds);
			for(int i = 0; i < columnsInfo.Count; i++) {
				Rectangle column = columnsInfo[i].Bounds;
				int left = i == 0 ? Math.Max(column.X, x) : column.X;
				Rectangle cell = Rectangle.FromLTRB(left, bounds.Y, Math.Max(left, column.Right), bounds.Bottom);
				if(i == 0) row.DataBounds = cell;
				row.Cells.Add(new CellInfo(columnsInfo[i].Column, cell));
			}
		}
		static Rectangle ImageBounds(System.Windows.Forms.ImageList images, bool shown, ref int x, Rectangle row) {
			if(images == null || !shown) return Rectangle.Empty;
			Size size = images.ImageSize;
			Rectangle result = new Rectangle(x, row.Y + (row.Height - size.Height) / 2, size.Width, size.Height);
			x += size.Width + 2;
			return result;
		}
		public TreeListHitTest GetHitTest(Point point) {
			if(!isValid) CalcViewInfo();
			if(viewRects.ColumnPanel.Contains(point)) {
				foreach(ColumnInfo column in columnsInfo)
					if(column.Bounds.Contains(point)) return new TreeListHitTest(HitInfoType.Column, null, column.Column);
				return new TreeListHitTest(HitInfoType.Column, null, null);
			}
			foreach(RowInfo row in rowsInfo.Rows) {
				if(!row.Bounds.Contains(point)) continue;
				if(row.IndicatorBounds.Contains(point)) return new TreeListHitTest(HitInfoType.RowIndicator, row, null);
				if(!row.ButtonBounds.IsEmpty && Rectangle.Inflate(row.ButtonBounds, 4, 4).Contains(point)) return new TreeListHitTest(HitInfoType.Button, row, null);
				if(row.StateImageBounds.Contains(point)) return new TreeListHitTest(HitInfoType.StateImage, row, null);
				if(row.SelectImageBounds.Contains(point)) return new TreeListHitTest(HitInfoType.SelectImage, row, null);
				foreach(CellInfo cell in row.Cells)
					if(cell.Bounds.Contains(point)) return new TreeListHitTest(HitInfoType.Cell, row, cell.Column);
				return new TreeListHitTest(HitInfoType.Row, row, null);
			}
			if(emptyArea.Contains(point)) return new TreeListHitTest(HitInfoType.Empty, null, null);
			return new TreeListHitTest(HitInfoType.None, null, null);
		}
	}
}
