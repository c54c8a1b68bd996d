/*
 * Reduces an OR of two relations by dropping the equality and keeping the other relation.
 * CheckLogicalOperation limits the rule to OR operators.
 */
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Engine
{
    public class RemoveExtraEqualityInOrOperationRule : LogicAndRelationsOperationRule
    {
        protected override Expression ApplyRule(Expression first, Expression second)
        {
            RelationalOperation f = (RelationalOperation)first;
            RelationalOperation s = (RelationalOperation)second;

            Expression result = null;

            // This is the reverse of the AND rule: the non-equality side is kept. If both
            // relations are ==, the second is returned; if neither is, the result is null.
            if (f.RelationalOperator == RelationalOperator.Equality)
                result = s;
            else if (s.RelationalOperator == RelationalOperator.Equality)
                result = f;

            return result;
        }

        protected override bool CheckLogicalOperation(LogicalOperation operation)
        {
            if (operation == null)
                return false;

            LogicalOperator op = operation.LogicalOperator;

            // Both the bitwise | and the short-circuit || qualify.
            if (op == LogicalOperator.ShortCircuitOr || op == LogicalOperator.Or)
                return true;

            return false;
        }
    }
}
