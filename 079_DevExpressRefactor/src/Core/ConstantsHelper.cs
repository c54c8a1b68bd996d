using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core
{
	/// <summary>
	/// The rules Introduce Constant and Replace with Constant share on the literal they start from.
	/// </summary>
	public sealed class ConstantsHelper
	{
		private ConstantsHelper() { }

		/// <summary>
		/// No selection, or one that covers just the literal at the caret.
		/// </summary>
		public static bool IsValidSelection(RefactoringContext context)
		{
			if (context == null)
				return false;
			if (!context.SelectionExists)
				return true;
			return context.Element != null && context.SelectionRange.LogicalRange == context.Element.Range;
		}

		/// <summary>
		/// The literal does not already stand where a constant is declared: a constant's or an enum
		/// element's value.
		/// </summary>
		public static bool IsValidParentElement(LanguageElement active)
		{
			if (active == null || active.Parent == null)
				return false;
			return !(active.Parent is Const) && !(active.Parent is EnumElement);
		}

		/// <summary>
		/// A literal that a constant can hold: a string, a character or a number.
		/// </summary>
		public static bool IsValidExpression(LanguageElement active)
		{
			PrimitiveExpression literal = active as PrimitiveExpression;
			return literal != null && (literal.IsStringLiteral || literal.IsCharLiteral || literal.IsNumberLiteral);
		}
	}
}
