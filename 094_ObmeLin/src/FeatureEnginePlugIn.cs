/*
 * Registers itself as the feature engine and decides whether a feature, template or shortcut whose
 * keys clash with Visual Studio bindings may run. It decides from per-feature states in a static
 * settings table and from the engine options. When a feature has no Enabled or Disabled state yet,
 * it is recorded as Enabled, and if ShowWindow is set an action hint is shown; the hint's links
 * enable or disable the feature or open an options page. Only one hint is tracked at a time,
 * together with the editor window it belongs to. Window, text view, key and deactivation events
 * show, hide or drop that hint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics.Core;

using Microsoft.Win32;
using System.Security.Permissions;
using System.IO;

namespace ObmeLin {
  public class FeatureEnginePlugIn : StandardPlugIn, IFeatureService {
    const string STR_WhatHappenedCaption = "What happened?";

    /// <summary>
    /// Seconds a newly shown hint must stay up before a key press or a switch to another window may
    /// hide it (see CanHideWindow).
    /// </summary>
    const double        DBL_HandleKeysTime         = 1.0;
    /// <summary>
    /// Scope names stored in FeatureSettings.FeatureScope; the last one is also the fallback scope
    /// for features that give none.
    /// </summary>
    const string        STR_TemplatesName          = "Templates";
    const string        STR_ConflictShortcutsName  = "Conflict shortcuts";
    const string        STR_OtherFeaturesName      = "Other features";

    /// <summary>
    /// Loaded from Visual Studio on first use by VsBindings and then kept; later changes to Visual
    /// Studio bindings are not reread.
    /// </summary>
    VsBindingList       _VsBindings;
    /// <summary>
    /// Static and created only when ZenmeRix finishes loading, so service calls made before then find
    /// it null.
    /// </summary>
    static FeatureSettingsTable _FeatureSettings;
    /// <summary>
    /// Created lazily by EngineOptions and then reloaded in place by LoadOptions when the options
    /// pages change.
    /// </summary>
    FeatureEngineOptions _EngineOptions;

    #region Windows Region

    /// <summary>
    /// The plug-in registers as engine before hooking events; FinalizePlugIn undoes both in reverse
    /// order.
    /// </summary>
    public override void InitializePlugIn() {
      base.InitializePlugIn();
      SolriNex.Interfaces.RegisterFeatureEngine(this);
      HandleEvents();
    }

    public override void FinalizePlugIn() {
      UnHandleEvents();
      SolriNex.Interfaces.UnRegisterFeatureEngine();
      base.FinalizePlugIn();
    }
    #endregion

    /// <summary>
    /// Every handler added here needs a matching removal in UnHandleEvents, or it stays attached to
    /// EventNexus after FinalizePlugIn.
    /// </summary>
    private void HandleEvents() {
      EventNexus.WindowActivated           += EventNexus_WindowActivated;
      EventNexus.VisualStudioDeactivated   += EventNexus_VisualStudioDeactivated;
      EventNexus.KeyPressed                += EventNexus_KeyPressed;
      EventNexus.WindowClosing             += EventNexus_WindowClosing;
      EventNexus.TextViewDeactivated       += EventNexus_TextViewDeactivated;
      EventNexus.TextViewActivated         += EventNexus_TextViewActivated;
      EventNexus.ZenmeRixLoaded              += EventNexus_ZenmeRixLoaded;
    }

    private void UnHandleEvents() {
      EventNexus.WindowActivated           -= EventNexus_WindowActivated;
      EventNexus.VisualStudioDeactivated   -= EventNexus_VisualStudioDeactivated;
      EventNexus.KeyPressed                -= EventNexus_KeyPressed;
      EventNexus.WindowClosing             -= EventNexus_WindowClosing;
      EventNexus.TextViewDeactivated       -= EventNexus_TextViewDeactivated;
      EventNexus.TextViewActivated         -= EventNexus_TextViewActivated;
      EventNexus.ZenmeRixLoaded              -= EventNexus_ZenmeRixLoaded;
    }

    private void LoadSettings() {
      _FeatureSettings.Load(OptFeatureEngine.Storage);
    }

    private void SaveSettings() {
      _FeatureSettings.Save(OptFeatureEngine.Storage);
    }

    private void LoadOptions() {
      EngineOptions.Load(OptFeatureEngine.Storage);
    }

    /// <summary>
    /// An existing entry is forced back to Enabled and keeps its stored description, page and
    /// scope. A new entry is created as Enabled with the given scope. The whole table is then
    /// saved.
    /// </summary>
    private void AddNewFeature(string featureName, string description, string optionsPage, string scope) {
      FeatureSettings settings = null;
      if(_FeatureSettings.ContainsKey(featureName)) {
        settings = _FeatureSettings[featureName];
        settings.State = FeatureState.Enabled;
      } else {
        settings = new FeatureSettings(featureName, description, optionsPage, FeatureState.Enabled);
        settings.FeatureScope = scope;
        _FeatureSettings.Add(featureName, settings);
      }
      SaveSettings();
    }

    /// <summary>
    /// Returns true when the feature has no decided state. For Unknown it is first added as
    /// Enabled; any other undecided state returns true without being added. Returns false with
    /// enabled set when the state is Enabled or Disabled, and also for an empty name, leaving
    /// enabled false.
    /// </summary>
    private bool FeatureIsNone(string featureName, string description, string optionsPage, string scope, out bool enabled) {
      enabled = false;
      if(string.IsNullOrEmpty(featureName))
        return false;
      // A null page is turned into an empty one before it is compared with, and possibly written
      // into, the stored settings.
      if(string.IsNullOrEmpty(optionsPage))
        optionsPage = string.Empty;

      FeatureSettings settings = _FeatureSettings.ContainsKey(featureName) ? _FeatureSettings[featureName] : null;
      // The state is read before CorrectSettingsIfNeeded runs, so the metadata refresh cannot
      // affect the decision below.
      FeatureState state = settings != null ? settings.State : FeatureState.Unknown;
      // For a known feature, the caller's description, page and scope replace the stored ones
      // whenever they differ.
      CorrectSettingsIfNeeded(settings, description, optionsPage, scope);
      if(state == FeatureState.Enabled || state == FeatureState.Disabled) {
        enabled = state == FeatureState.Enabled;
        return false;
      }
      else if(state == FeatureState.Unknown) {
        // Example: the first call for a new name adds it as Enabled and returns true, so the
        // caller may show a hint. A second call finds Enabled and returns false with enabled true,
        // so the hint appears only on first encounter.
        AddNewFeature(featureName, description, optionsPage, scope);
        return true;
      }
      return true;
    }

    /// <summary>
    /// Writes only this one entry, and only when at least one of the three fields differs; a null
    /// entry is skipped.
    /// </summary>
    private void CorrectSettingsIfNeeded(FeatureSettings settings, string description, string optionsPage, string scope) {
      if(settings == null)
        return;
      bool save = false;
      if(settings.Description != description) {
        settings.Description = description;
        save = true;
      }
      if(settings.OptionsPage != optionsPage) {
        settings.OptionsPage = optionsPage;
        save = true;
      }
      if(settings.FeatureScope != scope) {
        settings.FeatureScope = scope;
        save = true;
      }
      if(save) {
        using(DecoupledStorage storage = OptFeatureEngine.Storage) {
          settings.Save(storage);
        }
      }
    }

    /// <summary>
    /// A null feature returns false with enabled false. The scope comes from IFeatureWithScope when
    /// it is non-empty, otherwise "Other features".
    /// </summary>
    private bool FeatureIsNone(IFeature feature, out bool enabled) {
      enabled = false;
      if(feature == null)
        return false;
      string featureScope = STR_OtherFeaturesName;
      IFeatureWithScope featureWithScope = feature as IFeatureWithScope;
      if(featureWithScope != null && !string.IsNullOrEmpty(featureWithScope.Scope))
        featureScope = featureWithScope.Scope;
      return FeatureIsNone(feature.Name, feature.Description, feature.OptionsPage, featureScope, out enabled);
    }
    #region Show / Hide actions window

    /// <summary>
    /// Only one hint is tracked. _ActiveWindowShowTime is the last time it was shown or requested
    /// again, and CanHideWindow measures the grace period from it.
    /// </summary>
    ActionWindowHint _ActiveWindow = null;
    DateTime _ActiveWindowShowTime;
      
    /// <summary>
    /// The hint is bound to whichever DTE window is active now. If a modal dialog is open it is
    /// only remembered, and ChangeVisibleState shows it later when that window is activated again.
    /// </summary>
    private void ShowWindow(ActionWindowHint hint) {
      // before show new hint hide old
      HideActiveWindow();
      _ActiveWindow = hint;
      _ActiveWindow.CloseButtonVisible = true;
      _ActiveWindow.ActionExecute += ActiveWindow_ActionExecute;
      _ActiveWindow.Disposed += ActiveWindow_Disposed;
      _ActiveWindow.HandleKeys = false;
      _ActiveWindow.NavigationEnabled = false;
      _ActiveDteWindow = SolriNex.Windows.Active;
      if(!IsModalDialogActive)
        ShowActiveWindow();
    }

    private void ShowActiveWindow() {
      ShowActiveWindow(SolriNex.Windows.Active);
    }

    /// <summary>
    /// Shows the hint only when the given window is the one it was created for, and restarts the
    /// grace period.
    /// </summary>
    private void ShowActiveWindow(EnvDTE.Window focused) {
      if(_ActiveWindow != null && _ActiveDteWindow == focused) {
        SolriNex.Hints.ShowFeatureActionsHint(_ActiveWindow);
        _ActiveWindowShowTime = DateTime.Now;
      }
    }

    /// <summary>
    /// Example: a hint shown at 12.0 s and a key pressed at 12.6 s gives a span of 0.6 s, which is
    /// not above 1.0, so the hint stays.
    /// </summary>
    private bool CanHideWindow() {
      if(_ActiveWindow == null || !_ActiveWindow.Visible)
        return false;
      TimeSpan span = TimeSpan.FromTicks(DateTime.Now.Ticks - _ActiveWindowShowTime.Ticks);
      return span > TimeSpan.FromSeconds(DBL_HandleKeysTime);
    }

    private void HideActiveWindow() {
      HideActiveWindow(true);
    }

    /// <summary>
    /// With clear false the hint is hidden but _ActiveWindow and _ActiveDteWindow are kept, so
    /// ShowActiveWindow can bring it back. With clear true both are dropped, and the hint can only
    /// be replaced.
    /// </summary>
    private void HideActiveWindow(bool clear) {
      if(_ActiveWindow == null)
        return;
      if(SolriNex.Hints != null)
        SolriNex.Hints.HideFeatureActionsHint(null);
      if(!clear)
        return;
      _ActiveWindow = null;
      _ActiveDteWindow = null;
    }

    EnvDTE.Window _ActiveDteWindow = null;
    /// <summary>
    /// Returning to the hint's own window shows it again. Any other window, or null from a text
    /// view deactivation, hides it but keeps it, and only after the grace period or while a modal
    /// dialog is open.
    /// </summary>
    private void ChangeVisibleState(EnvDTE.Window activeWindow) {
      if(_ActiveDteWindow == activeWindow)
        ShowActiveWindow(activeWindow);
      else if(CanHideWindow() || IsModalDialogActive)
        HideActiveWindow(false);
    }

    /// <summary>
    /// Returns false only when the current hint was built for an equal request, that is the same
    /// action name and shortcut. In that case the existing hint is reshown if hidden and its grace
    /// period restarted, instead of building a new hint.
    /// </summary>
    private bool NeedToShowShortcutWindowHint(ConflictShortcutRequest request) {
      if(request == null)
        return true;
      if(_ActiveWindow == null)
        return true;
      ConflictShortcutRequest otherRequest = _ActiveWindow.Tag as ConflictShortcutRequest;
      if(otherRequest == null)
        return true;
      if(!otherRequest.Equals(request))
        return true;
      if(!_ActiveWindow.Visible)
        SolriNex.Hints.ShowFeatureActionsHint(_ActiveWindow);
      _ActiveWindowShowTime = DateTime.Now;
      return false;
    }

    /// <summary>
    /// The Visual Studio Directly links and the Visual Studio side are built in order. The Visual
    /// Studio-side "always" link disables the action and the DX-side one enables it, both by action
    /// name. Each conflicting command gets a link to the Visual Studio keyboard options page. The
    /// Tag holds the request so NeedToShowShortcutWindowHint can detect repeats.
    /// </summary>
    private void ShowShortcutWindowHint(ShortcutBase shortcut, string actionName, string description, string optionPage, VsBindingList conflicts) {
      ConflictShortcutRequest request = new ConflictShortcutRequest(shortcut, actionName);
      if(!NeedToShowShortcutWindowHint(request))
        return;
      ShortcutActionControls controls = new ShortcutActionControls();
      controls.AddDXShortcut(ConflictShortcutMode, actionName, shortcut, description);
      controls.LastOptionsLink.TargetObject = optionPage;
      controls.LastOptionsLink.Execute += DXOptions_Execute;
      controls.LastAlwayDoThisLink.TargetObject = actionName;
      controls.LastAlwayDoThisLink.Execute += Enable_Execute;

      controls.AddVSHeader(ConflictShortcutMode, conflicts.Count);
      foreach(VsBinding vsBinding in conflicts) {
        controls.AddVSShortcut(vsBinding.CommandName, shortcut);
        controls.LastOptionsLink.Execute += VSOptions_Execute;
      }
      controls.AddVSAlwaysDoThisLink(ConflictShortcutMode, shortcut, conflicts.Count);
      controls.LastAlwayDoThisLink.TargetObject = actionName;
      controls.LastAlwayDoThisLink.Execute += Disable_Execute;
      // create
      ActionWindowHint hint = new ActionWindowHint(STR_WhatHappenedCaption, controls);
      hint.Tag = request;
      // show
      ShowWindow(hint);
    }

    /// <summary>
    /// This hint has no Tag, so each call builds a new hint that replaces the current one. Its
    /// enable and disable links target the template name, and the last constructor argument
    /// reflects whether AllowExecuting is set.
    /// </summary>
    private void ShowTemplateWindowHint(string templateName, string expansionText, string comments, string optionPage) {
      TemplateActionControls controls = new TemplateActionControls(templateName, comments, expansionText, "Templates Options", EngineOptions.FeaturesMode == FeaturesMode.AllowExecuting);
      controls.OptionPageLink.TargetObject = optionPage;
      controls.OptionPageLink.Execute += DXOptions_Execute;
      controls.AlwaysDoThisLink.TargetObject = templateName;
      controls.AlwaysDoThisLink.Execute += Enable_Execute;
      controls.NeverDoThisLink.TargetObject = templateName;
      controls.NeverDoThisLink.Execute += Disable_Execute;
      ActionWindowHint hint = new ActionWindowHint(STR_WhatHappenedCaption, controls);
      // show
      ShowWindow(hint);
    }

    /// <summary>
    /// A hint already open for a feature with the same Name only has its grace period restarted,
    /// without being reshown. Each link is wired only when StdActionControls created it.
    /// </summary>
    private void ShowStdFeatureWindow(IFeature feature, bool executed) {
      if(feature == null)
        return;
      if(_ActiveWindow != null) {
        IFeature previousFeature = _ActiveWindow.Tag as IFeature;
        if(previousFeature != null && (previousFeature.Name == feature.Name)) {
          _ActiveWindowShowTime = DateTime.Now;
          return;
        }
      }
      StdActionControls controls = new StdActionControls(feature, executed);
      if(controls.OptionsPageLink != null)
        controls.OptionsPageLink.Execute += DXOptions_Execute;
      if(controls.DisableLink != null)
        controls.DisableLink.Execute += Disable_Execute;
      if(controls.EnableLink != null)
        controls.EnableLink.Execute += Enable_Execute;
      ActionWindowHint hint = new ActionWindowHint(STR_WhatHappenedCaption, controls);
      hint.Tag = feature;
      // show
      ShowWindow(hint);
    }

    #endregion Show / Hide actions window

    #region Any Query Functions

    /// <summary>
    /// Always returns executed unchanged. The query count grows only when statistics are on, the
    /// entry exists and executed is true; that single entry is then saved.
    /// </summary>
    private bool IncreaseQueryIfNeeded(string featureName, bool executed) {
      if(!EngineOptions.EnableStatistics)
        return executed;
      FeatureSettings settings = _FeatureSettings[featureName];
      if(settings == null || !executed)
        return executed;
      settings.IncrementQuery();
      using(DecoupledStorage storage = OptFeatureEngine.Storage) {
        settings.Save(storage);
      }
      return executed;
    }



    private ConflictShortcutsMode ConflictShortcutMode {
      get { return EngineOptions.ConflictShortcutMode; }
    }

    /// <summary>
    /// Options are read from storage on first access; LoadOptions later refreshes this same
    /// instance.
    /// </summary>
    private FeatureEngineOptions EngineOptions {
      get {
        if(_EngineOptions == null)
          _EngineOptions = FeatureEngineOptions.Load();
        return _EngineOptions;
      }
    }

    ContextProviderBase _ModalDialog;
    /// <summary>
    /// The provider found by display name is cached. While none is found, every access scans all
    /// providers again.
    /// </summary>
    private ContextProviderBase ModalDialog {
      get {
        if(_ModalDialog != null)
          return _ModalDialog;
        foreach(ContextProviderBase provider in SolriNex.Context.Providers)
          if(provider.DisplayName == "Focus\\Modal Dialog") {
            _ModalDialog = provider;
            break;
          }
        return _ModalDialog;
      }
    }
    /// <summary>
    /// False when no modal-dialog provider exists; otherwise the provider is asked with an empty
    /// parameter.
    /// </summary>
    private bool IsModalDialogActive {
      get {
        if(ModalDialog == null)
          return false;
        return ModalDialog.IsContextSatisfied("");
      }
    }

    private VsBindingList VsBindings {
      get {
        if(_VsBindings == null)
          _VsBindings = VsBindingList.LoadFromVisualStudio();
        return _VsBindings;
      }
    }
    #endregion Any Query Functions

    #region IFeatureService Members
    /// <summary>
    /// Enable and Disable both save the whole table after changing the state of one name.
    /// </summary>
    public void Enable(string featureName) {
      _FeatureSettings.ChangeState(featureName, FeatureState.Enabled);
      SaveSettings();
    }

    public void Disable(string featureName) {
      _FeatureSettings.ChangeState(featureName, FeatureState.Disabled);
      SaveSettings();
    }

    public FeatureState GetFeatureState(string featureName) {
      return _FeatureSettings.GetFeatureState(featureName);
    }

    /// <summary>
    /// A null feature reports Unknown; otherwise the lookup is by its Name.
    /// </summary>
    public FeatureState GetFeatureState(IFeature feature) {
      if(feature == null)
        return FeatureState.Unknown;
      return GetFeatureState(feature.Name);
    }

    /// <summary>
    /// Reports false when Visual Studio bindings could not be loaded.
    /// </summary>
    public bool VSBindingHasMachesFirstKey(ShortcutBase firstKey) {
      if(VsBindings == null)
        return false;
      return VsBindings.HasFirstKey(firstKey);
    }

    /// <summary>
    /// Returns true without checks when there is no first key, no action name or no bindings.
    /// Without a clash the action is treated as a standard feature. With a clash, a stored Enabled
    /// or Disabled state decides. Otherwise the answer is whether the mode is DXShortcuts, after an
    /// optional hint.
    /// </summary>
    public bool CanExecuteShortcut(ShortcutBase firstKey, ShortcutBase secondKey, string actionName, string description, string optionPage) {
      if(firstKey == null || string.IsNullOrEmpty(actionName) || VsBindings == null)
        return true;
      bool executed = EngineOptions.ConflictShortcutMode == ConflictShortcutsMode.DXShortcuts;
      string shortcutName = SolriNex.Key.GetName(firstKey.KeyState,
                                                    firstKey.KeyCode,
                                                    firstKey.Ctrl,
                                                    firstKey.Shift,
                                                    firstKey.Alt);
      // Example: page P, action A and key name K give "P,A;K". This composed string becomes the
      // feature's options page and the target of its options link.
      optionPage = string.Format("{0},{1};{2}", optionPage, actionName, shortcutName);
      VsBindingList conflicts = VsBindings.GetConflicts(firstKey, secondKey);
      if(conflicts == null || conflicts.Count == 0)
        return CanExecuteFeature(new StandardFeature(actionName, description, optionPage));
      bool enabled;
      if(!FeatureIsNone(actionName, description, optionPage, STR_ConflictShortcutsName, out enabled))
        return IncreaseQueryIfNeeded(actionName, enabled);
      // show window
      if(EngineOptions.ShowWindow) {
        ShowShortcutWindowHint(firstKey, actionName, description, optionPage, conflicts);
      }
      return IncreaseQueryIfNeeded(actionName, executed);
    }

    /// <summary>
    /// Missing name or expansion text refuses the template. After that, the first encounter follows
    /// FeaturesMode and later calls follow the stored state.
    /// </summary>
    public bool CanExecuteTemplate(string templateName, string expansionText, string comments, string optionPage) {
      if(string.IsNullOrEmpty(templateName) || string.IsNullOrEmpty(expansionText))
        return false;
      bool executed = EngineOptions.FeaturesMode == FeaturesMode.AllowExecuting;
      bool enabled;
      if(!FeatureIsNone(templateName, comments, optionPage, STR_TemplatesName, out enabled))
        return IncreaseQueryIfNeeded(templateName, enabled);
      // show window
      if(EngineOptions.ShowWindow)
        ShowTemplateWindowHint(templateName, expansionText, comments, optionPage);
      return IncreaseQueryIfNeeded(templateName, executed);
    }

    /// <summary>
    /// Example: with AllowExecuting, the first call for a new feature adds it as Enabled, may show
    /// a hint and returns true. Later calls return the stored state until it is disabled.
    /// </summary>
    public bool CanExecuteFeature(IFeature feature) {
      if(feature == null)
        return false;
      bool executed = EngineOptions.FeaturesMode == FeaturesMode.AllowExecuting;
      // check exists in settings and get "Enabled" state
      bool enabled;
      if(!FeatureIsNone(feature, out enabled))
        return IncreaseQueryIfNeeded(feature.Name, enabled);
      // show window
      if(EngineOptions.ShowWindow)
        ShowStdFeatureWindow(feature, executed);
      return IncreaseQueryIfNeeded(feature.Name, executed);
    }

    /// <summary>
    /// Providers are counted under their display name. An unknown one is added as Enabled and
    /// hidden from the feature options, with its type name as scope. It is always counted as
    /// executed, and is saved only through IncreaseQueryIfNeeded when statistics are on.
    /// </summary>
    public void IncreaseQuery(ProviderBase provider) {
      if(provider == null)
        return;
      string name = provider.DisplayName;
      if(!_FeatureSettings.ContainsKey(name)) {
        FeatureSettings featureSettings = new FeatureSettings(name, provider.Description, string.Empty, FeatureState.Enabled);
        featureSettings.ShowInFeatureOptions = false;
        featureSettings.FeatureScope = provider.GetType().Name;
        _FeatureSettings.Add(name, featureSettings);
      }
      IncreaseQueryIfNeeded(name, true);
    }
    #endregion

    #region Add Feature Methods

    /// <summary>
    /// These three force-enable a name under a fixed scope, with empty description and page, and
    /// save the table.
    /// </summary>
    public void AddFeature(string name) {
      AddNewFeature(name, string.Empty, string.Empty, STR_OtherFeaturesName);
    }

    public void AddShortcut(string name) {
      AddNewFeature(name, string.Empty, string.Empty, STR_ConflictShortcutsName);
    }

    public void AddTemplate(string name) {
      AddNewFeature(name, string.Empty, string.Empty, STR_TemplatesName);
    }

    #endregion

    #region Static properties

    /// <summary>
    /// Null until ZenmeRixLoaded has run.
    /// </summary>
    public static FeatureSettingsTable FeatureSettings {
      get { return _FeatureSettings; }
    }
    #endregion

    #region Events

    /// <summary>
    /// The hint is hidden and dropped before the link is checked, so even a link without a name
    /// closes it. The feature name comes from the link's TargetObject.
    /// </summary>
    void Enable_Execute(object sender, EventArgs e) {
      HideActiveWindow(true);
      ActionLink link = sender as ActionLink;
      if(link == null)
        return;
      string name = link.TargetObject as string;
      if(string.IsNullOrEmpty(name))
        return;
      Enable(name);
    }

    void Disable_Execute(object sender, EventArgs e) {
      HideActiveWindow(true);
      ActionLink link = sender as ActionLink;
      if(link == null)
        return;
      string name = link.TargetObject as string;
      if(string.IsNullOrEmpty(name))
        return;
      Disable(name);
    }

    /// <summary>
    /// Finds the Visual Studio keyboard options page registered under HKLM below the DTE registry
    /// root. Read permission is demanded first, and the call throws if it is refused. The first and
    /// last characters of the stored "Page" value are removed before it is passed to Tools.Options;
    /// a missing value passes an empty page.
    /// </summary>
    void VSOptions_Execute(object sender, EventArgs e) {
      HideActiveWindow(true);
      EnvDTE.DTE dte = DevExpress.SolriNex.Core.SolriNex.ApplicationObject;
      string keyPath = Path.Combine(dte.RegistryRoot, Path.Combine("ToolsOptionsPages", Path.Combine("Environment", "Keyboard")));
      string fullKeyPath = Path.Combine(Registry.LocalMachine.Name, keyPath);
      new RegistryPermission(RegistryPermissionAccess.Read, fullKeyPath).Demand();
      string page = string.Empty;
      using(RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, false)) {
        if(key != null)
          page = key.GetValue("Page") as string;
      }
      if(!string.IsNullOrEmpty(page))
        page = page.Substring(1, page.Length - 2);
      dte.ExecuteCommand("Tools.Options", page);
    }

    /// <summary>
    /// Opens the options page named by the link's TargetObject, which may be the composed
    /// "page,action;key" string from CanExecuteShortcut.
    /// </summary>
    void DXOptions_Execute(object sender, EventArgs e) {
      HideActiveWindow(true);
      ActionLink link = sender as ActionLink;
      if(link == null)
        return;
      string page = link.TargetObject as string;
      if(string.IsNullOrEmpty(page))
        return;
      SolriNex.Options.Show(page);
    }

    /// <summary>
    /// A change on either the engine page or the statistics page reloads both the options and the
    /// feature table.
    /// </summary>
    private void FeatureEnginePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
      if(ea.OptionsPages.Contains(typeof(OptFeatureEngine)) || ea.OptionsPages.Contains(typeof(OptFeaturesStatistic))) {
        LoadOptions();
        LoadSettings();
      }
    }

    /// <summary>
    /// Any executed link, and disposal of the hint, drops it entirely.
    /// </summary>
    void ActiveWindow_ActionExecute(ActionLink action) {
      HideActiveWindow();
    }

    void ActiveWindow_Disposed(object sender, EventArgs e) {
      HideActiveWindow();
    }

    void EventNexus_WindowActivated(EnvDTE.Window gotFocusWindow, EnvDTE.Window lostFocusWindow) {
      ChangeVisibleState(gotFocusWindow);
    }

    void EventNexus_TextViewActivated(TextViewEventArgs ea) {
      ChangeVisibleState(SolriNex.Windows.Active);
    }

    void EventNexus_TextViewDeactivated(TextViewEventArgs ea) {
      ChangeVisibleState(null);
    }

      /// <summary>
      /// Hidden but kept, so activating its window again can reshow it.
      /// </summary>
      void EventNexus_VisualStudioDeactivated() {
      HideActiveWindow(false);
    }

    /// <summary>
    /// After the grace period a key press hides the hint. It is kept, rather than dropped, while a
    /// modal dialog is open, so it can come back.
    /// </summary>
    void EventNexus_KeyPressed(KeyPressedEventArgs ea) {
      if(CanHideWindow())
        HideActiveWindow(!IsModalDialogActive);
    }

    /// <summary>
    /// Closing the hint's own window drops the hint. Errors here are logged and not rethrown.
    /// </summary>
    void EventNexus_WindowClosing(EnvDTE.Window window) {
      try {
        if(window == null)
          return;
        if(_ActiveDteWindow == window)
          HideActiveWindow();
      } catch(Exception e) {
        Log.SendException(e);
      }
    }
    #endregion

    #region Get Position

    internal Point GetStartPoint() {
      return Point.Empty;
    }


    #endregion  

    /// <summary>
    /// The first-run window is handled first. The table is then replaced by a new one loaded from
    /// storage, so a later repeat of this event would discard in-memory changes made since the last
    /// save.
    /// </summary>
    private void EventNexus_ZenmeRixLoaded(ZenmeRixLoadedEventArgs ea) {
      if(FirstRunWindow.NeedToShow()) {
        // first-run window
        FirstRunWindow.ShowWindow();
      }
      // Created here and not in InitializePlugIn, so settings are read only after ZenmeRix has
      // loaded.
      _FeatureSettings = new FeatureSettingsTable();
      LoadSettings();
    }

    #region Component Designer generated code

    private System.ComponentModel.IContainer components;

    /// <summary>
    /// InitializeComponent attaches the OptionsChanged handler that reloads options and settings.
    /// </summary>
    public FeatureEnginePlugIn() {
      InitializeComponent();
    }

    /// <summary>
    /// Only the designer container is disposed here; event handlers are removed in FinalizePlugIn.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if(disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ((ISupportInitialize)(this)).BeginInit();
      this.OptionsChanged += new OptionsChangedEventHandler(FeatureEnginePlugIn_OptionsChanged);
      ((ISupportInitialize)(this)).EndInit();

    }

    #endregion

  }
}
