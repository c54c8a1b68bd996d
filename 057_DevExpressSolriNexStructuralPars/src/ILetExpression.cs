/*
 * Query let clause exposing its declarations as an element collection.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface ILetExpression : IQueryExpressionBase, IExpression, IElement {
        IElementCollection Declarations {
            get;
        }

    }
}
