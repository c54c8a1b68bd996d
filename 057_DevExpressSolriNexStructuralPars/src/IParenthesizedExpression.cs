/*
 * Parenthesized expression exposing the inner expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IParenthesizedExpression : IExpression, IElement {
        IExpression Expression {
            get;
        }

    }
}
