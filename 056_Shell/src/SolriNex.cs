/*
 * Serves as the COM add-in that Visual Studio connects to: it loads the ZenmeRix core and its
 * plug-ins and routes command status and execution to the core's command table. Loading runs in
 * OnConnection when the add-in is connected after startup, or otherwise in OnStartupComplete.
 * LoadZenmeRix starts services and managers in a fixed order and reports each step through a
 * Feedback. OnDisconnection runs UnloadZenmeRix on host shutdown or user close, stopping those
 * parts in roughly the reverse order. Instance flags carry state between these callbacks: whether
 * loading was denied, whether the core and plug-ins are loaded, and guards against reentrant
 * connect and disconnect calls.
 */
using System;
using System.Runtime.InteropServices;
using Extensibility;
using EnvDTE;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Shell;

using DevExpress.ZenmeRix.Diagnostics.Loader;
using DevExpress.ZenmeRix.Loader;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Win32;

using LogObject = DevExpress.SolriNex.Diagnostics.LogObject;

/// <summary>
/// COM-visible add-in entry point that connects Visual Studio to the ZenmeRix and its plug-ins and
/// routes the editor's commands to it.
/// </summary>
[ProgId("SolriNex"), Guid("7EB58660-96F1-49CF-B8AF-F47152B8CE29")]
public class SolriNex : IDTExtensibility2, IDTCommandTarget
{
  // *****************
  // Private constants
  // *****************
  private const string STR_ProgID = "SolriNex";
  /// <summary>
  /// StripPrefix removes this prefix from incoming command names before they reach the core's
  /// command table.
  /// </summary>
  private const string STR_CommandPrefix = "SolriNex.";
  /// <summary>
  /// QueryStatus answers for this command itself: it is enabled until loading completes and
  /// invisible after that.
  /// </summary>
  private const string STR_LoadCommand = "SolriNex.Load";
  /// <summary>
  /// CanLoadZenmeRix refuses to load if any of these switches appears anywhere in the lowercased
  /// command line; for example, "devenv App.sln /Build Debug" contains "/build".
  /// </summary>
  private static string[] BuildCommandLineArgs = 
                            new string[]
                            {
                              "/build",
                              "/rebuild",
                              "/clean",
                              "/deploy"
                            };

  // ***************
  // Private members
  // ***************
  private DTE _ApplicationObject;
  /// <summary>
  /// Held between callbacks; UnloadZenmeRix sets it to null along with the application object.
  /// </summary>
  private AddIn _AddInInstance;
  private ServiceManager _Services;
  private MonitorManager _Monitors;
  /// <summary>
  /// Set by SetLoaded at the end of a successful load and cleared on unload; QueryStatus reads it
  /// to decide how the load command is shown.
  /// </summary>
  private bool _Loaded;
  /// <summary>
  /// Set to true just before the first plug-in startup and never reset here. A later load therefore
  /// skips plug-in startup, and UnloadPlugIns only acts once plug-ins have been started.
  /// </summary>
  private bool _AlreadyLoadedPlugIns;
  /// <summary>
  /// Reentrancy guard: if OnConnection is called while it is already running, it logs a warning and
  /// returns.
  /// </summary>
  private bool _OnConnectionExecuting;
  private bool _OnDisconnectionExecuting;
  /// <summary>
  /// Set when settings ask for a manual load. While it is set, LoadZenmeRix and OnDisconnection
  /// return immediately; both load paths clear it before loading.
  /// </summary>
  private bool _LoadDenied;

  // ************
  // Constructors
  // ************
  public SolriNex()
  {
    // The add-in's own assembly is the Shell that holds the core's tool window shim.
    AssemblyManager.RegisterAssembly(typeof(SolriNex).Assembly);
  }

  // ******************
  // Private methods
  // ******************
  private string GetCommandLineArgs(DTE applicationObject)
  {
    // Null and empty both become an empty string, and the text is lowercased so the checks in
    // CanLoadZenmeRix ignore case.
    if (applicationObject == null)
      return string.Empty;
    string result = applicationObject.CommandLineArguments;
    if (result == null || result.Length == 0)
      return string.Empty;
    return result.ToLower();
  }

  private bool CanLoadZenmeRix(DTE applicationObject, ext_ConnectMode connectMode)
  {
    // A command-line connection never loads. Otherwise an empty command line allows loading, a
    // startup connection with "-embedding" does not, and any build switch blocks loading in every
    // mode.
    if (connectMode == ext_ConnectMode.ext_cm_CommandLine)
      return false;
    string commandLineArgs = GetCommandLineArgs(applicationObject);
    if (commandLineArgs == null || commandLineArgs.Length == 0)
      return true;
    if (connectMode == ext_ConnectMode.ext_cm_Startup)
    {
      if (commandLineArgs.IndexOf("-embedding") >= 0)
        return false;
    }
    for (int i = 0; i < BuildCommandLineArgs.Length; i++)
    {
      if (commandLineArgs.IndexOf(BuildCommandLineArgs[i]) >= 0)
        return false;
    }
    return true;
  }

  /// <summary>
  /// Removes the "SolriNex." prefix, for example "SolriNex.Foo" becomes "Foo", before the name is
  /// passed to the core's command table. Names without the prefix pass through unchanged.
  /// </summary>
  private string StripPrefix(string command)
  {
    if (command.StartsWith(STR_CommandPrefix))
      return command.Remove(0, STR_CommandPrefix.Length);
    return command;
  }

  private SolriNexStateCause GetStateCause(IDEState state)
  {
    // Only a startup load counts as an internal cause; loads in any other state are reported to
    // the core as external.
    if (state == IDEState.Startup)
      return SolriNexStateCause.Internal;
    return SolriNexStateCause.External;
  }

  private SolriNexStateCause GetStateCause(ext_DisconnectMode disconnectMode)
  {
    // Host shutdown is the internal cause on unload; user close and every other mode are reported
    // as external.
    if (disconnectMode == ext_DisconnectMode.ext_dm_HostShutdown)
      return SolriNexStateCause.Internal;
    return SolriNexStateCause.External;
  }

  private void AddState(SolriNexState state, SolriNexStateCause cause)
  {
    DevExpress.SolriNex.Core.SolriNex.AddState(state, cause);
  }

  private void UpdateState(SolriNexState stateToAdd, SolriNexState stateToRemove, SolriNexStateCause cause)
  {
    DevExpress.SolriNex.Core.SolriNex.UpdateState(stateToAdd, stateToRemove, cause);
  }

  private void SetLoaded(bool value)
  {
    _Loaded = value;
  }

  private string GetConnectModeText(IDEState state)
  {
    switch (state)
    {
      case IDEState.AfterStartup:
        return "after startup";
      case IDEState.Startup:
        return "at startup";
    }
    // Used only for log text, so unexpected values produce a placeholder instead of an exception.
    return "Unknown value";
  }

  private string GetDisconnectModeText(ext_DisconnectMode disconnectMode)
  {
    switch (disconnectMode)
    {
      case ext_DisconnectMode.ext_dm_HostShutdown:
        return "Host Shutdown";
      case ext_DisconnectMode.ext_dm_SolutionClosed:
        return "Solution Closed";
      case ext_DisconnectMode.ext_dm_UISetupComplete:
        return "UI Setup Complete";
      case ext_DisconnectMode.ext_dm_UserClosed:
        return "User Closed";
    }
    return "Unknown value";
  }

  private ZenmeRixConnectMode ConvertConnectMode(ext_ConnectMode connectMode)
  {
    switch (connectMode)
    {
      case ext_ConnectMode.ext_cm_AfterStartup:
        return ZenmeRixConnectMode.AfterStartup;
      case ext_ConnectMode.ext_cm_CommandLine:
        return ZenmeRixConnectMode.CommandLine;
      case ext_ConnectMode.ext_cm_External:
        return ZenmeRixConnectMode.External;
      case ext_ConnectMode.ext_cm_Solution:
        return ZenmeRixConnectMode.Solution;
      case ext_ConnectMode.ext_cm_Startup:
        return ZenmeRixConnectMode.Startup;
      case ext_ConnectMode.ext_cm_UISetup:
        return ZenmeRixConnectMode.UISetup;
      default:
        // Each add-in connect mode maps to the matching core mode, and any value not listed
        // becomes Unknown.
        return ZenmeRixConnectMode.Unknown;
    }
  }

  private ZenmeRixDisconnectMode ConvertDisconnectMode(ext_DisconnectMode disconnectMode)
  {
    switch (disconnectMode)
    {
      case ext_DisconnectMode.ext_dm_HostShutdown:
        return ZenmeRixDisconnectMode.HostShutdown;
      case ext_DisconnectMode.ext_dm_SolutionClosed:
        return ZenmeRixDisconnectMode.SolutionClosed;
      case ext_DisconnectMode.ext_dm_UISetupComplete:
        return ZenmeRixDisconnectMode.UISetupComplete;
      case ext_DisconnectMode.ext_dm_UserClosed:
        return ZenmeRixDisconnectMode.UserClosed;
    }
    return ZenmeRixDisconnectMode.Unknown;
  }

  private void SaveLog(string baseFileName)
  {
    ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
    // The log file is prepared before its path is fetched and the master log is written there as
    // XML; the load and unload paths call this from their finally blocks, so a log is saved even
    // when a step fails.
    paths.PrepareLogFile(baseFileName);
    string filePath = paths.GetLogFilePath(baseFileName);
    DevExpress.SolriNex.Diagnostics.MasterLog.SaveToXmlFile(filePath);
  }

  private void InitializeCore(IFeedback feedback, IDEState lIDEState)
  {
    // This message appears in the status bar only if the feedback is in the AfterStartup state and
    // enabled.
    feedback.Message = "Initializing...";
    DevExpress.SolriNex.Core.SolriNex.InitializeZenmeRix(_ApplicationObject, _AddInInstance, lIDEState);
  }

  private void StartEventNexus(IFeedback feedback)
  {
    feedback.Message = "Starting event nexus...";
    EventNexus.Start(_ApplicationObject);
  }

  private void StartInternalServices()
  {
    DevExpress.SolriNex.Interop.Services.Start(_ApplicationObject);
  }

  private void StartVSCoreManager(IFeedback feedback)
  {
    feedback.Message = "Starting VS core manager...";
    DevExpress.SolriNex.VSCore.Manager.Initialize(_AddInInstance, _ApplicationObject);
  }

  private void SetupMonitorManager(IFeedback feedback)
  {
    feedback.Message = "Setting up monitor manager...";
    _Monitors = new MonitorManager();
    DevExpress.SolriNex.Core.SolriNex.SetupMonitorManager(_Monitors);
  }

  private void SetupServiceManager(IFeedback feedback)
  {
    feedback.Message = "Setting up service manager...";
    _Services = new ServiceManager();
    DevExpress.SolriNex.Core.SolriNex.SetupServiceManager(_Services);
  }

  private void FinalizeCore(ext_DisconnectMode disconnectMode, IFeedback feedback)
  {
    feedback.Message = "Finalizing...";
    DevExpress.SolriNex.Core.SolriNex.FinalizeZenmeRix(disconnectMode);
  }

  private void StopEventNexus(IFeedback feedback)
  {
    feedback.Message = "Stopping event nexus...";
    if (EventNexus.IsStarted)
      EventNexus.Stop();
  }

  private void StopInternalServices(IFeedback feedback)
  {
    feedback.Message = "Stopping internal services...";
    DevExpress.SolriNex.Interop.Services.Stop();
  }

  private void StopVSCoreManager(IFeedback feedback)
  {
    feedback.Message = "Stopping VS core manager...";
    DevExpress.SolriNex.VSCore.Manager.ShutDown();
  }

  private void LoadMessageLogSettings()
  {
    MessageLogOptions.SetAll();
  }

  private void LoadZenmeRix(IDEState lIDEState)
  {
    // Set by OnStartupComplete when a manual load is configured; in that case nothing here runs,
    // not even the timing or log entries.
    if (_LoadDenied)
      return;
    HighResolutionTimer loadTimer = new HighResolutionTimer(true);
    ExceptionDialog.DTE = _ApplicationObject;
    string logMsg = string.Format("Loading ZenmeRix: {0}", GetConnectModeText(lIDEState));
    Log.Enter(logMsg);
    try
    {
      // These two managers start before anything else; OnDisconnection stops them only after
      // UnloadZenmeRix has finished.
      DevExpress.SolriNex.Common.VisualStudioManager.Start(_ApplicationObject);
      DevExpress.ZenmeRix.Threading.SynchronizationManager.Start(_ApplicationObject);
      Connect.OnLoading();
      // The inner finally always moves the load state to Initialized and calls Connect.OnLoaded,
      // even when a step below throws.
      DevExpress.SolriNex.Core.SolriNex.ChangeLoadState(ZenmeRixLoadState.Initializing);
      try
      {
        StartInternalServices();
        // The feedback is created after StartInternalServices, because its status-bar writes go
        // through the same Services class that call starts.
        IFeedback loadFeedback = new Feedback(lIDEState);
        loadFeedback.Title = "Loading ZenmeRix";
        try
        {
          // Each UpdateState call replaces the previous state: Uninitialized becomes Loading here,
          // and Loading becomes Ready once every step has succeeded.
          UpdateState(SolriNexState.Loading, SolriNexState.Uninitialized, GetStateCause(lIDEState));
          SetSettigsPaths();
          LoadMessageLogSettings();
          StartEventNexus(loadFeedback);
          StartVSCoreManager(loadFeedback);
          SetupMonitorManager(loadFeedback);
          SetupServiceManager(loadFeedback);
          InitializeCore(loadFeedback, lIDEState);
          // The loader engine must be registered before LoadPlugIns, which starts plug-ins through
          // the core's LoaderEngine; the engine receives the same feedback so it can report
          // progress.
          DevExpress.SolriNex.Core.SolriNex.RegisterLoaderEngine(new DevExpress.ZenmeRix.Loader.LoaderEngine(loadFeedback));
          LoadPlugIns(loadFeedback);
          LoadCommands(loadFeedback);
          // _Loaded and the loaded event are set only after commands are registered, so if any
          // earlier step throws, QueryStatus keeps offering the load command.
          SetLoaded(true);
          EventNexus.OnZenmeRixLoaded(new ZenmeRixLoadedEventArgs());
          UpdateState(SolriNexState.Ready, SolriNexState.Loading, GetStateCause(lIDEState));
        }
        finally
        {
          // Clearing in finally removes the title and any progress bar from the status bar even
          // when loading fails.
          loadFeedback.Clear();
        }
      }
      finally
      {
        DevExpress.SolriNex.Core.SolriNex.ChangeLoadState(ZenmeRixLoadState.Initialized);
        Connect.OnLoaded();
      }
    }
    catch (Exception ex)
    {
      Log.SendException("Exception occurred while loading ZenmeRix", ex);
      ExceptionDialog.Show("Unexpected error while loading ZenmeRix", ex);
      // After the exception is logged and shown, it is rethrown so the failure reaches Visual
      // Studio; the outer finally still stops the timer and saves the "Load" log.
      throw;
    }
    finally
    {
      loadTimer.Stop();
      Log.Exit("{0} - {1}", logMsg, loadTimer);
      SaveLog("Load");
    }
  }

  private void SetSettigsPaths()
  {
    // An empty override path leaves the configured paths as they are; otherwise the override is
    // applied through UpdateUserPath.
    string userPath = ZenmeRixPaths.GetInstance().UserOverridePath;

    if (String.IsNullOrEmpty(userPath))
    {
      return;
    }

    ZenmeRixPaths.GetInstance().UpdateUserPath(userPath);
  }

  private void UnloadZenmeRix(ext_DisconnectMode disconnectMode)
  {
    Log.Enter("Unloading ZenmeRix: {0}", GetDisconnectModeText(disconnectMode));
    try
    {
      Connect.OnUnloading();
      DevExpress.SolriNex.Core.SolriNex.ChangeLoadState(ZenmeRixLoadState.Initializing);
      try
      {
        // Subscribers get the unloading event before plug-ins are unloaded. The core is then
        // finalized and the managers and services are stopped, roughly the reverse of the load
        // order.
        UpdateState(SolriNexState.Unloading, SolriNexState.Ready, GetStateCause(disconnectMode));
        EventNexus.OnZenmeRixUnloading(new ZenmeRixUnloadingEventArgs());
        IFeedback unloadFeedback = new Feedback(disconnectMode);
        unloadFeedback.Title = "Unloading ZenmeRix";
        UnloadPlugIns(unloadFeedback);
        StopEventNexus(unloadFeedback);
        FinalizeCore(disconnectMode, unloadFeedback);
        StopVSCoreManager(unloadFeedback);
        StopInternalServices(unloadFeedback);
        unloadFeedback.Clear();
        DevExpress.SolriNex.Core.SolriNex.UnregisterLoaderEngine();
        SetLoaded(false);
        // Clearing the application object makes later OnDisconnection and OnStartupComplete calls
        // return at once.
        _ApplicationObject = null;
        _AddInInstance = null;
        UpdateState(SolriNexState.Uninitialized, SolriNexState.Unloading, GetStateCause(disconnectMode));
      }
      finally
      {
        DevExpress.SolriNex.Core.SolriNex.ChangeLoadState(ZenmeRixLoadState.Finalized);
        Connect.OnUnloaded();
      }
    }
    catch (Exception ex)
    {
      Log.SendException("Exception occurred while unloading ZenmeRix", ex);
      ExceptionDialog.Show("Unexpected error while unloading ZenmeRix", ex);
      throw;
    }
    finally
    {
      Log.Exit();
      SaveLog("ShutDown");
      // Cleared last, after the shutdown log is saved, so dialogs raised during unload can still
      // use the application object.
      ExceptionDialog.DTE = null;
    }
  }

  private void LoadCommands(IFeedback feedback)
  {
    HighResolutionTimer loadTimer = new HighResolutionTimer();
    feedback.Message = "Loading commands...";
    Log.Enter("Loading commands");
    try
    {
      // The timer covers only command registration, and its duration is written to the log on
      // exit.
      loadTimer.Start();
      DevExpress.SolriNex.Core.SolriNex.Command.RegisterAllWithIDE();
    }
    finally
    {
      loadTimer.Stop();
      Log.Exit("Loading commands - {0}", loadTimer.Duration);
      // Only the message is cleared, so the "Loading ZenmeRix" title stays in place for the steps
      // that follow.
      feedback.ClearMessage();
    }
  }

  private void LoadPlugIns(IFeedback feedback)
  {
    // Plug-ins start at most once for each add-in instance, however many times LoadZenmeRix runs.
    if (_AlreadyLoadedPlugIns)
      return;
    _AlreadyLoadedPlugIns = true;
    DevExpress.SolriNex.Core.SolriNex.LoaderEngine.StartUp();
  }

  private void UnloadPlugIns(IFeedback feedback)
  {
    // Plug-ins that were never started are not unloaded, so an unload after a failed or denied
    // load skips this step.
    if (!_AlreadyLoadedPlugIns)
      return;
    feedback.Message = "Unloading plug-ins...";
    DevExpress.SolriNex.Core.SolriNex.LoaderEngine.UnloadAll();
  }

  private static string GetTypeInfo(Type type)
  {
    // Returns a marker string for null, so the OnConnection log entry never throws on a missing
    // type.
    if (type == null)
      return "Type is null!";
    return String.Format("{0} from {1} path {2}", type.FullName, type.AssemblyQualifiedName, type.Assembly.Location);
  }

  // ******************
  // IDTExtensibility2
  // ******************
  void IDTExtensibility2.OnConnection(object applicationObject, ext_ConnectMode connectMode, object addInInstance, ref Array custom)
  {
    Log.SendMsg(ImageType.Loader, "IDTExtensibility2.OnConnection(applicationObject = {{{0}}}, connectMode = {1}, addInInstance = {{{2}}}, custom = {3})",
                                   GetTypeInfo(applicationObject.GetType()), connectMode, LogObject.GetTypeName(addInInstance), LogObject.GetArrayString(custom));
    string dteTypeInfo = GetTypeInfo(typeof(DTE));
    Log.SendMsg(ImageType.Loader, "DTE type info: {0}", dteTypeInfo);
    // Connection proceeds only when the core reports the combined Uninitialized and Unloaded
    // state; anything else is logged as an error and ignored.
    if (DevExpress.SolriNex.Core.SolriNex.CurrentState != (SolriNexState.Uninitialized | SolriNexState.Unloaded))
    {
      Log.SendError("Attempt was made to load the ZenmeRix when it is not unloaded. Current state = {0}", DevExpress.SolriNex.Core.SolriNex.CurrentState);
      return;
    }
    // If CanLoadZenmeRix rejects this command line or connect mode, the add-in does not store the
    // application object, so the later callbacks do nothing.
    if (!CanLoadZenmeRix((DTE)applicationObject, connectMode))
      return;
    if (_OnConnectionExecuting)
    {
      Log.SendWarning("Visual Studio attempted to call IDTExtensibility2.OnConnection() while it is already executing.");
      return;
    }
    _OnConnectionExecuting = true;
    try
    {
      _ApplicationObject = (DTE)applicationObject;
      if ((_ApplicationObject == null) && (applicationObject != null))
        Log.SendError("Can't type cast Visual Studio applicationObject to DTE type!");
      _AddInInstance = (AddIn)addInInstance;
      string commandLineArgs = _ApplicationObject.CommandLineArguments;
      if (commandLineArgs != null && commandLineArgs.Length > 0)
        Log.SendMsg("Command-line arguments: {0}", commandLineArgs);
      // Only an after-startup connection loads here. A startup connection stores the objects and
      // waits for OnStartupComplete, and every other mode stores them without loading.
      switch (ConvertConnectMode(connectMode))
      {
        case ZenmeRixConnectMode.AfterStartup:
          _LoadDenied = false;
          LoadZenmeRix(IDEState.AfterStartup);
          break;
        case ZenmeRixConnectMode.Startup:
          break;
      }
    }
    finally
    {
      _OnConnectionExecuting = false;
    }
  }

  void IDTExtensibility2.OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
  {
    Log.SendMsg(ImageType.Loader, "IDTExtensibility2.OnDisconnection(disconnectMode = {0}, custom = {1})",
                                   disconnectMode, LogObject.GetArrayString(custom));
    // A null application object means the add-in was never connected through a loadable path, or
    // has already been unloaded.
    if (_ApplicationObject == null)
      return;
    if (_LoadDenied)
      return;
    if (_OnDisconnectionExecuting)
    {
      Log.SendWarning("Visual Studio attempted to call IDTExtensibility2.OnDisconnection() while it is already executing.");
      return;
    }
    _OnDisconnectionExecuting = true;
    try
    {
      ZenmeRixDisconnectMode xtraDisconnectMode = ConvertDisconnectMode(disconnectMode);
      // Only host shutdown and user close unload the core; solution close and UI-setup completion
      // leave it loaded.
      if (xtraDisconnectMode == ZenmeRixDisconnectMode.HostShutdown || xtraDisconnectMode == ZenmeRixDisconnectMode.UserClosed)
      {
        UnloadZenmeRix(disconnectMode);
        // The synchronization and Visual Studio managers are stopped after the unload, the reverse
        // of the order in which LoadZenmeRix starts them.
        DevExpress.ZenmeRix.Threading.SynchronizationManager.Stop();
        DevExpress.SolriNex.Common.VisualStudioManager.Stop();
      }
    }
    finally
    {
      _OnDisconnectionExecuting = false;
    }
  }

  void IDTExtensibility2.OnAddInsUpdate(ref Array custom)
  {
  }

  void IDTExtensibility2.OnStartupComplete(ref Array custom)
  {
    Log.SendMsg("Startup complete");
    // Startup loading proceeds only if OnConnection accepted and stored the application object.
    if (_ApplicationObject == null)
      return;
    if (ZenmeRixPaths.GetInstance().LoadManually)
    {
      // For a manual load, the add-in marks itself disconnected and sets _LoadDenied, which blocks
      // this load and any disconnect handling that follows.
      _LoadDenied = true;
      _AddInInstance.Connected = false;
      return;
    }
    _LoadDenied = false;
    LoadZenmeRix(IDEState.Startup);
  }

  void IDTExtensibility2.OnBeginShutdown(ref Array custom)
  {
    Log.SendMsg("Beginning shutdown");
  }

  // ***************
  // IDTCommandTarget
  // ***************
  void IDTCommandTarget.QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref Object commandText)
  {
    if (commandName == STR_LoadCommand)
    {
      // Before loading, the load command is shown as enabled; after loading it stays supported but
      // is hidden.
      if (_Loaded)
        status = vsCommandStatus.vsCommandStatusInvisible | vsCommandStatus.vsCommandStatusSupported;
      else
        status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
      return;
    }
    // Every other command goes to the core with the "SolriNex." prefix removed, and the core fills
    // in the status and text.
    DevExpress.SolriNex.Core.SolriNex.Command.QueryStatus(StripPrefix(commandName), neededText, ref status, ref commandText);
  }

  void IDTCommandTarget.Exec(string commandText, vsCommandExecOption executeOption, ref Object varIn, ref Object varOut, ref bool handled)
  {
    // handled starts as false, so the command counts as handled only if the core sets it during
    // ExecuteAction.
    handled = false;
    DevExpress.SolriNex.Core.SolriNex.Command.ExecuteAction(StripPrefix(commandText), executeOption, ref varIn, ref varOut, ref handled);
  }
}
