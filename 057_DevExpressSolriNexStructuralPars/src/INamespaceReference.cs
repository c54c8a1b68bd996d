/*
 * Namespace reference exposing an alias flag, a name expression and an expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface INamespaceReference : IElement {
		bool IsAlias { get; }
		IExpression NameExpression { get; }
		IExpression Expression { get; }
	}
}
