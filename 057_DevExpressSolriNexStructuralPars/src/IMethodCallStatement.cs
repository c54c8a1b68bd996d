/*
 * Method call used as a statement, with the same argument, generic and source contracts as the
 * call expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IMethodCallStatement : IStatement, IElement, IGenericExpression, IWithSource, IWithArguments {
        IExpressionCollection Arguments {
            get;
        }
    }
}
