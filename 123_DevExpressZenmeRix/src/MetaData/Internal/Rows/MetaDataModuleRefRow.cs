/*
 * Exposes one ModuleRef row, whose only value is the module name read from the scope's string
 * heap.
 */
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataModuleRefRow : MetaDataTableRow {
		ModuleRefScheme m_Scheme;

		public MetaDataModuleRefRow(MetaDataTable table, int id, ModuleRefScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.NameIndex); }
		}
	}
}
