namespace DevExpress.ZenmeRix.AssemblyParser {
	/// <summary>
	/// Positions in the optional header's data directory table.
	/// </summary>
	internal enum DataDirectoryIndex {
		CLIHeader = 14
	}
}
