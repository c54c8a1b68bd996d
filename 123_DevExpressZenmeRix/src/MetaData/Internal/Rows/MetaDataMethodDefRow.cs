/*
 * Exposes one MethodDef row. Rva, flags and the first parameter index pass straight from the
 * scheme, while the name, signature and declaring type are looked up through the scope on each
 * read. The two Load checks feed the visibility bits of Flags to MemberVisibility.
 */
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataMethodDefRow : MetaDataTableRow, IVisibilityRow {
		MethodDefScheme m_Scheme;

		public MetaDataMethodDefRow(MetaDataTable table, int id, MethodDefScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		public uint Rva {
			get { return m_Scheme.Rva; }
		}
		public uint Flags {
			get { return m_Scheme.Flags; }
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.NameIndex); }
		}
		/// <summary>
		/// The method signature blob.
		/// </summary>
		public byte[] Blob {
			get { return Scope.GetBlob(m_Scheme.Signature); }
		}
		/// <summary>
		/// The Param row id where this method's parameters begin, returned as stored and not
		/// resolved here.
		/// </summary>
		public uint ParamList {
			get { return m_Scheme.ParamList; }
		}
		/// <summary>
		/// The token of the TypeDef whose method list holds this row.
		/// </summary>
		public uint Parent {
			get { return Scope.GetDeclaringType(TableType.MethodDef, ID); }
		}
		public bool LoadWithoutInternalData() {
			return MemberVisibility.IsVisibleWithoutInternals(CorFieldAttr.GetVisibility(Flags));
		}
		public bool LoadWithoutPrivateData() {
			return MemberVisibility.IsVisibleWithoutPrivates(CorFieldAttr.GetVisibility(Flags));
		}
	}
}
