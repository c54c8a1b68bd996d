/*
 * Draws a scaled map of a whole document into a rectangle: the background, a band marking the
 * lines the view shows, and marks for the document's issues. Every line maps to a y offset through
 * one scale, the rectangle height minus 2 divided by the document's line count plus the visible
 * line count minus 1. The private PaintIssues reads a set of option flags, picks a foreground and
 * a background issue painter, fetches the issues once, and draws in a fixed order: background
 * fill, view band and outline, background painter, foreground painter. The public Paint methods
 * pass fixed flag combinations to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// GapViewOutline is Gap plus ViewOutline (4 + 8 = 12), so for a value of 12 IsOptionSet
    /// reports both Gap and ViewOutline as set.
    /// </summary>
    [Flags]
    public enum IssuePainterOptions
    {
        None       = 0,
        Background = 1,
        Simple     = 2,
        Gap        = 4,

        ViewOutline    = 8,
        GapViewOutline = 12
    }
        
    public class DocumentPainter
    {
        /// <summary>
        /// True only when every bit of option is present in options; with None (0) as the option it
        /// is always true.
        /// </summary>
        static bool IsOptionSet(IssuePainterOptions options, IssuePainterOptions option)
        {
            return (options & option) == option;
        }

        /// <summary>
        /// Simple is tested before Gap, so Simple wins when both are set; with neither set there is
        /// no painter and null is returned.
        /// </summary>
        private static IssuePainterBase GetPainter(IssuePainterOptions type, Graphics graphics, TextDocument document, TextView view, Rectangle rect)
        {
            if (IsOptionSet(type, IssuePainterOptions.Simple))
                return new IssuePainter(graphics, view, document, rect);

            if (IsOptionSet(type, IssuePainterOptions.Gap))
                return new IssueGapPainter(graphics, view, document, rect);

            return null;
        }

        private static IssuePainterBase GetBackGroundPainter(IssuePainterOptions type, 
            Graphics graphics, TextDocument document, TextView view, Rectangle rect, Color backgroundColor, int viewStartY, int viewStopY)
        {
            if (IsOptionSet(type, IssuePainterOptions.Simple))
                return new IssueBackgroundPainter(graphics, view, document, rect, viewStartY, viewStopY, backgroundColor);

            if (IsOptionSet(type, IssuePainterOptions.Gap))
                return new IssueGapBackgroundPainter(graphics, view, document, rect, viewStartY, viewStopY, backgroundColor);

            return null;
        }

        /// <summary>
        /// Example: rect.Y 10, height 202, 100 lines, 50 visible gives a scale of 200/149 ≈ 1.342.
        /// TopLine 21 gives round(20 × 1.342) = 27, plus 10 = 37. The bottom line is raised to at
        /// least TopLine + 50 − 1 = 70, which keeps the band full height when the document's end is
        /// on screen. viewStopY is then round(70 × 1.342) + 1 + 10 = 105.
        /// </summary>
        private static void GetPainterParams(TextDocument textDocument, TextView view, Rectangle rect, 
            out int viewStartY, out int viewStopY, out double yScale)
        {
            yScale = GetYScale(textDocument, view, rect);

            viewStartY = (int)Math.Round((view.TopLine - 1) * yScale);
            viewStartY += rect.Y;

            // Only the top is clamped; viewStopY may reach below the rectangle.
            if (viewStartY < rect.Y)
                viewStartY = rect.Y;

            int bottomLine = view.BottomLine;

            if (bottomLine < view.TopLine + view.VisibleLineCount - 1)
                bottomLine = view.TopLine + view.VisibleLineCount - 1;

            viewStopY = (int)Math.Round(bottomLine * yScale) + 1;
            viewStopY += rect.Y;
        }

        private static void DrawBackground(Graphics graphics, Rectangle rect, Color color)
        {
            using(Brush background = new SolidBrush(color))
                graphics.FillRectangle(background, rect);
        }

        private static void DrawTextViewRect(Graphics graphics, Rectangle rect, int viewStartY, int viewStopY, Color color)
        {
            // A fixed light blue with alpha 170, so the background and issue marks drawn under it
            // stay visible through the band.
            Color viewRectColor = Color.FromArgb(192, 221, 252);
            viewRectColor = Color.FromArgb(170, viewRectColor);

            using (Brush textViewBrush = new SolidBrush(viewRectColor))
                graphics.FillRectangle(textViewBrush, rect.X, viewStartY, rect.Width, viewStopY - viewStartY);
        }

        /// <summary>
        /// Lines blended from the margin colour run along the rectangle's bottom and left edges and
        /// just above the band. Dark translucent lines run along the band's right and bottom edges,
        /// and white translucent lines along its left and top edges.
        /// </summary>
        private static void DrawTextViewOutline(Graphics graphics, Rectangle rect, int viewStartY, int viewStopY)
        {
            int width = rect.Width;

            using(Pen outlinePen = new Pen(SolriNex.Color.Blend(SolriNex.VSSettings.IndicatorMargin.BackgroundColor, SystemColors.ControlDark, (byte)75)))
            {
                // Turns anti-aliasing off so one-pixel lines stay sharp. The setting is left on
                // the Graphics after the method returns.
                graphics.SmoothingMode = SmoothingMode.None;
                graphics.DrawLine(outlinePen, rect.X, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
                graphics.DrawLine(outlinePen, rect.X, rect.Top, rect.X, rect.Bottom);
                graphics.DrawLine(outlinePen, rect.X + 1, viewStartY - 1, rect.X + width, viewStartY - 1);
            }

            using(Pen outlinePen = new Pen(Color.FromArgb(80, Color.Black)))
            {
                graphics.DrawLine(outlinePen, rect.X + width - 1, viewStartY, rect.X + width - 1, viewStopY);
                graphics.DrawLine(outlinePen, rect.X + 1, viewStopY, rect.X + width, viewStopY);
            }

            using(Pen shadowPen = new Pen(Color.FromArgb(140, Color.White)))
            {
                graphics.DrawLine(shadowPen, rect.X + 1, viewStartY, rect.X + 1, viewStopY);
                graphics.DrawLine(shadowPen, rect.X + 1, viewStartY, rect.X + width, viewStartY);
            }
        }

        /// <summary>
        /// With no document or view nothing is drawn, not even the background.
        /// </summary>
        static void PaintIssues(IssuePainterOptions type, Graphics graphics, TextDocument document, TextView view, Rectangle rect)
        {
            if (document == null || view == null)
                return;

            Color backGround = SolriNex.Color.Blend(
                SolriNex.VSSettings.IndicatorMargin.BackgroundColor,
                Color.Black,
                (byte)96);

            if (IsOptionSet(type, IssuePainterOptions.Background))
                DrawBackground(graphics, rect,
                    SolriNex.Color.Blend(
                        SolriNex.VSSettings.IndicatorMargin.BackgroundColor,
                        Color.Black,
                        (byte)96));

            int viewStartY, viewStopY;
            double yScale;

            GetPainterParams(document, view, rect, out viewStartY, out viewStopY, out yScale);
            
            IssuePainterBase painter = GetPainter(type, graphics, document, view, rect);
            IssuePainterBase backPainter = GetBackGroundPainter(type, graphics, document, view, rect, backGround, viewStartY, viewStopY);

            IEnumerable<CodeIssue> issues = null;

            // Issues are fetched only if at least one painter exists, so a flag set without Simple
            // or Gap draws no issues.
            if (backPainter != null || painter != null)
                issues = SolriNex.Issues.GetIssuesInDocument(document);

            if (IsOptionSet(type, IssuePainterOptions.ViewOutline))
            {
                DrawTextViewRect(graphics, rect, viewStartY, viewStopY, backGround);
                DrawTextViewOutline(graphics, rect, viewStartY, viewStopY);
            }

            // Exact equality: only the bare GapViewOutline value skips the background painter, and
            // the foreground gap painter still draws. Adding Background to 12 turns the background
            // painter back on.
            if (type != IssuePainterOptions.GapViewOutline && backPainter != null)
                backPainter.DrawIssues(issues);

            if (painter != null)
                painter.DrawIssues(issues);
        }

        /// <summary>
        /// Example: 100 lines with 50 visible gives 149. The extra visible lines let the last line
        /// scroll up to the top of the view.
        /// </summary>
        public static int GetScrollableLinesCount(TextView view)
        {
            return GetScrollableLinesCount(view, view.TextDocument);
        }

        public static int GetScrollableLinesCount(TextView view, TextDocument document)
        {
            return document.LineCount + view.VisibleLineCount - 1;
        }

        public static double GetYScale(TextView textView, Rectangle rect)
        {
            if(textView == null)
                return 0;
            
            return GetYScale(textView.TextDocument, textView, rect);
        }

        /// <summary>
        /// Returns 0 when the document or view is null and 1 when the capacity is below 1.
        /// Otherwise it gives pixels per line after 2 pixels of height are held back.
        /// </summary>
        public static double GetYScale(TextDocument textDocument, TextView textView, Rectangle rect)
        {
            if (textDocument == null || textView == null)
                return 0;

            int viewCapacity = GetScrollableLinesCount(textView, textDocument);

            if (viewCapacity < 1) 
                return 1;
            
            double scaleY = (double)(rect.Height - 2) / viewCapacity;
            return scaleY;
        }

        public static int GetIssueVertOffset(CodeIssue issue, TextView view, Rectangle rect)
        {
            double scaleY = GetYScale(view, rect);

            SourceRange range = issue.Range;

            double offsetX = rect.Width;

            int sourceLineCenter = (int)Math.Round((range.Start.Line + range.End.Line) * scaleY / 2.0);
            return sourceLineCenter + rect.Y;
        }

        /// <summary>
        /// Background fill, simple issue marks and the view band with outline.
        /// </summary>
        public static void PaintIssues(Graphics graphics, TextDocument document, TextView view, Rectangle rect)
        {
            PaintIssues(IssuePainterOptions.Background | IssuePainterOptions.Simple | IssuePainterOptions.ViewOutline, graphics, document, view, rect);
        }

        /// <summary>
        /// Same layers as PaintIssues, but with the gap painters instead of the simple ones.
        /// </summary>
        public static void PaintIssuesInGaps(Graphics graphics, TextDocument document, TextView view, Rectangle rect)
        {
            PaintIssues(IssuePainterOptions.Background | IssuePainterOptions.Gap | IssuePainterOptions.ViewOutline, graphics, document, view, rect);
        }

        public static void PaintIssuesInGapsWithoutViewOutline(Graphics graphics, TextDocument document, TextView view, Rectangle rect)
        {
            PaintIssues(IssuePainterOptions.Background | IssuePainterOptions.Gap, graphics, document, view, rect);
        }

        /// <summary>
        /// Draws the view band, its outline and the gap painter's foreground marks, with no
        /// background fill and no background issue painter.
        /// </summary>
        public static void PaintViewOutline(Graphics graphics, TextDocument document, TextView view, Rectangle rect)
        {
            PaintIssues(IssuePainterOptions.GapViewOutline, graphics, document, view, rect);
        }
    }
}
