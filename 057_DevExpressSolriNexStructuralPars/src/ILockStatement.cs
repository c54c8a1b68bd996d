/*
 * Lock statement node exposing its expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ILockStatement : IStatement, IElement {
		IExpression Expression { get; }
	}
}
