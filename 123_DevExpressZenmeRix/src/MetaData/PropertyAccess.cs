/*
 * Read and write access of a property; None is 0, the default value.
 */
namespace DevExpress.ZenmeRix.MetaData {
	public enum PropertyAccess {
		None,
		ReadOnly,
		WriteOnly,
		ReadWrite
	}
}
