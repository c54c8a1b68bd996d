// IDE stand-in (stubs/Ide): the automation model's events that this host raises: documents opened, saved and closed,
// windows created, activated and closed, the solution opened and closed, text lines changed, the selection changed,
// commands executed, startup and shutdown, a project's items renamed. Throws NotSupportedException only for the event
// sources that no caller of this tree asks for (builds, debugger, find, task list, output window, command bars, code model).
namespace IdeStandIn {
	using System;
	using System.Collections.Generic;
	using EnvDTE;
	using EnvDTE80;

	public class EventsObject : Events2 {
		List<DocumentEventsObject> _DocumentEvents = new List<DocumentEventsObject>();
		List<WindowEventsObject> _WindowEvents = new List<WindowEventsObject>();
		List<TextEditorEventsObject> _TextEditorEvents = new List<TextEditorEventsObject>();
		List<CommandEventsObject> _CommandEvents = new List<CommandEventsObject>();
		SolutionEventsObject _SolutionEvents = new SolutionEventsObject();
		DTEEventsObject _DTEEvents = new DTEEventsObject();
		SelectionEventsObject _SelectionEvents = new SelectionEventsObject();
		ProjectItemsEventsObject _ProjectItemsEvents = new ProjectItemsEventsObject();

		public object GetObject(string Name) { throw new NotSupportedException(); }
		public CommandBarEvents get_CommandBarEvents(object CommandBarControl) { throw new NotSupportedException(); }
		public CommandEvents get_CommandEvents(string Guid = "{00000000-0000-0000-0000-000000000000}", int ID = 0) {
			CommandEventsObject events = new CommandEventsObject(Guid, ID);
			_CommandEvents.Add(events);
			return events;
		}
		public SelectionEvents SelectionEvents { get { return _SelectionEvents; } }
		public SolutionEvents SolutionEvents { get { return _SolutionEvents; } }
		public BuildEvents BuildEvents { get { throw new NotSupportedException(); } }
		public WindowEvents get_WindowEvents(Window WindowFilter = null) {
			WindowEventsObject events = new WindowEventsObject(WindowFilter);
			_WindowEvents.Add(events);
			return events;
		}
		public OutputWindowEvents get_OutputWindowEvents(string Pane = "") { throw new NotSupportedException(); }
		public FindEvents FindEvents { get { throw new NotSupportedException(); } }
		public TaskListEvents get_TaskListEvents(string Filter = "") { throw new NotSupportedException(); }
		public DTEEvents DTEEvents { get { return _DTEEvents; } }
		public DocumentEvents get_DocumentEvents(Document Document = null) {
			DocumentEventsObject events = new DocumentEventsObject(Document);
			_DocumentEvents.Add(events);
			return events;
		}
		public ProjectItemsEvents SolutionItemsEvents { get { throw new NotSupportedException(); } }
		public ProjectItemsEvents MiscFilesEvents { get { throw new NotSupportedException(); } }
		/// <summary>The items of every project: renamed ones are told of.</summary>
		public ProjectItemsEvents ProjectItemsEvents { get { return _ProjectItemsEvents; } }
		public ProjectsEvents ProjectsEvents { get { throw new NotSupportedException(); } }
		public PublishEvents PublishEvents { get { throw new NotSupportedException(); } }
		object Events2.get_CommandBarEvents(object CommandBarControl) { throw new NotSupportedException(); }
		public WindowVisibilityEvents get_WindowVisibilityEvents(Window WindowFilter = null) { throw new NotSupportedException(); }
		public TextDocumentKeyPressEvents get_TextDocumentKeyPressEvents(TextDocument TextDocumentFilter = null) { throw new NotSupportedException(); }
		public CodeModelEvents get_CodeModelEvents(CodeElement CodeElementFilter = null) { throw new NotSupportedException(); }
		public DebuggerProcessEvents DebuggerProcessEvents { get { throw new NotSupportedException(); } }
		public DebuggerExpressionEvaluationEvents DebuggerExpressionEvaluationEvents { get { throw new NotSupportedException(); } }
		public DebuggerEvents DebuggerEvents { get { throw new NotSupportedException(); } }
		public TextEditorEvents get_TextEditorEvents(TextDocument TextDocumentFilter = null) {
			TextEditorEventsObject events = new TextEditorEventsObject(TextDocumentFilter);
			_TextEditorEvents.Add(events);
			return events;
		}

		internal void RaiseDocumentOpening(string path, bool readOnly) {
			foreach (DocumentEventsObject events in _DocumentEvents.ToArray())
				events.RaiseOpening(path, readOnly);
		}
		internal void RaiseDocumentOpened(DocumentObject document) {
			foreach (DocumentEventsObject events in _DocumentEvents.ToArray())
				if (events.Filter == null || events.Filter == document)
					events.RaiseOpened(document);
		}
		internal void RaiseDocumentSaved(DocumentObject document) {
			foreach (DocumentEventsObject events in _DocumentEvents.ToArray())
				if (events.Filter == null || events.Filter == document)
					events.RaiseSaved(document);
		}
		internal void RaiseDocumentClosing(DocumentObject document) {
			foreach (DocumentEventsObject events in _DocumentEvents.ToArray())
				if (events.Filter == null || events.Filter == document)
					events.RaiseClosing(document);
		}
		internal void RaiseWindowCreated(WindowObject window) {
			foreach (WindowEventsObject events in _WindowEvents.ToArray())
				if (events.Filter == null || events.Filter == window)
					events.RaiseCreated(window);
		}
		internal void RaiseWindowActivated(WindowObject gotFocus, WindowObject lostFocus) {
			foreach (WindowEventsObject events in _WindowEvents.ToArray())
				if (events.Filter == null || events.Filter == gotFocus || events.Filter == lostFocus)
					events.RaiseActivated(gotFocus, lostFocus);
		}
		internal void RaiseWindowClosing(WindowObject window) {
			foreach (WindowEventsObject events in _WindowEvents.ToArray())
				if (events.Filter == null || events.Filter == window)
					events.RaiseClosing(window);
		}
		internal void RaiseLineChanged(DocumentObject document, TextPoint start, TextPoint end, int hint) {
			foreach (TextEditorEventsObject events in _TextEditorEvents.ToArray())
				if (events.Filter == null || events.Filter == document.TextDocument)
					events.RaiseLineChanged(start, end, hint);
		}
		/// <summary>Raises BeforeExecute; returns whether a handler cancelled the command.</summary>
		internal bool RaiseBeforeExecute(string guid, int id, object customIn, object customOut) {
			bool cancel = false;
			foreach (CommandEventsObject events in _CommandEvents.ToArray())
				if (events.Matches(guid, id))
					events.RaiseBeforeExecute(guid, id, customIn, customOut, ref cancel);
			return cancel;
		}
		internal void RaiseAfterExecute(string guid, int id, object customIn, object customOut) {
			foreach (CommandEventsObject events in _CommandEvents.ToArray())
				if (events.Matches(guid, id))
					events.RaiseAfterExecute(guid, id, customIn, customOut);
		}
		internal SolutionEventsObject Solution { get { return _SolutionEvents; } }
		internal DTEEventsObject DTE { get { return _DTEEvents; } }
		internal SelectionEventsObject Selection { get { return _SelectionEvents; } }
		internal ProjectItemsEventsObject ProjectItems { get { return _ProjectItemsEvents; } }
	}

	public class ProjectItemsEventsObject : ProjectItemsEvents {
		public event _dispProjectItemsEvents_ItemAddedEventHandler ItemAdded;
		/// <summary>
		/// ItemRemoved is declared but never raised in this stub, unlike Visual Studio, which
		/// raises it when an item is removed from a project; only ItemAdded and ItemRenamed have
		/// raise methods below.
		/// </summary>
		public event _dispProjectItemsEvents_ItemRemovedEventHandler ItemRemoved;
		public event _dispProjectItemsEvents_ItemRenamedEventHandler ItemRenamed;
		internal void RaiseAdded(ProjectItem item) { if (ItemAdded != null) ItemAdded(item); }
		internal void RaiseRenamed(ProjectItem item, string oldName) { if (ItemRenamed != null) ItemRenamed(item, oldName); }
	}

	public class DocumentEventsObject : DocumentEvents {
		internal Document Filter;
		public DocumentEventsObject(Document filter) {
			Filter = filter;
		}
		public event _dispDocumentEvents_DocumentSavedEventHandler DocumentSaved;
		public event _dispDocumentEvents_DocumentClosingEventHandler DocumentClosing;
		public event _dispDocumentEvents_DocumentOpeningEventHandler DocumentOpening;
		public event _dispDocumentEvents_DocumentOpenedEventHandler DocumentOpened;
		internal void RaiseOpening(string path, bool readOnly) { if (DocumentOpening != null) DocumentOpening(path, readOnly); }
		internal void RaiseOpened(Document document) { if (DocumentOpened != null) DocumentOpened(document); }
		internal void RaiseSaved(Document document) { if (DocumentSaved != null) DocumentSaved(document); }
		internal void RaiseClosing(Document document) { if (DocumentClosing != null) DocumentClosing(document); }
	}

	public class WindowEventsObject : WindowEvents {
		internal Window Filter;
		public WindowEventsObject(Window filter) {
			Filter = filter;
		}
		public event _dispWindowEvents_WindowClosingEventHandler WindowClosing;
		/// <summary>
		/// WindowMoved is never raised in this stub, unlike Visual Studio, which raises it when a
		/// window is moved or resized; only Created, Activated and Closing are raised here.
		/// </summary>
		public event _dispWindowEvents_WindowMovedEventHandler WindowMoved;
		public event _dispWindowEvents_WindowActivatedEventHandler WindowActivated;
		public event _dispWindowEvents_WindowCreatedEventHandler WindowCreated;
		internal void RaiseCreated(Window window) { if (WindowCreated != null) WindowCreated(window); }
		internal void RaiseActivated(Window gotFocus, Window lostFocus) { if (WindowActivated != null) WindowActivated(gotFocus, lostFocus); }
		internal void RaiseClosing(Window window) { if (WindowClosing != null) WindowClosing(window); }
	}

	public class SolutionEventsObject : SolutionEvents {
		public event _dispSolutionEvents_OpenedEventHandler Opened;
		public event _dispSolutionEvents_BeforeClosingEventHandler BeforeClosing;
		public event _dispSolutionEvents_AfterClosingEventHandler AfterClosing;
		/// <summary>
		/// QueryCloseSolution, Renamed and the three project events are never raised in this stub,
		/// unlike Visual Studio, which raises them before a solution closes, when it is renamed and
		/// when projects are added, removed or renamed.
		/// </summary>
		public event _dispSolutionEvents_QueryCloseSolutionEventHandler QueryCloseSolution;
		public event _dispSolutionEvents_RenamedEventHandler Renamed;
		public event _dispSolutionEvents_ProjectAddedEventHandler ProjectAdded;
		public event _dispSolutionEvents_ProjectRemovedEventHandler ProjectRemoved;
		public event _dispSolutionEvents_ProjectRenamedEventHandler ProjectRenamed;
		internal void RaiseOpened() { if (Opened != null) Opened(); }
		internal void RaiseBeforeClosing() { if (BeforeClosing != null) BeforeClosing(); }
		internal void RaiseAfterClosing() { if (AfterClosing != null) AfterClosing(); }
	}

	public class TextEditorEventsObject : TextEditorEvents {
		internal TextDocument Filter;
		public TextEditorEventsObject(TextDocument filter) {
			Filter = filter;
		}
		public event _dispTextEditorEvents_LineChangedEventHandler LineChanged;
		internal void RaiseLineChanged(TextPoint start, TextPoint end, int hint) { if (LineChanged != null) LineChanged(start, end, hint); }
	}

	public class DTEEventsObject : DTEEvents {
		public event _dispDTEEvents_OnStartupCompleteEventHandler OnStartupComplete;
		public event _dispDTEEvents_OnBeginShutdownEventHandler OnBeginShutdown;
		/// <summary>
		/// ModeChanged and OnMacrosRuntimeReset are never raised in this stub, unlike Visual
		/// Studio, which raises ModeChanged when the environment enters or leaves debugging.
		/// </summary>
		public event _dispDTEEvents_ModeChangedEventHandler ModeChanged;
		public event _dispDTEEvents_OnMacrosRuntimeResetEventHandler OnMacrosRuntimeReset;
		internal void RaiseStartupComplete() { if (OnStartupComplete != null) OnStartupComplete(); }
		internal void RaiseBeginShutdown() { if (OnBeginShutdown != null) OnBeginShutdown(); }
	}

	public class SelectionEventsObject : SelectionEvents {
		public event _dispSelectionEvents_OnChangeEventHandler OnChange;
		internal void RaiseChange() { if (OnChange != null) OnChange(); }
	}

	public class CommandEventsObject : CommandEvents {
		string _Guid;
		int _ID;
		public CommandEventsObject(string guid, int id) {
			_Guid = guid;
			_ID = id;
		}
		/// <summary>The empty guid listens to every command, ID 0 to every command of its group.</summary>
		internal bool Matches(string guid, int id) {
			return new Guid(_Guid) == Guid.Empty || (new Guid(_Guid) == new Guid(guid) && (_ID == 0 || _ID == id));
		}
		public event _dispCommandEvents_BeforeExecuteEventHandler BeforeExecute;
		public event _dispCommandEvents_AfterExecuteEventHandler AfterExecute;
		internal void RaiseBeforeExecute(string guid, int id, object customIn, object customOut, ref bool cancel) {
			if (BeforeExecute != null)
				BeforeExecute(guid, id, customIn, customOut, ref cancel);
		}
		internal void RaiseAfterExecute(string guid, int id, object customIn, object customOut) {
			if (AfterExecute != null)
				AfterExecute(guid, id, customIn, customOut);
		}
	}
}
