/*
 * Base for rules that merge two comparisons joined by a logical operator. IsAvailable lets the
 * subclass check the operator, strips outer parentheses from both sides and requires both to be
 * comparisons. At least one must be an equality, both must hold when the operands are equal, and
 * both must use the same operands in the same order. ApplyRule passes the unwrapped sides on to
 * the subclass's two-argument ApplyRule.
 */
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Engine
{
    /// <summary>
    /// A logical operation of two relations between the same operands, one of them an equality
    /// and the other one true when they are equal (==, &lt;=, &gt;=); a subclass picks the
    /// logical operators and the relation that stays.
    /// </summary>
    public abstract class LogicAndRelationsOperationRule : SimplificationRule
    {
        /// <summary>
        /// Receives the two sides already stripped of outer parentheses. It is called only after
        /// IsAvailable has confirmed both are matching comparisons.
        /// </summary>
        protected abstract Expression ApplyRule(Expression first, Expression second);
        protected abstract bool CheckLogicalOperation(LogicalOperation operation);

        private static bool HoldsOnEquality(RelationalOperator op)
        {
            return op == RelationalOperator.Equality || op == RelationalOperator.LessOrEqual || op == RelationalOperator.GreaterOrEqual;
        }

        #region SimplificationRule overrides
        protected override Expression ApplyRule(Expression expression)
        {
            LogicalOperation operation = (LogicalOperation)expression;
            return ApplyRule(ExpressionUtils.RemoveOutermostParens(operation.LeftSide), ExpressionUtils.RemoveOutermostParens(operation.RightSide));
        }

        public override bool IsAvailable(Expression expression)
        {
            LogicalOperation operation = expression as LogicalOperation;
            // The operation may be null when the expression is not a logical operation, so
            // subclasses must return false for null.
            if (!CheckLogicalOperation(operation))
                return false;
            RelationalOperation first = ExpressionUtils.RemoveOutermostParens(operation.LeftSide) as RelationalOperation;
            RelationalOperation second = ExpressionUtils.RemoveOutermostParens(operation.RightSide) as RelationalOperation;
            if (first == null || second == null)
                return false;
            // At least one side must be ==. For example, a <= b && a >= b is rejected here, while
            // a == b || a <= b goes on.
            if (first.RelationalOperator != RelationalOperator.Equality && second.RelationalOperator != RelationalOperator.Equality)
                return false;
            if (!HoldsOnEquality(first.RelationalOperator) || !HoldsOnEquality(second.RelationalOperator))
                return false;
            return ExpressionUtils.AreSameExpressions(first.LeftSide, second.LeftSide)
                && ExpressionUtils.AreSameExpressions(first.RightSide, second.RightSide);
        }
        #endregion
    }
}
