/*
 * Keeps one combined delegate per SolriNexEventKey in _Handlers: every event's add and remove
 * accessors call AddHandler and RemoveHandler, and every raise method reads the delegate with
 * GetHandler, casts it to the event's type and calls it after the lock is released. Accessors of
 * events the host raises also name a host event group; EnsureVSEventGroup records it and, once
 * Start has supplied the DTE, HookGroup fetches the group's event object and wires it to the Raise
 * methods. Stop unwires the groups but keeps handlers and recorded names, so a later Start wires
 * them again.
 */
using System;
using System.Collections;
using EnvDTE;
using EnvDTE80;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.Events;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's event hub. Every event that plug-ins and services listen to passes through here:
	/// the host's own (builds, commands, debugger, documents, windows, the solution and its items),
	/// which Start hooks, and the core's own (editor, text, parsing, ...), which the core raises
	/// through the On... methods. Handlers are kept per event key, so RemoveHandlers can take a
	/// component's handlers off every event at once.
	/// </summary>
	public static class EventNexus
	{
		/// <summary>
		/// Keys of _Handlers, one per event. An event's accessors and its raise method must use the
		/// same key and the same delegate type, or the raise method's cast throws
		/// InvalidCastException; in this class the members serve as hashtable keys.
		/// </summary>
		public enum SolriNexEventKey
		{
			ActiveLanguageChanged,
			AfterCommandExecute,
			AfterParse,
			/// <summary>
			/// AfterCacheElementUpdate and BeforeCacheElementUpdate have no raise method of their
			/// own: OnCacheElementUpdate takes the key from its caller.
			/// </summary>
			AfterCacheElementUpdate,
			AfterPreprocessMacro,
			AfterSolutionClosing,
			AfterTextExpansion,
			AllTextFieldsCommitted,
			BeforeCommandExecute,
			BeforeParse,
			BeforeTextExpansion,
			BeforeSolutionClosing,
			BeginShutdown,
			BuildBegin,
			BuildDone,
			CaretMoved,
			ClipboardChanged,
			/// <summary>
			/// CommandExecuted and CommandExecuting are raised right after AfterCommandExecute and
			/// BeforeCommandExecute for the same host command, with args objects instead of raw
			/// parameters.
			/// </summary>
			CommandExecuted,
			CommandExecuting,
			DebuggerContextChanged,
			DebuggerEnterBreakMode,
			DebuggerEnterDesignMode,
			DebuggerEnterRunMode,
			DebuggerExceptionNotHandled,
			DebuggerExceptionThrown,
			DesignerActivated,
			DesignerDeactivated,
			DocumentActivated,
			DocumentClosing,
			DocumentDeactivated,
			DocumentExtensionChanged,
			DocumentLanguageChanged,
			DocumentOpened,
			DocumentOpening,
			DocumentRenamed,
			DocumentSaved,
			EditorCharacterCancelled,
			EditorCharacterTyped,
			EditorCharacterTyping,
			EditorContextMenuShowing,
			EditorFontChanged,
			EditorIdle,
			EditorMappingChanged,
			EditorMouseDoubleClick,
			EditorMouseDown,
			EditorMouseEnter,
			EditorMouseHover,
			EditorMouseLeave,
			EditorMouseMove,
			EditorMouseUp,
			EditorMouseWheel,
			EditorPaint,
			EditorPaintBackground,
			EditorPaintComment,
			EditorPaintForeground,
			EditorPaintLanguageElement,
			EditorPaintString,
			EditorPaintXmlDocComment,
			EditorScrolled,
			EditorSetCursor,
			EditorValidateClipRegion,
			EditorValidateLanguageElementClipRegion,
			BeforeCacheElementUpdate,
			/// <summary>
			/// FarCacheChanged and FarCacheInSync share OnFarCache, whose inSync flag picks the
			/// key.
			/// </summary>
			FarCacheChanged,
			FarCacheInSync,
			FeatureInvoked,
			FinalTextChangeCommit,
			FindDone,
			GetAvailableShortcuts,
			HookWindowCreate,
			ImportAdded,
			ImportRemoved,
			IntellisenseActivated,
			IntellisenseDeactivated,
			/// <summary>
			/// The Internal document keys carry the host's DocumentEvents with the host's delegate
			/// types; DocumentOpened, DocumentClosing, DocumentSaved and DocumentOpening are raised
			/// by the core's On... methods instead.
			/// </summary>
			InternalDocumentClosing,
			InternalDocumentOpened,
			InternalDocumentOpening,
			InternalDocumentSaved,
			/// <summary>
			/// Its handlers run before EditorFontChanged's for each font change; see
			/// OnEditorFontChanged.
			/// </summary>
			InternalEditorFontChanged,
			KeyDown,
			KeyPressed,
			KeyUp,
			LanguageElementActivated,
			LanguageOptionsChanged,
			LineChanged,
			LinkedIdentifierActivated,
			LinkedIdentifierChanged,
			LinkedIdentifierCommitted,
			LinkedIdentifierDeactivated,
			LinkedIdentifierDispose,
			LinkedIdentifierItemActivated,
			LinkedIdentifierItemDeactivated,
			MacrosRuntimeReset,
			MarkerCollected,
			MarkerDropped,
			MiscFileAdded,
			MiscFileRemoved,
			MiscFileRenamed,
			ModeChanged,
			OptionsChanged,
			OutputWindowPaneUpdated,
			ParserResumed,
			PopupMemberMenu,
			/// <summary>
			/// Raised by OnTextChanged after TextChanged, with the same args object.
			/// </summary>
			PostTextChanged,
			PreFilterKeyPressedEvent,
			PreTextChanged,
			PreliminaryTextChangeCommit,
			ProcessTemplateExpansion,
			ProjectItemLoaded,
			ProjectItemParsed,
			ProjectAdded,
			ProjectBuildBegin,
			ProjectBuildDone,
			ProjectItemAdded,
			ProjectItemRemoved,
			ProjectItemRenamed,
			ProjectRemoved,
			ProjectRenamed,
			ProjectSelectionChange,
			QuerySolutionClose,
			RedoExecuted,
			RedoExecuting,
			/// <summary>
			/// ReferenceAdded and ReferenceRemoved are both raised by RaiseReference, chosen by its
			/// flag.
			/// </summary>
			ReferenceAdded,
			ReferenceChanged,
			ReferenceRemoved,
			SelectionChanged,
			SetNewOptionPage,
			SmartTagHiding,
			SmartTagMenuHiding,
			SmartTagShowing,
			SolutionBuildDone,
			SolutionBuildStarting,
			SolutionConfigurationChanged,
			SolutionItemAdded,
			SolutionItemRemoved,
			SolutionItemRenamed,
			SolutionOpened,
			SolutionParsed,
			SolutionRenamed,
			StartupComplete,
			StructureChanged,
			TemplateUndoContextOpened,
			TemplateUndoContextClosing,
			TextBufferChanged,
			TextBufferChanging,
			TextBufferRemoved,
			TextChanged,
			TextDocumentActivated,
			TextDocumentDeactivated,
			TextExpansionsFinished,
			TextExpansionsStarted,
			TextFieldActivated,
			TextFieldChanged,
			TextFieldCommitted,
			TextFieldDeactivated,
			TextFieldDeleted,
			TextViewActivated,
			TextViewDeactivated,
			TipWindowActivated,
			TipWindowDeactivated,
			UndoExecuted,
			UndoExecuting,
			UndoActionExecuting,
			VisualStudioActivated,
			VisualStudioDeactivated,
			VsTextEditPaneBeforeDestroy,
			VsTextEditPaneCreate,
			VsTextEditPaneDestroy,
			WindowActivated,
			WindowClosing,
			WindowCreated,
			WindowMoved,
			ZenmeRixLoaded,
			ZenmeRixUnloading,
			/// <summary>
			/// These three use EventHandler&lt;T&gt;, so their handlers get a sender as well as the
			/// args.
			/// </summary>
			CodeIssuesChecked,
			FileChecked,
			ChangeChecked,
			BeforeTemplateExpand,
			AfterTemplateExpand,
			MenuShown,
			MenuHidden,
			MenuItemFocused,
			BeforeCheckRefactoringAvailability,
			AfterCheckRefactoringAvailability,
			BeforeAutoDeclare,
			GetAutoDeclareInfo
		}

		/// <summary>
		/// Guards _Handlers, _HookedGroups and _NeededGroups. Handlers are never called while it is
		/// held: GetHandler returns the delegate and the caller invokes it afterwards, so a slow
		/// handler does not block other threads that subscribe or raise.
		/// </summary>
		static readonly object _SyncRoot = new object();
		/// <summary>
		/// Maps a SolriNexEventKey to the combined delegate of its handlers; a key with no handlers
		/// is absent, so its lookup yields null.
		/// </summary>
		static Hashtable _Handlers = new Hashtable();
		/// <summary>
		/// Used as a set, each group name mapped to itself: the groups wired to the host since
		/// Start. Stop empties it.
		/// </summary>
		static Hashtable _HookedGroups = new Hashtable();
		/// <summary>
		/// Every group name ever asked for, kept across Stop, so Start wires all of them, including
		/// those asked for before the DTE was known.
		/// </summary>
		static ArrayList _NeededGroups = new ArrayList();
		/// <summary>
		/// Set by Start and cleared by Stop; IsStarted and every call into the host's event objects
		/// depend on it.
		/// </summary>
		static DTE _DTE;

		// The host's event objects are kept here, or the host would drop the sinks.
		static DTEEvents _DTEEvents;
		static DocumentEvents _DocumentEvents;
		static WindowEvents _WindowEvents;
		static SolutionEvents _SolutionEvents;
		static BuildEvents _BuildEvents;
		static CommandEvents _CommandEvents;
		static DebuggerEvents _DebuggerEvents;
		static FindEvents _FindEvents;
		static SelectionEvents _SelectionEvents;
		static OutputWindowEvents _OutputWindowEvents;
		static TextEditorEvents _TextEditorEvents;
		/// <summary>
		/// Three objects of one type, for solution items, miscellaneous files and project items,
		/// each wired to its own Raise methods by HookItems.
		/// </summary>
		static ProjectItemsEvents _SolutionItemsEvents;
		static ProjectItemsEvents _MiscFilesEvents;
		static ProjectItemsEvents _ProjectItemsEvents;

		#region Handlers
		/// <summary>
		/// Delegate.Combine appends, so a handler added twice runs twice per raise and needs two
		/// removes. The group is ensured after the lock is released, since EnsureVSEventGroup takes
		/// the lock itself and may call the host. E.g. the first BuildBegin handler added before
		/// Start only records BuildEvents; Start then wires it.
		/// </summary>
		static void AddHandler(SolriNexEventKey key, Delegate handler, string group)
		{
			if (handler == null)
				return;
			// For a key with no handlers the stored value is null, and Combine returns the handler
			// itself.
			lock (_SyncRoot)
				_Handlers[key] = Delegate.Combine((Delegate)_Handlers[key], handler);
			// A host event group is hooked once something listens to one of its events.
			if (group != null)
				EnsureVSEventGroup(group);
		}
		/// <summary>
		/// Delegate.Remove drops only the last occurrence, and leaves the list as it is when the
		/// handler is absent. The host group stays wired even when its last handler goes; only Stop
		/// unwires groups.
		/// </summary>
		static void RemoveHandler(SolriNexEventKey key, Delegate handler)
		{
			if (handler == null)
				return;
			lock (_SyncRoot)
			{
				// Nothing left: the key is dropped, so GetHandler returns null and the raise
				// methods skip the call.
				Delegate remaining = Delegate.Remove((Delegate)_Handlers[key], handler);
				if (remaining == null)
					_Handlers.Remove(key);
				else
					_Handlers[key] = remaining;
			}
		}
		/// <summary>
		/// Returns the delegate as it is now. Delegates are immutable, so a handler removed while a
		/// raise is running still runs in that raise, and one added meanwhile waits for the next
		/// raise.
		/// </summary>
		static Delegate GetHandler(SolriNexEventKey key)
		{
			lock (_SyncRoot)
				return (Delegate)_Handlers[key];
		}

		/// <summary>
		/// Takes the given handlers off every event. The table maps each handler to the number of
		/// times it was added (over all events), which is the number of times it is removed.
		/// </summary>
		public static void RemoveHandlers(Hashtable handlers)
		{
			if (handlers == null)
				return;
			lock (_SyncRoot)
			{
				// The keys are copied first because entries are removed from _Handlers inside the
				// loops, and a Hashtable can't be changed while it is being enumerated.
				SolriNexEventKey[] keys = new SolriNexEventKey[_Handlers.Count];
				_Handlers.Keys.CopyTo(keys, 0);
				foreach (DictionaryEntry entry in handlers)
				{
					Delegate handler = entry.Key as Delegate;
					if (handler == null)
						continue;
					// The value must be a boxed int or this cast throws. The count is spent over
					// all keys in Hashtable order: with h added twice to CaretMoved and once to
					// EditorIdle, a count of 3 removes all three, while a count of 2 leaves one,
					// on EditorIdle or CaretMoved depending on the key order.
					int count = (int)entry.Value;
					foreach (SolriNexEventKey key in keys)
					{
						// A key removed earlier reads back as null, which Contains treats as
						// holding nothing.
						while (count > 0 && Contains((Delegate)_Handlers[key], handler))
						{
							Delegate remaining = Delegate.Remove((Delegate)_Handlers[key], handler);
							if (remaining == null)
								_Handlers.Remove(key);
							else
								_Handlers[key] = remaining;
							count--;
						}
					}
				}
			}
		}
		/// <summary>
		/// Delegate.Equals compares target and method, so a new delegate built from the same object
		/// and method matches one added earlier.
		/// </summary>
		static bool Contains(Delegate list, Delegate handler)
		{
			if (list == null)
				return false;
			foreach (Delegate item in list.GetInvocationList())
				if (item.Equals(handler))
					return true;
			return false;
		}

		/// <summary>
		/// True while at least one handler is subscribed to
		/// EditorValidateLanguageElementClipRegion.
		/// </summary>
		public static bool EditorValidateLanguageElementClipRegionHasHandler
		{
			get { return GetHandler(SolriNexEventKey.EditorValidateLanguageElementClipRegion) != null; }
		}
		#endregion

		#region Start and stop
		/// <summary>
		/// True between Start and Stop.
		/// </summary>
		public static bool IsStarted
		{
			get { return _DTE != null; }
		}

		/// <summary>
		/// Connects the hub to the host. The groups of host events that have listeners, or that
		/// the loader asked for, are hooked now; the others when they get their first listener.
		/// </summary>
		public static void Start(DTE dte)
		{
			if (dte == null)
				throw new ArgumentNullException("dte");
			// A second Start without Stop throws, so no group's event object is fetched and wired
			// twice.
			if (IsStarted)
				throw new InvalidOperationException("The event nexus is already started.");
			// Set before any wiring, because HookGroup reads _DTE.Events.
			_DTE = dte;
			string[] groups;
			// The names are copied under the lock and wired outside it, as EnsureVSEventGroup
			// takes the lock itself and calls the host; the copy stays fixed while other threads
			// add names.
			lock (_SyncRoot)
				groups = (string[])_NeededGroups.ToArray(typeof(string));
			foreach (string group in groups)
				EnsureVSEventGroup(group);
		}

		public static void Stop()
		{
			if (!IsStarted)
				return;
			string[] groups;
			lock (_SyncRoot)
			{
				// The wired groups are taken and cleared under the lock; _NeededGroups and
				// _Handlers are kept, so a later Start wires the same groups for the same
				// handlers.
				groups = new string[_HookedGroups.Count];
				_HookedGroups.Keys.CopyTo(groups, 0);
				_HookedGroups.Clear();
			}
			foreach (string group in groups)
				HookGroup(group, false);
			// Cleared last: HookGroup reads _DTE.Events even when unwiring.
			_DTE = null;
		}

		/// <summary>
		/// Hooks the host's events of the named group (the name of the host's event object, such
		/// as "BuildEvents"), once. Before Start the group is remembered. A host that does not
		/// provide the group leaves its events silent.
		/// </summary>
		public static void EnsureVSEventGroup(string group)
		{
			if (String.IsNullOrEmpty(group))
				return;
			lock (_SyncRoot)
			{
				// Recorded whether started or not, so Start, and any Start after a Stop, wires the
				// group.
				if (!_NeededGroups.Contains(group))
					_NeededGroups.Add(group);
				// Before Start, or when the group is already wired, there is nothing more to do.
				if (_DTE == null || _HookedGroups.ContainsKey(group))
					return;
				// Marked as wired under the lock before HookGroup runs, so two threads can't wire
				// one group twice. The mark stays when wiring fails, so the group is not tried
				// again until Stop clears the marks.
				_HookedGroups[group] = group;
			}
			try
			{
				// An unknown name makes HookGroup return false; an exception from the host, such
				// as a failed Events2 cast, is caught and logged. Either way the group's events
				// never arrive, while their handlers stay subscribed.
				if (!HookGroup(group, true))
					Log.SendWarning("EventNexus: unknown event group \"{0}\".", group);
			}
			catch (Exception ex)
			{
				Log.SendWarning("EventNexus: the host does not provide the event group \"{0}\" ({1}).", group, ex.Message);
			}
		}

		/// <summary>
		/// With hook true, fetches the group's event object, stores it in its field and attaches
		/// the Raise methods; with false, detaches them and nulls the field. The null checks on the
		/// false path cover a group whose wiring failed before its field was set. Returns false
		/// only for a name no case matches.
		/// </summary>
		static bool HookGroup(string group, bool hook)
		{
			// Read on both paths, so _DTE must still be set when unwiring.
			Events events = _DTE.Events;
			switch (group)
			{
				// Startup complete, begin shutdown, IDE mode change and macros runtime reset.
				case "DTEEvents":
					if (hook)
					{
						_DTEEvents = events.DTEEvents;
						_DTEEvents.OnStartupComplete += RaiseStartupComplete;
						_DTEEvents.OnBeginShutdown += RaiseBeginShutdown;
						_DTEEvents.ModeChanged += RaiseModeChanged;
						_DTEEvents.OnMacrosRuntimeReset += RaiseMacrosRuntimeReset;
					}
					else if (_DTEEvents != null)
					{
						_DTEEvents.OnStartupComplete -= RaiseStartupComplete;
						_DTEEvents.OnBeginShutdown -= RaiseBeginShutdown;
						_DTEEvents.ModeChanged -= RaiseModeChanged;
						_DTEEvents.OnMacrosRuntimeReset -= RaiseMacrosRuntimeReset;
						_DTEEvents = null;
					}
					return true;
				case "DocumentEvents":
					if (hook)
					{
						// A null filter asks the host for the events of every document instead of
						// one; the window and text editor groups below do the same.
						_DocumentEvents = events.get_DocumentEvents(null);
						// The host's document events feed the Internal keys only; the core's own
						// DocumentOpened and its peers come through the On... methods.
						_DocumentEvents.DocumentOpening += RaiseInternalDocumentOpening;
						_DocumentEvents.DocumentOpened += RaiseInternalDocumentOpened;
						_DocumentEvents.DocumentClosing += RaiseInternalDocumentClosing;
						_DocumentEvents.DocumentSaved += RaiseInternalDocumentSaved;
					}
					else if (_DocumentEvents != null)
					{
						_DocumentEvents.DocumentOpening -= RaiseInternalDocumentOpening;
						_DocumentEvents.DocumentOpened -= RaiseInternalDocumentOpened;
						_DocumentEvents.DocumentClosing -= RaiseInternalDocumentClosing;
						_DocumentEvents.DocumentSaved -= RaiseInternalDocumentSaved;
						_DocumentEvents = null;
					}
					return true;
				// Window activation, closing, creation and moves.
				case "WindowEvents":
					if (hook)
					{
						_WindowEvents = events.get_WindowEvents(null);
						_WindowEvents.WindowActivated += RaiseWindowActivated;
						_WindowEvents.WindowClosing += RaiseWindowClosing;
						_WindowEvents.WindowCreated += RaiseWindowCreated;
						_WindowEvents.WindowMoved += RaiseWindowMoved;
					}
					else if (_WindowEvents != null)
					{
						_WindowEvents.WindowActivated -= RaiseWindowActivated;
						_WindowEvents.WindowClosing -= RaiseWindowClosing;
						_WindowEvents.WindowCreated -= RaiseWindowCreated;
						_WindowEvents.WindowMoved -= RaiseWindowMoved;
						_WindowEvents = null;
					}
					return true;
				// Solution open, close (before, after and the query), rename, and project add,
				// remove and rename.
				case "SolutionEvents":
					if (hook)
					{
						_SolutionEvents = events.SolutionEvents;
						_SolutionEvents.Opened += RaiseSolutionOpened;
						_SolutionEvents.BeforeClosing += RaiseBeforeSolutionClosing;
						_SolutionEvents.AfterClosing += RaiseAfterSolutionClosing;
						// The host's cancel flag reaches QuerySolutionClose handlers by ref.
						_SolutionEvents.QueryCloseSolution += RaiseQuerySolutionClose;
						_SolutionEvents.Renamed += RaiseSolutionRenamed;
						_SolutionEvents.ProjectAdded += RaiseProjectAdded;
						_SolutionEvents.ProjectRemoved += RaiseProjectRemoved;
						_SolutionEvents.ProjectRenamed += RaiseProjectRenamed;
					}
					else if (_SolutionEvents != null)
					{
						_SolutionEvents.Opened -= RaiseSolutionOpened;
						_SolutionEvents.BeforeClosing -= RaiseBeforeSolutionClosing;
						_SolutionEvents.AfterClosing -= RaiseAfterSolutionClosing;
						_SolutionEvents.QueryCloseSolution -= RaiseQuerySolutionClose;
						_SolutionEvents.Renamed -= RaiseSolutionRenamed;
						_SolutionEvents.ProjectAdded -= RaiseProjectAdded;
						_SolutionEvents.ProjectRemoved -= RaiseProjectRemoved;
						_SolutionEvents.ProjectRenamed -= RaiseProjectRenamed;
						_SolutionEvents = null;
					}
					return true;
				// The whole build's begin and done, and each project configuration's begin and
				// done.
				case "BuildEvents":
					if (hook)
					{
						_BuildEvents = events.BuildEvents;
						_BuildEvents.OnBuildBegin += RaiseBuildBegin;
						_BuildEvents.OnBuildDone += RaiseBuildDone;
						_BuildEvents.OnBuildProjConfigBegin += RaiseProjectBuildBegin;
						_BuildEvents.OnBuildProjConfigDone += RaiseProjectBuildDone;
					}
					else if (_BuildEvents != null)
					{
						_BuildEvents.OnBuildBegin -= RaiseBuildBegin;
						_BuildEvents.OnBuildDone -= RaiseBuildDone;
						_BuildEvents.OnBuildProjConfigBegin -= RaiseProjectBuildBegin;
						_BuildEvents.OnBuildProjConfigDone -= RaiseProjectBuildDone;
						_BuildEvents = null;
					}
					return true;
				// BeforeExecute and AfterExecute each feed two keys: first the raw handlers, then
				// the args-based ones.
				case "CommandEvents":
					if (hook)
					{
						_CommandEvents = events.get_CommandEvents("{00000000-0000-0000-0000-000000000000}", 0);
						_CommandEvents.BeforeExecute += RaiseBeforeExecute;
						_CommandEvents.AfterExecute += RaiseAfterExecute;
					}
					else if (_CommandEvents != null)
					{
						_CommandEvents.BeforeExecute -= RaiseBeforeExecute;
						_CommandEvents.AfterExecute -= RaiseAfterExecute;
						_CommandEvents = null;
					}
					return true;
				// Debugger mode changes, context changes, and exceptions thrown or not handled.
				case "DebuggerEvents":
					if (hook)
					{
						_DebuggerEvents = events.DebuggerEvents;
						_DebuggerEvents.OnEnterBreakMode += RaiseDebuggerEnterBreakMode;
						_DebuggerEvents.OnEnterRunMode += RaiseDebuggerEnterRunMode;
						_DebuggerEvents.OnEnterDesignMode += RaiseDebuggerEnterDesignMode;
						_DebuggerEvents.OnContextChanged += RaiseDebuggerContextChanged;
						_DebuggerEvents.OnExceptionThrown += RaiseDebuggerExceptionThrown;
						_DebuggerEvents.OnExceptionNotHandled += RaiseDebuggerExceptionNotHandled;
					}
					else if (_DebuggerEvents != null)
					{
						_DebuggerEvents.OnEnterBreakMode -= RaiseDebuggerEnterBreakMode;
						_DebuggerEvents.OnEnterRunMode -= RaiseDebuggerEnterRunMode;
						_DebuggerEvents.OnEnterDesignMode -= RaiseDebuggerEnterDesignMode;
						_DebuggerEvents.OnContextChanged -= RaiseDebuggerContextChanged;
						_DebuggerEvents.OnExceptionThrown -= RaiseDebuggerExceptionThrown;
						_DebuggerEvents.OnExceptionNotHandled -= RaiseDebuggerExceptionNotHandled;
						_DebuggerEvents = null;
					}
					return true;
				// FindDone only.
				case "FindEvents":
					if (hook)
					{
						_FindEvents = events.FindEvents;
						_FindEvents.FindDone += RaiseFindDone;
					}
					else if (_FindEvents != null)
					{
						_FindEvents.FindDone -= RaiseFindDone;
						_FindEvents = null;
					}
					return true;
				// The host's selection change is passed on under ProjectSelectionChange.
				case "SelectionEvents":
					if (hook)
					{
						_SelectionEvents = events.SelectionEvents;
						_SelectionEvents.OnChange += RaiseProjectSelectionChange;
					}
					else if (_SelectionEvents != null)
					{
						_SelectionEvents.OnChange -= RaiseProjectSelectionChange;
						_SelectionEvents = null;
					}
					return true;
				// PaneUpdated goes to OutputWindowPaneUpdated handlers with the pane.
				case "OutputWindowEvents":
					if (hook)
					{
						_OutputWindowEvents = events.get_OutputWindowEvents("");
						_OutputWindowEvents.PaneUpdated += RaiseOutputWindowPaneUpdated;
					}
					else if (_OutputWindowEvents != null)
					{
						_OutputWindowEvents.PaneUpdated -= RaiseOutputWindowPaneUpdated;
						_OutputWindowEvents = null;
					}
					return true;
				// LineChanged, whose int hint RaiseLineChanged casts to LineChangedHints.
				case "TextEditorEvents":
					if (hook)
					{
						_TextEditorEvents = events.get_TextEditorEvents(null);
						_TextEditorEvents.LineChanged += RaiseLineChanged;
					}
					else if (_TextEditorEvents != null)
					{
						_TextEditorEvents.LineChanged -= RaiseLineChanged;
						_TextEditorEvents = null;
					}
					return true;
				// The three item groups share HookItems and UnhookItems; each keeps its own field,
				// which unwiring sets to null.
				case "SolutionItemsEvents":
					if (hook)
						_SolutionItemsEvents = HookItems(events.SolutionItemsEvents, RaiseSolutionItemAdded, RaiseSolutionItemRemoved, RaiseSolutionItemRenamed);
					else
						_SolutionItemsEvents = UnhookItems(_SolutionItemsEvents, RaiseSolutionItemAdded, RaiseSolutionItemRemoved, RaiseSolutionItemRenamed);
					return true;
				case "MiscFilesEvents":
					if (hook)
						_MiscFilesEvents = HookItems(events.MiscFilesEvents, RaiseMiscFileAdded, RaiseMiscFileRemoved, RaiseMiscFileRenamed);
					else
						_MiscFilesEvents = UnhookItems(_MiscFilesEvents, RaiseMiscFileAdded, RaiseMiscFileRemoved, RaiseMiscFileRenamed);
					return true;
				case "ProjectItemsEvents":
					if (hook)
						_ProjectItemsEvents = HookItems(((Events2)events).ProjectItemsEvents, RaiseProjectItemAdded, RaiseProjectItemRemoved, RaiseProjectItemRenamed);
					else
						_ProjectItemsEvents = UnhookItems(_ProjectItemsEvents, RaiseProjectItemAdded, RaiseProjectItemRemoved, RaiseProjectItemRenamed);
					return true;
			}
			// No group by that name; nothing is wired.
			return false;
		}
		/// <summary>
		/// Attaches the three handlers and returns the same object, so the caller stores it in its
		/// field in one statement.
		/// </summary>
		static ProjectItemsEvents HookItems(ProjectItemsEvents items, _dispProjectItemsEvents_ItemAddedEventHandler added, _dispProjectItemsEvents_ItemRemovedEventHandler removed, _dispProjectItemsEvents_ItemRenamedEventHandler renamed)
		{
			items.ItemAdded += added;
			items.ItemRemoved += removed;
			items.ItemRenamed += renamed;
			return items;
		}
		/// <summary>
		/// Detaches only from a non-null object and always returns null, which the caller stores to
		/// clear its field.
		/// </summary>
		static ProjectItemsEvents UnhookItems(ProjectItemsEvents items, _dispProjectItemsEvents_ItemAddedEventHandler added, _dispProjectItemsEvents_ItemRemovedEventHandler removed, _dispProjectItemsEvents_ItemRenamedEventHandler renamed)
		{
			if (items != null)
			{
				items.ItemAdded -= added;
				items.ItemRemoved -= removed;
				items.ItemRenamed -= renamed;
			}
			return null;
		}
		#endregion

		#region The host's events
		/// <summary>
		/// For keys whose event type is DefaultHandler; a handler of any other type under such a
		/// key makes this cast throw.
		/// </summary>
		static void RaiseDefault(SolriNexEventKey key)
		{
			DefaultHandler handler = (DefaultHandler)GetHandler(key);
			if (handler != null)
				handler();
		}
		/// <summary>
		/// The host notifications without arguments (startup, shutdown, macros reset, solution open
		/// and close, selection change) all go through RaiseDefault.
		/// </summary>
		static void RaiseStartupComplete()
		{
			RaiseDefault(SolriNexEventKey.StartupComplete);
		}
		static void RaiseBeginShutdown()
		{
			RaiseDefault(SolriNexEventKey.BeginShutdown);
		}
		static void RaiseMacrosRuntimeReset()
		{
			RaiseDefault(SolriNexEventKey.MacrosRuntimeReset);
		}
		/// <summary>
		/// The host's mode is passed to ModeChanged handlers as received.
		/// </summary>
		static void RaiseModeChanged(vsIDEMode lastMode)
		{
			DTEModeChangedHandler handler = (DTEModeChangedHandler)GetHandler(SolriNexEventKey.ModeChanged);
			if (handler != null)
				handler(lastMode);
		}
		/// <summary>
		/// The host's raw document events pass through unchanged, with the host's own delegate
		/// types, to the Internal keys only.
		/// </summary>
		static void RaiseInternalDocumentOpening(string documentPath, bool readOnly)
		{
			_dispDocumentEvents_DocumentOpeningEventHandler handler = (_dispDocumentEvents_DocumentOpeningEventHandler)GetHandler(SolriNexEventKey.InternalDocumentOpening);
			if (handler != null)
				handler(documentPath, readOnly);
		}
		static void RaiseInternalDocumentOpened(EnvDTE.Document document)
		{
			_dispDocumentEvents_DocumentOpenedEventHandler handler = (_dispDocumentEvents_DocumentOpenedEventHandler)GetHandler(SolriNexEventKey.InternalDocumentOpened);
			if (handler != null)
				handler(document);
		}
		static void RaiseInternalDocumentClosing(EnvDTE.Document document)
		{
			_dispDocumentEvents_DocumentClosingEventHandler handler = (_dispDocumentEvents_DocumentClosingEventHandler)GetHandler(SolriNexEventKey.InternalDocumentClosing);
			if (handler != null)
				handler(document);
		}
		static void RaiseInternalDocumentSaved(EnvDTE.Document document)
		{
			_dispDocumentEvents_DocumentSavedEventHandler handler = (_dispDocumentEvents_DocumentSavedEventHandler)GetHandler(SolriNexEventKey.InternalDocumentSaved);
			if (handler != null)
				handler(document);
		}
		/// <summary>
		/// gotFocus and lostFocus are passed in the host's order.
		/// </summary>
		static void RaiseWindowActivated(Window gotFocus, Window lostFocus)
		{
			WindowActivatedHandler handler = (WindowActivatedHandler)GetHandler(SolriNexEventKey.WindowActivated);
			if (handler != null)
				handler(gotFocus, lostFocus);
		}
		/// <summary>
		/// Shared by WindowClosing and WindowCreated, which have the same handler type.
		/// </summary>
		static void RaiseWindow(SolriNexEventKey key, Window window)
		{
			WindowHandler handler = (WindowHandler)GetHandler(key);
			if (handler != null)
				handler(window);
		}
		static void RaiseWindowClosing(Window window)
		{
			RaiseWindow(SolriNexEventKey.WindowClosing, window);
		}
		static void RaiseWindowCreated(Window window)
		{
			RaiseWindow(SolriNexEventKey.WindowCreated, window);
		}
		static void RaiseWindowMoved(Window window, int top, int left, int width, int height)
		{
			WindowMovedHandler handler = (WindowMovedHandler)GetHandler(SolriNexEventKey.WindowMoved);
			if (handler != null)
				handler(window, left, top, width, height);
		}
		static void RaiseSolutionOpened()
		{
			RaiseDefault(SolriNexEventKey.SolutionOpened);
		}
		static void RaiseBeforeSolutionClosing()
		{
			RaiseDefault(SolriNexEventKey.BeforeSolutionClosing);
		}
		static void RaiseAfterSolutionClosing()
		{
			RaiseDefault(SolriNexEventKey.AfterSolutionClosing);
		}
		/// <summary>
		/// cancel is by ref: each handler sees what the previous one left, and the final value goes
		/// back to the host's query.
		/// </summary>
		static void RaiseQuerySolutionClose(ref bool cancel)
		{
			QueryCloseHandler handler = (QueryCloseHandler)GetHandler(SolriNexEventKey.QuerySolutionClose);
			if (handler != null)
				handler(ref cancel);
		}
		/// <summary>
		/// oldName is passed through as the host gives it.
		/// </summary>
		static void RaiseSolutionRenamed(string oldName)
		{
			RenamedHandler handler = (RenamedHandler)GetHandler(SolriNexEventKey.SolutionRenamed);
			if (handler != null)
				handler(oldName);
		}
		/// <summary>
		/// Shared by ProjectAdded and ProjectRemoved.
		/// </summary>
		static void RaiseProject(SolriNexEventKey key, Project project)
		{
			ProjectHandler handler = (ProjectHandler)GetHandler(key);
			if (handler != null)
				handler(project);
		}
		static void RaiseProjectAdded(Project project)
		{
			RaiseProject(SolriNexEventKey.ProjectAdded, project);
		}
		static void RaiseProjectRemoved(Project project)
		{
			RaiseProject(SolriNexEventKey.ProjectRemoved, project);
		}
		static void RaiseProjectRenamed(Project project, string oldName)
		{
			ProjectRenamedHandler handler = (ProjectRenamedHandler)GetHandler(SolriNexEventKey.ProjectRenamed);
			if (handler != null)
				handler(project, oldName);
		}
		/// <summary>
		/// BuildBegin and BuildDone share BuildEventHandler but keep separate keys.
		/// </summary>
		static void RaiseBuildBegin(vsBuildScope scope, vsBuildAction action)
		{
			BuildEventHandler handler = (BuildEventHandler)GetHandler(SolriNexEventKey.BuildBegin);
			if (handler != null)
				handler(scope, action);
		}
		static void RaiseBuildDone(vsBuildScope scope, vsBuildAction action)
		{
			BuildEventHandler handler = (BuildEventHandler)GetHandler(SolriNexEventKey.BuildDone);
			if (handler != null)
				handler(scope, action);
		}
		/// <summary>
		/// Per project configuration; the four strings pass through unchanged.
		/// </summary>
		static void RaiseProjectBuildBegin(string project, string projectConfig, string platform, string solutionConfig)
		{
			BuildProjectBeginHandler handler = (BuildProjectBeginHandler)GetHandler(SolriNexEventKey.ProjectBuildBegin);
			if (handler != null)
				handler(project, projectConfig, platform, solutionConfig);
		}
		static void RaiseProjectBuildDone(string project, string projectConfig, string platform, string solutionConfig, bool success)
		{
			BuildProjectDoneHandler handler = (BuildProjectDoneHandler)GetHandler(SolriNexEventKey.ProjectBuildDone);
			if (handler != null)
				handler(project, projectConfig, platform, solutionConfig, success);
		}
		/// <summary>
		/// A command about to run: the raw handlers first, then CommandExecuting. Either may
		/// cancel the host's own handling of the command.
		/// </summary>
		static void RaiseBeforeExecute(string guid, int id, object customIn, object customOut, ref bool cancelDefault)
		{
			BeforeExecuteEventHandler before = (BeforeExecuteEventHandler)GetHandler(SolriNexEventKey.BeforeCommandExecute);
			if (before != null)
				before(guid, id, customIn, customOut, ref cancelDefault);
			// The raw handlers get the host's flag by ref first, and the args start from what they
			// left; e.g. a raw handler that sets it true makes CancelDefault start true for
			// CommandExecuting handlers.
			CommandExecutingEventHandler handler = (CommandExecutingEventHandler)GetHandler(SolriNexEventKey.CommandExecuting);
			if (handler != null)
			{
				CommandExecutingEventArgs ea = new CommandExecutingEventArgs(guid, id, customIn, customOut, cancelDefault);
				handler(ea);
				// Copied back only when CommandExecuting has handlers; otherwise the raw handlers'
				// value is what the host gets.
				cancelDefault = ea.CancelDefault;
			}
		}
		/// <summary>
		/// Raw AfterCommandExecute handlers run before CommandExecuted handlers, which get a fresh
		/// args object per command.
		/// </summary>
		static void RaiseAfterExecute(string guid, int id, object customIn, object customOut)
		{
			AfterExecuteEventHandler after = (AfterExecuteEventHandler)GetHandler(SolriNexEventKey.AfterCommandExecute);
			if (after != null)
				after(guid, id, customIn, customOut);
			CommandExecutedEventHandler handler = (CommandExecutedEventHandler)GetHandler(SolriNexEventKey.CommandExecuted);
			if (handler != null)
				handler(new CommandExecutedEventArgs(guid, id, customIn, customOut));
		}
		static void RaiseDebuggerEnterBreakMode(dbgEventReason reason, ref dbgExecutionAction executionAction)
		{
			DebuggerEnterBreakModeHandler handler = (DebuggerEnterBreakModeHandler)GetHandler(SolriNexEventKey.DebuggerEnterBreakMode);
			// Without handlers the host's action is left untouched; otherwise the action left in
			// the args after all handlers goes back to the host.
			if (handler == null)
				return;
			DebuggerEnterBreakModeEventArgs ea = new DebuggerEnterBreakModeEventArgs(reason, executionAction);
			handler(ea);
			executionAction = ea.ExecutionAction;
		}
		/// <summary>
		/// Run and design mode each build a fresh args object holding only the reason.
		/// </summary>
		static void RaiseDebuggerEnterRunMode(dbgEventReason reason)
		{
			DebuggerEnterRunModeHandler handler = (DebuggerEnterRunModeHandler)GetHandler(SolriNexEventKey.DebuggerEnterRunMode);
			if (handler != null)
				handler(new DebuggerEnterModeEventArgs(reason));
		}
		static void RaiseDebuggerEnterDesignMode(dbgEventReason reason)
		{
			DebuggerEnterDesignModeHandler handler = (DebuggerEnterDesignModeHandler)GetHandler(SolriNexEventKey.DebuggerEnterDesignMode);
			if (handler != null)
				handler(new DebuggerEnterModeEventArgs(reason));
		}
		/// <summary>
		/// The four context objects pass through unchanged.
		/// </summary>
		static void RaiseDebuggerContextChanged(Process newProcess, Program newProgram, Thread newThread, StackFrame newStackFrame)
		{
			DebuggerContextChangedHandler handler = (DebuggerContextChangedHandler)GetHandler(SolriNexEventKey.DebuggerContextChanged);
			if (handler != null)
				handler(newProcess, newProgram, newThread, newStackFrame);
		}
		/// <summary>
		/// exceptionAction is passed by ref straight through, so the value the last handler leaves
		/// reaches the debugger; the not-handled case below works the same way.
		/// </summary>
		static void RaiseDebuggerExceptionThrown(string exceptionType, string name, int code, string description, ref dbgExceptionAction exceptionAction)
		{
			DebuggerExceptionThrownHandler handler = (DebuggerExceptionThrownHandler)GetHandler(SolriNexEventKey.DebuggerExceptionThrown);
			if (handler != null)
				handler(exceptionType, name, code, description, ref exceptionAction);
		}
		static void RaiseDebuggerExceptionNotHandled(string exceptionType, string name, int code, string description, ref dbgExceptionAction exceptionAction)
		{
			DebuggerExceptionNotHandledHandler handler = (DebuggerExceptionNotHandledHandler)GetHandler(SolriNexEventKey.DebuggerExceptionNotHandled);
			if (handler != null)
				handler(exceptionType, name, code, description, ref exceptionAction);
		}
		/// <summary>
		/// The find result and cancel flag pass through unchanged.
		/// </summary>
		static void RaiseFindDone(vsFindResult result, bool cancelled)
		{
			FindDoneHandler handler = (FindDoneHandler)GetHandler(SolriNexEventKey.FindDone);
			if (handler != null)
				handler(result, cancelled);
		}
		static void RaiseProjectSelectionChange()
		{
			RaiseDefault(SolriNexEventKey.ProjectSelectionChange);
		}
		static void RaiseOutputWindowPaneUpdated(OutputWindowPane pane)
		{
			OutputWindowPaneHandler handler = (OutputWindowPaneHandler)GetHandler(SolriNexEventKey.OutputWindowPaneUpdated);
			if (handler != null)
				handler(pane);
		}
		/// <summary>
		/// The host's hint arrives as an int and is cast to LineChangedHints for the handlers.
		/// </summary>
		static void RaiseLineChanged(EnvDTE.TextPoint startPoint, EnvDTE.TextPoint endPoint, int hint)
		{
			LineChangedHandler handler = (LineChangedHandler)GetHandler(SolriNexEventKey.LineChanged);
			if (handler != null)
				handler(startPoint, endPoint, (LineChangedHints)hint);
		}
		/// <summary>
		/// Shared by the add and remove keys of solution items, miscellaneous files and project
		/// items.
		/// </summary>
		static void RaiseProjectItem(SolriNexEventKey key, ProjectItem item)
		{
			ProjectItemHandler handler = (ProjectItemHandler)GetHandler(key);
			if (handler != null)
				handler(item);
		}
		/// <summary>
		/// The rename counterpart, passing the item's old name on.
		/// </summary>
		static void RaiseProjectItemRenamed(SolriNexEventKey key, ProjectItem item, string oldName)
		{
			ProjectItemRenamedHandler handler = (ProjectItemRenamedHandler)GetHandler(key);
			if (handler != null)
				handler(item, oldName);
		}
		/// <summary>
		/// Solution items and miscellaneous files differ only in the keys they raise.
		/// </summary>
		static void RaiseSolutionItemAdded(ProjectItem item)
		{
			RaiseProjectItem(SolriNexEventKey.SolutionItemAdded, item);
		}
		static void RaiseSolutionItemRemoved(ProjectItem item)
		{
			RaiseProjectItem(SolriNexEventKey.SolutionItemRemoved, item);
		}
		static void RaiseSolutionItemRenamed(ProjectItem item, string oldName)
		{
			RaiseProjectItemRenamed(SolriNexEventKey.SolutionItemRenamed, item, oldName);
		}
		static void RaiseMiscFileAdded(ProjectItem item)
		{
			RaiseProjectItem(SolriNexEventKey.MiscFileAdded, item);
		}
		static void RaiseMiscFileRemoved(ProjectItem item)
		{
			RaiseProjectItem(SolriNexEventKey.MiscFileRemoved, item);
		}
		static void RaiseMiscFileRenamed(ProjectItem item, string oldName)
		{
			RaiseProjectItemRenamed(SolriNexEventKey.MiscFileRenamed, item, oldName);
		}
		/// <summary>
		/// Options were committed or read again; the pages tell which.
		/// </summary>
		internal static void RaiseOptionsChanged(OptionsChangedEventArgs ea)
		{
			// The caller's args reach the handlers unchanged.
			OptionsChangedEventHandler handler = (OptionsChangedEventHandler)GetHandler(SolriNexEventKey.OptionsChanged);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// A reference added to or removed from a project (the C++ project engine tells of them).
		/// </summary>
		internal static void RaiseReference(bool added)
		{
			// Both keys hold ReferenceEventHandler; handlers get a new ReferenceEventArgs built
			// without arguments, so only the key tells added from removed.
			ReferenceEventHandler handler = (ReferenceEventHandler)GetHandler(added ? SolriNexEventKey.ReferenceAdded : SolriNexEventKey.ReferenceRemoved);
			if (handler != null)
				handler(new ReferenceEventArgs());
		}
		/// <summary>
		/// The host's project item add and remove go to their keys through RaiseProjectItem.
		/// </summary>
		internal static void RaiseProjectItemAdded(ProjectItem item)
		{
			RaiseProjectItem(SolriNexEventKey.ProjectItemAdded, item);
		}
		internal static void RaiseProjectItemRemoved(ProjectItem item)
		{
			RaiseProjectItem(SolriNexEventKey.ProjectItemRemoved, item);
		}
		/// <summary>
		/// A renamed item of a project; its file is renamed with it, so a document open on it is
		/// renamed too (DocumentRenamed, with the full paths).
		/// </summary>
		internal static void RaiseProjectItemRenamed(ProjectItem item, string oldName)
		{
			// ProjectItemRenamed handlers run first, whether or not DocumentRenamed has any.
			RaiseProjectItemRenamed(SolriNexEventKey.ProjectItemRenamed, item, oldName);
			DocumentRenamedEventHandler handler = (DocumentRenamedEventHandler)GetHandler(SolriNexEventKey.DocumentRenamed);
			// DocumentRenamed needs handlers and an item with at least one file.
			if (handler == null || item == null || item.FileCount == 0)
				return;
			// The item's file at index 1 is taken as the new path.
			string newPath = item.get_FileNames(1);
			// The old path is the new file's directory joined with oldName: new dir\B.cs and old
			// name A.cs give dir\A.cs. Path.Combine returns oldName itself when it is rooted.
			string oldPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(newPath), oldName);
			handler(new DocumentRenamedEventArgs(oldPath, newPath));
		}
		#endregion

		#region The core's events
		/// <summary>
		/// The source model's events (SourceModelServices raises them for the parser's model).
		/// </summary>
		public static void OnFarCache(bool inSync)
		{
			// inSync picks FarCacheInSync or FarCacheChanged; handlers get a null sender and
			// EventArgs.Empty.
			EventHandler handler = (EventHandler)GetHandler(inSync ? SolriNexEventKey.FarCacheInSync : SolriNexEventKey.FarCacheChanged);
			if (handler != null)
				handler(null, EventArgs.Empty);
		}
		/// <summary>
		/// The caller passes AfterCacheElementUpdate or BeforeCacheElementUpdate as the key.
		/// </summary>
		public static void OnCacheElementUpdate(SolriNexEventKey key, string fileName)
		{
			Delegate handler = GetHandler(key);
			// DynamicInvoke calls whatever delegate type is stored with the one args object, so a
			// handler type that can't take CacheElementUpdateEventArgs fails only at call time,
			// and a handler's exception arrives wrapped in TargetInvocationException.
			if (handler != null)
				handler.DynamicInvoke(new CacheElementUpdateEventArgs(fileName));
		}
		public static void OnAfterPreprocessMacro(string fileName, IDocument document, LanguageElement element)
		{
			AfterPreprocessMacroEventHandler handler = (AfterPreprocessMacroEventHandler)GetHandler(SolriNexEventKey.AfterPreprocessMacro);
			if (handler != null)
				handler(fileName, document, element);
		}
		/// <summary>
		/// Undo and redo, executing and executed, each raise one key with the caller's args object
		/// as is.
		/// </summary>
		public static void OnUndoExecuting(UndoExecutingEventArgs ea)
		{
			UndoExecutingEventHandler handler = (UndoExecutingEventHandler)GetHandler(SolriNexEventKey.UndoExecuting);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// The handlers share one args object, so what one sets the next one and the caller see.
		/// </summary>
		public static void OnUndoActionExecuting(DevExpress.ZenmeRix.Undo.UndoRedoActionExecutingEventArgs ea)
		{
			DevExpress.ZenmeRix.Undo.UndoRedoActionExecutingEventHandler handler = (DevExpress.ZenmeRix.Undo.UndoRedoActionExecutingEventHandler)GetHandler(SolriNexEventKey.UndoActionExecuting);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// The caller's args reach ClipboardChanged handlers unchanged.
		/// </summary>
		public static void OnClipboardChanged(ClipboardChangedEventArgs ea)
		{
			ClipboardChangedEventHandler handler = (ClipboardChangedEventHandler)GetHandler(SolriNexEventKey.ClipboardChanged);
			if (handler != null)
				handler(ea);
		}
		public static void OnUndoExecuted(UndoExecutedEventArgs ea)
		{
			UndoExecutedEventHandler handler = (UndoExecutedEventHandler)GetHandler(SolriNexEventKey.UndoExecuted);
			if (handler != null)
				handler(ea);
		}
		public static void OnRedoExecuting(RedoExecutingEventArgs ea)
		{
			RedoExecutingEventHandler handler = (RedoExecutingEventHandler)GetHandler(SolriNexEventKey.RedoExecuting);
			if (handler != null)
				handler(ea);
		}
		public static void OnRedoExecuted(RedoExecutedEventArgs ea)
		{
			RedoExecutedEventHandler handler = (RedoExecutedEventHandler)GetHandler(SolriNexEventKey.RedoExecuted);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Raised by the code issue checker each time the issues of a file are checked.
		/// </summary>
		public static void OnCodeIssuesChecked(object sender, CodeIssuesCheckedEventArgs ea)
		{
			EventHandler<CodeIssuesCheckedEventArgs> handler = (EventHandler<CodeIssuesCheckedEventArgs>)GetHandler(SolriNexEventKey.CodeIssuesChecked);
			if (handler != null)
				handler(sender, ea);
		}
		/// <summary>
		/// Raised by the code issue worker once a file's check is taken (not superseded by a later one).
		/// </summary>
		public static void OnFileChecked(object sender, CodeIssuesCheckedEventArgs ea)
		{
			EventHandler<CodeIssuesCheckedEventArgs> handler = (EventHandler<CodeIssuesCheckedEventArgs>)GetHandler(SolriNexEventKey.FileChecked);
			if (handler != null)
				handler(sender, ea);
		}
		/// <summary>
		/// Raised by the code issue worker once the files a change affects are found.
		/// </summary>
		public static void OnChangeChecked(object sender, ChangeCheckedEventArgs ea)
		{
			EventHandler<ChangeCheckedEventArgs> handler = (EventHandler<ChangeCheckedEventArgs>)GetHandler(SolriNexEventKey.ChangeChecked);
			if (handler != null)
				handler(sender, ea);
		}
		/// <summary>
		/// BeforeParse and AfterParse hand the caller's args to their handlers unchanged.
		/// </summary>
		public static void OnBeforeParse(BeforeParseEventArgs ea)
		{
			BeforeParseEventHandler handler = (BeforeParseEventHandler)GetHandler(SolriNexEventKey.BeforeParse);
			if (handler != null)
				handler(ea);
		}
		public static void OnAfterParse(AfterParseEventArgs ea)
		{
			AfterParseEventHandler handler = (AfterParseEventHandler)GetHandler(SolriNexEventKey.AfterParse);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Raised when the last batch of changes (SourceModelServices.EndUpdate) closes.
		/// </summary>
		public static void OnParserResumed()
		{
			// Called without arguments, like the other DefaultHandler raises.
			DefaultHandler handler = (DefaultHandler)GetHandler(SolriNexEventKey.ParserResumed);
			if (handler != null)
				handler();
		}
		public static void OnEditorIdle(EditorIdleEventArgs ea)
		{
			EditorIdleEventHandler handler = (EditorIdleEventHandler)GetHandler(SolriNexEventKey.EditorIdle);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Only logs the change as old -&gt; new (cause); no key carries it to handlers.
		/// </summary>
		public static void OnSolriNexStateChanged(SolriNexState oldState, SolriNexState newState, SolriNexStateCause cause)
		{
			Log.SendMsg("SolriNex state: {0} -> {1} ({2})", oldState, newState, cause);
		}
		/// <summary>
		/// Wraps the path and read-only flag in DocumentOpeningEventArgs, unlike
		/// InternalDocumentOpening, which passes them raw.
		/// </summary>
		public static void OnDocumentOpening(string documentPath, bool readOnly)
		{
			DocumentOpeningEventHandler handler = (DocumentOpeningEventHandler)GetHandler(SolriNexEventKey.DocumentOpening);
			if (handler != null)
				handler(new DocumentOpeningEventArgs(documentPath, readOnly));
		}
		/// <summary>
		/// Shared by DocumentOpened, DocumentClosing and DocumentSaved; each raise wraps the core's
		/// Document in fresh args.
		/// </summary>
		static void RaiseDocument(SolriNexEventKey key, Document document)
		{
			DocumentEventHandler handler = (DocumentEventHandler)GetHandler(key);
			if (handler != null)
				handler(new DocumentEventArgs(document));
		}
		public static void OnDocumentOpened(Document document)
		{
			RaiseDocument(SolriNexEventKey.DocumentOpened, document);
		}
		public static void OnDocumentClosing(Document document)
		{
			RaiseDocument(SolriNexEventKey.DocumentClosing, document);
		}
		public static void OnDocumentSaved(Document document)
		{
			RaiseDocument(SolriNexEventKey.DocumentSaved, document);
		}
		/// <summary>
		/// Activation and deactivation each wrap the view in a new TextViewEventArgs.
		/// </summary>
		public static void OnTextViewActivated(TextView view)
		{
			TextViewHandler handler = (TextViewHandler)GetHandler(SolriNexEventKey.TextViewActivated);
			if (handler != null)
				handler(new TextViewEventArgs(view));
		}
		public static void OnTextViewDeactivated(TextView view)
		{
			TextViewHandler handler = (TextViewHandler)GetHandler(SolriNexEventKey.TextViewDeactivated);
			if (handler != null)
				handler(new TextViewEventArgs(view));
		}
		/// <summary>
		/// Raised with the text document of a view that gains (or loses) the focus.
		/// </summary>
		public static void OnTextDocumentActivated(TextDocument document)
		{
			TextDocumentEventHandler handler = (TextDocumentEventHandler)GetHandler(SolriNexEventKey.TextDocumentActivated);
			// A null document is dropped even when handlers are subscribed.
			if (handler != null && document != null)
				handler(new TextDocumentEventArgs(document));
		}
		public static void OnTextDocumentDeactivated(TextDocument document)
		{
			TextDocumentEventHandler handler = (TextDocumentEventHandler)GetHandler(SolriNexEventKey.TextDocumentDeactivated);
			if (handler != null && document != null)
				handler(new TextDocumentEventArgs(document));
		}
		/// <summary>
		/// The core's own listeners (InternalEditorFontChanged) hear of a new font before the
		/// plug-ins do.
		/// </summary>
		public static void OnEditorFontChanged(EventArgs ea)
		{
			// Both lists get the same ea object, the Internal one first.
			SimpleEventHandler handler = (SimpleEventHandler)GetHandler(SolriNexEventKey.InternalEditorFontChanged);
			if (handler != null)
				handler(ea);
			handler = (SimpleEventHandler)GetHandler(SolriNexEventKey.EditorFontChanged);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Handlers get the caller's ea as is.
		/// </summary>
		public static void OnAllTextFieldsCommitted(EventArgs ea)
		{
			SimpleEventHandler handler = (SimpleEventHandler)GetHandler(SolriNexEventKey.AllTextFieldsCommitted);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Raised by a text document for each change of its buffer: TextChanged, then
		/// PostTextChanged.
		/// </summary>
		public static void OnTextChanged(TextChangedEventArgs ea)
		{
			// Both lists get the same args object, TextChanged first.
			TextChangedEventHandler handler = (TextChangedEventHandler)GetHandler(SolriNexEventKey.TextChanged);
			if (handler != null)
				handler(ea);
			handler = (TextChangedEventHandler)GetHandler(SolriNexEventKey.PostTextChanged);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// From here on most methods raise one key with the caller's args object unchanged; what a
		/// handler writes to it is seen by later handlers and by the caller, which holds the same
		/// object.
		/// </summary>
		public static void OnCaretMoved(CaretMovedEventArgs ea)
		{
			CaretMovedEventHandler handler = (CaretMovedEventHandler)GetHandler(SolriNexEventKey.CaretMoved);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// The three character events (cancelled, typed, typing) each have their own handler and
		/// args types.
		/// </summary>
		public static void OnEditorCharacterCancelled(EditorCharacterCancelledEventArgs ea)
		{
			EditorCharacterCancelledEventHandler handler = (EditorCharacterCancelledEventHandler)GetHandler(SolriNexEventKey.EditorCharacterCancelled);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorCharacterTyped(EditorCharacterTypedEventArgs ea)
		{
			EditorCharacterTypedEventHandler handler = (EditorCharacterTypedEventHandler)GetHandler(SolriNexEventKey.EditorCharacterTyped);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorCharacterTyping(EditorCharacterTypingEventArgs ea)
		{
			EditorCharacterTypingEventHandler handler = (EditorCharacterTypingEventHandler)GetHandler(SolriNexEventKey.EditorCharacterTyping);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Context menu showing and mapping changed pass the caller's args.
		/// </summary>
		public static void OnEditorContextMenuShowing(EditorContextMenuShowingEventArgs ea)
		{
			EditorContextMenuShowingEventHandler handler = (EditorContextMenuShowingEventHandler)GetHandler(SolriNexEventKey.EditorContextMenuShowing);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorMappingChanged(EditorMappingChangedEventArgs ea)
		{
			EditorMappingChangedEventHandler handler = (EditorMappingChangedEventHandler)GetHandler(SolriNexEventKey.EditorMappingChanged);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Mouse events: Enter, Hover and Leave use EditorEventArgs, the others
		/// EditorMouseEventArgs, each under its own key.
		/// </summary>
		public static void OnEditorMouseDoubleClick(EditorMouseEventArgs ea)
		{
			EditorMouseEventHandler handler = (EditorMouseEventHandler)GetHandler(SolriNexEventKey.EditorMouseDoubleClick);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorMouseDown(EditorMouseEventArgs ea)
		{
			EditorMouseEventHandler handler = (EditorMouseEventHandler)GetHandler(SolriNexEventKey.EditorMouseDown);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorMouseEnter(EditorEventArgs ea)
		{
			EditorEventHandler handler = (EditorEventHandler)GetHandler(SolriNexEventKey.EditorMouseEnter);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorMouseHover(EditorEventArgs ea)
		{
			EditorEventHandler handler = (EditorEventHandler)GetHandler(SolriNexEventKey.EditorMouseHover);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorMouseLeave(EditorEventArgs ea)
		{
			EditorEventHandler handler = (EditorEventHandler)GetHandler(SolriNexEventKey.EditorMouseLeave);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorMouseMove(EditorMouseEventArgs ea)
		{
			EditorMouseEventHandler handler = (EditorMouseEventHandler)GetHandler(SolriNexEventKey.EditorMouseMove);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorMouseUp(EditorMouseEventArgs ea)
		{
			EditorMouseEventHandler handler = (EditorMouseEventHandler)GetHandler(SolriNexEventKey.EditorMouseUp);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorMouseWheel(EditorMouseEventArgs ea)
		{
			EditorMouseEventHandler handler = (EditorMouseEventHandler)GetHandler(SolriNexEventKey.EditorMouseWheel);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// EditorPaint, EditorPaintBackground and EditorPaintForeground share
		/// EditorPaintEventHandler under their own keys; the args name the view, so a handler bound
		/// to one view compares ea.TextView, as CurvedCodeArrow does.
		/// </summary>
		public static void OnEditorPaint(EditorPaintEventArgs ea)
		{
			EditorPaintEventHandler handler = (EditorPaintEventHandler)GetHandler(SolriNexEventKey.EditorPaint);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorPaintBackground(EditorPaintEventArgs ea)
		{
			EditorPaintEventHandler handler = (EditorPaintEventHandler)GetHandler(SolriNexEventKey.EditorPaintBackground);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Comment, language element, string and XML doc comment paints share
		/// EditorPaintLanguageElementEventHandler under their own keys.
		/// </summary>
		public static void OnEditorPaintComment(EditorPaintLanguageElementEventArgs ea)
		{
			EditorPaintLanguageElementEventHandler handler = (EditorPaintLanguageElementEventHandler)GetHandler(SolriNexEventKey.EditorPaintComment);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorPaintForeground(EditorPaintEventArgs ea)
		{
			EditorPaintEventHandler handler = (EditorPaintEventHandler)GetHandler(SolriNexEventKey.EditorPaintForeground);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorPaintLanguageElement(EditorPaintLanguageElementEventArgs ea)
		{
			EditorPaintLanguageElementEventHandler handler = (EditorPaintLanguageElementEventHandler)GetHandler(SolriNexEventKey.EditorPaintLanguageElement);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorPaintString(EditorPaintLanguageElementEventArgs ea)
		{
			EditorPaintLanguageElementEventHandler handler = (EditorPaintLanguageElementEventHandler)GetHandler(SolriNexEventKey.EditorPaintString);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorPaintXmlDocComment(EditorPaintLanguageElementEventArgs ea)
		{
			EditorPaintLanguageElementEventHandler handler = (EditorPaintLanguageElementEventHandler)GetHandler(SolriNexEventKey.EditorPaintXmlDocComment);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Scroll and cursor events pass the caller's args.
		/// </summary>
		public static void OnEditorScrolled(EditorScrolledEventArgs ea)
		{
			EditorScrolledEventHandler handler = (EditorScrolledEventHandler)GetHandler(SolriNexEventKey.EditorScrolled);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorSetCursor(EditorSetCursorEventArgs ea)
		{
			EditorSetCursorEventHandler handler = (EditorSetCursorEventHandler)GetHandler(SolriNexEventKey.EditorSetCursor);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Two clip region checks with their own args types;
		/// EditorValidateLanguageElementClipRegionHasHandler tells whether the second has
		/// listeners.
		/// </summary>
		public static void OnEditorValidateClipRegion(EditorValidateClipRegionEventArgs ea)
		{
			EditorValidateClipRegionEventHandler handler = (EditorValidateClipRegionEventHandler)GetHandler(SolriNexEventKey.EditorValidateClipRegion);
			if (handler != null)
				handler(ea);
		}
		public static void OnEditorValidateLanguageElementClipRegion(EditorValidateLanguageElementClipRegionEventArgs ea)
		{
			EditorValidateLanguageElementClipRegionEventHandler handler = (EditorValidateLanguageElementClipRegionEventHandler)GetHandler(SolriNexEventKey.EditorValidateLanguageElementClipRegion);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// A Before and After pair without arguments, each a DefaultHandler.
		/// </summary>
		public static void OnBeforeCheckRefactoringAvailability()
		{
			DefaultHandler handler = (DefaultHandler)GetHandler(SolriNexEventKey.BeforeCheckRefactoringAvailability);
			if (handler != null)
				handler();
		}
		public static void OnAfterCheckRefactoringAvailability()
		{
			DefaultHandler handler = (DefaultHandler)GetHandler(SolriNexEventKey.AfterCheckRefactoringAvailability);
			if (handler != null)
				handler();
		}
		/// <summary>
		/// Template expansion, before and after, each with its own args type.
		/// </summary>
		public static void OnBeforeTemplateExpand(BeforeTemplateExpandEventArgs ea)
		{
			BeforeTemplateExpandEventHandler handler = (BeforeTemplateExpandEventHandler)GetHandler(SolriNexEventKey.BeforeTemplateExpand);
			if (handler != null)
				handler(ea);
		}
		public static void OnAfterTemplateExpand(AfterTemplateExpandEventArgs ea)
		{
			AfterTemplateExpandEventHandler handler = (AfterTemplateExpandEventHandler)GetHandler(SolriNexEventKey.AfterTemplateExpand);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// BeforeAutoDeclare and GetAutoDeclareInfo pass the caller's args.
		/// </summary>
		public static void OnBeforeAutoDeclare(BeforeAutoDeclareEventArgs ea)
		{
			BeforeAutoDeclareEventHandler handler = (BeforeAutoDeclareEventHandler)GetHandler(SolriNexEventKey.BeforeAutoDeclare);
			if (handler != null)
				handler(ea);
		}
		public static void OnGetAutoDeclareInfo(AutoDeclareInfoEventArgs ea)
		{
			GetAutoDeclareInfoEventHandler handler = (GetAutoDeclareInfoEventHandler)GetHandler(SolriNexEventKey.GetAutoDeclareInfo);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Reports a feature the user invoked by its category and name.
		/// </summary>
		public static void OnFeatureInvoked(string category, string name)
		{
			// Fills the other two arguments with Color.Empty and String.Empty.
			OnFeatureInvoked(new FeatureInvokedEventArgs(category, name, System.Drawing.Color.Empty, String.Empty));
		}
		public static void OnFeatureInvoked(FeatureInvokedEventArgs ea)
		{
			FeatureInvokedEventHandler handler = (FeatureInvokedEventHandler)GetHandler(SolriNexEventKey.FeatureInvoked);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// GetAvailableShortcuts passes the caller's args.
		/// </summary>
		public static void OnGetAvailableShortcuts(GetAvailableShortcutsEventArgs ea)
		{
			GetAvailableShortcutsEventHandler handler = (GetAvailableShortcutsEventHandler)GetHandler(SolriNexEventKey.GetAvailableShortcuts);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Linked identifier events: all but Committed use LinkedIdentifierEventHandler and
		/// LinkedIdentifierEventArgs.
		/// </summary>
		public static void OnLinkedIdentifierActivated(LinkedIdentifierEventArgs ea)
		{
			LinkedIdentifierEventHandler handler = (LinkedIdentifierEventHandler)GetHandler(SolriNexEventKey.LinkedIdentifierActivated);
			if (handler != null)
				handler(ea);
		}
		public static void OnLinkedIdentifierChanged(LinkedIdentifierEventArgs ea)
		{
			LinkedIdentifierEventHandler handler = (LinkedIdentifierEventHandler)GetHandler(SolriNexEventKey.LinkedIdentifierChanged);
			if (handler != null)
				handler(ea);
		}
		public static void OnLinkedIdentifierDeactivated(LinkedIdentifierEventArgs ea)
		{
			LinkedIdentifierEventHandler handler = (LinkedIdentifierEventHandler)GetHandler(SolriNexEventKey.LinkedIdentifierDeactivated);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// The text typed in a linked identifier is committed (passed on to its links).
		/// </summary>
		public static void OnLinkedIdentifierCommitted(LinkedIdentifierCommittedEventArgs ea)
		{
			// Committed has its own handler and args types.
			LinkedIdentifierCommittedEventHandler handler = (LinkedIdentifierCommittedEventHandler)GetHandler(SolriNexEventKey.LinkedIdentifierCommitted);
			if (handler != null)
				handler(ea);
		}
		public static void OnLinkedIdentifierDispose(LinkedIdentifierEventArgs ea)
		{
			LinkedIdentifierEventHandler handler = (LinkedIdentifierEventHandler)GetHandler(SolriNexEventKey.LinkedIdentifierDispose);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// One link of a linked identifier list takes the caret, or loses it.
		/// </summary>
		public static void OnLinkedIdentifierItemActivated(LinkedIdentifierEventArgs ea)
		{
			LinkedIdentifierEventHandler handler = (LinkedIdentifierEventHandler)GetHandler(SolriNexEventKey.LinkedIdentifierItemActivated);
			if (handler != null)
				handler(ea);
		}
		public static void OnLinkedIdentifierItemDeactivated(LinkedIdentifierEventArgs ea)
		{
			LinkedIdentifierEventHandler handler = (LinkedIdentifierEventHandler)GetHandler(SolriNexEventKey.LinkedIdentifierItemDeactivated);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// PopupMemberMenu passes the caller's args.
		/// </summary>
		public static void OnPopupMemberMenu(PopupMemberMenuEventArgs ea)
		{
			PopupMemberMenuEventHandler handler = (PopupMemberMenuEventHandler)GetHandler(SolriNexEventKey.PopupMemberMenu);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// KeyPressed and PreFilterKeyPressedEvent share a handler type and an args type under
		/// separate keys.
		/// </summary>
		public static void OnKeyPressed(KeyPressedEventArgs ea)
		{
			KeyPressedEventHandler handler = (KeyPressedEventHandler)GetHandler(SolriNexEventKey.KeyPressed);
			if (handler != null)
				handler(ea);
		}
		public static void OnPreFilterKeyPressedEvent(KeyPressedEventArgs ea)
		{
			KeyPressedEventHandler handler = (KeyPressedEventHandler)GetHandler(SolriNexEventKey.PreFilterKeyPressedEvent);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// ProcessTemplateExpansion passes the caller's args; what handlers change in them is seen
		/// by the caller.
		/// </summary>
		public static void OnProcessTemplateExpansion(ProcessTemplateExpansionEventArgs ea)
		{
			ProcessTemplateExpansionEventHandler handler = (ProcessTemplateExpansionEventHandler)GetHandler(SolriNexEventKey.ProcessTemplateExpansion);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// SelectionChanged passes the caller's args.
		/// </summary>
		public static void OnSelectionChanged(SelectionChangedEventArgs ea)
		{
			SelectionChangedEventHandler handler = (SelectionChangedEventHandler)GetHandler(SolriNexEventKey.SelectionChanged);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Smart tag hiding and menu hiding call their handlers without arguments.
		/// </summary>
		public static void OnSmartTagHiding()
		{
			SmartTagHidingEventHandler handler = (SmartTagHidingEventHandler)GetHandler(SolriNexEventKey.SmartTagHiding);
			if (handler != null)
				handler();
		}
		public static void OnSmartTagMenuHiding()
		{
			SmartTagMenuHidingEventHandler handler = (SmartTagMenuHidingEventHandler)GetHandler(SolriNexEventKey.SmartTagMenuHiding);
			if (handler != null)
				handler();
		}
		/// <summary>
		/// The solution build and configuration events are raised here by the core; their accessors
		/// name no host group.
		/// </summary>
		public static void OnSolutionBuildDone(SolutionBuildDoneEventArgs ea)
		{
			SolutionBuildDoneEventHandler handler = (SolutionBuildDoneEventHandler)GetHandler(SolriNexEventKey.SolutionBuildDone);
			if (handler != null)
				handler(ea);
		}
		public static void OnSolutionConfigurationChanged(SolutionConfigurationChangedEventArgs ea)
		{
			SolutionConfigurationChangedEventHandler handler = (SolutionConfigurationChangedEventHandler)GetHandler(SolriNexEventKey.SolutionConfigurationChanged);
			if (handler != null)
				handler(ea);
		}
		public static void OnSolutionBuildStarting(SolutionBuildStartingEventArgs ea)
		{
			SolutionBuildStartingEventHandler handler = (SolutionBuildStartingEventHandler)GetHandler(SolriNexEventKey.SolutionBuildStarting);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Handlers get a null sender and EventArgs.Empty.
		/// </summary>
		public static void OnSolutionParsed()
		{
			EventHandler handler = (EventHandler)GetHandler(SolriNexEventKey.SolutionParsed);
			if (handler != null)
				handler(null, EventArgs.Empty);
		}
		/// <summary>
		/// StructureChanged passes the caller's args.
		/// </summary>
		public static void OnStructureChanged(StructureChangedEventArgs ea)
		{
			StructureChangedEventHandler handler = (StructureChangedEventHandler)GetHandler(SolriNexEventKey.StructureChanged);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// Template undo context opened and closing, both without arguments.
		/// </summary>
		public static void OnTemplateUndoContextOpened()
		{
			DefaultHandler handler = (DefaultHandler)GetHandler(SolriNexEventKey.TemplateUndoContextOpened);
			if (handler != null)
				handler();
		}
		public static void OnTemplateUndoContextClosing()
		{
			DefaultHandler handler = (DefaultHandler)GetHandler(SolriNexEventKey.TemplateUndoContextClosing);
			if (handler != null)
				handler();
		}
		/// <summary>
		/// Text expansion before and after, then the started and finished pair without arguments.
		/// </summary>
		public static void OnBeforeTextExpansion(BeforeTextExpansionEventArgs ea)
		{
			BeforeTextExpansionEventHandler handler = (BeforeTextExpansionEventHandler)GetHandler(SolriNexEventKey.BeforeTextExpansion);
			if (handler != null)
				handler(ea);
		}
		public static void OnAfterTextExpansion(AfterTextExpansionEventArgs ea)
		{
			AfterTextExpansionEventHandler handler = (AfterTextExpansionEventHandler)GetHandler(SolriNexEventKey.AfterTextExpansion);
			if (handler != null)
				handler(ea);
		}
		public static void OnTextExpansionsFinished()
		{
			DefaultHandler handler = (DefaultHandler)GetHandler(SolriNexEventKey.TextExpansionsFinished);
			if (handler != null)
				handler();
		}
		/// <summary>
		/// The outermost of nested text expansions begins (TextExpansionsFinished ends it).
		/// </summary>
		public static void OnTextExpansionsStarted()
		{
			DefaultHandler handler = (DefaultHandler)GetHandler(SolriNexEventKey.TextExpansionsStarted);
			if (handler != null)
				handler();
		}
		/// <summary>
		/// The five text field events share TextFieldEventHandler under their own keys.
		/// </summary>
		public static void OnTextFieldActivated(TextFieldEventArgs ea)
		{
			TextFieldEventHandler handler = (TextFieldEventHandler)GetHandler(SolriNexEventKey.TextFieldActivated);
			if (handler != null)
				handler(ea);
		}
		public static void OnTextFieldChanged(TextFieldEventArgs ea)
		{
			TextFieldEventHandler handler = (TextFieldEventHandler)GetHandler(SolriNexEventKey.TextFieldChanged);
			if (handler != null)
				handler(ea);
		}
		public static void OnTextFieldCommitted(TextFieldEventArgs ea)
		{
			TextFieldEventHandler handler = (TextFieldEventHandler)GetHandler(SolriNexEventKey.TextFieldCommitted);
			if (handler != null)
				handler(ea);
		}
		public static void OnTextFieldDeactivated(TextFieldEventArgs ea)
		{
			TextFieldEventHandler handler = (TextFieldEventHandler)GetHandler(SolriNexEventKey.TextFieldDeactivated);
			if (handler != null)
				handler(ea);
		}
		public static void OnTextFieldDeleted(TextFieldEventArgs ea)
		{
			TextFieldEventHandler handler = (TextFieldEventHandler)GetHandler(SolriNexEventKey.TextFieldDeleted);
			if (handler != null)
				handler(ea);
		}
		/// <summary>
		/// The three pane events pass the window handle unchanged.
		/// </summary>
		public static void OnVsTextEditPaneBeforeDestroy(HWND handle)
		{
			VsTextEditPaneHandler handler = (VsTextEditPaneHandler)GetHandler(SolriNexEventKey.VsTextEditPaneBeforeDestroy);
			if (handler != null)
				handler(handle);
		}
		public static void OnVsTextEditPaneCreate(HWND handle)
		{
			VsTextEditPaneHandler handler = (VsTextEditPaneHandler)GetHandler(SolriNexEventKey.VsTextEditPaneCreate);
			if (handler != null)
				handler(handle);
		}
		public static void OnVsTextEditPaneDestroy(HWND handle)
		{
			VsTextEditPaneHandler handler = (VsTextEditPaneHandler)GetHandler(SolriNexEventKey.VsTextEditPaneDestroy);
			if (handler != null)
				handler(handle);
		}
		/// <summary>
		/// Loaded and unloading pass the caller's args.
		/// </summary>
		public static void OnZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
		{
			ZenmeRixLoadedEventHandler handler = (ZenmeRixLoadedEventHandler)GetHandler(SolriNexEventKey.ZenmeRixLoaded);
			if (handler != null)
				handler(ea);
		}
		public static void OnZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
		{
			ZenmeRixUnloadingEventHandler handler = (ZenmeRixUnloadingEventHandler)GetHandler(SolriNexEventKey.ZenmeRixUnloading);
			if (handler != null)
				handler(ea);
		}
		#endregion

		#region Events

		/// <summary>
		/// From here each event's accessors pair its key with AddHandler and RemoveHandler. The
		/// third argument names the host group that feeds the event; null means the core raises it
		/// through an On... or Raise method, so adding wires nothing. Removing never unwires a
		/// group.
		/// </summary>
		public static event SimpleEventHandler ActiveLanguageChanged
		{
			add { AddHandler(SolriNexEventKey.ActiveLanguageChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ActiveLanguageChanged, value); }
		}
		public static event AfterExecuteEventHandler AfterCommandExecute
		{
			// Adding wires CommandEvents; these handlers run before CommandExecuted's for the same
			// command.
			add { AddHandler(SolriNexEventKey.AfterCommandExecute, value, "CommandEvents"); }
			remove { RemoveHandler(SolriNexEventKey.AfterCommandExecute, value); }
		}
		public static event AfterParseEventHandler AfterParse
		{
			add { AddHandler(SolriNexEventKey.AfterParse, value, null); }
			remove { RemoveHandler(SolriNexEventKey.AfterParse, value); }
		}
		public static event AfterPreprocessMacroEventHandler AfterPreprocessMacro
		{
			add { AddHandler(SolriNexEventKey.AfterPreprocessMacro, value, null); }
			remove { RemoveHandler(SolriNexEventKey.AfterPreprocessMacro, value); }
		}
		public static event DefaultHandler AfterSolutionClosing
		{
			// Any SolutionEvents subscription wires the whole group, so all eight of its host
			// events are attached though only one may have handlers.
			add { AddHandler(SolriNexEventKey.AfterSolutionClosing, value, "SolutionEvents"); }
			remove { RemoveHandler(SolriNexEventKey.AfterSolutionClosing, value); }
		}
		public static event SimpleEventHandler AllTextFieldsCommitted
		{
			add { AddHandler(SolriNexEventKey.AllTextFieldsCommitted, value, null); }
			remove { RemoveHandler(SolriNexEventKey.AllTextFieldsCommitted, value); }
		}
		public static event BeforeExecuteEventHandler BeforeCommandExecute
		{
			// Handlers get the host's cancel flag by ref before CommandExecuting handlers run.
			add { AddHandler(SolriNexEventKey.BeforeCommandExecute, value, "CommandEvents"); }
			remove { RemoveHandler(SolriNexEventKey.BeforeCommandExecute, value); }
		}
		public static event BeforeParseEventHandler BeforeParse
		{
			add { AddHandler(SolriNexEventKey.BeforeParse, value, null); }
			remove { RemoveHandler(SolriNexEventKey.BeforeParse, value); }
		}
		public static event DefaultHandler BeforeSolutionClosing
		{
			add { AddHandler(SolriNexEventKey.BeforeSolutionClosing, value, "SolutionEvents"); }
			remove { RemoveHandler(SolriNexEventKey.BeforeSolutionClosing, value); }
		}
		public static event DefaultHandler BeginShutdown
		{
			// BeginShutdown wires DTEEvents; before Start the name is only recorded, and Start
			// wires it.
			add { AddHandler(SolriNexEventKey.BeginShutdown, value, "DTEEvents"); }
			remove { RemoveHandler(SolriNexEventKey.BeginShutdown, value); }
		}
		public static event BuildEventHandler BuildBegin
		{
			// BuildBegin and BuildDone wire BuildEvents and share a handler type.
			add { AddHandler(SolriNexEventKey.BuildBegin, value, "BuildEvents"); }
			remove { RemoveHandler(SolriNexEventKey.BuildBegin, value); }
		}
		public static event BuildEventHandler BuildDone
		{
			add { AddHandler(SolriNexEventKey.BuildDone, value, "BuildEvents"); }
			remove { RemoveHandler(SolriNexEventKey.BuildDone, value); }
		}
		public static event CaretMovedEventHandler CaretMoved
		{
			add { AddHandler(SolriNexEventKey.CaretMoved, value, null); }
			remove { RemoveHandler(SolriNexEventKey.CaretMoved, value); }
		}
		public static event ClipboardChangedEventHandler ClipboardChanged
		{
			add { AddHandler(SolriNexEventKey.ClipboardChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ClipboardChanged, value); }
		}
		public static event CommandExecutedEventHandler CommandExecuted
		{
			add { AddHandler(SolriNexEventKey.CommandExecuted, value, "CommandEvents"); }
			remove { RemoveHandler(SolriNexEventKey.CommandExecuted, value); }
		}
		public static event CommandExecutingEventHandler CommandExecuting
		{
			// A handler sets the args' CancelDefault to tell the host whether to run its own
			// handling; the value is copied back after all handlers.
			add { AddHandler(SolriNexEventKey.CommandExecuting, value, "CommandEvents"); }
			remove { RemoveHandler(SolriNexEventKey.CommandExecuting, value); }
		}
		public static event DebuggerContextChangedHandler DebuggerContextChanged
		{
			// The six debugger events all wire DebuggerEvents.
			add { AddHandler(SolriNexEventKey.DebuggerContextChanged, value, "DebuggerEvents"); }
			remove { RemoveHandler(SolriNexEventKey.DebuggerContextChanged, value); }
		}
		public static event DebuggerEnterBreakModeHandler DebuggerEnterBreakMode
		{
			// Handlers may change the args' ExecutionAction; the value left after all of them goes
			// back to the debugger.
			add { AddHandler(SolriNexEventKey.DebuggerEnterBreakMode, value, "DebuggerEvents"); }
			remove { RemoveHandler(SolriNexEventKey.DebuggerEnterBreakMode, value); }
		}
		public static event DebuggerEnterDesignModeHandler DebuggerEnterDesignMode
		{
			add { AddHandler(SolriNexEventKey.DebuggerEnterDesignMode, value, "DebuggerEvents"); }
			remove { RemoveHandler(SolriNexEventKey.DebuggerEnterDesignMode, value); }
		}
		public static event DebuggerEnterRunModeHandler DebuggerEnterRunMode
		{
			add { AddHandler(SolriNexEventKey.DebuggerEnterRunMode, value, "DebuggerEvents"); }
			remove { RemoveHandler(SolriNexEventKey.DebuggerEnterRunMode, value); }
		}
		public static event DebuggerExceptionNotHandledHandler DebuggerExceptionNotHandled
		{
			add { AddHandler(SolriNexEventKey.DebuggerExceptionNotHandled, value, "DebuggerEvents"); }
			remove { RemoveHandler(SolriNexEventKey.DebuggerExceptionNotHandled, value); }
		}
		public static event DebuggerExceptionThrownHandler DebuggerExceptionThrown
		{
			add { AddHandler(SolriNexEventKey.DebuggerExceptionThrown, value, "DebuggerEvents"); }
			remove { RemoveHandler(SolriNexEventKey.DebuggerExceptionThrown, value); }
		}
		public static event DesignerHandler DesignerActivated
		{
			add { AddHandler(SolriNexEventKey.DesignerActivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.DesignerActivated, value); }
		}
		public static event DesignerHandler DesignerDeactivated
		{
			add { AddHandler(SolriNexEventKey.DesignerDeactivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.DesignerDeactivated, value); }
		}
		public static event DocumentEventHandler DocumentActivated
		{
			add { AddHandler(SolriNexEventKey.DocumentActivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.DocumentActivated, value); }
		}
		public static event DocumentEventHandler DocumentClosing
		{
			add { AddHandler(SolriNexEventKey.DocumentClosing, value, null); }
			remove { RemoveHandler(SolriNexEventKey.DocumentClosing, value); }
		}
		public static event DocumentEventHandler DocumentDeactivated
		{
			add { AddHandler(SolriNexEventKey.DocumentDeactivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.DocumentDeactivated, value); }
		}
		public static event DocumentExtensionChangedHandler DocumentExtensionChanged
		{
			add { AddHandler(SolriNexEventKey.DocumentExtensionChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.DocumentExtensionChanged, value); }
		}
		public static event DocumentLanguageChangedHandler DocumentLanguageChanged
		{
			add { AddHandler(SolriNexEventKey.DocumentLanguageChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.DocumentLanguageChanged, value); }
		}
		public static event DocumentEventHandler DocumentOpened
		{
			// Raised by OnDocumentOpened with the core's Document; the host's own opened event
			// goes to InternalDocumentOpened.
			add { AddHandler(SolriNexEventKey.DocumentOpened, value, null); }
			remove { RemoveHandler(SolriNexEventKey.DocumentOpened, value); }
		}
		public static event DocumentOpeningEventHandler DocumentOpening
		{
			// Raised by OnDocumentOpening with its arguments wrapped in args.
			add { AddHandler(SolriNexEventKey.DocumentOpening, value, null); }
			remove { RemoveHandler(SolriNexEventKey.DocumentOpening, value); }
		}
		public static event DocumentRenamedEventHandler DocumentRenamed
		{
			// Wires ProjectItemsEvents because RaiseProjectItemRenamed, which that group feeds, is
			// what raises DocumentRenamed.
			add { AddHandler(SolriNexEventKey.DocumentRenamed, value, "ProjectItemsEvents"); }
			remove { RemoveHandler(SolriNexEventKey.DocumentRenamed, value); }
		}
		public static event DocumentEventHandler DocumentSaved
		{
			// Raised by OnDocumentSaved.
			add { AddHandler(SolriNexEventKey.DocumentSaved, value, null); }
			remove { RemoveHandler(SolriNexEventKey.DocumentSaved, value); }
		}
		public static event EditorCharacterCancelledEventHandler EditorCharacterCancelled
		{
			add { AddHandler(SolriNexEventKey.EditorCharacterCancelled, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorCharacterCancelled, value); }
		}
		public static event EditorCharacterTypedEventHandler EditorCharacterTyped
		{
			add { AddHandler(SolriNexEventKey.EditorCharacterTyped, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorCharacterTyped, value); }
		}
		public static event EditorCharacterTypingEventHandler EditorCharacterTyping
		{
			add { AddHandler(SolriNexEventKey.EditorCharacterTyping, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorCharacterTyping, value); }
		}
		public static event EditorContextMenuShowingEventHandler EditorContextMenuShowing
		{
			add { AddHandler(SolriNexEventKey.EditorContextMenuShowing, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorContextMenuShowing, value); }
		}
		public static event SimpleEventHandler EditorFontChanged
		{
			// Runs after InternalEditorFontChanged for the same change.
			add { AddHandler(SolriNexEventKey.EditorFontChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorFontChanged, value); }
		}
		public static event EditorIdleEventHandler EditorIdle
		{
			add { AddHandler(SolriNexEventKey.EditorIdle, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorIdle, value); }
		}
		public static event EditorMappingChangedEventHandler EditorMappingChanged
		{
			add { AddHandler(SolriNexEventKey.EditorMappingChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorMappingChanged, value); }
		}
		public static event EditorMouseEventHandler EditorMouseDoubleClick
		{
			add { AddHandler(SolriNexEventKey.EditorMouseDoubleClick, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorMouseDoubleClick, value); }
		}
		public static event EditorMouseEventHandler EditorMouseDown
		{
			add { AddHandler(SolriNexEventKey.EditorMouseDown, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorMouseDown, value); }
		}
		public static event EditorEventHandler EditorMouseEnter
		{
			add { AddHandler(SolriNexEventKey.EditorMouseEnter, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorMouseEnter, value); }
		}
		public static event EditorEventHandler EditorMouseHover
		{
			add { AddHandler(SolriNexEventKey.EditorMouseHover, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorMouseHover, value); }
		}
		public static event EditorEventHandler EditorMouseLeave
		{
			add { AddHandler(SolriNexEventKey.EditorMouseLeave, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorMouseLeave, value); }
		}
		public static event EditorMouseEventHandler EditorMouseMove
		{
			add { AddHandler(SolriNexEventKey.EditorMouseMove, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorMouseMove, value); }
		}
		public static event EditorMouseEventHandler EditorMouseUp
		{
			add { AddHandler(SolriNexEventKey.EditorMouseUp, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorMouseUp, value); }
		}
		public static event EditorMouseEventHandler EditorMouseWheel
		{
			add { AddHandler(SolriNexEventKey.EditorMouseWheel, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorMouseWheel, value); }
		}
		public static event EditorPaintEventHandler EditorPaint
		{
			add { AddHandler(SolriNexEventKey.EditorPaint, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorPaint, value); }
		}
		public static event EditorPaintEventHandler EditorPaintBackground
		{
			add { AddHandler(SolriNexEventKey.EditorPaintBackground, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorPaintBackground, value); }
		}
		public static event EditorPaintLanguageElementEventHandler EditorPaintComment
		{
			add { AddHandler(SolriNexEventKey.EditorPaintComment, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorPaintComment, value); }
		}
		public static event EditorPaintEventHandler EditorPaintForeground
		{
			// A CurvedCodeArrow subscribes here while shown.
			add { AddHandler(SolriNexEventKey.EditorPaintForeground, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorPaintForeground, value); }
		}
		public static event EditorPaintLanguageElementEventHandler EditorPaintLanguageElement
		{
			add { AddHandler(SolriNexEventKey.EditorPaintLanguageElement, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorPaintLanguageElement, value); }
		}
		public static event EditorPaintLanguageElementEventHandler EditorPaintString
		{
			add { AddHandler(SolriNexEventKey.EditorPaintString, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorPaintString, value); }
		}
		public static event EditorPaintLanguageElementEventHandler EditorPaintXmlDocComment
		{
			add { AddHandler(SolriNexEventKey.EditorPaintXmlDocComment, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorPaintXmlDocComment, value); }
		}
		public static event EditorScrolledEventHandler EditorScrolled
		{
			add { AddHandler(SolriNexEventKey.EditorScrolled, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorScrolled, value); }
		}
		public static event EditorSetCursorEventHandler EditorSetCursor
		{
			add { AddHandler(SolriNexEventKey.EditorSetCursor, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorSetCursor, value); }
		}
		public static event EditorValidateClipRegionEventHandler EditorValidateClipRegion
		{
			add { AddHandler(SolriNexEventKey.EditorValidateClipRegion, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorValidateClipRegion, value); }
		}
		public static event EditorValidateLanguageElementClipRegionEventHandler EditorValidateLanguageElementClipRegion
		{
			// EditorValidateLanguageElementClipRegionHasHandler reports whether this list is
			// non-empty.
			add { AddHandler(SolriNexEventKey.EditorValidateLanguageElementClipRegion, value, null); }
			remove { RemoveHandler(SolriNexEventKey.EditorValidateLanguageElementClipRegion, value); }
		}
		public static event AfterCacheElementUpdateEventHandler AfterCacheElementUpdate
		{
			// Raised through OnCacheElementUpdate with DynamicInvoke, so the handler type must
			// take one CacheElementUpdateEventArgs.
			add { AddHandler(SolriNexEventKey.AfterCacheElementUpdate, value, null); }
			remove { RemoveHandler(SolriNexEventKey.AfterCacheElementUpdate, value); }
		}
		public static event BeforeCacheElementUpdateEventHandler BeforeCacheElementUpdate
		{
			add { AddHandler(SolriNexEventKey.BeforeCacheElementUpdate, value, null); }
			remove { RemoveHandler(SolriNexEventKey.BeforeCacheElementUpdate, value); }
		}
		public static event ProjectItemLoadedEventHandler ProjectItemLoaded
		{
			add { AddHandler(SolriNexEventKey.ProjectItemLoaded, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ProjectItemLoaded, value); }
		}
		public static event ProjectItemParsedEventHandler ProjectItemParsed
		{
			add { AddHandler(SolriNexEventKey.ProjectItemParsed, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ProjectItemParsed, value); }
		}
		public static event EventHandler FarCacheChanged
		{
			// Raised by OnFarCache when inSync is false; FarCacheInSync below when it is true.
			add { AddHandler(SolriNexEventKey.FarCacheChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.FarCacheChanged, value); }
		}
		public static event EventHandler FarCacheInSync
		{
			add { AddHandler(SolriNexEventKey.FarCacheInSync, value, null); }
			remove { RemoveHandler(SolriNexEventKey.FarCacheInSync, value); }
		}
		public static event AccessibleEventHandler MenuShown
		{
			// MenuShown and MenuHidden pass one IAccessible; MenuItemFocused passes a parent and a
			// child.
			add { AddHandler(SolriNexEventKey.MenuShown, value, null); }
			remove { RemoveHandler(SolriNexEventKey.MenuShown, value); }
		}
		public static event AccessibleEventHandler MenuHidden
		{
			add { AddHandler(SolriNexEventKey.MenuHidden, value, null); }
			remove { RemoveHandler(SolriNexEventKey.MenuHidden, value); }
		}
		public static event AccessibleChildEventHandler MenuItemFocused
		{
			add { AddHandler(SolriNexEventKey.MenuItemFocused, value, null); }
			remove { RemoveHandler(SolriNexEventKey.MenuItemFocused, value); }
		}
		public static event DefaultHandler BeforeCheckRefactoringAvailability
		{
			add { AddHandler(SolriNexEventKey.BeforeCheckRefactoringAvailability, value, null); }
			remove { RemoveHandler(SolriNexEventKey.BeforeCheckRefactoringAvailability, value); }
		}
		public static event DefaultHandler AfterCheckRefactoringAvailability
		{
			add { AddHandler(SolriNexEventKey.AfterCheckRefactoringAvailability, value, null); }
			remove { RemoveHandler(SolriNexEventKey.AfterCheckRefactoringAvailability, value); }
		}
		public static event BeforeTemplateExpandEventHandler BeforeTemplateExpand
		{
			add { AddHandler(SolriNexEventKey.BeforeTemplateExpand, value, null); }
			remove { RemoveHandler(SolriNexEventKey.BeforeTemplateExpand, value); }
		}
		public static event AfterTemplateExpandEventHandler AfterTemplateExpand
		{
			add { AddHandler(SolriNexEventKey.AfterTemplateExpand, value, null); }
			remove { RemoveHandler(SolriNexEventKey.AfterTemplateExpand, value); }
		}
		public static event BeforeAutoDeclareEventHandler BeforeAutoDeclare
		{
			add { AddHandler(SolriNexEventKey.BeforeAutoDeclare, value, null); }
			remove { RemoveHandler(SolriNexEventKey.BeforeAutoDeclare, value); }
		}
		public static event GetAutoDeclareInfoEventHandler GetAutoDeclareInfo
		{
			add { AddHandler(SolriNexEventKey.GetAutoDeclareInfo, value, null); }
			remove { RemoveHandler(SolriNexEventKey.GetAutoDeclareInfo, value); }
		}
		public static event FeatureInvokedEventHandler FeatureInvoked
		{
			// OnFeatureInvoked raises it, either with args built from a category and a name or
			// with the caller's args.
			add { AddHandler(SolriNexEventKey.FeatureInvoked, value, null); }
			remove { RemoveHandler(SolriNexEventKey.FeatureInvoked, value); }
		}
		public static event TextChangeCommitEventHandler FinalTextChangeCommit
		{
			add { AddHandler(SolriNexEventKey.FinalTextChangeCommit, value, null); }
			remove { RemoveHandler(SolriNexEventKey.FinalTextChangeCommit, value); }
		}
		public static event FindDoneHandler FindDone
		{
			// Wires FindEvents.
			add { AddHandler(SolriNexEventKey.FindDone, value, "FindEvents"); }
			remove { RemoveHandler(SolriNexEventKey.FindDone, value); }
		}
		public static event GetAvailableShortcutsEventHandler GetAvailableShortcuts
		{
			add { AddHandler(SolriNexEventKey.GetAvailableShortcuts, value, null); }
			remove { RemoveHandler(SolriNexEventKey.GetAvailableShortcuts, value); }
		}
		public static event HookWindowEventHandler HookWindowCreate
		{
			add { AddHandler(SolriNexEventKey.HookWindowCreate, value, null); }
			remove { RemoveHandler(SolriNexEventKey.HookWindowCreate, value); }
		}
		public static event ImportEventHandler ImportAdded
		{
			add { AddHandler(SolriNexEventKey.ImportAdded, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ImportAdded, value); }
		}
		public static event ImportEventHandler ImportRemoved
		{
			add { AddHandler(SolriNexEventKey.ImportRemoved, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ImportRemoved, value); }
		}
		public static event DefaultHandler IntellisenseActivated
		{
			add { AddHandler(SolriNexEventKey.IntellisenseActivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.IntellisenseActivated, value); }
		}
		public static event DefaultHandler IntellisenseDeactivated
		{
			add { AddHandler(SolriNexEventKey.IntellisenseDeactivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.IntellisenseDeactivated, value); }
		}
		public static event _dispDocumentEvents_DocumentClosingEventHandler InternalDocumentClosing
		{
			// The four Internal document events wire DocumentEvents and use the host's delegate
			// types, so handlers get the host's document object.
			add { AddHandler(SolriNexEventKey.InternalDocumentClosing, value, "DocumentEvents"); }
			remove { RemoveHandler(SolriNexEventKey.InternalDocumentClosing, value); }
		}
		public static event _dispDocumentEvents_DocumentOpenedEventHandler InternalDocumentOpened
		{
			add { AddHandler(SolriNexEventKey.InternalDocumentOpened, value, "DocumentEvents"); }
			remove { RemoveHandler(SolriNexEventKey.InternalDocumentOpened, value); }
		}
		public static event _dispDocumentEvents_DocumentOpeningEventHandler InternalDocumentOpening
		{
			add { AddHandler(SolriNexEventKey.InternalDocumentOpening, value, "DocumentEvents"); }
			remove { RemoveHandler(SolriNexEventKey.InternalDocumentOpening, value); }
		}
		public static event _dispDocumentEvents_DocumentSavedEventHandler InternalDocumentSaved
		{
			add { AddHandler(SolriNexEventKey.InternalDocumentSaved, value, "DocumentEvents"); }
			remove { RemoveHandler(SolriNexEventKey.InternalDocumentSaved, value); }
		}
		public static event SimpleEventHandler InternalEditorFontChanged
		{
			// Runs before EditorFontChanged for the same change.
			add { AddHandler(SolriNexEventKey.InternalEditorFontChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.InternalEditorFontChanged, value); }
		}
		public static event KeyDownEventHandler KeyDown
		{
			add { AddHandler(SolriNexEventKey.KeyDown, value, null); }
			remove { RemoveHandler(SolriNexEventKey.KeyDown, value); }
		}
		public static event KeyPressedEventHandler KeyPressed
		{
			add { AddHandler(SolriNexEventKey.KeyPressed, value, null); }
			remove { RemoveHandler(SolriNexEventKey.KeyPressed, value); }
		}
		public static event KeyUpEventHandler KeyUp
		{
			add { AddHandler(SolriNexEventKey.KeyUp, value, null); }
			remove { RemoveHandler(SolriNexEventKey.KeyUp, value); }
		}
		public static event LanguageElementActivatedEventHandler LanguageElementActivated
		{
			add { AddHandler(SolriNexEventKey.LanguageElementActivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.LanguageElementActivated, value); }
		}
		public static event LanguageOptionsChangedEventHandler LanguageOptionsChanged
		{
			add { AddHandler(SolriNexEventKey.LanguageOptionsChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.LanguageOptionsChanged, value); }
		}
		public static event LineChangedHandler LineChanged
		{
			// Wires TextEditorEvents; handlers get the hint already cast to LineChangedHints.
			add { AddHandler(SolriNexEventKey.LineChanged, value, "TextEditorEvents"); }
			remove { RemoveHandler(SolriNexEventKey.LineChanged, value); }
		}
		public static event LinkedIdentifierEventHandler LinkedIdentifierActivated
		{
			add { AddHandler(SolriNexEventKey.LinkedIdentifierActivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.LinkedIdentifierActivated, value); }
		}
		public static event LinkedIdentifierEventHandler LinkedIdentifierChanged
		{
			add { AddHandler(SolriNexEventKey.LinkedIdentifierChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.LinkedIdentifierChanged, value); }
		}
		public static event LinkedIdentifierEventHandler LinkedIdentifierDeactivated
		{
			add { AddHandler(SolriNexEventKey.LinkedIdentifierDeactivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.LinkedIdentifierDeactivated, value); }
		}
		public static event LinkedIdentifierCommittedEventHandler LinkedIdentifierCommitted
		{
			add { AddHandler(SolriNexEventKey.LinkedIdentifierCommitted, value, null); }
			remove { RemoveHandler(SolriNexEventKey.LinkedIdentifierCommitted, value); }
		}
		public static event LinkedIdentifierEventHandler LinkedIdentifierDispose
		{
			add { AddHandler(SolriNexEventKey.LinkedIdentifierDispose, value, null); }
			remove { RemoveHandler(SolriNexEventKey.LinkedIdentifierDispose, value); }
		}
		public static event LinkedIdentifierEventHandler LinkedIdentifierItemActivated
		{
			add { AddHandler(SolriNexEventKey.LinkedIdentifierItemActivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.LinkedIdentifierItemActivated, value); }
		}
		public static event LinkedIdentifierEventHandler LinkedIdentifierItemDeactivated
		{
			add { AddHandler(SolriNexEventKey.LinkedIdentifierItemDeactivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.LinkedIdentifierItemDeactivated, value); }
		}
		public static event DefaultHandler MacrosRuntimeReset
		{
			// Wires DTEEvents.
			add { AddHandler(SolriNexEventKey.MacrosRuntimeReset, value, "DTEEvents"); }
			remove { RemoveHandler(SolriNexEventKey.MacrosRuntimeReset, value); }
		}
		public static event MarkerEventHandler MarkerCollected
		{
			add { AddHandler(SolriNexEventKey.MarkerCollected, value, null); }
			remove { RemoveHandler(SolriNexEventKey.MarkerCollected, value); }
		}
		public static event MarkerEventHandler MarkerDropped
		{
			add { AddHandler(SolriNexEventKey.MarkerDropped, value, null); }
			remove { RemoveHandler(SolriNexEventKey.MarkerDropped, value); }
		}
		public static event ProjectItemHandler MiscFileAdded
		{
			// The three misc file events wire MiscFilesEvents.
			add { AddHandler(SolriNexEventKey.MiscFileAdded, value, "MiscFilesEvents"); }
			remove { RemoveHandler(SolriNexEventKey.MiscFileAdded, value); }
		}
		public static event ProjectItemHandler MiscFileRemoved
		{
			add { AddHandler(SolriNexEventKey.MiscFileRemoved, value, "MiscFilesEvents"); }
			remove { RemoveHandler(SolriNexEventKey.MiscFileRemoved, value); }
		}
		public static event ProjectItemRenamedHandler MiscFileRenamed
		{
			add { AddHandler(SolriNexEventKey.MiscFileRenamed, value, "MiscFilesEvents"); }
			remove { RemoveHandler(SolriNexEventKey.MiscFileRenamed, value); }
		}
		public static event DTEModeChangedHandler ModeChanged
		{
			// Wires DTEEvents; handlers get the host's lastMode.
			add { AddHandler(SolriNexEventKey.ModeChanged, value, "DTEEvents"); }
			remove { RemoveHandler(SolriNexEventKey.ModeChanged, value); }
		}
		public static event OptionsChangedEventHandler OptionsChanged
		{
			// Raised by RaiseOptionsChanged.
			add { AddHandler(SolriNexEventKey.OptionsChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.OptionsChanged, value); }
		}
		public static event OutputWindowPaneHandler OutputWindowPaneUpdated
		{
			// Wires OutputWindowEvents.
			add { AddHandler(SolriNexEventKey.OutputWindowPaneUpdated, value, "OutputWindowEvents"); }
			remove { RemoveHandler(SolriNexEventKey.OutputWindowPaneUpdated, value); }
		}
		public static event DefaultHandler ParserResumed
		{
			// Raised by OnParserResumed.
			add { AddHandler(SolriNexEventKey.ParserResumed, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ParserResumed, value); }
		}
		public static event PopupMemberMenuEventHandler PopupMemberMenu
		{
			add { AddHandler(SolriNexEventKey.PopupMemberMenu, value, null); }
			remove { RemoveHandler(SolriNexEventKey.PopupMemberMenu, value); }
		}
		public static event TextChangedEventHandler PostTextChanged
		{
			// Raised after TextChanged with the same args.
			add { AddHandler(SolriNexEventKey.PostTextChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.PostTextChanged, value); }
		}
		public static event KeyPressedEventHandler PreFilterKeyPressedEvent
		{
			add { AddHandler(SolriNexEventKey.PreFilterKeyPressedEvent, value, null); }
			remove { RemoveHandler(SolriNexEventKey.PreFilterKeyPressedEvent, value); }
		}
		public static event TextChangedEventHandler PreTextChanged
		{
			add { AddHandler(SolriNexEventKey.PreTextChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.PreTextChanged, value); }
		}
		public static event TextChangeCommitEventHandler PreliminaryTextChangeCommit
		{
			add { AddHandler(SolriNexEventKey.PreliminaryTextChangeCommit, value, null); }
			remove { RemoveHandler(SolriNexEventKey.PreliminaryTextChangeCommit, value); }
		}
		public static event ProcessTemplateExpansionEventHandler ProcessTemplateExpansion
		{
			add { AddHandler(SolriNexEventKey.ProcessTemplateExpansion, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ProcessTemplateExpansion, value); }
		}
		public static event ProjectHandler ProjectAdded
		{
			// Project add, remove and rename wire SolutionEvents.
			add { AddHandler(SolriNexEventKey.ProjectAdded, value, "SolutionEvents"); }
			remove { RemoveHandler(SolriNexEventKey.ProjectAdded, value); }
		}
		public static event BuildProjectBeginHandler ProjectBuildBegin
		{
			// Per project configuration; wires BuildEvents.
			add { AddHandler(SolriNexEventKey.ProjectBuildBegin, value, "BuildEvents"); }
			remove { RemoveHandler(SolriNexEventKey.ProjectBuildBegin, value); }
		}
		public static event BuildProjectDoneHandler ProjectBuildDone
		{
			add { AddHandler(SolriNexEventKey.ProjectBuildDone, value, "BuildEvents"); }
			remove { RemoveHandler(SolriNexEventKey.ProjectBuildDone, value); }
		}
		public static event ProjectItemHandler ProjectItemAdded
		{
			// Project item add, remove and rename wire ProjectItemsEvents.
			add { AddHandler(SolriNexEventKey.ProjectItemAdded, value, "ProjectItemsEvents"); }
			remove { RemoveHandler(SolriNexEventKey.ProjectItemAdded, value); }
		}
		public static event ProjectItemHandler ProjectItemRemoved
		{
			add { AddHandler(SolriNexEventKey.ProjectItemRemoved, value, "ProjectItemsEvents"); }
			remove { RemoveHandler(SolriNexEventKey.ProjectItemRemoved, value); }
		}
		public static event ProjectItemRenamedHandler ProjectItemRenamed
		{
			add { AddHandler(SolriNexEventKey.ProjectItemRenamed, value, "ProjectItemsEvents"); }
			remove { RemoveHandler(SolriNexEventKey.ProjectItemRenamed, value); }
		}
		public static event ProjectHandler ProjectRemoved
		{
			add { AddHandler(SolriNexEventKey.ProjectRemoved, value, "SolutionEvents"); }
			remove { RemoveHandler(SolriNexEventKey.ProjectRemoved, value); }
		}
		public static event ProjectRenamedHandler ProjectRenamed
		{
			add { AddHandler(SolriNexEventKey.ProjectRenamed, value, "SolutionEvents"); }
			remove { RemoveHandler(SolriNexEventKey.ProjectRenamed, value); }
		}
		public static event DefaultHandler ProjectSelectionChange
		{
			// Wires SelectionEvents; raised on the host's selection change.
			add { AddHandler(SolriNexEventKey.ProjectSelectionChange, value, "SelectionEvents"); }
			remove { RemoveHandler(SolriNexEventKey.ProjectSelectionChange, value); }
		}
		public static event QueryCloseHandler QuerySolutionClose
		{
			// Handlers share the host's cancel flag by ref.
			add { AddHandler(SolriNexEventKey.QuerySolutionClose, value, "SolutionEvents"); }
			remove { RemoveHandler(SolriNexEventKey.QuerySolutionClose, value); }
		}
		public static event RedoExecutedEventHandler RedoExecuted
		{
			add { AddHandler(SolriNexEventKey.RedoExecuted, value, null); }
			remove { RemoveHandler(SolriNexEventKey.RedoExecuted, value); }
		}
		public static event RedoExecutingEventHandler RedoExecuting
		{
			add { AddHandler(SolriNexEventKey.RedoExecuting, value, null); }
			remove { RemoveHandler(SolriNexEventKey.RedoExecuting, value); }
		}
		public static event ReferenceEventHandler ReferenceAdded
		{
			// ReferenceAdded and ReferenceRemoved are raised by RaiseReference.
			add { AddHandler(SolriNexEventKey.ReferenceAdded, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ReferenceAdded, value); }
		}
		public static event ReferenceEventHandler ReferenceChanged
		{
			add { AddHandler(SolriNexEventKey.ReferenceChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ReferenceChanged, value); }
		}
		public static event ReferenceEventHandler ReferenceRemoved
		{
			add { AddHandler(SolriNexEventKey.ReferenceRemoved, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ReferenceRemoved, value); }
		}
		public static event SelectionChangedEventHandler SelectionChanged
		{
			add { AddHandler(SolriNexEventKey.SelectionChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.SelectionChanged, value); }
		}
		public static event SetNewOptionPageEventHandler SetNewOptionPage
		{
			add { AddHandler(SolriNexEventKey.SetNewOptionPage, value, null); }
			remove { RemoveHandler(SolriNexEventKey.SetNewOptionPage, value); }
		}
		public static event SmartTagHidingEventHandler SmartTagHiding
		{
			add { AddHandler(SolriNexEventKey.SmartTagHiding, value, null); }
			remove { RemoveHandler(SolriNexEventKey.SmartTagHiding, value); }
		}
		public static event SmartTagMenuHidingEventHandler SmartTagMenuHiding
		{
			add { AddHandler(SolriNexEventKey.SmartTagMenuHiding, value, null); }
			remove { RemoveHandler(SolriNexEventKey.SmartTagMenuHiding, value); }
		}
		public static event SmartTagShowingEventHandler SmartTagShowing
		{
			add { AddHandler(SolriNexEventKey.SmartTagShowing, value, null); }
			remove { RemoveHandler(SolriNexEventKey.SmartTagShowing, value); }
		}
		public static event SolutionBuildDoneEventHandler SolutionBuildDone
		{
			// Raised by OnSolutionBuildDone; no host group, unlike BuildDone.
			add { AddHandler(SolriNexEventKey.SolutionBuildDone, value, null); }
			remove { RemoveHandler(SolriNexEventKey.SolutionBuildDone, value); }
		}
		public static event SolutionBuildStartingEventHandler SolutionBuildStarting
		{
			add { AddHandler(SolriNexEventKey.SolutionBuildStarting, value, null); }
			remove { RemoveHandler(SolriNexEventKey.SolutionBuildStarting, value); }
		}
		public static event SolutionConfigurationChangedEventHandler SolutionConfigurationChanged
		{
			add { AddHandler(SolriNexEventKey.SolutionConfigurationChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.SolutionConfigurationChanged, value); }
		}
		public static event ProjectItemHandler SolutionItemAdded
		{
			// The three solution item events wire SolutionItemsEvents.
			add { AddHandler(SolriNexEventKey.SolutionItemAdded, value, "SolutionItemsEvents"); }
			remove { RemoveHandler(SolriNexEventKey.SolutionItemAdded, value); }
		}
		public static event ProjectItemHandler SolutionItemRemoved
		{
			add { AddHandler(SolriNexEventKey.SolutionItemRemoved, value, "SolutionItemsEvents"); }
			remove { RemoveHandler(SolriNexEventKey.SolutionItemRemoved, value); }
		}
		public static event ProjectItemRenamedHandler SolutionItemRenamed
		{
			add { AddHandler(SolriNexEventKey.SolutionItemRenamed, value, "SolutionItemsEvents"); }
			remove { RemoveHandler(SolriNexEventKey.SolutionItemRenamed, value); }
		}
		public static event DefaultHandler SolutionOpened
		{
			// Wires SolutionEvents.
			add { AddHandler(SolriNexEventKey.SolutionOpened, value, "SolutionEvents"); }
			remove { RemoveHandler(SolriNexEventKey.SolutionOpened, value); }
		}
		public static event EventHandler SolutionParsed
		{
			// Raised by OnSolutionParsed with a null sender.
			add { AddHandler(SolriNexEventKey.SolutionParsed, value, null); }
			remove { RemoveHandler(SolriNexEventKey.SolutionParsed, value); }
		}
		public static event RenamedHandler SolutionRenamed
		{
			// Wires SolutionEvents; handlers get the old name.
			add { AddHandler(SolriNexEventKey.SolutionRenamed, value, "SolutionEvents"); }
			remove { RemoveHandler(SolriNexEventKey.SolutionRenamed, value); }
		}
		public static event DefaultHandler StartupComplete
		{
			// Wires DTEEvents; subscribing before Start is enough for Start to wire it.
			add { AddHandler(SolriNexEventKey.StartupComplete, value, "DTEEvents"); }
			remove { RemoveHandler(SolriNexEventKey.StartupComplete, value); }
		}
		public static event StructureChangedEventHandler StructureChanged
		{
			add { AddHandler(SolriNexEventKey.StructureChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.StructureChanged, value); }
		}
		public static event DefaultHandler TemplateUndoContextOpened
		{
			add { AddHandler(SolriNexEventKey.TemplateUndoContextOpened, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TemplateUndoContextOpened, value); }
		}
		public static event DefaultHandler TemplateUndoContextClosing
		{
			add { AddHandler(SolriNexEventKey.TemplateUndoContextClosing, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TemplateUndoContextClosing, value); }
		}
		public static event TextBufferChangedEventHandler TextBufferChanged
		{
			add { AddHandler(SolriNexEventKey.TextBufferChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextBufferChanged, value); }
		}
		public static event TextBufferChangingEventHandler TextBufferChanging
		{
			add { AddHandler(SolriNexEventKey.TextBufferChanging, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextBufferChanging, value); }
		}
		public static event TextBufferRemovedEventHandler TextBufferRemoved
		{
			add { AddHandler(SolriNexEventKey.TextBufferRemoved, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextBufferRemoved, value); }
		}
		public static event TextChangedEventHandler TextChanged
		{
			// Runs before PostTextChanged for the same change.
			add { AddHandler(SolriNexEventKey.TextChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextChanged, value); }
		}
		public static event TextDocumentEventHandler TextDocumentActivated
		{
			// OnTextDocumentActivated skips a null document, so handlers always get one.
			add { AddHandler(SolriNexEventKey.TextDocumentActivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextDocumentActivated, value); }
		}
		public static event TextDocumentEventHandler TextDocumentDeactivated
		{
			add { AddHandler(SolriNexEventKey.TextDocumentDeactivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextDocumentDeactivated, value); }
		}
		public static event BeforeTextExpansionEventHandler BeforeTextExpansion
		{
			add { AddHandler(SolriNexEventKey.BeforeTextExpansion, value, null); }
			remove { RemoveHandler(SolriNexEventKey.BeforeTextExpansion, value); }
		}
		public static event AfterTextExpansionEventHandler AfterTextExpansion
		{
			add { AddHandler(SolriNexEventKey.AfterTextExpansion, value, null); }
			remove { RemoveHandler(SolriNexEventKey.AfterTextExpansion, value); }
		}
		public static event DefaultHandler TextExpansionsFinished
		{
			// TextExpansionsFinished and TextExpansionsStarted carry no arguments.
			add { AddHandler(SolriNexEventKey.TextExpansionsFinished, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextExpansionsFinished, value); }
		}
		public static event DefaultHandler TextExpansionsStarted
		{
			add { AddHandler(SolriNexEventKey.TextExpansionsStarted, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextExpansionsStarted, value); }
		}
		public static event TextFieldEventHandler TextFieldActivated
		{
			// Text field events share TextFieldEventHandler.
			add { AddHandler(SolriNexEventKey.TextFieldActivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextFieldActivated, value); }
		}
		public static event TextFieldEventHandler TextFieldChanged
		{
			add { AddHandler(SolriNexEventKey.TextFieldChanged, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextFieldChanged, value); }
		}
		public static event TextFieldEventHandler TextFieldCommitted
		{
			add { AddHandler(SolriNexEventKey.TextFieldCommitted, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextFieldCommitted, value); }
		}
		public static event TextFieldEventHandler TextFieldDeactivated
		{
			add { AddHandler(SolriNexEventKey.TextFieldDeactivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextFieldDeactivated, value); }
		}
		public static event TextFieldEventHandler TextFieldDeleted
		{
			add { AddHandler(SolriNexEventKey.TextFieldDeleted, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextFieldDeleted, value); }
		}
		public static event TextViewHandler TextViewActivated
		{
			// Raised by OnTextViewActivated with the view in args.
			add { AddHandler(SolriNexEventKey.TextViewActivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextViewActivated, value); }
		}
		public static event TextViewHandler TextViewDeactivated
		{
			add { AddHandler(SolriNexEventKey.TextViewDeactivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TextViewDeactivated, value); }
		}
		public static event DefaultHandler TipWindowActivated
		{
			add { AddHandler(SolriNexEventKey.TipWindowActivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TipWindowActivated, value); }
		}
		public static event DefaultHandler TipWindowDeactivated
		{
			add { AddHandler(SolriNexEventKey.TipWindowDeactivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.TipWindowDeactivated, value); }
		}
		public static event EventHandler<CodeIssuesCheckedEventArgs> CodeIssuesChecked
		{
			// Raised by OnCodeIssuesChecked with the sender it is given.
			add { AddHandler(SolriNexEventKey.CodeIssuesChecked, value, null); }
			remove { RemoveHandler(SolriNexEventKey.CodeIssuesChecked, value); }
		}
		public static event EventHandler<CodeIssuesCheckedEventArgs> FileChecked
		{
			add { AddHandler(SolriNexEventKey.FileChecked, value, null); }
			remove { RemoveHandler(SolriNexEventKey.FileChecked, value); }
		}
		public static event EventHandler<ChangeCheckedEventArgs> ChangeChecked
		{
			add { AddHandler(SolriNexEventKey.ChangeChecked, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ChangeChecked, value); }
		}
		public static event UndoExecutedEventHandler UndoExecuted
		{
			// Raised by OnUndoExecuted with the caller's args.
			add { AddHandler(SolriNexEventKey.UndoExecuted, value, null); }
			remove { RemoveHandler(SolriNexEventKey.UndoExecuted, value); }
		}
		public static event UndoExecutingEventHandler UndoExecuting
		{
			add { AddHandler(SolriNexEventKey.UndoExecuting, value, null); }
			remove { RemoveHandler(SolriNexEventKey.UndoExecuting, value); }
		}
		/// <summary>
		/// Raised before the host's undo takes a step off a buffer's undo stack; a handler may cancel it.
		/// </summary>
		public static event DevExpress.ZenmeRix.Undo.UndoRedoActionExecutingEventHandler UndoActionExecuting
		{
			add { AddHandler(SolriNexEventKey.UndoActionExecuting, value, null); }
			remove { RemoveHandler(SolriNexEventKey.UndoActionExecuting, value); }
		}
		public static event DefaultHandler VisualStudioActivated
		{
			add { AddHandler(SolriNexEventKey.VisualStudioActivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.VisualStudioActivated, value); }
		}
		public static event DefaultHandler VisualStudioDeactivated
		{
			add { AddHandler(SolriNexEventKey.VisualStudioDeactivated, value, null); }
			remove { RemoveHandler(SolriNexEventKey.VisualStudioDeactivated, value); }
		}
		public static event VsTextEditPaneHandler VsTextEditPaneBeforeDestroy
		{
			// The pane events get the pane's HWND.
			add { AddHandler(SolriNexEventKey.VsTextEditPaneBeforeDestroy, value, null); }
			remove { RemoveHandler(SolriNexEventKey.VsTextEditPaneBeforeDestroy, value); }
		}
		public static event VsTextEditPaneHandler VsTextEditPaneCreate
		{
			add { AddHandler(SolriNexEventKey.VsTextEditPaneCreate, value, null); }
			remove { RemoveHandler(SolriNexEventKey.VsTextEditPaneCreate, value); }
		}
		public static event VsTextEditPaneHandler VsTextEditPaneDestroy
		{
			add { AddHandler(SolriNexEventKey.VsTextEditPaneDestroy, value, null); }
			remove { RemoveHandler(SolriNexEventKey.VsTextEditPaneDestroy, value); }
		}
		public static event WindowActivatedHandler WindowActivated
		{
			// The four window events wire WindowEvents.
			add { AddHandler(SolriNexEventKey.WindowActivated, value, "WindowEvents"); }
			remove { RemoveHandler(SolriNexEventKey.WindowActivated, value); }
		}
		public static event WindowHandler WindowClosing
		{
			add { AddHandler(SolriNexEventKey.WindowClosing, value, "WindowEvents"); }
			remove { RemoveHandler(SolriNexEventKey.WindowClosing, value); }
		}
		public static event WindowHandler WindowCreated
		{
			add { AddHandler(SolriNexEventKey.WindowCreated, value, "WindowEvents"); }
			remove { RemoveHandler(SolriNexEventKey.WindowCreated, value); }
		}
		public static event WindowMovedHandler WindowMoved
		{
			add { AddHandler(SolriNexEventKey.WindowMoved, value, "WindowEvents"); }
			remove { RemoveHandler(SolriNexEventKey.WindowMoved, value); }
		}
		public static event ZenmeRixLoadedEventHandler ZenmeRixLoaded
		{
			// Raised by OnZenmeRixLoaded.
			add { AddHandler(SolriNexEventKey.ZenmeRixLoaded, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ZenmeRixLoaded, value); }
		}
		public static event ZenmeRixUnloadingEventHandler ZenmeRixUnloading
		{
			// Raised by OnZenmeRixUnloading.
			add { AddHandler(SolriNexEventKey.ZenmeRixUnloading, value, null); }
			remove { RemoveHandler(SolriNexEventKey.ZenmeRixUnloading, value); }
		}
		#endregion
	}
}
