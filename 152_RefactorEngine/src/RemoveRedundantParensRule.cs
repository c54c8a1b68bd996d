/*
 * Unwraps parentheses that RedundantParensCheck reports as redundant, and passes any expression to
 * that check without first testing its type.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace Refactor_Engine
{
    public class RemoveRedundantParensRule : SimplificationRule
    {
        #region SimplificationRule overrides
        protected override Expression ApplyRule(Expression expression)
        {
            // The cast relies on the check having approved a ParenthesizedExpression.
            ParenthesizedExpression parensExpression = (ParenthesizedExpression)expression;
            return parensExpression.Expression;
        }

        public override bool IsAvailable(Expression expression)
        {
            RedundantParensCheck parensCheck = new RedundantParensCheck();

            return parensCheck.IsAvailable(expression);
        }
        #endregion
    }
}
