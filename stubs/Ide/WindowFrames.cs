// IDE stand-in (stubs/Ide): the shell's window frames and selection monitor: each text window sits in a frame that
// answers the properties the add-in reads (its document's path and cookie, its automation window, its view and
// buffer), and the selection monitor names the active window's frame as the current window and document frame and
// keeps the UI contexts (each context's cookie and whether it is active), telling its selection event sinks of each
// change. Throws NotSupportedException only in the members that no caller of this tree calls (frame positions, the
// current selection).
namespace IdeStandIn {
	using System;
	using System.Collections.Generic;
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
		List<Guid> _Contexts = new List<Guid>();
		HashSet<uint> _Active = new HashSet<uint>();
		Dictionary<uint, IVsSelectionEvents> _Sinks = new Dictionary<uint, IVsSelectionEvents>();
		uint _NextSink = 1;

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
		public int AdviseSelectionEvents(IVsSelectionEvents pSink, out uint pdwCookie) {
			pdwCookie = _NextSink++;
			_Sinks.Add(pdwCookie, pSink);
			return HResult.S_OK;
		}
		public int UnadviseSelectionEvents(uint dwCookie) {
			return _Sinks.Remove(dwCookie) ? HResult.S_OK : HResult.E_INVALIDARG;
		}
		/// <summary>A context's cookie is its place in the order the contexts were first asked for.</summary>
		public int GetCmdUIContextCookie(ref Guid rguidCmdUI, out uint pdwCmdUICookie) {
			if (!_Contexts.Contains(rguidCmdUI))
				_Contexts.Add(rguidCmdUI);
			pdwCmdUICookie = (uint)_Contexts.IndexOf(rguidCmdUI) + 1;
			return HResult.S_OK;
		}
		public int IsCmdUIContextActive(uint dwCmdUICookie, out int pfActive) {
			pfActive = _Active.Contains(dwCmdUICookie) ? 1 : 0;
			return dwCmdUICookie >= 1 && dwCmdUICookie <= _Contexts.Count ? HResult.S_OK : HResult.E_INVALIDARG;
		}
		public int SetCmdUIContext(uint dwCmdUICookie, int fActive) {
			if (dwCmdUICookie < 1 || dwCmdUICookie > _Contexts.Count)
				return HResult.E_INVALIDARG;
			if ((fActive != 0) == _Active.Contains(dwCmdUICookie))
				return HResult.S_OK;
			if (fActive != 0)
				_Active.Add(dwCmdUICookie);
			else
				_Active.Remove(dwCmdUICookie);
			foreach (IVsSelectionEvents sink in new List<IVsSelectionEvents>(_Sinks.Values))
				sink.OnCmdUIContextChanged(dwCmdUICookie, fActive != 0 ? 1 : 0);
			return HResult.S_OK;
		}
	}
}
