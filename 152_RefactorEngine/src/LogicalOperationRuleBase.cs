/*
 * Base rule that folds a logical operation whose two operands are identical or are both boolean
 * literals. IsAvailable admits only those two cases. ApplyRule then either returns the left
 * operand or combines the two literal values through the subclass's Evaluate and returns a new
 * boolean literal.
 */
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Engine
{
    public abstract class LogicalOperationRuleBase : SimplificationRule
    {
        protected abstract bool Evaluate(bool left, bool right);
        
        #region SimplificationRule overrides
        protected override Expression ApplyRule(Expression expression)
        {
            // The direct cast relies on the expression being a LogicalOperation, as IsAvailable
            // requires.
            LogicalOperation operation = (LogicalOperation)expression;

            // X op X reduces to X for both AND and OR, so this case is handled before any literal
            // values are read.
            if (ExpressionUtils.LeftSideIsIdenticalToRightSide(operation))
                return operation.LeftSide;

            bool leftValue = ExpressionUtils.GetLeftBooleanValue(operation);
            bool rightValue = ExpressionUtils.GetRightBooleanValue(operation);
            bool rightOperand = Evaluate(leftValue, rightValue);

            return ExpressionUtils.PrimitiveExpression(rightOperand);
        }

        public override bool IsAvailable(Expression expression)
        {
            LogicalOperation operation = (expression as LogicalOperation);
            
            if(operation == null)
                return false;

            // Tested before the literal checks, so identical operands that are not literals still
            // qualify.
            if (ExpressionUtils.LeftSideIsIdenticalToRightSide(operation))
                return true;

            if (!(ExpressionUtils.HasBooleanLiteralAtLeftSide(operation)))
                return false;

            if (!(ExpressionUtils.HasBooleanLiteralAtRightSide(operation)))
                return false;

            return true;
        }

        #endregion
    }
}
