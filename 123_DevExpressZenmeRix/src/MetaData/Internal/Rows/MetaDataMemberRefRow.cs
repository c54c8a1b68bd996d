using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataMemberRefRow : MetaDataTableRow {
		MemberRefScheme m_Scheme;

		public MetaDataMemberRefRow(MetaDataTable table, int id, MemberRefScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		/// <summary>
		/// The token of the type, module reference or method the member is looked up in.
		/// </summary>
		public uint Parent {
			get { return MetaDataToken.FromCodedIndex(m_Scheme.Class, MetaDataToken.MemberRefParent); }
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.NameIndex); }
		}
		public byte[] Blob {
			get { return Scope.GetBlob(m_Scheme.Signature); }
		}
	}
}
