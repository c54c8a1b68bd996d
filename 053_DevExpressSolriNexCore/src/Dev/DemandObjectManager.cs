using System;
using System.Collections;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.Core.Dev
{
	/// <summary>
	/// Keeps proxies by name, each with the object made for it on demand. The objects are held
	/// weakly: one that nothing else holds may be collected and is made again when asked for.
	/// </summary>
	public abstract class DemandObjectManager
	{
		readonly Hashtable _Proxies = new Hashtable();
		readonly Hashtable _ProxiesHash = CollectionsUtil.CreateCaseInsensitiveHashtable();

		/// <summary>
		/// Makes the real object of a proxy.
		/// </summary>
		protected abstract object CreateObjectForProxy(IDemandObjectProxy proxy);

		protected void AddProxy(IDemandObjectProxy proxy)
		{
			if (proxy == null)
				return;
			lock (this)
			{
				_Proxies[proxy] = null;
				_ProxiesHash[proxy.Name] = proxy;
			}
		}
		protected void RemoveProxy(IDemandObjectProxy proxy)
		{
			if (proxy == null)
				return;
			lock (this)
			{
				_Proxies.Remove(proxy);
				if (_ProxiesHash[proxy.Name] == proxy)
					_ProxiesHash.Remove(proxy.Name);
			}
		}

		/// <summary>
		/// The object made for the proxy, if it is still alive; null otherwise.
		/// </summary>
		public object GetAliveObject(IDemandObjectProxy proxy)
		{
			if (proxy == null)
				return null;
			lock (this)
			{
				WeakReference reference = _Proxies[proxy] as WeakReference;
				return reference != null ? reference.Target : null;
			}
		}
		/// <summary>
		/// The object of the proxy, made now if it is not alive.
		/// </summary>
		public object GetObject(IDemandObjectProxy proxy)
		{
			object result = GetAliveObject(proxy);
			if (result != null || proxy == null)
				return result;
			result = CreateObjectForProxy(proxy);
			lock (this)
				if (_Proxies.ContainsKey(proxy))
					_Proxies[proxy] = result != null ? new WeakReference(result) : null;
			return result;
		}
		/// <summary>
		/// Sets the object of the proxy; null drops it, so it is made again when asked for.
		/// </summary>
		public void ReplaceObject(IDemandObjectProxy proxy, object value)
		{
			if (proxy == null)
				return;
			lock (this)
				if (_Proxies.ContainsKey(proxy))
					_Proxies[proxy] = value != null ? new WeakReference(value) : null;
		}
		/// <summary>
		/// Drops the object of the proxy and keeps the proxy.
		/// </summary>
		public void ReleaseObject(IDemandObjectProxy proxy)
		{
			ReplaceObject(proxy, null);
		}

		/// <summary>
		/// The proxies, each with its weakly held object (or null).
		/// </summary>
		protected Hashtable Proxies
		{
			get { return _Proxies; }
		}
		/// <summary>
		/// The proxies by name.
		/// </summary>
		protected Hashtable ProxiesHash
		{
			get { return _ProxiesHash; }
		}
		protected int ProxiesCount
		{
			get { return _Proxies.Count; }
		}
	}
}
