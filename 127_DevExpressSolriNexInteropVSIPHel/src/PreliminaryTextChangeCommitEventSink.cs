/*
 * Exposes a text buffer's preliminary text-change commits as a .NET event. GetConnectionPoint
 * looks up the IVsPreliminaryTextChangeCommitEvents connection point, not the final-commit one, so
 * the base sink attaches this object to the preliminary notifications. The class also implements
 * the final-commit interface. Its one public OnChangesCommitted method serves both interfaces, and
 * either call raises the same ChangesCommitted event. SupportsEventSink checks for the preliminary
 * point only.
 */
namespace DevExpress.SolriNex.Interop.VSIP.Helpers {

	using DevExpress.SolriNex.Win32;
	using DevExpress.SolriNex.Interop.OLE;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using System;
	
	public class PreliminaryTextChangeCommitEventSink : ConnectionPointEventSink, IVsPreliminaryTextChangeCommitEvents, IVsFinalTextChangeCommitEvents {

		#region Fields...
		IVsTextBuffer _Buffer;
		TextChangeCommittedEventhandler mChangesCommitted;
		#endregion
		
		#region Construction...
		public PreliminaryTextChangeCommitEventSink(IVsTextBuffer buffer) {
			if(buffer == null)
				throw new ArgumentNullException("buffer");
			_Buffer = buffer;
		}
		#endregion
		
		#region ConnectionPointEventSink Overrides...
		protected override IConnectionPoint GetConnectionPoint() {
			IConnectionPointContainer container = _Buffer as IConnectionPointContainer;
			// A buffer that is not a connection point container returns null instead of throwing.
			if(container == null)
				return null;
			// This uses the preliminary interface's GUID, so the final-commit connection point is
			// never requested here.
			Guid guid = typeof(IVsPreliminaryTextChangeCommitEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			if(!HRESULT.Succeeded(hr))
				return null;
			return cp;
		}
		#endregion
		
		#region IVsFinalTextChangeCommitEvents Interface Implementation...
		/// <summary>
		/// Handlers receive the host's array of changed spans as it arrives.
		/// </summary>
		public void OnChangesCommitted(uint flags, TextSpan[] changed) {
			// Handlers get the flags and spans unchanged. Nothing runs when no handler is
			// attached.
			if(mChangesCommitted != null)
				mChangesCommitted(flags, changed);
		}
		#endregion
		
		#region Event-Related Members
		public event TextChangeCommittedEventhandler ChangesCommitted {
			add { mChangesCommitted += value; }
			remove { mChangesCommitted -= value; }
		}
		#endregion

		public static bool SupportsEventSink(IVsTextBuffer buffer) {
			if(buffer == null)
				return false;
			IConnectionPointContainer container = buffer as IConnectionPointContainer;
			if(container == null)
				return false;
			Guid guid = typeof(IVsPreliminaryTextChangeCommitEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			if(!HRESULT.Succeeded(hr))
				return false;
			// This is false for a null buffer, a non-container, a failed lookup or a null point.
			return cp != null;
		}
	}
}
