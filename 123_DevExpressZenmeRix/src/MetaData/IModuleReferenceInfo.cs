/*
 * A module reference whose Resolve returns the referenced module's info.
 */
namespace DevExpress.ZenmeRix.MetaData {

	public interface IModuleReferenceInfo : IMetaDataInfo, IModuleItem {
		IModuleInfo Resolve();
	}
}
