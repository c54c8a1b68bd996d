/*
 * Object initializer expression exposing its initializer expressions.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IObjectInitializerExpression : IExpression, IElement {
        IExpressionCollection Initializers {
            get;
        }

    }
}
