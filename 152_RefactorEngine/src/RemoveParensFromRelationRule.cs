/*
 * Strips parentheses around a comparison that is a direct operand of a logical AND or OR. In C#,
 * equality and relational operators bind tighter than &, |, && and ||, so the meaning is
 * unchanged.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace Refactor_Engine
{
    // Represents X || (Y == Z) -> X || Y == Z
    // Valid for 'or', 'and', and conditional 'and' and 'or'
    public class RemoveParensFromRelationRule : SimplificationRule
    {
        #region SimplificationRule overrides
        protected override Expression ApplyRule(Expression expression)
        {
            // The direct cast relies on IsAvailable having admitted a ParenthesizedExpression.
            ParenthesizedExpression parensExpression = (ParenthesizedExpression)expression;
            return parensExpression.Expression;
        }

        /// <summary>
        /// Only these four operators qualify; any other LogicalOperator value is rejected.
        /// </summary>
        private bool CheckLogicalOperator(LogicalOperator op)
        {
            if (op == LogicalOperator.Or ||
                op == LogicalOperator.ShortCircuitOr ||
                op == LogicalOperator.And ||
                op == LogicalOperator.ShortCircuitAnd)
                return true;

            return false;
        }

        public override bool IsAvailable(Expression expression)
        {
            ParenthesizedExpression parensExpression = (expression as ParenthesizedExpression);
            
            if (parensExpression == null)
                return false;

            // Only the immediate parent is checked. For example, (a == b) inside another pair of
            // parentheses has a ParenthesizedExpression as its parent and is left alone.
            LogicalOperation operation = (parensExpression.Parent as LogicalOperation);
            
            if (operation == null)
                return false;

            if (!(CheckLogicalOperator(operation.LogicalOperator)))
                return false;

            // For example, x || (y < z) qualifies, but x || (y + z) does not, because the inner
            // expression is not a RelationalOperation.
            return (parensExpression.Expression is RelationalOperation);
        }
        #endregion
    }
}
