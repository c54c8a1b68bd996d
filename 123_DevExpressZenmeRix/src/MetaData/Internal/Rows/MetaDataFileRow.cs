/*
 * Exposes one File row of the assembly manifest: its flags, its name read from the string heap,
 * and its hash bytes from the blob heap.
 */
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataFileRow : MetaDataTableRow {
		FileScheme m_Scheme;

		public MetaDataFileRow(MetaDataTable table, int id, FileScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		public uint Flags {
			get { return m_Scheme.Flags; }
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.NameIndex); }
		}
		public byte[] HashValue {
			get { return Scope.GetBlob(m_Scheme.HashValue); }
		}
	}
}
