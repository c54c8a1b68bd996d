namespace DevExpress.SolriNex.StructuralParser
{
	public partial interface IProjectElement
	{
		/// <summary>
		/// The project's symbols and referenced assemblies, or null while the model is off.
		/// </summary>
		ProjectSourceModelCache SourceModel { get; }
		/// <summary>
		/// The referenced assembly that the extern alias names, or null.
		/// </summary>
		AssemblyReference FindAssemblyByAlias(string alias);
	}
}
