namespace DevExpress.ZenmeRix.MetaData.Interop {
	/// <summary>
	/// Reads the FileAttributes flags of a File row.
	/// </summary>
	static class CorFileFlags {
		const uint ffContainsNoMetaData = 0x0001;

		public static bool IsFfContainsMetaData(uint flags) {
			return (flags & ffContainsNoMetaData) == 0;
		}
	}
}
