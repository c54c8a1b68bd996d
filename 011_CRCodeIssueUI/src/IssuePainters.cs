/*
 * Supplies the colors for code issues and smells, plus several painters built on IssuePainterBase
 * that draw issues as marks inside a painter rectangle. The gap painters place issues by the base
 * class's gap offsets, while IssueBackgroundPainter and IssuePainter map line numbers to pixels
 * through YScale. Each painter picks the processor that the base class's DrawIssues hands its
 * issue collection to, by overriding GetPaintProcessor. All drawing goes to the Graphics,
 * rectangle and scale values computed once in the base constructor.
 */
using System;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
	#region Helper Classes
	public static class IssueColors
	{
		public static Color GetCodeIssueColor(CodeIssue issue)
		{
			Color issueColor;
			// Error and any type not listed here both get red, so only Warning, Information and
			// Mismatch change the color.
			if (issue.Type == CodeIssueType.Error)
				issueColor = Color.Red;
			else if (issue.Type == CodeIssueType.Warning)
				issueColor = Color.DarkOrange;
			else if (issue.Type == CodeIssueType.Information)
				issueColor = Color.SteelBlue;
			else if (issue.Type == CodeIssueType.Mismatch)
				issueColor = Color.DarkGray;
			else  issueColor = Color.Red;

			return issueColor;
		}

		public static Color GetSmellColor(CodeSmell smell)
		{
			// The smell's score, rounded and cast to a byte, is the blend amount between the smell
			// color and the indicator margin's background color.
			return SolriNex.Color.Blend(_SmellColor, SolriNex.VSSettings.IndicatorMargin.BackgroundColor, (byte)Math.Round(smell.Score));
		}

		private static Color _SmellColor = Color.SteelBlue;
	}
	#endregion

	#region Issue gap painter
	internal class IssueGapPainter : IssuePainterBase
	{
		/// <summary>
		/// This overload takes the document from the view itself; the other lets a caller paint a
		/// different document.
		/// </summary>
		public IssueGapPainter(Graphics graphics, TextView view, Rectangle rect) : base(graphics, view, view.TextDocument, rect) { }
		public IssueGapPainter(Graphics graphics, TextView view, TextDocument document, Rectangle rect) : base(graphics, view, document, rect) { }

		public override void DrawIssue(CodeIssue issue)
		{
			if (issue == null)
				return;

			// The result is a pixel Y, the midpoint of the issue's start and end offsets. With
			// start 40 and end 46 it is 43, so the bar below covers rows 42 to 44, inset 3 pixels
			// on the left and 2 on the right.
			int gapNumber = GetMiddleGapOffsetsForIssue(issue);
			Color issueColor = IssueColors.GetCodeIssueColor(issue);
			using (Brush pen = new SolidBrush(issueColor))
				Graphics.FillRectangle(pen, Rectangle.FromLTRB(PainterRect.X + 3, gapNumber - 1, PainterRect.X + PainterRect.Width - 2, gapNumber + 1));
		}
	}
	#endregion
	#region Issue background painter
	internal class IssueGapBackgroundPainter : IssuePainterBase
	{
		/// <summary>
		/// These bounds are not used by this class's own drawing; IssueBackgroundPainter reads them
		/// through the properties below to clip issues against the visible part of the view.
		/// </summary>
		private int		_ViewStartY;
		private int		_ViewStopY;
		private Color	_BackgroundColor;

		public IssueGapBackgroundPainter(	Graphics graphics,
											TextView view,
											TextDocument document,
											Rectangle rect,
											int viewStartY,
											int viewStopY,
											Color backgroundColor) : base(graphics, view, document, rect)
		{
			_ViewStartY			= viewStartY;
			_ViewStopY			= viewStopY;
			_BackgroundColor	= backgroundColor;
		}

		/// <summary>
		/// Gets IssuePaintProcessor
		/// </summary>
		/// <returns>IssuePaintProcessor</returns>
		protected override IssuePaintProcessor GetPaintProcessor()
		{
			return new IssueBackgroundPaintProcessor();
		}

		/// <summary>
		/// Draws issue
		/// </summary>
		/// <param name="issue">Issue</param>
		public override void DrawIssue(CodeIssue issue)
		{
			if (issue == null)
				return;

			SourceRange range = issue.Range;
			if (range.Start.Line == range.End.Line)
				return;

			int top, bottom;
			GetGapOffsetsForIssueBackground(issue, out top, out bottom);

			Color issueColor		= IssueColors.GetCodeIssueColor(issue);
			Color gradientStart		= SolriNex.Color.Blend(issueColor, BackgroundColor, 8);
			Color gradientEnd		= SolriNex.Color.Blend(issueColor, Color.White, 16);
			
			// The fill spans the whole painter width, in the issue color blended toward the
			// background color with a blend amount of 8.
			using (Brush brush = new SolidBrush(gradientStart))
				using (Brush gradBrush = new SolidBrush(gradientEnd))
					Graphics.FillRectangle(brush, Rectangle.FromLTRB(PainterRect.X, top, PainterRect.X + PainterRect.Width, bottom));
		}

		#region Properties
		public int ViewStartY { get { return _ViewStartY; } }
		public int ViewStopY { get { return _ViewStopY; } }
		public Color BackgroundColor { get { return _BackgroundColor; } }
		#endregion
	}
	internal class IssueBackgroundPainter : IssueGapBackgroundPainter
	{
		public IssueBackgroundPainter(	Graphics graphics,
										TextView view,
										TextDocument document,
										Rectangle rect,
										int viewStartY,
										int viewStopY,
										Color backgroundColor) : base(graphics, view, document, rect, viewStartY, viewStopY, backgroundColor) { }

		/// <summary>
		/// Gets IssuePaintProcessor
		/// </summary>
		/// <returns>IssuePaintProcessor</returns>
		protected override IssuePaintProcessor GetPaintProcessor()
		{
			return new IssueBackgroundPaintProcessor();
		}

		/// <summary>
		/// Draws issue
		/// </summary>
		/// <param name="issue">Issue</param>
		public override void DrawIssue(CodeIssue issue)
		{
			Rectangle furtherBounds = PainterRect;
			SourceRange range = issue.Range;
			int width = furtherBounds.Width;
			int top = (int)Math.Round(range.Start.Line * YScale) - 1;
			int bottom = (int)Math.Round(range.End.Line * YScale) + 1;
			Color issueColor = IssueColors.GetCodeIssueColor(issue);
			
			//Issue is completely outside the visible view
			if (bottom < ViewStartY || top > ViewStopY)
			{
				// An issue wholly outside ViewStartY to ViewStopY is drawn only in the dim blend,
				// and the method ends.
				using (Brush brush = new SolidBrush(SolriNex.Color.Blend(issueColor, BackgroundColor, 8)))
				{
					Graphics.FillRectangle(brush, Rectangle.FromLTRB(furtherBounds.X, top, furtherBounds.X + width, bottom));
				}
				return;
			}
			//Otherwise issue is not visible completely. Clipping
			else
			{
				//issue clipping over the top
				if (top < ViewStartY)
				{
					// Any part above the visible range keeps the dim blend, so only the visible
					// part is drawn in the lighter color.
					using (Brush brush = new SolidBrush(SolriNex.Color.Blend(issueColor, BackgroundColor, 8)))
					{
						Graphics.FillRectangle(brush, Rectangle.FromLTRB(furtherBounds.X, top, furtherBounds.X + width, ViewStartY));
					}
				}

				//clipping below
				if (bottom > ViewStopY)
				{
					using (Brush brush = new SolidBrush(SolriNex.Color.Blend(issueColor, BackgroundColor, 8)))
					{
						Graphics.FillRectangle(brush, Rectangle.FromLTRB(furtherBounds.X, ViewStopY, furtherBounds.X + width, bottom));
					}
				}

				//Update bounds to inscribe in view text
				if (top < ViewStartY)
					top = ViewStartY;
				// After clamping, top and bottom lie inside the visible range, so the lighter fill
				// below covers only the visible part of the issue.
				if (bottom > ViewStopY)
					bottom = ViewStopY;
			}

			//Painting of the visible bounds
			Color gradientEnd = SolriNex.Color.Blend(issueColor, Color.White, 16);
			using (Brush brush = new SolidBrush(gradientEnd))
				Graphics.FillRectangle(brush, Rectangle.FromLTRB(furtherBounds.X, top, furtherBounds.X + width, bottom));
		}
	}
	#endregion
	#region Issue painter
	internal class IssuePainter : IssuePainterBase
	{
		public IssuePainter(Graphics graphics, TextView view, TextDocument document, Rectangle rect) : base(graphics, view, document, rect) { }
		
		/// <summary>
		/// Draws issue
		/// </summary>
		/// <param name="issue">Issue</param>
		public override void DrawIssue(CodeIssue issue)
		{
			if (issue == null)
				return;
			
			Rectangle furtherBounds = PainterRect;
			SourceRange range = issue.Range;
			int width = furtherBounds.Width;
			int y = (int)Math.Round((range.Start.Line + range.End.Line) * YScale / 2) + furtherBounds.Y;
			int top = y - 1;
			// Clamping keeps the top from going negative; the bar is inset 2 pixels on both sides.
			if (top < 0)
				top = 0;
			int bottom = y + 1;
			Color issueColor = IssueColors.GetCodeIssueColor(issue);
			
			using (Brush brush = new SolidBrush(issueColor))
				Graphics.FillRectangle(brush, Rectangle.FromLTRB(furtherBounds.X + 2, top, furtherBounds.X + width - 2, bottom));
		}
	}
	#endregion
}
