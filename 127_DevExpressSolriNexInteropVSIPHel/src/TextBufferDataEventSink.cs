/*
 * Turns a text buffer's data notifications into two .NET events. One reports a change to the
 * underlying file, the other reports that loading has finished. The constructor keeps the buffer.
 * GetConnectionPoint finds the buffer's IVsTextBufferDataEvents connection point so the base sink
 * can attach this object. The host then calls OnFileChanged and OnLoadCompleted, which raise
 * FileChanged and LoadCompleted. SupportsEventSink repeats the lookup so a caller can check a
 * buffer before subscribing.
 */
namespace DevExpress.SolriNex.Interop.VSIP.Helpers {
	
	using DevExpress.SolriNex.Win32;
	using DevExpress.SolriNex.Interop.OLE;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using System;
	
	public class TextBufferDataEventSink : ConnectionPointEventSink, IVsTextBufferDataEvents {

		#region Fields...
		IVsTextBuffer _Buffer;
		FileChangedEventHandler mFileChanged;
		LoadCompletedEventHandler mLoadCompleted;
		#endregion
		
		#region Construction...
		public TextBufferDataEventSink(IVsTextBuffer buffer) {
			if(buffer == null)
				throw new ArgumentNullException("buffer");
			_Buffer = buffer;
		}
		#endregion
		
		#region ConnectionPointEventSink Overrides...
		protected override IConnectionPoint GetConnectionPoint() {
			// A buffer that does not expose connection points yields null here.
			IConnectionPointContainer container = _Buffer as IConnectionPointContainer;
			if(container == null)
				return null;
			Guid guid = typeof(IVsTextBufferDataEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			if(!HRESULT.Succeeded(hr))
				return null;
			return cp;
		}
		#endregion
		
		#region IVsTextBufferDataEvents Interface Implementation...
		public void OnFileChanged(uint grfChange, uint dwFileAttrs) {
			// This callback returns nothing, so the host gets no status from it. The flags pass
			// through as two raw unsigned values.
			if(mFileChanged != null)
				mFileChanged(grfChange, dwFileAttrs);
		}
		public int OnLoadCompleted(int fReload) {
			if(mLoadCompleted != null)
				mLoadCompleted(fReload);
			// Success is reported whether or not any handler ran.
			return (int)HRESULT.S_OK;
		}
		#endregion
		
		#region Event-Related Members
		public event FileChangedEventHandler FileChanged {
			add { mFileChanged += value; }
			remove { mFileChanged -= value; }
		}
		public event LoadCompletedEventHandler LoadCompleted {
			add { mLoadCompleted += value; }
			remove { mLoadCompleted -= value; }
		}
		#endregion

		public static bool SupportsEventSink(IVsTextBuffer buffer) {
			if(buffer == null)
				return false;
			IConnectionPointContainer container = buffer as IConnectionPointContainer;
			if(container == null)
				return false;
			Guid guid = typeof(IVsTextBufferDataEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			if(!HRESULT.Succeeded(hr))
				return false;
			// This returns true only after a non-null buffer, a container, a successful lookup and
			// a non-null point.
			return cp != null;
		}
	}
}
