/*
 * Tells an InExpression apart from a LetExpression; InExpression is 0, the default.
 */
#region #ElementType
namespace DevExpress.SolriNex.StructuralParser
{
	public enum InExpressionType
	{
		InExpression,
		LetExpression
	}
}
#endregion
