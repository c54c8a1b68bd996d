/*
 * Turns a text buffer's open and close compound-view-change callbacks into two .NET events. The
 * constructor keeps the buffer, and GetConnectionPoint finds the buffer's IVsCompoundViewChange
 * connection point so the base sink can attach this object. The host then calls
 * OpenCompoundViewChange and CloseCompoundViewChange, which raise the matching events.
 * SupportsEventSink does the same lookup ahead of time and reports whether subscribing can work.
 */
namespace DevExpress.SolriNex.Interop.VSIP.Helpers {

	using DevExpress.SolriNex.Win32;
	using DevExpress.SolriNex.Interop.OLE;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using System;
	
	public class CompoundViewChangeEventSink : ConnectionPointEventSink, IVsCompoundViewChange {

		#region Fields...
		IVsTextBuffer _Buffer;
		SimpleHandler mCloseCompoundViewChanged;
		SimpleHandler mOpenCompoundViewChanged;
		#endregion
		
		#region Construction...
		public CompoundViewChangeEventSink(IVsTextBuffer buffer) {
			if(buffer == null)
				throw new ArgumentNullException("buffer");
			_Buffer = buffer;
		}
		#endregion

		#region ConnectionPointEventSink Overrides...
		protected override IConnectionPoint GetConnectionPoint() {
			// A buffer that does not expose connection points gives null here, not an error.
			IConnectionPointContainer container = _Buffer as IConnectionPointContainer;
			if(container == null)
				return null;
			Guid guid = typeof(IVsCompoundViewChange).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			if(!HRESULT.Succeeded(hr))
				return null;
			return cp;
		}
		#endregion
		
		#region IVsCompoundViewChange Interface Implementation...
		public int OpenCompoundViewChange() {
			// A handler that throws lets its exception leave this callback, so the return below is
			// not reached.
			if(mOpenCompoundViewChanged != null)
				mOpenCompoundViewChanged();
			// The host gets success even when no one is listening.
			return (int)HRESULT.S_OK;
		}
		public int CloseCompoundViewChange() {
			if(mCloseCompoundViewChanged != null)
				mCloseCompoundViewChanged();
			return (int)HRESULT.S_OK;
		}
		#endregion
		
		#region Event-Related Members
		public event SimpleHandler CloseCompoundViewChanged {
			add { mCloseCompoundViewChanged += value; }
			remove { mCloseCompoundViewChanged -= value; }
		}
		public event SimpleHandler OpenCompoundViewChanged {
			add { mOpenCompoundViewChanged += value; }
			remove { mOpenCompoundViewChanged -= value; }
		}
		#endregion

		/// <summary>
		/// The checks run in order: null buffer, non-container, failed lookup, then null point. Any
		/// one of them returns false.
		/// </summary>
		public static bool SupportsEventSink(IVsTextBuffer buffer) {
			if(buffer == null)
				return false;
			IConnectionPointContainer container = buffer as IConnectionPointContainer;
			if(container == null)
				return false;
			Guid guid = typeof(IVsCompoundViewChange).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			if(!HRESULT.Succeeded(hr))
				return false;
			return cp != null;
		}

	}
}
