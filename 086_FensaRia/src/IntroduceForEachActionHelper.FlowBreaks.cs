using System;
using DevExpress.SolriNex.StructuralParser;

namespace FensaRia
{
    partial class IntroduceForEachActionHelper
    {
        /// <summary>
        /// True when a statement of the loop's body leaves it in a way a per-item call could not:
        /// a return or a yield anywhere in it (outside anonymous methods, whose flow stays their
        /// own), or a break or continue of this loop (not of a loop or switch nested in it).
        /// </summary>
        private bool AreFlowBreakStatementsExist(IForEachStatement forEach)
        {
            return HasFlowBreak(forEach, false);
        }

        private bool HasFlowBreak(IElement parent, bool nestedInLoopOrSwitch)
        {
            foreach (IElement child in parent.Children)
            {
                if (child == null || child is IAnonymousMethodExpression)
                    continue;
                if (child is IBreakStatement || child is IContinueStatement)
                {
                    if (!nestedInLoopOrSwitch)
                        return true;
                }
                else if (child is IFlowBreakStatement && !(child is IThrowStatement))
                    return true;
                bool nested = nestedInLoopOrSwitch || child is IForStatement || child is IForEachStatement || child is IWhileStatement || child is IDoStatement || child is ISwitchStatement;
                if (HasFlowBreak(child, nested))
                    return true;
            }
            return false;
        }
    }
}
