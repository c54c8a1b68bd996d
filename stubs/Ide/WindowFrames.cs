// IDE stand-in (stubs/Ide): the shell's window frames and selection monitor: each text window sits in a frame that
// answers the properties the add-in reads (its document's path and cookie, its automation window, its view and
// buffer), and the selection monitor names the active window's frame as the current window and document frame.
// Throws NotSupportedException only in the members that no caller of this tree calls (frame positions, selection
// events and UI contexts).
namespace IdeStandIn {
	using System;
	using Microsoft.VisualStudio.Shell.Interop;

	public class WindowFrameObject : IVsWindowFrame {
		DteObject _Dte;
		WindowObject _Window;

		public WindowFrameObject(DteObject dte, WindowObject window) {
			_Dte = dte;
			_Window = window;
		}

		public int GetProperty(int propid, out object pvar) {
			DocumentObject document = _Window.DocumentObject;
			switch ((__VSFPROPID)propid) {
				case __VSFPROPID.VSFPROPID_pszMkDocument:
					pvar = document.FullName;
					return HResult.S_OK;
				case __VSFPROPID.VSFPROPID_DocCookie:
					pvar = (int)_Dte.ServiceObjects.RunningDocumentTable.CookieOf(document);
					return HResult.S_OK;
				case __VSFPROPID.VSFPROPID_ExtWindowObject:
					pvar = _Window;
					return HResult.S_OK;
				case __VSFPROPID.VSFPROPID_DocView:
					pvar = document.View;
					return HResult.S_OK;
				case __VSFPROPID.VSFPROPID_DocData:
					pvar = document.Buffer;
					return HResult.S_OK;
				case __VSFPROPID.VSFPROPID_Caption:
					pvar = _Window.Caption;
					return HResult.S_OK;
				case __VSFPROPID.VSFPROPID_Type:
					pvar = (int)__WindowFrameTypeFlags.WINDOWFRAMETYPE_Document;
					return HResult.S_OK;
			}
			pvar = null;
			return HResult.E_NOINTERFACE;
		}
		public int SetProperty(int propid, object var) { return HResult.E_NOINTERFACE; }
		public int GetGuidProperty(int propid, out Guid pguid) {
			pguid = Guid.Empty;
			return HResult.E_NOINTERFACE;
		}
		public int SetGuidProperty(int propid, ref Guid rguid) { return HResult.E_NOINTERFACE; }
		public int Show() {
			_Window.Activate();
			return HResult.S_OK;
		}
		public int ShowNoActivate() { return HResult.S_OK; }
		public int Hide() { return HResult.S_OK; }
		public int IsVisible() { return _Window.Visible ? HResult.S_OK : HResult.S_FALSE; }
		public int IsOnScreen(out int pfOnScreen) {
			pfOnScreen = _Window.Visible ? 1 : 0;
			return HResult.S_OK;
		}
		public int CloseFrame(uint grfSaveOptions) {
			_Window.Close();
			return HResult.S_OK;
		}
		/// <summary>The frame's view (the text view) answers the interfaces it implements.</summary>
		public int QueryViewInterface(ref Guid riid, out IntPtr ppv) {
			ppv = IntPtr.Zero;
			foreach (Type type in typeof(TextViewObject).GetInterfaces())
				if (type.GUID == riid) {
					ppv = System.Runtime.InteropServices.Marshal.GetComInterfaceForObject(_Window.DocumentObject.View, type);
					return HResult.S_OK;
				}
			return HResult.E_NOINTERFACE;
		}
		public int SetFramePos(VSSETFRAMEPOS dwSFP, ref Guid rguidRelativeTo, int x, int y, int cx, int cy) { throw new NotSupportedException(); }
		public int GetFramePos(VSSETFRAMEPOS[] pdwSFP, out Guid pguidRelativeTo, out int px, out int py, out int pcx, out int pcy) { throw new NotSupportedException(); }
	}

	public class MonitorSelectionObject : IVsMonitorSelection {
		const uint SEID_WindowFrame = 1;
		const uint SEID_DocumentFrame = 2;
		DteObject _Dte;

		public MonitorSelectionObject(DteObject dte) {
			_Dte = dte;
		}

		/// <summary>The active window's frame stands as both the current window frame and document frame.</summary>
		public int GetCurrentElementValue(uint elementid, out object pvarValue) {
			WindowObject window = (WindowObject)_Dte.ActiveWindow;
			pvarValue = null;
			if (elementid != SEID_WindowFrame && elementid != SEID_DocumentFrame)
				return HResult.E_INVALIDARG;
			if (window != null)
				pvarValue = window.Frame;
			return HResult.S_OK;
		}
		public int GetCurrentSelection(out IntPtr ppHier, out uint pitemid, out IVsMultiItemSelect ppMIS, out IntPtr ppSC) { throw new NotSupportedException(); }
		public int AdviseSelectionEvents(IVsSelectionEvents pSink, out uint pdwCookie) { throw new NotSupportedException(); }
		public int UnadviseSelectionEvents(uint dwCookie) { throw new NotSupportedException(); }
		public int GetCmdUIContextCookie(ref Guid rguidCmdUI, out uint pdwCmdUICookie) { throw new NotSupportedException(); }
		public int IsCmdUIContextActive(uint dwCmdUICookie, out int pfActive) { throw new NotSupportedException(); }
		public int SetCmdUIContext(uint dwCmdUICookie, int fActive) { throw new NotSupportedException(); }
	}
}
