/*
 * A table in a scope, with its numeric id and its array of rows.
 */
namespace DevExpress.ZenmeRix.MetaData {
	public interface IMetaDataTable : IMetaDataScopeItem {
		int ID { get; }
		IMetaDataTableRow[] Rows { get; }
	}
}
