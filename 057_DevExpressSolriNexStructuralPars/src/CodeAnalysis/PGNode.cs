/*
 * Abstract base for graph nodes that keep a parent link and answer assignment and flow-break
 * queries; the shorter GetDetectionResult overload forwards with considerFlowBreaks set to true.
 */
namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis {
	public abstract class PGNode {
		private PGNode	_Parent;
		public PGNode(PGNode parent) {
			_Parent = parent;
		}
		public AssignmentAnalysisResult GetDetectionResult(string refName, out ReturnState returnState) {
			return GetDetectionResult(refName, true, out returnState);
		}
		public abstract AssignmentAnalysisResult GetDetectionResult(string refName, bool considerFlowBreaks, out ReturnState returnState);
		public abstract FlowBreakAnalysisResult GetFlowBreakDetectionResult();
		public abstract FlowBreakAnalysisResult GetFlowBreakDetectionResult(out FlowBreakElementType flowBreak);
		public PGNode Parent {
			get { return _Parent; }
		}
	}
}
