/*
 * If statement node exposing its condition, its else statement and a flag that says whether one
 * exists.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IIfStatement : IConditionalStatement, IStatement, IElement {
		IExpression Condition { get; }
		IStatement ElseStatement { get; }
		bool HasElseStatement { get; }

	}
}
