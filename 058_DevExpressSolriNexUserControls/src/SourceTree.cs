using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// A tree list of an element tree (a file's, or any element's): one node an element, with the
	/// element as its Tag and its text in the first column. Comments, XML doc comments, attributes
	/// and detail nodes are shown as the Show properties say, each kind drawn in its own colors.
	/// With SelectCodeOnFocus the focused node's element is selected in the active view; with
	/// TrackActiveNode the node of the element at the caret is focused as the caret moves.
	/// </summary>
	public class SourceTree : TreeList
	{
		Color _PlainTextColor = SystemColors.WindowText;
		Color _PlainTextBackgroundColor = SystemColors.Window;
		Color _CommentTextColor = SystemColors.WindowText;
		Color _CommentBackgroundColor = SystemColors.Window;
		Color _XmlDocCommentTextColor = SystemColors.WindowText;
		Color _XmlDocCommentBackgroundColor = SystemColors.Window;
		Color _AttributeTextColor = SystemColors.WindowText;
		Color _AttributeBackgroundColor = SystemColors.Window;
		Color _DetailTextColor = Color.Blue;
		Color _DetailBackgroundColor = SystemColors.Window;
		bool _SelectCodeOnFocus;
		bool _ShowAttributes = true;
		bool _ShowComments = true;
		bool _ShowDetailNodes = true;
		bool _ShowXmlDocComments = true;
		bool _TrackActiveNode;
		LanguageElement _Root;

		/// <summary>
		/// Raised as a node's cell is drawn (after the tree has drawn the element in its colors).
		/// </summary>
		public new event CustomDrawNodeCellEventHandler CustomDrawNodeCell;

		public SourceTree()
		{
			TreeListColumn column = Columns.Add();
			column.Caption = "Element";
			column.VisibleIndex = 0;
			base.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(SourceTree_CustomDrawNodeCell);
			FocusedNodeChanged += new FocusedNodeChangedEventHandler(SourceTree_FocusedNodeChanged);
			EventNexus.CaretMoved += new CaretMovedEventHandler(EventNexus_CaretMoved);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				EventNexus.CaretMoved -= new CaretMovedEventHandler(EventNexus_CaretMoved);
			base.Dispose(disposing);
		}

		#region Loading
		bool IsShown(LanguageElement element)
		{
			if (element is XmlDocComment)
				return _ShowXmlDocComments;
			if (element is Comment)
				return _ShowComments;
			if (element is AttributeSection || element is DevExpress.SolriNex.StructuralParser.Attribute)
				return _ShowAttributes;
			return true;
		}
		static string GetElementText(LanguageElement element)
		{
			string text = element.ToString();
			return String.IsNullOrEmpty(text) ? element.ElementType.ToString() : text;
		}
		void AddChildren(LanguageElement element, TreeListNode node)
		{
			if (_ShowDetailNodes)
				for (int i = 0; i < element.DetailNodeCount; i++)
					AddElement(element.DetailNodes[i] as LanguageElement, node);
			for (int i = 0; i < element.NodeCount; i++)
				AddElement(element.Nodes[i] as LanguageElement, node);
		}
		void AddElement(LanguageElement element, TreeListNode parentNode)
		{
			if (element == null || !IsShown(element))
				return;
			TreeListNode node = AppendNode(new object[] { GetElementText(element) }, parentNode);
			node.Tag = element;
			AddChildren(element, node);
		}
		TreeListNode FindNode(TreeListNodes nodes, LanguageElement element)
		{
			foreach (TreeListNode node in nodes)
			{
				if (node.Tag == element)
					return node;
				TreeListNode found = FindNode(node.Nodes, element);
				if (found != null)
					return found;
			}
			return null;
		}
		/// <summary>
		/// Shows the element and what it holds in place of what the tree showed; expandAll opens
		/// every node, else only the element's.
		/// </summary>
		public void LoadElement(LanguageElement element, bool expandAll)
		{
			BeginUpdate();
			try
			{
				ClearNodes();
				_Root = element;
				AddElement(element, null);
				if (expandAll)
					ExpandAll();
				else if (Nodes.FirstNode != null)
					Nodes.FirstNode.Expanded = true;
			}
			finally
			{
				EndUpdate();
			}
		}
		/// <summary>
		/// Shows again what the element holds, after it was parsed again; the whole tree when the
		/// element is not shown.
		/// </summary>
		public void ReloadElement(LanguageElement element, bool expandAll)
		{
			TreeListNode node = element == null ? null : FindNode(Nodes, element);
			if (node == null)
			{
				LoadElement(_Root, expandAll);
				return;
			}
			BeginUpdate();
			try
			{
				while (node.Nodes.FirstNode != null)
					DeleteNode(node.Nodes.FirstNode);
				node.SetValue(0, GetElementText(element));
				AddChildren(element, node);
				if (expandAll)
					node.ExpandAll();
			}
			finally
			{
				EndUpdate();
			}
		}
		/// <summary>
		/// Shows the element tree of the active document (nothing when none is active).
		/// </summary>
		public void LoadElementsForActiveDocument(bool expandAll)
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents == null ? null : DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			LoadElement(document == null ? null : document.FileNode, expandAll);
		}
		/// <summary>
		/// The element a node stands for.
		/// </summary>
		public LanguageElement GetElement(TreeListNode node)
		{
			return node == null ? null : node.Tag as LanguageElement;
		}
		#endregion

		#region Colors and drawing
		/// <summary>
		/// Applies the plain text colors to the rows and the tree's background.
		/// </summary>
		public void InitializeColors()
		{
			BackColor = _PlainTextBackgroundColor;
			Appearance.Row.ForeColor = _PlainTextColor;
			Appearance.Row.BackColor = _PlainTextBackgroundColor;
		}
		void GetColors(TreeListNode node, out Color textColor, out Color backgroundColor)
		{
			LanguageElement element = GetElement(node);
			if (element is XmlDocComment)
			{
				textColor = _XmlDocCommentTextColor;
				backgroundColor = _XmlDocCommentBackgroundColor;
			}
			else if (element is Comment)
			{
				textColor = _CommentTextColor;
				backgroundColor = _CommentBackgroundColor;
			}
			else if (element is AttributeSection || element is DevExpress.SolriNex.StructuralParser.Attribute)
			{
				textColor = _AttributeTextColor;
				backgroundColor = _AttributeBackgroundColor;
			}
			else if (element != null && element.IsDetailNode)
			{
				textColor = _DetailTextColor;
				backgroundColor = _DetailBackgroundColor;
			}
			else
			{
				textColor = _PlainTextColor;
				backgroundColor = _PlainTextBackgroundColor;
			}
		}
		void SourceTree_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
		{
			RaiseCustomDrawNodeCell(e);
		}
		/// <summary>
		/// Draws a node's cell: the element's text in the colors of its kind, then hands the event
		/// to the tree's CustomDrawNodeCell handlers.
		/// </summary>
		protected virtual void RaiseCustomDrawNodeCell(CustomDrawNodeCellEventArgs e)
		{
			Color textColor;
			Color backgroundColor;
			GetColors(e.Node, out textColor, out backgroundColor);
			using (Brush background = new SolidBrush(backgroundColor))
				e.Graphics.FillRectangle(background, e.Bounds);
			using (Brush text = new SolidBrush(textColor))
				e.Graphics.DrawString(e.CellText, Font, text, e.Bounds);
			e.Handled = true;
			RaiseCustomDrawNodeCellFromTreeList(e);
		}
		/// <summary>
		/// Hands a node cell's drawing to the tree's CustomDrawNodeCell handlers.
		/// </summary>
		protected void RaiseCustomDrawNodeCellFromTreeList(CustomDrawNodeCellEventArgs e)
		{
			if (CustomDrawNodeCell != null)
				CustomDrawNodeCell(this, e);
		}
		#endregion

		#region Following the editor
		void SourceTree_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			LanguageElement element = GetElement(e.Node);
			if (!_SelectCodeOnFocus || element == null || !Focused)
				return;
			TextView view = DevExpress.SolriNex.Core.SolriNex.TextViews == null ? null : DevExpress.SolriNex.Core.SolriNex.TextViews.Active;
			if (view != null && !element.Range.IsEmpty)
				view.Selection.Set(element.Range);
		}
		void EventNexus_CaretMoved(CaretMovedEventArgs ea)
		{
			if (!_TrackActiveNode || Focused || DevExpress.SolriNex.Core.SolriNex.Source == null)
				return;
			// The innermost element at the caret that the tree shows.
			for (LanguageElement element = DevExpress.SolriNex.Core.SolriNex.Source.Active; element != null; element = element.Parent)
			{
				TreeListNode node = FindNode(Nodes, element);
				if (node == null)
					continue;
				if (node != FocusedNode)
					SetFocusedNode(node);
				return;
			}
		}
		#endregion

		#region Properties
		public Color PlainTextColor
		{
			get { return _PlainTextColor; }
			set { _PlainTextColor = value; }
		}
		public Color PlainTextBackgroundColor
		{
			get { return _PlainTextBackgroundColor; }
			set { _PlainTextBackgroundColor = value; }
		}
		public Color CommentTextColor
		{
			get { return _CommentTextColor; }
			set { _CommentTextColor = value; }
		}
		public Color CommentBackgroundColor
		{
			get { return _CommentBackgroundColor; }
			set { _CommentBackgroundColor = value; }
		}
		public Color XmlDocCommentTextColor
		{
			get { return _XmlDocCommentTextColor; }
			set { _XmlDocCommentTextColor = value; }
		}
		public Color XmlDocCommentBackgroundColor
		{
			get { return _XmlDocCommentBackgroundColor; }
			set { _XmlDocCommentBackgroundColor = value; }
		}
		public Color AttributeTextColor
		{
			get { return _AttributeTextColor; }
			set { _AttributeTextColor = value; }
		}
		public Color AttributeBackgroundColor
		{
			get { return _AttributeBackgroundColor; }
			set { _AttributeBackgroundColor = value; }
		}
		public Color DetailTextColor
		{
			get { return _DetailTextColor; }
			set { _DetailTextColor = value; }
		}
		public Color DetailBackgroundColor
		{
			get { return _DetailBackgroundColor; }
			set { _DetailBackgroundColor = value; }
		}
		public bool SelectCodeOnFocus
		{
			get { return _SelectCodeOnFocus; }
			set { _SelectCodeOnFocus = value; }
		}
		/// <summary>
		/// Setting one of the Show properties shows the tree again.
		/// </summary>
		public bool ShowAttributes
		{
			get { return _ShowAttributes; }
			set { _ShowAttributes = value; Reload(); }
		}
		public bool ShowComments
		{
			get { return _ShowComments; }
			set { _ShowComments = value; Reload(); }
		}
		public bool ShowDetailNodes
		{
			get { return _ShowDetailNodes; }
			set { _ShowDetailNodes = value; Reload(); }
		}
		public bool ShowXmlDocComments
		{
			get { return _ShowXmlDocComments; }
			set { _ShowXmlDocComments = value; Reload(); }
		}
		void Reload()
		{
			if (_Root != null)
				LoadElement(_Root, false);
		}
		public bool TrackActiveNode
		{
			get { return _TrackActiveNode; }
			set { _TrackActiveNode = value; }
		}
		#endregion
	}
}
