/*
 * Exposes a constructor initializer as its InitializerTarget, its argument expressions and one
 * further expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IConstructorInitializerElement : IElement {
        InitializerTarget Target {
            get;
        }
        IExpressionCollection Arguments {
            get;
        }
        IExpression Expression {
            get;
        }

    }
}
