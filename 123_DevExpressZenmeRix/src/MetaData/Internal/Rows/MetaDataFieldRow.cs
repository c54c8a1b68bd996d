/*
 * Exposes one Field row and lets callers decide, from the visibility bits of its flags, whether
 * the field is kept when internal or private members are left out.
 */
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataFieldRow : MetaDataTableRow, IVisibilityRow {
		FieldScheme m_Scheme;

		public MetaDataFieldRow(MetaDataTable table, int id, FieldScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		public uint Flags {
			get { return m_Scheme.Flags; }
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.NameIndex); }
		}
		/// <summary>
		/// The field signature blob.
		/// </summary>
		public byte[] Blob {
			get { return Scope.GetBlob(m_Scheme.Signature); }
		}
		/// <summary>
		/// Both checks pass only the visibility part of Flags to MemberVisibility, so no other flag
		/// bit changes the answer.
		/// </summary>
		public bool LoadWithoutInternalData() {
			return MemberVisibility.IsVisibleWithoutInternals(CorFieldAttr.GetVisibility(Flags));
		}
		public bool LoadWithoutPrivateData() {
			return MemberVisibility.IsVisibleWithoutPrivates(CorFieldAttr.GetVisibility(Flags));
		}
	}
}
