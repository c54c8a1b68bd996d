/*
 * Holds a tag prefix name with the namespace and assembly it maps to, and can turn the namespace
 * and assembly into a NamespaceInfo.
 */
using DevExpress.SolriNex.Common.Collections;
namespace DevExpress.SolriNex.StructuralParser {
	public class TagPrefixInfo {
		string
			_Name,
			_Assembly,
			_Namespace;
		internal NamespaceInfo CreateNamespaceInfo() {
			return new NamespaceInfo(Namespace, Assembly);
		}
		public string Name { get { return _Name; } set { _Name = value; } }
		public string Assembly { get { return _Assembly; } set { _Assembly = value; } }
		public string Namespace { get { return _Namespace; } set { _Namespace = value; } }
	}
}
