// IDE stand-in (stubs/Ide): the VSIP services that the host hands out through its service provider: the text
// manager (views of the open buffers, the active view, its events, the packages' marker types (Packages.cs)), the
// running document table (the open documents by cookie and path), the UI shell (ToolWindows.cs), the command name
// mapping (EditCommands.cs), the local registry (SmartTags.cs) and the proffer service (Packages.cs). Throws NotSupportedException only in the members
// that no caller of this tree calls (preferences, source control, marker type interfaces and count, shortcut and
// selection-action objects, independent views, lock holders).
namespace IdeStandIn {
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;

	public class Services {
		Dictionary<Guid, object> _Services = new Dictionary<Guid, object>();
		public Services(DteObject dte) {
			TextManager = new TextManagerObject();
			RunningDocumentTable = new RunningDocumentTableObject(dte);
			_Services.Add(typeof(SVsTextManager).GUID, TextManager);
			_Services.Add(typeof(SVsRunningDocumentTable).GUID, RunningDocumentTable);
			_Services.Add(typeof(SVsShellMonitorSelection).GUID, new MonitorSelectionObject(dte));
			_Services.Add(typeof(SVsUIShell).GUID, new UIShellObject(dte));
			_Services.Add(typeof(SVsStatusbar).GUID, dte.StatusBar);
			_Services.Add(typeof(SVsLinkedUndoTransactionManager).GUID, new LinkedUndoTransactionManagerObject());
			_Services.Add(typeof(EnvDTE.DTE).GUID, dte); // SDTE
			_Services.Add(typeof(SVsCmdNameMapping).GUID, new CommandNameMappingObject(dte));
			_Services.Add(typeof(SLocalRegistry).GUID, new LocalRegistryObject(dte));
			BuildManager = new SolutionBuildManagerObject();
			_Services.Add(typeof(SVsSolutionBuildManager).GUID, BuildManager);
			ProfferService = new ProfferServiceObject();
			TextManager.ProfferService = ProfferService;
			_Services.Add(typeof(SProfferService).GUID, ProfferService);
		}
		public ProfferServiceObject ProfferService { get; private set; }
		public SolutionBuildManagerObject BuildManager { get; private set; }
		public TextManagerObject TextManager { get; private set; }
		public RunningDocumentTableObject RunningDocumentTable { get; private set; }
		public object Find(Guid service) {
			object result;
			_Services.TryGetValue(service, out result);
			return result;
		}
	}

	public partial class TextManagerObject : IVsTextManager, IConnectionPointContainer {
		List<TextViewObject> _Views = new List<TextViewObject>();
		ConnectionPoints _Points;

		public TextManagerObject() {
			_Points = new ConnectionPoints(this, typeof(IVsTextManagerEvents));
		}

		internal TextViewObject ActiveView { get; set; }
		internal void RegisterDocument(DocumentObject document) { RegisterView(document.View, document.Buffer); }
		internal void UnregisterDocument(DocumentObject document) { UnregisterView(document.View); }

		public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }
		public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) { _Points.Find(ref riid, out ppCP); }

		public int RegisterView(IVsTextView pView, IVsTextBuffer pBuffer) {
			_Views.Add((TextViewObject)pView);
			foreach (IVsTextManagerEvents sink in _Points.Sinks<IVsTextManagerEvents>())
				sink.OnRegisterView(pView);
			return HResult.S_OK;
		}
		public int UnregisterView(IVsTextView pView) {
			foreach (IVsTextManagerEvents sink in _Points.Sinks<IVsTextManagerEvents>())
				sink.OnUnregisterView(pView);
			_Views.Remove((TextViewObject)pView);
			return HResult.S_OK;
		}
		public int EnumViews(IVsTextBuffer pBuffer, out IVsEnumTextViews ppEnum) {
			List<IVsTextView> views = new List<IVsTextView>();
			foreach (TextViewObject view in _Views)
				if (pBuffer == null || view.Buffer == pBuffer)
					views.Add(view);
			ppEnum = new TextViewEnumerator(views);
			return HResult.S_OK;
		}
		public int CreateSelectionAction(IVsTextBuffer pBuffer, out IVsTextSelectionAction ppAction) { throw new NotSupportedException(); }
		public int MapFilenameToLanguageSID(string pszFileName, out Guid pguidLangSID) { throw new NotSupportedException(); }
		public int GetMarkerTypeInterface(int iMarkerTypeID, out IVsTextMarkerType ppMarkerType) { throw new NotSupportedException(); }
		public int GetMarkerTypeCount(out int piMarkerTypeCount) { throw new NotSupportedException(); }
		/// <summary>The active view, or the view of the given buffer; none is E_FAIL.</summary>
		public int GetActiveView(int fMustHaveFocus, IVsTextBuffer pBuffer, out IVsTextView ppView) {
			// This stub ignores fMustHaveFocus and returns the active view whether or not it has
			// focus, unlike Visual Studio, which then accepts only a view that has focus.
			ppView = null;
			if (pBuffer == null)
				ppView = ActiveView;
			else if (ActiveView != null && ActiveView.Buffer == pBuffer)
				ppView = ActiveView;
			else
				foreach (TextViewObject view in _Views)
					if (view.Buffer == pBuffer)
						ppView = view;
			return ppView == null ? HResult.E_FAIL : HResult.S_OK;
		}
		/// <summary>The editor's tab settings (the same for every language); the other preferences are left as asked.</summary>
		public int GetUserPreferences(VIEWPREFERENCES[] pViewPrefs, FRAMEPREFERENCES[] pFramePrefs, LANGPREFERENCES[] pLangPrefs, FONTCOLORPREFERENCES[] pColorPrefs) {
			for (int i = 0; pLangPrefs != null && i < pLangPrefs.Length; i++) {
				pLangPrefs[i].uTabSize = Editing.TabSize;
				pLangPrefs[i].uIndentSize = Editing.IndentSize;
				pLangPrefs[i].fInsertTabs = Editing.InsertTabs ? 1u : 0u;
			}
			return HResult.S_OK;
		}
		public int SetUserPreferences(VIEWPREFERENCES[] pViewPrefs, FRAMEPREFERENCES[] pFramePrefs, LANGPREFERENCES[] pLangPrefs, FONTCOLORPREFERENCES[] pColorPrefs) { throw new NotSupportedException(); }
		/// <summary>
		/// These file-change methods, and the two further down, only return S_OK in this stub.
		/// Nothing on disk is watched, unlike Visual Studio, which tracks outside changes to the
		/// file and reports them.
		/// </summary>
		public int SetFileChangeAdvise(string pszFileName, int fStart) { return HResult.S_OK; }
		public int SuspendFileChangeAdvise(string pszFileName, int fSuspend) { return HResult.S_OK; }
		public int NavigateToPosition(IVsTextBuffer pBuffer, ref Guid guidDocViewType, int iPos, int iLen) {
			TextBuffer buffer = (TextBuffer)pBuffer;
			return NavigateToLineAndColumn(pBuffer, ref guidDocViewType, buffer.LineOf(iPos), buffer.ColumnOf(iPos), buffer.LineOf(iPos + iLen), buffer.ColumnOf(iPos + iLen));
		}
		public int NavigateToLineAndColumn(IVsTextBuffer pBuffer, ref Guid guidDocViewType, int iStartRow, int iStartIndex, int iEndRow, int iEndIndex) {
			foreach (TextViewObject view in _Views)
				if (view.Buffer == pBuffer) {
					view.Buffer.Document.DocumentObject.Activate();
					return view.SetSelection(iStartRow, iStartIndex, iEndRow, iEndIndex);
				}
			return HResult.E_FAIL;
		}
		public int GetBufferSccStatus(IVsUserData pBufData, out int pbNonEditable) { throw new NotSupportedException(); }
		public int RegisterBuffer(IVsTextBuffer pBuffer) { throw new NotSupportedException(); }
		public int UnregisterBuffer(IVsTextBuffer pBuffer) { throw new NotSupportedException(); }
		public int EnumBuffers(out IVsEnumTextBuffers ppEnum) { throw new NotSupportedException(); }
		public int GetPerLanguagePreferences(LANGPREFERENCES[] pLangPrefs) { throw new NotSupportedException(); }
		public int SetPerLanguagePreferences(LANGPREFERENCES[] pLangPrefs) { throw new NotSupportedException(); }
		public int AttemptToCheckOutBufferFromScc(IVsUserData pBufData, out int pfCheckoutSucceeded) { throw new NotSupportedException(); }
		public int GetShortcutManager(out IVsShortcutManager ppShortcutMgr) { throw new NotSupportedException(); }
		public int RegisterIndependentView(object pUnk, IVsTextBuffer pBuffer) { throw new NotSupportedException(); }
		public int UnregisterIndependentView(object pUnk, IVsTextBuffer pBuffer) { throw new NotSupportedException(); }
		public int IgnoreNextFileChange(IVsTextBuffer pBuffer) { return HResult.S_OK; }
		public int AdjustFileChangeIgnoreCount(IVsTextBuffer pBuffer, int fIgnore) { return HResult.S_OK; }
		public int GetBufferSccStatus2(string pszFileName, out int pbNonEditable, out int piStatusFlags) { throw new NotSupportedException(); }
		public int AttemptToCheckOutBufferFromScc2(string pszFileName, out int pfCheckoutSucceeded, out int piStatusFlags) { throw new NotSupportedException(); }
		public int EnumLanguageServices(out IVsEnumGUID ppEnum) { throw new NotSupportedException(); }
		public int EnumIndependentViews(IVsTextBuffer pBuffer, out IVsEnumIndependentViews ppEnum) { throw new NotSupportedException(); }

		class TextViewEnumerator : IVsEnumTextViews {
			List<IVsTextView> _Views;
			int _Next;
			public TextViewEnumerator(List<IVsTextView> views) {
				_Views = views;
			}
			public int Next(uint celt, IVsTextView[] rgelt, ref uint pceltFetched) {
				pceltFetched = 0;
				while (pceltFetched < celt && _Next < _Views.Count)
					rgelt[pceltFetched++] = _Views[_Next++];
				return pceltFetched == celt ? HResult.S_OK : HResult.S_FALSE;
			}
			public int Reset() {
				_Next = 0;
				return HResult.S_OK;
			}
			public int GetCount(ref uint pCount) {
				pCount = (uint)_Views.Count;
				return HResult.S_OK;
			}
		}
	}

	/// <summary>The open documents by cookie: each document's cookie is its place in the order of opening.</summary>
	public class RunningDocumentTableObject : IVsRunningDocumentTable {
		DteObject _Dte;
		List<DocumentObject> _Documents = new List<DocumentObject>();
		Dictionary<uint, IVsRunningDocTableEvents> _Sinks = new Dictionary<uint, IVsRunningDocTableEvents>();
		uint _NextSink = 1;

		public RunningDocumentTableObject(DteObject dte) {
			_Dte = dte;
		}
		/// <summary>The cookie of a document, registering it on first sight.</summary>
		internal uint CookieOf(DocumentObject document) {
			if (!_Documents.Contains(document))
				_Documents.Add(document);
			return (uint)_Documents.IndexOf(document) + 1;
		}
		DocumentObject DocumentOf(uint cookie) {
			if (cookie < 1 || cookie > _Documents.Count || !_Dte.OpenDocuments.Contains(_Documents[(int)cookie - 1]))
				return null;
			return _Documents[(int)cookie - 1];
		}

		public int RegisterAndLockDocument(uint grfRDTLockType, string pszMkDocument, IVsHierarchy pHier, uint itemid, IntPtr punkDocData, out uint pdwCookie) { throw new NotSupportedException(); }
		/// <summary>
		/// This stub keeps no lock counts. Locking and unlocking only check that the cookie names
		/// an open document, unlike Visual Studio, which counts read and edit locks for each
		/// document.
		/// </summary>
		public int LockDocument(uint grfRDTLockType, uint dwCookie) { return DocumentOf(dwCookie) == null ? HResult.E_INVALIDARG : HResult.S_OK; }
		public int UnlockDocument(uint grfRDTLockType, uint dwCookie) { return DocumentOf(dwCookie) == null ? HResult.E_INVALIDARG : HResult.S_OK; }
		/// <summary>The document data of an open file is its text buffer; a file that is not open is S_FALSE.</summary>
		public int FindAndLockDocument(uint dwRDTLockType, string pszMkDocument, out IVsHierarchy ppHier, out uint pitemid, out IntPtr ppunkDocData, out uint pdwCookie) {
			ppHier = null;
			pitemid = 0;
			ppunkDocData = IntPtr.Zero;
			pdwCookie = 0;
			DocumentObject document = _Dte.FindDocument(pszMkDocument);
			if (document == null)
				return HResult.S_FALSE;
			pdwCookie = CookieOf(document);
			// Here the item id is the cookie and the hierarchy stays null, unlike Visual Studio,
			// which returns the owning hierarchy and the document's item id in it.
			pitemid = pdwCookie;
			ppunkDocData = Marshal.GetIUnknownForObject(document.Buffer);
			return HResult.S_OK;
		}
		public int RenameDocument(string pszMkDocumentOld, string pszMkDocumentNew, IntPtr pHier, uint itemidNew) { throw new NotSupportedException(); }
		public int AdviseRunningDocTableEvents(IVsRunningDocTableEvents pSink, out uint pdwCookie) {
			pdwCookie = _NextSink++;
			_Sinks.Add(pdwCookie, pSink);
			return HResult.S_OK;
		}
		public int UnadviseRunningDocTableEvents(uint dwCookie) {
			_Sinks.Remove(dwCookie);
			return HResult.S_OK;
		}
		public int GetDocumentInfo(uint docCookie, out uint pgrfRDTFlags, out uint pdwReadLocks, out uint pdwEditLocks, out string pbstrMkDocument, out IVsHierarchy ppHier, out uint pitemid, out IntPtr ppunkDocData) {
			DocumentObject document = DocumentOf(docCookie);
			pgrfRDTFlags = 0;
			pdwReadLocks = 0;
			// This stub reports fixed lock counts and flags (no read locks, one edit lock, no
			// flags) rather than the counts and flags that Visual Studio keeps for each document.
			pdwEditLocks = document == null ? 0u : 1u;
			pbstrMkDocument = document == null ? null : document.FullName;
			ppHier = null;
			pitemid = docCookie;
			ppunkDocData = document == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(document.Buffer);
			return document == null ? HResult.E_INVALIDARG : HResult.S_OK;
		}
		/// <summary>
		/// In this stub this method and ModifyDocumentFlags return S_OK without acting, so no flags
		/// are recorded and no sink hears of attribute changes, unlike Visual Studio, which records
		/// the flags and notifies its event sinks.
		/// </summary>
		public int NotifyDocumentChanged(uint dwCookie, uint grfDocChanged) { return HResult.S_OK; }
		public int NotifyOnAfterSave(uint dwCookie) {
			foreach (IVsRunningDocTableEvents sink in new List<IVsRunningDocTableEvents>(_Sinks.Values))
				sink.OnAfterSave(dwCookie);
			return HResult.S_OK;
		}
		public int GetRunningDocumentsEnum(out IEnumRunningDocuments ppenum) {
			List<uint> cookies = new List<uint>();
			foreach (DocumentObject document in _Dte.OpenDocuments)
				cookies.Add(CookieOf(document));
			ppenum = new CookieEnumerator(cookies);
			return HResult.S_OK;
		}
		/// <summary>Saves the document of a cookie, or every open document for cookie 0.</summary>
		public int SaveDocuments(uint grfSaveOpts, IVsHierarchy pHier, uint itemid, uint docCookie) {
			// This stub ignores grfSaveOpts, pHier and itemid, so each matching document is saved
			// without a prompt and whether or not it has changes, unlike Visual Studio, which
			// honors the save options.
			foreach (DocumentObject document in _Dte.OpenDocuments.ToArray())
				if (docCookie == 0 || CookieOf(document) == docCookie) {
					document.Save();
					NotifyOnAfterSave(CookieOf(document));
				}
			return HResult.S_OK;
		}
		public int NotifyOnBeforeSave(uint dwCookie) { return HResult.S_OK; }
		public int RegisterDocumentLockHolder(uint grfRDLH, uint dwCookie, IVsDocumentLockHolder pLockHolder, out uint pdwLHCookie) { throw new NotSupportedException(); }
		public int UnregisterDocumentLockHolder(uint dwLHCookie) { throw new NotSupportedException(); }
		public int ModifyDocumentFlags(uint docCookie, uint grfFlags, int fSet) { return HResult.S_OK; }

		class CookieEnumerator : IEnumRunningDocuments {
			List<uint> _Cookies;
			int _Next;
			public CookieEnumerator(List<uint> cookies) {
				_Cookies = cookies;
			}
			public int Next(uint celt, uint[] rgelt, out uint pceltFetched) {
				pceltFetched = 0;
				while (pceltFetched < celt && _Next < _Cookies.Count)
					rgelt[pceltFetched++] = _Cookies[_Next++];
				return pceltFetched == celt ? HResult.S_OK : HResult.S_FALSE;
			}
			public int Skip(uint celt) {
				_Next += (int)celt;
				return _Next <= _Cookies.Count ? HResult.S_OK : HResult.S_FALSE;
			}
			public int Reset() {
				_Next = 0;
				return HResult.S_OK;
			}
			public int Clone(out IEnumRunningDocuments ppenum) {
				CookieEnumerator clone = new CookieEnumerator(_Cookies);
				clone._Next = _Next;
				ppenum = clone;
				return HResult.S_OK;
			}
		}
	}
}
