/*
 * Query in clause exposing its query identifier and an expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IInExpression : IQueryExpressionBase, IExpression, IElement {
        IQueryIdent QueryIdent {
            get;
        }
        IExpression Expression {
            get;
        }

    }
}
