/*
 * Internal rows that answer whether they load without internal data or without private data.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	interface IVisibilityRow {
		bool LoadWithoutInternalData();
		bool LoadWithoutPrivateData();
	}
}
