// IDE stand-in (stubs/Ide): the tool windows of add-ins. CreateToolWindow2 creates the control class the add-in names
// (from the assembly it names) and hosts it in a form of its own: the window shows the form while it is visible. The
// shell's frame of a tool window answers the properties the add-in reads, and the UI shell finds a tool window's
// frame by its GUID. Throws NotSupportedException only in the members that no caller of this tree calls (docking,
// linking, selection containers, and the UI shell's members other than FindToolWindow).
namespace IdeStandIn {
	using System;
	using System.Windows.Forms;
	using EnvDTE;
	using Microsoft.VisualStudio.Shell.Interop;

	public class ToolWindowObject : Window {
		DteObject _Dte;
		Form _Form;

		public ToolWindowObject(DteObject dte, string caption, Guid guid, Control control) {
			_Dte = dte;
			Guid = guid;
			Control = control;
			Frame = new ToolWindowFrameObject(this);
			_Form = new Form();
			_Form.Text = caption;
			_Form.ShowInTaskbar = false;
			control.Dock = DockStyle.Fill;
			_Form.Controls.Add(control);
		}

		public Guid Guid { get; private set; }
		/// <summary>The add-in's control that the window holds.</summary>
		public Control Control { get; private set; }
		public ToolWindowFrameObject Frame { get; private set; }
		/// <summary>The picture of the window's tab, as the add-in set it.</summary>
		public object TabPicture { get; private set; }

		public void SetFocus() { _Form.Activate(); }
		public void SetKind(vsWindowType eKind) { throw new NotSupportedException(); }
		public void Detach() { throw new NotSupportedException(); }
		public void Attach(IntPtr lWindowHandle) { throw new NotSupportedException(); }
		public void Activate() { Visible = true; _Form.Activate(); }
		public void Close(vsSaveChanges SaveChanges = vsSaveChanges.vsSaveChangesNo) { Visible = false; }
		public void SetSelectionContainer(ref object[] Objects) { throw new NotSupportedException(); }
		public void SetTabPicture(object Picture) { TabPicture = Picture; }
		public Windows Collection { get { return _Dte.Windows; } }
		public bool Visible { get { return _Form.Visible; } set { _Form.Visible = value; } }
		public int Left { get { return _Form.Left; } set { _Form.Left = value; } }
		public int Top { get { return _Form.Top; } set { _Form.Top = value; } }
		public int Width { get { return _Form.Width; } set { _Form.Width = value; } }
		public int Height { get { return _Form.Height; } set { _Form.Height = value; } }
		/// <summary>
		/// WindowState is only stored here and never maximizes, minimizes or restores the form,
		/// unlike the IDE, where setting it changes how the window is shown.
		/// </summary>
		public vsWindowState WindowState { get; set; }
		public vsWindowType Type { get { return vsWindowType.vsWindowTypeToolWindow; } }
		public LinkedWindows LinkedWindows { get { throw new NotSupportedException(); } }
		public Window LinkedWindowFrame { get { throw new NotSupportedException(); } }
		public IntPtr HWnd { get { return _Form.Handle; } }
		public string Kind { get { return "Tool"; } }
		public string ObjectKind { get { return Guid.ToString("B").ToUpperInvariant(); } }
		public object Object { get { return Control; } }
		public object get_DocumentData(string bstrWhichData = "") { return null; }
		public ProjectItem ProjectItem { get { return null; } }
		public Project Project { get { return null; } }
		public DTE DTE { get { return _Dte; } }
		public Document Document { get { return null; } }
		public object Selection { get { return null; } }
		public bool Linkable { get { return false; } set { throw new NotSupportedException(); } }
		public string Caption { get { return _Form.Text; } set { _Form.Text = value; } }
		/// <summary>
		/// A tool window always reports itself as floating here, since it is hosted in a form of
		/// its own, and setting the property throws, where the IDE docks or floats the window.
		/// </summary>
		public bool IsFloating { get { return true; } set { throw new NotSupportedException(); } }
		public bool AutoHides { get { return false; } set { throw new NotSupportedException(); } }
		public ContextAttributes ContextAttributes { get { throw new NotSupportedException(); } }
	}

	public class ToolWindowFrameObject : IVsWindowFrame {
		ToolWindowObject _Window;

		public ToolWindowFrameObject(ToolWindowObject window) {
			_Window = window;
		}

		/// <summary>
		/// Only the window object, the caption and the frame type are answered. Every other
		/// property gives null and E_NOINTERFACE, where the IDE's frame answers many more.
		/// </summary>
		public int GetProperty(int propid, out object pvar) {
			switch ((__VSFPROPID)propid) {
				case __VSFPROPID.VSFPROPID_ExtWindowObject:
					pvar = _Window;
					return HResult.S_OK;
				case __VSFPROPID.VSFPROPID_Caption:
					pvar = _Window.Caption;
					return HResult.S_OK;
				case __VSFPROPID.VSFPROPID_Type:
					pvar = (int)__WindowFrameTypeFlags.WINDOWFRAMETYPE_Tool;
					return HResult.S_OK;
			}
			pvar = null;
			return HResult.E_NOINTERFACE;
		}
		/// <summary>
		/// Every property write is refused and the value dropped, unlike the IDE's frame, which
		/// stores the properties it supports.
		/// </summary>
		public int SetProperty(int propid, object var) { return HResult.E_NOINTERFACE; }
		/// <summary>
		/// No GUID property is answered: pguid is always Guid.Empty and the result E_NOINTERFACE,
		/// whatever propid asks for.
		/// </summary>
		public int GetGuidProperty(int propid, out Guid pguid) {
			pguid = Guid.Empty;
			return HResult.E_NOINTERFACE;
		}
		public int SetGuidProperty(int propid, ref Guid rguid) { return HResult.E_NOINTERFACE; }
		public int Show() {
			_Window.Activate();
			return HResult.S_OK;
		}
		public int ShowNoActivate() {
			_Window.Visible = true;
			return HResult.S_OK;
		}
		public int Hide() {
			_Window.Visible = false;
			return HResult.S_OK;
		}
		public int IsVisible() { return _Window.Visible ? HResult.S_OK : HResult.S_FALSE; }
		public int IsOnScreen(out int pfOnScreen) {
			pfOnScreen = _Window.Visible ? 1 : 0;
			return HResult.S_OK;
		}
		public int CloseFrame(uint grfSaveOptions) {
			_Window.Close();
			return HResult.S_OK;
		}
		/// <summary>
		/// No view interface is ever handed out here: ppv stays zero even for the interface of the
		/// add-in's control.
		/// </summary>
		public int QueryViewInterface(ref Guid riid, out IntPtr ppv) {
			ppv = IntPtr.Zero;
			return HResult.E_NOINTERFACE;
		}
		public int SetFramePos(VSSETFRAMEPOS dwSFP, ref Guid rguidRelativeTo, int x, int y, int cx, int cy) { throw new NotSupportedException(); }
		/// <summary>A floating frame, at the form's place and size.</summary>
		public int GetFramePos(VSSETFRAMEPOS[] pdwSFP, out Guid pguidRelativeTo, out int px, out int py, out int pcx, out int pcy) {
			pdwSFP[0] = VSSETFRAMEPOS.SFP_fFloat;
			pguidRelativeTo = Guid.Empty;
			px = _Window.Left;
			py = _Window.Top;
			pcx = _Window.Width;
			pcy = _Window.Height;
			return HResult.S_OK;
		}
	}

	public class UIShellObject : IVsUIShell {
		DteObject _Dte;

		public UIShellObject(DteObject dte) {
			_Dte = dte;
		}

		/// <summary>The frame of the tool window created with this GUID; none is created here.</summary>
		public int FindToolWindow(uint grfFTW, ref Guid rguidPersistenceSlot, out IVsWindowFrame ppWindowFrame) {
			ppWindowFrame = null;
			foreach (ToolWindowObject window in _Dte.ToolWindowList)
				if (window.Guid == rguidPersistenceSlot) {
					ppWindowFrame = window.Frame;
					return HResult.S_OK;
				}
			return HResult.E_FAIL;
		}
		public int GetToolWindowEnum(out IEnumWindowFrames ppenum) { throw new NotSupportedException(); }
		public int GetDocumentWindowEnum(out IEnumWindowFrames ppenum) { throw new NotSupportedException(); }
		public int CreateToolWindow(uint grfCTW, uint dwToolWindowId, object punkTool, ref Guid rclsidTool, ref Guid rguidPersistenceSlot, ref Guid rguidAutoActivate, Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp, string pszCaption, int[] pfDefaultPosition, out IVsWindowFrame ppWindowFrame) { throw new NotSupportedException(); }
		public int CreateDocumentWindow(uint grfCDW, string pszMkDocument, IVsUIHierarchy pUIH, uint itemid, IntPtr punkDocView, IntPtr punkDocData, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidCmdUI, Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp, string pszOwnerCaption, string pszEditorCaption, int[] pfDefaultPosition, out IVsWindowFrame ppWindowFrame) { throw new NotSupportedException(); }
		public int SetErrorInfo(int hr, string pszDescription, uint dwReserved, string pszHelpKeyword, string pszSource) { throw new NotSupportedException(); }
		public int ReportErrorInfo(int hr) { throw new NotSupportedException(); }
		public int GetDialogOwnerHwnd(out IntPtr phwnd) { throw new NotSupportedException(); }
		public int EnableModeless(int fEnable) { throw new NotSupportedException(); }
		public int SaveDocDataToFile(VSSAVEFLAGS grfSave, object pPersistFile, string pszUntitledPath, out string pbstrDocumentNew, out int pfCanceled) { throw new NotSupportedException(); }
		public int SetupToolbar(IntPtr hwnd, IVsToolWindowToolbar ptwt, out IVsToolWindowToolbarHost pptwth) { throw new NotSupportedException(); }
		public int SetForegroundWindow() { throw new NotSupportedException(); }
		public int TranslateAcceleratorAsACmd(Microsoft.VisualStudio.OLE.Interop.MSG[] pMsg) { throw new NotSupportedException(); }
		public int UpdateCommandUI(int fImmediateUpdate) { throw new NotSupportedException(); }
		public int UpdateDocDataIsDirtyFeedback(uint docCookie, int fDirty) { throw new NotSupportedException(); }
		public int RefreshPropertyBrowser(int dispid) { throw new NotSupportedException(); }
		public int SetWaitCursor() { throw new NotSupportedException(); }
		public int PostExecCommand(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, ref object pvaIn) { throw new NotSupportedException(); }
		public int ShowContextMenu(uint dwCompRole, ref Guid rclsidActive, int nMenuId, POINTS[] pos, Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget pCmdTrgtActive) { throw new NotSupportedException(); }
		public int ShowMessageBox(uint dwCompRole, ref Guid rclsidComp, string pszTitle, string pszText, string pszHelpFile, uint dwHelpContextID, OLEMSGBUTTON msgbtn, OLEMSGDEFBUTTON msgdefbtn, OLEMSGICON msgicon, int fSysAlert, out int pnResult) { throw new NotSupportedException(); }
		public int SetMRUComboText(ref Guid pguidCmdGroup, uint dwCmdID, string lpszText, int fAddToList) { throw new NotSupportedException(); }
		public int SetToolbarVisibleInFullScreen(Guid[] pguidCmdGroup, uint dwToolbarId, int fVisibleInFullScreen) { throw new NotSupportedException(); }
		public int FindToolWindowEx(uint grfFTW, ref Guid rguidPersistenceSlot, uint dwToolWinId, out IVsWindowFrame ppWindowFrame) { throw new NotSupportedException(); }
		public int GetAppName(out string pbstrAppName) { throw new NotSupportedException(); }
		public int GetVSSysColor(VSSYSCOLOR dwSysColIndex, out uint pdwRGBval) { throw new NotSupportedException(); }
		public int SetMRUComboTextW(Guid[] pguidCmdGroup, uint dwCmdID, string pwszText, int fAddToList) { throw new NotSupportedException(); }
		public int PostSetFocusMenuCommand(ref Guid pguidCmdGroup, uint nCmdID) { throw new NotSupportedException(); }
		public int GetCurrentBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { throw new NotSupportedException(); }
		public int AddNewBFNavigationItem(IVsWindowFrame pWindowFrame, string bstrData, object punk, int fReplaceCurrent) { throw new NotSupportedException(); }
		public int OnModeChange(DBGMODE dbgmodeNew) { throw new NotSupportedException(); }
		public int GetErrorInfo(out string pbstrErrText) { throw new NotSupportedException(); }
		public int GetOpenFileNameViaDlg(VSOPENFILENAMEW[] pOpenFileName) { throw new NotSupportedException(); }
		public int GetSaveFileNameViaDlg(VSSAVEFILENAMEW[] pSaveFileName) { throw new NotSupportedException(); }
		public int GetDirectoryViaBrowseDlg(VSBROWSEINFOW[] pBrowse) { throw new NotSupportedException(); }
		public int CenterDialogOnWindow(IntPtr hwndDialog, IntPtr hwndParent) { throw new NotSupportedException(); }
		public int GetPreviousBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { throw new NotSupportedException(); }
		public int GetNextBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { throw new NotSupportedException(); }
		public int GetURLViaDlg(string pszDlgTitle, string pszStaticLabel, string pszHelpTopic, out string pbstrURL) { throw new NotSupportedException(); }
		public int RemoveAdjacentBFNavigationItem(RemoveBFDirection rdDir) { throw new NotSupportedException(); }
		public int RemoveCurrentNavigationDupes(RemoveBFDirection rdDir) { throw new NotSupportedException(); }
	}
}
