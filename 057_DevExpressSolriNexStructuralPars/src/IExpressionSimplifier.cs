/*
 * Strategy whose Simplify maps one Expression to a simplified Expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IExpressionSimplifier {
        Expression Simplify(Expression expression);
    }
}
