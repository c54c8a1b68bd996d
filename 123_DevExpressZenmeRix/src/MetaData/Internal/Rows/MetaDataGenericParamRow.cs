using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataGenericParamRow : MetaDataTableRow {
		GenericParamScheme m_Scheme;

		public MetaDataGenericParamRow(MetaDataTable table, int id, GenericParamScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		/// <summary>
		/// The parameter's position in its owner's list, from 0.
		/// </summary>
		public uint Index {
			get { return m_Scheme.Number; }
		}
		/// <summary>
		/// The token of the TypeDef or MethodDef that declares the parameter.
		/// </summary>
		public uint Owner {
			get { return MetaDataToken.FromCodedIndex(m_Scheme.Owner, MetaDataToken.TypeOrMethodDef); }
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.NameIndex); }
		}
	}
}
