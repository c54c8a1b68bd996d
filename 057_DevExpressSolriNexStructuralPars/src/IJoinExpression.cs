/*
 * Query join clause exposing an in expression, its join expressions and its equals expressions.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IJoinExpression : IQueryExpressionBase, IExpression, IElement {
        IInExpression InExpression {
            get;
        }
        IExpressionCollection JoinExpressions {
            get;
        }
        IExpressionCollection EqualsExpressions {
            get;
        }

    }
}
