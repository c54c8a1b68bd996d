using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataTypeDefRow : MetaDataTableRow, IVisibilityRow {
		TypeDefScheme m_Scheme;

		public MetaDataTypeDefRow(MetaDataTable table, int id, TypeDefScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		public uint Flags {
			get { return m_Scheme.TypeAttributesMask; }
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.TypeNameIndex); }
		}
		public string Namespace {
			get { return Scope.GetString(m_Scheme.TypeNamespaceIndex); }
		}
		/// <summary>
		/// The base type's token, nil for interfaces and System.Object.
		/// </summary>
		public uint Extends {
			get { return MetaDataToken.FromCodedIndex(m_Scheme.Extends, MetaDataToken.TypeDefOrRef); }
		}
		public uint FieldList {
			get { return m_Scheme.FieldList; }
		}
		public uint MethodList {
			get { return m_Scheme.MethodList; }
		}
		/// <summary>
		/// Public types, and nested types that derived types can see, stay without internal data.
		/// </summary>
		public bool LoadWithoutInternalData() {
			switch(CorTypeAttr.GetVisibility(Flags)) {
				case Visibility.Public:
				case Visibility.Family:
				case Visibility.FamilyOrAssembly:
					return true;
			}
			return false;
		}
		public bool LoadWithoutPrivateData() {
			return CorTypeAttr.GetVisibility(Flags) != Visibility.Private;
		}
	}
}
