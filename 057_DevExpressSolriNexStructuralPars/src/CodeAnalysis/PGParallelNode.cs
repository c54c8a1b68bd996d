/*
 * Composite node whose children are alternative paths, such as the branches of an if or switch.
 * Each pairwise combination delegates to the Parallel rule of AssignmentAnalysisRules,
 * ReturnStateRules or FlowBreakAnalysisRules, and ToString joins children with "|".
 */
namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
    /// <summary>
    /// Type of acyclic graph node for parallel code analysis.
    /// </summary>
    public class PGParallelNode : PGCompositeNode
    {
        public PGParallelNode(PGNode parent)
            : base(parent)
        {
            _OperationLabel = "|";
        }

        #region Overrides
        /// <summary>
        /// The return state of earlier branches is not passed on, because a return in one
        /// alternative does not precede the next alternative.
        /// </summary>
        protected override AssignmentAnalysisResult ApplyDetectionRule(AssignmentAnalysisResult first, AssignmentAnalysisResult second, ReturnState returnAfterFirstMember)
        {
            return AssignmentAnalysisRules.Parallel(first, second);
        }

        protected override ReturnState ApplyReturnStateRule(ReturnState firstState, ReturnState secondState)
        {
            return ReturnStateRules.Parallel(firstState, secondState);
        }

        protected override FlowBreakAnalysisResult ApplyFlowBreakDetectionRule(FlowBreakAnalysisResult first, FlowBreakAnalysisResult second)
        {
            return FlowBreakAnalysisRules.Parallel(first, second);
        }

        protected override FlowBreakElementType GetCommonFlowBreakElement(FlowBreakElementType first, FlowBreakElementType second)
        {
            return FlowBreakAnalysisRules.GetParallelFlowBreakElement(first, second);
        }
        #endregion
    }
}
