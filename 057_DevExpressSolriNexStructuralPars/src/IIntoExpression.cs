/*
 * Query into clause exposing its target query identifier.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IIntoExpression : IQueryExpressionBase, IExpression, IElement {
        IQueryIdent IntoTarget {
            get;
        }

    }
}
