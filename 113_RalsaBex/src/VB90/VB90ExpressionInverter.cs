/*
 * Inverts VB type-identity comparisons: the VB90 inverter turns Is into IsNot and IsNot into Is
 * with the same operands, while the older inverter sends Is to the base default inversion.
 */
using DevExpress.SolriNex.StructuralParser;
namespace RalsaBex.VB90
{
	public class VB90ExpressionInverter: ExpressionInverterBase
	{
		#region VBExpressionInverter Members
		protected override Expression InvertIsExpression(Is expression)
		{
			// Operands are reused unchanged; only the operator flips.
			return new IsNot(expression.LeftSide, expression.RightSide);
		}
		protected override Expression InvertIsNotExpression(IsNot expression)
		{
			return new Is(expression.LeftSide, expression.RightSide);
		} 
		#endregion

	}
	public class VBOldExpressionInverter: ExpressionInverterBase
	{
		#region VBExpressionInverter Members
		protected override Expression InvertIsExpression(Is expression)
		{
			return DefaultInvert(expression);
		}
		#endregion
	}
}
