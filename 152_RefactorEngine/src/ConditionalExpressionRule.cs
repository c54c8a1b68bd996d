/*
 * Collapses a conditional expression when its condition is a bool literal, its branches match, or
 * its branches are the literals true and false in either order. ApplyRule tests the cases in the
 * same order as IsAvailable. It relies on IsAvailable having passed, so the last case it reaches
 * is always c ? false : true.
 */
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Engine
{
    // Represents c ? true : false -> c, c ? false : true -> !c, true ? a : b -> a,
    // false ? a : b -> b and c ? a : a -> a
    public class ConditionalExpressionRule : SimplificationRule
    {
        /// <summary>
        /// Uses the inherited IsBoolPrimitive and GetPrimitiveValue. The cast only runs after the
        /// primitive check succeeds.
        /// </summary>
        private bool IsBoolLiteral(Expression expression, bool value)
        {
            return IsBoolPrimitive(expression) && (bool)GetPrimitiveValue(expression) == value;
        }

        #region SimplificationRule overrides
        /// <summary>
        /// For example, flag ? false : true passes none of the first three tests and returns the
        /// inversion of a clone of flag.
        /// </summary>
        protected override Expression ApplyRule(Expression expression)
        {
            ConditionalExpression conditional = (ConditionalExpression)expression;
            Expression condition = conditional.Condition;
            if (IsBoolPrimitive(condition))
                return (bool)GetPrimitiveValue(condition) ? conditional.TrueExpression : conditional.FalseExpression;
            if (ExpressionUtils.AreSameExpressions(conditional.TrueExpression, conditional.FalseExpression))
                return conditional.TrueExpression;
            if (IsBoolLiteral(conditional.TrueExpression, true))
                return condition;
            // Only c ? false : true reaches here, since c ? true : false returned the condition
            // one step earlier.
            return ExpressionUtils.LogicalInversion(condition.Clone() as Expression);
        }

        public override bool IsAvailable(Expression expression)
        {
            ConditionalExpression conditional = expression as ConditionalExpression;
            if (conditional == null || conditional.Condition == null)
                return false;
            if (IsBoolPrimitive(conditional.Condition))
                return true;
            if (ExpressionUtils.AreSameExpressions(conditional.TrueExpression, conditional.FalseExpression))
                return true;
            return (IsBoolLiteral(conditional.TrueExpression, true) && IsBoolLiteral(conditional.FalseExpression, false))
                || (IsBoolLiteral(conditional.TrueExpression, false) && IsBoolLiteral(conditional.FalseExpression, true));
        }
        #endregion
    }
}
