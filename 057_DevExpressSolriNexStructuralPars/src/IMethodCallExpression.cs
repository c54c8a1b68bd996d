/*
 * Method call expression exposing its argument expressions alongside the generic, source and
 * arguments contracts.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IMethodCallExpression : IExpression, IElement, IGenericExpression, IWithSource, IWithArguments {
        IExpressionCollection Arguments {
            get;
        }

    }
}
