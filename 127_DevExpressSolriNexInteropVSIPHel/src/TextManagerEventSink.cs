/*
 * Relays the text manager's notifications to four .NET events. They cover marker type
 * registration, views being registered and unregistered, and user preference changes. Unlike the
 * other sinks in this namespace, it takes no constructor argument. GetConnectionPoint reads the
 * shared Services.VsTextManager instead and finds its IVsTextManagerEvents connection point for
 * the base sink. Each host callback invokes its event's delegate when one is attached. There is no
 * SupportsEventSink check for this sink.
 */
namespace DevExpress.SolriNex.Interop.VSIP.Helpers {

	using DevExpress.SolriNex.Win32;
	using DevExpress.SolriNex.Interop.OLE;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using System;
	
	public class TextManagerEventSink : ConnectionPointEventSink, IVsTextManagerEvents {

		#region Fields...
		/// <summary>
		/// Each field backs one public event below. It is null until a handler is added.
		/// </summary>
		MarkerTypeEventHandler mRegisterMarkerType;
		TextViewEventHandler mRegisterView;
		TextViewEventHandler mUnregisterView;
		UserPreferencesEventHandler mUserPreferencesChanged;
		#endregion
		
		#region ConnectionPointEventSink Overrides...
		protected override IConnectionPoint GetConnectionPoint() {
			// The source is the global text manager service, so every instance of this sink looks
			// up the same object. If that service is not a container, the result is null.
			IConnectionPointContainer container = Services.VsTextManager as IConnectionPointContainer;
			if(container == null)
				return null;
			Guid guid = typeof(IVsTextManagerEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			// A failed lookup returns null, the same as a non-container.
			if(!HRESULT.Succeeded(hr))
				return null;
			return cp;
		}
		#endregion
		
		#region IVsTextManagerEvents Interface Implementation...
		public void OnRegisterMarkerType(int aMarkerType) {
			// The marker type id is passed on as the raw int the host supplies.
			if(mRegisterMarkerType != null)	mRegisterMarkerType(aMarkerType);
		}
		public void OnRegisterView(IVsTextView aTextView)	{
			// RegisterView and UnregisterView share a handler type. Both receive the view object
			// exactly as the host passed it.
			if(mRegisterView != null)	mRegisterView(aTextView);
		}
		public void OnUnregisterView(IVsTextView aTextView) {
			if(mUnregisterView != null) mUnregisterView(aTextView);
		}
		/// <summary>
		/// The four preference arguments are the host's arrays, passed through. Any of them may
		/// be null when that group is unchanged, so handlers must check before using one.
		/// </summary>
		public void OnUserPreferencesChanged(VIEWPREFERENCES[] aViewPreferences, FRAMEPREFERENCES[] aFramePreferences, LANGPREFERENCES[] aLangPreferences, FONTCOLORPREFERENCES[] aColorPreferences) {
			// The call is skipped when no handler is attached, because invoking a null delegate
			// would throw.
			if(mUserPreferencesChanged != null)	mUserPreferencesChanged(aViewPreferences, aFramePreferences, aLangPreferences, aColorPreferences);
		}
		#endregion
		
		#region Event-Related Members
		public event MarkerTypeEventHandler RegisterMarkerType {
			add { mRegisterMarkerType += value; }
			remove { mRegisterMarkerType -= value; }
		}

		public event TextViewEventHandler RegisterView {
			add { mRegisterView += value; }
			remove { mRegisterView -= value; }
		}

		public event TextViewEventHandler UnregisterView {
			add { mUnregisterView += value; }
			remove { mUnregisterView -= value; }
		}

		/// <summary>
		/// Adding the same handler twice makes it run twice per preference change.
		/// </summary>
		public event UserPreferencesEventHandler UserPreferencesChanged {
			add { mUserPreferencesChanged += value; }
			remove { mUserPreferencesChanged -= value; }
		}
		#endregion
	}
}
