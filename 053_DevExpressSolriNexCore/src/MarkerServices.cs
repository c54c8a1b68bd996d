using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the markers and bookmarks (SolriNex.Markers). The work is done by
	/// the marker engine that a system plug-in registers (SolriNex.Interfaces.RegisterMarkerEngine);
	/// while none is registered there are no markers and a drop drops nothing.
	/// </summary>
	public sealed class MarkerServices : Service, IEnumerable
	{
		internal MarkerServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Markers"; }
		}

		static IMarkerEngine Engine
		{
			get { return SolriNex.Interfaces == null ? null : SolriNex.Interfaces.MarkerEngine; }
		}

		public IEnumerator GetEnumerator()
		{
			if (Engine == null)
				return new IMarker[0].GetEnumerator();
			return Engine.GetEnumerator();
		}

		public IMarker Drop(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
		{
			if (Engine == null || document == null)
				return null;
			return Engine.Drop(document, line, column, style, lifeSpan, hidden, undoable);
		}

		public IMarker Drop(TextDocument document, SourcePoint position, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
		{
			return Drop(document, position.Line, position.Offset, style, lifeSpan, hidden, undoable);
		}

		/// <summary>
		/// Drops a standard, undoable marker at the position.
		/// </summary>
		public IMarker Drop(TextDocument document, SourcePoint position)
		{
			return Drop(document, position, MarkerStyle.Standard, 0, false, true);
		}

		/// <summary>
		/// Drops an undoable marker at the line and column of the active document.
		/// </summary>
		public IMarker Drop(int line, int column, MarkerStyle style, int lifeSpan)
		{
			return Drop(SolriNex.Documents.ActiveTextDocument, line, column, style, lifeSpan, false, true);
		}

		/// <summary>
		/// Drops an undoable marker at the caret of the active view.
		/// </summary>
		public IMarker Drop(MarkerStyle style)
		{
			TextView view = SolriNex.TextViews.Active;
			if (view == null)
				return null;
			return Drop(view.TextDocument, view.Caret.Line, view.Caret.Offset, style, 0, false, true);
		}

		public ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
		{
			if (Engine == null || document == null)
				return null;
			return Engine.DropSelection(document, line, column, anchorLine, anchorColumn, style, lifeSpan, hidden, undoable);
		}

		/// <summary>
		/// Drops a marker that selects from start to end (the caret at the end) when collected.
		/// </summary>
		public ISelectionMarker DropSelection(TextDocument document, SourcePoint start, SourcePoint end, MarkerStyle style, bool undoable)
		{
			return DropSelection(document, end.Line, end.Offset, start.Line, start.Offset, style, 0, false, undoable);
		}

		/// <summary>
		/// Drops an undoable marker that keeps the active view's selection (its caret and anchor).
		/// </summary>
		public ISelectionMarker DropSelection()
		{
			TextView view = SolriNex.TextViews.Active;
			if (view == null)
				return null;
			int line = view.Caret.Line;
			int column = view.Caret.Offset;
			int anchorLine = line;
			int anchorColumn = column;
			if (view.Selection.Exists)
			{
				anchorLine = view.Selection.AnchorLine;
				anchorColumn = view.Selection.AnchorOffset;
			}
			return DropSelection(view.TextDocument, line, column, anchorLine, anchorColumn, MarkerStyle.Selection, 0, false, true);
		}

		public void Remove(IMarker marker)
		{
			if (Engine != null && marker != null)
				Engine.Remove(marker);
		}

		/// <summary>
		/// Takes the top marker off the stack and goes back to it.
		/// </summary>
		public IMarker Collect()
		{
			return Engine == null ? null : Engine.Collect();
		}

		/// <summary>
		/// Goes to the top marker and leaves a marker where the caret was in its place.
		/// </summary>
		public IMarker Swap()
		{
			return Engine == null ? null : Engine.Swap();
		}

		public void AddBookmark(TextDocument document, int line, int column)
		{
			if (Engine != null && document != null)
				Engine.AddBookmark(document, line, column);
		}

		public void ToggleBookmark(string indexName, TextDocument document, int line, int column)
		{
			if (Engine != null && document != null)
				Engine.ToggleBookmark(indexName, document, line, column);
		}

		public void GotoBookmark(string indexName)
		{
			if (Engine != null)
				Engine.GotoBookmark(indexName);
		}

		public void GotoNextBookmark()
		{
			if (Engine != null)
				Engine.GotoNextBookmark();
		}

		public void GotoPreviousBookmark()
		{
			if (Engine != null)
				Engine.GotoPreviousBookmark();
		}

		public void RemoveBookmark(string indexName)
		{
			if (Engine != null)
				Engine.RemoveBookmark(indexName);
		}

		/// <summary>
		/// The number of markers on the stack.
		/// </summary>
		public int Count
		{
			get { return Engine == null ? 0 : Engine.Count; }
		}

		/// <summary>
		/// The marker on top of the stack, the one Collect goes back to; null when there is none.
		/// </summary>
		public IMarker Top
		{
			get { return Engine == null ? null : Engine.Top; }
		}
	}
}
