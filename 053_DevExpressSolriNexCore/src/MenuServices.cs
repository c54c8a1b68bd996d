/*
 * Builds and maintains a top-level popup on the host's main menu bar, placed right after Tools.
 * The popup holds a Tool Windows submenu, New Plug-in and Community Plug-ins buttons, and an
 * Unload button. InitializeService finds or creates the popup and subscribes to the one-shot
 * loaded event. When that event fires, ehZenmeRixLoaded reads visibility and caption settings,
 * then either hides everything but Unload or arranges the items in their final order. Debugger
 * mode events enable or disable New Plug-in while debugging. FinalizeService deletes containers
 * made through CreateMenuContainer and leaves the popup holding only a Load button, or disabled,
 * then clears the static references so the next InitializeService searches again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.Menus;
using System.Threading;

namespace DevExpress.SolriNex.Core
{
  /// <summary>
  /// Owns the extension's top-level popup in the main menu bar. The popup, its Tool Windows submenu
  /// and the Load, Unload, New Plug-in and Community buttons are static, so they outlive one
  /// service instance and are rebuilt only while _ZenmeRixMenu is null.
  /// </summary>
  public sealed class MenuServices : Service
  {
    /// <summary>
    /// Looks up the bar named "MenuBar" on every call and wraps it in a new OfficeBar each time,
    /// throwing when the bar is absent.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.Menus.Main")]
    public OfficeBar MenuBar
    {
      get
      {
        MenuBar menuBar = Manager.Menus.Bars["MenuBar"];
        if(menuBar == null)
          throw new SolriNexInternalException("Could not find VS .NET menu bar.");
        return new OfficeBar(menuBar);
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.Menus.ToolWindows")]
    public OfficePopup ToolWindowMenu
    {
      get
      {
        // Goes through SolriNexMenu and thus MenuBar, so it throws when the menu bar is missing,
        // and returns null when no popup has that caption.
        return SolriNexMenu.Find(CAPTION_ToolWindows, OfficeControlType.Popup) as OfficePopup;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.Menus.ZenmeRix")]
    public OfficePopup SolriNexMenu
    {
      get
      {
        return MenuBar.Find(CAPTION_ZenmeRix, OfficeControlType.Popup) as OfficePopup;
      }
    }
    public MenuBars Bars
    {
      get
      {
        return Manager.Menus.Bars;
      }
    }
    public IMenuPopup ZenmeRix
    {
      // Returns null under the same condition in which ehZenmeRixLoaded hides every control but
      // Unload. The condition is: menu hidden by settings, core loaded, started by an add-in load,
      // and not an auto-load context. For example, with HideMenu=1 and a manual load, callers get
      // null instead of the popup.
      get { return (!_MenuVisibility && global::DevExpress.SolriNex.Core.SolriNex.IsLoaded && _InitializeCause == InitializeCause.AddInLoad && !global::DevExpress.SolriNex.Core.SolriNex.LoadedAsAutoLoadContext) ? null : _ZenmeRixMenu; }
    }
    [Obsolete("Use SolriNex.Menus.ZenmeRix")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public IMenuPopup SolriNex
    {
      get { return ZenmeRix; }
    }
    public IMenuPopup ToolWindows
    {
      get { return _ToolWindowsSubMenu; }
    }
    public MenuBar Main
    {
      get { return _Main; }
    }
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.Menus.ZenmeRix")]
    public IMenuPopup DevExpress
    {
      get { return ZenmeRix; }
    }
    public LanguageElement PopupMember
    {
      get { return _PopupMember; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public VisualizeBar VisualizeToolBar
    {
      get
      {
        return _VisualizeToolBar;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void InitializeToolBars()
    {
      // The toolbar is built visible unless the product manager hides the menu, and it replaces
      // any toolbar built by an earlier call.
      _VisualizeToolBar = new VisualizeBar(!ProductManager.HidesMenu);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string ZenmeRixMenuName
    {
      get { return _ZenmeRixMenuName; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string ToolWindowsMenuName
    {
      get { return _ToolWindowsMenuName; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public MenuItemCollection GetMemberPopupMenuItems(LanguageElement element)
    {
      // Handlers of the PopupMemberMenu event fill MemberItems on the args. The items are copied
      // into a new collection before ClearValues is called, so the result is an empty collection
      // when no handler adds anything.
      MenuItemCollection items = new MenuItemCollection();
      PopupMemberMenuEventArgs ea = new PopupMemberMenuEventArgs();
      ea.SetValues(element);
      EventNexus.OnPopupMemberMenu(ea);
      if (ea.MemberItems.Count > 0)
      {
        foreach (System.Windows.Forms.MenuItem item in ea.MemberItems)
          items.Add(item);
      }
      ea.ClearValues();
      return items;
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SetPopupMember(LanguageElement PopupMember)
    {
      _PopupMember = PopupMember;
    }
    const string STR_VisualizeToolbar = "ZenmeRix Visualize";
    const string URL_CommunityPlugins = "http://code.google.com/p/dxcorecommunityplugins";
    internal const string BARNAME_ZenmeRix = "DevExpress";
    internal const string BARNAME_ToolWindows = "ToolWindows";
    internal const string CAPTION_About = "&About...";
    internal const string CAPTION_CheckForUpdate = "Check for &Update...";
    internal const string CAPTION_ZenmeRix = "DevE&xpress";
    internal const string CAPTION_NewPlugIn = "&New Plug-in...";
    internal const string CAPTION_CommunityPlugIns = "Community Plug-ins...";
    internal const string CAPTION_ToolWindows = "Tool &Windows";
    internal const string CAPTION_Load = "&Load";
    internal const string CAPTION_UnLoad = "&Unload";
    internal const string REG_HideMenuKey = "HideMenu";
    internal const string REG_MenuCaption = "MenuCaption";
    /// <summary>
    /// Stays false until ehZenmeRixLoaded reads the settings, so the visibility rules treat the
    /// menu as hidden before then.
    /// </summary>
    bool _MenuVisibility = false;
    string _MenuCaption;
    /// <summary>
    /// Static, so it is shared by every instance; null means the next InitializeService must find
    /// or create the popup again.
    /// </summary>
    static IMenuPopup _ZenmeRixMenu = null;
    static IMenuPopup _ToolWindowsSubMenu = null;
    static IMenuButton _NewPlugInButton = null;
    static IMenuButton _CommunityPlugInsButton = null;
    static IMenuButton _UnLoadButton = null;
    VisualizeBar _VisualizeToolBar = null;
    LanguageElement _PopupMember;
    MenuBar _Main = null;
    static IMenuButton _LoadButton = null;
    string _ZenmeRixMenuName;
    string _ToolWindowsMenuName;
    /// <summary>
    /// Null until CreateMenuContainer first runs; everything it lists is deleted in
    /// FinalizeService.
    /// </summary>
    List<IMenuControl> _HandledControls;
    InitializeCause _InitializeCause;
    internal MenuServices() { }
    /// <summary>
    /// Subscribes to ZenmeRixLoaded before anything can fail, so settings are still applied later.
    /// The debugger handlers sit in finally so they are attached even after an early return or an
    /// exception.
    /// </summary>
    protected internal override void InitializeService(InitializeCause cause)
    {
      EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
      _InitializeCause = cause;
      try
      {
        _MenuVisibility = false;
        _MenuCaption = CAPTION_ZenmeRix;
        // On this early return, _ZenmeRixMenuName stays null and SetZenmeRixMenuProperties is not
        // called.
        _Main = Manager.Menus.Bars[VsCommonBar.Menu];
        if(_Main == null)
        {
          Log.SendError("Could not locate Visual Studio .NET main menu.");
          return;
        }
        if(_ZenmeRixMenu == null)
        {
          MenuBar toolsMenu = Manager.Menus.Bars[VsCommonBar.Tools];
          if(toolsMenu == null)
          {
            Log.SendError("Could not locate Visual Studio .NET \"Tools\" menu.");
            return;
          }
          // Matches on the Tools bar's localized name, so the caption lookup follows the IDE's
          // display language.
          IMenuPopup toolsPopup = _Main.FindByCaption(ControlType.popup, toolsMenu.LocalizedName) as IMenuPopup;
          if(toolsPopup == null)
          {
            Log.SendError("Could not locate Visual Studio .NET \"Tools\" menu.");
            return;
          }
          // Reuses a popup still on the main bar before inserting a new one just after Tools; for
          // example, Tools at index 5 puts the new popup at 6.
          _ZenmeRixMenu = FindeZenmeRixMenu();
          if(_ZenmeRixMenu == null)
            _ZenmeRixMenu = (IMenuPopup)_Main.Insert(toolsPopup.Index + 1, ControlType.popup);
          // The popup stays hidden until SetZenmeRixMenuProperties decides its visibility from the
          // settings.
          _ZenmeRixMenu.Visible = false;
          _ZenmeRixMenu.Caption = _MenuCaption;
          // The submenu is the popup's first child here, and SetPositionsOfMenus later moves it to
          // index 1.
          _ToolWindowsSubMenu = _ZenmeRixMenu.AddPopup();
          _ToolWindowsSubMenu.Caption = CAPTION_ToolWindows;
          CreateNewPlugInMenu();
          CreateCommunityPlugInsMenu();
        }
        // Undoes the Enabled = false that FinalizeService sets on unload when no Load button
        // exists.
        _ZenmeRixMenu.Enabled = true;
        _ZenmeRixMenuName = _ZenmeRixMenu.Bar.Name;
        _ToolWindowsMenuName = _ToolWindowsSubMenu.Bar.Name;
        // Settings are not read yet and _MenuVisibility is false. After a manual add-in load the
        // popup becomes visible here; otherwise it stays hidden until the loaded event.
        SetZenmeRixMenuProperties();
      }
      catch(Exception exc)
      {
        Log.SendException(exc);
      }
      finally
      {
        EventNexus.DebuggerEnterRunMode += new DebuggerEnterRunModeHandler(ehDebuggerEnterRunMode);
        EventNexus.DebuggerEnterDesignMode += new DebuggerEnterDesignModeHandler(ehDebuggerEnterDesignMode);
        EventNexus.DebuggerEnterBreakMode += new DebuggerEnterBreakModeHandler(ehDebuggerEnterBreakMode);
      }
    }

    /// <summary>
    /// First searches by the default caption, then scans the main bar for a popup whose bar carries
    /// BARNAME_ZenmeRix. The second pass finds a popup whose caption was changed, for example
    /// through the MenuCaption setting.
    /// </summary>
    private IMenuPopup FindeZenmeRixMenu()
    {
      IMenuPopup result = _Main.FindByCaption(ControlType.popup, CAPTION_ZenmeRix) as IMenuPopup;
      if (result != null)
        return result;
      IEnumerator bars = _Main.GetEnumerator();
      if (bars == null)
        return null;
      while (bars.MoveNext())
      {
        IMenuPopup aPopup = bars.Current as IMenuPopup;
        if (aPopup != null && aPopup.Bar.Name == BARNAME_ZenmeRix)
          return aPopup;
      }
      return null;
    }

    protected internal override void FinalizeService(FinalizeCause cause)
    {
      // Removing with newly created delegates works because delegates compare equal when target
      // and method match.
      EventNexus.DebuggerEnterRunMode -= new DebuggerEnterRunModeHandler(ehDebuggerEnterRunMode);
      EventNexus.DebuggerEnterDesignMode -= new DebuggerEnterDesignModeHandler(ehDebuggerEnterDesignMode);
      EventNexus.DebuggerEnterBreakMode -= new DebuggerEnterBreakModeHandler(ehDebuggerEnterBreakMode);
      CleanUpHandledControls();
      if(_UnLoadButton != null)
        _UnLoadButton.Click -= new MenuButtonClickEventHandler(UnLoadButton_Click);
      // On add-in unload the popup stays on the menu. When a Load button exists, every other
      // control is hidden and removed so only Load remains; otherwise the popup is just disabled.
      // Either way the static references are cleared, so the next initialization finds the popup
      // through FindeZenmeRixMenu.
      if(cause == FinalizeCause.AddInUnload && _ZenmeRixMenu != null)
      {
        if (_LoadButton != null)
        {
          HideInActiveControls();
          _LoadButton.Visible = true;
          _LoadButton.Enabled = true;
        }
        else
          _ZenmeRixMenu.Enabled = false;
        CleanUpMenuItems();
      }
      else
      {
        // For every other cause the Load button is re-shown and the button references are dropped;
        // the popup itself is not removed from the menu here.
        if(_LoadButton != null)
        {
          _LoadButton.Visible = true;
          _LoadButton.Enabled = true;
        }
        _LoadButton = null;
        _UnLoadButton = null;
        CleanUpMenuItems();
      }
      _Main = null;
    }
    private void CleanUpMenuItems()
    {
      _NewPlugInButton = null;
      _CommunityPlugInsButton = null;
      _ToolWindowsSubMenu = null;
      _ZenmeRixMenu = null;
    }
    private void CleanUpHandledControls()
    {
      if(_HandledControls == null)
        return;
      foreach(IMenuControl control in _HandledControls)
        control.Delete();
      _HandledControls = null;
    }
    /// <summary>
    /// Only buttons whose caption equals notHideCaption stay as they are. Submenus and other
    /// non-button controls are always hidden and disabled.
    /// </summary>
    private void HideControls(string notHideCaption)
    {
      IEnumerator enumerator = _ZenmeRixMenu.GetEnumerator();
      if(enumerator == null)
        return;
      IMenuControl control = null;
      while(enumerator.MoveNext())
      {
        control = enumerator.Current as IMenuControl;
        if(control != null)
        {
          if(!(control is IMenuButton) || (((IMenuButton)control).Caption != notHideCaption))
          {
            control.Visible = false;
            control.Enabled = false;
          }
        }
      }
    }
    /// <summary>
    /// Uses the same test against the Load caption, and _LoadButton must be non-null. Controls are
    /// gathered first and removed after the loop so removal does not disturb the running
    /// enumerator.
    /// </summary>
    private void HideInActiveControls()
    {
      IEnumerator enumerator = _ZenmeRixMenu.GetEnumerator();
      if(enumerator == null)
        return;
      IMenuControl control = null;
      List<IMenuControl> controls = new List<IMenuControl>();
      while(enumerator.MoveNext())
      {
        control = enumerator.Current as IMenuControl;
        if(control != null)
        {
          if(!(control is IMenuButton) || (((IMenuButton)control).Caption != _LoadButton.Caption))
          {
            controls.Add(control);
            control.Visible = false;
            control.Enabled = false;
          }
        }
      }
      foreach(IMenuControl control1 in controls)
      {
        try
        {
          // Errors are swallowed so that one failed removal does not stop the rest.
          _ZenmeRixMenu.Remove(control1);
        }
        catch {}
      }
    }
    protected internal override string Name
    {
      get
      {
        return "Menu";
      }
    }
    /// <summary>
    /// Unsubscribes first so it runs once. Settings are read from the product manager, then
    /// local-machine registry, then current-user registry, then user storage, and each later source
    /// overwrites earlier ones. For example, HKLM HideMenu=1 with HKCU HideMenu=0 leaves the menu
    /// visible.
    /// </summary>
    private void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
    {
      EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
      // When initialization failed before a popup existed, no settings are read and no buttons are
      // added.
      if(_ZenmeRixMenu == null)
        return;
      ReadProductManagerValues();
      string registryRoot = ZenmeRixPaths.GetInstance().RegistryRoot;
      ReadLocalMachineValues(registryRoot);
      ReadCurrentUserValues(registryRoot);
      ReadUserOverrides();
      SetZenmeRixMenuProperties();
      // When the menu is hidden after a manual load, only Unload stays. SetZenmeRixMenuProperties
      // has already made the popup visible in that case, so Unload can still be reached.
      if(!_MenuVisibility && _InitializeCause == InitializeCause.AddInLoad && !global::DevExpress.SolriNex.Core.SolriNex.LoadedAsAutoLoadContext)
        HideControls(CAPTION_UnLoad);
      else
        SetPositionsOfMenus();
       // The Load button is found by caption and hidden while the add-in is loaded;
       // FinalizeService shows it again.
       _LoadButton = (_ZenmeRixMenu.FindByCaption(CAPTION_Load)) as IMenuButton;
      if (_LoadButton != null)
      {
        _LoadButton.Visible = false;
        _LoadButton.BeginGroup = true;
      }
      // An existing Unload button is reused, and a new one is added otherwise. Moving it to the
      // end puts it after About, which SetPositionsOfMenus placed last.
      IMenuButton button = (_ZenmeRixMenu.FindByCaption(CAPTION_UnLoad)) as IMenuButton;
      if(button == null)
      {
        button = _ZenmeRixMenu.AddButton();
        button.Caption = CAPTION_UnLoad;
      }
      try
      {
        button.Visible = true;
        button.Enabled = true;
        button.BeginGroup = true;
        button.Click += new MenuButtonClickEventHandler(this.UnLoadButton_Click);
        button.MoveToEnd();
      }
      catch {}
    }
    /// <summary>
    /// Puts Tool Windows at index 1 and starts a group at the item after it. The submenu is shown
    /// only when it has children. New Plug-in, Community Plug-ins, Check for Update and About are
    /// then each moved to the end in that order, and any missing one is skipped.
    /// </summary>
    private static void SetPositionsOfMenus()
    {
      IMenuControl menu;
      if(_ToolWindowsSubMenu != null)
      {
        _ToolWindowsSubMenu.MoveTo(_ZenmeRixMenu.Bar, 1);
        menu = _ToolWindowsSubMenu.Parent[_ToolWindowsSubMenu.Index + 1];
        if(menu != null)
          menu.BeginGroup = true;
        _ToolWindowsSubMenu.Visible = !_ToolWindowsSubMenu.IsEmpty;
        _ToolWindowsSubMenu.Enabled = _ToolWindowsSubMenu.Visible;
      }
      if(_NewPlugInButton != null)
      {
        _NewPlugInButton.Visible = true;
        _NewPlugInButton.Enabled = true;
        _NewPlugInButton.MoveToEnd();
        _NewPlugInButton.BeginGroup = true;
      }
      if(_CommunityPlugInsButton != null)
      {
        _CommunityPlugInsButton.Visible = true;
        _CommunityPlugInsButton.Enabled = true;
        _CommunityPlugInsButton.MoveToEnd();
      }
      IMenuButton button = (_ZenmeRixMenu.FindByCaption(CAPTION_CheckForUpdate)) as IMenuButton;
      if(button != null)
      {
        button.Visible = true;
        button.Enabled = true;
        button.MoveToEnd();
        button.BeginGroup = true;
      }
      button = (_ZenmeRixMenu.FindByCaption(CAPTION_About)) as IMenuButton;
      if(button != null)
      {
        button.Visible = true;
        button.Enabled = true;
        button.MoveToEnd();
        button.BeginGroup = true;
      }
    }
    private void ehNewPlugInButton_Click(object sender, MenuButtonClickEventArgs e)
    {
      global::DevExpress.SolriNex.Core.SolriNex.Wizards.LaunchSolriNexPlugInWizard();
    }
    private void ehCommunityPlugInsButton_Click(object sender, MenuButtonClickEventArgs e)
    {
      global::DevExpress.SolriNex.Core.SolriNex.ShowURL(URL_CommunityPlugins);
    }
    private void ehDebuggerEnterRunMode(DebuggerEnterModeEventArgs ea)
    {
      SetNewPlugInButtonEnabled(false);
    }
    private void ehDebuggerEnterDesignMode(DebuggerEnterModeEventArgs ea)
    {
      SetNewPlugInButtonEnabled(true);
    }
    private void ehDebuggerEnterBreakMode(DebuggerEnterBreakModeEventArgs ea)
    {
      SetNewPlugInButtonEnabled(false);
    }

    private void UnLoadButton_Click(object sender, MenuButtonClickEventArgs e)
    {
      // With a synchronization context, the disconnect runs after this click handler has returned;
      // without one, it runs synchronously.
      SynchronizationContext context = SynchronizationContext.Current;
      if (context != null)
        context.Post(this.UnloadCallback, null);
      else
        UnloadCallback(null);
    }

    private void UnloadCallback(object state)
    {
      global::DevExpress.SolriNex.Core.SolriNex.AddInInstance.Connected = false;
    }

    /// <summary>
    /// After a manual load with the menu hidden, the popup stays visible so Unload remains
    /// reachable; in every other case it follows _MenuVisibility.
    /// </summary>
    private void SetZenmeRixMenuProperties()
    {
      if(_InitializeCause == InitializeCause.AddInLoad && !_MenuVisibility && !global::DevExpress.SolriNex.Core.SolriNex.LoadedAsAutoLoadContext)
        _ZenmeRixMenu.Visible = true;
      else
        _ZenmeRixMenu.Visible = _MenuVisibility;
      _ZenmeRixMenu.Caption = _MenuCaption;
    }
    private void SetNewPlugInButtonEnabled(bool value)
    {
      if(_NewPlugInButton != null)
        _NewPlugInButton.Enabled = value;
    }
    private void ReadProductManagerValues()
    {
      _MenuVisibility = !ProductManager.HidesMenu;
    }
    private void ReadCurrentUserValues(string registryRoot)
    {
      ReadRegistryValues(Registry.CurrentUser.OpenSubKey(registryRoot));
    }
    private void ReadLocalMachineValues(string registryRoot)
    {
      ReadRegistryValues(Registry.LocalMachine.OpenSubKey(registryRoot));
    }
    /// <summary>
    /// A null key, meaning the subkey is missing, leaves both values as they are. Only an int
    /// HideMenu counts: 1 hides the menu and any other int shows it. The caption is taken only when
    /// the value is a string.
    /// </summary>
    private void ReadRegistryValues(RegistryKey key)
    {
      if(key == null)
        return;
      object oValue = key.GetValue(REG_HideMenuKey);
      if((oValue != null) && (oValue.GetType() == typeof(int)))
      {
        if((int)oValue == 1)
          _MenuVisibility = false;
        else
          _MenuVisibility = true;
      }
      oValue = key.GetValue(REG_MenuCaption);
      if((oValue != null) && (oValue.GetType() == typeof(string)))
        _MenuCaption = (string)oValue;
    }
    /// <summary>
    /// HideMenu is applied only when the value exists in storage, while the caption falls back to
    /// the value already read.
    /// </summary>
    private void ReadUserOverrides()
    {
      bool hideMenu = false;
      using (DecoupledStorage storage = new DecoupledStorage("Core", "Menu"))
      {
        if(storage.ValueExists("Values", REG_HideMenuKey))
        {
          hideMenu = storage.ReadBoolean("Values", REG_HideMenuKey, false);
          _MenuVisibility = !hideMenu;
        }
        _MenuCaption = storage.ReadString("Values", REG_MenuCaption, _MenuCaption);
      }
    }
    private void CreateNewPlugInMenu()
    {
      _NewPlugInButton = _ZenmeRixMenu.AddButton();
      _NewPlugInButton.Caption = CAPTION_NewPlugIn;
      _NewPlugInButton.Click += new MenuButtonClickEventHandler(ehNewPlugInButton_Click);
    }
    private void DestroyNewPlugInMenu()
    {
      if(_NewPlugInButton == null)
        return;
      _NewPlugInButton.Delete();
      _NewPlugInButton = null;
    }
    private void CreateCommunityPlugInsMenu()
    {
      _CommunityPlugInsButton = _ZenmeRixMenu.AddButton();
      _CommunityPlugInsButton.Caption = CAPTION_CommunityPlugIns;
      _CommunityPlugInsButton.Click += new MenuButtonClickEventHandler(ehCommunityPlugInsButton_Click);
    }
    /// <summary>
    /// Returns null for a null parent. The new popup is recorded so FinalizeService can delete it.
    /// </summary>
    internal IMenuContainer CreateMenuContainer(MenuBar parentBar, string caption)
    {
        if (parentBar == null)
            return null;
        IMenuPopup popup = parentBar.AddPopup();
        popup.Caption = caption;
        if (_HandledControls == null)
            _HandledControls = new List<IMenuControl>();
        _HandledControls.Add(popup);
        return popup;
    }
  }
}
