using EnvDTE;

using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents solution.
	/// </summary>
	public interface ISolutionElement
	{
		/// <summary>
		/// This is collection of all projects in the solution.
		/// </summary>
		IProjectElementCollection Projects { get; }
		/// <summary>
		/// Cache shared across the solution for resolving references.
		/// </summary>
		IResolvingCache ResolvingCache { get; }
	}
}
