/*
 * Composite node whose children run one after another, such as statements in a block or a loop
 * header followed by its body. Each pairwise combination delegates to the Sequence rule of the
 * matching rules class, and ToString joins children with "+".
 */
namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
    /// <summary>
    /// Analysis node of sequence analysis.
    /// </summary>
    public class PGSequenceNode : PGCompositeNode
    {
        public PGSequenceNode(PGNode parent)
            : base(parent)
        {
            _OperationLabel = "+";
        }

        #region Overrides
        /// <summary>
        /// Unlike the parallel rule, this passes on the return state accumulated before the second
        /// member, letting the sequence rule weigh a return that comes earlier.
        /// </summary>
        protected override AssignmentAnalysisResult ApplyDetectionRule(AssignmentAnalysisResult first, 
            AssignmentAnalysisResult second, 
            ReturnState returnAfterFirstMember)
        {
            return AssignmentAnalysisRules.Sequence(first, second, returnAfterFirstMember);
        }

        protected override ReturnState ApplyReturnStateRule(ReturnState firstState, ReturnState secondState)
        {
            return ReturnStateRules.Sequence(firstState, secondState);
        }

        protected override FlowBreakAnalysisResult ApplyFlowBreakDetectionRule(FlowBreakAnalysisResult first, FlowBreakAnalysisResult second)
        {
            return FlowBreakAnalysisRules.Sequence(first, second);
        }

        protected override FlowBreakElementType GetCommonFlowBreakElement(FlowBreakElementType first, FlowBreakElementType second)
        {
            return FlowBreakAnalysisRules.GetSequenceFlowBreakElement(first, second);
        }
        #endregion
    }
}
