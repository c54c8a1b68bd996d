/*
 * Reduces an AND of two relations to the one that is an equality. CheckLogicalOperation limits the
 * rule to AND operators.
 */
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Engine
{
    // Represents X == true && X other -> X == true
    public class RemoveExtraComparisonInLogicalAndRule : LogicAndRelationsOperationRule
    {
        protected override Expression ApplyRule(Expression first, Expression second)
        {
            Expression result = null;
            RelationalOperation f = (RelationalOperation)first;
            RelationalOperation s = (RelationalOperation)second;

            // If the first relation is ==, it is kept even when the second is also ==. If neither
            // relation is an equality, null is returned.
            if (f.RelationalOperator == RelationalOperator.Equality)
            {
                result = f;
            }
            else if (s.RelationalOperator == RelationalOperator.Equality)
            {
                result = s;
            }

            return result;
        }

        protected override bool CheckLogicalOperation(LogicalOperation operation)
        {
            if (operation == null)
                return false;

            LogicalOperator op = operation.LogicalOperator;

            // Both the bitwise & and the short-circuit && qualify.
            if (op == LogicalOperator.ShortCircuitAnd || op == LogicalOperator.And)
                return true;

            return false;
        }
    }
}
