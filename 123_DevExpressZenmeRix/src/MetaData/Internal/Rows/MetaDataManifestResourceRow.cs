/*
 * Exposes one ManifestResource row. Only the name is read, and it is looked up in the scope's
 * string heap on every access.
 */
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataManifestResourceRow : MetaDataTableRow {
		ManifestResourceScheme m_Scheme;

		public MetaDataManifestResourceRow(MetaDataTable table, int id, ManifestResourceScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.NameIndex); }
		}
	}
}
