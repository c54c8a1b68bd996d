using System;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The selection of a text view (TextView.Selection): the text from the anchor, where the
	/// selection began, to the active point, where the caret is. Lines and offsets count from 1;
	/// view columns are display columns, tabs expanded. Range runs from the anchor to the active
	/// point; LogicalRange from the top to the bottom.
	/// </summary>
	public class TextViewSelection : DisposableObject
	{
		private TextView _TextView;

		/// <summary>
		/// A selection kept in two edit points, so it follows the edits until it is restored.
		/// </summary>
		private class SavedSelection : ISavedSelection
		{
			private TextView _TextView;
			private EditPoint _Anchor;
			private EditPoint _Active;
			private TextSelectionMode _Mode;

			public SavedSelection(TextViewSelection selection)
			{
				_TextView = selection._TextView;
				TextDocument document = _TextView.TextDocument;
				_Anchor = SolriNex.EditPoints.New(document, selection.AnchorSourcePoint, "Saved selection anchor");
				_Active = SolriNex.EditPoints.New(document, selection.ActiveSourcePoint, "Saved selection active point");
				_Anchor.IsAnchorable = true;
				_Active.IsAnchorable = true;
				_Mode = selection.Mode;
			}
			public void Restore()
			{
				if (_Anchor == null || _TextView.IsDisposed)
					return;
				_TextView.Selection.Mode = _Mode;
				_TextView.Selection.Set(_Anchor.ToSourcePoint(), _Active.ToSourcePoint());
			}
			public void Dispose()
			{
				if (_Anchor == null)
					return;
				_Anchor.Dispose();
				_Active.Dispose();
				_Anchor = null;
				_Active = null;
			}
			public TextView TextView
			{
				get { return _TextView; }
			}
		}

		public TextViewSelection(TextView textView)
		{
			if (textView == null)
				throw new ArgumentNullException("textView");
			_TextView = textView;
		}

		protected override void Dispose(bool disposing)
		{
			_TextView = null;
		}

		private IVsTextView VsTextView
		{
			get
			{
				if (_TextView == null)
					throw new ObjectDisposedException("TextViewSelection");
				return _TextView.VsTextView;
			}
		}
		private TextDocument Document
		{
			get { return _TextView.TextDocument; }
		}

		#region Reading
		/// <summary>
		/// The anchor and the active point, 1-based.
		/// </summary>
		public void Get(out int anchorLine, out int anchorOffset, out int activeLine, out int activeOffset)
		{
			Marshal.ThrowExceptionForHR(VsTextView.GetSelection(out anchorLine, out anchorOffset, out activeLine, out activeOffset));
			anchorLine++;
			anchorOffset++;
			activeLine++;
			activeOffset++;
		}
		/// <summary>
		/// The character positions of the anchor and the active point in the buffer.
		/// </summary>
		public void Get(out int anchorPosition, out int activePosition)
		{
			anchorPosition = Document.GetPosition(AnchorSourcePoint);
			activePosition = Document.GetPosition(ActiveSourcePoint);
		}
		public bool Contains(SourcePoint point)
		{
			return Exists && LogicalRange.Contains(point);
		}
		public bool Contains(SourceRange range)
		{
			return Exists && LogicalRange.Contains(range);
		}
		public ISavedSelection Save()
		{
			return new SavedSelection(this);
		}
		private int ViewColumn(SourcePoint point)
		{
			return Document.OffsetToTabColumn(point.Line, point.Offset);
		}

		private SourcePoint AnchorSourcePoint
		{
			get
			{
				int anchorLine, anchorOffset, activeLine, activeOffset;
				Get(out anchorLine, out anchorOffset, out activeLine, out activeOffset);
				return new SourcePoint(anchorLine, anchorOffset);
			}
		}
		public SourcePoint ActiveSourcePoint
		{
			get
			{
				int anchorLine, anchorOffset, activeLine, activeOffset;
				Get(out anchorLine, out anchorOffset, out activeLine, out activeOffset);
				return new SourcePoint(activeLine, activeOffset);
			}
		}
		/// <summary>
		/// From the anchor to the active point.
		/// </summary>
		public SourceRange Range
		{
			get
			{
				int anchorLine, anchorOffset, activeLine, activeOffset;
				Get(out anchorLine, out anchorOffset, out activeLine, out activeOffset);
				return new SourceRange(anchorLine, anchorOffset, activeLine, activeOffset);
			}
		}
		/// <summary>
		/// From the top to the bottom of the selection.
		/// </summary>
		public SourceRange LogicalRange
		{
			get { return Range.LogicalRange; }
		}
		public SourcePoint StartSourcePoint
		{
			get { return LogicalRange.Start; }
		}
		public SourcePoint EndSourcePoint
		{
			get { return LogicalRange.End; }
		}
		/// <summary>
		/// True when the selection holds text; an empty selection is only the caret.
		/// </summary>
		public bool Exists
		{
			get { return !Range.IsPoint; }
		}
		public bool AnchorIsAtEnd
		{
			get
			{
				SourceRange range = Range;
				return range.Start > range.End;
			}
		}
		public bool AnchorIsAtStart
		{
			get { return !AnchorIsAtEnd; }
		}
		public int AnchorLine
		{
			get { return AnchorSourcePoint.Line; }
		}
		public int AnchorOffset
		{
			get { return AnchorSourcePoint.Offset; }
		}
		public int AnchorViewColumn
		{
			get { return ViewColumn(AnchorSourcePoint); }
		}
		public int StartLine
		{
			get { return StartSourcePoint.Line; }
		}
		public int EndLine
		{
			get { return EndSourcePoint.Line; }
		}
		public int StartViewColumn
		{
			get { return ViewColumn(StartSourcePoint); }
		}
		public int EndViewColumn
		{
			get { return ViewColumn(EndSourcePoint); }
		}
		/// <summary>
		/// The number of lines the selection touches.
		/// </summary>
		public int Height
		{
			get { return LogicalRange.LineCount; }
		}
		/// <summary>
		/// The character position of the top of the selection in the buffer.
		/// </summary>
		public int StartPosition
		{
			get { return Document.GetPosition(StartSourcePoint); }
		}
		public string Text
		{
			get
			{
				string text;
				Marshal.ThrowExceptionForHR(VsTextView.GetSelectedText(out text));
				return text;
			}
		}
		public string[] Lines
		{
			get { return Text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None); }
		}
		public TextSelectionMode Mode
		{
			get { return VsTextView.GetSelectionMode() == TextSelMode.SM_BOX ? TextSelectionMode.Box : TextSelectionMode.Stream; }
			set { Marshal.ThrowExceptionForHR(VsTextView.SetSelectionMode(value == TextSelectionMode.Box ? TextSelMode.SM_BOX : TextSelMode.SM_STREAM)); }
		}
		public TextDocument TextDocument
		{
			get { return Document; }
		}
		#endregion

		#region Changing
		/// <summary>
		/// Selects from the anchor to the active point, 1-based; the caret goes to the active
		/// point.
		/// </summary>
		public void Set(int anchorLine, int anchorOffset, int activeLine, int activeOffset)
		{
			Marshal.ThrowExceptionForHR(VsTextView.SetSelection(anchorLine - 1, anchorOffset - 1, activeLine - 1, activeOffset - 1));
		}
		public void Set(SourcePoint anchor, SourcePoint active)
		{
			Set(anchor.Line, anchor.Offset, active.Line, active.Offset);
		}
		public void Set(SourcePoint anchor, SourcePoint active, bool ensureVisible)
		{
			Set(anchor, active);
			if (ensureVisible)
				_TextView.EnsureSpanIsVisible(anchor, active);
		}
		public void Set(int anchorLine, int anchorOffset, int activeLine, int activeOffset, bool ensureVisible)
		{
			Set(new SourcePoint(anchorLine, anchorOffset), new SourcePoint(activeLine, activeOffset), ensureVisible);
		}
		public void Set(SourceRange range)
		{
			Set(range.Start, range.End);
		}
		public void Set(SourceRange range, bool ensureVisible)
		{
			Set(range.Start, range.End, ensureVisible);
		}
		/// <summary>
		/// Selects between two character positions of the buffer (see Get).
		/// </summary>
		public void Set(int anchorPosition, int activePosition)
		{
			Set(Document.GetPoint(anchorPosition), Document.GetPoint(activePosition));
		}
		/// <summary>
		/// Moves the top of the selection to the view column of line, keeping the bottom.
		/// </summary>
		public void SetStart(int line, int viewColumn)
		{
			Set(new SourcePoint(line, Document.TabColumnToOffset(line, viewColumn)), EndSourcePoint);
		}
		/// <summary>
		/// Moves the bottom of the selection to the view column of line, keeping the top.
		/// </summary>
		public void SetEnd(int line, int viewColumn)
		{
			Set(StartSourcePoint, new SourcePoint(line, Document.TabColumnToOffset(line, viewColumn)));
		}
		/// <summary>
		/// Leaves the caret where it is and selects nothing.
		/// </summary>
		public void Clear()
		{
			SourcePoint active = ActiveSourcePoint;
			Set(active, active);
		}
		public void SwapPoints()
		{
			SourceRange range = Range;
			Set(range.End, range.Start);
		}
		/// <summary>
		/// Deletes the selected text.
		/// </summary>
		public void Delete()
		{
			SourceRange range = LogicalRange;
			if (range.IsPoint)
				return;
			Document.DeleteText(range);
			Set(range.Start, range.Start);
		}
		/// <summary>
		/// Widens the selection to whole lines: from the start of its top line to the start of
		/// the line after its bottom line (a bottom at the start of a line stays there). The
		/// direction is kept.
		/// </summary>
		public void ExtendToWholeLines()
		{
			SourceRange range = LogicalRange;
			SourcePoint top = new SourcePoint(range.Start.Line, 1);
			SourcePoint bottom = range.End;
			if (bottom.Offset != 1 || bottom.Line == top.Line)
				bottom = bottom.Line < Document.LineCount ? new SourcePoint(bottom.Line + 1, 1) : new SourcePoint(bottom.Line, Document.GetLineLength(bottom.Line) + 1);
			if (AnchorIsAtEnd)
				Set(bottom, top);
			else
				Set(top, bottom);
		}
		/// <summary>
		/// Widens the selection over the white space right before and after it on its lines.
		/// </summary>
		public void ExtendToIncludeWhitespace()
		{
			SourceRange range = LogicalRange;
			string topLine = Document.GetLine(range.Start.Line);
			int start = Math.Min(range.Start.Offset, topLine.Length + 1);
			while (start > 1 && Char.IsWhiteSpace(topLine[start - 2]))
				start--;
			string bottomLine = Document.GetLine(range.End.Line);
			int end = Math.Min(range.End.Offset, bottomLine.Length + 1);
			while (end <= bottomLine.Length && Char.IsWhiteSpace(bottomLine[end - 1]))
				end++;
			SourcePoint top = new SourcePoint(range.Start.Line, start);
			SourcePoint bottom = new SourcePoint(range.End.Line, end);
			if (AnchorIsAtEnd)
				Set(bottom, top);
			else
				Set(top, bottom);
		}
		#endregion
	}
}
