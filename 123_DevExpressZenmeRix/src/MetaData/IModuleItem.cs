/*
 * Any object that can report the module it belongs to.
 */
namespace DevExpress.ZenmeRix.MetaData {
	public interface IModuleItem {
		IModuleInfo Module { get; }
	}

}
