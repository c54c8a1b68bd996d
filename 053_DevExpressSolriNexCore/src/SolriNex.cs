/*
 * Provides one process-wide access point to the ZenmeRix core. Static fields cache one instance of
 * each monitor and service, and static properties hand those instances to the rest of the program.
 * A host first calls SetupMonitorManager and SetupServiceManager, which create the instances and
 * add them to the two managers. It then calls InitializeZenmeRix, which stores the DTE and add-in
 * objects and has both managers initialize what they hold. FinalizeZenmeRix runs the path the
 * other way and clears the cached references. A flag set in _CurrentState tracks this lifecycle
 * and reports each change through EventNexus, while a separate load state is swapped by
 * ChangeLoadState without raising any event.
 */
namespace DevExpress.SolriNex.Core {

	using System;
	using Microsoft.Win32;
	using System.ComponentModel;
	using Extensibility;
	using DevExpress.SolriNex.Common;
	using DevExpress.SolriNex.Diagnostics.Core;
	using DevExpress.SolriNex.PlugInCore;
	using EnvDTE;
	using DevExpress.ZenmeRix.Win32;
	using DevExpress.ZenmeRix.TextBuffers;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.Core.Testing;
	using DevExpress.ZenmeRix.CodeStyle;
	using DevExpress.ZenmeRix.XPO;

	/// <summary>
	/// Every member is static, so each caller reads and writes the same shared fields; nothing here
	/// depends on an instance of the class.
	/// </summary>
	public class SolriNex {
		#region Member Variables
		//note: don't initialize static values to their default values here, that
		//      forces the compiler to generate a static constructor, which will execute
		//      every time this class is referenced.
		private static DTE _ApplicationObject;
		/// <summary>
		/// This field and _ApplicationObject are set only by InitializeZenmeRix and cleared by
		/// CleanUpReferences, so ShowURL and the ApplicationObject and AddInInstance properties
		/// depend on that window.
		/// </summary>
		private static AddIn _AddInInstance;

		/// <summary>
		/// Starts as Finalized|Unloaded. InitializeZenmeRix clears Finalized, and the Initialized
		/// property tests for its own flag.
		/// </summary>
		private static SolriNexState _CurrentState = SolriNexState.Finalized | SolriNexState.Unloaded;
		/// <summary>
		/// _LoadState is kept apart from the Unloaded flag in _CurrentState; only ChangeLoadState
		/// writes it, and the IsLoaded, IsLoading, IsUnloaded and IsUnloading properties compare
		/// against it.
		/// </summary>
		private static ZenmeRixLoadState _LoadState = ZenmeRixLoadState.Unloaded;
		/// <summary>
		/// UpdateState resets this to false when the added state is exactly Unloaded; otherwise it
		/// changes only through the LoadedAsAutoLoadContext setter.
		/// </summary>
		private static bool _LoadedAsAutoLoadContext = false;

		/// <summary>
		/// Created by SetupServiceManager and added to the service manager like the services; it is
		/// exposed publicly as Actions.
		/// </summary>
		private static ActionCollection _Actions;

		//Monitors
		private static MonitorManager _Monitors;
		/// <summary>
		/// _Monitors and _Services are the managers passed to the setup methods. InitializeZenmeRix
		/// refuses to run while either is null, and CleanUpReferences nulls both, so each new
		/// initialization needs fresh setup calls first.
		/// </summary>
		private static ServiceManager _Services;
		/// <summary>
		/// Set by RegisterLoaderEngine and cleared by UnregisterLoaderEngine; CleanUpReferences
		/// does not touch it, so a registration outlives FinalizeZenmeRix.
		/// </summary>
		private static ILoaderEngine _LoaderEngine;
		/// <summary>
		/// Each monitor field from here is filled by SetupMonitorManager and read through the
		/// internal property of the same name further down.
		/// </summary>
		private static ClipboardMonitor _ClipboardMonitor;
		private static EditorIdleMonitor _EditorIdleMonitor;
		private static EventMonitor _EventMonitor;
		private static IDEMonitor _IDEMonitor;
		private static IncrementalSearchMonitor _IncrementalSearchMonitor;
		private static HookMonitor _HookMonitor;
		private static NavigationMonitor _NavigationMonitor;
		private static SolutionMonitor _SolutionMonitor;
		private static SourceModelMonitor _SourceModelMonitor;
		private static DevExpress.ZenmeRix.Undo.UndoMonitor _UndoMonitor;
		private static VCProjectEngineEventsMonitor _VCProjectEngineEventsMonitor;

		//Services
		private static ActionHintServices _ActionHint;
		/// <summary>
		/// Each service field from here is filled by SetupServiceManager and returned by a public
		/// property further down.
		/// </summary>
		private static AssemblyServices _Assembly;
		private static BreakpointServices _Breakpoint;
		private static BigHintServices _BigHint;
		private static CaretServices _Caret;
		private static ClipboardServices _Clipboard;
		private static CodeDomServices _CodeDom;
		private static CodeModelServices _Code;
		private static CodeModServices _CodeMod;
		private static CodeEditorServices _CodeEditor;
		private static CodeStyleServices _CodeStyle;
		private static ColorServices _Color;
		private static CommandServices _Command;
		private static ContextServices _Context;
		private static ContentServices _Content;
		private static ContractServices _Contract;
		private static DebuggerServices _Debugger;
		private static DesignerServices _Designer;
		private static DialogServices _Dialogs;
		private static TextBufferService _TextBuffers;
		private static DocumentServices _Documents;
		private static EditorServices _Editor;
		private static EditPointServices _EditPoints;
		private static FileServices _File;
		private static GlobalConstants _Constants;
		private static GraphicServices _Graphics;
		private static GUIDsServices _GUIDs;
		private static HintServices _Hints;
		private static HistoryServices _History;
		private static IDEServices _IDE;
		private static IntellassistServices _Intellassist;
		private static InterfaceRegistration _Interfaces;
		private static KeyboardServices _Key;
		private static LanguageServices _Language;
		private static LinkedIdentifierServices _LinkedIdentifiers;
		private static LocationServices _Location;
		private static MenuServices _Menus;
		private static MarkerServices _Markers;
		private static OptionsServices _Options;
		private static ViewPaneServices _ViewPane;
		private static OutliningServices _Outline;
		private static PlugInExtensionServices _PlugInExtensions;
		private static ProfilingServices _Profiling;
		private static ProjectServices _Project;
		private static ProjectItemServices _ProjectItems;
		private static RefactoringServices _Refactoring;
		private static StateServices _States;
		private static ReflectionServices _Reflection;
		private static RegExServices _RegEx;
		private static Resources _Resources;
		private static SelectionServices _Selection;
		private static SerializationServices _Serialization;
		private static SmartTagServices _SmartTags;
		private static SolutionServices _Solution;
		private static SourceModelServices _SourceModel;
		private static StringProviderServices _Strings;
		private static SynchronizationService _Synchronization;
		private static DynamicListProviderServices _DynamicLists;
		private static StringServices _StrUtil;
		private static TemplateServices _Templates;
		private static TextCommandServices _TextCommands;
		private static TextViewServices _TextViews;
		private static TestServices _Test;
		private static TextExpansionServices _TextExpansions;
		private static ToolWindowsServices _ToolWindows;
		private static UndoServices _UndoStack;
		private static VersionServices _Version;
		private static VSSettingsServices _VSSettings;
		private static WindowsServices _Windows;
		private static WizardsServices _Wizards;
		private static XPOServices _XPO;
		private static NavigationServices _Navigation;
		private static IssueServices _Issues;
		private static FeatureService _Feature;
		private static ProgressService _ProgressService;
		private static UnitTestService _UnitTestService;

		/// <summary>
		/// Nulls the host objects, both managers and the monitor and service fields named here, so
		/// their properties return null afterwards. It runs from FinalizeZenmeRix only after both
		/// managers have finalized, so the managers still reach live instances while they shut
		/// down.
		/// </summary>
		private static void CleanUpReferences() {
			_ApplicationObject = null;
			_AddInInstance = null;

			_Monitors = null;
			_Services = null;

			_IDEMonitor = null;
			_EventMonitor = null;
			_ClipboardMonitor = null;
			_NavigationMonitor = null;
			_EditorIdleMonitor = null;
			_HookMonitor = null;
			_SolutionMonitor = null;
			_UndoMonitor = null;
			_SourceModelMonitor = null;
			_VCProjectEngineEventsMonitor = null;

			_Serialization = null;
			_IDE = null;
			_TextViews = null;
			_TextBuffers = null;
			_Documents = null;
			_VSSettings = null;
			_Interfaces = null;
			_Editor = null;
			_Caret = null;
			_Color = null;
			_Options = null;
			_ViewPane = null;
			_Language = null;
			_Code = null;
			_Markers = null;
			_Assembly = null;
			_Version = null;
			_Selection = null;
			_Reflection = null;
			_Key = null;
			_Clipboard = null;
			_UndoStack = null;
			_Command = null;
			_Outline = null;
			_CodeStyle = null;
			_StrUtil = null;
			_Graphics = null;
			_Wizards = null;
			_Menus = null;
			_ToolWindows = null;
			_Intellassist = null;
			_RegEx = null;
			_Resources = null;
			_Strings = null;
			_ActionHint = null;
			_BigHint = null;
			_SourceModel = null;
			_Designer = null;
			_Windows = null;
			_Breakpoint = null;
			_Location = null;
			_Solution = null;
			_ProjectItems = null;
			_Project = null;
			_Profiling = null;
			_File = null;
			_PlugInExtensions = null;
			_Context = null;
			_Content = null;
			_Contract = null;
			_CodeMod = null;
			_Templates = null;
			_Hints = null;
			_History = null;
			_Dialogs = null;
			_Test = null;
			_Refactoring = null;
			_CodeEditor = null;
			_States = null;
			_Debugger = null;
			_LinkedIdentifiers = null;
			_Actions = null;
			_TextCommands = null;
			_GUIDs = null;
			_Constants = null;
			_CodeDom = null;
			_EditPoints = null;
			_TextExpansions = null;
			_Synchronization = null;
			_SmartTags = null;
			_Issues = null;
			_ProgressService = null;
		}

		/// <summary>
		/// Maps the version reported by _VSSettings to display text for the startup log. It needs
		/// SetupServiceManager to have created _VSSettings; before that, or after
		/// CleanUpReferences, it returns an error text instead of throwing. A version outside the
		/// four cases gives Unknown.
		/// </summary>
		private static string VisualStudioVersionText {
			get {
				if (_VSSettings == null)
					return "ERROR: ServiceManager must be set before the current Visual Studio version can be retrieved.";
				switch (_VSSettings.VisualStudioVersion) {
					case VisualStudioVersion.VS2002:
						return "Visual Studio .NET 2002";
					case VisualStudioVersion.VS2003:
						return "Visual Studio .NET 2003";
					case VisualStudioVersion.VS2005:
						return "Visual Studio .NET 2005";
					case VisualStudioVersion.VS2008:
						return "Visual Studio .NET 2008";
					default:
						return "Unknown";
				}
			}
		}
		#endregion


		/// <summary>
		/// Asks the host to navigate to the given address through the DTE ItemOperations object.
		/// ApplicationObject is null before InitializeZenmeRix and after FinalizeZenmeRix, so a
		/// call at those times throws NullReferenceException.
		/// </summary>
		public static void ShowURL(string aURL) {
			ApplicationObject.ItemOperations.Navigate(aURL);
		}

		/// <summary>
		/// Example: with _LoadState at Unloaded, ChangeLoadState(Loading) returns Unloaded and
		/// makes IsLoading true; passing that returned value back later makes IsUnloaded true
		/// again.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ZenmeRixLoadState ChangeLoadState(ZenmeRixLoadState newState) {
			// Swaps in the new load state and returns the old one, so a caller can restore it
			// later. This raises no event, unlike the SolriNexState methods.
			ZenmeRixLoadState oldState = _LoadState;
			_LoadState = newState;
			return oldState;
		}

		/// <summary>
		/// ORs the given flags into the current set and always raises the change event, even when
		/// the flags were already present. Example: Initialized|Unloaded plus Unloaded stays
		/// Initialized|Unloaded, and handlers still get a notification with equal old and new
		/// values.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void AddState(SolriNexState state, SolriNexStateCause cause) {
			SolriNexState oldState = _CurrentState;
			_CurrentState |= state;
			EventNexus.OnSolriNexStateChanged(oldState, _CurrentState, cause);
		}

		/// <summary>
		/// Replaces the whole flag set instead of adding or removing bits, so any flag missing from
		/// newState is dropped, Initialized included. The Initialized property and the guards in
		/// InitializeZenmeRix and FinalizeZenmeRix read the result directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void ChangeState(SolriNexState newState, SolriNexStateCause cause) {
			SolriNexState oldState = _CurrentState;
			_CurrentState = newState;
			EventNexus.OnSolriNexStateChanged(oldState, newState, cause);
		}

		/// <summary>
		/// Clears the given bits with AND NOT and leaves the others as they are. Example:
		/// Initialized|Unloaded minus Unloaded gives Initialized. The event fires even if none of
		/// the bits were set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RemoveState(SolriNexState state, SolriNexStateCause cause) {
			SolriNexState oldState = _CurrentState;
			_CurrentState = _CurrentState & ~state;
			EventNexus.OnSolriNexStateChanged(oldState, _CurrentState, cause);
		}

		/// <summary>
		/// Adds first and removes second, so a flag named in both arguments ends up cleared.
		/// Example from InitializeZenmeRix: starting at Finalized|Unloaded, adding Initializing and
		/// removing Finalized gives Initializing|Unloaded, and the next call turns that into
		/// Initialized|Unloaded. The auto-load flag is reset only when stateToAdd equals Unloaded
		/// exactly, not when Unloaded is combined with other flags.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UpdateState(SolriNexState stateToAdd, SolriNexState stateToRemove, SolriNexStateCause cause) {
			SolriNexState oldState = _CurrentState;
			_CurrentState |= stateToAdd;
			_CurrentState = _CurrentState & ~stateToRemove;
			if (stateToAdd == SolriNexState.Unloaded)
				_LoadedAsAutoLoadContext = false;
			EventNexus.OnSolriNexStateChanged(oldState, _CurrentState, cause);
		}

		/// <summary>
		/// These wrappers reach monitors through the internal properties, which are null until
		/// SetupMonitorManager runs and again after FinalizeZenmeRix, so calling them at those
		/// times throws NullReferenceException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void DisableIdleTimer() {
			EditorIdleMonitor.DisableIdleTimer();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void ResumeIdleTimer() {
			EditorIdleMonitor.ResumeIdleTimer();
		}

		/// <summary>
		/// Disable and Enable are forwarded unchanged, so whether nested calls balance out depends
		/// on NavigationMonitor itself.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void DisableNavigationMonitor() {
			NavigationMonitor.Disable();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void EnableNavigationMonitor() {
			NavigationMonitor.Enable();
		}

		/// <summary>
		/// Hooking and unhooking go to the VC project events monitor instance created in
		/// SetupMonitorManager.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void HookVCProjectEvents() {
			VCProjectEngineEventsMonitor.HookEvents();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnHookVCProjectEvents() {
			VCProjectEngineEventsMonitor.UnHookEvents();
		}

		/// <summary>
		/// Checks its preconditions in a fixed order: both host objects non-null, not already
		/// initialized, then both managers set, so SetupMonitorManager and SetupServiceManager must
		/// run first. An lIDEState of StartingUp counts as host-caused at startup and any other
		/// value as user-caused while running. That cause goes both to the state events and to each
		/// manager.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void InitializeZenmeRix(DTE applicationObject, AddIn addInInstance, IDEState lIDEState) {
			if (applicationObject == null)
				throw new ArgumentNullException("applicationObject");

			if (addInInstance == null)
				throw new ArgumentNullException("addInInstance");

			if (Initialized)
				throw new ZenmeRixException("ZenmeRix cannot be initialized because it already is.");

			if (_Monitors == null)
				throw new ZenmeRixException("ZenmeRix cannot be initialized because its MonitorManager has not been set.");

			if (_Services == null)
				throw new ZenmeRixException("ZenmeRix cannot be initialized because its ServiceManager has not been set.");

			// Measures the whole initialization; the finally block stops the timer so the elapsed
			// time is logged whether the call succeeds or fails.
			HighResolutionTimer timer = new HighResolutionTimer(true);

			Log.Enter("Initializing ZenmeRix...");
			try {
				try {
					SolriNexStateCause updateCause;
					InitializeCause initializeCause;
					if (lIDEState == IDEState.StartingUp) {
						updateCause = SolriNexStateCause.Host;
						initializeCause = InitializeCause.ExtenderLoadedAtStartup;
					}
					else {
						updateCause = SolriNexStateCause.User;
						initializeCause = InitializeCause.ExtenderLoadedWhileRunning;
					}

					// The Initializing event fires before the host objects are stored, so its
					// handlers still see ApplicationObject as it was before this call.
					UpdateState(SolriNexState.Initializing, SolriNexState.Finalized, updateCause);

					_ApplicationObject = applicationObject;
					_AddInInstance = addInInstance;

					Log.SendMsg("Running in {0}", VisualStudioVersionText);
					// Monitors start before services, and FinalizeZenmeRix stops them in the reverse
					// order.
					_Monitors.InitializeAll(initializeCause);
					_Services.InitializeAll(initializeCause);

					// Reached only if both managers initialized without throwing. If one throws,
					// the state keeps Initializing without Initialized, so the Initialized guard
					// does not block a later attempt, and the exception is logged and rethrown.
					UpdateState(SolriNexState.Initialized, SolriNexState.Initializing, updateCause);
				}
				catch (System.Exception e) {
					Log.SendException("An exception occurred while initializing the ZenmeRix.", e);
					throw;
				}
			}
			finally {
				timer.Stop();
				Log.Exit("Initializing ZenmeRix - {0}", timer);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void FinalizeZenmeRix(ext_DisconnectMode disconnectMode) {
			if (!Initialized)
				throw new ZenmeRixException("ZenmeRix cannot be finalized because it isn't initialized.");

			Log.Enter("Finalizing ZenmeRix...");
			try {
				try {
					SolriNexStateCause updateCause;
					FinalizeCause finalizeCause;
					if (disconnectMode == ext_DisconnectMode.ext_dm_HostShutdown) {
						updateCause = SolriNexStateCause.Host;
						finalizeCause = FinalizeCause.ExtenderUnloadedAtShutdown;
					}
					else {
						updateCause = SolriNexStateCause.User;
						finalizeCause = FinalizeCause.ExtenderUnloadedWhileLoaded;
					}

					// Swapping Initialized for Finalizing makes Initialized false while the
					// managers finalize, so a nested FinalizeZenmeRix call during that time
					// throws.
					UpdateState(SolriNexState.Finalizing, SolriNexState.Initialized, updateCause);
					_Services.FinalizeAll(finalizeCause);
					_Monitors.FinalizeAll(finalizeCause);
					// Drops every cached reference after both managers have finalized. From here
					// on, the static properties return null until the setup methods and
					// InitializeZenmeRix run again.
					CleanUpReferences();

					// This last event fires after the references are cleared, so its handlers find
					// the properties covered by CleanUpReferences already returning null.
					UpdateState(SolriNexState.Finalized, SolriNexState.Finalizing, updateCause);
				}
				catch (System.Exception e) {
					Log.SendException("An exception occurred while finalizing the ZenmeRix.", e);
					throw;
				}
			}
			finally {
				Log.Exit();
			}
		}

		/// <summary>
		/// Replaces any earlier manager, creates a new instance of each monitor, caches it in its
		/// field and adds it to the manager in the order written here. It does not start the
		/// monitors; InitializeZenmeRix does that through the manager. Calling it again creates new
		/// instances, and the old ones stay in whichever manager received them.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void SetupMonitorManager(MonitorManager manager) {
			if (manager == null)
				throw new ArgumentNullException("manager");

			_Monitors = manager;

			_IDEMonitor = new IDEMonitor();
			_Monitors.Add(_IDEMonitor);

			_SolutionMonitor = new SolutionMonitor();
			_Monitors.Add(_SolutionMonitor);

			_EventMonitor = new EventMonitor();
			_Monitors.Add(_EventMonitor);

			_ClipboardMonitor = new ClipboardMonitor();
			_Monitors.Add(_ClipboardMonitor);

			_NavigationMonitor = new NavigationMonitor();
			_Monitors.Add(_NavigationMonitor);

			_IncrementalSearchMonitor = new IncrementalSearchMonitor();
			_Monitors.Add(_IncrementalSearchMonitor);

			_UndoMonitor = new DevExpress.ZenmeRix.Undo.UndoMonitor();
			_Monitors.Add(_UndoMonitor);

			_EditorIdleMonitor = new EditorIdleMonitor();
			_Monitors.Add(_EditorIdleMonitor);

			_HookMonitor = new HookMonitor();
			_Monitors.Add(_HookMonitor);

			_SourceModelMonitor = new SourceModelMonitor();
			_Monitors.Add(_SourceModelMonitor);

			_VCProjectEngineEventsMonitor = new VCProjectEngineEventsMonitor();
			_Monitors.Add(_VCProjectEngineEventsMonitor);
		}

		/// <summary>
		/// Works like SetupMonitorManager but for services: each one is created, cached and added
		/// in the order shown. It must run before InitializeZenmeRix, which logs the host version
		/// through _VSSettings and requires _Services, and before RegisterLoaderEngine, which
		/// notifies _Services.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void SetupServiceManager(ServiceManager manager) {
			if (manager == null)
				throw new ArgumentNullException("manager");

			_Services = manager;

			_Interfaces = new InterfaceRegistration();
			_Services.Add(_Interfaces);

			_Constants = new GlobalConstants();
			_Services.Add(_Constants);

			_Serialization = new SerializationServices();
			_Services.Add(_Serialization);

			_IDE = new IDEServices();
			_Services.Add(_IDE);

			_TextViews = new TextViewServices();
			_Services.Add(_TextViews);

			_TextBuffers = new DevExpress.ZenmeRix.TextBuffers.TextBufferService();
			_Services.Add(_TextBuffers);

			_Documents = new DocumentServices();
			_Services.Add(_Documents);

			_VSSettings = new VSSettingsServices();
			_Services.Add(_VSSettings);

			_Editor = new EditorServices();
			_Services.Add(_Editor);

			_Caret = new CaretServices();
			_Services.Add(_Caret);

			_Color = new ColorServices();
			_Services.Add(_Color);

			_Options = new OptionsServices();
			_Services.Add(_Options);

			_ViewPane = new ViewPaneServices();
			_Services.Add(_ViewPane);

			_Language = new LanguageServices();
			_Services.Add(_Language);

			_Code = new CodeModelServices();
			_Services.Add(_Code);

			_CodeDom = new CodeDomServices();
			_Services.Add(_CodeDom);

			_SourceModel = new SourceModelServices();
			_Services.Add(_SourceModel);

			_SmartTags = new SmartTagServices();
			_Services.Add(_SmartTags);

			_Markers = new MarkerServices();
			_Services.Add(_Markers);

			_Assembly = new AssemblyServices();
			_Services.Add(_Assembly);

			_Version = new VersionServices();
			_Services.Add(_Version);

			_Selection = new SelectionServices();
			_Services.Add(_Selection);

			_Reflection = new ReflectionServices();
			_Services.Add(_Reflection);

			_Key = new KeyboardServices();
			_Services.Add(_Key);

			_Clipboard = new ClipboardServices();
			_Services.Add(_Clipboard);

			_UndoStack = new UndoServices();
			_Services.Add(_UndoStack);

			_Command = new CommandServices();
			_Services.Add(_Command);

			_Outline = new OutliningServices();
			_Services.Add(_Outline);

			_CodeStyle = new CodeStyleServices();
			_Services.Add(_CodeStyle);

			_StrUtil = new StringServices();
			_Services.Add(_StrUtil);

			_Graphics = new GraphicServices();
			_Services.Add(_Graphics);

			_Wizards = new WizardsServices();
			_Services.Add(_Wizards);

			_Menus = new MenuServices();
			_Services.Add(_Menus);

			_ToolWindows = new ToolWindowsServices();
			_Services.Add(_ToolWindows);

			_Intellassist = new IntellassistServices();
			_Services.Add(_Intellassist);

			_RegEx = new RegExServices();
			_Services.Add(_RegEx);

			_Resources = new Resources();
			_Services.Add(_Resources);

			_Strings = new StringProviderServices();
			_Services.Add(_Strings);

			_DynamicLists = new DynamicListProviderServices();
			_Services.Add(_DynamicLists);

			_ActionHint = new ActionHintServices();
			_Services.Add(_ActionHint);

			_BigHint = new BigHintServices();
			_Services.Add(_BigHint);

			_Designer = new DesignerServices();
			_Services.Add(_Designer);

			_Windows = new WindowsServices();
			_Services.Add(_Windows);

			_Breakpoint = new BreakpointServices();
			_Services.Add(_Breakpoint);

			_Location = new LocationServices();
			_Services.Add(_Location);

			_Solution = new SolutionServices();
			_Services.Add(_Solution);

			_ProjectItems = new ProjectItemServices();
			_Services.Add(_ProjectItems);

			_Project = new ProjectServices();
			_Services.Add(_Project);

			_File = new FileServices();
			_Services.Add(_File);

			_PlugInExtensions = new PlugInExtensionServices();
			_Services.Add(_PlugInExtensions);

			_Profiling = new ProfilingServices();
			_Services.Add(_Profiling);

			_Context = new ContextServices();
			_Services.Add(_Context);

			_TextExpansions = new TextExpansionServices();
			_Services.Add(_TextExpansions);

			_Templates = new TemplateServices();
			_Services.Add(_Templates);

			_Hints = new HintServices();
			_Services.Add(_Hints);

			_History = new HistoryServices();
			_Services.Add(_History);

			_Dialogs = new DialogServices();
			_Services.Add(_Dialogs);

			_Test = new TestServices();
			_Services.Add(_Test);

			_Refactoring = new RefactoringServices();
			_Services.Add(_Refactoring);

			_CodeEditor = new CodeEditorServices();
			_Services.Add(_CodeEditor);

			_States = new StateServices();
			_Services.Add(_States);

			_Debugger = new DebuggerServices();
			_Services.Add(_Debugger);

			_LinkedIdentifiers = new LinkedIdentifierServices();
			_Services.Add(_LinkedIdentifiers);

			_EditPoints = new EditPointServices();
			_Services.Add(_EditPoints);

			_TextCommands = new TextCommandServices();
			_Services.Add(_TextCommands);

			_Synchronization = new SynchronizationService();
			_Services.Add(_Synchronization);

			_Actions = new ActionCollection();
			_Services.Add(_Actions);

			// This instance is cached and exposed through GUIDs but not passed to _Services.Add,
			// so it is not among the services the manager holds.
			_GUIDs = new GUIDsServices();

			_XPO = new XPOServices();
			_Services.Add(_XPO);

			_Navigation = new NavigationServices();
			_Services.Add(_Navigation);

			_Content = new ContentServices();
			_Services.Add(_Content);

			_Contract = new ContractServices();
			_Services.Add(_Contract);

			_CodeMod = new CodeModServices();
			_Services.Add(_CodeMod);

			_Issues = new IssueServices();
			_Services.Add(_Issues);

			_Feature = new FeatureService();
			_Services.Add(_Feature);

			_ProgressService = new ProgressService();
			_Services.Add(_ProgressService);

			_UnitTestService = new UnitTestService();
			_Services.Add(_UnitTestService);

		}

		/// <summary>
		/// Accepts only one engine at a time; a second registration throws until
		/// UnregisterLoaderEngine clears the field. The engine goes to the parser services first,
		/// and then the service manager is told, so SetupServiceManager must have run or the last
		/// call throws NullReferenceException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterLoaderEngine(ILoaderEngine engine) {
			if (engine == null)
				throw new ArgumentNullException("engine");

			if (_LoaderEngine != null)
				throw new InvalidOperationException("ZenmeRix loader engine is already registered.");

			_LoaderEngine = engine;

			ParserServices.RegisterLoaderService(_LoaderEngine);

			_Services.LoaderEngineRegistered();
		}

		/// <summary>
		/// Has no guard: with no engine registered it still calls the parser unregister and leaves
		/// the field null, after which RegisterLoaderEngine can run again.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterLoaderEngine() {
			ParserServices.UnregisterLoaderService();
			_LoaderEngine = null;
		}

		#region Read-Only Properties
		/// <summary>
		/// Returns the raw flag set, which can hold several flags at once, such as
		/// Initialized|Unloaded.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SolriNexState CurrentState { get { return _CurrentState; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static EnvDTE.DTE ApplicationObject { get { return _ApplicationObject; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static EnvDTE.AddIn AddInInstance { get { return _AddInInstance; } }

		/// <summary>
		/// Tests only the Initialized bit, so other flags set with it do not change the answer; it
		/// is false while Initializing or Finalizing is the lifecycle flag.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool Initialized { get { return ((_CurrentState & SolriNexState.Initialized) == SolriNexState.Initialized); } }
		/// <summary>
		/// These four compare _LoadState for equality, so at most one of them is true at a time.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsLoaded { get { return _LoadState == ZenmeRixLoadState.Loaded; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsLoading { get { return _LoadState == ZenmeRixLoadState.Loading; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsUnloaded { get { return _LoadState == ZenmeRixLoadState.Unloaded; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsUnloading { get { return _LoadState == ZenmeRixLoadState.Unloading; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ILoaderEngine LoaderEngine { get { return _LoaderEngine; } }
		/// <summary>
		/// Anyone can write this; UpdateState also resets it to false when exactly Unloaded is
		/// added.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool LoadedAsAutoLoadContext { get { return _LoadedAsAutoLoadContext; } set { _LoadedAsAutoLoadContext = value; } }

		/// <summary>
		/// Null before SetupServiceManager and after FinalizeZenmeRix.
		/// </summary>
		public static ActionCollection Actions { get { return _Actions; } }

		//Monitors
		internal static ClipboardMonitor ClipboardMonitor { get { return _ClipboardMonitor; } }
		/// <summary>
		/// The monitors are internal, so only this assembly reaches them; the public wrapper
		/// methods above go through these properties.
		/// </summary>
		internal static EditorIdleMonitor EditorIdleMonitor { get { return _EditorIdleMonitor; } }
		internal static EventMonitor EventMonitor { get { return _EventMonitor; } }
		internal static HookMonitor HookMonitor { get { return _HookMonitor; } }
		internal static IDEMonitor IDEMonitor { get { return _IDEMonitor; } }
		internal static IncrementalSearchMonitor IncrementalSearchMonitor { get { return _IncrementalSearchMonitor; } }
		internal static NavigationMonitor NavigationMonitor { get { return _NavigationMonitor; } }
		internal static DevExpress.ZenmeRix.Undo.UndoMonitor UndoMonitor { get { return _UndoMonitor; } }
		internal static SourceModelMonitor SourceModelMonitor { get { return _SourceModelMonitor; } }
		internal static VCProjectEngineEventsMonitor VCProjectEngineEventsMonitor { get { return _VCProjectEngineEventsMonitor; } }

		//Services
		public static ActionHintServices ActionHint { get { return _ActionHint; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static AssemblyServices Assembly { get { return _Assembly; } }
		public static BigHintServices BigHint { get { return _BigHint; } }
		public static BreakpointServices Breakpoint { get { return _Breakpoint; } }
		public static CaretServices Caret { get { return _Caret; } }
		public static ClipboardServices Clipboard { get { return _Clipboard; } }
		public static CodeModelServices Code { get { return _Code; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static CodeEditorServices CodeEditor { get { return _CodeEditor; } }
		public static CodeDomServices CodeDom { get { return _CodeDom; } }
		public static CodeModServices CodeMod { get { return _CodeMod; } }
		/// <summary>
		/// CodeStyle, TextBuffers, XPO and UnitTests return their services typed as interfaces, so
		/// callers see only those interface members.
		/// </summary>
		public static ICodeStyleServices CodeStyle { get { return _CodeStyle; } }
		public static ColorServices Color { get { return _Color; } }
		public static CommandServices Command { get { return _Command; } }
		public static GlobalConstants Constants { get { return _Constants; } }
		public static ContentServices Content { get { return _Content; } }
		public static ContractServices Contract { get { return _Contract; } }
		public static ContextServices Context { get { return _Context; } }
		public static DebuggerServices Debugger { get { return _Debugger; } }
		public static DesignerServices Designer { get { return _Designer; } }
		/// <summary>
		/// The only service property with a setter. A replacement goes into the field only; the
		/// manager keeps the instance created in SetupServiceManager, and FinalizeZenmeRix still
		/// nulls the field.
		/// </summary>
		public static DialogServices Dialogs { get { return _Dialogs; } set { _Dialogs = value; } }
		public static ITextBufferService TextBuffers { get { return _TextBuffers; } }
		public static DocumentServices Documents { get { return _Documents; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static DynamicListProviderServices DynamicLists { get { return _DynamicLists; } }
		public static EditorServices Editor { get { return _Editor; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static EditPointServices EditPoints { get { return _EditPoints; } }
		public static FileServices File { get { return _File; } }
		public static GraphicServices Graphics { get { return _Graphics; } }
		public static GUIDsServices GUIDs { get { return _GUIDs; } }
		public static HintServices Hints { get { return _Hints; } }
		public static HistoryServices History { get { return _History; } }
		public static IDEServices IDE { get { return _IDE; } }
		public static IntellassistServices Intellassist { get { return _Intellassist; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static InterfaceRegistration Interfaces { get { return _Interfaces; } }
		public static KeyboardServices Key { get { return _Key; } }
		public static LanguageServices Language { get { return _Language; } }
		public static LinkedIdentifierServices LinkedIdentifiers { get { return _LinkedIdentifiers; } }
		public static LocationServices Location { get { return _Location; } }
		public static MarkerServices Markers { get { return _Markers; } }
		public static MenuServices Menus { get { return _Menus; } }
		public static OptionsServices Options { get { return _Options; } }
		public static OutliningServices Outline { get { return _Outline; } }
		public static PlugInExtensionServices PlugInExtensions { get { return _PlugInExtensions; } }
		public static ProjectServices Project { get { return _Project; } }
		public static ProfilingServices Profiling { get { return _Profiling; } }
		public static ProjectItemServices ProjectItems { get { return _ProjectItems; } }
		public static RefactoringServices Refactoring { get { return _Refactoring; } }
		public static ReflectionServices Reflection { get { return _Reflection; } }
		public static RegExServices RegEx { get { return _RegEx; } }
		public static Resources Resources { get { return _Resources; } }
		public static SelectionServices Selection { get { return _Selection; } }
		public static SerializationServices Serialization { get { return _Serialization; } }
		public static SmartTagServices SmartTags { get { return _SmartTags; } }
		public static SolutionServices Solution { get { return _Solution; } }
		/// <summary>
		/// Named Source, but it returns the _SourceModel instance.
		/// </summary>
		public static SourceModelServices Source { get { return _SourceModel; } }
		public static StateServices States { get { return _States; } }
		public static StringProviderServices Strings { get { return _Strings; } }
		public static StringServices StrUtil { get { return _StrUtil; } }
		public static SynchronizationService Synchronization { get { return _Synchronization; } }
		public static TemplateServices Templates { get { return _Templates; } }
		public static TestServices Test { get { return _Test; } }
		public static TextCommandServices TextCommands { get { return _TextCommands; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static TextExpansionServices TextExpansions { get { return _TextExpansions; } }
		public static TextViewServices TextViews { get { return _TextViews; } }
		public static ToolWindowsServices ToolWindows { get { return _ToolWindows; } }
		public static UndoServices UndoStack { get { return _UndoStack; } }
		public static VersionServices Version { get { return _Version; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ViewPaneServices ViewPane { get { return _ViewPane; } }
		public static VSSettingsServices VSSettings { get { return _VSSettings; } }
		public static WindowsServices Windows { get { return _Windows; } }
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Deprecated")]
		public static WizardsServices Wizards { get { return _Wizards; } }
		public static IXPOServices XPO { get { return _XPO; } }
		public static NavigationServices Navigation { get { return _Navigation; } }
		public static IssueServices Issues { get { return _Issues; } }
		public static FeatureService Feature { get { return _Feature; } }
		public static ProgressService ProgressService { get { return _ProgressService; } }
		public static IUnitTestServiceEngine UnitTests { get { return _UnitTestService; } }

		/// <summary>
		/// These obsolete aliases return the same instances as Documents, Markers, Menus and
		/// States; two read the field and two go through the newer property, with the same result.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.Documents")]
		public static DocumentServices Document { get { return _Documents; } }
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.Markers")]
		public static MarkerServices Marker { get { return Markers; } }
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use Menus instead.")]
		public static MenuServices Menu { get { return Menus; } }
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.States")]
		public static StateServices State { get { return States; } }
		#endregion
	}
}
