/*
 * Relays changes to a text buffer's lines to two .NET events. One covers text changes, the other
 * covers changes to line attributes over a range. The constructor keeps the lines object.
 * GetConnectionPoint finds its IVsTextLinesEvents connection point so the base sink can attach
 * this object. The host's OnChangeLineText and OnChangeLineAttributes calls then raise
 * ChangeLineText and ChangeLineAttributes. SupportsEventSink repeats the lookup for a caller to
 * use before subscribing.
 */
namespace DevExpress.SolriNex.Interop.VSIP.Helpers {

	using DevExpress.SolriNex.Win32;
	using DevExpress.SolriNex.Interop.OLE;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using System;
	
	public class TextLinesEventSink : ConnectionPointEventSink, IVsTextLinesEvents {

		#region Fields...
		IVsTextLines _Lines;
		ChangeTextLineEventHandler mChangeLineText;
		ChangeLineAttributesEventHandler mChangeLineAttributes;
		#endregion
		
		#region Construction...
		public TextLinesEventSink(IVsTextLines lines) {
			if(lines == null)
				throw new ArgumentNullException("lines");
			_Lines = lines;
		}
		#endregion
		
		#region ConnectionPointEventSink Overrides...
		protected override IConnectionPoint GetConnectionPoint() {
			// A lines object that is not a connection point container returns null instead of
			// throwing.
			IConnectionPointContainer container = _Lines as IConnectionPointContainer;
			if(container == null)
				return null;
			Guid guid = typeof(IVsTextLinesEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			if(!HRESULT.Succeeded(hr))
				return null;
			return cp;
		}
		#endregion
		
		#region IVsTextLinesEvents Interface Implementation...
		public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast) {
			// A null or empty change array is logged with a stack trace and dropped, so handlers
			// never receive an empty change.
			if( (pTextLineChange == null) || (pTextLineChange.Length == 0) ) {
				DevExpress.SolriNex.Diagnostics.Interop.Log.SendWarningWithStackTrace("Unexpected: IVsTextLinesEvents.OnChangeLineText called with pTextLineChange either set to null or containing no data.");
				return;
			}
			// Only the first element is handed on. For example, with a two-element array, handlers
			// see index 0 and never index 1.
			if(mChangeLineText != null) mChangeLineText(pTextLineChange[0], fLast);
		}
		public void OnChangeLineAttributes(int iFirstLine, int iLastLine) {
			// The first and last line indexes pass through unchanged. No range check is made.
			if(mChangeLineAttributes != null) mChangeLineAttributes(iFirstLine, iLastLine);
		}
		#endregion
		
		#region Event-Related Members
		public event ChangeTextLineEventHandler ChangeLineText {
			add { mChangeLineText += value; }
			remove { mChangeLineText -= value; }
		}
		public event ChangeLineAttributesEventHandler ChangeLineAttributes {
			add { mChangeLineAttributes += value; }
			remove { mChangeLineAttributes -= value; }
		}
		#endregion

		public static bool SupportsEventSink(IVsTextLines lines) {
			if(lines == null)
				return false;
			IConnectionPointContainer container = lines as IConnectionPointContainer;
			if(container == null)
				return false;
			Guid guid = typeof(IVsTextLinesEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			if(!HRESULT.Succeeded(hr))
				return false;
			// This is true only when the lines object is non-null, is a container, the lookup
			// succeeds and the point is non-null.
			return cp != null;
		}
	}
}
