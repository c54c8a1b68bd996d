/*
 * Binary operator expression exposing which LogicalOperator it applies.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ILogicalOperationExpression : IBinaryOperatorExpression, IOperatorExpression, IExpression, IElement {
		LogicalOperator LogicalOperator { get; }
	}
}
