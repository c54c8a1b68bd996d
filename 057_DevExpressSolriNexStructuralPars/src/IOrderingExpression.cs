/*
 * Single ordering in a query, exposing the ordered expression and its OrderingType.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IOrderingExpression : IQueryExpressionBase, IExpression, IElement {
        IExpression Ordering {
            get;
        }
        OrderingType Order {
            get;
        }

    }
}
