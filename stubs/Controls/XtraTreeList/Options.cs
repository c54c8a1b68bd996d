// Stand-in for the control suite's tree list settings (DevExpress.ZenmeRix.Controls.XtraTreeList): behaviour, view,
// selection and menu options, the appearances of its parts, and the set of selected nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	public abstract class TreeListOptions {
		/// <summary>
		/// Options raise Changed with empty arguments, so a handler cannot tell which option
		/// changed or what its old and new values were; DevExpress options report the option's name
		/// and both values.
		/// </summary>
		internal event EventHandler Changed;
		protected bool Set(ref bool field, bool value) {
			if(field == value) return false;
			field = value;
			if(Changed != null) Changed(this, EventArgs.Empty);
			return true;
		}
	}

	public class TreeListOptionsBehavior : TreeListOptions {
		bool editable = true, showToolTips = true, keepSelectedOnClick = true, moveOnEdit = true, autoNodeHeight = true, smartMouseHover = true,
			expandNodeOnDrag = true, dragNodes, closeEditorOnLostFocus = true, immediateEditor = true, autoSelectAllInEditor = true,
			autoPopulateColumns = true, autoChangeParent = true, allowExpandOnDblClick = true, resizeNodes = true, enterMovesNextColumn;
		public bool Editable { get { return editable; } set { Set(ref editable, value); } }
		public bool ShowToolTips { get { return showToolTips; } set { Set(ref showToolTips, value); } }
		public bool KeepSelectedOnClick { get { return keepSelectedOnClick; } set { Set(ref keepSelectedOnClick, value); } }
		public bool MoveOnEdit { get { return moveOnEdit; } set { Set(ref moveOnEdit, value); } }
		public bool AutoNodeHeight { get { return autoNodeHeight; } set { Set(ref autoNodeHeight, value); } }
		public bool SmartMouseHover { get { return smartMouseHover; } set { Set(ref smartMouseHover, value); } }
		public bool ExpandNodeOnDrag { get { return expandNodeOnDrag; } set { Set(ref expandNodeOnDrag, value); } }
		public bool DragNodes { get { return dragNodes; } set { Set(ref dragNodes, value); } }
		public bool CloseEditorOnLostFocus { get { return closeEditorOnLostFocus; } set { Set(ref closeEditorOnLostFocus, value); } }
		public bool ImmediateEditor { get { return immediateEditor; } set { Set(ref immediateEditor, value); } }
		public bool AutoSelectAllInEditor { get { return autoSelectAllInEditor; } set { Set(ref autoSelectAllInEditor, value); } }
		public bool AutoPopulateColumns { get { return autoPopulateColumns; } set { Set(ref autoPopulateColumns, value); } }
		public bool AutoChangeParent { get { return autoChangeParent; } set { Set(ref autoChangeParent, value); } }
		public bool AllowExpandOnDblClick { get { return allowExpandOnDblClick; } set { Set(ref allowExpandOnDblClick, value); } }
		public bool ResizeNodes { get { return resizeNodes; } set { Set(ref resizeNodes, value); } }
		public bool EnterMovesNextColumn { get { return enterMovesNextColumn; } set { Set(ref enterMovesNextColumn, value); } }
	}

	public class TreeListOptionsView : TreeListOptions {
		bool showIndicator = true, showHorzLines = true, showColumns = true, showVertLines = true, showRoot = true, showFocusedFrame = true,
			showButtons = true, autoWidth = true, showPreview, autoCalcPreviewLineCount;
		public bool ShowIndicator { get { return showIndicator; } set { Set(ref showIndicator, value); } }
		public bool ShowHorzLines { get { return showHorzLines; } set { Set(ref showHorzLines, value); } }
		public bool ShowColumns { get { return showColumns; } set { Set(ref showColumns, value); } }
		public bool ShowVertLines { get { return showVertLines; } set { Set(ref showVertLines, value); } }
		public bool ShowRoot { get { return showRoot; } set { Set(ref showRoot, value); } }
		public bool ShowFocusedFrame { get { return showFocusedFrame; } set { Set(ref showFocusedFrame, value); } }
		public bool ShowButtons { get { return showButtons; } set { Set(ref showButtons, value); } }
		public bool AutoWidth { get { return autoWidth; } set { Set(ref autoWidth, value); } }
		public bool ShowPreview { get { return showPreview; } set { Set(ref showPreview, value); } }
		public bool AutoCalcPreviewLineCount { get { return autoCalcPreviewLineCount; } set { Set(ref autoCalcPreviewLineCount, value); } }
	}

	public class TreeListOptionsSelection : TreeListOptions {
		bool multiSelect, useIndicatorForSelection, enableAppearanceFocusedCell = true, enableAppearanceFocusedRow = true;
		public bool MultiSelect { get { return multiSelect; } set { Set(ref multiSelect, value); } }
		public bool UseIndicatorForSelection { get { return useIndicatorForSelection; } set { Set(ref useIndicatorForSelection, value); } }
		public bool EnableAppearanceFocusedCell { get { return enableAppearanceFocusedCell; } set { Set(ref enableAppearanceFocusedCell, value); } }
		public bool EnableAppearanceFocusedRow { get { return enableAppearanceFocusedRow; } set { Set(ref enableAppearanceFocusedRow, value); } }
	}

	/// <summary>
	/// Whether right-clicks on the column headers and the footer open the tree list's menus.
	/// </summary>
	public class TreeListOptionsMenu : TreeListOptions {
		bool enableColumnMenu = true, enableFooterMenu = true;
		public bool EnableColumnMenu { get { return enableColumnMenu; } set { Set(ref enableColumnMenu, value); } }
		public bool EnableFooterMenu { get { return enableFooterMenu; } set { Set(ref enableFooterMenu, value); } }
	}

	/// <summary>
	/// The appearances of the parts of a tree list; each falls back to Row.
	/// </summary>
	public class TreeListAppearanceCollection {
		/// <summary>
		/// Only eight appearances exist here. The DevExpress collection also holds others, such as
		/// EvenRow, OddRow and FooterPanel, and none of those can be set in this stub.
		/// </summary>
		readonly AppearanceObject row, focusedCell, focusedRow, selectedRow, horzLine, treeLine, empty, headerPanel;
		internal event EventHandler Changed;
		public TreeListAppearanceCollection() {
			row = Create(null);
			focusedCell = Create(row);
			focusedRow = Create(row);
			selectedRow = Create(row);
			horzLine = Create(null);
			treeLine = Create(null);
			empty = Create(null);
			headerPanel = Create(null);
		}
		AppearanceObject Create(AppearanceObject parent) {
			AppearanceObject appearance = new AppearanceObject(parent);
			appearance.Changed += delegate { if(Changed != null) Changed(this, EventArgs.Empty); };
			return appearance;
		}
		public AppearanceObject Row { get { return row; } }
		public AppearanceObject FocusedCell { get { return focusedCell; } }
		public AppearanceObject FocusedRow { get { return focusedRow; } }
		public AppearanceObject SelectedRow { get { return selectedRow; } }
		public AppearanceObject HorzLine { get { return horzLine; } }
		public AppearanceObject TreeLine { get { return treeLine; } }
		public AppearanceObject Empty { get { return empty; } }
		public AppearanceObject HeaderPanel { get { return headerPanel; } }
	}

	/// <summary>
	/// The selected nodes, in the order they were selected.
	/// </summary>
	public class TreeListMultiSelection : IEnumerable {
		readonly TreeList treeList;
		readonly List<TreeListNode> nodes = new List<TreeListNode>();
		internal TreeListMultiSelection(TreeList treeList) { this.treeList = treeList; }
		public int Count { get { return nodes.Count; } }
		public TreeListNode this[int index] { get { return nodes[index]; } }
		public bool Contains(TreeListNode node) { return nodes.Contains(node); }
		public void Add(TreeListNode node) {
			if(node == null || nodes.Contains(node)) return;
			nodes.Add(node);
			treeList.OnSelectionChanged();
		}
		public void Remove(TreeListNode node) { if(nodes.Remove(node)) treeList.OnSelectionChanged(); }
		public void Clear() {
			if(nodes.Count == 0) return;
			nodes.Clear();
			treeList.OnSelectionChanged();
		}
		/// <summary>
		/// Makes the node the only selected one.
		/// </summary>
		public void Set(TreeListNode node) {
			nodes.Clear();
			if(node != null) nodes.Add(node);
			treeList.OnSelectionChanged();
		}
		internal void RemoveCore(TreeListNode node) { nodes.Remove(node); }
		public IEnumerator GetEnumerator() { return nodes.ToArray().GetEnumerator(); }
	}
}
