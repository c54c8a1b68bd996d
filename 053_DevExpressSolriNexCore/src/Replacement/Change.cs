using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// One edit of a DocChangeElement's document over a range. While the document is open the
	/// range is held by two edit points, so it follows the edits made before the change runs. A
	/// pushed border moves with text that another change inserts right at it: a pushed start
	/// leaves that text before the range, an unpushed end leaves it after.
	/// </summary>
	public abstract class Change
	{
		private DocChangeElement _Parent;
		private SourceRange _Range;
		private EditPoint _Start;
		private EditPoint _End;
		private bool _PushStartBorder = true;
		private bool _PushEndBorder;
		private bool _SavedPushStartBorder = true;
		private bool _SavedPushEndBorder;

		protected Change(DocChangeElement parent, SourceRange range)
		{
			_Parent = parent;
			_Range = range.LogicalRange;
			// A change to a single point keeps its two borders together.
			if (_Range.IsPoint)
				_PushStartBorder = _SavedPushStartBorder = false;
			BindToCode();
		}

		private void UpdatePushOptions()
		{
			if (_Start != null)
				_Start.IsPushable = _PushStartBorder;
			if (_End != null)
				_End.IsPushable = _PushEndBorder;
		}
		/// <summary>
		/// Lets go of the edit points; the range stays where they were.
		/// </summary>
		protected void ReleaseEditPoints()
		{
			_Range = GetChangeRange();
			if (_Start != null)
				_Start.Dispose();
			if (_End != null)
				_End.Dispose();
			_Start = null;
			_End = null;
		}
		/// <summary>
		/// Moves the change to range, bound to the document when it is open.
		/// </summary>
		protected void SetRange(SourceRange range)
		{
			ReleaseEditPoints();
			_Range = range;
			BindToCode();
		}

		/// <summary>
		/// The range as it stands now in the document.
		/// </summary>
		public SourceRange GetChangeRange()
		{
			if (_Start == null || _End == null)
				return _Range;
			SourcePoint start = _Start.ToSourcePoint();
			SourcePoint end = _End.ToSourcePoint();
			// Text inserted at a point change whose borders are pushed differently lands between
			// them: the change stays at its start.
			if (end < start)
				end = start;
			return new SourceRange(start, end);
		}
		/// <summary>
		/// Holds the range by edit points in the parent's document (again, after the document was
		/// refreshed). A change to a file that is not open keeps its range as it is.
		/// </summary>
		public void BindToCode()
		{
			ReleaseEditPoints();
			TextDocument document = _Parent == null ? null : _Parent.Document;
			if (document == null || _Range.IsEmpty)
				return;
			_Start = SolriNex.EditPoints.New(document, _Range.Start, _PushStartBorder);
			_End = SolriNex.EditPoints.New(document, _Range.End, _PushEndBorder);
		}
		/// <summary>
		/// The start and end edit points of the range, or none for a file that is not open.
		/// </summary>
		public ArrayList GetEditPoints()
		{
			ArrayList points = new ArrayList();
			if (_Start != null && _End != null)
			{
				points.Add(_Start);
				points.Add(_End);
			}
			return points;
		}
		public void SavePushOptions()
		{
			_SavedPushStartBorder = _PushStartBorder;
			_SavedPushEndBorder = _PushEndBorder;
		}
		/// <summary>
		/// Both borders move with text inserted at them, so the change ends up after that text.
		/// </summary>
		public void MakeTotallyPushable()
		{
			_PushStartBorder = true;
			_PushEndBorder = true;
			UpdatePushOptions();
		}
		public void RestoreDefaultPushOptions()
		{
			_PushStartBorder = _SavedPushStartBorder;
			_PushEndBorder = _SavedPushEndBorder;
			UpdatePushOptions();
		}
		/// <summary>
		/// Drops the links that an earlier run of the change made.
		/// </summary>
		public virtual void ClearLinks()
		{
		}
		public abstract void Execute(DocChangeContext context);

		public DocChangeElement Parent
		{
			get { return _Parent; }
		}
		public bool PushStartBorder
		{
			get { return _PushStartBorder; }
			set
			{
				_PushStartBorder = value;
				_SavedPushStartBorder = value;
				UpdatePushOptions();
			}
		}
		public bool PushEndBorder
		{
			get { return _PushEndBorder; }
			set
			{
				_PushEndBorder = value;
				_SavedPushEndBorder = value;
				UpdatePushOptions();
			}
		}
	}
}
