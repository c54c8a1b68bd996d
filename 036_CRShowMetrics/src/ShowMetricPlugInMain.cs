using DevExpress.SolriNex.Core;
using System;
using System.CodeDom;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Drawing;
using DevExpress.SolriNex.UserControls;

namespace CR_ShowMetrics
{
  public partial class ShowMetricPlugIn : StandardPlugIn
  {
    // Assumed width of the member icons rendered in the tree view gutter
    const int INT_MemberIconWidth = 16;
    const int INT_PixelBorder = 4;

    public ShowMetricPlugIn()
    {
      // Required for designer support - do not remove
      InitializeComponent();
    }

    public override void InitializePlugIn()
    {
      base.InitializePlugIn();

      //User's Metric Config
      Settings.Load();

      //Create and add our VisualizeToolbar button
      CreateVisualizeButton();
    }

    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }

    /// <summary>
    /// Decides whether the metric goes after the last character of the line (true) or in the gutter
    /// before the code (false). It returns false only when the line's first non-blank character
    /// begins close enough to the gutter that the metric and member icon would overlap it.
    /// </summary>
    private bool ShouldShowMetricAtEndOfLine(DevExpress.SolriNex.Core.TextView textView, int lineNumber, string codeLine, int metricWidth)
    {
      if (Settings.MetricOnRight)
        return true;

      if (codeLine == null || codeLine.Length <= 0)
        return false;

      // Only spaces and tabs count as indentation here, and an all-blank line keeps the metric in
      // the gutter.
      string str = codeLine.TrimStart(' ', '\t');
      if (str.Length == 0)
        return false;
      // With no indentation there is no room before the code at all.
      if (codeLine.Length == str.Length)
        return true;
      // Text view offsets are 1-based, so four leading spaces give offset 5, the first visible
      // character.
      int offset = codeLine.Length - str.Length + 1;
      Point pt;
      // If the position cannot be resolved, end of line is the fallback.
      if (!textView.GetPoint(lineNumber, offset, out pt))
        return true;

      // Example: gutter 20, metric 12, border 4 and icon 16 give 52, so code starting at x 52 or
      // less is too close.
      return pt.X <= (textView.GutterWidth + metricWidth + INT_PixelBorder + INT_MemberIconWidth);
    }

    private void UpdateVisualizeButtonState()
    {
      if (_VisualizeButton == null)
        return;
      _VisualizeButton.IsDown = Settings.Enabled;
    }

    private void CreateVisualizeButton()
    {
      if (SolriNex.Menus == null || SolriNex.Menus.VisualizeToolBar == null) return;

      _VisualizeButton = SolriNex.Menus.VisualizeToolBar.AddButton(DevExpress.SolriNex.Core.VisualizeButtons.MetricsVisualization, Settings.Enabled);
      if (_VisualizeButton != null)
        _VisualizeButton.Click += new DevExpress.SolriNex.Menus.MenuButtonClickEventHandler(VisualizeButton_Click);
    }

    private void ShowMetricPlugIn_EditorPaintLanguageElement(EditorPaintLanguageElementEventArgs ea)
    {
      if (!Settings.Enabled)
        return;

      LanguageElement element = ea.LanguageElement;

      // Only methods and properties get a metric; every other element type is skipped.
      switch (element.ElementType)
      {
        default:
          return;
        case LanguageElementType.Method:
        case LanguageElementType.Property:
          break;
      }

      // don't draw the metric for methods that are part of an interface implementation
      if (element.GetParentInterface() != null)
        return;

      SourceRange range = element.Range;
      int offsetX = DEFAULT_OFFSETX;

      Point startPoint;
      TextView textView = ea.PaintArgs.TextView;
      // Hidden lines are skipped before any measuring or tile creation.
      if (!textView.Lines.IsVisible(range.Start))
        return;
      if (!textView.GetPoint(range.Start, out startPoint))
        return;

      // If an element is not collapsed, it will return a valid point
      int offsetY = startPoint.Y;

      // However, if an element is collpased, then Range.Start does not include the collapsed template. (In this case, it includes the
      // offset 'into' the line where the template is.) So CollapsibleRange.Start must be used.

      Point checkPoint;
      int startOffsetLine = range.Start.Line;
      string lineText = ea.PaintArgs.TextDocument.GetLine(startOffsetLine);

      int startOffsetOffset = DEFAULT_OFFSETX;
      int offset = TEXTVIEW_START_INDEX;

      // The number is computed on every paint, so Metric.GetValue runs each time the element is
      // redrawn.
      int retVal = Metric.GetValue(element, range);
      string computedMeasure = retVal.ToString();
      SizeF metricSize = ea.PaintArgs.Graphics.MeasureString(computedMeasure, Settings.Font);

      bool shouldPrintAtEOL = ShouldShowMetricAtEndOfLine(textView, startOffsetLine, lineText, (int)metricSize.Width);
      if (shouldPrintAtEOL)
      {
        offset = GetCharOffset(lineText);
        // A collapsed element's line text does not show the collapsed template, so the offset
        // comes from CollapsibleRange.Start. The extra three space widths leave room for the
        // collapsed marker.
        if (element.Collapsed)
        {
          SourcePoint point = element.CollapsibleRange.Start;
          offset = point.Offset;
          offsetX = (ea.PaintArgs.SpaceWidth * 3) + INT_PixelBorder;
        }
        else
          offsetX = INT_PixelBorder;
      }

      // If this lookup fails, offsetX stays relative (0 or the end-of-line padding) rather than an
      // absolute x.
      if (textView.GetPoint(startOffsetLine, offset, out checkPoint))
      {
        offsetX = checkPoint.X + offsetX;
        offsetY = checkPoint.Y;
      }

      // To position the metric vertically centered in the line, get difference between fontheight and textviewlineheight and then divide by 2
      float verticalDifference = (int)(textView.LineHeight - (Settings.Font.GetHeight(ea.PaintArgs.Graphics))) / 2;

      int interimoffsetY = offsetY;
      int offsetYValue = interimoffsetY + (int)verticalDifference;

      using (Brush brushMetric = new SolidBrush(Settings.TextColor))
      {
        if (Settings.ClickableMetrics)
        {
          Rectangle rect = new Rectangle(offsetX, offsetYValue, (int)metricSize.Width, (int)metricSize.Height);

          if (shouldPrintAtEOL)
          {
            // If we are printing at the end-of-line, then check that there isn't anything else already there
            // and if there is, then move our rectangle after that
            Tile tile = ea.PaintArgs.TextView.TileCollection.GetIntersectedTile(rect);
            // This moves only the clickable tile. The string below is still drawn at the unshifted
            // offsetX.
            if (tile != null)
            {
              // We've overrun another tile
              rect.X = tile.Bounds.Right;
            }
          }

          // Create Object that contains MetricData
          MetricData metricData = new MetricData(rect, computedMeasure);

          // Create Tile Array so that we can click on it to get options
          Tile t = NewTile(rect, metricData);

          // Add tile to Collection
          ea.PaintArgs.TextView.AddTile(t);
        }

        // Draw actual metric
        ea.PaintArgs.Graphics.DrawString(computedMeasure, Settings.Font, brushMetric, offsetX, offsetYValue);
      }
    }

    /// <summary>
    /// Returns the 1-based offset just past the last non-whitespace character. Example: "foo  "
    /// gives 6 - 2 = 4. An all-whitespace line counts down to 1.
    /// </summary>
    private int GetCharOffset(string lineText)
    {
      if (string.IsNullOrEmpty(lineText))
        return TEXTVIEW_START_INDEX;

      int offset = DEFAULT_OFFSETX;

      if (lineText.Length > 0)
      {
        offset = lineText.Length + 1;
        for (int i = lineText.Length - 1; i >= 0; i--)
        {
          if (char.IsWhiteSpace(lineText[i]) == false)
            break;

          offset--;
        }
      }

      if (offset < TEXTVIEW_START_INDEX)
        offset = TEXTVIEW_START_INDEX;

      return offset;
    }

    private void ShowMetricPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
    {
      // Reloading only for this plug-in's own options page avoids reloading settings on unrelated
      // option changes.
      if (!ea.OptionsPages.Contains(typeof(OptShowMetrics)))
        return;

      // Check to see whether we must refresh Metric cache
      Settings.Load();

      UpdateVisualizeButtonState();

      // Refresh back to default
      SolriNex.TextViews.Refresh();
    }

    //Metric Tile Code
    private void ShowMetricPlugIn_TileMouseEnter(object sender, TileEventArgs ea)
    {
      ea.Tile.Invalidate();
    }

    private void ShowMetricPlugIn_TileMouseLeave(object sender, TileEventArgs ea)
    {
      ea.Tile.Invalidate();
    }

    private void ShowMetricPlugIn_TileMouseDown(object sender, TileMouseEventArgs ea)
    {
      if (ea.MouseArgs.Button != System.Windows.Forms.MouseButtons.Left)
        return;

      // Show options, cancel current editor click - because we don't want people to see the cursor where they've clicked
      MetricsMenu.Show(ea);
      // Cancelling keeps the editor from moving the caret to the clicked spot.
      ea.MouseArgs.Cancel = true;
    }

    //Fix click problem
    private void ShowMetricPlugIn_EditorPaintBackground(EditorPaintEventArgs ea)
    {
      Tile tile = ea.TextView.ActiveTile;
      if (tile == null)
        return;

      // Tiles from other plug-ins share the view, so only tiles created here are repainted.
      if (!TileIsOurs(tile))
        return;

      Rectangle rect = tile.Bounds;

      // Slant tile location left to fix cursor problems with tile
      using (Brush brushBackground = new SolidBrush(SolriNex.VSSettings.BackgroundColor))
      {
        // The fill is inset by one pixel on the left and top.
        rect.X += 1;
        rect.Y += 1;
        rect.Width -= 1;
        rect.Height -= 1;
        ea.Graphics.FillRectangle(brushBackground, rect);
      }

      // Draw Metric Value, Use Non-Opacity set color for text on top of this hack opacity thingy
      MetricData metricData = tile.Object as MetricData;
      if (metricData == null)
        return;

      using (Brush brushText = new SolidBrush(Settings.TextColorNoOpacitySet))
      {
        Rectangle rectangle = metricData.TileRect;
        using (Font fontMetric = new Font(Settings.Font, FontStyle.Bold))
          ea.Graphics.DrawString(metricData.TileText, fontMetric, brushText, rectangle.Left, rectangle.Top);
      }
    }

    private void ShowMetricPlugIn_TileSetCursor(object sender, TileSetCursorEventArgs ea)
    {
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
      // Cancelling keeps the editor from replacing the arrow with its text cursor over the tile.
      ea.SetCursorArgs.Cancel = true;
    }

    private void VisualizeButton_Click(object sender, DevExpress.SolriNex.Menus.MenuButtonClickEventArgs e)
    {
      if (_VisualizeButton == null)
        return;

      // Toggling here, then syncing the button from the setting, keeps the button and the setting
      // in step.
      Settings.Enabled = !Settings.Enabled;
      UpdateVisualizeButtonState();
      SolriNex.TextViews.Refresh();
    }
  } // class ShowMetricPlugIn
} // CR_ShowMetrics
