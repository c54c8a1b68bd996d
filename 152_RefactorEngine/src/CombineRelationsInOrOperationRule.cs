/*
 * Simplifies an or of two comparisons into one comparison. IsAvailable accepts either or operator,
 * strips outer parentheses from each side, and requires both sides to be comparisons of the same
 * operands in the same order. It also requires Combine to yield an operator. ApplyRule assumes
 * IsAvailable passed and builds a new relation from clones of the first side's operands.
 */
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Engine
{
    // Represents X < Y || X == Y -> X <= Y, X > Y || X == Y -> X >= Y, X < Y || X > Y -> X != Y
    public class CombineRelationsInOrOperationRule : SimplificationRule
    {
        private static bool IsOr(LogicalOperation operation)
        {
            return operation != null && (operation.LogicalOperator == LogicalOperator.ShortCircuitOr || operation.LogicalOperator == LogicalOperator.Or);
        }

        /// <summary>
        /// Order-insensitive: an equality given first is swapped to second. For example, (==, &lt;)
        /// becomes (&lt;, ==) and gives &lt;=.
        /// </summary>
        private static RelationalOperator Combine(RelationalOperator first, RelationalOperator second)
        {
            // Two equalities are not swapped, since second is also Equality. They fall through to
            // None.
            if (first == RelationalOperator.Equality && second != RelationalOperator.Equality)
                return Combine(second, first);
            if (first == RelationalOperator.LessThan && second == RelationalOperator.Equality)
                return RelationalOperator.LessOrEqual;
            if (first == RelationalOperator.GreaterThan && second == RelationalOperator.Equality)
                return RelationalOperator.GreaterOrEqual;
            if ((first == RelationalOperator.LessThan && second == RelationalOperator.GreaterThan) || (first == RelationalOperator.GreaterThan && second == RelationalOperator.LessThan))
                return RelationalOperator.Inequality;
            // None marks pairs that no single relation expresses, such as < with <= or > with >=.
            // IsAvailable rejects them.
            return RelationalOperator.None;
        }

        private static RelationalOperation GetSide(Expression side)
        {
            return ExpressionUtils.RemoveOutermostParens(side) as RelationalOperation;
        }

        #region SimplificationRule overrides
        protected override Expression ApplyRule(Expression expression)
        {
            LogicalOperation operation = (LogicalOperation)expression;
            RelationalOperation first = GetSide(operation.LeftSide);
            RelationalOperation second = GetSide(operation.RightSide);
            // The casts and dereferences rely on IsAvailable having returned true for this
            // expression.
            RelationalOperator op = Combine(first.RelationalOperator, second.RelationalOperator);
            // The first side's operands can stand for both, because IsAvailable required them to
            // match the second side's. For example, a < b || a == b becomes a <= b.
            return new RelationalOperation(first.LeftSide.Clone() as Expression, op, first.RightSide.Clone() as Expression);
        }

        /// <summary>
        /// Available for an 'or' of two relations between the same operands, in the same order,
        /// that one relation can say.
        /// </summary>
        public override bool IsAvailable(Expression expression)
        {
            LogicalOperation operation = expression as LogicalOperation;
            if (!IsOr(operation))
                return false;
            RelationalOperation first = GetSide(operation.LeftSide);
            RelationalOperation second = GetSide(operation.RightSide);
            if (first == null || second == null)
                return false;
            if (Combine(first.RelationalOperator, second.RelationalOperator) == RelationalOperator.None)
                return false;
            // The same order is required, so a < b || b == a is not matched even though it means
            // the same.
            return ExpressionUtils.AreSameExpressions(first.LeftSide, second.LeftSide)
                && ExpressionUtils.AreSameExpressions(first.RightSide, second.RightSide);
        }
        #endregion
    }
}
