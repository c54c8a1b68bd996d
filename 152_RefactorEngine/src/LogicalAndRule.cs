/*
 * Supplies the boolean AND that LogicalOperationRuleBase uses when it folds two literal operands.
 */
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Engine
{
    public class LogicalAndRule : LogicalOperationRuleBase
    {
        #region LogicalOperationRuleBase implementation
        protected override bool Evaluate(bool left, bool right)
        {
            // true AND right equals right; false AND anything is false.
            if (left == true)
                return right;

            return false;
        }
        #endregion
    }
}
