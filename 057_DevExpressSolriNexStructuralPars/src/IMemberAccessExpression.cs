/*
 * Member access expression that exposes its parent With statement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IMemberAccessExpression : IExpression, IElement {
		IWithStatement ParentWith { get; }
	}
}
