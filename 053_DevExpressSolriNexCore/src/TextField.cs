/*
 * Tracks editable fields in a text document, each bounded by two EditPoints whose current and
 * recently recorded positions can be queried. TextFieldBase turns those points into ranges, hit
 * tests, selection on activation and repaint requests for the active view and its other view.
 * TextFields keeps TextField items in a list that is re-sorted by start position only when it is
 * read after an Add. It finds the field at a point by binary search with TextFieldFinder, and
 * TextFieldSorter defines the sort order. TextFieldTarget expands a named template on activation
 * and can report a saved column instead of its live position.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;
using System.Drawing;
using EnvDTE;
using Property = EnvDTE.Property;
using System.Collections;

namespace DevExpress.SolriNex.Core
{
	#region TextFieldBase
	/// <summary>
	/// Positions are read from the start and end points on each call, so ranges, containment and
	/// text follow the points wherever they currently sit. _Data holds a string whose meaning each
	/// subclass names.
	/// </summary>
	public abstract class TextFieldBase
	{
		private TextFieldType _TextFieldType;
		protected EditPoint _Start;
		protected EditPoint _End;
		private bool _ClearOnFirstActivation;
		private bool _WasActivated;
		protected string _Data;

		public TextFieldBase(EditPoint start, EditPoint end)
			: this(start, end, string.Empty)
		{
		}
		
		public TextFieldBase(EditPoint start, EditPoint end, string data)
			: this(start, end, data, TextFieldType.Normal)
		{
		}

		public TextFieldBase(EditPoint start, EditPoint end, string data, TextFieldType textFieldType)
			: this(start, end, data, textFieldType, false)
		{
		}

		public TextFieldBase(EditPoint start, EditPoint end, string data, TextFieldType textFieldType, bool clearOnFirstActivation)
		{
			_Start = start;
			_End = end;
			_Data = data;
			_TextFieldType = textFieldType;
			_ClearOnFirstActivation = clearOnFirstActivation;
			_WasActivated = false;
			// Both points get UseStoring enabled; WasRestored reports false for any point without
			// it.
			AnchorEditPoints();
		}
		private void AnchorEditPoints()
		{
			if (_Start != null)
				_Start.UseStoring = true;
			if (_End != null)
				_End.UseStoring = true;
		}

		/// <summary>
		/// The rectangle spans from the start point to the end point moved down one line height.
		/// For example, with start at (10,20), end at (50,20) and LineHeight 15, the result is at
		/// (10,20) with size 40x15. A null view, an empty range or an empty screen point gives
		/// Rectangle.Empty.
		/// </summary>
		private Rectangle GetRectangle(TextView view, SourceRange range)	// Start at top edge of start, bottom right corner end
		{
			if (view == null || range.IsEmpty)
				return Rectangle.Empty;
			Point pt = view.GetPoint(range.Start);
			Point pt2 = view.GetPoint(range.End);
			if (pt.IsEmpty || pt2.IsEmpty)
				return Rectangle.Empty;
			pt2.Offset(0, view.LineHeight);
			return new Rectangle(pt, new Size(pt2.X - pt.X, pt2.Y - pt.Y));
		}
		private void Invalidate(TextView view, SourceRange range, int border)
		{
			if (view == null)
				return;
			Rectangle rect = GetRectangle(view, range);
			// A border below 1 is raised to 1, so even border 0 repaints a pixel of margin. A
			// zero-width field gets a fixed 4-pixel margin instead; that choice is made from the
			// field's current Range.
			if (border < 1)
				border = 1;
			if (!Range.IsPoint)
				rect.Inflate(border, border);
			else
				rect.Inflate(4, 4);
			view.Invalidate(rect);
		}
		public virtual void Activate()
		{
			// A zero-width field only places the caret. A wider field is selected from Start to
			// End, which TextFieldTarget overrides.
			if (Range.IsPoint)
			{
				SolriNex.Caret.MoveTo(Range.End);
				return;
			}
			TextView view = SolriNex.TextViews.Active;
			if (view == null)
				return;
			TextViewSelection selection = view.Selection;
			if (selection == null)
				return;
			selection.Set(Start.Line, Start.Offset, End.Line, End.Offset);
		}
		public bool Contains(SourcePoint sourcePoint)
		{
			return Contains(sourcePoint.Line, sourcePoint.Offset);
		}
		/// <summary>
		/// The start is inclusive, while the end counts only when the end point is pushable. For a
		/// field (3,5)-(3,9), point (3,5) is inside; point (3,9) is inside only if EndIsPushable is
		/// true.
		/// </summary>
		public bool Contains(int line, int offset)
		{
			if (line < _Start.Line || (line == _Start.Line && offset < _Start.Offset))
				return false;
			if (line > _End.Line || (line == _End.Line && offset > _End.Offset))
				return false;
			if (line == _End.Line && offset == _End.Offset && !EndIsPushable)
				return false;
			return true;
		}
		public bool RecentRangeContains(SourcePoint sourcePoint)
		{
			return RecentRangeContains(sourcePoint.Line, sourcePoint.Offset);
		}
		/// <summary>
		/// Performs the same test against the positions the points recorded as recent; if either
		/// recorded point is empty, nothing is contained.
		/// </summary>
		public bool RecentRangeContains(int line, int offset)
		{
			SourcePoint startPoint = RecentStart;
			SourcePoint endPoint = RecentEnd;
			if (startPoint.IsEmpty || endPoint.IsEmpty)
				return false;

			if (line < startPoint.Line || (line == startPoint.Line && offset < startPoint.Offset))
				return false;
			if (line > endPoint.Line || (line == endPoint.Line && offset > endPoint.Offset))
				return false;
			if (line == endPoint.Line && offset == endPoint.Offset && !EndIsPushable)
				return false;
			return true;
		}
		public void Invalidate(TextView textView)
		{
			Invalidate(textView, 0);
		}
		public void Invalidate(TextView textView, int border)
		{
			Invalidate(textView, Range, border);
		}
		public void InvalidateRecentRange(TextView textView, int border)
		{
			// The area is built from the recent positions, but Invalidate still picks the margin
			// from the current Range.
			SourceRange range = new SourceRange(RecentStart.Line, RecentStart.Offset, RecentEnd.Line, RecentEnd.Offset);
			Invalidate(textView, range, border);
		}
		public void Invalidate()
		{
			Invalidate(0);
		}
		/// <summary>
		/// Repaints in the active view, and also in the view returned by GetOtherView when there is
		/// one. With no active view, nothing happens.
		/// </summary>
		public void Invalidate(int border)
		{
			TextView view = SolriNex.TextViews.Active;
			if (view == null)
				return;
			Invalidate(view, border);
			TextView otherView = view.GetOtherView();
			if (otherView != null)
				Invalidate(otherView, border);
		}
		public void InvalidateRecentRange()
		{
			InvalidateRecentRange(0);
		}
		public void InvalidateRecentRange(int border)
		{
			TextView view = SolriNex.TextViews.Active;
			if (view == null)
				return;
			InvalidateRecentRange(view, border);
			TextView otherView = view.GetOtherView();
			if (otherView != null)
				InvalidateRecentRange(otherView, border);
		}
		/// <summary>
		/// Once the end point is pushable, the end is counted by Contains and RecentRangeContains.
		/// </summary>
		public void MakeEndPointPushable()
		{
			_End.IsPushable = true;
		}
		public void MakeEndPointUnpushable()
		{
			_End.IsPushable = false;
		}
		public void MakeStartPointPushable()
		{
			_Start.IsPushable = true;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetTextFieldType(TextFieldType textFieldType)
		{
			_TextFieldType = textFieldType;
		}
		/// <summary>
		/// Deletes the text between the points. A missing start point, a missing document, an empty
		/// range or a zero-width range leaves the document untouched.
		/// </summary>
		public void Clear()
		{
			if (_Start == null)
				return;
			TextDocument doc = _Start.TextDocument;
			SourceRange range = Range;
			if (doc == null || range.IsEmpty || range.IsPoint)
				return;
			doc.DeleteText(range);
		}
		/// <summary>
		/// Text is read from the stored points rather than the virtual Start and End, so subclass
		/// overrides do not change it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string Text
		{
			get
			{
				if (_Start == null || _End == null || _Start.TextDocument == null)
					return string.Empty;
				TextDocument document = _Start.TextDocument;
				return document.GetText(_Start.ToSourcePoint(), _End.ToSourcePoint());
			}
		}
		public virtual SourcePoint End
		{
			get { return new SourcePoint(_End.Line, _End.Offset); }
		}
		public bool EndIsPushable
		{
			get { return _End.IsPushable; }
			set { _End.IsPushable = value; }
		}
		public SourceRange Range
		{
			get { return new SourceRange(_Start.Line, _Start.Offset, _End.Line, _End.Offset); }
		}
		public SourcePoint RecentEnd
		{
			get { return new SourcePoint(_End.RecentLine, _End.RecentOffset); }
		}
		public SourcePoint RecentStart
		{
			get { return new SourcePoint(_Start.RecentLine, _Start.RecentOffset); }
		}
		public virtual SourcePoint Start
		{
			get { return new SourcePoint(_Start.Line, _Start.Offset); }
		}
		public bool StartIsPushable
		{
			get { return _Start.IsPushable; }
			set { _Start.IsPushable = value; }
		}
		public TextFieldType TextFieldType
		{
			get { return _TextFieldType; }
		}
		public bool ClearOnFirstActivation
		{
			get { return _ClearOnFirstActivation; }
			set { _ClearOnFirstActivation = value; }
		}
		public bool WasActivated
		{
			get { return _WasActivated; }
			set { _WasActivated = value; }
		}
		/// <summary>
		/// True only when both points exist, both use storing and both report IsRestored.
		/// </summary>
		public bool WasRestored
		{
			get
			{
				if (_Start == null || !_Start.UseStoring || !_Start.IsRestored)
					return false;
				if (_End == null || !_End.UseStoring || !_End.IsRestored)
					return false;
				return true;
			}
		}
	}
	#endregion

	public class TextField : TextFieldBase
	{
		public TextField(EditPoint start, EditPoint end)
			: this(start, end, string.Empty)
		{
		}
		public TextField(EditPoint start, EditPoint end, string description)
			: this(start, end, description, TextFieldType.Normal)
		{
		}
		public TextField(EditPoint start, EditPoint end, string description, TextFieldType textFieldType)
			: base(start, end, description, textFieldType)
		{
		}
		public TextField(EditPoint start, EditPoint end, string description, TextFieldType textFieldType, bool clearOnFirstActivation)
			: base(start, end, description, textFieldType, clearOnFirstActivation)
		{
		}
		public string Description
		{
			get { return _Data; }
		}
	}

	/// <summary>
	/// Comparer for ArrayList.BinarySearch. It treats a field as equal to any point it contains, so
	/// the search lands on the field around the point; otherwise, the field's start decides which
	/// side the point falls on.
	/// </summary>
	public class TextFieldFinder : IComparer
	{
		private bool _UseRecentRanges;

		public TextFieldFinder()
		{
			_UseRecentRanges = false;
		}

		public TextFieldFinder(bool useRecentRanges)
		{
			_UseRecentRanges = useRecentRanges;
		}

		/// <summary>
		/// The field is tested with either its current or its recent range. Example: field
		/// (2,0)-(2,4) and point (5,1) are not contained, and the start is before the point, so the
		/// result is -1 and the search moves to later fields.
		/// </summary>
		public int Compare(TextField x, SourcePoint y)
		{
			if (_UseRecentRanges)
			{
				if (x.RecentRangeContains(y))
					return 0;
			}
			else if (x.Contains(y))
				return 0;
			SourcePoint xStart = x.Start;
			if (_UseRecentRanges)
				xStart = x.RecentStart;
			if ((xStart.Line < y.Line) || ((xStart.Line == y.Line) && (xStart.Offset < y.Offset)))
				return -1;
			return 1;
		}

		/// <summary>
		/// Accepts the field and point in either argument order but always passes the field first.
		/// Any other pair of types throws.
		/// </summary>
		public int Compare(object x, object y)
		{
			if (x is TextField)
			{
				TextField textField = (TextField)x;
				if (y is SourcePoint)
				{
					SourcePoint sourcePoint = (SourcePoint)y;
					return Compare(textField, sourcePoint);
				}
			}
			else if (y is TextField)
			{
				TextField textField = (TextField)y;
				if (x is SourcePoint)
				{
					SourcePoint sourcePoint = (SourcePoint)x;
					return Compare(textField, sourcePoint);
				}
			}
			throw new Exception("Can only compare TextFields with SourcePoints.");

		}
	}

	public class TextFields
	{
		private TextFieldFinder _FieldFinder = new TextFieldFinder();
		private TextFieldFinder _RecentFieldFinder = new TextFieldFinder(true);
		private TextFieldSorter _FieldSorter = new TextFieldSorter();
		private ArrayList _Fields = new ArrayList();
		/// <summary>
		/// Add sets this flag and the first read clears it while sorting, so a run of adds costs
		/// one sort.
		/// </summary>
		private bool _NeedToSort = false;

		/// <summary>
		/// Lets a field that ends exactly where the next one starts keep the point. Example: A
		/// (1,0)-(1,5), B (1,5)-(1,9) and point (1,5): if the search found B, A is chosen instead.
		/// </summary>
		private bool PreviousFieldIsActive(int index, SourcePoint sourcePoint)
		{
			// If there's a previous field, and the sourcePoint is directly
			// after it, here, the previous field is the fallback for key purposes.
			if (index <= 0)
				return false;
			TextField current = this[index];
			if (sourcePoint > current.Range.Start)
				return false;
			TextField previous = this[index - 1];
			if (sourcePoint != previous.Range.End)
				return false;
			return true;
		}

		private int GetFieldIndexAt(SourcePoint sourcePoint)
		{
			SortIfNecessary();
			int index = _Fields.BinarySearch(sourcePoint, _FieldFinder);
			// A negative BinarySearch result means no field matched and is passed back unchanged;
			// GetFieldAt treats it as not found.
			if (index < 0 || index > _Fields.Count - 1)
				return index;
			if (PreviousFieldIsActive(index, sourcePoint))
				return index - 1;
			return index;
		}

		private int GetRecentFieldIndexAt(SourcePoint sourcePoint)
		{
			SortIfNecessary();
			return _Fields.BinarySearch(sourcePoint, _RecentFieldFinder);
		}

		private void SortIfNecessary()
		{
			if (!_NeedToSort)
				return;
			_NeedToSort = false;
			_Fields.Sort(_FieldSorter);
		}

		public void Add(TextField field)
		{
			_NeedToSort = true;
			_Fields.Add(field);
		}
		public void Clear()
		{
			_Fields.Clear();
		}
		public TextField FindFieldAfter(int line, int offset)
		{
			return FindFieldAfter(new SourcePoint(line, offset));
		}
		/// <summary>
		/// Scans forward for the first field starting strictly after the point and wraps to First
		/// when none does. With fields starting at (1,0), (3,2) and (5,0), point (3,2) gives (5,0),
		/// and point (6,0) gives (1,0).
		/// </summary>
		public TextField FindFieldAfter(SourcePoint sourcePoint)
		{
			if (Count <= 0)
				return null;
			SortIfNecessary();
			int index = 0;
			TextField candidate = (TextField)_Fields[index];
			while (candidate.Start.Line < sourcePoint.Line || (candidate.Start.Line == sourcePoint.Line && candidate.Start.Offset <= sourcePoint.Offset))
			{
				++index;
				if (index >= Count)
					return First;
				candidate = (TextField)_Fields[index];
			}
			return candidate;
		}
		public TextField FindFieldBefore(int line, int offset)
		{
			return FindFieldBefore(new SourcePoint(line, offset));
		}
		/// <summary>
		/// Scans backward for a field that starts on an earlier line, or on the same line with an
		/// end offset before the point's offset. When none matches, it wraps to Last.
		/// </summary>
		public TextField FindFieldBefore(SourcePoint sourcePoint)
		{
			if (Count <= 0)
				return null;
			SortIfNecessary();
			int index = Count - 1;
			TextField candidate = (TextField)_Fields[index];
			while (candidate.Start.Line > sourcePoint.Line || (candidate.Start.Line == sourcePoint.Line && candidate.End.Offset >= sourcePoint.Offset))
			{
				--index;
				if (index < 0)
					return Last;
				candidate = (TextField)_Fields[index];
			}
			return candidate;
		}
		public TextField GetActiveField()
		{
			return GetFieldAt(SolriNex.Caret.SourcePoint);
		}
		public TextField GetFieldAt(SourcePoint sourcePoint)
		{
			int index = GetFieldIndexAt(sourcePoint);
			if (index < 0 || index >= _Fields.Count)
				return null;
			TextField candidate = (TextField)_Fields[index];
			// The index may name the previous field chosen by PreviousFieldIsActive, so
			// containment is rechecked here.
			if (candidate.Contains(sourcePoint))
				return candidate;
			return null;
		}
		/// <summary>
		/// Same lookup against recent positions, without the adjacent-field preference.
		/// </summary>
		public TextField GetRecentFieldAt(SourcePoint sourcePoint)
		{
			int index = GetRecentFieldIndexAt(sourcePoint);
			if (index < 0 || index >= _Fields.Count)
				return null;
			TextField candidate = (TextField)_Fields[index];
			if (candidate.RecentRangeContains(sourcePoint))
				return candidate;
			return null;
		}
		public void MakeEndPointsPushable()
		{
			foreach (TextField currentField in _Fields)
				currentField.EndIsPushable = true;
		}
		public void Remove(TextField field)
		{
			_Fields.Remove(field);
		}
		public int Count
		{
			get { return _Fields.Count; }
		}
		public TextField First
		{
			get
			{
				if (_Fields.Count <= 0)
					return null;
				SortIfNecessary();
				return (TextField)_Fields[0];
			}
		}
		public TextField Last
		{
			get
			{
				if (_Fields.Count <= 0)
					return null;
				SortIfNecessary();
				return (TextField)_Fields[_Fields.Count - 1];
			}
		}
		/// <summary>
		/// Sorting first makes indexes follow start order; assigning through the indexer does not
		/// mark the list for another sort.
		/// </summary>
		public TextField this[int index]
		{
			get
			{
				SortIfNecessary();
				return (TextField)_Fields[index];
			}
			set
			{
				SortIfNecessary();
				_Fields[index] = value;
			}
		}
	}

	public class TextFieldSorter : IComparer
	{
		/// <summary>
		/// Orders fields by start line, then start offset, and fields starting at the same point
		/// compare equal.
		/// </summary>
		public int Compare(TextField x, TextField y)
		{
			SourcePoint xStart = x.Start;
			SourcePoint yStart = y.Start;
			int xLine = xStart.Line;
			int yLine = yStart.Line;
			if (xLine < yLine || (xLine == yLine && xStart.Offset < yStart.Offset))
				return -1;
			if (xLine > yLine || (xLine == yLine && xStart.Offset > yStart.Offset))
				return 1;
			return 0;
		}
		public int Compare(object x, object y)
		{
			if (x is TextField)
			{
				TextField textFieldX = (TextField)x;
				if (y is TextField)
				{
					TextField textFieldY = (TextField)y;
					return Compare(textFieldX, textFieldY);
				}
			}
			throw new Exception("Can only compare TextFields with TextFields.");

		}
	}
	/// <summary>
	/// Remembers the column of its start point at creation, or at RefreshStartPosition, and reports
	/// it as Start and End while NeedUseStartOffset holds.
	/// </summary>
	public class TextFieldTarget : TextFieldBase
	{
		private int _StartOffset;

		public TextFieldTarget(EditPoint start, EditPoint end)
			: this(start, end, string.Empty)
		{
		}
		public TextFieldTarget(EditPoint start, EditPoint end, string templateName)
			: base(start, end, templateName)
		{
			_StartOffset = start.Column;
		}
		/// <summary>
		/// True only for a zero-width field whose line in the active document is empty while the
		/// Visual Basic PrettyListing setting is on. A non-empty line, or a setting that is missing
		/// or false, gives false.
		/// </summary>
		private bool NeedUseStartOffset()
		{
			if (!Range.IsPoint)
				return false;
			string line = SolriNex.Documents.ActiveTextDocument.GetLine(base.Start.Line);
			if (line != string.Empty)
				return false;
			Property pretty = SolriNex.VSSettings.GetVBProperty("PrettyListing");
			if (pretty == null || !(bool)pretty.Value)
				return false;
			return true;
		}
		/// <summary>
		/// A zero-width target has both points made pushable; a wider one has only its end made
		/// pushable.
		/// </summary>
		public void MakePushable()
		{
			if (Range.IsPoint)
				MakeStartPointPushable();
			MakeEndPointPushable();
		}
		/// <summary>
		/// First selects the range or places the caret, then expands the template named by Template
		/// if there is one, and finally moves the caret to the saved column when NeedUseStartOffset
		/// holds.
		/// </summary>
		public override void Activate()
		{
			base.Activate();
			if (Template != null && Template != string.Empty)
			{
				SolriNex.Templates.ExpandTemplate(Template);
			}
			if (NeedUseStartOffset())
				SolriNex.Caret.Move(Start);
		}
		public void RefreshStartPosition()
		{
			_StartOffset = _Start.Column;
		}
		public string Template
		{
			get { return _Data; }
		}
		/// <summary>
		/// Both End and Start report the saved column on the start line while the condition holds,
		/// so the field still appears zero-width there.
		/// </summary>
		public override SourcePoint End
		{
			get
			{
				if (NeedUseStartOffset())
					return new SourcePoint(base.Start.Line, _StartOffset);
				return base.End;
			}
		}
		public override SourcePoint Start
		{
			get
			{
				if (NeedUseStartOffset())
					return new SourcePoint(base.Start.Line, _StartOffset);
				return base.Start;
			}
		}
	}
}
