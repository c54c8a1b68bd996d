/*
 * Do statement node exposing its loop condition expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IDoStatement : IStatement, IElement {
		IExpression Condition { get; }

	}
}
