/*
 * For loop node exposing a condition, initializer elements and incrementor expressions. It also
 * exposes to and step expressions and a collection of next expressions.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IForStatement : IConditionalStatement, IStatement, IElement {
        IExpression Condition {
            get;
        }
        IElementCollection Initializers {
            get;
        }
        IExpressionCollection Incrementors {
            get;
        }
        IExpression ToExpression {
            get;
        }
        IExpression StepExpression {
            get;
        }
        IExpressionCollection NextExpressions {
            get;
        }

    }
}
