/*
 * An item in a scope that knows its table and its own id.
 */
namespace DevExpress.ZenmeRix.MetaData {
	public interface IMetaDataTableItem : IMetaDataScopeItem {
		IMetaDataTable Table { get; }
		int ID { get; }
	}
}
