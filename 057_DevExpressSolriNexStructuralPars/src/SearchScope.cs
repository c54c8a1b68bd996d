#region #SearchScope
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// ThisDeclaration is zero, so a default search stays within a single declaration.
	/// </summary>
	public enum SearchScope
	{
		ThisDeclaration, // search in declaration
		AllPartialClasses // search in all partial declarations
	}
}
#endregion
