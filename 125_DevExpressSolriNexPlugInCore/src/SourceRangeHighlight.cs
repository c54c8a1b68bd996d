/*
 * Draws a fading highlight over a span of source text in a text view, as an animation frame laid
 * over the view's window. Start turns the two ranges' positions into pixel rectangles and reserves
 * room above them for an optional caption. It then rebases everything to the frame's origin and,
 * when filling or outlining is on, builds the outline path once. The base animation calls
 * OnDrawCell for each frame, which derives an opacity from PercentRemaining and paints text, fill,
 * outline and corner bars from those shared rectangles and that path. Start must run before any
 * frame is drawn, because the rectangles and the path are set only there.
 */
#pragma warning restore 1591
#pragma warning disable 1591
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.Win32;
using System.Drawing.Drawing2D;
using System.Diagnostics.Design;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Extensions;

namespace DevExpress.SolriNex.PlugInCore {
  public class SourceRangeHighlight : AnimationFrame {
    private Color _LineColor = Color.Green;
    private string _Text = "";
    private bool _FillRange = true;
    private bool _OutlineRange = true;
    private bool _DrawSelectionBars = true;

    // local fields

    private GraphicsPath _FillPath;
    /// <summary>
    /// Pixel boxes around the first and second ranges. After Start they are relative to the frame's
    /// rectangle, not to the text view.
    /// </summary>
    private Rectangle _FirstRect;
    private Rectangle _SecondRect;
    private int _LineHeight;
    /// <summary>
    /// Y of the last highlighted line's top and of the first highlighted line's bottom, in frame
    /// coordinates; they form the steps in the multi-line outline.
    /// </summary>
    private int _TopOfBottomLine;
    private int _BottomOfTopLine;
    private bool _IsSimpleRect;
    private int _SelectionBarWidth = 2;
    private SelectionBarStyle _SelectionBarStyle = SelectionBarStyle.Thick;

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

    [DefaultValue("")]
    [Description("Optional text to draw at the top of the highlighted range.")]
    public string Text
    {
      get { return _Text; }
      set
      {
        if (_Text == value)
          return;
        _Text = value;
      }
    }
    [DefaultValue(true)]
    [Description("If true, the highlighted source range will also be \"filled\" with a 15% transparent overlay in LineColor.")]
    public bool FillRange
    {
      get { return _FillRange; }
      set { _FillRange = value; }
    }
    [DefaultValue(true)]
    [Description("If true, the highlighted source range will also be outlined in a color that is 30% the transparency of LineColor.")]
    public bool OutlineRange
    {
        get { return _OutlineRange; }
        set { _OutlineRange = value; }
    }
    [DefaultValue(true)]
    [Description("If true, the source range will have selection bars drawn at the upper left and bottom right corners of the selection.")]
    public bool DrawSelectionBars {
      get { return _DrawSelectionBars; }
      set { _DrawSelectionBars = value; }
    }
    [DefaultValue(SelectionBarStyle.Thick)]
    [Description("Determines the thickness of the selection bars. Thick bars are two pixels wide. Thin bars are one pixel wide.")]
    public SelectionBarStyle SelectionBarStyle {
      get { return _SelectionBarStyle; }
      set { _SelectionBarStyle = value; }
    }

    public SourceRangeHighlight(System.ComponentModel.IContainer container)
        : base(container) {
          
    }
    public SourceRangeHighlight()
      : base() { }

    /// <summary>
    /// Boxes both positions with 3 pixels of padding and adds one line height to the bottom. With
    /// points (40,20) and (100,20) and a LineHeight of 16, the result spans x 37..103 and y 17..39,
    /// a 66 by 22 rectangle.
    /// </summary>
    private Rectangle SourceRangeToRect(TextView textView, int startLine, int startOffset, int endLine, int endOffset) {
      Point p1 = textView.GetPoint(startLine, startOffset);
      Point p2 = textView.GetPoint(endLine, endOffset);
      int left = Math.Min(p1.X, p2.X) - 3;
      int top = Math.Min(p1.Y, p2.Y) - 3;
      int right = Math.Max(p1.X, p2.X) + 3;
      int bottom = Math.Max(p1.Y, p2.Y) + textView.LineHeight + 3;
      return new Rectangle(left, top, right - left, bottom - top);
    }

    /// <summary>
    /// The 30 pixels added above the top leave room for the caption, which OnDrawCell places 13
    /// pixels above the first box.
    /// </summary>
    private Rectangle UnionRects(Rectangle rect1, Rectangle rect2) {
      int left = Math.Min(rect1.Left, rect2.Left);
      int top = Math.Min(rect1.Top, rect2.Top) - 30;
      int right = Math.Max(rect1.Right, rect2.Right);
      int bottom = Math.Max(rect1.Bottom, rect2.Bottom);
      // Size must be at least 100 pixels wide for easier readability of drawn text
      if (right - left < 100)
        right = left + 100;
      return new Rectangle(left, top, right - left, bottom - top);
    }

    /// <summary>
    /// Rebases both boxes so that the union's top-left corner becomes (0,0).
    /// </summary>
    private void MakeRectsRelativeTo(Rectangle rect) {
      _FirstRect.Offset(-rect.Left, -rect.Top);
      _SecondRect.Offset(-rect.Left, -rect.Top);
    }

    /// <summary>
    /// When the first start line equals the second end line, the outline is one rectangle from the
    /// first box's top-left to the second box's bottom-right. Otherwise it is an eight-point step
    /// shape: it covers the first line from the start to the text area's right edge, every line
    /// between, and the last line from the left edge to the end. For that case targetRect is
    /// widened to run from the gutter to the view's right edge. The boxes are shifted by the old
    /// left minus the gutter width so their X values match the new origin, while their Y values
    /// stay as they were.
    /// </summary>
    private void BuildFillPath(int firstStartLine, int secondEndLine, int textViewGutterWidth, int textViewWidth, ref Rectangle targetRect) {
      Point[] points;
      byte[] types;
      
      if (firstStartLine == secondEndLine) {
        // Simple Rect:
        points = new Point[4];
        points[0] = new Point(_FirstRect.Left, _FirstRect.Top);
        points[1] = new Point(_SecondRect.Right - 1, _FirstRect.Top);
        points[2] = new Point(_SecondRect.Right - 1, _SecondRect.Bottom - 1);
        points[3] = new Point(_FirstRect.Left, _SecondRect.Bottom - 1);
      } else {
        // Complex Selection:
        _FirstRect.Offset(targetRect.Left - textViewGutterWidth, 0);
        _SecondRect.Offset(targetRect.Left - textViewGutterWidth, 0);
        points = new Point[8];
        points[0] = new Point(_FirstRect.Left, _FirstRect.Top);
        points[1] = new Point(textViewWidth - textViewGutterWidth, _FirstRect.Top);
        points[2] = new Point(textViewWidth - textViewGutterWidth, _TopOfBottomLine);
        points[3] = new Point(_SecondRect.Right - 1, _TopOfBottomLine);
        points[4] = new Point(_SecondRect.Right - 1, _SecondRect.Bottom - 1);
        points[5] = new Point(0, _SecondRect.Bottom - 1);
        points[6] = new Point(0, _BottomOfTopLine);
        points[7] = new Point(_FirstRect.Left, _BottomOfTopLine);

        targetRect.X = textViewGutterWidth;
        targetRect.Width = textViewWidth - textViewGutterWidth;
      }

      types = new byte[points.Length];
      for (int i = 0; i < points.Length; i++) {
        if (i == 0) {
          types[i] = 0;
        } else if (i == points.Length - 1) {
          types[i] = 128 + 1;
        } else {
          types[i] = 1;
        }
      }
      // Frees the path from an earlier Start before replacing it.
      if (_FillPath != null) {
        _FillPath.Dispose();
        _FillPath = null;
      }
      _FillPath = new GraphicsPath(points, types);
    }

    protected override void Dispose(bool disposing) {
      if (_FillPath != null) {
        _FillPath.Dispose();
        _FillPath = null;
      }
      base.Dispose(disposing);
    }

    public void Start(TextView textView, SourceRange firstRange, SourceRange secondRange) {
      Start(textView,
        firstRange.Top.Line, firstRange.Top.Offset, firstRange.Bottom.Line, firstRange.Bottom.Offset,
        secondRange.Top.Line, secondRange.Top.Offset, secondRange.Bottom.Line, secondRange.Bottom.Offset);
    }

    /// <summary>
    /// Returns without starting an animation when nothing is set to be drawn, or when either end
    /// line lies in a collapsed region.
    /// </summary>
    public void Start(TextView textView, int firstStartLine, int firstStartOffset, int firstEndLine, int firstEndOffset, int secondStartLine, int secondStartOffset, int secondEndLine, int secondEndOffset) {

      // The bar width is set here even if Start returns early below: 2 pixels for Thick and 1 for
      // any other style.
      if (_SelectionBarStyle == SelectionBarStyle.Thick)
        _SelectionBarWidth = 2;
      else
        _SelectionBarWidth = 1;

      if (!_OutlineRange && !_DrawSelectionBars && !_FillRange)
        return;

      if ((textView.Lines.InCollapsedRegion(firstStartLine)) || (textView.Lines.InCollapsedRegion(secondEndLine)))
        return;

      HWND window = (HWND)textView.Handle;
      _LineHeight = textView.LineHeight;
      _IsSimpleRect = (firstStartLine == secondEndLine);
      _FirstRect = SourceRangeToRect(textView, firstStartLine, firstStartOffset, firstEndLine, firstEndOffset);
      _SecondRect = SourceRangeToRect(textView, secondStartLine, secondStartOffset, secondEndLine, secondEndOffset);
      Rectangle targetRect = UnionRects(_FirstRect, _SecondRect);
      MakeRectsRelativeTo(targetRect);

      // Both values use the rebased boxes, so they must follow MakeRectsRelativeTo and precede
      // BuildFillPath, which reads them.
      _TopOfBottomLine = _SecondRect.Bottom - _LineHeight;
      _BottomOfTopLine = _FirstRect.Top + _LineHeight;
      if (_FillRange || _OutlineRange)
        BuildFillPath(firstStartLine, secondEndLine, textView.GutterWidth, textView.Width, ref targetRect);
      else
        _FillPath = null;
      // targetRect may have been widened by BuildFillPath through its ref parameter.
      base.Start(window, targetRect);
    }

    protected override bool OnDrawCell(Graphics graphics) {
      if (!base.OnDrawCell(graphics))
        return false;
      // Opacity peaks midway through the animation and is lowest at both ends: 255 -
      // |PercentRemaining - 0.5| * 510. At 0.5 it is 255 and at 0.75 it is 127. At 0 or 1 it
      // computes to 0 and is raised to 1.
      int opacity;
      if (PercentRemaining >= 0.5)
        opacity = (int)(255 - ((PercentRemaining - 0.5) * 2) * 255);
      else
        opacity = (int)(255 - ((0.5 - PercentRemaining) * 2) * 255);
      if (opacity > 255)
        opacity = 255;
      if (opacity < 0x1)
        opacity = 0x1;

      // The caption box starts 5 pixels right of and 13 pixels above the first box. It is 20
      // pixels tall and as wide as the target frame.
      if ((_Text != null) && (_Text != "")) {
        using (Font font = new Font("Arial", 8, FontStyle.Bold))
        using (Brush brush = new SolidBrush(Color.FromArgb(opacity, _LineColor))) {
          StringFormat format = new StringFormat();
          format.Alignment = StringAlignment.Near;
          format.LineAlignment = StringAlignment.Near;
          format.FormatFlags = StringFormatFlags.LineLimit;
          Rectangle rect = new Rectangle(_FirstRect.Left + 5, _FirstRect.Top - 13, TargetFrame.Width, 20);
          graphics.SmoothingMode = SmoothingMode.AntiAlias;
          graphics.DrawString(_Text, font, brush, rect, format);
        }
      }

      // Antialiasing is switched off again so the fill, outline and bars keep hard pixel edges.
      graphics.SmoothingMode = SmoothingMode.None;
      if (_FillRange) {
        // The fill alpha is 15% of the frame opacity and the outline alpha is 30%, each kept at 1
        // or more. At full opacity this gives 38 and 76.
        int fillOpacity = (int)(opacity * 0.15f);
        if (fillOpacity < 1)
          fillOpacity = 1;
        using (Brush brush = new SolidBrush(Color.FromArgb(fillOpacity, _LineColor)))
          graphics.FillPath(brush, _FillPath);
      }

      if (_OutlineRange) {
        int pathOpacity = (int)(opacity * 0.3f);
        if (pathOpacity < 1)
          pathOpacity = 1;
        using (Pen pen = new Pen(Color.FromArgb(pathOpacity, _LineColor), 1))
          graphics.DrawPath(pen, _FillPath);
      }

      // The bars trace the top and left edges of the first box and the bottom and right edges of
      // the second, bracketing the upper-left and lower-right corners. For a one-line range the
      // left bar runs 4 pixels past the bottom of the top line, and the right bar reaches 6 pixels
      // above the top of the bottom line.
      if (_DrawSelectionBars) {
        int simpleBarHeightOffset = 0;
        int simpleBarWidthOffset = 0;
        if (_IsSimpleRect) {
          simpleBarHeightOffset = 6;
          simpleBarWidthOffset = 4;
        }
        // Shifts a 2-pixel pen 1 pixel inward along the first box's top and left edges; a 1-pixel
        // pen gets no shift.
        int halfSelectionBarWidthOffset = _SelectionBarWidth - 1;
        using (Pen pen = new Pen(Color.FromArgb(opacity, _LineColor), _SelectionBarWidth)) {
          graphics.DrawLine(pen, _FirstRect.Left + halfSelectionBarWidthOffset, _FirstRect.Top + halfSelectionBarWidthOffset, _FirstRect.Right - 1, _FirstRect.Top + halfSelectionBarWidthOffset);
          graphics.DrawLine(pen, _FirstRect.Left + halfSelectionBarWidthOffset, _FirstRect.Top + halfSelectionBarWidthOffset, _FirstRect.Left + halfSelectionBarWidthOffset, _BottomOfTopLine + simpleBarWidthOffset);
          graphics.DrawLine(pen, _SecondRect.Left, _SecondRect.Bottom - 1, _SecondRect.Right - 1, _SecondRect.Bottom - 1);
          graphics.DrawLine(pen, _SecondRect.Right - 1, _SecondRect.Bottom - 1, _SecondRect.Right - 1, _TopOfBottomLine - simpleBarHeightOffset);
        }
      }
      return true;
    }
  }
}
