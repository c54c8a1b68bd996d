using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI
{
  /// <summary>
  /// The summary light of a document beside its issue bar: once the document's issues are checked,
  /// a disc in the color of the worst issue kind it holds (down to code smells), green when it holds
  /// none.
  /// </summary>
  public static class DocumentSummaryPainter
  {
    public static void Paint(Graphics graphics, TextDocument document, Rectangle rect, bool preferBottomRight)
    {
      using (Brush brush = new SolidBrush(SolriNex.VSSettings.IndicatorMargin.BackgroundColor))
        graphics.FillRectangle(brush, rect);
      int side = Math.Min(rect.Width, rect.Height);
      if (side <= 0 || !ErrorHighlightingPlugIn.HasIssuesChecked(document))
        return;
      // The light keeps to the corner the bar is nearest: its bottom when the summary is at the bottom right.
      Rectangle light = new Rectangle(rect.Left + (rect.Width - side) / 2, preferBottomRight ? rect.Bottom - side : rect.Top, side, side);
      CodeIssueType worst = SolriNex.Issues.GetWorst(document, CodeIssueType.CodeSmell);
      if (worst != CodeIssueType.None)
      {
        SolriNex.Issues.DrawIcon(graphics, light, worst);
        return;
      }
      light.Inflate(-1, -1);
      SmoothingMode smoothing = graphics.SmoothingMode;
      graphics.SmoothingMode = SmoothingMode.AntiAlias;
      graphics.FillEllipse(Brushes.LimeGreen, light);
      graphics.SmoothingMode = smoothing;
    }
  }
}
