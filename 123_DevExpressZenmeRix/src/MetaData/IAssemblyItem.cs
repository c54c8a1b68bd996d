namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Anything that belongs to an assembly.
	/// </summary>
	public interface IAssemblyItem {
		IAssemblyInfo Assembly { get; }
	}
}
