/*
 * Unwraps a parenthesized expression when RedundantParensCheck reports its parentheses as
 * redundant.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace Refactor_Engine
{
    public class RemoveOuterParensRule : SimplificationRule
    {
        #region SimplificationRule overrides
        protected override Expression ApplyRule(Expression expression)
        {
            // The direct cast relies on IsAvailable having admitted a ParenthesizedExpression.
            ParenthesizedExpression parensExpression = (ParenthesizedExpression)expression;
            return parensExpression.Expression;
        }

        public override bool IsAvailable(Expression expression)
        {
            ParenthesizedExpression parensExpression = (expression as ParenthesizedExpression);
            // The type is tested before the check is built, so input without parentheses is
            // rejected without calling RedundantParensCheck.
            if (parensExpression == null)
                return false;

            // A new check object is created on every call; none is kept between calls.
            RedundantParensCheck parensCheck = new RedundantParensCheck();

            return parensCheck.IsAvailable(parensExpression);
        }
        #endregion
    }
}
