/*
 * Exposes one Param row. Flags and Sequence come straight from the scheme, while the name is
 * fetched from the scope's string heap each time it is read.
 */
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataParamRow : MetaDataTableRow {
		ParamScheme m_Scheme;

		public MetaDataParamRow(MetaDataTable table, int id, ParamScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		public uint Flags {
			get { return m_Scheme.Flags; }
		}
		/// <summary>
		/// 0 for the return value, 1 for the first parameter.
		/// </summary>
		public uint Sequence {
			get { return m_Scheme.Sequence; }
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.NameIndex); }
		}
	}
}
