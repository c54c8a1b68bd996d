using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	/// <summary>
	/// A type that the assembly exports from another file or forwards to another assembly.
	/// </summary>
	internal class MetaDataExportedTypeRow : MetaDataTableRow, IMetaDataExportedTypeRow {
		ExportedTypeScheme m_Scheme;

		public MetaDataExportedTypeRow(MetaDataTable table, int id, ExportedTypeScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		/// <summary>
		/// The token of the File, AssemblyRef or enclosing ExportedType row that holds the type.
		/// </summary>
		public uint GetFile() {
			return MetaDataToken.FromCodedIndex(m_Scheme.Implementation, MetaDataToken.Implementation);
		}
		/// <summary>
		/// Namespace and name; a type nested in another exported type gets "Outer+Inner".
		/// </summary>
		public string GetFullName() {
			string name = Scope.GetString(m_Scheme.TypeNameIndex);
			uint implementation = GetFile();
			if(MetaDataToken.TypeFromToken(implementation) == CorTokenType.mdtExportedType) {
				MetaDataExportedTypeRow outer = Scope.FindRowByToken(implementation) as MetaDataExportedTypeRow;
				if(outer != null)
					return outer.GetFullName() + "+" + name;
			}
			string ns = Scope.GetString(m_Scheme.TypeNamespaceIndex);
			return string.IsNullOrEmpty(ns) ? name : ns + "." + name;
		}
	}
}
