/*
 * Holds one metadata table of a scope as a fixed-size array of rows that are built lazily. GetRow
 * turns a 1-based id into an array slot, asks the scope for that id's scheme, and lets CreateRow
 * pick the typed row class from the table's id. The row is then cached, so later calls return the
 * same object. Every row is given this table and its own id.
 */
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal {
	/// <summary>
	/// One table of a scope. Its rows are built on first use from the schemes the table stream
	/// read; tables that the stream skips get plain rows that carry only their id.
	/// </summary>
	internal class MetaDataTable : IMetaDataTable {
		MetaDataScope m_Scope;
		int m_ID;
		/// <summary>
		/// One slot per row at index id - 1, and a null slot means the row is not built yet. The
		/// length is the count passed to the constructor and never changes.
		/// </summary>
		MetaDataTableRow[] m_Rows;

		public MetaDataTable(MetaDataScope scope, int id, int count) {
			m_Scope = scope;
			m_ID = id;
			m_Rows = new MetaDataTableRow[count];
		}

		/// <summary>
		/// Row ids start at 1; an id outside the table gives null.
		/// </summary>
		public MetaDataTableRow GetRow(int id) {
			if(id < 1 || id > m_Rows.Length)
				return null;
			MetaDataTableRow row = m_Rows[id - 1];
			// Built on the first request only. For example, GetRow(3) on a three-row table fills
			// slot 2, and a second GetRow(3) returns that same object without calling GetScheme
			// again.
			if(row == null) {
				row = CreateRow(id, m_Scope.GetScheme((TableType)m_ID, id));
				m_Rows[id - 1] = row;
			}
			return row;
		}
		/// <summary>
		/// The table id picks both the row class and the cast of the scheme, so a scheme of another
		/// class for that id throws InvalidCastException. An id with no case gets the plain base
		/// row, and its scheme is dropped.
		/// </summary>
		MetaDataTableRow CreateRow(int id, BaseTableScheme scheme) {
			switch((TableType)m_ID) {
				case TableType.Module:
					return new MetaDataModuleRow(this, id, (ModuleScheme)scheme);
				case TableType.TypeRef:
					return new MetaDataTypeRefRow(this, id, (TypeRefScheme)scheme);
				case TableType.TypeDef:
					return new MetaDataTypeDefRow(this, id, (TypeDefScheme)scheme);
				case TableType.Field:
					return new MetaDataFieldRow(this, id, (FieldScheme)scheme);
				case TableType.MethodDef:
					return new MetaDataMethodDefRow(this, id, (MethodDefScheme)scheme);
				case TableType.Param:
					return new MetaDataParamRow(this, id, (ParamScheme)scheme);
				case TableType.MemberRef:
					return new MetaDataMemberRefRow(this, id, (MemberRefScheme)scheme);
				case TableType.CustomAttribute:
					return new MetaDataCustomAttributeRow(this, id, (CustomAttributeScheme)scheme);
				case TableType.Event:
					return new MetaDataEventRow(this, id, (EventScheme)scheme);
				case TableType.Property:
					return new MetaDataPropertyRow(this, id, (PropertyScheme)scheme);
				case TableType.ModuleRef:
					return new MetaDataModuleRefRow(this, id, (ModuleRefScheme)scheme);
				case TableType.TypeSpec:
					return new MetaDataTypeSpecRow(this, id, (TypeSpecScheme)scheme);
				case TableType.Assembly:
					return new MetaDataAssemblyRow(this, id, (AssemblyScheme)scheme);
				case TableType.AssemblyRef:
					return new MetaDataAssemblyRefRow(this, id, (AssemblyRefScheme)scheme);
				case TableType.File:
					return new MetaDataFileRow(this, id, (FileScheme)scheme);
				case TableType.ExportedType:
					return new MetaDataExportedTypeRow(this, id, (ExportedTypeScheme)scheme);
				case TableType.ManifestResource:
					return new MetaDataManifestResourceRow(this, id, (ManifestResourceScheme)scheme);
				case TableType.GenericParam:
					return new MetaDataGenericParamRow(this, id, (GenericParamScheme)scheme);
			}
			return new MetaDataTableRow(this, id);
		}

		public MetaDataScope Scope {
			get { return m_Scope; }
		}
		IMetaDataScope IMetaDataScopeItem.Scope {
			get { return m_Scope; }
		}
		public int ID {
			get { return m_ID; }
		}
		public int Count {
			get { return m_Rows.Length; }
		}
		/// <summary>
		/// Builds a new array on each call and forces every row into the cache in id order. An
		/// empty table gives an empty array.
		/// </summary>
		public IMetaDataTableRow[] Rows {
			get {
				IMetaDataTableRow[] rows = new IMetaDataTableRow[m_Rows.Length];
				for(int i = 0; i < rows.Length; i++)
					rows[i] = GetRow(i + 1);
				return rows;
			}
		}
	}
}
