/*
 * Tracks the host editor's text views and pairs each IVsTextView with a TextView wrapper keyed by
 * its window handle. After ZenmeRixLoaded, a connection-point sink receives view register and
 * unregister events. Registering records the IVsTextView and, when the pane's subclass can be
 * found, RegisterIfValid builds the TextView; unregistering drops the record and disposes the
 * wrapper. When the loader engine registers, AddExistingVsTextViews walks the running document
 * table to pick up views that are already open. The handle map and the ordered list are created
 * together in CreateNewTextView and kept in step by it and DisposeTextView, and the class exposes
 * the list as a collection.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Win32;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using Log = DevExpress.SolriNex.Diagnostics.TextViews.Log;

namespace DevExpress.SolriNex.Core
{
	/// <summary> 
	///  Provides: Access to and management of TextViews.
	/// </summary>
	public sealed class TextViewServices : DevExpress.SolriNex.Core.Service, ICollection
	{
		/// <summary>
		/// Advises itself on the text manager's IVsTextManagerEvents connection point when
		/// constructed and unadvises when disposed, passing view registrations on to the owning
		/// service.
		/// </summary>
		private class TextManagerEventSink : DevExpress.SolriNex.Common.DisposableObject, IVsTextManagerEvents
		{
			private TextViewServices m_Services;
			private IComConnectionPoint m_TextManagerConnectionPoint;

			public TextManagerEventSink(TextViewServices services)
			{
				m_Services = services;
				// If no connection point comes back, the sink receives no events and Dispose has
				// nothing to unadvise.
				m_TextManagerConnectionPoint = ComUtilities.GetConnectionPoint<IVsTextManagerEvents>(VisualStudioServices.VsTextManager);
				if (m_TextManagerConnectionPoint != null)
					m_TextManagerConnectionPoint.Advise(this);
			}

			protected override void Dispose(bool disposing)
			{
				// Only managed disposal unadvises; the finalizer path, with disposing false,
				// leaves the connection alone.
				if (!disposing)
					return;

				if (m_TextManagerConnectionPoint != null)
				{
					m_TextManagerConnectionPoint.Unadvise();
					// Clearing the field makes a second Dispose a no-op.
					m_TextManagerConnectionPoint = null;
				}
			}

			#region IVsTextManagerEvents Members

			void IVsTextManagerEvents.OnRegisterView(IVsTextView pView)
			{
				if (pView == null)
				{
					//
					// Note that if there are multiple splitters, only a single view
					// is registered.
					//
					Log.SendWarning("Visual Studio is attempting to register a null text view.");
					return;
				}
				// Only the IVsTextView is recorded here; a TextView is created on registration
				// only for a view whose pane was created before it.
				m_Services.AddVsTextView(pView);
				// AddVsTextView must run first, because RegisterIfValid looks for the owning view
				// in the recorded list. A view whose window does not exist yet gets no TextView
				// here.
				IntPtr handle = pView.GetWindowHandle();
				if (handle != IntPtr.Zero)
					m_Services.RegisterIfValid(TextEditPaneSubClassManager.GetSubClass(handle));
			}

			void IVsTextManagerEvents.OnUnregisterView(IVsTextView pView)
			{
				if (pView == null)
				{
					//
					// Note that if there are multiple splitters, only a single view
					// is registered.
					//
					Log.SendWarning("Visual Studio is attempting to unregister a null text view.");
					return;
				}
				// RemoveVsTextView also disposes the TextView built for this view, if there is
				// one.
				m_Services.RemoveVsTextView(pView);
			}

			void IVsTextManagerEvents.OnRegisterMarkerType(int iMarkerType)
			{
				// We don't care about this event.
			}

			void IVsTextManagerEvents.OnUserPreferencesChanged(VIEWPREFERENCES[] pViewPrefs, FRAMEPREFERENCES[] pFramePrefs, LANGPREFERENCES[] pLangPrefs, FONTCOLORPREFERENCES[] pColorPrefs)
			{
				// We don't care about this event.
			}

			#endregion
		}

		//
		// If we want to obtain a TextView for an IVsTextView,
		// but no TextView instance exists in the TextViewServices,
		// we look for the window handle in its hierarchy and then
		// make the appropriate check to see if it's a TextEditPane.
		//
		private const string CLS_VsTextEditPane = "VsTextEditPane";
		/// <summary>
		/// The parent and grandparent window classes that IsValid requires above a VsTextEditPane.
		/// </summary>
		private const string CLS_VsEditPane = "VsEditPane";
		private const string CLS_VsSplitterRoot = "VsSplitterRoot";

		private TextManagerEventSink m_TextManagerEvents;
		/// <summary>
		/// Views reported by the host. The list is null when empty, because RemoveVsTextView drops
		/// it at zero, so callers test only for null.
		/// </summary>
		private List<IVsTextView> m_VsTextViews;
		/// <summary>
		/// Created lazily together with m_ViewsByIndex in CreateNewTextView. Both stay null until
		/// the first TextView exists, which is why most members check for null first.
		/// </summary>
		private Dictionary<IntPtr, TextView> m_ViewsByHandle;
		/// <summary>
		/// TextViews in creation order; the index indexer, Count and enumeration read this list.
		/// </summary>
		private List<TextView> m_ViewsByIndex;
		private bool m_ImeCompositionActive;
		/// <summary>
		/// Set after a font change has been passed to the views, and cleared by EditorFontUpdated
		/// once EditorFontChanged has been raised.
		/// </summary>
		private bool m_EditorFontChanging;
		private bool m_ExecutingEditLineDown; //Track whether CR caused DefaultCommandHandler.EditLineDown to execute (after .LineDown command).

		internal TextViewServices() {}

		/// <summary>
		/// Only the one-time ZenmeRixLoaded hook is attached here; the other handlers wait for it.
		/// </summary>
		protected internal override void InitializeService(InitializeCause cause)
		{
			// Other hooks wait until ZenmeRixLoaded; ehZenmeRixLoaded attaches them.
			EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
		}

		protected internal override void FinalizeService(FinalizeCause cause)
		{
			// The sink is stopped before the views are cleared, so no register event arrives while
			// the views are being disposed.
			StopTextManagerEvents();
			EventNexus.InternalEditorFontChanged -= new SimpleEventHandler(ehInternalEditorFontChanged);
			EventNexus.HookWindowCreate -= new HookWindowEventHandler(ehHookWindowCreate);
			EventNexus.CommandExecuting -= new CommandExecutingEventHandler(ehCommandExecuting);
			EventNexus.CommandExecuted -= new CommandExecutedEventHandler(ehCommandExecuted);

			ClearTextViews();
		}

		protected internal override void LoaderEngineRegistered()
		{
			// Rebuilds the IVsTextView list from the documents that are already open.
			AddExistingVsTextViews();
		}

		protected internal override string Name {get { return "TextViews"; } }

		private void ehCommandExecuting(CommandExecutingEventArgs ea)
		{
			// Reset first, so the flag only reflects the command that is starting now. Any other
			// command clears it, and CommandExecuted clears it again.
			m_ExecutingEditLineDown = false;
			if (ea.CommandName == "Edit.LineDown")
				m_ExecutingEditLineDown = true;
		}

		private void ehCommandExecuted(CommandExecutedEventArgs ea)
		{
			m_ExecutingEditLineDown = false;
		}

		private void ehHookWindowCreate(HookWindowEventArgs ea)
		{
			// Acts only on VsTextEditPane windows; the subclass returned is not stored here.
			if (ea.ClassName == CLS_VsTextEditPane)
				TextEditPaneSubClassManager.GetSubClass(ea.Handle);
		}

		private void ehInternalEditorFontChanged(System.EventArgs e)
		{
			// Null means no TextView has ever been created, so there is nothing to notify and the
			// flag stays unset.
			if (m_ViewsByIndex == null)
				return;

			foreach (TextView view in m_ViewsByIndex)
				view.FontChanged();

			m_EditorFontChanging = true;
			// With zero views, EditorFontUpdated is called at once, so EditorFontChanged is raised
			// and the flag cleared without waiting.
			if (m_ViewsByIndex.Count == 0)
				EditorFontUpdated();		// Prevent stale callback
		}

		private void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
		{
			// Detaching first makes this setup run once, even if ZenmeRixLoaded fires again.
			EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);

			StartTextManagerEvents();
			EventNexus.InternalEditorFontChanged += new SimpleEventHandler(ehInternalEditorFontChanged);
			EventNexus.HookWindowCreate += new HookWindowEventHandler(ehHookWindowCreate);
			EventNexus.CommandExecuting += new CommandExecutingEventHandler(ehCommandExecuting);
			EventNexus.CommandExecuted += new CommandExecutedEventHandler(ehCommandExecuted);

			Refresh();
		}

		private void StartTextManagerEvents()
		{
			// Guard so that repeated starts do not advise a second sink.
			if (m_TextManagerEvents != null)
				return;
			m_TextManagerEvents = new TextManagerEventSink(this);
		}

		private void StopTextManagerEvents()
		{
			if (m_TextManagerEvents == null)
				return;

			m_TextManagerEvents.Dispose();
			m_TextManagerEvents = null;
		}

		#region IVsTextViews
		/// <summary>
		/// A null view throws. A view already in the list is logged and ignored, so each
		/// IVsTextView is recorded at most once.
		/// </summary>
		private void AddVsTextView(IVsTextView view)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			if (m_VsTextViews == null)
				m_VsTextViews = new List<IVsTextView>();
			else if (m_VsTextViews.Contains(view))
			{
				Log.SendErrorWithStackTrace("Attempted to add a registered IVsTextView but it has already been added.");
				return;
			}

			m_VsTextViews.Add(view);

			Log.SendMsg("IVsTextView registered by Visual Studio.");
		}

		/// <summary>
		/// An unknown view is logged and ignored. Otherwise the view is removed, and then its
		/// TextView, found by reference, is disposed.
		/// </summary>
		private void RemoveVsTextView(IVsTextView view)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			if (m_VsTextViews == null || !m_VsTextViews.Contains(view))
			{
				Log.SendErrorWithStackTrace("Attempted to remove a registered IVsTextView but it was not found.");
				return;
			}

			m_VsTextViews.Remove(view);
			// An emptied list is reset to null, so the null checks elsewhere also cover the empty
			// state.
			if (m_VsTextViews.Count == 0)
				m_VsTextViews = null;

			Log.SendMsg("IVsTextView unregistered by Visual Studio.");

			TextView textView = FindTextView(view);
			if (textView != null)
				DisposeTextView(textView);
		}

		private void AddExistingVsTextViews()
		{
			int viewsCount = 0;
			Log.Enter("Adding existing IVsTextViews...");
			try
			{
				//
				// Clear out anything that might be cached in the service right now.
				//
				ClearVsTextViews();

				//
				// Enumerate all of the documents that are open.
				//
				IEnumRunningDocuments documentEnumerator;
				int hr = VisualStudioServices.VsRunningDocumentTable.GetRunningDocumentsEnum(out documentEnumerator);
				if (HResult.Failed(hr))
				{
					Log.SendErrorWithStackTrace("Bad HRESULT ({0:hr}) returned from IVsRunningDocumentTable.GetRunningDocumentsEnum().", hr);
					return;
				}
				// Cookies are fetched in batches of 10, and the loop continues while a full batch
				// comes back. With 23 documents, Next returns 10, 10 and then 3, and the 3 ends
				// the loop. With exactly 20 documents, a fourth call returning 0 ends it.
				const int docsToFetch = 10;
				uint[] fetchedDocCookies = new uint[docsToFetch];
				uint fetchedDocsCount;
				do
				{
					hr = documentEnumerator.Next((uint)docsToFetch, fetchedDocCookies, out fetchedDocsCount);
					if (HResult.Failed(hr))
					{
						Log.SendErrorWithStackTrace("Bad HRESULT ({0:hr}) returned from IEnumRunningDocuments.Next().", hr);
						// A failed Next leaves the do loop at once, and the finally block still
						// logs the total.
						break;
					}

					//
					// Check each document to see if it has an IVsTextView open on it.
					//
					for (uint docsProcessed = 0; docsProcessed < fetchedDocsCount; docsProcessed++)
					{
						//
						// Get the info about the document.
						//
						uint docFlags;
						uint lockCount;
						uint docCookie;
						string moniker;
						IVsHierarchy vsHierarchy;
						uint itemId;
						IntPtr unkDocDataPtr;  // In case we are called with container = DocData vtable
						hr = VisualStudioServices.VsRunningDocumentTable.GetDocumentInfo(fetchedDocCookies[docsProcessed],
							out docFlags, out lockCount, out docCookie, out moniker, out vsHierarchy, out itemId, out unkDocDataPtr);
						if (HResult.Failed(hr))
						{
							Log.SendErrorWithStackTrace("Bad HRESULT ({1:hr}) returned from IVsRunningDocumentTable.GetDocumentInfo({0:x8}).",
								fetchedDocCookies[docsProcessed], hr);
							// A document whose info cannot be read is skipped, and the rest of the
							// batch goes on.
							continue;
						}

						// Convert unk to docData
						object docData = MarshalEx.GetObjectForIUnknownAndRelease(unkDocDataPtr);

						//
						// Check whether the buffer for this document is being described by
						// any IVsTextViews.
						//
						IVsTextBuffer vsTextBuffer = GetBufferFromDocData(docData);
						if (vsTextBuffer != null)
						{
							IVsTextView[] views = GetViewsForBuffer(vsTextBuffer);
							foreach (IVsTextView view in views)
							{
								AddVsTextView(view);
								CreateNewTextView(view, TextEditPaneSubClassManager.GetSubClass(view.GetWindowHandle()));
								// Counts each view handled, including any that CreateNewTextView
								// skipped because a TextView already existed.
								viewsCount += 1;
							}
							Log.SendMsg("Added {0} view{1} for '{2}'", views.Length, views.Length != 1 ? "s" : string.Empty, moniker);
						}
					}
				}
				while (fetchedDocsCount == docsToFetch);
			}
			finally
			{
				Log.Exit("Adding existing IVsTextViews: {0} total.", viewsCount);
			}
		}

		private void ClearVsTextViews()
		{
			if (m_VsTextViews == null)
				return;

			m_VsTextViews.Clear();
			m_VsTextViews = null;
		}
		#endregion

		/// <summary>
		/// Linear search comparing IVsTextView references with ==; a null view or an absent list
		/// gives null.
		/// </summary>
		private TextView FindTextView(IVsTextView view)
		{
			if (view == null)
				return null;
			if (m_ViewsByIndex == null)
				return null;
			foreach (TextView textView in m_ViewsByIndex)
				if (textView.VsTextView == view)
					return textView;
			return null;
		}

		/// <summary>
		/// Requires a non-null view and subclass, plus a nonzero window handle equal to the
		/// subclass's handle; breaking any of these throws. A handle that is already mapped is
		/// logged and returns null. Otherwise the new TextView is added to both structures.
		/// </summary>
		private TextView CreateNewTextView(IVsTextView view, TextEditPaneSubClasser subClass)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			if (subClass == null)
				throw new ArgumentNullException("subClass");

			IntPtr handle = view.GetWindowHandle();
			if (handle == IntPtr.Zero)
				throw new ArgumentException("Cannot create TextView for uninitialized IVsTextView (no handle)");

			if (handle != subClass.Handle)
				throw new InvalidOperationException("IVsTextView.GetWindowHandle() is different from TextEditPaneSubClasser.Handle");

			if (m_ViewsByHandle == null)
			{
				m_ViewsByHandle = new Dictionary<IntPtr,TextView>();
				m_ViewsByIndex = new List<TextView>();
			}
			else if (m_ViewsByHandle.ContainsKey(handle))
			{
				Log.SendErrorWithStackTrace("Attempt made to create a TextView that already exists.");
				return null;
			}

			TextView textView = new TextView(view, subClass);
			m_ViewsByIndex.Add(textView);
			m_ViewsByHandle.Add(handle, textView);
			Log.SendMsg("TextView for VsTextEditPane ({0:x8}) created.", handle);
			return textView;
		}

		/// <summary>
		/// Makes the TextView of a newly created edit pane when one of the host's registered views
		/// owns the pane's window and has no TextView yet.
		/// </summary>
		internal void RegisterIfValid(TextEditPaneSubClasser subClass)
		{
			// Does nothing when no views are recorded or when a TextView already exists for this
			// handle.
			if (m_VsTextViews == null || FromHandle(subClass.Handle) != null)
				return;
			foreach (IVsTextView view in m_VsTextViews)
				if (view.GetWindowHandle() == (IntPtr)subClass.Handle)
				{
					CreateNewTextView(view, subClass);
					return;
				}
		}

		private void ClearTextViews()
		{
			Log.Enter("Clearing TextViews...");
			try
			{
				if (m_ViewsByIndex == null)
					return;

				// Walks backwards because DisposeTextView removes entries from this same list. A
				// forward walk would skip every other view.
				for (int index = m_ViewsByIndex.Count - 1; index >= 0; index--)
					DisposeTextView(m_ViewsByIndex[index]);
			}
			finally
			{
				Log.Exit();
			}
		}

		/// <summary>
		/// Removes the view from both structures before disposing it, and skips Dispose when the
		/// view is already disposing or disposed.
		/// </summary>
		private void DisposeTextView(TextView view)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			// Both structures are non-null here, because the only callers pass views taken from
			// them.
			m_ViewsByIndex.Remove(view);
			m_ViewsByHandle.Remove(view.Handle);
			Log.SendMsg("TextView for VsTextEditPane ({0:x8}) disposed.", view.Handle);

			if (!view.IsDisposing && !view.IsDisposed)
				view.Dispose();
		}

		/// <summary>
		/// Uses docData directly when it is a buffer; otherwise asks an IVsTextBufferProvider for
		/// one. Gives null when neither works or the provider call fails.
		/// </summary>
		private IVsTextBuffer GetBufferFromDocData(object docData)
		{
			if (docData == null)
				return null;

			IVsTextBuffer textBuffer = docData as IVsTextBuffer;
			if (textBuffer == null)
			{
				IVsTextBufferProvider textBufferProvider = docData as IVsTextBufferProvider;
				IVsTextLines vsTextBuffer;
				if (textBufferProvider != null && HResult.Succeeded(textBufferProvider.GetTextBuffer(out vsTextBuffer)))
					textBuffer = vsTextBuffer;
			}
			return textBuffer;
		}

		/// <summary>
		/// Sizes an array from the enumerator's count and fills it with one Next call. A failure at
		/// any step is logged and gives an empty array.
		/// </summary>
		private IVsTextView[] GetViewsForBuffer(IVsTextBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			IVsEnumTextViews viewsEnumerator;
			int hr = VisualStudioServices.VsTextManager.EnumViews(buffer, out viewsEnumerator);
			if (HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace("Error returned while requesting a text view enumerator for a text buffer: 0x{0:x8}", hr);
				return new IVsTextView[0];
			}

			uint viewCount = 0;
			hr = viewsEnumerator.GetCount(ref viewCount);
			if (HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace("Error returned while requesting the number of text views for a text buffer: 0x{0:x8}", hr);
				return new IVsTextView[0];
			}

			IVsTextView[] views = new IVsTextView[viewCount];
			uint fetchedCount = 0;

			hr = viewsEnumerator.Next(viewCount, views, ref fetchedCount);
			if (HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace("Error returned while enumerating text views for a text buffer: 0x{0:x8}", hr);
				return new IVsTextView[0];
			}

			return views;
		}

		/// <summary>
		/// Does nothing unless a font change set the flag. Otherwise it raises EditorFontChanged
		/// once and then clears the flag.
		/// </summary>
		internal void EditorFontUpdated()
		{
			if (!m_EditorFontChanging)
				return;
			EventNexus.OnEditorFontChanged(EventArgs.Empty);
			m_EditorFontChanging = false;
		}

		/// <summary>
		/// Get all registered TextViews for the specified text buffer.
		/// </summary>
		internal TextView[] GetTextViewsForBuffer(IVsTextLines buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			List<TextView> views = new List<TextView>();
			foreach(TextView view in this)
				if (view.Buffer == buffer)
					views.Add(view);

			return views.ToArray();
		}

		internal void SetImeCompositionActive(bool newValue)
		{
			m_ImeCompositionActive = newValue;
		}

		/// <summary>
		/// True from a change of the editor's font until EditorFontUpdated.
		/// </summary>
		internal bool EditorFontChanging
		{
			get { return m_EditorFontChanging; }
		}

		/// <summary>
		/// Set by ehCommandExecuting for Edit.LineDown and cleared when any command starts or
		/// finishes; the setter also lets others change it.
		/// </summary>
		internal bool ExecutingEditLineDown
		{
			get {return m_ExecutingEditLineDown;}
			set {m_ExecutingEditLineDown = value;}
		}

		/// <summary>
		/// Gives null when no map exists or the handle is not mapped.
		/// </summary>
		public TextView FromHandle(HWND handle)
		{
			if (m_ViewsByHandle == null)
				return null;
			if (!m_ViewsByHandle.ContainsKey(handle.Handle))
				return null;
			return m_ViewsByHandle[handle.Handle];
		}

		/// <summary>
		/// Uses the active text document; when there is none, the overload it calls returns null.
		/// </summary>
		public TextView[] Get(bool throwOnError)
		{
			return Get(SolriNex.Documents.ActiveTextDocument, throwOnError);
		}

		public TextView[] Get(TextDocument document, bool throwOnError)
		{
			if (document == null)
				return null;
			return document.GetTextViews(throwOnError);
		}

		/// <summary>
		/// Same as Get(false): a failure does not throw.
		/// </summary>
		public TextView[] Get()
		{
			return Get(SolriNex.Documents.ActiveTextDocument, false);
		}

		public TextView[] Get(TextDocument document)
		{
			return Get(document, false);
		}

		/// <summary>
		/// A null position gives null instead of throwing.
		/// </summary>
		public TextView RestorePosition(ViewPosition viewPosition)
		{
			if (viewPosition != null)
				return viewPosition.Restore();
			return null;
		}

		/// <summary>
		/// A null argument falls back to Active; if there is still no view, the result is null.
		/// </summary>
		public ViewPosition SavePosition(TextView textView)
		{
			if (textView == null)
				textView = Active;
			if (textView == null)
				return null;
			return textView.GetPosition();
		}

		public ViewPosition SavePosition()
		{
			return SavePosition(null);
		}

		public void Focus(TextView textView)
		{
			if (textView != null)
				textView.SetFocus();
		}

		public void Paint(EditorPaintEventHandler editorPaintEventHandler)
		{
			SolriNex.Documents.PaintOnTextViews(editorPaintEventHandler);
		}

		public void Refresh()
		{
			SolriNex.Documents.RefreshTextViews();
		}

		/// <summary>
		/// Only views that are neither disposing nor disposed are re-enabled.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void EnableSubClasses()
		{
			if (m_ViewsByIndex == null)
				return;

			foreach (TextView view in m_ViewsByIndex)
				if (view != null && !view.IsDisposed && !view.IsDisposing)
					view.EnableSubClass();
		}

		/// <summary>
		/// Same filter as EnableSubClasses, so disposed views are not touched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DisableSubClasses()
		{
			if (m_ViewsByIndex == null)
				return;

			foreach (TextView view in m_ViewsByIndex)
				if (view != null && !view.IsDisposed && !view.IsDisposing)
					view.DisableSubClass();
		}

		/// <summary>
		/// A handle is valid only when the chain is VsTextEditPane, then a VsEditPane parent, then
		/// a VsSplitterRoot grandparent. An empty handle or a wrong class at any level gives false.
		/// </summary>
		[Browsable(false)]
		public bool IsValid(HWND handle)
		{
			if (handle.IsEmpty)
				return false;
			if (handle.ClassName != CLS_VsTextEditPane)
				return false;

			HWND editPane = handle.ParentHandle;
			if (editPane.IsEmpty)
				return false;
			if (editPane.ClassName != CLS_VsEditPane)
				return false;

			HWND splitterRoot = editPane.ParentHandle;
			if (splitterRoot.IsEmpty)
				return false;
			if (splitterRoot.ClassName != CLS_VsSplitterRoot)
				return false;

			return true;
		}

		public TextView Active
		{
			get
			{
				TextDocument document = SolriNex.Documents.ActiveTextDocument;
				if (document == null)
					return null;

				IVsTextView vsTextView;
				// A first argument of 0 asks for the active view without requiring it to have
				// focus.
				int hr = VisualStudioServices.VsTextManager.GetActiveView(0, document.VsTextBuffer, out vsTextView);
				if (HResult.Failed(hr))
					return null;

				if (vsTextView == null || m_ViewsByHandle == null)
					return null;
				TextView textView;
				// TryGetValue leaves textView null when no TextView is mapped to the active view's
				// handle.
				m_ViewsByHandle.TryGetValue(vsTextView.GetWindowHandle(), out textView);
				return textView;
			}
		}

		public bool ImeCompositionActive
		{
			get {return m_ImeCompositionActive;}
		}

		public int LineHeight
		{
			get
			{
				// Gives 0 when there is no active TextView.
				TextView view = Active;
				if (view == null)
					return 0;
				return view.LineHeight;
			}
		}

		public TextView this[int index]
		{
			get
			{
				// With no list yet, any index is treated as out of range, which matches what the
				// list would throw for a bad index.
				if (m_ViewsByIndex == null)
					throw new ArgumentOutOfRangeException("index", index, "Argument out of range.");
				return m_ViewsByIndex[index];
			}
		}

		public TextView this[HWND handle]
		{
			get
			{
				if (m_ViewsByHandle == null)
					return null;
				// Unlike FromHandle, an unmapped handle throws KeyNotFoundException here once the
				// map exists; null is returned only before any TextView has been created.
				return m_ViewsByHandle[handle.Handle];
			}
		}

		#region ICollection Members

		bool ICollection.IsSynchronized
		{
			get
			{
				if (m_ViewsByIndex == null)
					return false;
				return ((ICollection)m_ViewsByIndex).IsSynchronized;
			}
		}

		public int Count
		{
			get
			{
				if (m_ViewsByIndex == null)
					return 0;
				return m_ViewsByIndex.Count;
			}
		}

		void ICollection.CopyTo(Array array, int index)
		{
			// Nothing is copied when no list exists.
			if (m_ViewsByIndex == null)
				return;
			((ICollection)m_ViewsByIndex).CopyTo(array, index);
		}

		object ICollection.SyncRoot
		{
			get
			{
				// Null when no list exists, so callers must not lock on it before the first
				// TextView is created.
				if (m_ViewsByIndex == null)
					return null;
				return ((ICollection)m_ViewsByIndex).SyncRoot;
			}
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			if (m_ViewsByIndex == null)
				return new TextView[0].GetEnumerator();
			return m_ViewsByIndex.GetEnumerator();
		}

		#endregion
	}
}
