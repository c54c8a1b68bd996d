/*
 * Relays a text layer's mapping-change notifications to two .NET events. The constructor stores
 * the layer. GetConnectionPoint finds the layer's IVsTextLayerEvents connection point so the base
 * sink can attach this object. The host's OnMappingChange and OnMappingChangeComplete calls then
 * raise MappingChange and MappingChangeComplete. SupportsEventSink performs the same lookup
 * without creating a sink.
 */
namespace DevExpress.SolriNex.Interop.VSIP.Helpers {

	using DevExpress.SolriNex.Win32;
	using DevExpress.SolriNex.Interop.OLE;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using System;
	
	public class TextLayerEventSink : ConnectionPointEventSink, IVsTextLayerEvents {

		#region Fields...
		IVsTextLayer _Layer;
		SimpleHandler mMappingChange;
		SimpleHandler mMappingChangeComplete;
		#endregion
		
		#region Construction...
		public TextLayerEventSink(IVsTextLayer layer) {
			if(layer == null)
				throw new ArgumentNullException("layer");
			_Layer = layer;
		}
		#endregion
		
		#region ConnectionPointEventSink Overrides...
		protected override IConnectionPoint GetConnectionPoint() {
			// A layer that is not a connection point container yields null instead of an
			// exception.
			IConnectionPointContainer container = _Layer as IConnectionPointContainer;
			if(container == null)
				return null;
			Guid guid = typeof(IVsTextLayerEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			if(!HRESULT.Succeeded(hr))
				return null;
			return cp;
		}
		#endregion
		
		#region IVsTextLayerEvents Interface Implementation...
		/// <summary>
		/// The callbacks are implemented explicitly, so they can only be reached through the
		/// interface, not as public members of the class.
		/// </summary>
		void IVsTextLayerEvents.OnMappingChange() {
			// No arguments and no status pass either way. Handlers only learn that the event
			// happened.
			if(mMappingChange != null)
				mMappingChange();
		}
		void IVsTextLayerEvents.OnMappingChangeComplete() {
			if(mMappingChangeComplete != null)
				mMappingChangeComplete();
		}
		#endregion

		#region Event-Related Members
		public event SimpleHandler MappingChange {
			add { mMappingChange += value; }
			remove { mMappingChange -= value; }
		}
		public event SimpleHandler MappingChangeComplete {
			add { mMappingChangeComplete += value; }
			remove { mMappingChangeComplete -= value; }
		}
		#endregion

		public static bool SupportsEventSink(IVsTextLayer layer) {
			if(layer == null)
				return false;
			IConnectionPointContainer container = layer as IConnectionPointContainer;
			if(container == null)
				return false;
			Guid guid = typeof(IVsTextLayerEvents).GUID;
			IConnectionPoint cp;
			int hr = FindConnectionPoint(container, ref guid, out cp);
			if(!HRESULT.Succeeded(hr))
				return false;
			// The result is false for a null layer, a non-container, a failed lookup or a null
			// point.
			return cp != null;
		}
	}
}
