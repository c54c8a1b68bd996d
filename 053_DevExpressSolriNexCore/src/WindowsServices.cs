/*
 * Exposes the IDE's window state to add-in code. It converts between native shell frames, text
 * views and automation Window objects, finds and shows windows by kind GUID, and reports
 * completion and tip windows from the hook monitor. It also maps between the automation
 * window-type enum and WindowType. InitializeService subscribes to command execution and
 * FinalizeService unsubscribes. CloseIntellisense sets a flag and saves the caret before running
 * Edit.BreakLine, and the command handler uses that state to undo a line break the command
 * produced. The last-active window and type are stored only through SetLastActive and
 * SetLastActiveType.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.Win32;
using System.Runtime.InteropServices;
using D = DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using vsWindowType = EnvDTE.vsWindowType;
using vsHTMLTabs = EnvDTE.vsHTMLTabs;
using HTMLWindow = EnvDTE.HTMLWindow;
using ToolBox = EnvDTE.ToolBox;

namespace DevExpress.SolriNex.Core {
	/// <summary>
	/// Represents services dealing with Windows.
	/// Use the SolriNex.Windows singleton to access 
	/// the methods in this class from your code.
	/// </summary>
	public sealed class WindowsServices : Service {
		/// <summary>
		/// Flags passed to FindToolWindow by GetWindowFrameFromGuid.
		/// </summary>
		const uint FindToolWindowFlags = 0x01000000;
		/// <summary>
		/// Frame property id read by GetWindowFromWindowFrame to get the frame's automation Window.
		/// </summary>
		const int WindowObjectPropertyId = -5003;
		/// <summary>
		/// Element ids passed to GetCurrentElementValue: this one for the active window frame, the
		/// next for the active document frame.
		/// </summary>
		const uint WindowFrameElementId = 1;
		const uint DocumentFrameElementId = 2;

		WindowType			_LastActiveType;
		EnvDTE.Window		_LastActive;
		/// <summary>
		/// True only inside CloseIntellisense's try block. It tells ehCommandExecuted that the
		/// Edit.BreakLine it sees was issued to accept a completion.
		/// </summary>
		bool				_ClosingIntellisense;
		/// <summary>
		/// Caret position saved just before that Edit.BreakLine, compared with the caret afterward.
		/// </summary>
		DevExpress.SolriNex.StructuralParser.SourcePoint _OldPoint;

		internal WindowsServices() {}

		protected internal override void InitializeService(InitializeCause cause) {
			// FinalizeService removes this handler with a new delegate instance; that works
			// because delegate equality compares target and method.
			EventNexus.CommandExecuted += new CommandExecutedEventHandler(ehCommandExecuted);
		}

		protected internal override void FinalizeService(FinalizeCause cause) {
			EventNexus.CommandExecuted -= new CommandExecutedEventHandler(ehCommandExecuted);
		}

		protected internal override string Name { get { return "Windows"; } }

		private void ehCommandExecuted(CommandExecutedEventArgs ea) {
			if(!_ClosingIntellisense)
				return;
			if(ea.CommandName == "Edit.BreakLine") {
                D.SourcePoint sourcePoint = SolriNex.Caret.SourcePoint;
				if(_OldPoint.Line != sourcePoint.Line) {
					if(SolriNex.VSSettings.UndoCaretMovements) {
						SolriNex.Command.Execute("Edit.Undo");
						SolriNex.Command.Execute("Edit.Undo");
					}
					else {
						SolriNex.Command.Execute("Edit.Undo");
						SolriNex.Caret.MoveTo(_OldPoint);
					}
				}
			}
		}

		/// <summary>
		/// Goes from text view to window frame, then queries the frame for IVsCodeWindow by that
		/// interface's GUID. MarshalEx converts the raw pointer to a managed object and releases
		/// it. A view without a frame gives null.
		/// </summary>
		public IVsCodeWindow GetCodeWindowFromView(IVsTextView view) {
			IVsWindowFrame frame = GetWindowFrameFromView(view);
			if(frame == null)
				return null;
			Guid guid = typeof(IVsCodeWindow).GUID;
			IntPtr result;
			frame.QueryViewInterface(ref guid, out result);
			return MarshalEx.GetObjectForIUnknownAndRelease<IVsCodeWindow>(result);
		}

		/// <summary>
		/// A failed HRESULT, or an object that is not a window frame, gives null.
		/// </summary>
		internal IVsWindowFrame GetWindowFrameFromView(IVsTextView view) {
			IVsTextViewEx textViewEx = view as IVsTextViewEx;
			object frameObject;
			int hr = textViewEx.GetWindowFrame(out frameObject);
			if(HResult.Failed(hr))
				return null;
			return frameObject as IVsWindowFrame;
		}

		/// <summary>
		/// Same frame query as GetCodeWindowFromView, but for the toolbox-user interface.
		/// </summary>
		internal IVsToolboxUser GetToolboxUser(IVsWindowFrame frame) {
			Guid guid = typeof(IVsToolboxUser).GUID;
			IntPtr result;
			frame.QueryViewInterface(ref guid, out result);
			return MarshalEx.GetObjectForIUnknownAndRelease<IVsToolboxUser>(result);
		}

		internal IVsToolboxUser GetToolboxUser(IVsTextView view) {
			IVsWindowFrame frame = GetWindowFrameFromView(view);
			if(frame == null)
				return null;
			return GetToolboxUser(frame);
		}

        /// <summary>
        /// The GUID is copied into a local because FindToolWindow takes it by ref.
        /// </summary>
        internal IVsWindowFrame GetWindowFrameFromGuid(Guid guid)
        {
            Guid guildCopy = guid;
            IVsWindowFrame windowFrame;
            VisualStudioServices.VsUIShell.FindToolWindow(FindToolWindowFlags, ref guildCopy, out windowFrame);
            return windowFrame;
        }

        /// <summary>
        /// The window's ObjectKind is a GUID string that selects the tool-window frame; a null or
        /// empty kind gives null.
        /// </summary>
        internal IVsWindowFrame GetWindowFrameFromWindow(EnvDTE.Window window)
        {
            if (window == null)
                return null;
            if (window.ObjectKind == null || window.ObjectKind == String.Empty)
                return null;
            return GetWindowFrameFromGuid(new Guid(window.ObjectKind));
        }

		/// <summary>
		/// Returns the value of the WindowObjectPropertyId property only when it is an automation
		/// Window.
		/// </summary>
		internal EnvDTE.Window GetWindowFromWindowFrame(IVsWindowFrame frame) {
			if(frame == null)
				return null;
			object obj;
			frame.GetProperty(WindowObjectPropertyId, out obj);
			return obj as EnvDTE.Window;
		}

		internal EnvDTE.Document GetDocumentFromWindow(EnvDTE.Window window) {
			DevExpress.SolriNex.Interop.EnvDTE.Window w = window as DevExpress.SolriNex.Interop.EnvDTE.Window;
			// A host that hands in its windows as plain .NET objects (no COM) gives their document
			// through the automation interface.
			if(w == null)
				return window == null ? null : window.Document;
			// For a COM-backed window, the interop Document call is used instead, and a failed
			// HRESULT gives null.
			object resultObject;
			int hr = w.Document(out resultObject);
			if(HResult.Failed(hr))
				return null;
			return resultObject as EnvDTE.Document;
		}

		internal object GetObjectFromWindow(EnvDTE.Window window) {
			DevExpress.SolriNex.Interop.EnvDTE.Window w = window as DevExpress.SolriNex.Interop.EnvDTE.Window;
			// A host that hands in its windows as plain .NET objects (no COM) gives their object
			// through the automation interface.
			if(w == null)
				return window == null ? null : window.Object;
			// Same split as GetDocumentFromWindow, but for the window's Object; a call that
			// doesn't succeed gives null.
			object resultObject;
			int hr = w.Object(out resultObject);
			if(!HRESULT.Succeeded(hr))
				return null;
			return resultObject;
		}

		/// <summary>
		/// Non-HTML windows, and windows without an object, give null.
		/// </summary>
		internal EnvDTE.HTMLWindow GetHtmlWindowFromWindow(EnvDTE.Window window) {
			return GetObjectFromWindow(window) as EnvDTE.HTMLWindow;
		}

		/// <summary>
		/// Stored without checks. Until these setters run, LastActive is null and LastActiveType
		/// holds the enum's default value.
		/// </summary>
		internal void SetLastActive(EnvDTE.Window aLastActiveWindow) {
			_LastActive = aLastActiveWindow;
		}
		internal void SetLastActiveType(WindowType aLastActiveType) {
			_LastActiveType = aLastActiveType;
		}
	#region Properties

        /// <summary>
        /// Both frame properties query the selection monitor on every read and return null when the
        /// value is not a window frame.
        /// </summary>
        internal IVsWindowFrame ActiveWindowFrame
        {
            get
            {
                object windowFrame;
                VisualStudioServices.VsShellMonitorSelection.GetCurrentElementValue(WindowFrameElementId, out windowFrame);
                return windowFrame as IVsWindowFrame;
            }
        }

        internal IVsWindowFrame ActiveDocumentFrame
        {
            get
            {
                object windowFrame;
                VisualStudioServices.VsShellMonitorSelection.GetCurrentElementValue(DocumentFrameElementId, out windowFrame);
                return windowFrame as IVsWindowFrame;
            }
        }

		/// <summary>
		/// Active and ActiveDocument map the shell's current frames back to automation Windows.
		/// They are null when no frame or Window property is available.
		/// </summary>
		public EnvDTE.Window Active {
			get { return GetWindowFromWindowFrame(ActiveWindowFrame); }
		}

		public EnvDTE.Window ActiveDocument {
			get { return GetWindowFromWindowFrame(ActiveDocumentFrame); }
		}

		/// <summary>
		/// Returns the type of the Active window.
		/// </summary>
		public WindowType ActiveType {
			get {
				// Reads the automation model's ActiveWindow rather than the shell frame that
				// Active uses.
				EnvDTE.Window window = SolriNex.ApplicationObject.ActiveWindow;
				if(window != null)
					return ConvertWindowType(window.Type);
				return WindowType.Unknown;
			}
		}

		/// <summary>
		/// Returns the Intellisense completion pane handle, if active.
		/// </summary>
		public HWND CompletorPaneHandle {
			get {
				// When several completion panes are visible, the last handle in the hook monitor's
				// list is returned; none gives HWND.Empty.
				IntPtr[] completorPanes = SolriNex.HookMonitor.GetVisibleCompletorPanes();
				if(completorPanes.Length == 0)
					return HWND.Empty;
				return (HWND)completorPanes[completorPanes.Length - 1];
			}
		}

		/// <summary>
		/// Returns the LastActive window, as a WindowType.
		/// </summary>
		public WindowType LastActiveType { 
			get { return _LastActiveType; }
		}

		/// <summary>
		/// Returns the LastActive window, as a Window.
		/// </summary>
		public EnvDTE.Window LastActive {
			get { return _LastActive; }
		}

		public bool IsIntellisenseActive {
			// The visible panes are counted again on every read.
			get { return SolriNex.HookMonitor.GetVisibleCompletorPanes().Length > 0; }
		}

		/// <summary>
		/// Returns True if IntelliTip is active.
		/// </summary>
		public bool IsTipWindowActive {
			get { return SolriNex.HookMonitor.GetVisibleTipWindows().Length > 0; }
		}

		/// <summary>
		/// Returns the TipWindow window handle, if active.
		/// </summary>
		public HWND TipWindowHandle {
			get {
				IntPtr[] visibleTips = SolriNex.HookMonitor.GetVisibleTipWindows();
				if(visibleTips.Length == 0)
					return HWND.Empty;
				return (HWND)visibleTips[visibleTips.Length - 1];
			}
		}

        /// <summary>
        /// Returns the handles of all visible tip windows.
        /// </summary>
        public HWND[] VisibleTipWindows
        {
            get
            {
                // Wraps each raw handle in an HWND, keeping the hook monitor's order.
                return Array.ConvertAll<IntPtr, HWND>(
                    SolriNex.HookMonitor.GetVisibleTipWindows(),
                    delegate(IntPtr handle) { return new HWND(handle); });
            }
        }

		public ToolBox Toolbox {
			// Unlike Get, an exception from the window lookup or from the ToolBox cast reaches the
			// caller.
			get { return (EnvDTE.ToolBox)SolriNex.ApplicationObject.Windows.Item("{B1E99781-AB81-11D0-B683-00AA00A3EE26}").Object; }
		}

	#endregion

		/// <summary>
		/// Any exception from Windows.Item, such as for an unknown kind, is logged and turned into
		/// null, so callers only need to test for null.
		/// </summary>
		private EnvDTE.Window Get(string windowObjectKindGuid) {
			try {
				return SolriNex.ApplicationObject.Windows.Item(windowObjectKindGuid);
			}
			catch(Exception x) {
				Log.SendException(String.Format("Exception raised while trying to get window, {0}", windowObjectKindGuid), x);
				return null;
			}
		}
		private void Activate(string windowObjectKindGuid) {
			EnvDTE.Window window = Get(windowObjectKindGuid);
			if(window != null)
				window.Activate();
		}
		/// <summary>
		/// Does nothing when no completion pane is visible. When insertSelectedWord is true, the
		/// word is accepted by running Edit.BreakLine with the flag set, so ehCommandExecuted can
		/// undo any line break that follows. The flag is cleared in finally even if the command
		/// throws. Otherwise the active text view's completion list is closed without inserting
		/// anything, and nothing happens when no view is active.
		/// </summary>
		public void CloseIntellisense(bool insertSelectedWord){
			if(!IsIntellisenseActive)
				return;
			if(insertSelectedWord) {
				_ClosingIntellisense = true;
				try {
					_OldPoint = SolriNex.Caret.SourcePoint;
					SolriNex.Command.Execute("Edit.BreakLine");
				}
				finally {
					_ClosingIntellisense = false;
				}
			}
			else {
				TextView view = SolriNex.TextViews.Active;
				if(view == null)
					return;
				view.Intellisense.Close();
			}
		}
		/// <summary>
		/// Maps each listed automation window type to the WindowType of the same name. Any other
		/// value becomes WindowType.Unknown, so this direction never throws.
		/// </summary>
		public WindowType ConvertWindowType(vsWindowType windowType) {
			switch (windowType) {
				case vsWindowType.vsWindowTypeAutos:
					return WindowType.Autos;
				case vsWindowType.vsWindowTypeBrowser:
					return WindowType.Browser;
				case vsWindowType.vsWindowTypeCallStack:
					return WindowType.CallStack;
				case vsWindowType.vsWindowTypeCodeWindow:
					return WindowType.CodeWindow;
				case vsWindowType.vsWindowTypeColorPalette:
					return WindowType.ColorPalette;
				case vsWindowType.vsWindowTypeDesigner:
					return WindowType.Designer;
				case vsWindowType.vsWindowTypeDocument:
					return WindowType.Document;
				case vsWindowType.vsWindowTypeDocumentOutline:
					return WindowType.DocumentOutline;
				case vsWindowType.vsWindowTypeFind:
					return WindowType.Find;
				case vsWindowType.vsWindowTypeFindReplace:
					return WindowType.FindReplace;
				case vsWindowType.vsWindowTypeImmediate:
					return WindowType.Immediate;
				case vsWindowType.vsWindowTypeLinkedWindowFrame:
					return WindowType.LinkedWindowFrame;
				case vsWindowType.vsWindowTypeLocals:
					return WindowType.Locals;
				case vsWindowType.vsWindowTypeMainWindow:
					return WindowType.MainWindow;
				case vsWindowType.vsWindowTypeOutput:
					return WindowType.Output;
				case vsWindowType.vsWindowTypePreview:
					return WindowType.Preview;
				case vsWindowType.vsWindowTypeProperties:
					return WindowType.Properties;
				case vsWindowType.vsWindowTypeRunningDocuments:
					return WindowType.RunningDocuments;
				case vsWindowType.vsWindowTypeSolutionExplorer:
					return WindowType.SolutionExplorer;
				case vsWindowType.vsWindowTypeTaskList:
					return WindowType.TaskList;
				case vsWindowType.vsWindowTypeThreads:
					return WindowType.Threads;
				case vsWindowType.vsWindowTypeToolbox:
					return WindowType.Toolbox;
				case vsWindowType.vsWindowTypeToolWindow:
					return WindowType.ToolWindow;
				case vsWindowType.vsWindowTypeWatch:
					return WindowType.Watch;
					default:
						return WindowType.Unknown;
			}
		}
		/// <summary>
		/// Reverse mapping. WindowType.Unknown, or any value not listed, throws instead of
		/// returning a default.
		/// </summary>
		public vsWindowType ConvertWindowType(WindowType windowType) {
			switch (windowType) {
				case WindowType.Autos:
					return vsWindowType.vsWindowTypeAutos;
				case WindowType.Browser:
					return vsWindowType.vsWindowTypeBrowser;
				case WindowType.CallStack:
					return vsWindowType.vsWindowTypeCallStack;
				case WindowType.CodeWindow:
					return vsWindowType.vsWindowTypeCodeWindow;
				case WindowType.ColorPalette:
					return vsWindowType.vsWindowTypeColorPalette;
				case WindowType.Designer:
					return vsWindowType.vsWindowTypeDesigner;
				case WindowType.Document:
					return vsWindowType.vsWindowTypeDocument;
				case WindowType.DocumentOutline:
					return vsWindowType.vsWindowTypeDocumentOutline;
				case WindowType.Find:
					return vsWindowType.vsWindowTypeFind;
				case WindowType.FindReplace:
					return vsWindowType.vsWindowTypeFindReplace;
				case WindowType.Immediate:
					return vsWindowType.vsWindowTypeImmediate;
				case WindowType.LinkedWindowFrame:
					return vsWindowType.vsWindowTypeLinkedWindowFrame;
				case WindowType.Locals:
					return vsWindowType.vsWindowTypeLocals;
				case WindowType.MainWindow:
					return vsWindowType.vsWindowTypeMainWindow;
				case WindowType.Output:
					return vsWindowType.vsWindowTypeOutput;
				case WindowType.Preview:
					return vsWindowType.vsWindowTypePreview;
				case WindowType.Properties:
					return vsWindowType.vsWindowTypeProperties;
				case WindowType.RunningDocuments:
					return vsWindowType.vsWindowTypeRunningDocuments;
				case WindowType.SolutionExplorer:
					return vsWindowType.vsWindowTypeSolutionExplorer;
				case WindowType.TaskList:
					return vsWindowType.vsWindowTypeTaskList;
				case WindowType.Threads:
					return vsWindowType.vsWindowTypeThreads;
				case WindowType.Toolbox:
					return vsWindowType.vsWindowTypeToolbox;
				case WindowType.ToolWindow:
					return vsWindowType.vsWindowTypeToolWindow;
				case WindowType.Watch:
					return vsWindowType.vsWindowTypeWatch;
				default:
					throw new ZenmeRixException("Cannot convert WindowType.Unknown to a vsWindowType enum.");
			}
		}
		public void DisplayIntellisense() {
			// Runs the IDE's Edit.CompleteWord command to open the completion list.
			SolriNex.Command.Execute("Edit.CompleteWord");
		}
		public void ForceCloseTipWindow() {
			// The guard checks tip windows, so with no tip window
			// showing this does nothing.
			if(!IsTipWindowActive)
				return;
			// Selection.Cancel is the command used to dismiss the tip.
			SolriNex.Command.Execute("Selection.Cancel");
		}
		/// <summary>
		/// Every overload passes Get the braced GUID string form, 32 hex digits with hyphens inside
		/// braces; the Type overload uses Type.GUID.
		/// </summary>
		public EnvDTE.Window GetWindow(String guid)                     { return Get(guid); }
		public EnvDTE.Window GetWindow(Guid guid)                       { return Get(guid.ToString("B")); }
		public EnvDTE.Window GetWindow(Type type)                       { return Get(type.GUID.ToString("B")); }

		/// <summary>
		/// True only when the window's automation object is a TextWindow; a window without an
		/// object gives false.
		/// </summary>
		public bool IsCodeWindow(EnvDTE.Window window) {
			object obj = GetObjectFromWindow(window);
			if(obj == null)
				return false;
			return obj is EnvDTE.TextWindow;
		}
		public bool IsDesigner(EnvDTE.Window window) {
			object obj = GetObjectFromWindow(window);
			if(obj == null)
				return false;
			// Treats the window as a designer when the object's runtime type implements
			// IDesignerHost, found by the interface's full name.
			return obj.GetType().GetInterface(typeof(IDesignerHost).FullName) != null;
		}
		public bool IsHTMLWindow(EnvDTE.Window window) {
			return GetHtmlWindowFromWindow(window) != null;
		}
		/// <summary>
		/// IsHTMLCodeWindow and IsHTMLDesigner tell the source and design tabs apart by CurrentTab,
		/// so any other tab gives false for both.
		/// </summary>
		public bool IsHTMLCodeWindow(EnvDTE.Window window) {
			HTMLWindow htmlWindow = GetHtmlWindowFromWindow(window);
			if(htmlWindow == null)
				return false;
			return htmlWindow.CurrentTab == vsHTMLTabs.vsHTMLTabsSource;
		}
		public bool IsHTMLDesigner(EnvDTE.Window window) {
			HTMLWindow htmlWindow = GetHtmlWindowFromWindow(window);
			if(htmlWindow == null)
				return false;
			return htmlWindow.CurrentTab == vsHTMLTabs.vsHTMLTabsDesign;
		}
		public EnvDTE.Window ShowWindow(string guid) {
			// Returns window if found, null otherwise
			EnvDTE.Window result = Get(guid);
			if(result == null)
				return null;
			// A hidden window is made visible before it is activated.
			if(!result.Visible)
				result.Visible = true;
			result.Activate();
			return result;
		}
		public EnvDTE.Window ShowWindow(Guid guid) { return ShowWindow(guid.ToString("B")); }
		public EnvDTE.Window ShowWindow(Type type) { return ShowWindow(type.GUID.ToString("B")); }
		public void ShowStartPage(){
			// Versions at least VisualStudioVersion.VS2005 use View.StartPage; earlier ones use
			// Help.ShowStartPage.
			if(SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
				SolriNex.Command.Execute("View.StartPage");
			else
				SolriNex.Command.Execute("Help.ShowStartPage");
		}

		[Obsolete("Use SolriNex.Windows.CloseIntellisense"), EditorBrowsable(EditorBrowsableState.Never)]
		public void ForceCloseIntellisense(bool insertSelectedWord){
			// Forwards unchanged to CloseIntellisense.
			CloseIntellisense(insertSelectedWord);
		}

		[Obsolete("Use SolriNex.IDE.IsMenuActive"), EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsMenuActive{
			get{ return SolriNex.IDEMonitor.IsMenuActive;}
		}

		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.Windows.VisibleTipWindows")]
		public HwndCollection TipWindowCollection{
			// Builds a new collection from the current handles on every read, so later tip-window
			// changes are not reflected in a collection already returned.
			get {
				HwndCollection result = new HwndCollection();
				IntPtr handle;
				IntPtr[] visibleTips = SolriNex.HookMonitor.GetVisibleTipWindows();
				for(int i = 0; i < visibleTips.Length; i++) {
					handle = visibleTips[i];
					result.Add((HWND)handle);
				}
				return result;
			}
		}
	}
}
