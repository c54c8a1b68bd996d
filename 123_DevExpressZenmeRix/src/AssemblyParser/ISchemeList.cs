namespace DevExpress.ZenmeRix.AssemblyParser {
	/// <summary>
	/// The rows read for one table: how many there are and which table they belong to.
	/// </summary>
	internal interface ISchemeList {
		int CountScheme { get; }
		int Type { get; }
	}
}
