// IDE stand-in (stubs/Ide): the connection points through which the host's objects call their event sinks.
// Throws NotSupportedException only in the enumerations that no caller of this tree calls.
namespace IdeStandIn {
	using System;
	using System.Collections.Generic;
	using Microsoft.VisualStudio.OLE.Interop;

	public class ConnectionPoint : IConnectionPoint {
		IConnectionPointContainer _Container;
		Guid _Interface;
		Dictionary<uint, object> _Sinks = new Dictionary<uint, object>();
		uint _NextCookie = 1;

		public ConnectionPoint(IConnectionPointContainer container, Guid iid) {
			_Container = container;
			_Interface = iid;
		}

		/// <summary>The sinks advised now, as the event interface T.</summary>
		public List<T> Sinks<T>() where T : class {
			List<T> result = new List<T>();
			foreach (object sink in _Sinks.Values)
				if (sink is T)
					result.Add((T)sink);
			return result;
		}

		public void GetConnectionInterface(out Guid pIID) { pIID = _Interface; }
		public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = _Container; }
		public void Advise(object pUnkSink, out uint pdwCookie) {
			pdwCookie = _NextCookie++;
			_Sinks.Add(pdwCookie, pUnkSink);
		}
		public void Unadvise(uint dwCookie) { _Sinks.Remove(dwCookie); }
		public void EnumConnections(out IEnumConnections ppEnum) { throw new NotSupportedException(); }
	}

	/// <summary>A container with one connection point for each event interface it raises.</summary>
	public class ConnectionPoints {
		IConnectionPointContainer _Container;
		Dictionary<Guid, ConnectionPoint> _Points = new Dictionary<Guid, ConnectionPoint>();

		public ConnectionPoints(IConnectionPointContainer container, params Type[] eventInterfaces) {
			_Container = container;
			foreach (Type type in eventInterfaces)
				_Points.Add(type.GUID, new ConnectionPoint(container, type.GUID));
		}

		public List<T> Sinks<T>() where T : class {
			return _Points[typeof(T).GUID].Sinks<T>();
		}

		/// <summary>A point for an interface the object does not raise is an error, as the IDE reports it.</summary>
		public void Find(ref Guid riid, out IConnectionPoint ppCP) {
			ConnectionPoint point;
			if (!_Points.TryGetValue(riid, out point))
				throw new System.Runtime.InteropServices.COMException("No such connection point.", unchecked((int)0x80040200));
			ppCP = point;
		}
	}
}
