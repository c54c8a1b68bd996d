using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	/// <summary>
	/// One row of a metadata table, identified by its 1-based row id. Rows of tables that are read
	/// for their columns derive from this class and read them from the scheme the table stream
	/// parsed.
	/// </summary>
	internal class MetaDataTableRow : IMetaDataTableRow {
		MetaDataTable m_Table;
		int m_ID;

		public MetaDataTableRow(MetaDataTable table, int id) {
			m_Table = table;
			m_ID = id;
		}

		public MetaDataTable Table {
			get { return m_Table; }
		}
		IMetaDataTable IMetaDataTableRow.Table {
			get { return m_Table; }
		}
		public int ID {
			get { return m_ID; }
		}
		public MetaDataScope Scope {
			get { return m_Table.Scope; }
		}
		IMetaDataScope IMetaDataScopeItem.Scope {
			get { return m_Table.Scope; }
		}
		/// <summary>
		/// The table number in the high byte and the row id below it, e.g. 0x06000003 for the third
		/// MethodDef row.
		/// </summary>
		public uint Token {
			get { return MetaDataToken.TokenFromRid((uint)m_ID, (uint)m_Table.ID << 24); }
		}
	}
}
