namespace DevExpress.ZenmeRix.AssemblyParser {
	/// <summary>
	/// Width of an index column: 2 bytes, or 4 bytes read unsigned or signed.
	/// </summary>
	internal enum ReadMode {
		UInt16,
		UInt32,
		Int32
	}
}
