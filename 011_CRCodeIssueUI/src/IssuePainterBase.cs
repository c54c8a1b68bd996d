using System;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// Base class for drawing issues for the <see cref="TextView.TextDocument"/>
	/// </summary>
	public abstract class IssuePainterBase
	{
		#region Private fields
		/// <summary>
		/// Height in pixels of one gap, the vertical unit into which document lines are bucketed.
		/// </summary>
		public const int GapWidth = 6;

		private Graphics		    _Graphics;
		private TextView		    _View;
		private TextDocument	    _Document;
		private Rectangle		    _PainterRect;
		private double				_GapWidth;
		private double				_GapsInRect;
		private int					_ScrollableLines;
		private double				_LinesInGap;
		private double				_YScale;
		private IssuePaintProcessor _Processor;
		#endregion
		#region Abstract methods
		/// <summary>
		/// Draws issue
		/// </summary>
		/// <param name="issue">Drawn issue</param>
		public abstract void DrawIssue(CodeIssue issue);
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="graphics">Graphics in which to paint</param>
		/// <param name="view">View in which to paint</param>
		/// <param name="document">Document in which to paint</param>
		/// <param name="rect">Painter rect</param>
		public IssuePainterBase(	System.Drawing.Graphics graphics,
									DevExpress.SolriNex.Core.TextView view,
									DevExpress.SolriNex.Core.TextDocument document,
									Rectangle rect)
		{
			_Graphics		= graphics;
			_View			= view;
			_Document		= document;
			_PainterRect	= rect;
			_YScale			= DocumentPainter.GetYScale(view, rect);
			_GapWidth		= GapWidth;
			// Integer division: (height-2)/6 truncates before becoming a double. For example, a
			// height of 100 gives 16 gaps, not 16.33.
			_GapsInRect		= (rect.Height - 2) / _GapWidth;
			_ScrollableLines= DocumentPainter.GetScrollableLinesCount(view, document);
			// For example, 800 scrollable lines over 16 gaps gives 50 lines per gap. Zero gaps
			// give infinity.
			_LinesInGap		= _ScrollableLines / _GapsInRect;
			_Processor		= GetPaintProcessor();
		}
		#endregion

		/// <summary>
		/// Gets one line low and one line high mid-issue Y pos offsets
		/// </summary>
		/// <param name="issue">Code issue</param>
		/// <returns>Mid-issue Y pos offset</returns>
		protected int GetMiddleGapOffsetsForIssue(CodeIssue issue)
		{
			int start, end;
			GetGapOffsetsForIssueBackground(issue, out start, out end);
			return (start + end) / 2;
		}

		protected void GetGapOffsetsForIssueBackground(CodeIssue issue, out int start, out int end)
		{
			start = 0;
			end = 0;
			SourceRange range = issue.Range;
			// Issue height in gaps is rounded and forced odd (at least 1), so that its midpoint
			// falls on a gap's centre line. For example, 4 gaps becomes 3.
			int issueSize = (int)Math.Round(range.LineCount / LinesInGap);
			if (issueSize > 0 && Math.IEEERemainder(issueSize, 2) == 0)
				issueSize--;

			if (issueSize == 0)
				issueSize = 1;

			// Start lines are 1-based, so line 1 maps to gap 0.
			int gapIndex = (int)Math.Ceiling((range.Start.Line - 1) / LinesInGap);
			
			start = PainterRect.Y + gapIndex * GapWidth;
			end = start + issueSize * GapWidth;
		}

		/// <summary>
		/// Gets IssuePaintProcessor
		/// </summary>
		/// <returns>IssuePaintProcessor</returns>
		protected virtual IssuePaintProcessor GetPaintProcessor()
		{
			return new IssuePaintProcessor();
		}

		/// <summary>
		/// Draws code issues
		/// </summary>
		/// <param name="issues">Code issues</param>
		public void DrawIssues(IEnumerable<CodeIssue> issues)
		{
			if (issues == null)
				return;

			_Processor.DrawIssues(this, issues);
		}

		/// <summary>
		/// Checks whether point is in painter bounds
		/// </summary>
		/// <param name="point">Point</param>
		/// <returns>True if point is in painter bounds. False otherwise</returns>
		public virtual bool ContainsPoint(CodeIssue issue, Point point)
		{
			if (issue == null)
				return false;

			Rectangle rect;
			if (issue.Range.LineCount == 1)
			{
				int gapNumber = GetMiddleGapOffsetsForIssue(issue);
				rect = Rectangle.FromLTRB(PainterRect.X, gapNumber - GapWidth / 2, PainterRect.X + PainterRect.Width, gapNumber + GapWidth / 2);
			}
			else
			{
				int gapStart, gapEnd; 
				GetGapOffsetsForIssueBackground(issue, out gapStart, out gapEnd);
				rect = Rectangle.FromLTRB(PainterRect.X, gapStart, PainterRect.X + PainterRect.Width, gapEnd);
			}

			return rect.Contains(point);
		}

		/// <summary>
		/// Gets code issues in the point
		/// </summary>
		/// <param name="issues">Code issues</param>
		/// <param name="point">Point</param>
		/// <returns>Code issues collection in the point</returns>
		public CodeIssue[] GetIssuesInPoint(IEnumerable<CodeIssue> issues, Point point)
		{
			// A point at (0,0) is treated as having no position, so null is returned.
			if (issues == null || point.IsEmpty)
				return null;

			ArrayList issuesInPoint = new ArrayList();
			foreach (CodeIssue issue in issues)
				if (ContainsPoint(issue, point))
					issuesInPoint.Add(issue);
			
			return (CodeIssue[])issuesInPoint.ToArray(typeof(CodeIssue));
		}

		public int GetGapNumber(Point pos)
		{
			if (pos.IsEmpty)
				return -1;

			int yPos = pos.Y - PainterRect.Y;
			if (yPos < 0)
				return -1;

			// The integer division truncates first, so Ceiling has no effect and this is the floor
			// of yPos/6.
			double gap = yPos / GapWidth;
			int gapNumber = (int)Math.Ceiling(gap);
			return gapNumber;
		}
		public int GetLineNumber(Point pos)
		{
			int gapNumber = GetGapNumber(pos);
			if (gapNumber < 0)
				return 0;

			int lineNumber = (int)(gapNumber * LinesInGap);
			// Results are clamped to line 1 or above. A point above the rect, or one without a
			// position, returns 0.
			if (lineNumber <= 0)
				lineNumber = 1;
			return lineNumber;
		}

		#region Properties
		/// <summary>
		/// Returns graphics
		/// </summary>
		public Graphics Graphics { get { return _Graphics; } }
		/// <summary>
		/// Returns TextView instance
		/// </summary>
		public TextView View { get { return _View; } }
		/// <summary>
		/// Returns TextDocumen instance
		/// </summary>
		public TextDocument Document { get { return _Document; } }
		/// <summary>
		/// Returns painter rect
		/// </summary>
		public Rectangle PainterRect { get { return _PainterRect; } }
		/// <summary>
		/// Returns y scale
		/// </summary>
		public double YScale { get { return _YScale; } }
		/// <summary>
		/// Returns gaps count in PainterRect
		/// </summary>
		public double GapsInRect { get { return _GapsInRect; } }
		/// <summary>
		/// Returns lines count in the View.TextDocument
		/// </summary>
		public int ScrollableLines { get { return _ScrollableLines; } }
		/// <summary>
		/// Returns lines count in one gap
		/// </summary>
		public double LinesInGap { get { return _LinesInGap; } }
		#endregion Properties
	}
}
