/*
 * Exposes a text buffer's final text-change commits as a single .NET event. The constructor keeps
 * the buffer. GetConnectionPoint finds the IVsFinalTextChangeCommitEvents connection point on it,
 * which the base sink uses to attach this object. Each host call to OnChangesCommitted then raises
 * ChangesCommitted. SupportsEventSink repeats the lookup without creating a sink.
 */
namespace DevExpress.SolriNex.Interop.VSIP.Helpers {

	using DevExpress.SolriNex.Win32;
	using DevExpress.SolriNex.Interop.OLE;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using System;
	
	public class FinalTextChangeCommitEventSink : ConnectionPointEventSink, IVsFinalTextChangeCommitEvents {

		#region Fields...
		IVsTextBuffer _Buffer;
		TextChangeCommittedEventhandler mChangesCommitted;
		#endregion
		
		#region Construction...
		public FinalTextChangeCommitEventSink(IVsTextBuffer buffer) {
			if(buffer == null)
				throw new ArgumentNullException("buffer");
			_Buffer = buffer;
		}
		#endregion
		
		#region ConnectionPointEventSink Overrides...
		protected override IConnectionPoint GetConnectionPoint() {
			IConnectionPointContainer container = _Buffer as IConnectionPointContainer;
			// A buffer that is not a connection point container gives null instead of throwing.
			if(container == null)
				return null;
			Guid guid = typeof(IVsFinalTextChangeCommitEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			// If the lookup's result fails the success test, the method returns null, just as for
			// a non-container.
			if(!HRESULT.Succeeded(hr))
				return null;
			return cp;
		}
		#endregion
		
		#region IVsFinalTextChangeCommitEvents Interface Implementation...
		/// <summary>
		/// The gesture flags and the host's array of changed spans are passed to handlers as they
		/// arrive.
		/// </summary>
		public void OnChangesCommitted(uint flags, TextSpan[] changed) {
			// The null check skips invocation when no handler is attached. A null delegate would
			// otherwise throw.
			if(mChangesCommitted != null)
				mChangesCommitted(flags, changed);
		}
		#endregion
		
		#region Event-Related Members
		public event TextChangeCommittedEventhandler ChangesCommitted {
			// The same handler added twice is invoked twice per commit. Removing a handler that
			// was never added changes nothing.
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
			Guid guid = typeof(IVsFinalTextChangeCommitEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			if(!HRESULT.Succeeded(hr))
				return false;
			// This is true only if the lookup succeeded and produced a non-null point.
			return cp != null;
		}
	}
}
