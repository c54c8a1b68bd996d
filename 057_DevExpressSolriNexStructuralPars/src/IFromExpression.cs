/*
 * Query from clause exposing its collection of in expressions.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IFromExpression : IQueryExpressionBase, IExpression, IElement {
        IExpressionCollection InExpressions {
            get;
        }

    }
}
