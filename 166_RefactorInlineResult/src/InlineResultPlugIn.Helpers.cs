using DevExpress.SolriNex.StructuralParser;

namespace Refactor_InlineResult
{
	/// <summary>
	/// The helper Inline Result's selection check and return search call beside its main file.
	/// </summary>
	public partial class InlineResultPlugIn
	{
		/// <summary>
		/// The local variable the element is, or the one whose declaration holds it.
		/// </summary>
		private Variable GetActiveVariable(LanguageElement element)
		{
			if (element == null)
				return null;
			Variable variable = element as Variable;
			if (variable == null)
				variable = element.GetParentStatementOrVariable() as Variable;
			return variable;
		}
	}
}
