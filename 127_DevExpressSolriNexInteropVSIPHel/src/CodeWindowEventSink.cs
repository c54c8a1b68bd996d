/*
 * Relays a code window's notifications that a view was opened or closed to ordinary .NET event
 * subscribers. The constructor stores the window. GetConnectionPoint finds the window's
 * IVsCodeWindowEvents connection point so the base sink can attach this object. After that, the
 * host's OnNewView and OnCloseView calls raise NewView and CloseView. SupportsEventSink runs the
 * same lookup without building a sink, so a caller can test a window first.
 */
namespace DevExpress.SolriNex.Interop.VSIP.Helpers {

	using DevExpress.SolriNex.Win32;
	using DevExpress.SolriNex.Interop.OLE;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using System;
	
	public class CodeWindowEventSink : ConnectionPointEventSink, IVsCodeWindowEvents {

		#region Fields...
		/// <summary>
		/// Both callbacks return this value whether or not any handler is attached, so the host
		/// always sees success.
		/// </summary>
		const int S_OK = 0;
		IVsCodeWindow _Window;
		TextViewEventHandler mNewView;
		TextViewEventHandler mCloseView;
		#endregion
		
		#region Construction...
		public CodeWindowEventSink(IVsCodeWindow window) {
			if(window == null)
				throw new ArgumentNullException("window");
			_Window = window;
		}
		#endregion
		
		#region ConnectionPointEventSink Overrides...
		protected override IConnectionPoint GetConnectionPoint() {
			// A window that is not a connection point container yields null instead of an
			// exception.
			IConnectionPointContainer container = _Window as IConnectionPointContainer;
			if(container == null)
				return null;
			Guid guid = typeof(IVsCodeWindowEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			// A failed lookup returns null, the same result as a window that is not a container.
			if(!HRESULT.Succeeded(hr))
				return null;
			return cp;
		}
		#endregion
		
		#region Event-Related Members...
		public event TextViewEventHandler NewView {
			add { mNewView += value; }
			remove { mNewView -= value; }
		}
		public event TextViewEventHandler CloseView {
			add { mCloseView += value; }
			remove { mCloseView -= value; }
		}
		#endregion
		
		#region IVsCodeWindowEvents Interface Implementation...
		int IVsCodeWindowEvents.OnNewView(IVsTextView view) {
			// With no subscribers the delegate field is null and invoking it would throw, so the
			// call is skipped.
			if(mNewView != null) mNewView(view);
			return S_OK;
		}
		int IVsCodeWindowEvents.OnCloseView(IVsTextView view)	{
			if(mCloseView != null) mCloseView(view);
			return S_OK;
		}
		#endregion
		
		public static bool SupportsEventSink(IVsCodeWindow window) {
			if(window == null)
				return false;
			IConnectionPointContainer container = window as IConnectionPointContainer;
			if(container == null)
				return false;
			Guid guid = typeof(IVsCodeWindowEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			if(!HRESULT.Succeeded(hr))
				return false;
			// This is true only when every step passes: a non-null window, a container, a
			// successful lookup and a non-null point.
			return cp != null;
		}
	}
}
