/*
 * An internal view of an exported-type row that gives its file as a uint and its full name.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	interface IMetaDataExportedTypeRow {
		uint GetFile();
		string GetFullName();
	}
}
