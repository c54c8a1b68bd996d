using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the active selection (SolriNex.Selection).
	/// </summary>
	public sealed class SelectionServices : Service
	{
		internal SelectionServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Selection"; }
		}

		/// <summary>
		/// The active document's selection; null when no document is active.
		/// </summary>
		public TextSelection Active
		{
			get
			{
				Document document = SolriNex.Documents.Active;
				return document == null ? null : new TextSelection(document);
			}
		}

		/// <summary>
		/// The active document's selection, saved to be put back (Restore); null when no document
		/// is active.
		/// </summary>
		public SelectionState Save()
		{
			return SelectionState.CreateFromActiveDocument();
		}

		public void Restore(SelectionState state)
		{
			if (state != null)
				state.Restore();
		}

		/// <summary>
		/// Selects in the active document from the start to the end (the caret ends at the end).
		/// </summary>
		public void SelectRange(int startLine, int startOffset, int endLine, int endOffset)
		{
			TextSelection selection = Active;
			if (selection != null)
				selection.Select(startLine, startOffset, endLine, endOffset);
		}

		/// <summary>
		/// Selects in the given selection's document from the start to the end.
		/// </summary>
		public void SelectRange(int startLine, int startOffset, int endLine, int endOffset, TextSelection selection)
		{
			if (selection != null)
				selection.Select(startLine, startOffset, endLine, endOffset);
		}

		/// <summary>
		/// Selects the word at the caret of the active view.
		/// </summary>
		public void SelectWord()
		{
			TextView view = SolriNex.Documents.ActiveTextView;
			Word word;
			if (view != null && view.GetWordAt(view.Caret.SourcePoint, out word) == GetWordResult.Success)
				view.Selection.Set(word.Range);
		}

		/// <summary>
		/// The text of the active selection; setting it replaces the selected text.
		/// </summary>
		public string Text
		{
			get
			{
				TextSelection selection = Active;
				return selection == null ? String.Empty : selection.Text;
			}
			set
			{
				TextSelection selection = Active;
				if (selection != null)
					selection.Text = value;
			}
		}

		/// <summary>
		/// Selects from the caret to the top marker (left on the stack) when it is in the active
		/// document; the caret ends at the marker.
		/// </summary>
		public void SelectToMarker()
		{
			IMarker marker = SolriNex.Markers.Top;
			TextView view = SolriNex.Documents.ActiveTextView;
			if (marker == null || view == null || marker.TextDocument != view.TextDocument)
				return;
			view.Selection.Set(view.Caret.SourcePoint, new SourcePoint(marker.Line, marker.Offset));
		}

		/// <summary>
		/// True when the active view has a selection that is more than a point.
		/// </summary>
		public bool Exists
		{
			get
			{
				TextView view = SolriNex.Documents.ActiveTextView;
				return view != null && view.Selection != null && view.Selection.Exists;
			}
		}

		/// <summary>
		/// What the active view's selection takes: nothing, part of a line, one whole line, whole
		/// lines, or lines of which the first or the last is not whole.
		/// </summary>
		public SelectedState State
		{
			get
			{
				if (!Exists)
					return SelectedState.NoSelection;
				SourceRange range = SolriNex.Documents.ActiveTextView.Selection.Range;
				SourcePoint top = range.Top;
				SourcePoint bottom = range.Bottom;
				if (top.Line == bottom.Line)
					return SelectedState.LineFragment;
				if (top.Offset != 1 || bottom.Offset != 1)
					return SelectedState.IncompleteMultiLine;
				return bottom.Line - top.Line == 1 ? SelectedState.WholeLine : SelectedState.MultipleLines;
			}
		}

		/// <summary>
		/// Selects from anchor to active in the host's document of the points (the caret ends at
		/// active).
		/// </summary>
		public void SelectRange(EnvDTE.TextPoint anchor, EnvDTE.TextPoint active)
		{
			EnvDTE.TextSelection selection = anchor.Parent.Selection;
			selection.MoveToPoint(anchor, false);
			selection.MoveToPoint(active, true);
		}
		/// <summary>
		/// Selects from start to end in the active document.
		/// </summary>
		public void SelectRange(SourcePoint start, SourcePoint end)
		{
			TextSelection selection = Active;
			if (selection != null)
				selection.SelectRange(start, end);
		}
		public void SelectRange(SourceRange range)
		{
			SelectRange(range.Start, range.End);
		}
	}
}
