/*
 * Draws a smart-tag icon as an editor tile next to the caret or selection, and pops up a
 * SmartTagWindow while the mouse is over that tile. ShowSmartTag works out the source anchor with
 * GetTilePos, creates the window and invalidates the icon area. The next EditorPaintForeground
 * then turns the anchor into client bounds, shifts them clear of the Visual Studio smart tag
 * rectangle, adds a new tile and draws the icon. Tile mouse enter and leave show and hide the
 * window, and a 400 ms timer keeps moving the tile off the Visual Studio tag. _TagIsVisible gates
 * painting and scrolling, and _InnerClosing suppresses the menu-closed handler while HideTagHint
 * runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Diagnostics.General;

namespace JalmeVo
{
  /// <summary>
  /// Dervied class used by the default SmartTag.
  /// </summary>
  class DefaultSmartTagManager : SmartTagManagerBase
  {
    #region Data

    /// <summary>
    /// Passed to the BigHint and ZenmeRixEvents constructors, and disposed in Dispose.
    /// </summary>
    private Container components = null;
    private BigHint _BigHint = null;
    private SmartTagWindow _SmartTag = null;
    /// <summary>
    /// Source line and offset that anchor the icon; SourcePoint.Empty means no anchor, and
    /// painting, the timer and GetTilePoint then do nothing.
    /// </summary>
    private SourcePoint _TilePos;

    private ZenmeRixEvents _CREvents;

    /// <summary>
    /// Tile added by the latest paint. Mouse handlers compare against it by reference, so they
    /// ignore any other tile.
    /// </summary>
    private Tile _LastTileCreated = null;
    /// <summary>
    /// Set in ShowSmartTag's finally block and cleared in HideSmartTag's; painting and scroll
    /// handling are skipped while it is false.
    /// </summary>
    private bool _TagIsVisible = false;

    /// <summary>
    /// True only while HideTagHint calls CloseMenu, so SmartTag_MenuClosed does not call
    /// HideTagHint again from inside it.
    /// </summary>
    private bool _InnerClosing = false;

    /// <summary>
    /// Created by the first StartTimer call; later calls reuse it.
    /// </summary>
    Timer _Timer = null;

    #endregion

    #region Constructors

    /// <summary>
    /// The container must exist before BigHint and the event object are built, because both receive
    /// it.
    /// </summary>
    public DefaultSmartTagManager()
    {
      components = new System.ComponentModel.Container();
      _BigHint = new BigHint(components);

      InitializeEvents();
    }

    #endregion
    #region Overrides

    /// <summary>
    /// Events are unhooked before the container is disposed; base.Dispose then hides the tag if it
    /// is still visible.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        FinalizeEvents();

        if (components != null)
          components.Dispose();
      }

      base.Dispose(disposing);
    }

    #endregion
    #region Events
    #region Initialize and Finalize

    private void InitializeEvents()
    {
      _CREvents = new ZenmeRixEvents(components);
      _CREvents.TileMouseEnter += new TileEventHandler(CREvents_TileMouseEnter);
      _CREvents.TileMouseLeave += new TileEventHandler(CREvents_TileMouseLeave);
      _CREvents.TileSetCursor += new TileSetCursorEventHandler(CREvents_TileSetCursor);
      _CREvents.EditorPaintForeground += new EditorPaintEventHandler(CREvents_EditorPaintForeground);
      _CREvents.EditorScrolled += new EditorScrolledEventHandler(CREvents_EditorScrolled);
    }
    /// <summary>
    /// Removing with new delegate instances works because delegate equality compares target and
    /// method. The null check covers a Dispose before InitializeEvents assigned _CREvents.
    /// </summary>
    private void FinalizeEvents()
    {
      if (_CREvents == null)
        return;
      _CREvents.TileMouseEnter -= new TileEventHandler(CREvents_TileMouseEnter);
      _CREvents.TileMouseLeave -= new TileEventHandler(CREvents_TileMouseLeave);
      _CREvents.TileSetCursor -= new TileSetCursorEventHandler(CREvents_TileSetCursor);
      _CREvents.EditorPaintForeground -= new EditorPaintEventHandler(CREvents_EditorPaintForeground);
      _CREvents.EditorScrolled -= new EditorScrolledEventHandler(CREvents_EditorScrolled);
    }

    #endregion

    /// <summary>
    /// The tile is rebuilt on every foreground paint. The old bounds are saved and the tile
    /// reference is dropped before the early returns, so an anchor line scrolled out of view leaves
    /// no tile for mouse events to match. The old area is invalidated only when the bounds moved,
    /// which erases the stale icon.
    /// </summary>
    private void CREvents_EditorPaintForeground(EditorPaintEventArgs ea)
    {
      if (_TagIsVisible == false)
        return;

      // Paints of other views are ignored; TextView is the view passed to Show.
      if (ea.TextView != TextView)
        return;

      Rectangle oldTileBounds = Rectangle.Empty;
      if (_LastTileCreated != null)
      {
        oldTileBounds = _LastTileCreated.Bounds;
      }
      _LastTileCreated = null;

      if (_TilePos == SourcePoint.Empty)
        return;

      if (ea.LineIsVisible(_TilePos.Line) == false)
        return;

      Rectangle newTileBounds = GetTileBounds(ea.TextView);
      if (newTileBounds == Rectangle.Empty)
        return;

      CorrectBounds(ref newTileBounds, ea.TextView);

      if ((oldTileBounds != Rectangle.Empty) && (newTileBounds.Equals(oldTileBounds) == false))
        ea.TextView.Invalidate(oldTileBounds);

      _LastTileCreated = _CREvents.NewTile(newTileBounds, null);
      ea.TextView.AddTile(_LastTileCreated);

      // With a selection present the icon is drawn in the selection style instead.
      if (ea.TextView.Selection.Exists == false)
      {
        SmartTag.DrawIcon(ea.Graphics, newTileBounds);
      }
      else
      {
        SmartTag.DrawIconInSelection(ea.Graphics, newTileBounds);
      }

      StartTimer();
    }
    /// <summary>
    /// Every 400 ms, re-runs CorrectBounds on the existing tile's bounds. For example, a tile at
    /// X=10, width 16, overlapping a Visual Studio tag whose client Right is 30 moves to X=34. Then
    /// both the old area and the tile are repainted.
    /// </summary>
    private void Timer_Tick(object sender, System.EventArgs e)
    {
      if (_LastTileCreated == null)
        return;

      TextView view = _LastTileCreated.TextView;
      if (view == null)
        return;

      if (_TilePos == SourcePoint.Empty)
        return;

      if (view.LineIsVisible(_TilePos.Line) == false)
        return;

      Rectangle oldTileBounds = _LastTileCreated.Bounds;
      Rectangle newTileBounds = oldTileBounds;

      // False means no Visual Studio tag rectangle was available, so nothing is moved.
      if (CorrectBounds(ref newTileBounds, view) == false)
        return;

      if(newTileBounds.Equals(oldTileBounds))
        return;

      _LastTileCreated.Bounds = newTileBounds;
      view.Invalidate(oldTileBounds);
      _LastTileCreated.Invalidate();
    }
    /// <summary>
    /// Recomputes the anchor because CorrectPointIfNotVisible depends on the visible lines, then
    /// moves the open window to match.
    /// </summary>
    private void CREvents_EditorScrolled(EditorScrolledEventArgs ea)
    {
      if (_TagIsVisible == false)
        return;

      if (_SmartTag == null)
        return;

      _TilePos = GetTilePos();
      // GetTilePoint gives client coordinates, which are converted to screen coordinates as in
      // ShowTagHint for the same window.
      _SmartTag.Location = (Point)NativeMethods.ClientToScreen(ea.TextView.Handle, GetTilePoint(ea.TextView));
    }
    /// <summary>
    /// Only the current tile opens the window, placed at the tile's top-left client corner.
    /// </summary>
    private void CREvents_TileMouseEnter(object sender, TileEventArgs ea)
    {
      if (_LastTileCreated == null)
        return;
      if (ea.Tile != _LastTileCreated)
        return;

      ShowTagHint(ea.Tile.TextView, new Point(ea.Tile.Bounds.Left, ea.Tile.Bounds.Top));
    }
    private void CREvents_TileMouseLeave(object sender, TileEventArgs ea)
    {
      if (_LastTileCreated == null)
        return;
      if (ea.Tile != _LastTileCreated)
        return;
      HideTagHint();
    }
    /// <summary>
    /// Not filtered by _LastTileCreated, so the hand cursor is set for every tile event raised
    /// through _CREvents.
    /// </summary>
    private void CREvents_TileSetCursor(object sender, TileSetCursorEventArgs ea)
    {
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;
      ea.SetCursorArgs.Cancel = true;
    }
    /// <summary>
    /// Dropping the reference lets the SmartTag property build a fresh window on next use.
    /// </summary>
    private void SmartTag_Closed(object sender, EventArgs e)
    {
      _SmartTag = null;
    }
    /// <summary>
    /// Accepting a menu item raises Accepted, then hides the whole tag through the base Hide.
    /// </summary>
    private void SmartTag_MenuAccepted(object sender, EventArgs e)
    {
      OnAccepted();
      Hide();
    }
    /// <summary>
    /// Hides the window when its menu closes, unless the mouse is still over the window or
    /// HideTagHint itself closed the menu.
    /// </summary>
    private void SmartTag_MenuClosed(object sender, EventArgs e)
    {
      if (_SmartTag == null)
        return;

      if ((_SmartTag.MouseInForm == false) && (_InnerClosing == false))
        HideTagHint();

    }
    private void SmartTag_TagDeactivated(object sender, System.EventArgs e)
    {
      HideTagHint();
    }

    #endregion
    #region Utilities

    /// <summary>
    /// Returns at once if a window already exists. A new window starts not topmost and receives the
    /// providers; reading SmartTagProviders may call the providers handler.
    /// </summary>
    private void CreateTagHint()
    {
      if (_SmartTag != null)
        return;

      _SmartTag = new SmartTagWindow();
      _SmartTag.IsTopmost = false;
      _SmartTag.Closed += new EventHandler(SmartTag_Closed);
      _SmartTag.TagDeactivated += new EventHandler(SmartTag_TagDeactivated);
      _SmartTag.MenuClosed += new EventHandler(SmartTag_MenuClosed);
      _SmartTag.MenuAccepted += new EventHandler(SmartTag_MenuAccepted);
      _SmartTag.BestLayout();
      _SmartTag.SetProviders(SmartTagProviders);
    }
    /// <summary>
    /// The point is in the view's client coordinates and is converted to screen coordinates.
    /// SmartTag recreates the window if HideTagHint disposed it.
    /// </summary>
    private void ShowTagHint(TextView view, Point point)
    {
      Point screenPoint = (Point)NativeMethods.ClientToScreen(view.Handle, point);
      SmartTag.Location = screenPoint;
      SmartTag.IsTopmost = true;
      _BigHint.StickToTextView(SmartTag, view, screenPoint);
    }
    /// <summary>
    /// Closes the menu, unsticks BigHint, then hides and disposes the window; the next SmartTag
    /// access creates a new one.
    /// </summary>
    private void HideTagHint()
    {
      if (_SmartTag == null)
        return;

      _InnerClosing = true;
      _SmartTag.CloseMenu();
      _InnerClosing = false;

      _BigHint.UnstickFromTextView();
      _SmartTag.Hide();
      _SmartTag.Dispose();
      _SmartTag = null;
    }
    /// <summary>
    /// True when the document reports any text to the left or right of the point; false with no
    /// view or document.
    /// </summary>
    private bool PointIsInText(SourcePoint point)
    {
      if (TextView == null)
        return false;
      if (TextView.TextDocument == null)
        return false;

      string left, right;
      TextView.TextDocument.GetSurroundingText(point, out left, out right);

      return ((left.Length > 0) || (right.Length > 0));
    }
    /// <summary>
    /// Offsets are 1-based; moves one column left but never below column 1.
    /// </summary>
    private SourcePoint GetLeftPoint(SourcePoint point)
    {
      if (point.Offset <= 1)
        return point;

      return new SourcePoint(point.Line, point.Offset - 1);
    }
    /// <summary>
    /// Offsets are 1-based while lineText is 0-based, so lineText[offset-1] is the character just
    /// before the point. If that character is not an identifier character but the one before it is,
    /// the scan steps back one. For "a foo " with the caret at column 7, offset 6 becomes 5, the
    /// loop walks back to the space at index 1, and column 3, the 'f', is returned.
    /// </summary>
    private SourcePoint GetIdentifierStart(SourcePoint point)
    {
      int line = point.Line;
      string lineText = TextView.Lines.GetText(line);
      int offset = Math.Min(point.Offset, lineText.Length);

      if (offset > 1)
      {
        if (SolriNex.Language.IsLeadingIdentifierChar(lineText[offset - 1]) == false)
        {
          if (SolriNex.Language.IsTrailingIdentifierChar(lineText[offset - 1]) == false)
          {
            if (SolriNex.Language.IsTrailingIdentifierChar(lineText[offset - 2]) == true)
              offset--;
          }
        }
      }

      while (offset > 1)
      {
        offset--;
        if ((SolriNex.Language.IsLeadingIdentifierChar(lineText[offset]) == false) && (SolriNex.Language.IsTrailingIdentifierChar(lineText[offset]) == false))
        {
          offset++;
          break;
        }
      }

      return new SourcePoint(line, offset + 1);
    }
    private SourcePoint CorrectPointIfNotVisible(SourcePoint activePoint, SourceRange selection)
    {
      if (activePoint == SourcePoint.Empty)
      {
        Log.SendError("activePoint is empty in call to CorrectPointIfNotVisible.");
        activePoint = selection.Start;
      }

      if (selection == SourceRange.Empty)
      {
        Log.SendError("selection is empty in call to CorrectPointIfNotVisible.");
        return activePoint;
      }
      if (selection.Height == 1)
        return activePoint;

      int topLine, bottomLine;
      TextView.GetTopAndBottomLines(out topLine, out bottomLine);

      if ((activePoint.Line >= topLine) && (activePoint.Line <= bottomLine))
        return activePoint;

      if ((selection.Top.Line > bottomLine) || (selection.Bottom.Line < topLine))
        return activePoint;

      int topLineSel = Math.Max(selection.Top.Line, topLine);
      int bottomLineSel = Math.Min(selection.Bottom.Line, bottomLine);
      int dif = bottomLineSel - topLineSel;  
      return new SourcePoint(topLineSel + dif / 2, 1);
    }
    /// <summary>
    /// Uses the selection's end line, moved up to the line above the bottom visible line when the
    /// end lies below it and that line is still after the start. The offset is the line length
    /// without trailing tabs and spaces, or the view's line length for a blank line, capped at the
    /// selection end offset.
    /// </summary>
    private SourcePoint CorrectPointForSelection(SourcePoint point, SourceRange selection)
    {
      if (selection.IsEmpty == true)
        return point;

      if (selection.Height == 1)
        return point;

      if (TextDocument == null)
        return point;

      SourcePoint selEnd = selection.LogicalRange.End;
      SourcePoint selStart = selection.LogicalRange.Start;

      int line = selEnd.Line;
      int bottomLine = TextView.BottomLine - 1;
      if ((line > bottomLine) && (bottomLine > selStart.Line))
      {
        line = TextView.BottomLine - 1;
      }
      string lineText = TextDocument.GetLine(line);
      lineText = lineText.TrimEnd(new char[2] { '\t', ' ' });
      int offset = TextView.LengthOfLine(line);
      if ((lineText != null) && (lineText != string.Empty))
        offset = lineText.Length;

      if (selEnd.Offset < offset)
        offset = selEnd.Offset;

      return new SourcePoint(line, offset);
    }
    private SourcePoint GetTilePos()
    {
      SourcePoint point;
      if (TextView.Selection.Exists == false)
      {
        point = TextView.Selection.ActiveSourcePoint;

        LanguageElement activeElement = SolriNex.Source.Active;
        if ((activeElement != null) && (activeElement.ElementType == LanguageElementType.Expression))
          point = activeElement.Range.Start;
        else if (PointIsInText(point) == true)
          point = GetIdentifierStart(point);
      }
      else
      {
        SourcePoint selStart = TextView.Selection.StartSourcePoint;
        SourcePoint selEnd = TextView.Selection.EndSourcePoint;
        int line = selEnd.Line;
        if (selEnd.Offset <= 1)
          line -= 1;
        int offset;
        if (selStart.Line == line)
          offset = selStart.Offset;
        else
          offset = 1;
        int left = TextView.TextDocument.TabColumnToOffset(line, TextView.DisplayLeftColumn);
        if (offset < left)
          offset = left;

        point = new SourcePoint(line, offset);
      }

      point = CorrectPointIfNotVisible(point, TextView.Selection.LogicalRange);

      return point;
    }
    /// <summary>
    /// Converts _TilePos to a client pixel point below its line. The drop is a full LineHeight for
    /// a non-empty selection, otherwise LineHeight minus half the line-height/font-size gap;
    /// LineHeight 16 and font size 10 give a gap of 3 and a drop of 13. Callers treat Point.Empty
    /// as failure.
    /// </summary>
    private Point GetTilePoint(TextView view)
    {
      if (_TilePos == SourcePoint.Empty)
        return Point.Empty;

      Point pos = Point.Empty;
      try
      {
        view.GetPoint(_TilePos, out pos);

        float fontSize = SolriNex.VSSettings.Font.Size;
        int lineHeight = view.LineHeight;
        int verticalOfset = (int)(lineHeight - fontSize) / 2;

        if (pos != Point.Empty)
        {
          if (view.Selection != null)
          {
            if (view.Selection.Range.IsEmpty == false)
            {
              if (view.Selection.Range.Start != view.Selection.Range.End)
              {
                pos.Offset(0, view.LineHeight);
                return pos;
              }
            }
          }

          pos.Offset(0, view.LineHeight - verticalOfset);
        }
      }
      catch 
      {
        Log.SendError("SmartTag : can not define point for display");
      }

      return pos;
    }
    /// <summary>
    /// Sized by SmartTagPainting.GetBestSize; Empty when no point could be found.
    /// </summary>
    private Rectangle GetTileBounds(TextView view)
    {
      Point pos = GetTilePoint(view);
      if (pos == Point.Empty)
        return Rectangle.Empty;
      SizeF size = SmartTagPainting.GetBestSize();
      return new Rectangle(pos, size.ToSize());
    }
    /// <summary>
    /// The invalidation triggers the paint that actually creates the tile.
    /// </summary>
    private void RefreshPicture()
    {
      TextView.Invalidate(GetTileBounds(TextView));
    }
    private void StartTimer()
    {
      if (_Timer == null)
      {
        _Timer = new Timer();
        _Timer.Tick += new EventHandler(Timer_Tick);
        _Timer.Interval = 400;
        _Timer.Start();
      }
    }
    /// <summary>
    /// Returns false when there is nothing to compare against, and true otherwise. On overlap it
    /// moves only X, to 4 px past the Visual Studio tag's right edge.
    /// </summary>
    private bool CorrectBounds(ref Rectangle bounds, TextView textView)
    {
      if (bounds == Rectangle.Empty)
        return false;
      if (textView == null)
        return false;

      Rectangle VsSmartTagBounds = GetVsSmartTagBounds(textView);
      if (VsSmartTagBounds == Rectangle.Empty)
        return false;

      // GetSmartTagRect's rectangle is converted to the view's client coordinates before it is
      // compared with the tile.
      VsSmartTagBounds = textView.ToClientRect(VsSmartTagBounds);

      if (bounds.IntersectsWith(VsSmartTagBounds) == false)
        return true;

      bounds.X = VsSmartTagBounds.Right + 4;

      return true;
    }
    /// <summary>
    /// Reads the tag rectangle through IVsTextViewEx.GetSmartTagRect; any failed cast, failed
    /// HRESULT or exception returns Rectangle.Empty.
    /// </summary>
    private Rectangle GetVsSmartTagBounds(TextView textView)
    {
      try
      {
        object vsTextViewObj = textView.VsLayeredTextView;

        Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsTextView = vsTextViewObj as Microsoft.VisualStudio.TextManager.Interop.IVsTextView;
        if (vsTextView == null)
          return Rectangle.Empty;

        Microsoft.VisualStudio.TextManager.Interop.IVsTextViewEx vsTextViewEx = vsTextView as Microsoft.VisualStudio.TextManager.Interop.IVsTextViewEx;
        if (vsTextViewEx == null)
          return Rectangle.Empty;

        Microsoft.VisualStudio.OLE.Interop.RECT[] rectSmartTag = new Microsoft.VisualStudio.OLE.Interop.RECT[1];
        int rHr = vsTextViewEx.GetSmartTagRect(rectSmartTag);
        if (!DevExpress.ZenmeRix.Win32.HResult.Succeeded(rHr))
          return Rectangle.Empty;
        
        if (rectSmartTag == null)
          return Rectangle.Empty;
        if (rectSmartTag.Length <= 0)
          return Rectangle.Empty;
        
        return ConvertToRectangle(rectSmartTag[0]);
      }
      catch
      {
        return Rectangle.Empty;
      }
    }
    /// <summary>
    /// RECT stores edges, so width is right minus left: left 100 and right 116 give width 16. A
    /// non-positive width or height returns Empty.
    /// </summary>
    private Rectangle ConvertToRectangle(Microsoft.VisualStudio.OLE.Interop.RECT rect)
    {
      int left = rect.left;
      int top = rect.top;
      int width = rect.right - left;
      int height = rect.bottom - top;

      if ((width <= 0) || (height <= 0))
        return Rectangle.Empty;

      return new Rectangle(left, top, width, height);
    }
    #endregion
    #region Public or internal

    /// <summary>
    /// Any previous window is closed first. _TagIsVisible is set in finally, so painting is enabled
    /// even if GetTilePos throws.
    /// </summary>
    protected override SmartTagActionResult ShowSmartTag()
    {
      HideTagHint();
      
      try
      {
        _TilePos = GetTilePos();

        CreateTagHint();
        RefreshPicture();

        return SmartTagActionResult.Success;
      }
      finally
      {
        _TagIsVisible = true;
      }
    }
    /// <summary>
    /// Returns Failure when nothing is shown, so the base Hide keeps its state. Invalidating the
    /// old tile erases the icon.
    /// </summary>
    protected override SmartTagActionResult HideSmartTag()
    {
      if (_TagIsVisible == false)
        return SmartTagActionResult.Failure;

      HideTagHint();

      try
      {
        if (_LastTileCreated != null)
        {
          _LastTileCreated.Invalidate();
          _LastTileCreated = null;
        }

        return SmartTagActionResult.Success;
      }
      finally
      {
        _TagIsVisible = false;
      }
    }
    /// <summary>
    /// Closes the menu only when a window exists and its handle has been created.
    /// </summary>
    public void HideMenu()
    {
      if (_SmartTag != null)
      {
        if (_SmartTag.Created)
        {
          _SmartTag.CloseMenu();
        }
      }
    }

    #endregion
    #region Properties

    /// <summary>
    /// Creates the window on demand, so reading it after HideTagHint brings the window back.
    /// </summary>
    private SmartTagWindow SmartTag
    {
      get
      {
        if (_SmartTag == null)
        {
          CreateTagHint();
        }

        return _SmartTag;
      }
    }
    public bool MenuActive
    {
      get { return ((_SmartTag != null) && (_SmartTag.MenuActive == true)); }
    }

    #endregion

  }
}
