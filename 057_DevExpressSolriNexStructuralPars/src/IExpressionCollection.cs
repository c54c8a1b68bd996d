/*
 * Non-generic ICollection of expressions with position lookup and an indexer.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IExpressionCollection : System.Collections.ICollection {
		int IndexOf(IExpression e);
		IExpression this[int index] { get; }
	}
}
