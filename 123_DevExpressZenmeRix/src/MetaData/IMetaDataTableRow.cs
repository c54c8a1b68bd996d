/*
 * Has the same members as IMetaDataTableItem but is a separate type that does not extend it.
 */
namespace DevExpress.ZenmeRix.MetaData {
	public interface IMetaDataTableRow : IMetaDataScopeItem {
		IMetaDataTable Table { get; }
		int ID { get; }
	}
	
}
