/*
 * Gives any metadata object a link back to the scope that owns it.
 */
namespace DevExpress.ZenmeRix.MetaData
{
	public interface IMetaDataScopeItem {
		IMetaDataScope Scope { get; }
	}
}
