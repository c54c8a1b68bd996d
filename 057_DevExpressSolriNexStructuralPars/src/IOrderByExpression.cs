/*
 * Query orderby clause exposing its ordering expressions.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IOrderByExpression : IQueryExpressionBase, IExpression, IElement {
        IExpressionCollection Orderings {
            get;
        }

    }
}
