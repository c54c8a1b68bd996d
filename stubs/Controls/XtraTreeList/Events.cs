// Stand-in for the control suite's tree list events (DevExpress.ZenmeRix.Controls.XtraTreeList): what a tree list
// tells of focus, expanding, sorting, dragging, editing and painting, and where a point of it lies.
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	public class NodeEventArgs : EventArgs {
		public NodeEventArgs(TreeListNode node) { Node = node; }
		public TreeListNode Node { get; private set; }
	}
	public delegate void NodeEventHandler(object sender, NodeEventArgs e);

	public class FocusedNodeChangedEventArgs : NodeEventArgs {
		public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
		public TreeListNode OldNode { get; private set; }
	}
	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

	public class NodeClickEventArgs : NodeEventArgs {
		public NodeClickEventArgs(TreeListNode node, Point point) : base(node) { Point = point; }
		public Point Point { get; private set; }
	}
	public delegate void NodeClickEventHandler(object sender, NodeClickEventArgs e);

	public class BeforeExpandEventArgs : NodeEventArgs {
		public BeforeExpandEventArgs(TreeListNode node) : base(node) { CanExpand = true; }
		public bool CanExpand { get; set; }
	}
	public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

	public class BeforeCollapseEventArgs : NodeEventArgs {
		public BeforeCollapseEventArgs(TreeListNode node) : base(node) { CanCollapse = true; }
		public bool CanCollapse { get; set; }
	}
	public delegate void BeforeCollapseEventHandler(object sender, BeforeCollapseEventArgs e);

	public class BeforeDragNodeEventArgs : NodeEventArgs {
		public BeforeDragNodeEventArgs(TreeListNode node) : base(node) { CanDrag = true; }
		public bool CanDrag { get; set; }
	}
	public delegate void BeforeDragNodeEventHandler(object sender, BeforeDragNodeEventArgs e);

	public class CompareNodeValuesEventArgs : EventArgs {
		public CompareNodeValuesEventArgs(TreeListNode node1, TreeListNode node2, object value1, object value2, TreeListColumn column, System.Windows.Forms.SortOrder sortOrder, int result) {
			Node1 = node1; Node2 = node2; NodeValue1 = value1; NodeValue2 = value2; Column = column; SortOrder = sortOrder; Result = result;
		}
		public TreeListNode Node1 { get; private set; }
		public TreeListNode Node2 { get; private set; }
		public object NodeValue1 { get; private set; }
		public object NodeValue2 { get; private set; }
		public TreeListColumn Column { get; private set; }
		public System.Windows.Forms.SortOrder SortOrder { get; private set; }
		/// <summary>
		/// Below zero puts Node1 first, above zero Node2, in ascending order.
		/// </summary>
		public int Result { get; set; }
	}
	public delegate void CompareNodeValuesEventHandler(object sender, CompareNodeValuesEventArgs e);

	public class GetSelectImageEventArgs : NodeEventArgs {
		public GetSelectImageEventArgs(TreeListNode node, int imageIndex, bool focusedNode) : base(node) { NodeImageIndex = imageIndex; FocusedNode = focusedNode; }
		public int NodeImageIndex { get; set; }
		public bool FocusedNode { get; private set; }
	}
	public delegate void GetSelectImageEventHandler(object sender, GetSelectImageEventArgs e);

	public class GetStateImageEventArgs : NodeEventArgs {
		public GetStateImageEventArgs(TreeListNode node, int imageIndex) : base(node) { NodeImageIndex = imageIndex; }
		public int NodeImageIndex { get; set; }
	}
	public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

	public class CalcNodeHeightEventArgs : NodeEventArgs {
		public CalcNodeHeightEventArgs(TreeListNode node, int height) : base(node) { NodeHeight = height; }
		public int NodeHeight { get; set; }
	}
	public delegate void CalcNodeHeightEventHandler(object sender, CalcNodeHeightEventArgs e);

	public class CalcNodeDragImageIndexEventArgs : NodeEventArgs {
		public CalcNodeDragImageIndexEventArgs(TreeListNode node, Point point, int imageIndex) : base(node) { PtClient = point; ImageIndex = imageIndex; }
		public Point PtClient { get; private set; }
		public int ImageIndex { get; set; }
	}
	public delegate void CalcNodeDragImageIndexEventHandler(object sender, CalcNodeDragImageIndexEventArgs e);

	public class CellValueChangedEventArgs : NodeEventArgs {
		public CellValueChangedEventArgs(TreeListNode node, TreeListColumn column, object value) : base(node) { Column = column; Value = value; }
		public TreeListColumn Column { get; private set; }
		public object Value { get; private set; }
	}
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class GetCustomNodeCellStyleEventArgs : NodeEventArgs {
		public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance) : base(node) { Column = column; Appearance = appearance; }
		public TreeListColumn Column { get; private set; }
		public AppearanceObject Appearance { get; private set; }
	}
	public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

	/// <summary>
	/// A part of a tree list about to be painted: a handler may paint it and set Handled, or leave it to the list.
	/// </summary>
	public class CustomDrawEventArgs : EventArgs {
		public CustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance) { Cache = cache; Bounds = bounds; Appearance = appearance; }
		public GraphicsCache Cache { get; private set; }
		public Graphics Graphics { get { return Cache.Graphics; } }
		public Rectangle Bounds { get; private set; }
		public AppearanceObject Appearance { get; private set; }
		public bool Handled { get; set; }
	}
	public class CustomDrawNodeCellEventArgs : CustomDrawEventArgs {
		public CustomDrawNodeCellEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node, TreeListColumn column, string cellText, bool focused)
			: base(cache, bounds, appearance) { Node = node; Column = column; CellText = cellText; Focused = focused; }
		public TreeListNode Node { get; private set; }
		public TreeListColumn Column { get; private set; }
		public string CellText { get; set; }
		public bool Focused { get; private set; }
	}
	public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

	public class CustomDrawNodeButtonEventArgs : CustomDrawEventArgs {
		public CustomDrawNodeButtonEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node, bool expanded)
			: base(cache, bounds, appearance) { Node = node; Expanded = expanded; }
		public TreeListNode Node { get; private set; }
		public bool Expanded { get; private set; }
	}
	public delegate void CustomDrawNodeButtonEventHandler(object sender, CustomDrawNodeButtonEventArgs e);

	public class CustomDrawNodeImagesEventArgs : CustomDrawEventArgs {
		public CustomDrawNodeImagesEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node, Rectangle selectRect, Rectangle stateRect, int selectImageIndex, int stateImageIndex)
			: base(cache, bounds, appearance) { Node = node; SelectRect = selectRect; StateRect = stateRect; SelectImageIndex = selectImageIndex; StateImageIndex = stateImageIndex; }
		public TreeListNode Node { get; private set; }
		public Rectangle SelectRect { get; private set; }
		public Rectangle StateRect { get; private set; }
		public int SelectImageIndex { get; set; }
		public int StateImageIndex { get; set; }
	}
	public delegate void CustomDrawNodeImagesEventHandler(object sender, CustomDrawNodeImagesEventArgs e);

	public class CustomDrawNodeIndicatorEventArgs : CustomDrawEventArgs {
		public CustomDrawNodeIndicatorEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node)
			: base(cache, bounds, appearance) { Node = node; }
		public TreeListNode Node { get; private set; }
	}
	public delegate void CustomDrawNodeIndicatorEventHandler(object sender, CustomDrawNodeIndicatorEventArgs e);

	public class CustomDrawEmptyAreaEventArgs : CustomDrawEventArgs {
		public CustomDrawEmptyAreaEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance) : base(cache, bounds, appearance) { }
	}
	public delegate void CustomDrawEmptyAreaEventHandler(object sender, CustomDrawEmptyAreaEventArgs e);

	/// <summary>
	/// This stub lists only some of the kinds of part a point can hit, while the library's
	/// HitInfoType enum has many more members, so a kind the library reports may have no
	/// counterpart here.
	/// </summary>
	public enum HitInfoType { None, Empty, Column, ColumnEdge, Cell, Button, StateImage, SelectImage, RowIndicator, Row, FolderObject }

	/// <summary>
	/// What lies at a point of a tree list: the kind of part, and its node and column.
	/// </summary>
	public class TreeListHitInfo {
		public TreeListHitInfo(HitInfoType hitInfoType, TreeListNode node, TreeListColumn column, Rectangle bounds, Point point) {
			HitInfoType = hitInfoType; Node = node; Column = column; Bounds = bounds; MousePoint = point;
		}
		/// <summary>
		/// The bounds of the part hit: the cell, or else the row.
		/// </summary>
		public Rectangle Bounds { get; private set; }
		public HitInfoType HitInfoType { get; private set; }
		public TreeListNode Node { get; private set; }
		public TreeListColumn Column { get; private set; }
		public Point MousePoint { get; private set; }
	}
}
