/*
 * Query group clause exposing its GroupBy and GroupTarget expressions.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IGroupExpression : IQueryExpressionBase, IExpression, IElement {
        IExpression GroupBy {
            get;
        }
        IExpression GroupTarget {
            get;
        }

    }
}
