using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Common.Collections {
	/// <summary>
	/// Maps each XML namespace (as XAML's xmlns definitions name it) to the CLR namespaces it
	/// stands for, in the order they were added; the mappings that are not resolved yet are kept
	/// apart.
	/// </summary>
	public class XmlNamespaces {
		Dictionary<string, List<NamespaceInfo>> _Namespaces = new Dictionary<string, List<NamespaceInfo>>();
		List<NamespaceInfoUnresolved> _UnresolvedNamespaces = new List<NamespaceInfoUnresolved>();

		List<NamespaceInfo> GetList(string xmlNamespace) {
			List<NamespaceInfo> list;
			if(!_Namespaces.TryGetValue(xmlNamespace, out list)) {
				list = new List<NamespaceInfo>();
				_Namespaces.Add(xmlNamespace, list);
			}
			return list;
		}
		public void Add(string xmlNamespace, string namespaceName, string assemblyName) {
			GetList(xmlNamespace).Add(new NamespaceInfo(namespaceName, assemblyName));
		}
		public void AddRange(string xmlNamespace, IList<NamespaceInfo> namespaces) {
			List<NamespaceInfo> list = GetList(xmlNamespace);
			if(namespaces != null)
				list.AddRange(namespaces);
		}
		public void AddUnresolved(object xmlNamespace, object namespaceName, object assemblyName) {
			_UnresolvedNamespaces.Add(new NamespaceInfoUnresolved(xmlNamespace, namespaceName, assemblyName));
		}
		/// <summary>
		/// Keys are the XML namespaces, values the IList&lt;NamespaceInfo&gt; of each.
		/// </summary>
		public IDictionaryEnumerator GetEnumerator() {
			return ((IDictionary)_Namespaces).GetEnumerator();
		}
		/// <summary>
		/// The CLR namespaces of an XML namespace, or null when it maps to none.
		/// </summary>
		public IEnumerable<NamespaceInfo> this[string xmlNamespace] {
			get {
				List<NamespaceInfo> list;
				if(xmlNamespace == null || !_Namespaces.TryGetValue(xmlNamespace, out list))
					return null;
				return list;
			}
		}
		public int Count {
			get { return _Namespaces.Count; }
		}
		public List<NamespaceInfoUnresolved> UnresolvedNamespaces {
			get { return _UnresolvedNamespaces; }
		}
	}
}
