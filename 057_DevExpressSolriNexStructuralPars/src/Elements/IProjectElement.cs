namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A project of the solution, holding its source files and references.
	/// </summary>
	public interface IProjectElement : IElement
	{
		ISolutionElement Solution { get; }
		string RootNamespace { get; }
		bool HasRootNamespace { get; }
	}
}
