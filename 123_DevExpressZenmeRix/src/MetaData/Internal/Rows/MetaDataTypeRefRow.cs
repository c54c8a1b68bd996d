using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataTypeRefRow : MetaDataTableRow {
		TypeRefScheme m_Scheme;

		public MetaDataTypeRefRow(MetaDataTable table, int id, TypeRefScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		/// <summary>
		/// The token of the module, module reference, assembly reference or enclosing type
		/// reference that the type is found through.
		/// </summary>
		public uint ResolutionScope {
			get { return MetaDataToken.FromCodedIndex(m_Scheme.ResolutionScope, MetaDataToken.ResolutionScope); }
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.TypeNameIndex); }
		}
		public string Namespace {
			get { return Scope.GetString(m_Scheme.TypeNamespaceIndex); }
		}
	}
}
