/*
 * Tracks an insertion target between two neighbouring code siblings of a parsed source file, and
 * moves it up or down through them so generated code can be placed there. A gap is bounded by
 * _TopElement and _BottomElement. Region directive boundaries that lie strictly inside the gap are
 * collected as inner points, and each move steps through those before it shifts the gap to the
 * next sibling. Zero-width fake Method elements, one line before the first sibling and one line
 * after the last, close off both ends. SourcePoint and AdjustExpansion read the edit point that
 * DropTargetEditPoint caches, so DropTargetEditPoint has to run first.
 */
using System;
using System.Collections;
using System.ComponentModel;

using Microsoft.VisualStudio;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

using EnvDTE;

using TextDocument = DevExpress.SolriNex.Core.TextDocument;
using EditPoint = EnvDTE.EditPoint;
using CodeElement = DevExpress.SolriNex.StructuralParser.CodeElement;

namespace DevExpress.SolriNex.PlugInCore
{
	public class TargetPickerLocation
	{
		/// <summary>
		/// Source of UseFullBlock, which chooses between the bare range and the full block range
		/// (attributes, base list, doc comment) for every bound and position computed here.
		/// </summary>
		private TargetPickerOptions _Options;
		protected LanguageElement _TopElement;
		protected LanguageElement _BottomElement;
		protected LanguageElement _ActiveElement;
		protected SourcePoint _ActiveStartPoint;
		protected SourcePoint _ActiveEndPoint;
		/// <summary>
		/// Full block extras used by CorrectEndPoint and the SetActive*Point methods; regions are
		/// left out.
		/// </summary>
		public const BlockElements DefaultBlockElements = BlockElements.IncludeAttributes 
			| BlockElements.IncludeBaseList 
			| BlockElements.IncludeDocComment;
		public const BlockElements BlockElementsWithRegions = BlockElements.IncludeAttributes 
			| BlockElements.IncludeBaseList 
			| BlockElements.IncludeDocComment 
			| BlockElements.IncludeRegions;
		/// <summary>
		/// Region boundary inside the current gap that the target sits on; Empty means the target
		/// is at the active element itself.
		/// </summary>
		private SourcePoint _ActiveInnerPoint;
		/// <summary>
		/// Sorted, duplicate-free region points of the current gap, rebuilt each time the gap
		/// changes.
		/// </summary>
		private ArrayList _InnerPoints;
		/// <summary>
		/// Captured once by Initialize so that MoveHome and MoveEnd can jump straight to the ends
		/// of the sibling list.
		/// </summary>
		private LanguageElement _FirstSibling;
		private LanguageElement _LastSibling;
		/// <summary>
		/// Sentinels that stand in for the missing neighbour above the first sibling and below the
		/// last one; moves stop when a gap reaches them.
		/// </summary>
		private LanguageElement _FakeStart;
		private LanguageElement _FakeEnd;
		private bool _IsUnderActive;

		/// <summary>
		/// Leaves the element fields null, so moves do nothing until Initialize is called.
		/// </summary>
		protected TargetPickerLocation(TargetPickerOptions options)
		{
			_ActiveInnerPoint = SourcePoint.Empty;
			_ActiveStartPoint = SourcePoint.Empty;
			_ActiveEndPoint = SourcePoint.Empty;
			_Options = options;
			_IsUnderActive = false;
		}

		public TargetPickerLocation(LanguageElement startElement, TargetPickerOptions options)
			: this(options)
		{
			Initialize(startElement);
		}
		private LanguageElement GetPreviousElement()
		{
			// Walks backwards from the top of the gap, skipping siblings that are not CodeElement;
			// returns null when none is left, and the callers replace that null with the fake
			// sentinel.
			LanguageElement previousElement = _TopElement.PreviousCodeSibling;
			while (previousElement != null && !(previousElement is CodeElement))
				previousElement = previousElement.PreviousCodeSibling;

			return previousElement;
		}
		private LanguageElement GetNextElement()
		{
			LanguageElement nextElement = _BottomElement.NextCodeSibling;
			while (nextElement != null && !(nextElement is CodeElement))
				nextElement = nextElement.NextCodeSibling;

			return nextElement;
		}

		private void CollectPoints(ArrayList list, SourceRange scope, SourcePoint point, bool takeLineStart)
		{
			// Adds a point only if it lies inside scope and not on the scope's first or last line.
			// The region end is stored at column 1 of its line, and a point that is already in the
			// list is not added again.
			if (point.IsEmpty)
				return;

			if (scope.Contains(point) && scope.Start.Line != point.Line && scope.End.Line != point.Line)
			{
				SourcePoint p = point;
				if (takeLineStart)
					p = new SourcePoint(point.Line, 1);
				if (!list.Contains(p))
					list.Add(p);
			}
		}

		private void CollectRegionsInScope(ArrayList list, LanguageElement region, SourceRange scope)
		{
			// Recursion stops at any node that is not a RegionDirective, including a null left by
			// the as cast in the caller, so only nested regions are searched.
			if (!(region is RegionDirective))
				return;

			CollectPoints(list, scope, region.Range.Start, false);
			CollectPoints(list, scope, region.Range.End, true);

			for (int i = 0; i < region.NodeCount; i++)
				CollectRegionsInScope(list, (LanguageElement)region.Nodes[i], scope);
		}

		private void GetInnerPointsBounds(LanguageElement start, LanguageElement end, out SourcePoint startPos, out SourcePoint endPos)
		{
			startPos = SourcePoint.Empty;
			endPos = SourcePoint.Empty;

			if (start == null || end == null)
				return;

			// The gap runs from the end of the upper element to the start of the lower one.
			// Regions are not included, so region lines between the two stay inside the scope.
			startPos = start.Range.End;
			if (Options.UseFullBlock)
				startPos = start.GetFullBlockRange(BlockElements.IncludeAttributes 
					| BlockElements.IncludeBaseList 
					| BlockElements.IncludeDocComment).End;

			endPos = end.Range.Start;
			if (Options.UseFullBlock)
				endPos = end.GetFullBlockRange(BlockElements.IncludeAttributes 
					| BlockElements.IncludeBaseList 
					| BlockElements.IncludeDocComment).Start;
		}

		private ArrayList GetInnerPoints(SourceFile file, SourceRange scope)
		{
			ArrayList points = new ArrayList();

			if (file == null || scope.IsEmpty)
				return points;

			for (int i = 0; i < file.RegionRootNode.NodeCount; i++)
				CollectRegionsInScope(points, file.RegionRootNode.Nodes[i] as LanguageElement, scope);

			points.Sort(new SourcePointComparer());

			return points;
		}

		private ArrayList GetInnerPoints(LanguageElement start, LanguageElement end)
		{
			ArrayList points = new ArrayList();

			SourcePoint startPos;
			SourcePoint endPos;
			GetInnerPointsBounds(start, end, out startPos, out endPos);
			// Returns an empty list, not null, when either bound is missing or when the elements
			// touch or overlap.
			if (startPos.IsEmpty || endPos.IsEmpty || startPos >= endPos)
				return points;

			SourceRange scope = new SourceRange(startPos, endPos);
			SourceFile file = start.FileNode;
			if (file == null || file.RegionRootNode == null)
				return points;

			return GetInnerPoints(file, scope);
		}

		private int GetIndex(ArrayList points, SourcePoint active)
		{
			if (points == null || active.IsEmpty)
				return -1;

			int count = points.Count;
			for (int i = 0; i < count; i++)
			{
				SourcePoint e = (SourcePoint)points[i];
				if (e == active)
					return i;
			}

			return -1;
		}

		private SourcePoint GetPrevInnerPoint(ArrayList points, SourcePoint active)
		{
			int index = GetIndex(points, active);
			// With no current point, the search starts past the end, so the first MoveUp picks the
			// last (lowest) point. At index 0 the clamp returns the same point again, and MoveUp
			// then sees no change and leaves the gap.
			if (index < 0)
				if (active.IsEmpty && points != null)
					index = points.Count;
				else
					return SourcePoint.Empty;

			index--;
			if (index < 0)
				index = 0;

			if (index >= points.Count)
				return SourcePoint.Empty;

			return (SourcePoint)points[index];
		}

		private SourcePoint GetNextInnerPoint(ArrayList points, SourcePoint active)
		{
			int index = GetIndex(points, active);
			// Returns Empty both past the last point and when there is no current point, so
			// MoveDown never enters the inner points from the element position.
			if (index < 0)
				return SourcePoint.Empty;

			index++;
			if (index >= points.Count)
				return SourcePoint.Empty;

			return (SourcePoint)points[index];
		}

		private void MoveUp(bool considerInnerPoints)
		{
			if (_TopElement == null)
				return;

			// Order going up within a gap: element position (Empty), then the last inner point,
			// and so on up to the first one. Only after that does the gap shift.
			if (considerInnerPoints)
			{
				SourcePoint old = _ActiveInnerPoint;
				_ActiveInnerPoint = GetPrevInnerPoint(_InnerPoints, old);
				// Stops if a different inner point was reached; an Empty or unchanged result falls
				// through to moving the gap.
				if (!_ActiveInnerPoint.IsEmpty && _ActiveInnerPoint != old)
					return;
			}

			// Already at the top sentinel, so there is nothing above.
			if (_FakeStart != null && _TopElement == _FakeStart)
				return;

			// The old top becomes the new bottom and active element, and the target lands just
			// above it.
			_BottomElement = _TopElement;
			_ActiveElement = _BottomElement;

			_TopElement = GetPreviousElement();

			if (_TopElement == null)
				_TopElement = _FakeStart;

			if (considerInnerPoints)
			{
				_InnerPoints = GetInnerPoints(_TopElement, _BottomElement);
				// Empty puts the target at the new bottom element, so the next MoveUp steps to
				// this gap's last inner point.
				_ActiveInnerPoint = SourcePoint.Empty;
			}
			else
			{
				_InnerPoints = null;
				_ActiveInnerPoint = SourcePoint.Empty;
			}

			SetPositions();
		}

		private void MoveDown(bool considerInnerPoints)
		{
			if (_BottomElement == null)
				return;

			// Order going down within a gap: the first inner point and onward to the last, then
			// Empty, which is the element position. Only after that does the gap shift.
			if (considerInnerPoints)
			{
				SourcePoint old = _ActiveInnerPoint;
				_ActiveInnerPoint = GetNextInnerPoint(_InnerPoints, old);
				if (!_ActiveInnerPoint.IsEmpty)
					return;

				// Leaving the last inner point counts as one move: the target is now Empty (the
				// bottom element) and the gap is kept.
				if (_ActiveInnerPoint.IsEmpty && !old.IsEmpty)
					return;
			}

			if (_FakeEnd != null && _BottomElement == _FakeEnd)
				return;

			_TopElement = _BottomElement;
			_BottomElement = GetNextElement();

			if (_BottomElement == null)
				_BottomElement = _FakeEnd;

			_ActiveElement = _BottomElement;
			// Falls back to the top element when no fake end could be made, so an active element
			// still exists at the bottom of the list.
			if (_ActiveElement == null)
				_ActiveElement = _TopElement;

			if (considerInnerPoints)
			{
				_InnerPoints = GetInnerPoints(_TopElement, _BottomElement);
				// Entering a new gap from above starts at its first (highest) inner point when
				// there is one, which mirrors MoveUp.
				_ActiveInnerPoint = (_InnerPoints != null && _InnerPoints.Count > 0) 
					? (SourcePoint)_InnerPoints[0] 
					: SourcePoint.Empty;
			}
			else
			{
				_InnerPoints = null;
				_ActiveInnerPoint = SourcePoint.Empty;
			}

			SetPositions();
		}

		private LanguageElement CreateFakeElement(SourceFile file, int line, int offset)
		{
			if (file == null || line <= 0 || offset <= 0)
				return null;

			// A Method is used only as a zero-width placeholder whose range marks a line; it is
			// parented to the file so that FileNode and Document can be resolved from it.
			Method fakeElement = new Method();
			fakeElement.SetRange(line, offset, line, offset);
			fakeElement.SetParent(file);

			return fakeElement;
		}

		private SourcePoint GetFirstInnerPoint(SourceFile file, LanguageElement scope)
		{
			if (file == null || scope == null)
				return SourcePoint.Empty;

			ArrayList points = GetInnerPoints(file, scope.Range);
			if (points == null || points.Count == 0)
				return SourcePoint.Empty;

			return (SourcePoint)points[0];
		}

		private SourcePoint GetLastInnerPoint(SourceFile file, LanguageElement scope)
		{
			if (file == null || scope == null)
				return SourcePoint.Empty;

			ArrayList points = GetInnerPoints(file, scope.Range);
			if (points == null || points.Count == 0)
				return SourcePoint.Empty;

			return (SourcePoint)points[points.Count - 1];
		}

		private LanguageElement CreateFakeStart(LanguageElement element)
		{
			if (element == null)
				return null;

			SourceFile file = element.FileNode;
			LanguageElement firstSibling = element.FirstSibling;

			if (file == null || firstSibling == null)
				return null;

			SourcePoint startPos = firstSibling.GetFullBlockRange(BlockElements.IncludeAttributes 
				| BlockElements.IncludeBaseList 
				| BlockElements.IncludeDocComment
				| BlockElements.IncludeRegions).Start;
			if (startPos.IsEmpty)
				return null;

			SourcePoint innerStartPoint = GetFirstInnerPoint(file, element.Parent);
			if (!innerStartPoint.IsEmpty && innerStartPoint < startPos)
				startPos = innerStartPoint;

			return CreateFakeElement (file, startPos.Line - 1, 1);
		}

		private LanguageElement CreateFakeEnd(LanguageElement element)
		{
			if (element == null)
				return null;

			SourceFile file = element.FileNode;
			LanguageElement lastSibling = element.LastSibling;

			if (file == null || lastSibling == null)
				return null;

			SourcePoint endPos = lastSibling.GetFullBlockRange(BlockElements.IncludeAttributes 
				| BlockElements.IncludeBaseList 
				| BlockElements.IncludeDocComment
				| BlockElements.IncludeRegions).End;
			if (endPos.IsEmpty)
				return null;

			SourcePoint innerEndPoint = GetLastInnerPoint(file, element.Parent);
			if (!innerEndPoint.IsEmpty && innerEndPoint > endPos)
				endPos = innerEndPoint;

			return CreateFakeElement (file, endPos.Line + 1, 1);
		}

		public void Initialize(LanguageElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element", "Element must be not null.");

			// The element is first stored as the top so that the MoveUp below turns it into the
			// bottom. The first target is then the gap just above the starting element.
			_TopElement = element;

			_FirstSibling = element.FirstSibling;
			_LastSibling = element.LastSibling;

			_FakeStart = CreateFakeStart(element);
			_FakeEnd = CreateFakeEnd(element);

			MoveUp();
		}

		public virtual void MoveUp()
		{
			MoveUp(true);
		}

		public virtual void MoveDown()
		{
			MoveDown(true);
		}

		public void MoveUp(int steps)
		{
			// Zero or negative step counts do nothing; each step may land on an inner point rather
			// than a new gap.
			for (int i = 0; i < steps; i++)
				MoveUp();
		}
		public void MoveDown(int steps)
		{
			for (int i = 0; i < steps; i++)
				MoveDown();
		}

		public void MovePageUp()
		{
			this.MoveUp(10);
		}

		public void MovePageDown()
		{
			this.MoveDown(10);
		}

		public void MoveHome()
		{
			// Puts the target in the gap above the first sibling, at its first inner point if
			// there is one.
			_TopElement = _FakeStart;
			_BottomElement = _FirstSibling;

			_ActiveElement = _BottomElement;

			_InnerPoints = GetInnerPoints(_TopElement, _BottomElement);
			_ActiveInnerPoint = (_InnerPoints != null && _InnerPoints.Count > 0) 
				? (SourcePoint)_InnerPoints[0] 
				: SourcePoint.Empty;

			SetPositions();
		}

		public void MoveEnd()
		{
			// Puts the target in the gap below the last sibling, at the fake end itself; Empty
			// skips that gap's inner points.
			_TopElement = _LastSibling;
			_BottomElement = _FakeEnd;

			_ActiveElement = _BottomElement;

			_InnerPoints = GetInnerPoints(_TopElement, _BottomElement);
			_ActiveInnerPoint = SourcePoint.Empty;

			SetPositions();
		}

		public EditPoint DropTargetEditPoint(TextDocument document)
		{
			if (document == null)
				return null;

			// Caches the edit point, which the EditPoint, SourcePoint and AdjustExpansion members
			// read afterwards.
			SourcePoint p = CorrectEndPoint(InsertionPoint);

			_EditPoint = document.CreateEditPoint(p);
			return _EditPoint;
		}

		public string AdjustExpansion(string expansion)
		{
			if (expansion == null || expansion.Length == 0)
				return expansion;

			System.Text.StringBuilder sb = new System.Text.StringBuilder(expansion);

			// Adds a trailing line break when the edit point sits at the active element's start,
			// on its full block's first line, or on its doc comment's first line, so the inserted
			// text stays apart from the element below.
			SourceRange scope = ActiveElement.GetFullBlockRange();
			if (ActiveElement.Range.Start == SourcePoint)
				sb.AppendFormat("{0}", "\r\n");
			else if (scope.Start.Line == SourcePoint.Line)
				sb.AppendFormat("{0}", "\r\n");
			else if (ActiveElement is CodeElement)
			{
				CodeElement e = (CodeElement) ActiveElement;
				if (e.DocComment != null)
					if (e.DocComment.StartLine == SourcePoint.Line)
						sb.AppendFormat("{0}", "\r\n");
			}

			if (ActiveElement.Range.End == SourcePoint || (HasTopElement && TopElement.Range.End.Line == SourcePoint.Line))
				sb.Insert(0, "\r\n");
			else if (scope.End.Line - 1 == SourcePoint.Line)
				sb.Insert(0, "\r\n");

			return sb.ToString();
		}

		private SourcePoint CorrectEndPoint(SourcePoint point)
		{
			if (point == SourcePoint.Empty)
				return point;

			if (HasActiveElement)
			{
				SourcePoint end = ActiveElement.GetFullBlockRange(DefaultBlockElements).End;
				// With no trailing extras in the full block, nothing needs correcting.
				if (end == ActiveElement.Range.End)
					return point;

				if (end.Line == point.Line)
				{
					int line = end.Line - 1;
					int offset = end.Offset;
					if (ActiveElement.Document != null)
						offset = ActiveElement.Document.LengthOfLine(line) + 1;

					end.Set(line, offset);

					return end;
				}
			}

			return point;
		}

		private SourcePoint CorrectOffsetIfZero(TextDocument document, SourcePoint point)
		{
			// Offset 0 is replaced by the first column after the line's indentation. For example,
			// "    int x;" has 4 leading white-space characters, which gives offset 5; without a
			// document the offset is 1.
			if (point.Offset != 0)
				return point;

			if (document == null)
			{
				point.SetOffset(1);
				return point;
			}

			string line = document.GetLine(point.Line);
			int lineIndent = DevExpress.SolriNex.Text.StringUtils.GetLeadingWhiteSpaceCharCount(line) + 1;
			return new SourcePoint(point.Line, lineIndent);
		}

		private SourcePoint GetStartInsertionPoint()
		{
			SourcePoint p = SourcePoint.Empty;

			if (HasActiveElement)
			{
				p = ActiveStartPoint;
				// An inner point, when one is set, overrides the element bound and is used without
				// any offset correction.
				if (!_ActiveInnerPoint.IsEmpty)
					p = _ActiveInnerPoint;
				else
					p = CorrectOffsetIfZero(ActiveElement.Document as TextDocument, p);
			}

			return p;
		}

		private SourcePoint GetEndInsertionPoint()
		{
			SourcePoint p = SourcePoint.Empty;

			if (HasActiveElement)
			{
				p = ActiveEndPoint;
				if (!_ActiveInnerPoint.IsEmpty)
					p = _ActiveInnerPoint;
				else
					p = CorrectOffsetIfZero(ActiveElement.Document as TextDocument, p);
			}

			return p;
		}

		private SourcePoint GetInsertionPoint()
		{
			// Under-active placement always uses the element's end, even when a bottom element
			// exists.
			if (IsUnderActive)
				return GetEndInsertionPoint();

			if (HasBottomElement)
				return GetStartInsertionPoint();

			// for actions under _ActiveElement
			return GetEndInsertionPoint();
		}

		private SourcePoint GetPosition()
		{
			SourcePoint position = SourcePoint.Empty;
			// Unlike GetInsertionPoint, IsUnderActive is not consulted here; a gap with a bottom
			// element targets its start.
			if (HasBottomElement)
			{
				position = GetStartInsertionPoint();
			}
			else
			{
				position = GetEndInsertionPoint();
				LanguageElement firstNode, lastNode;
				// Reads ActiveElement without a null check, so this branch needs an active
				// element.
				ActiveElement.GetFullBlockNodes(out firstNode, out lastNode);
				if (lastNode.ElementType != LanguageElementType.EmbeddedStatement)
					// Place caret after final ';' or '}'
					position = position.OffsetPoint(1, 0);
			}
			return position;
		}

		protected virtual void SetActiveStartPoint()
		{
			if (!HasActiveElement)
				return;

			// If there is no active element, the previous values are kept.
			_ActiveStartPoint = ActiveElement.Range.Start;
			if (Options.UseFullBlock)
				_ActiveStartPoint = ActiveElement.GetFullBlockRange(DefaultBlockElements).Start;
		}

		protected virtual void SetActiveEndPoint()
		{
			if (!HasActiveElement)
				return;

			_ActiveEndPoint = ActiveElement.Range.End;
			if (Options.UseFullBlock)
				_ActiveEndPoint = ActiveElement.GetFullBlockRange(DefaultBlockElements).End;
		}

		protected virtual void SetPositions()
		{
			SetActiveStartPoint();
			SetActiveEndPoint();
		}

		private EditPoint _EditPoint;

		public EditPoint EditPoint
		{
			get { return _EditPoint; }
		}

		public SourcePoint SourcePoint
		{
			// Rebuilt from the cached edit point on every read, so it follows any later moves of
			// that edit point.
			get { return new SourcePoint(EditPoint.Line, EditPoint.LineCharOffset); }
		}

		public bool HasTopElement
		{
			get { return _TopElement != null; }
		}

		public bool HasBottomElement
		{
			get { return _BottomElement != null; }
		}

		public bool HasActiveElement
		{
			get { return _ActiveElement != null; }
		}

		public TargetPickerOptions Options
		{
			get { return _Options; }
		}

		public LanguageElement TopElement
		{
			get { return _TopElement; }
		}

		public LanguageElement BottomElement
		{
			get { return _BottomElement; }
		}

		public LanguageElement ActiveElement
		{
			get { return _ActiveElement; }
		}

		public SourcePoint Position
		{
			get { return GetPosition(); }
		}

		public int Line
		{
			get { return Position.Line; }
		}

		public int Offset
		{
			get { return Position.Offset; }
		}

		public SourcePoint ActiveStartPoint
		{
			get { return _ActiveStartPoint; }
		}

		public SourcePoint ActiveEndPoint
		{
			get { return _ActiveEndPoint; }
		}

		public SourcePoint InsertionPoint
		{
			get { return GetInsertionPoint(); }
		}

		public SourcePoint StartInsertionPoint
		{
			get { return GetStartInsertionPoint(); }
		}

		public SourcePoint EndInsertionPoint
		{
			get { return GetEndInsertionPoint(); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsUnderActive
		{
			get { return _IsUnderActive; }
			set
			{
				// Positions are recomputed only on a real change, through the virtual SetPositions
				// that derived classes can override.
				if (_IsUnderActive == value)
					return;

				_IsUnderActive = value;
				SetPositions();
			}
		}

		private class SourcePointComparer : IComparer
		{

			public int Compare(object x, object y)
			{
				// Values that are not SourcePoint compare as equal, so the sort leaves them
				// unordered with respect to each other.
				if (!(x is SourcePoint) || !(y is SourcePoint))
					return 0;

				SourcePoint a = (SourcePoint)x;
				SourcePoint b = (SourcePoint)y;

				if (a < b)
					return -1;
				if (a > b)
					return 1;

				return 0;
			}
		}

	}

}
