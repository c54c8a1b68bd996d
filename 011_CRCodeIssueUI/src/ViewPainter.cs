/*
 * Paints the issue indicator strip for a text view. PaintIssues first fills the rectangle with the
 * indicator margin background, then paints a band for each code smell, then a band for each code
 * issue. Issue bands are drawn after smell bands, so they appear on top where the two overlap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;

namespace CR_CodeIssueUI
{
  public class ViewPainter
  {
    /// <summary>
    /// A smell is skipped unless both its start and end map to points; the band spans the full
    /// width from the start line's top to the bottom of the end line, e.g. start Y 40, end Y 56,
    /// line height 16 gives 40 to 72.
    /// </summary>
    private static void PaintCodeSmellsInView(Graphics graphics, TextView textView, Rectangle rect)
    {
      IEnumerable<CodeSmell> smells = SolriNex.Issues.GetCodeSmellsInView(textView);
      foreach (CodeSmell smell in smells)
      {
        if (!(textView.GetPoint(smell.Range.Start, out Point p1) && textView.GetPoint(smell.Range.End, out Point p2)))
          continue;
        Color c = IssueColors.GetSmellColor(smell);
        using (Brush brush = new SolidBrush(c))
        {
          graphics.FillRectangle(brush, Rectangle.FromLTRB(0, p1.Y, rect.Width, p2.Y + textView.LineHeight));
        }
      }
    }

    private static void PaintCodeIssuesInView(Graphics graphics, TextView textView, Rectangle rect)
    {
      IEnumerable<CodeIssue> issues = SolriNex.Issues.GetIssuesInView(textView);
      foreach (CodeIssue issue in issues)
      {
        if (!(textView.GetPoint(issue.Range.Start, out Point p1) && textView.GetPoint(issue.Range.End, out Point p2)))
          continue;
        Color c = IssueColors.GetCodeIssueColor(issue);
        using (Brush brush = new SolidBrush(c))
        {
          graphics.FillRectangle(brush, Rectangle.FromLTRB(0, p1.Y, rect.Width, p2.Y + textView.LineHeight));
        }
      }
    }

    /// <summary>
    /// The background must be filled first, since the smell and issue bands are drawn over it.
    /// </summary>
    public static void PaintIssues(Graphics graphics, TextView textView, Rectangle rect)
    {
      using (SolidBrush brush = new SolidBrush(SolriNex.VSSettings.IndicatorMargin.BackgroundColor))
      {
        graphics.FillRectangle(brush, rect);
      }

      PaintCodeSmellsInView(graphics, textView, rect);
      PaintCodeIssuesInView(graphics, textView, rect);
    }
  }
}
