/*
 * Strategy whose Invert maps one Expression to another Expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IExpressionInverter {
        Expression Invert(Expression expression);
    }
}
