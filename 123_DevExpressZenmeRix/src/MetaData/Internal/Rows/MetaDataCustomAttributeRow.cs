using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataCustomAttributeRow : MetaDataTableRow {
		CustomAttributeScheme m_Scheme;

		public MetaDataCustomAttributeRow(MetaDataTable table, int id, CustomAttributeScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		/// <summary>
		/// The token of the item the attribute is applied to.
		/// </summary>
		public uint Parent {
			get { return MetaDataToken.FromCodedIndex(m_Scheme.Parent, MetaDataToken.HasCustomAttribute); }
		}
		/// <summary>
		/// The token of the attribute's constructor, a MethodDef or a MemberRef.
		/// </summary>
		public uint Type {
			get { return MetaDataToken.FromCodedIndex(m_Scheme.Type, MetaDataToken.CustomAttributeType); }
		}
		/// <summary>
		/// The constructor arguments and named arguments, as ECMA-335 Partition II, 23.3 lays them out.
		/// </summary>
		public byte[] Blob {
			get { return Scope.GetBlob(m_Scheme.Value); }
		}
		/// <summary>
		/// The attribute type's full name, read from the constructor's parent row without building
		/// a type; null when that parent is a TypeSpec or cannot be found.
		/// </summary>
		public string FullName {
			get {
				MetaDataTableRow ctor = Scope.FindRowByToken(Type);
				if(ctor is MetaDataMethodDefRow)
					return Scope.GetTypeFullName(((MetaDataMethodDefRow)ctor).Parent);
				if(ctor is MetaDataMemberRefRow)
					return Scope.GetTypeFullName(((MetaDataMemberRefRow)ctor).Parent);
				return null;
			}
		}
	}
}
