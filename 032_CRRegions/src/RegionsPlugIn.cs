/*
 * Draws region directives as decorations in the code editor background and keeps the editor's clip
 * region in step with that drawing. On each paint, the plug-in walks the parsed file's top-level
 * regions and skips those that end above the view. It then draws every region up to the first one
 * that starts below the view: a framed banner for a collapsed region, and a shaded line with
 * dashes and a rule for an expanded start or end line. The clip-validation handler walks the
 * regions the same way and validates the matching rectangles instead of drawing. Both handlers
 * load the language's region keywords into fields at the start and clear them in finally, so the
 * drawing helpers only work inside those handlers. Caret moves, committed edits, an options change
 * and a toolbar toggle all trigger repaints.
 */
using SolriNex = DevExpress.SolriNex.Core.SolriNex;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using EnvDTE;
using TextPoint = EnvDTE.TextPoint;
using DevExpress.ZenmeRix.Common;
using Dt = DevExpress.SolriNex.Diagnostics.UserInterface;
namespace CR_Regions
{
  public class RegionsPlugIn : DevExpress.SolriNex.PlugInCore.StandardPlugIn
  {
    #region Fields

    /// <summary>
    /// Cached options. The Options property loads them on first use, and they are replaced when the
    /// region painting options page changes.
    /// </summary>
    private RegionOptions _Options;
    /// <summary>
    /// Eight pens and brushes, one for each combination of selected or unselected and collapsed or
    /// expanded. They are valid only between CreateBrushesAndPens and DisposeBrushesAndPens within
    /// one paint event.
    /// </summary>
    private Pen _SelCollapsedLinePen;
    private Pen _CollapsedLinePen;
    private Pen _SelExpandedLinePen;
    private Pen _ExpandedLinePen;
    private Brush _SelCollapsedFillBrush;
    private Brush _CollapsedFillBrush;
    private Brush _SelExpandedFillBrush;
    private Brush _ExpandedFillBrush;
    /// <summary>
    /// Region start and end keywords of the active language. They are set by GetRegionKeyWords when
    /// a paint or validate handler begins and set back to null in its finally block, so code that
    /// reads their Length must run inside those handlers.
    /// </summary>
    string _StartKeyword;
    string _EndKeyword;

    /// <summary>
    /// Half the line height, set on every paint. It is the gap between the region label and the
    /// dashes or rule beside it.
    /// </summary>
    int _SpaceBetweenLabelAndLine;
    /// <summary>
    /// Set once from the editor version check. When true, borders are shifted up one pixel and
    /// drawn with open corners, and validation applies the same shift so the validated area matches
    /// the painted one.
    /// </summary>
    private bool _RoundedRegions;
    /// <summary>
    /// -1 means no repaint is pending. Otherwise it holds the start line of the region touched by
    /// the last committed edit, which is repainted after the next parse.
    /// </summary>
    private int _NeedRepaintLineIndex;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Stays null when the visualize toolbar is missing, and every method that uses it checks for
    /// that.
    /// </summary>
    private DevExpress.SolriNex.Menus.IMenuButton _VisualizeButton;

    #endregion

    public RegionsPlugIn()
    {
      // Wires the paint, validate, parse, caret, text and options events to their handlers.
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.EditorPaintBackground += new EditorPaintEventHandler(this.RegionsPlugIn_EditorPaintBackground);
      this.LineChangesCommitted += new LineChangedHandler(this.RegionsPlugIn_LineChangesCommitted);
      this.OptionsChanged += new OptionsChangedEventHandler(this.RegionsPlugIn_OptionsChanged);
      this.EditorValidateClipRegion += new EditorValidateClipRegionEventHandler(this.RegionsPlugIn_EditorValidateClipRegion);
      this.AfterParse += new AfterParseEventHandler(this.RegionsPlugIn_AfterParse);
      this.CaretMoved += new CaretMovedEventHandler(this.RegionsPlugIn_CaretMoved);
      this.TextChanged += new TextChangedEventHandler(this.RegionsPlugIn_TextChanged);
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }

    #region InitializePlugIn
    public override void InitializePlugIn()
    {
      // Rounded borders are used only when the editor version check passes. Otherwise DrawBorder
      // and ValidateRegionBorder use plain rectangles.
      _RoundedRegions = SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005);
      _NeedRepaintLineIndex = -1;
      // Creating the button reads Options.Enabled, so the options are loaded here on first use.
      CreateVisualizeButton();
    }
    #endregion
    #region FinalizePlugIn
    public override void FinalizePlugIn()
    {

    }
    #endregion
    private void RegionsPlugIn_EditorPaintBackground(EditorPaintEventArgs e)
    {
      if (!Options.Enabled)
        return;

      // Fails when there is no active language extension, when its region keywords are
      // unsupported, or when either keyword is empty. In those cases nothing is drawn.
      if (!GetRegionKeyWords())
        return;

      SourceFile sourceFile = e.FileNode as SourceFile;
      if (sourceFile == null)
        return;
        
      RegionDirective regionRoot = sourceFile.RegionRootNode;
      // The root's children are the top-level regions. Nested regions are reached through
      // DrawChildRegions.
      if (regionRoot == null || regionRoot.NodeCount == 0)
        return;

      NodeList regions = regionRoot.Nodes;
      int regionIndex = 0;

      // The line just above the view. For example, with TopLine 40, every top-level region for
      // which EndsBefore(39) is true is skipped. If all of them are skipped, the method returns
      // before any pens are created.
      int hiddenLineEnd = e.TopLine - 1;

      RegionDirective Region = regions[regionIndex] as RegionDirective;
      while (Region != null && Region.EndsBefore(hiddenLineEnd))
      {
        regionIndex++;

        if (regionIndex == regions.Count)
          return;

        Region = regions[regionIndex] as RegionDirective;
      }
      
      // Label gap for this paint, in pixels. For example, a metrics Half of 8.5 gives 8.
      _SpaceBetweenLabelAndLine = (int)e.LineMetrics.Half;

      // Smoothing is turned off while drawing and the previous mode is put back in finally.
      SmoothingMode previousMode = e.Graphics.SmoothingMode;
      e.Graphics.SmoothingMode = SmoothingMode.None;
      
      CreateBrushesAndPens();
      try
      {
        // The line just below the view. Drawing stops at the first region for which
        // StartsBefore(BottomLine + 1) is false, which relies on the regions being in source
        // order.
        int hiddenLineStart = e.BottomLine + 1;
        Region = regions[regionIndex] as RegionDirective;
        while (Region != null && Region.StartsBefore(hiddenLineStart))
        {
          // Draws this region together with any nested regions and end lines that fall in view.
          DrawRegion(e, Region);

          regionIndex++;
          // no more regions
          if (regionIndex == regions.Count)
            return;
          Region = regions[regionIndex] as RegionDirective;
        }
      }
      finally
      {
        // Runs on every exit, including the early return inside the loop. It frees the GDI
        // objects, clears the keywords so they are set only while a handler runs, and restores
        // smoothing.
        DisposeBrushesAndPens();
        _StartKeyword = null;
        _EndKeyword = null;
        e.Graphics.SmoothingMode = previousMode;
      }
    }

    private void RegionsPlugIn_OptionsChanged(OptionsChangedEventArgs e)
    {
      // Reacts only when the region painting page is among the pages that changed.
      if (!e.OptionsPages.Contains(typeof(OptRegionPainting)))
        return;
      // Reloads the options from storage, syncs the toolbar button, and repaints every text view
      // so the new colors or Enabled state show at once.
      _Options = RegionOptions.Load(OptRegionPainting.Storage);
      UpdateVisualizeButtonState();
      SolriNex.TextViews.Refresh();
    }

    /// <summary>
    /// Mirrors the paint handler's filtering and walk, but marks rectangles as validated instead of
    /// drawing. It needs no pens, only the keywords.
    /// </summary>
    private void RegionsPlugIn_EditorValidateClipRegion(EditorValidateClipRegionEventArgs ea)
    {
      if (!Options.Enabled)
        return;

      if (!GetRegionKeyWords())
        return;
      
      SourceFile sourceFile = ea.FileNode as SourceFile;
      if (sourceFile == null)
        return;
      
      RegionDirective regionRoot = sourceFile.RegionRootNode;
      if (regionRoot == null || regionRoot.NodeCount == 0)
        return;

      NodeList regions = regionRoot.Nodes;
      int regionIndex = 0;

      // Skips the top-level regions that end above the view, exactly as the paint handler does.
      int hiddenLineEnd = ea.TopLine - 1;
      RegionDirective Region = regions[regionIndex] as RegionDirective;
      while (Region != null && Region.EndsBefore(hiddenLineEnd))
      {
        regionIndex++;

        if (regionIndex == regions.Count)
          return;

        Region = regions[regionIndex] as RegionDirective;
      }
      try
      {
        // Stops at the first region that does not start before the line below the view.
        int hiddenLineStart = ea.BottomLine + 1;
        Region = regions[regionIndex] as RegionDirective;
        while (Region != null && Region.StartsBefore(hiddenLineStart))
        {
          ValidateRegionRectangle(ea, Region);

          regionIndex++;
          // no more regions
          if (regionIndex == regions.Count)
            return;
          Region = regions[regionIndex] as RegionDirective;
        }
      }
      finally
      {
        // Clears the keywords on every exit, as the paint handler does.
        _StartKeyword = null;
        _EndKeyword = null;
      }
    }

    // Keywords can overriden through Language settings.
    private bool GetRegionKeyWords()
    {
      // Stores both keywords in the fields for use by the drawing and validation helpers.
      return GetRegionKeyWords(out _StartKeyword, out _EndKeyword);
    }

    private bool GetRegionKeyWords(out string startKeyword, out string endKeyword)
    {
      startKeyword = GetRegionStartKeyWord();
      endKeyword = GetRegionEndKeyWord();
      // True only when both keywords are non-null and non-empty.
      return !String.IsNullOrEmpty(startKeyword) && !String.IsNullOrEmpty(endKeyword);
    }

    private RegionKeywords GetKeyWords()
    {
      // Returns null when there is no active language or when its region keywords are unsupported.
      LanguageExtensionBase extension = SolriNex.Language.ActiveExtension;
      if (extension == null)
        return null;

      if (!extension.RegionKeywords.Supported)
        return null;
      return extension.RegionKeywords;
    }

    private string GetRegionStartKeyWord()
    {
      RegionKeywords keyWords = GetKeyWords();
      // Falls back to an empty string, which makes GetRegionKeyWords return false.
      return keyWords != null ? keyWords.Start : String.Empty;
    }

    private string GetRegionEndKeyWord()
    {
      RegionKeywords keyWords = GetKeyWords();
      return keyWords != null ? keyWords.End : String.Empty;
    }


    private bool BorderEdgeIsInView(BaseEditorPaintEventArgs e, int endLine)
    {
      return endLine == e.TopLine - 1 && !e.LineIsVisible(endLine - 1);
    }

    private int GetRegionBannerLength(BaseEditorPaintEventArgs ea, int startLine, int startOffset)
    {
      // Counts the characters from the directive's offset to the end of its line, plus one. For
      // example, a line of length 30 with startOffset 4 gives 27.
      return (ea.TextView.LengthOfLine(startLine) - startOffset) + 1;
    }

    private bool CanDrawAtRegionStart(BaseEditorPaintEventArgs ea, int bannerLength, int startLine, int startOffset)
    {
      // False while the caret or the selection anchor lies inside the banner span. In that case
      // the decoration is skipped and the plain text stays visible.
      return !SelectionBreaksInRange(ea, startLine, startOffset, bannerLength);
    }

    private bool CanDrawAtRegionStart(BaseEditorPaintEventArgs ea, string banner, int startLine, int startOffset)
    {
      // The span is measured from the line itself, not from the banner string.
      int bannerLength = GetRegionBannerLength(ea, startLine, startOffset);
      return CanDrawAtRegionStart(ea, bannerLength, startLine, startOffset);
    }

    private bool CanDrawAtRegionEnd(BaseEditorPaintEventArgs e, int endLine, int endOffset)
    {
      string line = e.TextView.TextDocument.GetLine(endLine);
      // Length of the end line without its leading whitespace. For "    #endregion" this is 10,
      // and the range checked runs from endOffset - 10 for 10 characters.
      int regionEndLength = line.TrimStart().Length;
      return !SelectionBreaksInRange(e, endLine, endOffset - regionEndLength, regionEndLength);
    }

    private void CreateBrushesAndPens()
    {
      // The view counts as active only if there is an active view and it has focus. That choice
      // picks between the selected-text and inactive-selected-text colors.
      bool active = true;
      TextView activeTextView = SolriNex.TextViews.Active;
      if (activeTextView == null)
        active = false;

      if (active)
        active = activeTextView.IsFocused;

      VSSettingsServices services = SolriNex.VSSettings;
      FontAndColorSetting selTextSetting;

      if (active)
        selTextSetting = services.SelectedText;
      else
        selTextSetting = services.InactiveSelectedText;

      // Selected collapsed
      _SelCollapsedFillBrush = new SolidBrush(selTextSetting.BackgroundColor);
      // Unselected collapsed
      _CollapsedFillBrush = new SolidBrush(Options.CollapsedFillColor);

      // Selected expanded
      _SelExpandedFillBrush = (Brush)_SelCollapsedFillBrush.Clone();
      // Unselected expanded
      _ExpandedFillBrush = new SolidBrush(services.BackgroundColor);
      
      // Foreground anf background colors of lines
      _SelCollapsedLinePen = new Pen(SolriNex.Color.Blend(selTextSetting.ForegroundColor, selTextSetting.BackgroundColor));
      // The unselected pens use the colors from the options. The selected line pen uses a blend of
      // the selection's foreground and background colors.
      _CollapsedLinePen = new Pen(Options.CollapsedLineColor);

      // The selected expanded objects are clones, so each field owns its own object and can be
      // disposed on its own.
      _SelExpandedLinePen = (Pen)_SelCollapsedLinePen.Clone();
      _ExpandedLinePen = new Pen(Options.ExpandedLineColor);
    }

    private void DisposeBrushesAndPens()
    {
      // Frees every object made by CreateBrushesAndPens. It is called from finally after each
      // paint.
      if (_SelCollapsedFillBrush != null) _SelCollapsedFillBrush.Dispose();
      if (_CollapsedFillBrush != null) _CollapsedFillBrush.Dispose();

      if (_SelExpandedFillBrush != null) _SelExpandedFillBrush.Dispose();
      if (_ExpandedFillBrush != null) _ExpandedFillBrush.Dispose();

      if (_SelCollapsedLinePen != null) _SelCollapsedLinePen.Dispose();
      if (_CollapsedLinePen != null) _CollapsedLinePen.Dispose();

      if (_SelExpandedLinePen != null) _SelExpandedLinePen.Dispose();
      if (_ExpandedLinePen != null) _ExpandedLinePen.Dispose();
    }

    /// <summary>
    /// Hides line and paints its border.
    /// </summary>
    private void DrawBorder(EditorPaintEventArgs e, string banner, int startLine, int startOffset, bool drawText)
    {
      // Skips regions with a null or empty name.
      if (!RegionNameIsValid(banner))
        return;

      Point pointStart;
      // GetPoint fails when the position cannot be mapped to a screen point. A warning is logged
      // and nothing is drawn.
      if (!e.GetPoint(startLine, startOffset, out pointStart))
      {
        Dt.Log.SendWarning("Can't paint region border: \"{0}\" - Hidden line/offset: {1}/{2}",
                           banner, startLine, startOffset);
        return;
      }

      Color textColor;
      Pen linePen;
      Brush fillBrush;
      // Uses the selection colors when the character after the start offset is selected, and the
      // collapsed colors otherwise.
      GetCollapsedDrawingObjects(e, startLine, startOffset, out textColor, out linePen, out fillBrush);
      // Border width is the banner's pixel width plus one, which leaves room for the right edge.
      int borderWidth = e.TextView.GetTextExtent(banner).Width + 1;
      int lineHeight = e.LineHeight;
      int borderX = pointStart.X;
      int borderY = pointStart.Y;
      
      if (_RoundedRegions)
      {
        // Moves the frame up one pixel. The fill is still inset one pixel from the frame on each
        // side.
        borderY--;
        e.Graphics.FillRectangle(fillBrush, borderX, borderY + 1, borderWidth - 1, lineHeight - 1);

        // Converts the offset to a tab column, so the corner color follows the selection state at
        // the start of the token.
        int startOfToken = e.TextDocument.OffsetToTabColumn(startLine, startOffset);

        Color cornerColor;
        if (e.InSelection(startLine, startOfToken))
          cornerColor = e.SelectedTextBackgroundColor;
        else
          cornerColor = e.BackgroundColor;

        // The short corner strokes paint over the frame's corner pixels in the surrounding color.
        // Together with edges that stop short of the corners, this gives a rounded look. The pen
        // is disposed right after use.
        Pen cornerPen = new Pen(cornerColor);

        // Top left corner
        e.Graphics.DrawLine(cornerPen, borderX - 1, borderY, borderX + 2, borderY);
        // Top right corner
        e.Graphics.DrawLine(cornerPen, borderX + borderWidth - 1, borderY, borderX + borderWidth - 1, borderY + 2);
        // Bottom right corner
        e.Graphics.DrawLine(cornerPen, borderX + borderWidth - 1, borderY + lineHeight - 2, borderX + borderWidth - 1, borderY + lineHeight);
        // Bottom left corner
        e.Graphics.DrawLine(cornerPen, borderX - 1, borderY + lineHeight, borderX + 2, borderY + lineHeight);

        cornerPen.Dispose();

        // The four edges stop one pixel short of each corner. For example, with borderX 100 and
        // borderWidth 60, the top edge runs from x 100 to 158 and the right edge sits at x 159.
        e.Graphics.DrawLine(linePen, borderX, borderY, borderX + borderWidth - 2, borderY);
        e.Graphics.DrawLine(linePen, borderX + borderWidth - 1, borderY + 1, borderX + borderWidth - 1, borderY + lineHeight - 1);
        e.Graphics.DrawLine(linePen, borderX + borderWidth - 2, borderY + lineHeight, borderX, borderY + lineHeight);
        e.Graphics.DrawLine(linePen, borderX - 1, borderY + lineHeight - 1, borderX - 1, borderY + 1);
      }
      else
      {
        // Square style: the fill is inset by one pixel, and the outline starts one pixel left of
        // the text with a width of borderWidth.
        e.Graphics.FillRectangle(fillBrush, borderX, borderY + 1, borderWidth - 1, lineHeight - 1);
        e.Graphics.DrawRectangle(linePen, borderX - 1, borderY, borderWidth, lineHeight);
      }
      
      // drawText is false in the case where the region's end edge lies just above the view. There
      // only the frame is drawn.
      if (drawText)
        e.TextView.OverlayText(banner, startLine, startOffset, textColor);
    }
    /// <summary>
    /// Draws child regions for the specified one.
    /// </summary>
    private void DrawChildRegions(EditorPaintEventArgs e, RegionDirective region)
    {
      // Only region children are drawn, each through DrawRegion, so nesting of any depth is
      // handled recursively.
      for (int i = 0; i < region.Nodes.Count; i++)
      {
        if (region.Nodes[i] is RegionDirective)
          DrawRegion(e, (RegionDirective)region.Nodes[i]);
      }
    }
    /// <summary>
    /// Draws specified region.
    /// </summary>
    private void DrawRegion(EditorPaintEventArgs e, RegionDirective region)
    {
      // A visible start line, or an expanded region in C++, is drawn as expanded: the start line,
      // then the nested regions, then the end line if it needs drawing.
      if (e.LineIsVisible(region.StartLine) || IsCppExpandedRegion(region))
      {
        DrawRegionStartLine(e, region._Name, region.StartLine, region.StartOffset);
        DrawChildRegions(e, region);
        DrawRegionEndLineIfNeeded(e, region);
        return;
      }

      // The start line is in view but not visible, so the region is drawn as a collapsed banner
      // with its name.
      if (e.LineInView(region.StartLine))
      {
        DrawBorder(e, region._Name, region.StartLine, region.StartOffset, true);
        return;
      }

      // Already shaded
      if (BorderEdgeIsInView(e, region.EndLine))
      {
        // Draws only the frame, without the name.
        DrawBorder(e, region._Name, region.StartLine, region.StartOffset, false);
        return;
      }

      // A region that starts above the view and ends below its top line has no start line to draw,
      // but its nested regions may be in view.
      if (region.StartLine < e.TopLine && region.EndLine > e.TopLine)
      {
        DrawChildRegions(e, region);
      }
      DrawRegionEndLineIfNeeded(e, region);
    }
    private void ValidateChildRegionRectangles(EditorValidateClipRegionEventArgs ea, RegionDirective region)
    {
      for (int i = 0; i < region.Nodes.Count; i++)
      {
        if (region.Nodes[i] is RegionDirective)
          ValidateRegionRectangle(ea, (RegionDirective)region.Nodes[i]);
      }
    }
    /// <summary>
    /// Validates region border.
    /// </summary>
    private void ValidateRegionBorder(EditorValidateClipRegionEventArgs ea, string banner, int startLine, int startOffset)
    {
      if (!RegionNameIsValid(banner))
        return;

      Point regionStart;
      if (!ea.GetPoint(startLine, startOffset, out regionStart))
      {
        Dt.Log.SendWarning("Can't validate region border: \"{0}\" - Hidden line/offset: {1}/{2}",
                           banner, startLine, startOffset);
        return;
      }

      // Two pixels wider and one taller than the banner text, covering the frame on both sides.
      // For example, a banner 58 pixels wide gives a 60-pixel rectangle starting at X - 1.
      int width = ea.TextView.GetTextExtent(banner).Width + 2;
      int height = ea.LineHeight + 1;
      int y = regionStart.Y;
      // Same one-pixel upward shift as DrawBorder, so the validated area matches the painted
      // frame.
      if (_RoundedRegions)
        y--;

      Rectangle borderRect = new Rectangle(regionStart.X - 1, y, width, height);
      ea.ValidateRectangle(borderRect);
    }
    /// <summary>
    /// Validates the area of the specified region.
    /// </summary>
    private void ValidateRegionRectangle(EditorValidateClipRegionEventArgs ea, RegionDirective region)
    {
      // Same case order as DrawRegion. The collapsed and edge cases share one branch because
      // validation draws no text.
      if (ea.LineIsVisible(region.StartLine) || IsCppExpandedRegion(region))
      {
        ValidateRegionStartLine(ea, region);
        ValidateChildRegionRectangles(ea, region);
        ValidateRegionEndLineIfNeeded(ea, region);
        return;
      }

      if (ea.LineInView(region.StartLine) || BorderEdgeIsInView(ea, region.EndLine))
      {
        ValidateRegionBorder(ea, region._Name, region.StartLine, region.StartOffset);
        return;
      }

      if (region.StartLine < ea.TopLine && region.EndLine > ea.TopLine )
      {
        ValidateChildRegionRectangles(ea, region);
      }

      ValidateRegionEndLineIfNeeded(ea, region);
    }
    /// <summary>
    /// Hides non-border part of the collapsed line. Text will be visible. Necessary for C++ files.
    /// </summary>
    private void HideRegionStartLine(EditorPaintEventArgs e, int bannerLength, int startLine, int startOffset)
    {
      // Marks the banner span on the start line as needing a repaint.
      SourceRange invalidArea = new SourceRange(startLine, startOffset, startLine, startOffset + bannerLength);
      e.TextView.Invalidate(invalidArea);
    }
    /// <summary>
    /// Hides non-border part of the end line of the region. Necessary for C++ files.
    /// </summary>
    private void HideRegionEndLine(EditorPaintEventArgs e, int endLine, int endOffset)
    {
      // Reads _EndKeyword, so it must run inside a paint handler, where the keyword is set.
      SourceRange invalidArea = new SourceRange(endLine, endOffset, endLine, endOffset + _EndKeyword.Length);
      e.TextView.Invalidate(invalidArea);
    }
    /// <summary>
    /// Draws end line of the region if needed.
    /// </summary>
    private void DrawRegionEndLineIfNeeded(EditorPaintEventArgs e, RegionDirective region)
    {
      string regionName = region.Name;
      int endLine = region.EndLine;
      int endOffset = region.EndOffset;

      // Drawn only when the end line is visible or the region is an expanded C++ region, the caret
      // or selection anchor is not on the end text, and the name is non-empty.
      if (!e.LineIsVisible(endLine) && !IsCppExpandedRegion(region))
        return;

      if (!CanDrawAtRegionEnd(e, endLine, endOffset))
        return;

      if (!RegionNameIsValid(regionName))
        return;

      string regionLine = e.TextView.TextDocument.GetLine(endLine);
      int regionEndLength = regionLine.TrimStart().Length;
      
      Point startPoint;
      Point endPoint;

      // The left edge is the start of the trimmed end text. For example, endOffset 14 with 10
      // trimmed characters maps offset 4.
      if (!e.GetPoint(endLine, endOffset - regionEndLength, out startPoint))
      {
        Dt.Log.SendWarning("Can't paint region end line: \"{0}\" - Hidden line/offset: {1}/{2}",
                           regionName, endLine, endOffset - regionEndLength);
        return;
      }

      if (!e.GetPoint(endLine, endOffset + regionEndLength, out endPoint))
      {
        Dt.Log.SendWarning("Can't paint region end line: \"{0}\" - Hidden line/offset: {1}/{2}",
                           regionName, endLine, endOffset +regionEndLength);
        return;
      }

      int leftX = startPoint.X;
      // Vertical middle of the line, where the rule is drawn.
      int middleY = startPoint.Y + (int)e.LineMetrics.Half;
     
      Pen linePen;
      Brush fillBrush;
      // The selection is tested at the character after endOffset.
      if (!e.InSelection(endLine, endOffset + 1))
      {
        linePen = _ExpandedLinePen;
        fillBrush = _ExpandedFillBrush;
      }
      else
      {
        linePen = _SelExpandedLinePen;
        fillBrush = _SelExpandedFillBrush;
      }

      // Shades the line from the end text to the display width and draws a rule at mid-height
      // across it.
      e.Graphics.FillRectangle(fillBrush, leftX, startPoint.Y, e.DisplayWidth, e.LineHeight);
      e.Graphics.DrawLine(linePen, leftX, middleY, e.DisplayWidth, middleY);

    }
    
    private bool IsCppExpandedRegion(RegionDirective region)
    {
      // Only in C++ does the Expanded flag force expanded drawing when the start line is not
      // visible.
      if (!SolriNex.Language.IsCPlusPlus)
        return false;

      return region.Expanded;
    }
    /// <summary>
    /// Draws start line of the region.
    /// </summary>
    private void DrawRegionStartLine(EditorPaintEventArgs e, string banner, int startLine, int startOffset)
    {
      // Skips the decoration while the caret or selection anchor is on the banner span.
      int bannerLength = GetRegionBannerLength(e, startLine, startOffset);
      if (!CanDrawAtRegionStart(e, bannerLength, startLine, startOffset))
        return;

      // The name is trimmed before the check, so a name made only of whitespace is rejected.
      banner = banner.Trim();

      if (!RegionNameIsValid(banner))
        return;

      Point pointStart;
      if (!e.GetPoint(startLine, startOffset, out pointStart))
      {
        Dt.Log.SendWarning("Can't paint region start line: \"{0}\" - Hidden line/offset: {1}/{2}",
                           banner, startLine, startOffset);
        return;
      }
      Point pointEnd;
      // Screen point just past the start keyword. The dashes end there and the name begins there.
      if (!e.GetPoint(startLine, startOffset + _StartKeyword.Length, out pointEnd))
      {
        Dt.Log.SendWarning("Can't paint region start line: \"{0}\" - Hidden line/offset: {1}/{2}",
                           banner, startLine, startOffset + _StartKeyword.Length);
        return;
      }

      Color textColor;
      Pen linePen;
      Brush fillBrush;
      GetExpandedDrawingObjects(e, startLine, startOffset, out textColor, out linePen, out fillBrush);

      string line = e.TextDocument.GetLine(startLine);
      Size textExtent = e.TextView.GetTextExtent(line);
      int width = textExtent.Width;

      // Shades the whole start line, starting one pixel left of the directive.
      e.Graphics.FillRectangle(fillBrush, pointStart.X - 1, pointStart.Y, e.DisplayWidth, e.LineHeight);

      // Draws the name one character past the keyword.
      e.TextView.OverlayText(banner, startLine, startOffset + _StartKeyword.Length + 1, textColor);

      // Keyword width plus one space. For example, with pointStart.X 100, pointEnd.X 150,
      // SpaceWidth 7, a name 80 pixels wide and a gap of 8: dashStart is 57, the rule starts at
      // 245, and the dashes run from 100 to 149.
      int dashStart = pointEnd.X - pointStart.X + e.SpaceWidth;
      int regionNameWidth = e.TextView.GetTextExtent(banner).Width;

      int middleY = pointStart.Y + (int)e.LineMetrics.Half;
      int endLineX = (pointStart.X + dashStart + regionNameWidth + _SpaceBetweenLabelAndLine);
      // After label
      e.Graphics.DrawLine(linePen, endLineX, middleY, e.DisplayWidth, middleY);

      // Dashes
      int startLineX = pointStart.X + dashStart - _SpaceBetweenLabelAndLine;

      // Two dashes, three pixels above and three pixels below the middle of the line.
      middleY = pointStart.Y + (int)e.LineMetrics.Half - 3;
      e.Graphics.DrawLine(linePen, pointStart.X, middleY, startLineX, middleY);

      middleY = pointStart.Y + (int)e.LineMetrics.Half + 3;
      e.Graphics.DrawLine(linePen, pointStart.X, middleY, startLineX, middleY);
    }
    /// <summary>
    /// Validates region end line.
    /// </summary>
    private void ValidateRegionEndLineIfNeeded(EditorValidateClipRegionEventArgs ea, RegionDirective region)
    {
      string regionName = region.Name;
      int endLine = region.EndLine;
      int endOffset = region.EndOffset;

      // Same conditions as DrawRegionEndLineIfNeeded.
      if (!ea.LineIsVisible(endLine) && !IsCppExpandedRegion(region))
        return;

      if (!CanDrawAtRegionEnd(ea, endLine, endOffset))
        return;

      if (!RegionNameIsValid(regionName))
        return;

      string regionLine = ea.TextView.TextDocument.GetLine(endLine);
      int regionEndLength = regionLine.TrimStart().Length;
      
      Point startPoint;
      Point endPoint;

      if (!ea.GetPoint(endLine, endOffset - regionEndLength, out startPoint))
      {
        Dt.Log.SendWarning("Can't validate region end line: \"{0}\" - Hidden line/offset: {1}/{2}",
                           regionName, endLine, endOffset - regionEndLength);
        return;
      }

      if (!ea.GetPoint(endLine, endOffset + regionEndLength, out endPoint))
      {
        Dt.Log.SendWarning("Can't paint region end line: \"{0}\" - Hidden line/offset: {1}/{2}",
                           regionName, endLine, endOffset + regionEndLength);
        return;
      }

      // Validates the end line from the end text's left edge, one pixel below the top of the line
      // and one pixel shorter than the line.
      ea.ValidateRectangle(new Rectangle(startPoint.X, startPoint.Y + 1, ea.DisplayWidth, ea.LineHeight - 1));
    }
    /// <summary>
    /// Validates start line of the specified region.
    /// </summary>

    private void ValidateRegionStartLine(EditorValidateClipRegionEventArgs ea, RegionDirective region)
    {
      string regionName = region.Name;
      int startLine = region.StartLine;
      int startOffset = region.StartOffset;

      // The span length comes from the line, not from the name.
      if (!CanDrawAtRegionStart(ea, regionName, startLine, startOffset))
        return;

      regionName = regionName.Trim();
      if (!RegionNameIsValid(regionName))
        return;

      Point pointStart;
      if (!ea.GetPoint(startLine, startOffset, out pointStart))
      {
        Dt.Log.SendWarning("Can't validate region start line: \"{0}\" - Hidden line/offset: {1}/{2}",
                           regionName, startLine, startOffset);
        return;
      }

      // The keyword is null outside a handler. In that case nothing is validated.
      if (_StartKeyword == null)
        return;

      Point pointEnd;
      if (!ea.GetPoint(startLine, startOffset + _StartKeyword.Length, out pointEnd))
      {
        Dt.Log.SendWarning("Can't validate region start line: \"{0}\" - Hidden line/offset: {1}/{2}",
                          regionName, startLine, startOffset + _StartKeyword.Length);
        return;
      }

      // Same shape as the area shaded for an expanded start line.
      ea.ValidateRectangle(new Rectangle(pointStart.X - 1, pointStart.Y + 1, ea.DisplayWidth, ea.LineHeight - 1));
    }


    private void GetCollapsedDrawingObjects(EditorPaintEventArgs e, int lStartLine, int lStartOffset, out Color lTextColor, out Pen lLinePen, out Brush lFillBrush)
    {
      // Picks the collapsed colors from the options, or the selection colors when the character
      // after the offset is selected.
      if (!e.InSelection(lStartLine, lStartOffset + 1))
      {
        lTextColor = Options.CollapsedTextColor;

        lLinePen = _CollapsedLinePen;
        lFillBrush = _CollapsedFillBrush;
      }
      else
      {
        lTextColor = e.SelectedTextForegroundColor;
        lLinePen = _SelCollapsedLinePen;
        lFillBrush = _SelCollapsedFillBrush;
      }
    }

    private void GetExpandedDrawingObjects(EditorPaintEventArgs e, int startLine, int startOffset, out Color lTextColor, out Pen lLinePen, out Brush lFillBrush)
    {
      // Color line for Expanded 
      if (!e.InSelection(startLine, startOffset + 1))
      {
        lTextColor = Options.ExpandedTextColor;

        lLinePen = _ExpandedLinePen;
        lFillBrush = _ExpandedFillBrush;
      }
      else
      {
        lTextColor = e.SelectedTextForegroundColor;
        lLinePen = _SelExpandedLinePen;
        lFillBrush = _SelExpandedFillBrush;
      }

    }
    
    private void SaveSettings()
    {
      DecoupledStorage storage = OptRegionPainting.Storage;
      // The storage is disposed after saving.
      using (storage)
      {
        Options.SaveTo(storage);
      }
    }
    /// <summary>
    /// Returns true if the region has a non-empty name.
    /// </summary>

    private bool RegionNameIsValid(RegionDirective region)
    {
      return RegionNameIsValid(region._Name);
    }

    private bool RegionNameIsValid(string name)
    {
      return name != null && name.Length > 0;
    }

    private bool SelectionBreaksInRange(BaseEditorPaintEventArgs e, int line, int offset, int length)
    {
      // True when the caret is on the line at an offset in (offset, offset + length], or a
      // selection exists whose anchor is on the line within that range. For example, with offset 4
      // and length 10, offsets 5 to 14 count and 4 does not.
      if (line != e.CaretLine || e.CaretOffset <= offset || e.CaretOffset > (offset + length))
      {
        if (!e.SelectionExists || line != e.SelectionAnchorLine || e.SelectionAnchorOffset <= offset || e.SelectionAnchorOffset > (offset + length))
        {
          return false;
        }
      }

      return true;
    }

    // Command handler that executes after the active document has been re-parsed.
    private void RegionsPlugIn_AfterParse(AfterParseEventArgs ea)
    {
      // Nothing to do unless LineChangesCommitted has recorded a line.
      if (_NeedRepaintLineIndex <= -1)
        return;

      TextView view = SolriNex.TextViews.Active;
      if (view == null)
        return;

      try
      {
        // The RepaintLine method doesn't work because it doesn't take hidden
        // lines into account. Instead, we repaint our line manually when
        // parsing finishes.
        if (_NeedRepaintLineIndex > view.BottomLine || _NeedRepaintLineIndex < view.TopLine)
          return;

        // Repaints the recorded line across every visible column.
        SourceRange lineRepaintArea = new SourceRange(_NeedRepaintLineIndex, view.DisplayLeftColumn, _NeedRepaintLineIndex, view.DisplayLeftColumn + view.VisibleColumnCount);
        view.Repaint(lineRepaintArea);
      }
      catch (System.Exception ex)
      {
        // A failed repaint is logged and does not propagate.
        Dt.Log.SendException(ex);
      }
      finally
      {
        // We don't have to repaint lines any more for now
        _NeedRepaintLineIndex = -1;
      }
    }

    private void RegionsPlugIn_LineChangesCommitted(TextPoint startPoint, TextPoint endPoint, LineChangedHints hint)
    {
      // Only the first committed change is recorded until the next parse clears it.
      if (_NeedRepaintLineIndex > -1)
        return;

      // Records the start line of the region that contains the start of the change. Changes
      // outside any region record nothing.
      RegionDirective currentRegion = SolriNex.Source.GetRegionAt(startPoint.Line, startPoint.LineCharOffset);
      if (currentRegion == null)
        return;

      _NeedRepaintLineIndex = currentRegion.StartLine;
    }

    private void RegionsPlugIn_TextChanged(TextChangedEventArgs ea)
    {
    }

    private void RegionsPlugIn_CaretMoved(CaretMovedEventArgs ea)
    {
      RepaintRegionStartAndEndLine(ea);
    }

    private void RepaintLine(TextView view, int line)
    {
      // Lines outside the view are ignored.
      if (view == null || line > view.BottomLine || line < view.TopLine)
        return;

      // Uses column 1 to find the line's screen position. If no point is available, nothing is
      // repainted.
      Option<Point> pointOption = view.GetPointSafe(line, 1);
      if (pointOption == null || pointOption.IsNone)
        return;

      Point point = pointOption.Value;
      // Repaints one pixel below the top of the line for one pixel less than the line height,
      // across the view width. This is the same band that validation marks.
      view.Repaint(new Rectangle(point.X - 1, point.Y + 1, view.Width, view.LineHeight - 1));
    }

    private bool IsInRegionStart(RegionDirective region, CaretPosition pos)
    {
      // True when the caret is on the start line, strictly after the directive's offset.
      return region != null && region.StartLine == pos.Line && pos.Offset > region.StartOffset;
    }

    private bool IsInRegionEnd(RegionDirective region, CaretPosition pos)
    {
      string caretEnd = GetRegionEndKeyWord();
      if (caretEnd == null)
        caretEnd = String.Empty;

      // True when the caret is on the end line, past the point one keyword-length before the end
      // offset. For example, EndOffset 14 with a 10-character keyword matches offsets above 4.
      return region != null && region.EndLine == pos.Line && pos.Offset > (region.EndOffset - caretEnd.Length);
    }

    private bool IsInRegionStartOrEnd(RegionDirective region, CaretPosition pos)
    {
      return IsInRegionStart(region, pos) || IsInRegionEnd(region, pos);
    }

    private void RepaintRegion(TextView view, RegionDirective region, CaretPosition pos)
    {
      if (region == null)
        return;

      if (IsInRegionStartOrEnd(region, pos))
        RepaintLine(view, pos.Line);
    }

    private RegionDirective GetRegion(CaretPosition pos)
    {
      // Returns the enclosing region only when the caret is on its start or end text, and null
      // otherwise.
      RegionDirective region = SolriNex.Source.GetRegionAt(pos.SourcePoint);
      if (IsInRegionStartOrEnd(region, pos))
        return region;
      else
        return null;
    }

    private void RepaintRegionStartAndEndLine(CaretMovedEventArgs ea)
    {
      TextView view = SolriNex.TextViews.Active;
      if (view == null)
        return;

      CaretPosition newPos = ea.NewPosition;
      CaretPosition oldPos = ea.OldPosition;

      if (newPos == null || oldPos == null)
        return;

      RegionDirective activeRegion = GetRegion(newPos);
      RegionDirective lastActiveRegion = GetRegion(oldPos);

      // Nothing changes when the caret stays on the same line and region.
      if (activeRegion == lastActiveRegion && newPos.Line == oldPos.Line)
        return;

      // Repaints both the new and the old caret lines. The decoration hides where the caret now
      // sits and reappears where it left.
      RepaintRegion(view, activeRegion, newPos);
      RepaintRegion(view, lastActiveRegion, oldPos);
    }

    private RegionOptions Options
    {
      get
      {
        // Loads the options on first access. The cache is replaced by OptionsChanged.
        if (_Options == null)
          _Options = RegionOptions.Load(OptRegionPainting.Storage);
        return _Options;
      }
    }

    private void CreateVisualizeButton()
    {
      // The toolbar may be missing. The button starts pressed when painting is enabled.
      if (SolriNex.Menus == null || SolriNex.Menus.VisualizeToolBar == null)
        return;

      _VisualizeButton = SolriNex.Menus.VisualizeToolBar.AddButton(VisualizeButtons.RegionsHighlighting, Options.Enabled);
      if (_VisualizeButton == null)
        return;

      _VisualizeButton.Click += new DevExpress.SolriNex.Menus.MenuButtonClickEventHandler(VisualizeButton_Click);
    }

    private void UpdateVisualizeButtonState()
    {
      if (_VisualizeButton == null)
        return;

      // Keeps the button's pressed state in step with Options.Enabled.
      _VisualizeButton.IsDown = Options.Enabled;
    }

    #region Event Handlers

    private void VisualizeButton_Click(object sender, DevExpress.SolriNex.Menus.MenuButtonClickEventArgs e)
    {
      if (_VisualizeButton == null)
        return;

      // Toggles painting, saves it, syncs the button and repaints all views.
      Options.Enabled = !Options.Enabled;
      SaveSettings();
      UpdateVisualizeButtonState();
      SolriNex.TextViews.Refresh();
    }

    #endregion Event Handlers
  }
}
