namespace DevExpress.SolriNex.Common.Collections {
	/// <summary>
	/// A CLR namespace and the assembly that holds it, as an XML namespace maps to it; the
	/// assembly name is null when the namespace is looked for in the current assembly.
	/// </summary>
	public class NamespaceInfo {
		string _NamespaceName;
		string _AssemblyName;

		public NamespaceInfo(string namespaceName, string assemblyName) {
			_NamespaceName = namespaceName;
			_AssemblyName = assemblyName;
		}
		public string NamespaceName {
			get { return _NamespaceName; }
		}
		public string AssemblyName {
			get { return _AssemblyName; }
		}
	}
}
