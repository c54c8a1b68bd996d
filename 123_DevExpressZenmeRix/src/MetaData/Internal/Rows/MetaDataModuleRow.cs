/*
 * Exposes one Module row: the module name from the string heap and its Mvid from the guid heap,
 * both read on every access.
 */
using System;
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataModuleRow : MetaDataTableRow {
		ModuleScheme m_Scheme;

		public MetaDataModuleRow(MetaDataTable table, int id, ModuleScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.NameIndex); }
		}
		public Guid Mvid {
			get { return Scope.GetGuid(m_Scheme.Mvid); }
		}
	}
}
