namespace DevExpress.SolriNex.Common.Collections {
	/// <summary>
	/// An XML namespace mapping whose parts are still source expressions (of the parser's model)
	/// rather than strings, kept until they can be evaluated.
	/// </summary>
	public class NamespaceInfoUnresolved {
		public readonly object XmlNamespace;
		public readonly object NamespaceName;
		public readonly object AssemblyName;

		public NamespaceInfoUnresolved(object xmlNamespace, object namespaceName, object assemblyName) {
			XmlNamespace = xmlNamespace;
			NamespaceName = namespaceName;
			AssemblyName = assemblyName;
		}
	}
}
