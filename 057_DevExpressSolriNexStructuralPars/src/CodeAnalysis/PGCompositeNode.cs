/*
 * Holds an ordered list of child nodes and reduces their analysis results pairwise, left to right,
 * using the four combining rules each subclass supplies. Assignment detection folds the children's
 * AssignmentAnalysisResult and ReturnState values and stops early once the result becomes
 * CanNotBeDetermined. Flow-break detection folds every child without stopping. ToString renders
 * the same tree as a compact expression whose operator text comes from _OperationLabel, which this
 * constructor sets to "?" and subclass constructors then overwrite.
 */
using DevExpress.Refactor;

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
    /// <summary>
    /// Base class for acyclic graph composite node.
    /// </summary>
    public abstract class PGCompositeNode : PGNode
    {
        /// <summary>
        /// Children in insertion order; this is the order in which the rules combine them.
        /// </summary>
        private PGNodeCollection _Nodes;
        protected string _OperationLabel;
        #region Protected Methods
        /// <summary>
        /// returnAfterFirstMember carries the return state accumulated from the children already
        /// combined, or ReturnState.None when flow breaks are ignored.
        /// </summary>
        protected abstract AssignmentAnalysisResult ApplyDetectionRule(AssignmentAnalysisResult first, AssignmentAnalysisResult second, ReturnState returnAfterFirstMember);
        protected abstract ReturnState ApplyReturnStateRule(ReturnState firstState, ReturnState secondState);
        protected abstract FlowBreakAnalysisResult ApplyFlowBreakDetectionRule(FlowBreakAnalysisResult first, FlowBreakAnalysisResult second);
        protected abstract FlowBreakElementType GetCommonFlowBreakElement(FlowBreakElementType first, FlowBreakElementType second);
        #endregion

        public PGCompositeNode(PGNode parent) : base(parent)
        {
            _Nodes = new PGNodeCollection();
            _OperationLabel = "?";
        }

        /// <summary>
        /// Adds node to composite;
        /// </summary>
        public void AddNode(PGNode node)
        {
            // Null is dropped silently, so builders can pass the result of a lookup that found
            // nothing.
            if (node == null)
                return;
            Nodes.Add(node);
        }

        #region Overrides
        public override string ToString()
        {
            string str = string.Empty;

            // Only nested nodes with two or more children get parentheses; for example, a child
            // sequence holding St1 and St2 prints as "(St1+St2)", while the root prints without
            // parentheses.
            if (Parent != null && Nodes.Count > 1) str += "(";

            for (int i = 0; i < Nodes.Count; i++)
            {
                // The label goes between children, not after the last one.
                string label = i == Nodes.Count - 1 ? string.Empty : _OperationLabel;
                str += Nodes[i].ToString() + label;
            }

            if (Parent != null && Nodes.Count > 1) str += ")";

            return str;
        }

        public override AssignmentAnalysisResult GetDetectionResult(string refName, bool considerFlowBreaks, out ReturnState returnState)
        {
            returnState = ReturnState.None;
            AssignmentAnalysisResult result = AssignmentAnalysisResult.NotReferencedAndNotAssigned;
            // The first child seeds both the result and the return state, so an empty composite
            // yields NotReferencedAndNotAssigned with ReturnState.None, and a single child's
            // values pass through unchanged.
            bool firstTurn = true;
            for (int i = 0; i < Nodes.Count; i++)
            {
                ReturnState childState;
                AssignmentAnalysisResult rule = Nodes[i].GetDetectionResult(refName, considerFlowBreaks, out childState);
                if (firstTurn)
                {
                    result = rule;
                    returnState = childState;
                    firstTurn = false;
                }
                else
                {
                    // When flow breaks count, the state accumulated from earlier children is
                    // passed, so the rule can account for a return that precedes this child.
                    if (considerFlowBreaks)
                        result = ApplyDetectionRule(result, rule, returnState);
                    else
                        result = ApplyDetectionRule(result, rule, ReturnState.None);

                    returnState = ApplyReturnStateRule(returnState, childState);
                }
                // Once the result is undetermined, later children are not visited.
                if (result == AssignmentAnalysisResult.CanNotBeDetermined)
                    break;
            }

            return result;
        }

        public override FlowBreakAnalysisResult GetFlowBreakDetectionResult()
        {
            FlowBreakElementType dummy;
            return GetFlowBreakDetectionResult(out dummy);
        }

        public override FlowBreakAnalysisResult GetFlowBreakDetectionResult(out FlowBreakElementType flowBreak)
        {
            // With no children, the defaults NotBreaked and None are returned.
            FlowBreakAnalysisResult result = FlowBreakAnalysisResult.NotBreaked;
            flowBreak = FlowBreakElementType.None;

            bool firstTurn = true;
            for (int i = 0; i < Nodes.Count; i++)
            {
                FlowBreakElementType childType;
                FlowBreakAnalysisResult rule = Nodes[i].GetFlowBreakDetectionResult(out childType);
                if (firstTurn)
                {
                    result = rule;
                    flowBreak = childType;
                    firstTurn = false;
                }
                else
                {
                    result = ApplyFlowBreakDetectionRule(result, rule);
                    flowBreak = GetCommonFlowBreakElement(flowBreak, childType);
                }
            }

            return result;
        }
        #endregion

        #region Public Properties
        public PGNodeCollection Nodes
        {
            get { return _Nodes; }
        }
        #endregion
    }
}
