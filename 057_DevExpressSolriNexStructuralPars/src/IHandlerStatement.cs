/*
 * Handler statement exposing an Expression and an AddressExpression.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IHandlerStatement : IStatement, IElement {
        IExpression Expression {
            get;
        }
        IExpression AddressExpression {
            get;
        }

    }
}
