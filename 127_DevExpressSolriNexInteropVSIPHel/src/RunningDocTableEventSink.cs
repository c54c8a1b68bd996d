/*
 * Relays running document table notifications to eight .NET events, one per callback. Unlike the
 * other sinks in this namespace, it derives from EventSink and subscribes through the running
 * document table service, not through a connection point. Start advises the table and hands back
 * the cookie it gets. Stop gives that cookie back to unadvise. While the subscription is active,
 * each host callback checks its delegate field, invokes it when set and returns S_OK.
 */
namespace DevExpress.SolriNex.Interop.VSIP.Helpers {
	#region Using Directives...
	using System;
	using System.ComponentModel;

	using DevExpress.SolriNex.Win32;
	using Microsoft.VisualStudio.Shell.Interop;
	#endregion

	public class RunningDocTableEventSink : EventSink, IVsRunningDocTableEvents3	{
		
		#region Fields...
		/// <summary>
		/// Every callback returns this, so the table always sees success, with or without
		/// subscribers.
		/// </summary>
		const Int32 S_OK = 0;
		/// <summary>
		/// Each field backs one public event below. A field stays null until a handler is added and
		/// returns to null once the last one is removed.
		/// </summary>
		DocCookieAttribChangeEventHandler mAfterAttributeChange;
		DocCookieAttribChangeExEventHandler mAfterAttributeChangeEx;
		DocCookieAfterWindowHideHandler mAfterDocumentWindowHide;
		DocCookieLockEventHandler mAfterFirstDocumentLock;
		DocCookieEventHandler mAfterSave;
		DocCookieBeforeWindowShowHandler mBeforeDocumentWindowShow;
		DocCookieLockEventHandler mBeforeLastDocumentUnlock;
		DocCookieEventHandler mBeforeSave;

		#endregion

		#region EventSink Overrides...

		protected override bool Start(out uint cookie) {
			// The table fills in the cookie. Stop needs that same value later to end the
			// subscription.
			int hr = Services.VsRunningDocumentTable.AdviseRunningDocTableEvents(this, out cookie);
			// A failed advise reports false. The cookie still holds whatever the table wrote into
			// it, so callers should not rely on it.
			if (!HRESULT.Succeeded(hr))
				return false;
			return true;
		}

		protected override void Stop(uint cookie) {
			// The result of unadvising is ignored, so a bad or stale cookie does not raise an
			// error here.
			Services.VsRunningDocumentTable.UnadviseRunningDocTableEvents(cookie);
		}
		#endregion
	
		#region Event Members...
		public event DocCookieAttribChangeEventHandler AfterAttributeChange {
			add { mAfterAttributeChange += value; }
			remove { mAfterAttributeChange -= value; }
		}
		public event DocCookieAttribChangeExEventHandler AfterAttributeChangeEx {
			add { mAfterAttributeChangeEx += value; }
			remove { mAfterAttributeChangeEx -= value; }
		}
		public event DocCookieAfterWindowHideHandler AfterDocumentWindowHide {
			add { mAfterDocumentWindowHide += value; }
			remove { mAfterDocumentWindowHide -= value; }
		}
		/// <summary>
		/// AfterFirstDocumentLock and BeforeLastDocumentUnlock share one handler type. Both receive
		/// the document cookie, the lock type and the counts of remaining read and edit locks.
		/// </summary>
		public event DocCookieLockEventHandler AfterFirstDocumentLock {
			add { mAfterFirstDocumentLock += value; }
			remove { mAfterFirstDocumentLock -= value; }
		}
		public event DocCookieEventHandler AfterSave {
			add { mAfterSave += value; }
			remove { mAfterSave -= value; }
		}
		public event DocCookieBeforeWindowShowHandler BeforeDocumentWindowShow {
			add { mBeforeDocumentWindowShow += value; }
			remove { mBeforeDocumentWindowShow -= value; }
		}
		public event DocCookieLockEventHandler BeforeLastDocumentUnlock {
			add { mBeforeLastDocumentUnlock += value; }
			remove { mBeforeLastDocumentUnlock -= value; }
		}
		public event DocCookieEventHandler BeforeSave {
			add { mBeforeSave += value; }
			remove { mBeforeSave -= value; }
		}
		#endregion

		#region IVsRunningDocTableEvents2 Interface Implementation...
		/// <summary>
		/// EditorBrowsable(Never) hides these callbacks from code completion. Subscribers should
		/// use the events, not call the methods.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining) {
			if (mAfterFirstDocumentLock != null)
				mAfterFirstDocumentLock(docCookie, dwRDTLockType, dwReadLocksRemaining, dwEditLocksRemaining);
			return S_OK;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining) {
			if (mBeforeLastDocumentUnlock != null)
				mBeforeLastDocumentUnlock(docCookie, dwRDTLockType, dwReadLocksRemaining, dwEditLocksRemaining);
			return S_OK;
		}
		#endregion
		
		#region IVsRunningDocTableEvents3 Interface Implementation...
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int OnAfterSave(uint docCookie) {
			if (mAfterSave != null)
				mAfterSave(docCookie);
			return S_OK;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int OnAfterAttributeChange(uint docCookie, uint grfAttribs) {
			if (mAfterAttributeChange != null)
				mAfterAttributeChange(docCookie, grfAttribs);
			return S_OK;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame) {
			if (mBeforeDocumentWindowShow != null)
				mBeforeDocumentWindowShow(docCookie, fFirstShow, pFrame);
			return S_OK;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame) {
			if (mAfterDocumentWindowHide != null)
				mAfterDocumentWindowHide(docCookie, pFrame);
			return S_OK;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int OnAfterAttributeChangeEx(uint docCookie, uint grfAttribs, IVsHierarchy pHierOld, uint itemidOld, string pszMkDocumentOld, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew) {
			// Handlers get both the old and the new hierarchy, item id and document moniker, so a
			// rename or move can be traced from one to the other.
			if (mAfterAttributeChangeEx != null)
				mAfterAttributeChangeEx(docCookie, grfAttribs, pHierOld, itemidOld, pszMkDocumentOld, pHierNew, itemidNew, pszMkDocumentNew);
			return S_OK;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int OnBeforeSave(uint docCookie) {
			// A handler that throws lets its exception leave this callback, so S_OK is not
			// returned in that case.
			if (mBeforeSave != null)
				mBeforeSave(docCookie);
			return S_OK;
		}
		#endregion
	}
}
