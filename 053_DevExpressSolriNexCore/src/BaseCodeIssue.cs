using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// What the code issue UI shows a hint for: an issue a provider found (CodeIssue) or a code
	/// smell (CodeSmell), at its range.
	/// </summary>
	public abstract class BaseCodeIssue
	{
		public abstract SourceRange Range { get; }
	}
}
