// Stand-in for the control suite's tree list (DevExpress.ZenmeRix.Controls.XtraTreeList): a Windows Forms control
// that shows nodes as rows of columns, with expand buttons, images, focus, selection, sorting, dragging and
// in-place editing, and raises the events through which its owner draws and handles them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	public class TreeList : Control, ISupportInitialize {
		readonly TreeListColumnCollection columns;
		readonly TreeListNodes nodes;
		readonly TreeListMultiSelection selection;
		readonly TreeListOptionsBehavior optionsBehavior = new TreeListOptionsBehavior();
		readonly TreeListOptionsView optionsView = new TreeListOptionsView();
		readonly TreeListOptionsSelection optionsSelection = new TreeListOptionsSelection();
		readonly TreeListOptionsMenu optionsMenu = new TreeListOptionsMenu();
		readonly TreeListAppearanceCollection appearance = new TreeListAppearanceCollection();
		readonly UserLookAndFeel lookAndFeel = UserLookAndFeel.CreateForControl();
		readonly RepositoryItemCollection repositoryItems = new RepositoryItemCollection();
		/// <summary>
		/// Only a vertical scroll bar exists, so columns that run past the right edge cannot be
		/// scrolled into view. DevExpress shows a horizontal scroll bar in that case.
		/// </summary>
		readonly VScrollBar scrollBar = new VScrollBar();
		readonly TreeListPainter painter;
		readonly TreeListViewInfo viewInfo;
		List<TreeListNode> visibleNodes;
		TreeListNode focusedNode;
		TreeListColumn focusedColumn;
		ImageList stateImageList, selectImageList;
		ToolTipController toolTipController;
		BorderStyles borderStyle = BorderStyles.Default;
		int nextNodeId, topVisibleNodeIndex, rowHeight = -1, lockUpdate, lockSort;
		object dataSource;
		string keyFieldName = "ID", parentFieldName = "ParentID";
		BaseEdit activeEditor;
		TreeListNode editingNode;
		TreeListColumn editingColumn;
		Point dragStart = Point.Empty;
		TreeListNode dragNode;

		public TreeList() {
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			columns = new TreeListColumnCollection(this);
			nodes = new TreeListNodes(this, null);
			selection = new TreeListMultiSelection(this);
			painter = new TreeListPainter(this);
			viewInfo = CreateViewInfo();
			EventHandler changed = delegate { LayoutChanged(); };
			optionsBehavior.Changed += changed;
			optionsView.Changed += changed;
			optionsSelection.Changed += changed;
			appearance.Changed += changed;
			lookAndFeel.StyleChanged += changed;
			scrollBar.Dock = DockStyle.Right;
			scrollBar.Visible = false;
			scrollBar.ValueChanged += delegate { TopVisibleNodeIndex = scrollBar.Value; };
			Controls.Add(scrollBar);
			BackColor = SystemColors.Window;
			Size = new Size(200, 200);
		}
		protected virtual TreeListViewInfo CreateViewInfo() { return new TreeListViewInfo(this); }

		#region properties
		public TreeListColumnCollection Columns { get { return columns; } }
		public TreeListNodes Nodes { get { return nodes; } }
		public TreeListMultiSelection Selection { get { return selection; } }
		public TreeListOptionsBehavior OptionsBehavior { get { return optionsBehavior; } }
		public TreeListOptionsView OptionsView { get { return optionsView; } }
		public TreeListOptionsSelection OptionsSelection { get { return optionsSelection; } }
		public TreeListOptionsMenu OptionsMenu { get { return optionsMenu; } }
		public TreeListAppearanceCollection Appearance { get { return appearance; } }
		public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
		public RepositoryItemCollection RepositoryItems { get { return repositoryItems; } }
		public TreeListViewInfo ViewInfo { get { if(!viewInfo.IsValid) viewInfo.CalcViewInfo(); return viewInfo; } }
		public TreeListPainter Painter { get { return painter; } }
		public TreeListNodesIterator NodesIterator { get { return new TreeListNodesIterator(this); } }
		public BarManager MenuManager { get; set; }
		public BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; LayoutChanged(); } }
		public ImageList StateImageList { get { return stateImageList; } set { stateImageList = value; LayoutChanged(); } }
		public ImageList SelectImageList { get { return selectImageList; } set { selectImageList = value; LayoutChanged(); } }
		/// <summary>
		/// The height of a row; below zero, as high as the font and the images need.
		/// </summary>
		public int RowHeight { get { return rowHeight; } set { rowHeight = value; LayoutChanged(); } }
		public ToolTipController ToolTipController {
			get { return toolTipController; }
			set {
				if(toolTipController != null) toolTipController.RemoveClientControl(this);
				toolTipController = value;
				if(toolTipController != null) toolTipController.AddClientControl(this);
			}
		}
		public string KeyFieldName { get { return keyFieldName; } set { keyFieldName = value ?? string.Empty; } }
		public string ParentFieldName { get { return parentFieldName; } set { parentFieldName = value ?? string.Empty; } }
		public BaseEdit ActiveEditor { get { return activeEditor; } }
		public TreeListColumn FocusedColumn {
			get { return focusedColumn ?? (VisibleColumns.Count > 0 ? VisibleColumns[0] : null); }
			set { focusedColumn = value; InvalidateNode(focusedNode); }
		}
		internal Rectangle ViewArea {
			get { return new Rectangle(0, 0, Math.Max(0, ClientSize.Width - (scrollBar.Visible ? scrollBar.Width : 0)), ClientSize.Height); }
		}
		/// <summary>
		/// The shown columns, ordered by their visible index.
		/// </summary>
		public List<TreeListColumn> VisibleColumns {
			get {
				List<TreeListColumn> shown = new List<TreeListColumn>();
				foreach(TreeListColumn column in columns) if(column.Visible) shown.Add(column);
				shown.Sort(delegate(TreeListColumn a, TreeListColumn b) {
					int result = a.VisibleIndex.CompareTo(b.VisibleIndex);
					return result != 0 ? result : a.AbsoluteIndex.CompareTo(b.AbsoluteIndex);
				});
				return shown;
			}
		}
		/// <summary>
		/// The nodes that show as rows: the root nodes and the children of expanded nodes, top to bottom.
		/// </summary>
		internal List<TreeListNode> VisibleNodes {
			get {
				if(visibleNodes == null) {
					visibleNodes = new List<TreeListNode>();
					AddVisible(nodes, visibleNodes);
				}
				return visibleNodes;
			}
		}
		static void AddVisible(TreeListNodes nodes, List<TreeListNode> list) {
			foreach(TreeListNode node in nodes) {
				list.Add(node);
				if(node.Expanded) AddVisible(node.Nodes, list);
			}
		}
		public int VisibleNodesCount { get { return VisibleNodes.Count; } }
		public int TopVisibleNodeIndex {
			get { return topVisibleNodeIndex; }
			set {
				value = Math.Max(0, Math.Min(value, Math.Max(0, VisibleNodes.Count - ViewInfo.VisibleRowCount)));
				if(value == topVisibleNodeIndex) return;
				topVisibleNodeIndex = value;
				if(scrollBar.Value != value && value <= scrollBar.Maximum) scrollBar.Value = value;
				LayoutChanged();
				if(TopVisibleNodeIndexChanged != null) TopVisibleNodeIndexChanged(this, EventArgs.Empty);
			}
		}
		public object DataSource {
			get { return dataSource; }
			set {
				IBindingList old = dataSource as IBindingList;
				if(old != null) old.ListChanged -= OnDataSourceListChanged;
				dataSource = value;
				IBindingList list = dataSource as IBindingList;
				if(list != null) list.ListChanged += OnDataSourceListChanged;
				LoadDataSource();
			}
		}
		#endregion

		#region events
		public event FocusedNodeChangedEventHandler FocusedNodeChanged;
		public event NodeEventHandler AfterFocusNode;
		public event BeforeExpandEventHandler BeforeExpand;
		public event NodeEventHandler AfterExpand;
		public event BeforeCollapseEventHandler BeforeCollapse;
		public event NodeEventHandler AfterCollapse;
		public event BeforeDragNodeEventHandler BeforeDragNode;
		public event NodeEventHandler AfterDragNode;
		public event CalcNodeDragImageIndexEventHandler CalcNodeDragImageIndex;
		public event CompareNodeValuesEventHandler CompareNodeValues;
		public event CalcNodeHeightEventHandler CalcNodeHeight;
		public event GetSelectImageEventHandler GetSelectImage;
		public event GetStateImageEventHandler GetStateImage;
		public event NodeClickEventHandler StateImageClick;
		public event NodeClickEventHandler SelectImageClick;
		public event CellValueChangedEventHandler CellValueChanged;
		public event CancelEventHandler ShowingEditor;
		public event EventHandler ShownEditor;
		public event EventHandler HiddenEditor;
		public event EventHandler TopVisibleNodeIndexChanged;
		public event EventHandler SelectionChanged;
		public event EventHandler NodesReloaded;
		public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
		public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
		public event CustomDrawNodeButtonEventHandler CustomDrawNodeButton;
		public event CustomDrawNodeImagesEventHandler CustomDrawNodeImages;
		public event CustomDrawNodeIndicatorEventHandler CustomDrawNodeIndicator;
		public event CustomDrawEmptyAreaEventHandler CustomDrawEmptyArea;
		#endregion

		#region nodes
		public void BeginInit() { BeginUpdate(); }
		public void EndInit() { EndUpdate(); }
		public void BeginUpdate() { lockUpdate++; }
		public void EndUpdate() {
			if(lockUpdate > 0 && --lockUpdate == 0) LayoutChanged();
		}
		public void BeginUnboundLoad() { BeginUpdate(); lockSort++; }
		public void EndUnboundLoad() {
			if(lockSort > 0 && --lockSort == 0) SortNodes();
			EndUpdate();
		}
		public void BeginSort() { lockSort++; }
		public void EndSort() {
			if(lockSort > 0 && --lockSort == 0) SortNodes();
		}
		/// <summary>
		/// Adds a node under the parent (at the root for null) with the values a column, or with a data row; while no
		/// node is focused, the node appended takes the focus (the list's first node).
		/// </summary>
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode) {
			TreeListNodes owner = parentNode == null ? nodes : parentNode.Nodes;
			TreeListNode node = new TreeListNode(nextNodeId++, owner);
			node.SetData(nodeData);
			owner.InsertCore(owner.Count, node);
			if(lockSort == 0) SortNodes();
			else LayoutChanged();
			if(focusedNode == null) FocusedNode = node;
			return node;
		}
		public void DeleteNode(TreeListNode node) {
			if(node == null || node.TreeList != this) return;
			if(editingNode != null && (editingNode == node || editingNode.HasAsParent(node))) CancelEditor();
			bool focusedInside = focusedNode != null && (focusedNode == node || focusedNode.HasAsParent(node));
			TreeListNode next = null;
			if(focusedInside) {
				int index = node.Owner.IndexOf(node);
				next = index + 1 < node.Owner.Count ? node.Owner[index + 1] : index > 0 ? node.Owner[index - 1] : node.ParentNode;
			}
			RemoveFromSelection(node);
			node.Owner.RemoveCore(node);
			if(focusedInside) FocusedNode = next;
			LayoutChanged();
		}
		void RemoveFromSelection(TreeListNode node) {
			selection.RemoveCore(node);
			foreach(TreeListNode child in node.Nodes) RemoveFromSelection(child);
		}
		public void ClearNodes() {
			CancelEditor();
			TreeListNode old = focusedNode;
			nodes.ClearCore();
			selection.Clear();
			focusedNode = null;
			topVisibleNodeIndex = 0;
			LayoutChanged();
			if(old != null) RaiseFocusedNodeChanged(old, null);
		}
		/// <summary>
		/// Moves the node under a new parent (to the root for null); false when the node would go inside itself.
		/// </summary>
		public bool MoveNode(TreeListNode sourceNode, TreeListNode destinationNode) {
			if(sourceNode == null || sourceNode == destinationNode || destinationNode != null && destinationNode.HasAsParent(sourceNode)) return false;
			sourceNode.Owner.RemoveCore(sourceNode);
			TreeListNodes owner = destinationNode == null ? nodes : destinationNode.Nodes;
			owner.InsertCore(owner.Count, sourceNode);
			if(lockSort == 0) SortNodes(); else LayoutChanged();
			return true;
		}
		public int GetNodeIndex(TreeListNode node) { return node == null ? -1 : node.Owner.IndexOf(node); }
		public void SetNodeIndex(TreeListNode node, int index) {
			if(node == null) return;
			TreeListNodes owner = node.Owner;
			owner.RemoveCore(node);
			owner.InsertCore(index, node);
			LayoutChanged();
		}
		public TreeListNode FindNodeByID(int id) { return FindNodeByID(nodes, id); }
		static TreeListNode FindNodeByID(TreeListNodes nodes, int id) {
			foreach(TreeListNode node in nodes) {
				if(node.Id == id) return node;
				TreeListNode found = FindNodeByID(node.Nodes, id);
				if(found != null) return found;
			}
			return null;
		}
		public int GetVisibleIndexByNode(TreeListNode node) { return node == null ? -1 : VisibleNodes.IndexOf(node); }
		public TreeListNode GetNodeByVisibleIndex(int index) { return index >= 0 && index < VisibleNodes.Count ? VisibleNodes[index] : null; }
		internal void SetNodeExpanded(TreeListNode node, bool expand) {
			if(expand) {
				BeforeExpandEventArgs before = new BeforeExpandEventArgs(node);
				if(BeforeExpand != null) BeforeExpand(this, before);
				if(!before.CanExpand) return;
			}
			else {
				BeforeCollapseEventArgs before = new BeforeCollapseEventArgs(node);
				if(BeforeCollapse != null) BeforeCollapse(this, before);
				if(!before.CanCollapse) return;
				if(focusedNode != null && focusedNode.HasAsParent(node)) FocusedNode = node;
			}
			node.SetExpandedCore(expand);
			LayoutChanged();
			NodeEventHandler after = expand ? AfterExpand : AfterCollapse;
			if(after != null) after(this, new NodeEventArgs(node));
		}
		public void ExpandAll() {
			BeginUpdate();
			try { foreach(TreeListNode node in new List<TreeListNode>(nodes)) node.ExpandAll(); } finally { EndUpdate(); }
		}
		public void CollapseAll() {
			BeginUpdate();
			try { CollapseAll(nodes); } finally { EndUpdate(); }
		}
		void CollapseAll(TreeListNodes list) {
			foreach(TreeListNode node in list) {
				CollapseAll(node.Nodes);
				node.Expanded = false;
			}
		}
		internal void OnNodeValueChanged(TreeListNode node, TreeListColumn column) {
			if(column != null && column.SortOrder != SortOrder.None && lockSort == 0) SortNodes();
			else InvalidateNode(node);
		}
		/// <summary>
		/// Sorts every level of nodes by the columns with a sort order; a CompareNodeValues handler may decide.
		/// </summary>
		internal void SortNodes() {
			if(lockSort > 0) return;
			List<TreeListColumn> sorted = new List<TreeListColumn>();
			foreach(TreeListColumn column in columns) if(column.SortOrder != SortOrder.None) sorted.Add(column);
			if(sorted.Count > 0) nodes.SortCore(delegate(TreeListNode a, TreeListNode b) { return CompareNodes(a, b, sorted); });
			LayoutChanged();
		}
		int CompareNodes(TreeListNode a, TreeListNode b, List<TreeListColumn> sorted) {
			foreach(TreeListColumn column in sorted) {
				object value1 = a.GetValue(column), value2 = b.GetValue(column);
				CompareNodeValuesEventArgs e = new CompareNodeValuesEventArgs(a, b, value1, value2, column, column.SortOrder, Comparer.Default.Compare(Normalize(value1), Normalize(value2)));
				if(CompareNodeValues != null) CompareNodeValues(this, e);
				int result = column.SortOrder == SortOrder.Descending ? -e.Result : e.Result;
				if(result != 0) return result;
			}
			return 0;
		}
		static object Normalize(object value) {
			if(value == null || value is IComparable) return value;
			return value.ToString();
		}
		/// <summary>
		/// Columns are never created from the data source's fields here, whatever
		/// AutoPopulateColumns says. DevExpress populates the columns from the fields when
		/// AutoPopulateColumns is on and the list has no columns.
		/// </summary>
		void LoadDataSource() {
			BeginUnboundLoad();
			try {
				nodes.ClearCore();
				selection.Clear();
				focusedNode = null;
				IList list = dataSource as IList ?? (dataSource is IListSource ? ((IListSource)dataSource).GetList() : null);
				if(list != null) {
					Dictionary<object, TreeListNode> byKey = new Dictionary<object, TreeListNode>();
					List<KeyValuePair<TreeListNode, object>> pending = new List<KeyValuePair<TreeListNode, object>>();
					foreach(object row in list) {
						TreeListNode node = AppendNode(row, null);
						object key = GetField(row, keyFieldName);
						if(key != null && !byKey.ContainsKey(key)) byKey.Add(key, node);
						pending.Add(new KeyValuePair<TreeListNode, object>(node, GetField(row, parentFieldName)));
					}
					foreach(KeyValuePair<TreeListNode, object> entry in pending) {
						TreeListNode parent;
						if(entry.Value != null && byKey.TryGetValue(entry.Value, out parent) && parent != entry.Key) MoveNode(entry.Key, parent);
					}
				}
			}
			finally { EndUnboundLoad(); }
			if(NodesReloaded != null) NodesReloaded(this, EventArgs.Empty);
		}
		static object GetField(object row, string name) {
			PropertyDescriptor property = string.IsNullOrEmpty(name) ? null : TypeDescriptor.GetProperties(row).Find(name, false);
			return property == null ? null : property.GetValue(row);
		}
		/// <summary>
		/// Every ListChanged notification rebuilds the whole tree through LoadDataSource, so
		/// expansion, focus and selection are lost. DevExpress updates only the nodes the change
		/// affects.
		/// </summary>
		void OnDataSourceListChanged(object sender, ListChangedEventArgs e) {
			if(InvokeRequired) BeginInvoke(new MethodInvoker(LoadDataSource));
			else LoadDataSource();
		}
		#endregion

		#region focus and selection
		public TreeListNode FocusedNode {
			get { return focusedNode; }
			set {
				if(value == focusedNode || value != null && value.TreeList != this) return;
				CloseEditor();
				TreeListNode old = focusedNode;
				focusedNode = value;
				if(value != null) {
					for(TreeListNode parent = value.ParentNode; parent != null; parent = parent.ParentNode)
						if(!parent.Expanded) parent.SetExpandedCore(true);
					visibleNodes = null;
					if(!optionsSelection.MultiSelect || !Selection.Contains(value)) selection.Set(value);
				}
				MakeNodeVisible(value);
				LayoutChanged();
				RaiseFocusedNodeChanged(old, value);
			}
		}
		void RaiseFocusedNodeChanged(TreeListNode old, TreeListNode node) {
			if(FocusedNodeChanged != null) FocusedNodeChanged(this, new FocusedNodeChangedEventArgs(old, node));
			if(AfterFocusNode != null) AfterFocusNode(this, new NodeEventArgs(node));
		}
		public void SetFocusedNode(TreeListNode node) { FocusedNode = node; }
		internal void OnSelectionChanged() {
			Invalidate();
			if(SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
		}
		public void MakeNodeVisible(TreeListNode node) {
			if(node == null) return;
			int index = GetVisibleIndexByNode(node);
			if(index < 0) return;
			if(index < topVisibleNodeIndex) TopVisibleNodeIndex = index;
			else if(index >= topVisibleNodeIndex + ViewInfo.VisibleRowCount) TopVisibleNodeIndex = index - ViewInfo.VisibleRowCount + 1;
		}
		public void MoveNext() { MoveFocus(1); }
		public void MovePrev() { MoveFocus(-1); }
		public void MoveFirst() { FocusedNode = GetNodeByVisibleIndex(0); }
		public void MoveLast() { FocusedNode = GetNodeByVisibleIndex(VisibleNodes.Count - 1); }
		void MoveFocus(int delta) {
			if(VisibleNodes.Count == 0) return;
			int index = focusedNode == null ? (delta > 0 ? -1 : VisibleNodes.Count) : GetVisibleIndexByNode(focusedNode);
			FocusedNode = GetNodeByVisibleIndex(Math.Max(0, Math.Min(VisibleNodes.Count - 1, index + delta)));
		}
		#endregion

		#region layout
		/// <summary>
		/// Lays the list out again and repaints it.
		/// </summary>
		public void LayoutChanged() {
			visibleNodes = null;
			viewInfo.IsValid = false;
			if(lockUpdate > 0) return;
			UpdateScrollBar();
			Invalidate();
		}
		void UpdateScrollBar() {
			int count = VisibleNodes.Count;
			if(topVisibleNodeIndex > Math.Max(0, count - 1)) topVisibleNodeIndex = Math.Max(0, count - 1);
			viewInfo.CalcViewInfo();
			int page = viewInfo.VisibleRowCount;
			bool needed = count > page;
			if(scrollBar.Visible != needed) {
				scrollBar.Visible = needed;
				viewInfo.CalcViewInfo();
			}
			if(!needed && topVisibleNodeIndex != 0) {
				topVisibleNodeIndex = 0;
				viewInfo.CalcViewInfo();
			}
			scrollBar.Minimum = 0;
			scrollBar.LargeChange = Math.Max(1, page);
			scrollBar.Maximum = Math.Max(0, count - 1);
			scrollBar.Value = Math.Min(topVisibleNodeIndex, scrollBar.Maximum);
		}
		internal int GetNodeHeight(TreeListNode node, int height) {
			if(CalcNodeHeight == null) return height;
			CalcNodeHeightEventArgs e = new CalcNodeHeightEventArgs(node, height);
			CalcNodeHeight(this, e);
			return Math.Max(1, e.NodeHeight);
		}
		internal int GetStateImageIndex(TreeListNode node) {
			GetStateImageEventArgs e = new GetStateImageEventArgs(node, node.StateImageIndex);
			if(GetStateImage != null) GetStateImage(this, e);
			return e.NodeImageIndex;
		}
		internal int GetSelectImageIndex(TreeListNode node) {
			bool focused = node == focusedNode;
			GetSelectImageEventArgs e = new GetSelectImageEventArgs(node, focused ? node.SelectImageIndex : node.ImageIndex, focused);
			if(GetSelectImage != null) GetSelectImage(this, e);
			return e.NodeImageIndex;
		}
		public void InvalidateNode(TreeListNode node) {
			if(node == null || lockUpdate > 0) return;
			RowInfo row = ViewInfo.RowsInfo[node];
			if(row != null) Invalidate(row.Bounds);
		}
		public int CalcBestWidth(TreeListColumn column) {
			int width = column.MinWidth;
			using(Graphics graphics = CreateGraphics()) {
				width = Math.Max(width, TextRenderer.MeasureText(graphics, column.Caption, Font).Width + 10);
				foreach(RowInfo row in ViewInfo.RowsInfo.Rows) {
					int extra = 0;
					foreach(CellInfo cell in row.Cells) if(cell.Column == column) extra = cell.Bounds.X - ViewInfo.ColumnsInfo.Find(c => c.Column == column).Bounds.X;
					width = Math.Max(width, extra + TextRenderer.MeasureText(graphics, row.Node.GetDisplayText(column), appearance.Row.GetFont()).Width + 8);
				}
			}
			return width;
		}
		public void BestFitColumns() {
			BeginUpdate();
			try { foreach(TreeListColumn column in VisibleColumns) column.BestFit(); } finally { EndUpdate(); }
		}
		public TreeListHitInfo CalcHitInfo(Point point) {
			TreeListHitTest test = ViewInfo.GetHitTest(point);
			Rectangle bounds = Rectangle.Empty;
			if(test.RowInfo != null) {
				bounds = test.RowInfo.Bounds;
				foreach(CellInfo cell in test.RowInfo.Cells) if(cell.Column == test.Column && test.HitInfoType == HitInfoType.Cell) bounds = cell.Bounds;
			}
			return new TreeListHitInfo(test.HitInfoType, test.Node, test.Column, bounds, point);
		}
		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			LayoutChanged();
		}
		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			LayoutChanged();
		}
		#endregion

		#region painting
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			TreeListViewInfo info = ViewInfo;
			painter.ClipRectangle = e.ClipRectangle;
			using(GraphicsCache cache = new GraphicsCache(e.Graphics)) {
				// Every border style except NoBorder is drawn as the same one-pixel solid line.
				// DevExpress draws each border style and skin in its own way.
				if(borderStyle != BorderStyles.NoBorder) ControlPaint.DrawBorder(e.Graphics, info.ViewRects.Window, SystemColors.ControlDark, ButtonBorderStyle.Solid);
				Region clip = e.Graphics.Clip;
				e.Graphics.SetClip(info.ViewRects.ClipRectangle, System.Drawing.Drawing2D.CombineMode.Intersect);
				foreach(ColumnInfo column in info.ColumnsInfo) {
					HeaderObjectInfoArgs header = new HeaderObjectInfoArgs();
					header.Cache = cache;
					header.Bounds = column.Bounds;
					header.Caption = column.Column.Caption;
					header.Appearance.Assign(appearance.HeaderPanel);
					new HeaderObjectPainter().DrawObject(header);
				}
				foreach(RowInfo row in info.RowsInfo.Rows) painter.DrawRow(cache, row);
				CustomDrawEmptyAreaEventArgs empty = new CustomDrawEmptyAreaEventArgs(cache, info.EmptyArea, appearance.Empty);
				if(CustomDrawEmptyArea != null) CustomDrawEmptyArea(this, empty);
				if(!empty.Handled && appearance.Empty.Options.UseBackColor) appearance.Empty.FillRectangle(cache, info.EmptyArea);
				e.Graphics.Clip = clip;
			}
		}
		internal bool RaiseCustomDrawNodeCell(CustomDrawNodeCellEventArgs e) {
			if(CustomDrawNodeCell != null) CustomDrawNodeCell(this, e);
			return e.Handled;
		}
		internal bool RaiseCustomDrawNodeButton(CustomDrawNodeButtonEventArgs e) {
			if(CustomDrawNodeButton != null) CustomDrawNodeButton(this, e);
			return e.Handled;
		}
		internal bool RaiseCustomDrawNodeImages(CustomDrawNodeImagesEventArgs e) {
			if(CustomDrawNodeImages != null) CustomDrawNodeImages(this, e);
			return e.Handled;
		}
		internal bool RaiseCustomDrawNodeIndicator(CustomDrawNodeIndicatorEventArgs e) {
			if(CustomDrawNodeIndicator != null) CustomDrawNodeIndicator(this, e);
			return e.Handled;
		}
		internal void RaiseNodeCellStyle(GetCustomNodeCellStyleEventArgs e) {
			if(NodeCellStyle != null) NodeCellStyle(this, e);
		}
		#endregion

		#region mouse and keyboard
		/// <summary>
		/// Only node rows react to the mouse. A click on a column header does not sort, resize or
		/// move the column and opens no column menu, all of which DevExpress does by default.
		/// Shift-click range selection is absent. A click on a cell never opens the editor, so
		/// ImmediateEditor has no effect, and editing starts only from a double-click, F2 or Enter.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			if(!Focused && !ContainsFocus) Focus();
			TreeListHitTest test = ViewInfo.GetHitTest(e.Location);
			TreeListNode node = test.Node;
			if(node != null && e.Button == MouseButtons.Left) {
				if(test.HitInfoType == HitInfoType.Button) node.Expanded = !node.Expanded;
				else {
					if(optionsSelection.MultiSelect && (ModifierKeys & Keys.Control) != 0) {
						node.Selected = !node.Selected;
						if(focusedNode != node) { bool selected = node.Selected; FocusedNode = node; node.Selected = selected; }
					}
					else {
						FocusedNode = node;
						selection.Set(node);
					}
					if(test.Column != null && test.Column.OptionsColumn.AllowFocus) FocusedColumn = test.Column;
					if(test.HitInfoType == HitInfoType.StateImage && StateImageClick != null) StateImageClick(this, new NodeClickEventArgs(node, e.Location));
					if(test.HitInfoType == HitInfoType.SelectImage && SelectImageClick != null) SelectImageClick(this, new NodeClickEventArgs(node, e.Location));
					dragStart = e.Location;
					dragNode = optionsBehavior.DragNodes ? node : null;
				}
			}
			else if(node != null && e.Button == MouseButtons.Right && (!optionsSelection.MultiSelect || !node.Selected)) FocusedNode = node;
			base.OnMouseDown(e);
		}
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			if(dragNode == null || e.Button != MouseButtons.Left) return;
			Size drag = SystemInformation.DragSize;
			if(Math.Abs(e.X - dragStart.X) < drag.Width && Math.Abs(e.Y - dragStart.Y) < drag.Height) return;
			TreeListNode node = dragNode;
			dragNode = null;
			BeforeDragNodeEventArgs before = new BeforeDragNodeEventArgs(node);
			if(BeforeDragNode != null) BeforeDragNode(this, before);
			if(!before.CanDrag) return;
			DoDragDrop(node, DragDropEffects.Move | DragDropEffects.Copy);
			if(AfterDragNode != null) AfterDragNode(this, new NodeEventArgs(node));
		}
		protected override void OnMouseUp(MouseEventArgs e) {
			dragNode = null;
			base.OnMouseUp(e);
		}
		/// <summary>
		/// e.Effect is never set and drops are not handled, so a node dragged within the list is
		/// not moved, and any index a CalcNodeDragImageIndex handler sets is ignored. DevExpress
		/// moves nodes dropped inside the tree when DragNodes is on.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e) {
			base.OnDragOver(e);
			TreeListNode node = CalcHitInfo(PointToClient(new Point(e.X, e.Y))).Node;
			if(CalcNodeDragImageIndex != null && node != null)
				CalcNodeDragImageIndex(this, new CalcNodeDragImageIndexEventArgs(node, PointToClient(new Point(e.X, e.Y)), -1));
			if(node != null && optionsBehavior.ExpandNodeOnDrag && node.HasChildren && !node.Expanded) node.Expanded = true;
		}
		protected override void OnDoubleClick(EventArgs e) {
			TreeListHitTest test = ViewInfo.GetHitTest(PointToClient(MousePosition));
			base.OnDoubleClick(e);
			if(test.Node == null || test.HitInfoType == HitInfoType.Button) return;
			if(optionsBehavior.Editable && test.Column != null && test.HitInfoType == HitInfoType.Cell) ShowEditor();
			else if(optionsBehavior.AllowExpandOnDblClick && test.Node.HasChildren) test.Node.Expanded = !test.Node.Expanded;
		}
		protected override void OnMouseWheel(MouseEventArgs e) {
			base.OnMouseWheel(e);
			TopVisibleNodeIndex -= e.Delta / 120 * SystemInformation.MouseWheelScrollLines;
		}
		protected override bool IsInputKey(Keys keyData) {
			switch(keyData & Keys.KeyCode) {
				case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right: case Keys.Home: case Keys.End: case Keys.PageUp: case Keys.PageDown: return true;
			}
			return base.IsInputKey(keyData);
		}
		/// <summary>
		/// Typing a character does not open the editor here. In DevExpress, typing a character
		/// starts editing the focused cell.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if(e.Handled) return;
			int page = Math.Max(1, ViewInfo.VisibleRowCount - 1);
			switch(e.KeyCode) {
				case Keys.Up: MoveFocus(-1); break;
				case Keys.Down: MoveFocus(1); break;
				case Keys.PageUp: MoveFocus(-page); break;
				case Keys.PageDown: MoveFocus(page); break;
				case Keys.Home: MoveFirst(); break;
				case Keys.End: MoveLast(); break;
				case Keys.Right:
				case Keys.Add:
					if(focusedNode == null) return;
					if(focusedNode.HasChildren && !focusedNode.Expanded) focusedNode.Expanded = true;
					else if(focusedNode.Nodes.Count > 0) FocusedNode = focusedNode.Nodes[0];
					break;
				case Keys.Left:
				case Keys.Subtract:
					if(focusedNode == null) return;
					if(focusedNode.Expanded) focusedNode.Expanded = false;
					else if(focusedNode.ParentNode != null) FocusedNode = focusedNode.ParentNode;
					break;
				case Keys.F2:
				case Keys.Enter:
					if(activeEditor == null) ShowEditor(); else CloseEditor();
					break;
				default: return;
			}
			e.Handled = true;
		}
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); InvalidateNode(focusedNode); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); InvalidateNode(focusedNode); }
		#endregion

		#region editing
		/// <summary>
		/// Opens an editor over the focused cell, made from the column's editor settings, when the list and the
		/// column allow editing and no ShowingEditor handler cancels it.
		/// </summary>
		public void ShowEditor() {
			TreeListNode node = focusedNode;
			TreeListColumn column = FocusedColumn;
			if(activeEditor != null || node == null || column == null || !optionsBehavior.Editable || !column.OptionsColumn.AllowEdit) return;
			CancelEventArgs showing = new CancelEventArgs();
			if(ShowingEditor != null) ShowingEditor(this, showing);
			if(showing.Cancel) return;
			MakeNodeVisible(node);
			RowInfo row = ViewInfo.RowsInfo[node];
			CellInfo cell = null;
			if(row != null) foreach(CellInfo candidate in row.Cells) if(candidate.Column == column) cell = candidate;
			if(cell == null) return;
			BaseEdit editor = column.ColumnEdit != null ? column.ColumnEdit.CreateEditor() : new TextEdit();
			editor.Properties.ReadOnly |= column.OptionsColumn.ReadOnly;
			editor.EditValue = node.GetValue(column);
			editor.Bounds = cell.Bounds;
			editor.Font = appearance.Row.GetFont();
			editingNode = node;
			editingColumn = column;
			activeEditor = editor;
			editor.KeyDown += OnEditorKeyDown;
			editor.Leave += OnEditorLeave;
			Controls.Add(editor);
			editor.Focus();
			TextEdit text = editor as TextEdit;
			if(text != null && optionsBehavior.AutoSelectAllInEditor) text.SelectAll();
			if(ShownEditor != null) ShownEditor(this, EventArgs.Empty);
		}
		void OnEditorKeyDown(object sender, KeyEventArgs e) {
			if(e.KeyCode == Keys.Enter) { CloseEditor(); Focus(); e.Handled = true; }
			else if(e.KeyCode == Keys.Escape) { CancelEditor(); Focus(); e.Handled = true; }
		}
		void OnEditorLeave(object sender, EventArgs e) {
			if(optionsBehavior.CloseEditorOnLostFocus) CloseEditor();
		}
		/// <summary>
		/// Closes the editor and stores its value in the cell.
		/// </summary>
		public void CloseEditor() { HideEditor(true); }
		public void CancelEditor() { HideEditor(false); }
		void HideEditor(bool post) {
			BaseEdit editor = activeEditor;
			if(editor == null) return;
			TreeListNode node = editingNode;
			TreeListColumn column = editingColumn;
			activeEditor = null;
			editingNode = null;
			editingColumn = null;
			editor.KeyDown -= OnEditorKeyDown;
			editor.Leave -= OnEditorLeave;
			bool changed = post && !editor.Properties.ReadOnly && !Equals(node.GetValue(column), editor.EditValue);
			Controls.Remove(editor);
			editor.Dispose();
			if(changed) {
				node.SetValue(column, editor.EditValue);
				if(CellValueChanged != null) CellValueChanged(this, new CellValueChangedEventArgs(node, column, editor.EditValue));
			}
			if(HiddenEditor != null) HiddenEditor(this, EventArgs.Empty);
		}
		#endregion

		#region layout files
		/// <summary>
		/// Writes the columns' order, widths, visibility and sort orders to an XML file.
		/// </summary>
		public void SaveLayoutToXml(string xmlFile) {
			XmlDocument document = new XmlDocument();
			XmlElement root = document.CreateElement("TreeListLayout");
			document.AppendChild(root);
			foreach(TreeListColumn column in columns) {
				XmlElement element = document.CreateElement("Column");
				element.SetAttribute("FieldName", column.FieldName);
				element.SetAttribute("VisibleIndex", column.VisibleIndex.ToString());
				element.SetAttribute("Width", column.Width.ToString());
				element.SetAttribute("SortOrder", column.SortOrder.ToString());
				root.AppendChild(element);
			}
			document.Save(xmlFile);
		}
		public void RestoreLayoutFromXml(string xmlFile) {
			XmlDocument document = new XmlDocument();
			document.Load(xmlFile);
			BeginUpdate();
			try {
				foreach(XmlElement element in document.DocumentElement.SelectNodes("Column")) {
					TreeListColumn column = columns[element.GetAttribute("FieldName")];
					if(column == null) continue;
					column.VisibleIndex = int.Parse(element.GetAttribute("VisibleIndex"));
					column.Width = int.Parse(element.GetAttribute("Width"));
					column.SortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), element.GetAttribute("SortOrder"));
				}
			}
			finally { EndUpdate(); }
		}
		#endregion

		protected override void Dispose(bool disposing) {
			if(disposing) {
				CancelEditor();
				ToolTipController = null;
				DataSource = null;
			}
			base.Dispose(disposing);
		}
	}
}
