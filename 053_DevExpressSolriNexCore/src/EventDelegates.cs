/*
 * Delegate types of the core's events. Those with ref parameters let handlers report back to the
 * raiser; with several handlers on one event, each sees the value the previous one left, so the
 * last writer wins.
 */
using System.ComponentModel.Design;

using EnvDTE;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	// The handlers of the core's events that plug-ins subscribe to (through ZenmeRixEvents or
	// EventNexus). Those that pass on an event of the host keep the host's arguments.

	public delegate void AfterExecuteEventHandler(string guid, int id, object customIn, object customOut);
	public delegate void AfterParseEventHandler(AfterParseEventArgs ea);
	public delegate void AfterPreprocessMacroEventHandler(string fileName, IDocument document, LanguageElement element);
	/// <summary>
	/// cancelDefault is the host's flag: EventNexus.RaiseBeforeExecute passes it by ref to these
	/// handlers and then seeds CommandExecutingEventArgs with it, so a handler here that sets it
	/// true is seen by CommandExecuting handlers too.
	/// </summary>
	public delegate void BeforeExecuteEventHandler(string guid, int id, object customIn, object customOut, ref bool cancelDefault);
	public delegate void BeforeParseEventHandler(BeforeParseEventArgs ea);
	/// <summary>
	/// Shared by BuildBegin and BuildDone; scope and action come straight from the host's build
	/// events.
	/// </summary>
	public delegate void BuildEventHandler(vsBuildScope scope, vsBuildAction action);
	/// <summary>
	/// Raised as one project configuration's build starts; the strings are the host's project,
	/// configurations and platform.
	/// </summary>
	public delegate void BuildProjectBeginHandler(string project, string projectConfiguration, string platform, string solutionConfiguration);
	/// <summary>
	/// The same, when that build ends; success tells how it ended.
	/// </summary>
	public delegate void BuildProjectDoneHandler(string project, string projectConfiguration, string platform, string solutionConfiguration, bool success);
	public delegate void CaretMovedEventHandler(CaretMovedEventArgs ea);
	public delegate void ClipboardChangedEventHandler(ClipboardChangedEventArgs ea);
	public delegate void CommandExecutedEventHandler(CommandExecutedEventArgs ea);
	public delegate void CommandExecutingEventHandler(CommandExecutingEventArgs ea);
	/// <summary>
	/// lastMode is passed on as the host gives it to its ModeChanged event.
	/// </summary>
	public delegate void DTEModeChangedHandler(vsIDEMode lastMode);
	/// <summary>
	/// The host's new debugger context: process, program, thread and stack frame.
	/// </summary>
	public delegate void DebuggerContextChangedHandler(Process newProcess, Program newProgram, Thread newThread, StackFrame newStackFrame);
	/// <summary>
	/// The args carry the break reason and the execution action; RaiseDebuggerEnterBreakMode copies
	/// the action the handlers leave back to the host.
	/// </summary>
	public delegate void DebuggerEnterBreakModeHandler(DebuggerEnterBreakModeEventArgs ea);
	/// <summary>
	/// Run and design mode share DebuggerEnterModeEventArgs, which carries only the reason.
	/// </summary>
	public delegate void DebuggerEnterDesignModeHandler(DebuggerEnterModeEventArgs ea);
	public delegate void DebuggerEnterRunModeHandler(DebuggerEnterModeEventArgs ea);
	/// <summary>
	/// exceptionAction is by ref: a handler can change what the debugger does with the exception,
	/// and later handlers see that change.
	/// </summary>
	public delegate void DebuggerExceptionNotHandledHandler(string exceptionType, string name, int code, string description, ref dbgExceptionAction exceptionAction);
	public delegate void DebuggerExceptionThrownHandler(string exceptionType, string name, int code, string description, ref dbgExceptionAction exceptionAction);
	/// <summary>
	/// For DesignerActivated and DesignerDeactivated.
	/// </summary>
	public delegate void DesignerHandler(IDesignerHost designerHost);
	public delegate void DocumentEventHandler(DocumentEventArgs ea);
	public delegate void DocumentExtensionChangedHandler(DocumentExtensionChangedEventArgs ea);
	public delegate void DocumentLanguageChangedHandler(DocumentLanguageChangedEventArgs ea);
	public delegate void DocumentOpeningEventHandler(DocumentOpeningEventArgs ea);
	public delegate void DocumentRenamedEventHandler(DocumentRenamedEventArgs ea);
	public delegate void EditorCharacterCancelledEventHandler(EditorCharacterCancelledEventArgs ea);
	public delegate void EditorCharacterTypedEventHandler(EditorCharacterTypedEventArgs ea);
	public delegate void EditorCharacterTypingEventHandler(EditorCharacterTypingEventArgs ea);
	public delegate void EditorContextMenuShowingEventHandler(EditorContextMenuShowingEventArgs ea);
	public delegate void EditorEventHandler(EditorEventArgs ea);
	public delegate void EditorIdleEventHandler(EditorIdleEventArgs ea);
	public delegate void EditorMappingChangedEventHandler(EditorMappingChangedEventArgs ea);
	public delegate void EditorMouseEventHandler(EditorMouseEventArgs ea);
	public delegate void EditorPaintEventHandler(EditorPaintEventArgs ea);
	public delegate void EditorPaintLanguageElementEventHandler(EditorPaintLanguageElementEventArgs ea);
	public delegate void EditorScrolledEventHandler(EditorScrolledEventArgs ea);
	public delegate void EditorSetCursorEventHandler(EditorSetCursorEventArgs ea);
	public delegate void EditorValidateClipRegionEventHandler(EditorValidateClipRegionEventArgs ea);
	public delegate void EditorValidateLanguageElementClipRegionEventHandler(EditorValidateLanguageElementClipRegionEventArgs ea);
	public delegate void FeatureInvokedEventHandler(FeatureInvokedEventArgs ea);
	/// <summary>
	/// Used by MenuShown and MenuHidden; the child form, used by MenuItemFocused, adds the child
	/// object.
	/// </summary>
	public delegate void AccessibleEventHandler(DevExpress.SolriNex.Win32.Interfaces.IAccessible @object);
	public delegate void AccessibleChildEventHandler(DevExpress.SolriNex.Win32.Interfaces.IAccessible parent, DevExpress.SolriNex.Win32.Interfaces.IAccessible child);
	public delegate void BeforeTemplateExpandEventHandler(BeforeTemplateExpandEventArgs ea);
	public delegate void AfterTemplateExpandEventHandler(AfterTemplateExpandEventArgs ea);
	public delegate void BeforeAutoDeclareEventHandler(BeforeAutoDeclareEventArgs ea);
	public delegate void GetAutoDeclareInfoEventHandler(AutoDeclareInfoEventArgs ea);
	/// <summary>
	/// result and cancelled come from the host's FindDone event.
	/// </summary>
	public delegate void FindDoneHandler(vsFindResult result, bool cancelled);
	public delegate void GetAvailableShortcutsEventHandler(GetAvailableShortcutsEventArgs ea);
}
