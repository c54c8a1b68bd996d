/*
 * Exposes one TypeSpec row, whose only data is a blob index. Blob fetches the bytes from the scope
 * each time it is read.
 */
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataTypeSpecRow : MetaDataTableRow {
		TypeSpecScheme m_Scheme;

		public MetaDataTypeSpecRow(MetaDataTable table, int id, TypeSpecScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		/// <summary>
		/// The type signature blob.
		/// </summary>
		public byte[] Blob {
			get { return Scope.GetBlob(m_Scheme.Signature); }
		}
	}
}
