/*
 * Coordinates smart tags in the editor: it shows and hides the smart tag through a manager, opens
 * a popup menu of provider items near the selection or caret, and shows a timed hint when no
 * operations are available. The manager, the context menu and the options are built on first
 * access through their properties, and the manager's type depends on the Visual Studio version and
 * an option. Accepting a popup item re-enables availability checks on the plug-in, runs the item,
 * and then hides the menu. The popup and hint fields are cleared when those windows close, so the
 * state properties report what is open.
 */
namespace JalmeVo

{
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.ZenmeRix.Localization;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Common;
using EnvDTE;

#region SmartTagEngine
public class SmartTagEngine : ISmartTagEngine
{
  /// <summary>
  /// Passed to CloseByTimer so the notification hint closes on its own.
  /// </summary>
  private const int
    INT_HintTime = 1500;

  private
    SmartTagEnginePlugIn
      _PlugIn;

  private
    SmartTagManagerBase
      _Manager;

  private
    SmartTagContextMenu
      _ContextMenu;

  private
    SmartTagPopupMenu
      _PopupMenu;

  private
    SmartTagOptions
      _Options;

  private
    MessageHintBase
      _NoRefactoringsHint;

  /// <summary>
  /// Static, so each constructor call overwrites the text for every instance with the result of
  /// Loc.GetString; the literals are given as its second argument.
  /// </summary>
  private static string
    STR_SmartTags = "Smart Tag!",
    STR_NoOperations = "There are no operations available.";

  public SmartTagEngine(SmartTagEnginePlugIn plugin)
  {
    _PlugIn = plugin;
    STR_SmartTags = Loc.GetString(589, "Smart Tag!");
    STR_NoOperations = Loc.GetString(588, "There are no operations available.");
  }

  private SmartTagContextMenu CreateContextMenu()
  {
    return new SmartTagContextMenu(true);
  }

  /// <summary>
  /// Returns Point.Empty when there is no active view or caret, or when reading the caret position
  /// throws; the exception is logged.
  /// </summary>
  private Point GetCursorScreenPoint()
  {
    Point position = Point.Empty;

    TextView textView = SolriNex.TextViews.Active;
    if(textView == null || SolriNex.Caret == null)
      return position;
    
    try
    {
      position = SolriNex.Caret.ScreenPosition;
    }
    catch(Exception ex)
    {
      Log.SendException("SmartTag engine", ex);
      return Point.Empty;
    }

    return position;
  }
      
  private void ehSmartTagAccepted(object sender, EventArgs e)
  {
    _PlugIn.CanCheckAvailability = true;      
  }
  /// <summary>
  /// The finally block calls HidePopupMenu even when Execute throws, but that method only closes
  /// menus that handle keys.
  /// </summary>
  private void ehMenuAccepted(object sender, ISmartTagItem item)
  {
    _PlugIn.CanCheckAvailability = true;
    try
    {
      SmartTagUtils.Execute(item);
    }
    catch(Exception ex)
    {
      Log.SendException(ex);
    }
    finally
    {
      HidePopupMenu();
    }
  }

  /// <summary>
  /// Dropping the reference makes IsPopupMenuActive false once the menu closes.
  /// </summary>
  private void ehMenuClosed(object sender, EventArgs e)
  {
    if(_PopupMenu != null)
    {
      _PopupMenu.Hide();
      _PopupMenu = null;
    }
  }

  private bool IsVS2005
  {
    get
    {
      return SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005);
    }
  }

  #region ISmartTagEngine Members

  public void ShowSmartTag(SmartTagProviderBase[] providers)
  {
    if(providers == null)
      return;

    TextView textView = SolriNex.Documents.ActiveTextView;
    Manager.Show(textView, providers);
  }

  public void ShowSmartTag(GetSmartTagProvidersHandler providersHandler)
  {
    if(providersHandler == null)
      return;

    TextView textView = SolriNex.Documents.ActiveTextView;
    Manager.Show(textView, providersHandler);
  }

  public void HideSmartTag()
  {
    Manager.Hide();
  }



  /// <summary>
  /// Example: a selection from (3,5) to (7,1) has end.Offset &lt;= 1, so line becomes 6. Because 6
  /// differs from the start line, column is 1, raised to the first visible column if the view is
  /// scrolled right. The point is then moved down 5 pixels because the selection is not empty.
  /// </summary>
  public Point GetPopupMenuPoint()
  {
    TextView tv = SolriNex.TextViews.Active;
    if((tv == null) || (tv.Selection == null))
      return GetCursorScreenPoint();

    int lineOffset = 5;

    // written for handling cases when someone starts selection from an empty line
    // and SmartTag menu starts from bottom, and not to the right side of selection
    SourceRange r = tv.Selection.LogicalRange;      // Returns the selection range (in file coordinates).

    int column;
    SourcePoint startLoc = r.Start;
    SourcePoint start = r.Start;
    SourcePoint end = r.End;

    int line = end.Line;
    // A selection that ends at column 1 or before holds no text on its end line, so the line above
    // it is used.
    if (end.Offset <= 1)
      line--;

    if (line == 0) 
      line = 1;
    
    if (start.Line == line)
      column = start.Offset;
    else
      column = 1;   // We need columns this way to handle situations when only one line was selected but from
                    // the ending position, and order of start and end was switched.
                  
    //Gets the offset of the actual character at a tab position. (doc) 

    int displayColumn = tv.TextDocument.TabColumnToOffset(line, tv.DisplayLeftColumn);

    if (column < displayColumn)
      column = displayColumn;

    startLoc = new SourcePoint(line, column);   

    Point point = tv.GetScreenPoint(startLoc);      // at start offset

    // Falls back to the caret when the source point has no screen position.
    if(point == GraphicServices.InvalidPoint)
      point = GetCursorScreenPoint();

    if(r.Start != r.End)
      point.Offset(0, lineOffset);

    int height = tv.Height;
    int maxY = tv.ScreenBounds.Y + height;

    // A point below the bottom edge of the view is moved to its vertical middle.
    if(maxY < point.Y)
      point.Y = maxY - height / 2;

    return point;
  }

  public void ShowPopupMenu(Point location, SmartTagProviderBase[] providers)
  {
    ShowPopupMenu(location, providers, false);
  }

  public void ShowPopupMenu(Point location, SmartTagProviderBase[] providers, bool showNotification)
  {
    ShowPopupMenu(location, providers, true /*handleKeys*/, showNotification);
  }

  /// <summary>
  /// Null or empty providers are only rejected early when showNotification is set; otherwise they
  /// go to SmartTagPopupMenu.Create unchanged.
  /// </summary>
  public void ShowPopupMenu(Point location, SmartTagProviderBase[] providers, bool handleKeys, bool showNotification) 
  {
    if(showNotification)
    {
      if(providers == null || providers.Length == 0) 
      {
        ShowNoProvidersNotification();
        return;
      }
    }

    bool noVisibleItems;
    _PopupMenu = SmartTagPopupMenu.Create(location, providers, handleKeys, out noVisibleItems);
    // A menu with nothing to show is closed at once and not kept, so no handlers are attached to
    // it.
    if(noVisibleItems)
    {
      _PopupMenu.Close();
      _PopupMenu = null;
      if(showNotification)
        ShowNotification(STR_SmartTags, STR_NoOperations);
    }
    else
    {
      _PopupMenu.MenuClosed += new EventHandler(ehMenuClosed);
      _PopupMenu.Accepted += new MenuItemAcceptedEventHandler(ehMenuAccepted);
      _PopupMenu.ShowPopup(location);
    }
  }

  /// <summary>
  /// Menus created with handleKeys false stay open here; only ClosePopupMenu closes them.
  /// </summary>
  public void HidePopupMenu()
  {
    if(_PopupMenu != null)
    {
      if(!_PopupMenu.HandleKeys)
        return;
      ClosePopupMenu();
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void ClosePopupMenu()
  {
    if(_PopupMenu != null)
    {
      _PopupMenu.Close();
      _PopupMenu = null;
    }
  }

  public void ShowNoProvidersNotification()
  {
    ShowNotification(STR_SmartTags, STR_NoOperations);
  }

  public void ShowNotification(string title, string msg) 
  {
    // Cleared first, so when notifications are turned off in the options no earlier hint stays
    // referenced.
    _NoRefactoringsHint = null;
    if(!Options.ShowNotification) 
      return;

    _NoRefactoringsHint = SolriNex.BigHint.ShowAtCaret(title, msg);
    _NoRefactoringsHint.Closed += new EventHandler(ehNoRefactoringsHintClosed);
    _NoRefactoringsHint.CloseByTimer(INT_HintTime);
  }

  public void CloseNotification() 
  {
    if(_NoRefactoringsHint == null)
      return;
    _NoRefactoringsHint.Close();
    _NoRefactoringsHint = null;
  }

  public void AddContextMenu(SmartTagProviderBase[] items)
  {
    if(items == null)
      return;

    ContextMenu.AddContextMenu(items);
  }

  public void RemoveContextMenu()
  {
    ContextMenu.RemoveContextMenu();
  }

  public bool IsContextMenu(string name)
  {
    if(name == null || name.Length == 0)
      return false;
    return ContextMenu.IsContextMenu(name);
  }

  /// <summary>
  /// The old manager is unsubscribed and disposed before it is replaced. The VS2005 manager is used
  /// only when the host is VS2005 or later and the option allows it.
  /// </summary>
  public void UpdateSmartTagManager()
  {
    if(_Manager != null)
    {
      _Manager.Accepted -= new EventHandler(ehSmartTagAccepted);
      _Manager.Dispose();
    }
    if(IsVS2005)
    {
      if(Options.UseVs2005SmartTags)
        _Manager = new WhidbeySmartTagManager();
      else
        _Manager = new DefaultSmartTagManager();
    }
    else
      _Manager = new DefaultSmartTagManager();

    if(_Manager != null)
      _Manager.Accepted += new EventHandler(ehSmartTagAccepted);
  }

  /// <summary>
  /// Builds and loads a fresh options object; the Options property calls this on first access.
  /// </summary>
  public void UpdateOptions()
  {
    _Options = new SmartTagOptions();
    _Options.Load();
  }

  private void ehNoRefactoringsHintClosed(object sender, EventArgs e) 
  {
    _NoRefactoringsHint = null;
  }

  /// <summary>
  /// Built on first use, so the first ShowSmartTag or HideSmartTag call creates the manager.
  /// </summary>
  public SmartTagManagerBase Manager
  {
    get 
    {
      if(_Manager == null)
        UpdateSmartTagManager();
      return _Manager;
    }
  }

  public SmartTagContextMenu ContextMenu
  {
    get
    {
      if(_ContextMenu == null)
        _ContextMenu = CreateContextMenu();
      return _ContextMenu;
    }
  }

  public SmartTagPopupMenu PopupMenu
  {
    get { return _PopupMenu; }
  }

  public SmartTagOptions Options
  {
    get
    {
      if(_Options == null)
        UpdateOptions();
      return _Options;
    }
  }

  public bool IsSmartTagVisible
  {
    get
    {
      // Reads the field and not the property, so this check never creates a manager and returns
      // false before one exists.
      if(_Manager == null)
        return false;

      return _Manager.Visible;
    }
  }

  public bool IsPopupMenuActive
  {
    get { return _PopupMenu != null; }
  }
  #endregion

}
#endregion
}
