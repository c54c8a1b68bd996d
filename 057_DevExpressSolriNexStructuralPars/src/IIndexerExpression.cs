/*
 * Indexer expression exposing its argument expressions.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IIndexerExpression : IExpression, IElement, IWithSource {
        IExpressionCollection Arguments {
            get;
        }
    }
}
