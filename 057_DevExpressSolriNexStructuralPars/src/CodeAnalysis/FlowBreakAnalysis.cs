/*
 * Decides whether control flow through a code element or a run of nodes is broken, and by which
 * kind of break element. It builds graph nodes with a PGConstructor, with loops in Parallel mode
 * in every entry point, and asks the top node. A node list is copied into an ArrayList, and a
 * collection of nodes is wrapped in a sequence node, so several nodes are judged as one run in
 * order.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis {
	public class FlowBreakAnalysis {
		private FlowBreakAnalysis() {
		}
		/// <summary>
		/// A null node counts as not broken, with no break element.
		/// </summary>
		private static FlowBreakAnalysisResult GetFlowBreakDetectionResult(PGNode node, out FlowBreakElementType flowBreak) {
			flowBreak = FlowBreakElementType.None;
			if (node == null)
				return FlowBreakAnalysisResult.NotBreaked;
			return node.GetFlowBreakDetectionResult(out flowBreak);
		}
		private static FlowBreakAnalysisResult GetFlowBreakDetectionResult(PGNodeCollection collection, out FlowBreakElementType flowBreak) {
			// The wrapper has no parent and exists so that the sequence node combines the
			// collection's results in order.
			PGSequenceNode sequenceNode = new PGSequenceNode(null);
			for (int i = 0; i < collection.Count; i++) {
				sequenceNode.AddNode(collection[i]);
			}
			return GetFlowBreakDetectionResult(sequenceNode, out flowBreak);
		}
		
		public static FlowBreakAnalysisResult Detect(LanguageElement element) {
			FlowBreakElementType flowBreak;
			return Detect(element, out flowBreak);
		}

		public static FlowBreakAnalysisResult Detect(LanguageElement element, out FlowBreakElementType flowBreak) {			
			PGConstructor constructor = new PGConstructor();
			constructor.LoopsMode = PGConstructorCalculationMode.Parallel;
			PGNode node = constructor.GetPGNodeFromElement(null, element);
			return GetFlowBreakDetectionResult(node, out flowBreak);
		}

		public static FlowBreakAnalysisResult Detect(ArrayList nodes) {
			FlowBreakElementType flowBreak;
			return Detect(nodes, out flowBreak);
		}

		public static FlowBreakAnalysisResult Detect(ArrayList nodes, out FlowBreakElementType flowBreak) {			
			PGConstructor constructor = new PGConstructor();
			constructor.LoopsMode = PGConstructorCalculationMode.Parallel;
			PGNodeCollection collection = constructor.GetPGNodeCollectionFromElementNodes(null, nodes);
			return GetFlowBreakDetectionResult(collection, out flowBreak);
		}

		public static FlowBreakAnalysisResult Detect(NodeList nodes) {
			FlowBreakElementType flowBreak;
			return Detect(nodes, out flowBreak);
		}

		/// <summary>
		/// A null or empty list is not broken.
		/// </summary>
		public static FlowBreakAnalysisResult Detect(NodeList nodes, out FlowBreakElementType flowBreak) {
			flowBreak = FlowBreakElementType.None;
			if (nodes == null || nodes.Count == 0)
				return FlowBreakAnalysisResult.NotBreaked;
			ArrayList array = new ArrayList();
			for (int i = 0; i < nodes.Count; i++) {
				array.Add(nodes[i]);
			}
			return Detect(array, out flowBreak);
		}
	}
}
