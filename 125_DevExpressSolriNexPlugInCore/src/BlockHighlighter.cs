/*
 * Draws a temporary highlight over a range of source text in an editor view. Each public Start
 * overload reduces its input to a SourceRange. The private Start clamps that range to the
 * document, scrolls it into view and, through CalculateFields, turns it into fields shared by the
 * drawing code: a target rectangle in view coordinates, two word boxes at the range ends and a
 * closed GraphicsPath. For every mode but MarkLines the inherited animation then calls OnDrawCell
 * once per frame, which paints the path with an opacity that rises and falls; MarkLines runs a
 * one-shot timer instead. While the highlighter is active, PaintBackground also redraws the
 * range's text in LineColor. The fields must be filled in order: range and view first, then the
 * line-based values, the target rectangle, the word boxes and last the path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.PlugInCore
{
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;

	#region HighlightMode
	/// <summary>
	/// Chooses the shape that GetDrawRect and BuildFillPath produce and what OnDrawCell paints.
	/// FullBlock is a plain rectangle from the smallest indent to the end of the longest line, and
	/// SourceRange is a stepped outline that follows the start and end columns. StructuralSelection
	/// is a narrow bracket down the left side, and MarkLines draws no frame and runs on a timer
	/// instead of the animation.
	/// </summary>
	public enum HighlightMode
	{
		FullBlock,
		SourceRange,
		StructuralSelection,
		MarkLines,
	}
	#endregion


	/// <summary>
	/// Holds one highlight at a time: each Start overwrites the range, view and geometry fields, so
	/// a new request replaces the previous one.
	/// </summary>
	public class BlockHighlighter : AnimationFrame
	{
		#region Fields
		HighlightMode _HighlightMode;
		Color _LineColor;
		bool _FillRange;
		bool _OutlineRange;
		bool _DrawSelectionBars;
		SelectionBarStyle _SelectionBarStyle;
		int _SelectionBarWidth;
		bool _MakeBlockVisible;
		bool _MoveCaret;
		int _HighlightBorder;
		int _StructuralSelectionWidth;

		/// <summary>
		/// View the current highlight belongs to; PaintBackground ignores paint events for any
		/// other view.
		/// </summary>
		TextView _ActiveView;
		SourceRange _HighlightRange;
		/// <summary>
		/// Same size as _TargetRect but placed at the origin, because OnDrawCell draws in
		/// coordinates local to the animated cell; GetSourceRangePathPoints may widen it.
		/// </summary>
		Rectangle _DrawRectangle;
		/// <summary>
		/// Highlight bounds in the view's client coordinates, used to start the animation and to
		/// invalidate the area on Stop.
		/// </summary>
		Rectangle _TargetRect;
		System.Windows.Forms.Timer _Timer;
		/// <summary>
		/// Closed polygon shared by FillBlock and PaintOutlineRange; BuildFillPath disposes the old
		/// one and replaces it.
		/// </summary>
		GraphicsPath _FillPath;
		/// <summary>
		/// True when the range starts and ends on the same line; the word boxes and the path then
		/// collapse to a single rectangle.
		/// </summary>
		bool _IsSimpleRect;
		/// <summary>
		/// Line in the range with the widest text, which fixes the right edge of multi-line
		/// rectangles.
		/// </summary>
		int _LongestLineNumber;

		/// <summary>
		/// Boxes of the word after the range start and the word before the range end, in cell-local
		/// coordinates; they anchor the notches of the stepped outline and the selection bars.
		/// </summary>
		Rectangle _FirstRect;
		Rectangle _SecondRect;

		int _LineHeight;
		int _TextViewWidth;
		/// <summary>
		/// Y where the last line of the range begins and Y where the first line ends, both
		/// cell-local; these are the heights of the two steps in the SourceRange outline.
		/// </summary>
		int _TopOfBottomLine;
		int _BottomOfTopLine; 
		#endregion

		public BlockHighlighter(IContainer container) : base(container)
		{
			InitializeVariables();
			DevExpress.SolriNex.Core.EventNexus.EditorPaintBackground += PaintBackground;
		}

		public BlockHighlighter()
		{
			InitializeVariables();
			DevExpress.SolriNex.Core.EventNexus.EditorPaintBackground += PaintBackground;
		}

		/// <summary>
		/// EventNexus is reached through its type, so the subscription from the constructors would
		/// outlive this object unless it is removed here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			DevExpress.SolriNex.Core.EventNexus.EditorPaintBackground -= PaintBackground;
		}

		#region Helper functions
		void InitializeVariables()
		{
			_HighlightMode = HighlightMode.SourceRange;
			_LineColor = Color.DodgerBlue;
			_HighlightBorder = 3;

			_FillRange = true;
			_OutlineRange = true;
			_DrawSelectionBars = true;
			_SelectionBarStyle = SelectionBarStyle.Thin;
			_SelectionBarWidth = 2;
			_StructuralSelectionWidth = 10;

			_MakeBlockVisible = true;
			_MoveCaret = true;

			// The timer drives only MarkLines highlighting; StartMarkCodeHighlighting reloads its
			// interval from Duration on each start.
			_Timer = new System.Windows.Forms.Timer();
			_Timer.Interval = Duration;
			_Timer.Tick += new EventHandler(_Timer_Tick);
		}

		/// <summary>
		/// Computes every geometry field from _ActiveView and _HighlightRange, which must both be
		/// set first, and returns false when no target rectangle results. Order matters:
		/// _IsSimpleRect and _LongestLineNumber feed GetDrawRect, the target rectangle feeds the
		/// word boxes, and the word boxes feed the step heights and the path.
		/// </summary>
		bool CalculateFields()
		{
			_IsSimpleRect = _HighlightRange.Start.Line == _HighlightRange.End.Line;
			_LineHeight = _ActiveView.LineHeight;
			_TextViewWidth = _ActiveView.Width;

			_LongestLineNumber = _ActiveView.GetLongestLine(_HighlightRange.Start.Line, _HighlightRange.End.Line, true);
			// When GetLongestLine reports less than 1, the start line stands in so that later
			// GetPoint calls get a real line.
			if (_LongestLineNumber < 1)
				_LongestLineNumber = _HighlightRange.Start.Line;

			_TargetRect = GetDrawRect(_ActiveView, _HighlightRange);
			// MakeRectRelativeTo returns Empty when the target's top-left is exactly (0,0), and
			// the private Start then declines to draw.
			_DrawRectangle = MakeRectRelativeTo(new Point(_TargetRect.Left, _TargetRect.Top), _TargetRect);

			if (_TargetRect == Rectangle.Empty)
				return false;

			GetFirstAndSecondRects();

			// Example: with 16-pixel lines and a second word box ending at y 80, the last line
			// starts at y 64.
			_TopOfBottomLine = _SecondRect.Bottom - _LineHeight;
			_BottomOfTopLine = _FirstRect.Top + _LineHeight;
			BuildFillPath(ref _DrawRectangle);

			return true;
		}

		SourceRange CorrectRange(TextView view, SourceRange range)
		{
			if (view == null || range == SourceRange.Empty)
				return SourceRange.Empty;

			SourceRange resultRange = range;

			if (range.End < range.Start)
				resultRange = new SourceRange(range.End, range.Start);

			if (resultRange.Start.Line > view.Lines.Count)
				return SourceRange.Empty;

			if (resultRange.End.Line > view.Lines.Count)
				resultRange.End = new SourcePoint(view.Lines.Count, GetLineLength(view, view.Lines.Count));

			if (resultRange.Start.Offset > GetLineLength(view, resultRange.Start.Line))
				resultRange.Start = new SourcePoint(resultRange.Start.Line, GetLineLength(view, resultRange.Start.Line));

			if (resultRange.End.Offset > GetLineLength(view, resultRange.End.Line) + 1)
				resultRange.End = new SourcePoint(resultRange.End.Line, GetLineLength(view, resultRange.End.Line) + 1);

			return resultRange;
		}

		SourceRange MakeRange(TextView view, int startLine, int endLine)
		{
			if (view == null || endLine < 1 || startLine > view.Lines.Count)
				return SourceRange.Empty;

			if (startLine < 1)
				startLine = 1;

			if (endLine > view.Lines.Count)
				endLine = view.Lines.Count;

			string startText = view.TextDocument.GetLine(startLine);
			string endText = view.TextDocument.GetLine(endLine);
			int startOffset = SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(startText) + 1;
			int endOffset = endText.Length + 1;

			if (endOffset < 1)
				endOffset = 1;

			return new SourceRange(startLine, startOffset, endLine, endOffset);
		}

		/// <summary>
		/// Scrolls the range into view and moves the caret to its start, as the two flags allow.
		/// Any exception is logged and reported as false, which makes the Start overloads abandon
		/// the highlight.
		/// </summary>
		bool EnsueRangeInView(TextView view, SourceRange range)
		{
			if (view == null || range == SourceRange.Empty)
				return false;

			try
			{
				if (_MakeBlockVisible)
					view.MakeVisible(range);
				if (_MoveCaret)
					SolriNex.Caret.MoveTo(range.Start.Line, range.Start.Offset);
			}
			catch
			{
				Diagnostics.General.Log.SendError("BlockHighlighter : can not make the range visible");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Shifts rect so that point becomes its origin; returns Empty when rect is empty or point
		/// is the origin.
		/// </summary>
		Rectangle MakeRectRelativeTo(Point point, Rectangle rect)
		{
			if (rect == Rectangle.Empty || point == Point.Empty)
				return Rectangle.Empty; 

			Rectangle result = new Rectangle(rect.Location, rect.Size);
			result.Offset(-point.X, -point.Y);
			return result;			
		}

		bool RangeIsVisible(TextView view, int startLine, int endLine)
		{
			if (view == null)
				return false; 

			int topLine, bottomLine;
			view.GetTopAndBottomLines(out topLine, out bottomLine);

			for (int i = startLine; i <= endLine; i++)
				if (startLine >= topLine || endLine <= bottomLine)
					return true;
			
			return false;
		}

		/// <summary>
		/// Returns the 1-based column of the first non-whitespace character, or -1 with no view;
		/// "\t\tx" gives 3.
		/// </summary>
		int GetLineOffset(TextView view, int line)
		{
			if (view == null)
				return -1;

			string text = view.TextDocument.GetLine(line);
			int whiteSpace = SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(text);
			return whiteSpace + 1;
		}

		/// <summary>
		/// Returns 0 when there is no view, when the line lies past the end or when its text is
		/// null.
		/// </summary>
		int GetLineLength(TextView view, int line)
		{
			if (view == null || line > view.Lines.Count)
				return 0;
			
			string text = view.TextDocument.GetLine(line);
			if (text == null)
				return 0;

			return text.Length;
		}

		/// <summary>
		/// Smallest indent column over the range, skipping empty lines other than the first; lines
		/// indented by 8, 4 and a blank line give 5.
		/// </summary>
		int GetMinRangeOffset(TextView view, SourceRange range)
		{
			if (view == null || range == SourceRange.Empty)
				return -1;

			int minOffset = GetLineOffset(view, range.Start.Line);

			for (int i = range.Start.Line; i <= range.End.Line; i++)
			{
				int offset = GetLineOffset(view, i);
				string lineText = view.TextDocument.GetLine(i);

				if (offset < minOffset && lineText != null && lineText.Length > 0)
					minOffset = offset;
			}
			return minOffset;
		}
		#endregion

		#region Drawing Rectangle functions
		/// <summary>
		/// Rectangle around a single-line range, grown by HighlightBorder on every side; the end
		/// point also moves down one line height so that the rectangle reaches the bottom of the
		/// line.
		/// </summary>
		Rectangle GetSimpleRectRange(TextView view, SourceRange range)
		{
			Point startPoint;  
			view.GetPoint(range.Start.Line, range.Start.Offset, out startPoint);			

			Point endPoint;
			view.GetPoint(range.End.Line, range.End.Offset, out endPoint);

			startPoint.Offset(-HighlightBorder, -HighlightBorder);
			endPoint.Offset(HighlightBorder, HighlightBorder + view.LineHeight);
			return new Rectangle(startPoint.X, startPoint.Y, endPoint.X - startPoint.X, endPoint.Y - startPoint.Y);
		}

		Rectangle GetFullBlockDrawRect(TextView view, SourceRange range)
		{
			if (_IsSimpleRect)
				return GetSimpleRectRange(view, range);

			Point startPoint;
			int minOffset = GetMinRangeOffset(view, range);
			view.GetPoint(range.Start.Line, minOffset, out startPoint);

			Point endPoint;
			view.GetPoint(_LongestLineNumber, GetLineLength(view, _LongestLineNumber) + 1, out endPoint);

			startPoint.Offset(-HighlightBorder, -HighlightBorder);
			endPoint.Offset(HighlightBorder, HighlightBorder + (range.End.Line - _LongestLineNumber + 1) * view.LineHeight);
			return new Rectangle(startPoint.X, startPoint.Y, endPoint.X - startPoint.X, endPoint.Y - startPoint.Y);
		}

		/// <summary>
		/// Computes the same bounding rectangle as FullBlock; the two modes differ in the path
		/// BuildFillPath builds inside it.
		/// </summary>
		Rectangle GetSourceRangeDrawRect(TextView view, SourceRange range)
		{
			if (_IsSimpleRect)
				return GetSimpleRectRange(view, range);

			Point startPoint;
			int minOffset = GetMinRangeOffset(view, range);
			view.GetPoint(range.Start.Line, minOffset, out startPoint);

			Point endPoint;
			view.GetPoint(_LongestLineNumber, GetLineLength(view, _LongestLineNumber) + 1, out endPoint);

			startPoint.Offset(-HighlightBorder, -HighlightBorder);
			endPoint.Offset(HighlightBorder, HighlightBorder + (range.End.Line - _LongestLineNumber + 1) * view.LineHeight);
			return new Rectangle(startPoint.X, startPoint.Y, endPoint.X - startPoint.X, endPoint.Y - startPoint.Y);
		}

		/// <summary>
		/// The FullBlock rectangle cut to _StructuralSelectionWidth pixels, which leaves a thin
		/// strip at its left edge.
		/// </summary>
		Rectangle GetStructuralSelectionDrawRect(TextView view, SourceRange range)
		{
			Rectangle result = GetFullBlockDrawRect(view, range);
			result.Width = _StructuralSelectionWidth;
			return result;
		}

		/// <summary>
		/// Like the FullBlock rectangle, but it starts at column 1 and has no border.
		/// </summary>
		Rectangle GetMarkLinesDrawRect(TextView view, SourceRange range)
		{
			Point startPoint;
			view.GetPoint(range.Start.Line, 1, out startPoint);

			Point endPoint;
			view.GetPoint(_LongestLineNumber, GetLineLength(view, _LongestLineNumber) + 1, out endPoint);
			endPoint.Offset(0, (range.End.Line - _LongestLineNumber + 1) * view.LineHeight);
			
			return new Rectangle(startPoint.X, startPoint.Y, endPoint.X - startPoint.X, endPoint.Y - startPoint.Y);
		}

		/// <summary>
		/// Dispatches on the mode; with no view, an empty range or an unlisted mode it yields
		/// Empty, which stops the private Start.
		/// </summary>
		Rectangle GetDrawRect(TextView view, SourceRange range)
		{
			if (view == null || range == SourceRange.Empty)
				return Rectangle.Empty;

			switch(_HighlightMode)
			{
				case HighlightMode.FullBlock:
					return GetFullBlockDrawRect(view, range);
				case HighlightMode.SourceRange:
					return GetSourceRangeDrawRect(view, range);
				case HighlightMode.StructuralSelection:
					return GetStructuralSelectionDrawRect(view, range);
				case HighlightMode.MarkLines:
					return GetMarkLinesDrawRect(view, range);
			}

			return Rectangle.Empty;
		}
		#endregion

		#region Drawing Rectange End Points functions
		/// <summary>
		/// Empty text counts as whitespace, so an empty span next to the point never extends the
		/// identifier range.
		/// </summary>
		bool EndsWithWhiteSpace(string text)
		{
			if (text.Length == 0)
				return true; 

			if (text.EndsWith(" ") || text.EndsWith("\t") || SolriNex.StrUtil.EndsWithLineTerminator(text))
				return true;

			return false;
		}

		bool StartsWithWhiteSpace(string text)
		{
			if (text.Length == 0)
				return true; 

			if (text.StartsWith(" ") || text.StartsWith("\t") || SolriNex.StrUtil.StartsWithLineTerminator(text))
				return true;

			return false;
		}

		/// <summary>
		/// Finds the word next to point on its line, using the editor's word navigation. Searching
		/// Right keeps point as the left end and extends to the next word boundary; searching Left
		/// keeps point as the right end and extends back. An extension is dropped when the boundary
		/// lies on another line or when the span begins or ends with whitespace. Reversed ends give
		/// a zero-width range at point, and any exception gives Empty.
		/// </summary>
		SourceRange GetActiveIdentifierRange(TextView view, SourcePoint point, IdentifierSearchDirection searchDirection)
		{
			if (view == null || point == SourcePoint.Empty)
				return SourceRange.Empty;

			try
			{
				EnvDTE.EditPoint activePoint = view.TextDocument.CreateEditPoint(point);
				EnvDTE.EditPoint leftPoint = view.TextDocument.CreateEditPoint(point);
				EnvDTE.EditPoint rightPoint = view.TextDocument.CreateEditPoint(point);

				leftPoint.WordLeft(1);				
				rightPoint.WordRight(1);

				string leftText = view.TextDocument.GetText(leftPoint.Line, leftPoint.LineCharOffset, activePoint.Line, activePoint.LineCharOffset);
				string rightText = view.TextDocument.GetText(activePoint.Line, activePoint.LineCharOffset, rightPoint.Line, rightPoint.LineCharOffset);

				SourcePoint leftTemp = new SourcePoint(leftPoint.Line, leftPoint.LineCharOffset);
				SourcePoint rightTemp = new SourcePoint(rightPoint.Line, rightPoint.LineCharOffset);

				if (searchDirection == IdentifierSearchDirection.Right || leftTemp.Line != activePoint.Line || EndsWithWhiteSpace(leftText))
					leftTemp = new SourcePoint(activePoint.Line, activePoint.LineCharOffset);

				if (searchDirection == IdentifierSearchDirection.Left || rightTemp.Line != activePoint.Line || StartsWithWhiteSpace(rightText))
					rightTemp = new SourcePoint(activePoint.Line, activePoint.LineCharOffset);

				if (leftTemp <= rightTemp)
					return new SourceRange(leftTemp.Line, leftTemp.Offset, rightTemp.Line, rightTemp.Offset);
				else
					return new SourceRange(activePoint.Line, activePoint.LineCharOffset, activePoint.Line, activePoint.LineCharOffset);
			}
			catch
			{
				return SourceRange.Empty;
			}
		}

		/// <summary>
		/// Converts that word range to a rectangle in view coordinates, or returns Empty when no
		/// word range is found.
		/// </summary>
		Rectangle GetActiveIdentifierRect(TextView view, SourcePoint point, IdentifierSearchDirection searchDirection)
		{
			if (view == null || point == SourcePoint.Empty)
				return Rectangle.Empty;

			SourceRange range = GetActiveIdentifierRange(view, point, searchDirection);
			if (range == SourceRange.Empty)
				return Rectangle.Empty;

			return view.GetRectangleFromRange(range);
		}

		/// <summary>
		/// For several lines, takes the word box after the range start and the word box before the
		/// range end and moves both into cell-local coordinates; a missing end box falls back to
		/// the whole draw rectangle. Outside MarkLines both boxes are widened by the border to line
		/// up with the bordered outer rectangle.
		/// </summary>
		void GetFirstAndSecondRects()
		{
			if (_IsSimpleRect)
			{
				_FirstRect = new Rectangle(_DrawRectangle.Location, _DrawRectangle.Size);
				_SecondRect = new Rectangle(_DrawRectangle.Location, _DrawRectangle.Size);
				return;
			}

			_FirstRect = GetActiveIdentifierRect(_ActiveView, _HighlightRange.Start, IdentifierSearchDirection.Right);
			_SecondRect = GetActiveIdentifierRect(_ActiveView, _HighlightRange.End, IdentifierSearchDirection.Left);
			_FirstRect = MakeRectRelativeTo(new Point(_TargetRect.Left, _TargetRect.Top), _FirstRect);
			_SecondRect = MakeRectRelativeTo(new Point(_TargetRect.Left, _TargetRect.Top), _SecondRect);

			if (_SecondRect.IsEmpty)
				_SecondRect = new Rectangle(_DrawRectangle.Location, _DrawRectangle.Size);

			if (_HighlightMode != HighlightMode.MarkLines)
			{
				_FirstRect.X -= _HighlightBorder;
				_FirstRect.Width += _HighlightBorder;
				_SecondRect.Width += _HighlightBorder;
			}
		}

		/// <summary>
		/// Eight corners of the stepped outline shown in the diagram, in cell-local coordinates.
		/// The right edge sits border pixels inside the rectangle's width, and the steps lie at the
		/// bottom of the first line and the top of the last. Afterwards drawRect is reset to start
		/// at the border and span the view's width, so the caller's _DrawRectangle changes too.
		/// </summary>
		Point[] GetSourceRangePathPoints(ref Rectangle drawRect)
		{
			if (_IsSimpleRect)
				return GetSimpleRectPathPoints(ref drawRect);

			int rectWidth = drawRect.Width;
			int border = _HighlightBorder;

			if (_HighlightMode == HighlightMode.MarkLines)
				border = 0;

			//            ________________
			//        1  |                | 2
			//           |            ____| 3
			//           |           |      
			//           |___________| 4
			//        8            5      
			//
			//           7\ ___________/ 6
			
			Point[] points = new Point[8];			
			points[0] = new Point(_FirstRect.Left, _FirstRect.Top);					
			points[1] = new Point(rectWidth - border, _FirstRect.Top);				
			points[2] = new Point(rectWidth - border, _TopOfBottomLine);			
			points[3] = new Point(_SecondRect.Right - 1, _TopOfBottomLine);		
			points[4] = new Point(_SecondRect.Right - 1, _SecondRect.Bottom - 1);	
			points[5] = new Point(0, _SecondRect.Bottom - 1);						
			points[6] = new Point(0, _BottomOfTopLine);                            
			points[7] = new Point(_FirstRect.Left, _BottomOfTopLine);				
			
			drawRect.X = border;
			drawRect.Width = _TextViewWidth - border;
			return points;
		}

		/// <summary>
		/// Four corners from the first box's top-left to the second box's bottom-right; both boxes
		/// equal the draw rectangle here. The right and bottom use -1 so that the outline stays on
		/// the rectangle's own pixels.
		/// </summary>
		Point[] GetSimpleRectPathPoints(ref Rectangle drawRect)
		{
			int rectWidth = drawRect.Width;
			Point[] points = new Point[4];			
			points[0] = new Point(_FirstRect.Left, _FirstRect.Top);
			points[1] = new Point(_SecondRect.Right - 1, _FirstRect.Top);
			points[2] = new Point(_SecondRect.Right - 1, _SecondRect.Bottom - 1);
			points[3] = new Point(_FirstRect.Left, _SecondRect.Bottom - 1);
			return points;
		}

		Point[] GetRectanglePathPoints(ref Rectangle drawRect)
		{
			Point[] points = new Point[4];			
			points[0] = new Point(drawRect.Left, drawRect.Top);
			points[1] = new Point(drawRect.Right - 1, drawRect.Top);
			points[2] = new Point(drawRect.Right - 1, drawRect.Bottom - 1);
			points[3] = new Point(drawRect.Left, drawRect.Bottom - 1);
			return points;
		}

		/// <summary>
		/// Builds the closed polygon used by FillBlock and PaintOutlineRange: SourceRange and
		/// MarkLines get the stepped outline, and the other modes get the plain rectangle. With no
		/// view or range it empties drawRect and leaves the old path in place.
		/// </summary>
		void BuildFillPath(ref Rectangle drawRect)
		{
			if (_ActiveView == null || _HighlightRange == SourceRange.Empty)
			{
				drawRect = Rectangle.Empty;
				return; 
			}

			Point[] points;

			if (this.HighlightMode == HighlightMode.SourceRange || this.HighlightMode == HighlightMode.MarkLines)
				points = GetSourceRangePathPoints(ref drawRect);
			else
				points = GetRectanglePathPoints(ref drawRect);

			//---------------------------------------------------------
			// points type
			//--------------------------------------------------------
			byte[] flags = new byte[points.Length];

			// The first point starts the figure, the last draws a line and closes the figure back
			// to the start, and every point between adds a straight segment.
			for (int i = 0; i < points.Length; i++) 
			{
				if (i == 0)
					flags[i] = (byte)PathPointType.Start;
				else if (i == points.Length - 1)
					flags[i] = (byte)(PathPointType.Line | PathPointType.CloseSubpath);
				else
					flags[i] = (byte)PathPointType.Line;				
			}

			//---------------------------------------------------------
			// GraphicsPath object with points and types
			//--------------------------------------------------------
			if (_FillPath != null)
			{
				// Disposing the previous path releases its GDI+ resources before it is replaced.
				_FillPath.Dispose();
				_FillPath = null;
			}

			_FillPath = new GraphicsPath(points, flags);
		}
		#endregion 

		#region Utilites
		/// <summary>
		/// Start highlights elements of the kinds listed here as one whole range, even when
		/// highlightNodes asks for their children.
		/// </summary>
		bool IsHighLevel(LanguageElement element)
		{
			if (element.ElementType == LanguageElementType.Package ||
				element.ElementType == LanguageElementType.AssemblyReference ||
				element.ElementType == LanguageElementType.Comment ||
				element.ElementType == LanguageElementType.Namespace ||
				element.ElementType == LanguageElementType.Assembly ||
				element.ElementType == LanguageElementType.Namespace ||
				element.ElementType == LanguageElementType.Method ||
				element.ElementType == LanguageElementType.MethodCall ||
				element.ElementType == LanguageElementType.Assignment ||
				element.ElementType == LanguageElementType.Return ||
				element.ElementType == LanguageElementType.SimpleName ||
				element.ElementType == LanguageElementType.LocalName ||
				element.ElementType == LanguageElementType.MemberName ||
				element.ElementType == LanguageElementType.Tag)
				return true;

			return false;
		}
		#endregion

		#region Start/Stop
		/// <summary>
		/// Does nothing; highlighting starts only through the TextView overloads, and the private
		/// Start reaches the animation by calling base.Start directly.
		/// </summary>
		public override void Start(HWND handle, System.Drawing.Rectangle rectangle)
		{
		}

		public void Start(TextView view, int startLine)
		{
			Start(view, startLine, startLine);
		}
		
		/// <summary>
		/// A value of -1 for either line cancels the request; otherwise MakeRange turns the lines
		/// into a whole-line range.
		/// </summary>
		public void Start(TextView view, int startLine, int endLine)
		{
			if (view == null || startLine == -1 || endLine == -1)
				return;
			
			SourceRange sourceRange = MakeRange(view, startLine, endLine);
			Start(view, sourceRange, false);
		}

		public void Start(TextView view, LanguageElement element)
		{
			Start(view, element, false);
		}
		
		public void Start(TextView view, LanguageElement element, bool highlightNodes)
		{
			Start(view, element, highlightNodes, true);
		}

		/// <summary>
		/// Without highlightNodes, for a childless element, or for a kind listed in IsHighLevel,
		/// the element's own range is highlighted. Otherwise the element's range is first scrolled
		/// into view. Then the span from the first child's start to the last child's end is
		/// highlighted, which scrolls and moves the caret a second time.
		/// </summary>
		public void Start(TextView view,
						  LanguageElement element, 
						  bool highlightNodes, 
						  bool keepStartLineVisible)
		{
			if (view == null || element == null)
				return;

			if (!highlightNodes || element.NodeCount == 0 || IsHighLevel(element))
			{
				Start(view, element.Range, false);
				return;
			}

			if (!EnsueRangeInView(view, element.Range))
				return; 
			
			Start(view, new SourceRange(element.FirstChild.Range.Start, element.LastChild.Range.End));
		}
		
		public void Start(TextView view, SourcePoint start, SourcePoint end)
		{
			if (view == null || start == SourcePoint.Empty || end == SourcePoint.Empty)
				return;
				
			Start(view, new SourceRange(start, end), false);
		}

		public void Start(TextView view, SourceRange range)
		{
			Start(view, range, false);
		}

		/// <summary>
		/// Common path for every overload: clamp the range, scroll it into view and move the caret,
		/// and record the view only after that succeeds. The bar width is recomputed from
		/// SelectionBarStyle on each start: 2 pixels for Thick, 1 otherwise. MarkLines then runs on
		/// the timer, and the other modes start the inherited animation over _TargetRect.
		/// </summary>
		void Start(TextView view, SourceRange range, bool viewWasScrolled)
		{
			if (view == null || range == SourceRange.Empty)
				return;

			_HighlightRange = CorrectRange(view, range);
			
			if (!EnsueRangeInView(view, _HighlightRange))
				return;

			_ActiveView = view;
			
			if (_SelectionBarStyle == SelectionBarStyle.Thick)
				_SelectionBarWidth = 2;
			else
				_SelectionBarWidth = 1;
			
			if (CalculateFields() && _DrawRectangle != Rectangle.Empty)
			{
				if (_HighlightMode == HighlightMode.MarkLines)
					StartMarkCodeHighlighting();
				else
					base.Start(_ActiveView.Handle, _TargetRect);
			}
		}

		/// <summary>
		/// After the base stop, invalidating _TargetRect makes the view repaint that area without
		/// the overlay.
		/// </summary>
		public override void Stop()
		{
			base.Stop();
			
			if (_ActiveView != null)
				_ActiveView.Invalidate(_TargetRect);
		}

		/// <summary>
		/// Ends a MarkLines highlight: clears _Active, invalidates the range so that the editor
		/// repaints it, and stops the timer so that it does not tick again.
		/// </summary>
		void _Timer_Tick(object sender, EventArgs e)
		{
			_Active = false;
			_ActiveView.Invalidate(_HighlightRange);
			_Timer.Stop();
		}
		#endregion

		#region Paint events
		/// <summary>
		/// Runs during the editor's background paint for the highlighted view only. Each non-empty
		/// line of the range is cut to the part inside the range, trimmed, and redrawn at its
		/// column in LineColor over the editor background. Example: "    return x;" with range
		/// columns 5 to 12 on one line gives Substring(4, 7), which is "return ", drawn as "return"
		/// at column 5.
		/// </summary>
		void PaintBackground(DevExpress.SolriNex.Core.EditorPaintEventArgs ea)
		{
			//------------------------------------------------------
			// PaintBackground
			//------------------------------------------------------
			if (!IsActive || _ActiveView == null || ea.TextView != _ActiveView)
				return; 

			Color backColor = SolriNex.VSSettings.BackgroundColor;

			for (int index = _HighlightRange.Start.Line; index <= _HighlightRange.End.Line; index++)
			{
				string text = _ActiveView.TextDocument.GetLine(index);
				if (text == null || text.Length == 0)
					continue;

				int startLineOffset = SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(text) + 1;

				if (_IsSimpleRect)
				{
					startLineOffset = Math.Max(startLineOffset, _HighlightRange.Start.Offset);
					text = text.Substring(startLineOffset - 1, _HighlightRange.End.Offset - startLineOffset);
				}
				else
				{
					if (index == _HighlightRange.Start.Line)
					{
						startLineOffset = _HighlightRange.Start.Offset;
						text = text.Substring(startLineOffset - 1);
					}
					else if (index == _HighlightRange.End.Line)
					{
						// On the last line the text keeps its indent until Trim, while
						// startLineOffset stays at the first non-whitespace column, so the trimmed
						// text lands where it sits in the editor.
						text = text.Substring(0, _HighlightRange.End.Offset - 1);
					}
				}
				text = text.Trim();
				ea.OverlayText(text, index, startLineOffset, _LineColor, backColor);
			}
		}		
		#endregion

		#region Painting
		/// <summary>
		/// Paints one animation frame. MarkLines returns false here because its effect comes from
		/// the timer and PaintBackground. Smoothing is switched off so that 1-pixel lines stay
		/// sharp, and the finally block restores it even if painting throws. SourceRange gets fill,
		/// outline and bars, FullBlock gets fill and outline, and StructuralSelection gets only its
		/// frame.
		/// </summary>
		protected override bool OnDrawCell(Graphics graphics)
		{
			if (!base.OnDrawCell(graphics))
				return false;

            if (_HighlightMode == HighlightMode.MarkLines)
                return false;
            
			int overlayOpacity = CountOpacity();
			SmoothingMode graphicsSmoothing = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.None;

			try
			{
				switch (_HighlightMode)
				{
					case HighlightMode.SourceRange:
						if (_FillRange)
							FillBlock(graphics, overlayOpacity);
						if (_OutlineRange)
							PaintOutlineRange(graphics, overlayOpacity);
						if (_DrawSelectionBars)
							PaintSelectionBars(graphics, overlayOpacity);
						break;
					
					case HighlightMode.FullBlock:
						if (_FillRange)
							FillBlock(graphics, overlayOpacity);
						if (_OutlineRange)
							PaintOutlineRange(graphics, overlayOpacity);
						break;
					
					case HighlightMode.StructuralSelection:
						PaintStructuralSelectionFrame(graphics, overlayOpacity);
						break;
				}
			}
			finally
			{
				graphics.SmoothingMode = graphicsSmoothing;
			}
			return true;
		}

		/// <summary>
		/// Opacity peaks when half the time remains and falls toward both ends. PercentRemaining
		/// 1.0 gives 0, clamped to 1; 0.75 gives 127; 0.5 gives 255; 0.25 gives 127; 0 gives 1.
		/// </summary>
		int CountOpacity()
		{
			int opacity;
			
			if (PercentRemaining >= 0.5)
			{
				opacity = (int)(255 - (2 * (PercentRemaining - 0.5) * 255));
			}
			else
			{
				opacity = (int)(255 - (2 * (0.5 - PercentRemaining) * 255));
			}
			
			if (opacity > 255)
				opacity = 255;
				
			if (opacity < 1)
				opacity = 1;

			return opacity;
		}	
		
		/// <summary>
		/// Fill alpha is 15% of the frame opacity, at least 1; at the peak of 255 that is 38.
		/// </summary>
		void FillBlock(Graphics graphics, int opacity)
		{
			int fillOpacity = (int)(opacity * 0.15f);
			if (fillOpacity < 1)
				fillOpacity = 1;
				
			using (Brush brush = new SolidBrush(Color.FromArgb(fillOpacity, _LineColor)))
				graphics.FillPath(brush, this._FillPath);
		}
		
		/// <summary>
		/// Outline alpha is 30% of the frame opacity, at least 1; at the peak of 255 that is 76.
		/// </summary>
		void PaintOutlineRange(Graphics graphics, int opacity)
		{
			int penOpacity = (int)(opacity * 0.3f);
			if (penOpacity < 1)
				penOpacity = 1;
				
			using (Pen pen = new Pen(Color.FromArgb(penOpacity, _LineColor), 1))
				graphics.DrawPath(pen, this._FillPath);
		}

		/// <summary>
		/// Bars use the full frame opacity. penOffset shifts a wider pen inward, so a 2-pixel bar
		/// stays inside the first box. The first box gets lines along its top and left, and the
		/// second along its bottom and right.
		/// </summary>
		void PaintSelectionBars(Graphics graphics, int opacity)
		{
			int penOffset = _SelectionBarWidth - 1;

			using (Pen pen = new Pen(Color.FromArgb(opacity, _LineColor), _SelectionBarWidth))
			{
				// Upper-left corner
				graphics.DrawLine(pen, _FirstRect.Left + penOffset, _FirstRect.Top + penOffset, _FirstRect.Right - 1, _FirstRect.Top + penOffset);
				graphics.DrawLine(pen, _FirstRect.Left + penOffset, _FirstRect.Top + penOffset, _FirstRect.Left + penOffset, _FirstRect.Bottom);

				// Lower-right corner
				graphics.DrawLine(pen, _SecondRect.Left,      _SecondRect.Bottom - 1, _SecondRect.Right - 1, _SecondRect.Bottom - 1);
				graphics.DrawLine(pen, _SecondRect.Right - 1, _SecondRect.Bottom - 1, _SecondRect.Right - 1, _SecondRect.Top);
			}
		}

		/// <summary>
		/// With selection bars the frame uses full opacity and the bar width; without them it uses
		/// a 1-pixel line at 30% opacity. It draws the left, top and bottom edges of _DrawRectangle
		/// and leaves the right side open.
		/// </summary>
		void PaintStructuralSelectionFrame(Graphics graphics, int opacity)
		{
			int penOpacity = (int)(opacity * 0.3f);
			int penOffset = 0;
			int penWidth = 1;

			if (_DrawSelectionBars)
			{
				penOpacity = opacity;
				penWidth = _SelectionBarWidth;
				penOffset = _SelectionBarWidth - 1;
			}

			if (penOpacity < 1)
				penOpacity = 1;

			using (Pen pen = new Pen(Color.FromArgb(penOpacity, _LineColor), penWidth))
			{
				// top-left corner
				graphics.DrawLine(pen, penOffset, 0, 0, _DrawRectangle.Height + penOffset);
				graphics.DrawLine(pen, penOffset, penOffset, _DrawRectangle.Width, penOffset);

				// lower-right corner
				graphics.DrawLine(pen, 0, _DrawRectangle.Height - 1, _DrawRectangle.Width, _DrawRectangle.Height - 1);
			}
		}
		#endregion

		#region Mark code highlighting
		/// <summary>
		/// Fills the bitmap with the editor background and then makes that color transparent.
		/// </summary>
		void ClearInitialBitmap(Bitmap bm)
		{
			if (bm == null)
				return; 

			Color backColor = SolriNex.VSSettings.BackgroundColor;
			Brush brush = new SolidBrush(backColor);
			
			using (Graphics proxyGraph = Graphics.FromImage(bm))
			{
				proxyGraph.Clear(backColor);
			}
			bm.MakeTransparent(backColor);
		}

		public Bitmap MakeBitmapFromString(string value, Color textColor, Color fillColor)
		{
			return MakeBitmapFromString(value, _ActiveView.Graphics, textColor, fillColor);
		}

		/// <summary>
		/// Renders text as a bitmap in the bold editor font, sized to the measured string and
		/// filled with fillColor; the caller owns the result. When GetLastLineTerminatorIndex
		/// reports an index, the text is cut there without trimming; otherwise it is trimmed. Null
		/// is returned for empty text or a missing Graphics.
		/// </summary>
		public Bitmap MakeBitmapFromString(string value, Graphics gr, Color textColor, Color fillColor)
		{
			if (value == string.Empty || gr == null)
				return null;

			int lineTerminatorIndex = SolriNex.StrUtil.GetLastLineTerminatorIndex(value);
			string text = value.Trim();

			if (lineTerminatorIndex >= 0)
				text = value.Substring(0, lineTerminatorIndex);

			if (text == null || text.Length == 0)
				return null;

			Brush brush = new SolidBrush(textColor);
			Font font = new Font(SolriNex.VSSettings.Font.Name, SolriNex.VSSettings.Font.Size, FontStyle.Bold);
			StringFormat strFormat = new StringFormat();
			CharacterRange[] characterRanges = { new System.Drawing.CharacterRange(0, text.Length) };
			strFormat.SetMeasurableCharacterRanges(characterRanges);
			strFormat.Alignment = StringAlignment.Near;
			strFormat.LineAlignment = StringAlignment.Near;
			strFormat.FormatFlags = StringFormatFlags.NoClip;

			SizeF stringSize = gr.MeasureString(text, font, new Point(0, 0), strFormat);
			Size size = stringSize.ToSize();

			Bitmap resultBm = new Bitmap(size.Width, size.Height, gr);
			using (Graphics resultGr = Graphics.FromImage(resultBm))
			{
				resultGr.Clear(fillColor);
				resultGr.DrawString(text, font, brush, 0, 0);
			}
			return resultBm;
		}

		void DrawMarkedLine(Graphics gr, Color textColor, int line)
		{
			// Offset 0 makes the other overload start at the line's first non-whitespace column,
			// and the end runs to just past the line's last character.
			DrawMarkedLine(gr, textColor, line, 0, GetLineLength(_ActiveView, line) + 1);
		}

		/// <summary>
		/// Draws the line's text from start to endOffset as a bitmap at its editor position, made
		/// relative to _TargetRect; gr must therefore have the target rectangle's top-left as its
		/// origin.
		/// </summary>
		void DrawMarkedLine(Graphics gr, Color textColor, int line, int startOffset, int endOffset)
		{
			if (gr == null)
				return;

			Color backColor = SolriNex.VSSettings.BackgroundColor;
			int start = startOffset;
			if (start < 1)
				start = GetLineOffset(_ActiveView, line);

			string text = _ActiveView.TextDocument.GetText(line, start, line, endOffset);
			Bitmap bm = MakeBitmapFromString(text, gr, textColor, backColor);
			if (bm == null)
				return;

			Point point = _ActiveView.GetPoint(line, start);
			int x = point.X - _TargetRect.Left;
			int y = point.Y - _TargetRect.Top;

			gr.DrawImage(bm, x, y);
		}

		/// <summary>
		/// Draws the first line from the range start to the line end, the last line from its indent
		/// to the range end, and every line between in full.
		/// </summary>
		void DrawMarkedText(Bitmap bm, Color textColor)
		{
			using (Graphics gr = Graphics.FromImage(bm))
			{
				for (int i = _HighlightRange.Start.Line; i <= _HighlightRange.End.Line; i++)
				{
					if (i == _HighlightRange.Start.Line)
						DrawMarkedLine(gr, textColor, i, _HighlightRange.Start.Offset, GetLineLength(_ActiveView, i) + 1);
					else if (i == _HighlightRange.End.Line)
						DrawMarkedLine(gr, textColor, i, 0, _HighlightRange.End.Offset);
					else
						DrawMarkedLine(gr, textColor, i);
				}
			}
		}

		/// <summary>
		/// Blends each channel linearly by percentRemaining into a fully opaque color; black to
		/// DodgerBlue (30,144,255) at 0.5 gives (15,72,127).
		/// </summary>
		Color GetTextColor(Color startColor, Color endColor, float percentRemaining)
		{
			int r = startColor.R + (int)((endColor.R - startColor.R) * percentRemaining);
			int g = startColor.G + (int)((endColor.G - startColor.G) * percentRemaining);
			int b = startColor.B + (int)((endColor.B - startColor.B) * percentRemaining);

			return Color.FromArgb(r, g, b);
		}

		/// <summary>
		/// Captures the view under _TargetRect and clears that image to transparency. It then draws
		/// the range's text in a color that moves from the plain-text color toward LineColor as
		/// percentRemaining falls, and paints the image at the cell origin.
		/// </summary>
		void MarkLines(Graphics graphics, float percentRemaining)
		{
			Bitmap bm = _ActiveView.GetImage(_TargetRect);
			ClearInitialBitmap(bm);
			Color startTextColor = SolriNex.VSSettings.PlainText.ForegroundColor;
			Color textColor = GetTextColor(startTextColor, _LineColor, 1 - percentRemaining);
			DrawMarkedText(bm, textColor);

			Color backColor = SolriNex.VSSettings.BackgroundColor;
			graphics.DrawImage(bm, 0, 0);
		}

		/// <summary>
		/// Restarting a running timer resets its countdown, so a new MarkLines request gets a full
		/// Duration.
		/// </summary>
		void StartMarkCodeHighlighting()
		{
			if (_Timer == null)
				return;
			
			if (_Timer.Enabled)
				_Timer.Stop();

			_Active = true;
			_Timer.Interval = this.Duration;
			_Timer.Start();
		}
		#endregion

		#region Properties

		/// <summary>
		/// Geometry is computed at Start from the mode in effect then, while OnDrawCell reads the
		/// mode on every frame.
		/// </summary>
		[Description("The view of the highlighting.")]
		public HighlightMode HighlightMode
		{
			get { return _HighlightMode; }
			set
			{
				if (_HighlightMode == value)
					return;
				
				_HighlightMode = value;
			}
		}

		public bool MakeBlockVisible
		{
			get { return _MakeBlockVisible; }
			set
			{
				_MakeBlockVisible = value;
			}
		}

		public bool MoveCaret
		{
			get { return _MoveCaret; }
			set
			{
				_MoveCaret = value;
			}
		}	
		
		[Description("The color of the highlight line.")]
		public Color LineColor
		{
			get { return _LineColor; }
			set
			{
				if (_LineColor == value)
					return;
				
				_LineColor = value;
			}
		}		

		/// <summary>
		/// Pixels added on each side of the highlight rectangle and the word boxes; read when Start
		/// computes the geometry.
		/// </summary>
		public int HighlightBorder
		{
			get { return _HighlightBorder; }
			set
			{
				_HighlightBorder = value;
			}
		}				
        
		[Description("If true, the highlighted source range will also be \"filled\" with a 15% transparent overlay in LineColor.")]
		[DefaultValue(true)]
		public bool FillRange
		{
			get { return _FillRange; }
			set { _FillRange = value; }
		}
		
		[Description("If true, the highlighted source range will also be outlined in a color that is 30% the transparency of LineColor.")]
		[DefaultValue(true)]
		public bool OutlineRange
		{
			get { return _OutlineRange; }
			set { _OutlineRange = value; }
		}
		
		[Description("If true, the source range will have selection bars drawn at the upper left and bottom right corners of the selection.")]
		[DefaultValue(true)]
		public bool DrawSelectionBars
		{
			get { return _DrawSelectionBars; }
			set { _DrawSelectionBars = value; }
		}
		
		/// <summary>
		/// Read at Start, which maps Thick to 2-pixel bars and any other style to 1-pixel bars.
		/// </summary>
		[Description("Determines the thickness of the selection bars. Thick bars are two pixels wide. Thin bars are one pixel wide.")]
		[DefaultValue(SelectionBarStyle.Thick)]
		public SelectionBarStyle SelectionBarStyle
		{
			get { return _SelectionBarStyle; }
			set { _SelectionBarStyle = value; }
		}
		#endregion
	}
} 
