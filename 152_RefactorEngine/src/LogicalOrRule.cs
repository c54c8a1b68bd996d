/*
 * Supplies the boolean OR that LogicalOperationRuleBase uses when it folds two literal operands.
 */
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Engine
{
    public class LogicalOrRule : LogicalOperationRuleBase
    {
        #region LogicalOperationRuleBase implementation
        protected override bool Evaluate(bool left, bool right)
        {
            // false OR right equals right; true OR anything is true.
            if (left == false)
                return right;

            return true;
        }
        #endregion
    }
}
