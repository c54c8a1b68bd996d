/*
 * Combines the flow-break results of two parts of code joined either in sequence or in parallel,
 * and likewise combines which break element each part reports.
 */
namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis {
	public class FlowBreakAnalysisRules {
		private FlowBreakAnalysisRules() {
		}
		/// <summary>
		/// After an undetermined first part, only a definite break in the second part makes the
		/// whole run broken; anything else stays undetermined.
		/// </summary>
		private static FlowBreakAnalysisResult SequenceCanNotBeDetermined(FlowBreakAnalysisResult second) {
			if (second == FlowBreakAnalysisResult.CanNotBeDetermined)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			else if (second == FlowBreakAnalysisResult.Breaked)
				return FlowBreakAnalysisResult.Breaked;
			else if (second == FlowBreakAnalysisResult.NotBreaked)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			else
				return FlowBreakAnalysisResult.CanNotBeDetermined;
		}
		private static FlowBreakAnalysisResult SequenceNotBreaked(FlowBreakAnalysisResult second) {
			if (second == FlowBreakAnalysisResult.CanNotBeDetermined)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			else if (second == FlowBreakAnalysisResult.Breaked)
				return FlowBreakAnalysisResult.Breaked;
			else if (second == FlowBreakAnalysisResult.NotBreaked)
				return FlowBreakAnalysisResult.NotBreaked;
			else
				return FlowBreakAnalysisResult.CanNotBeDetermined;
		}
		/// <summary>
		/// Parallel results are definite only when both sides agree: Breaked with Breaked stays
		/// Breaked, and any mismatch or unknown becomes CanNotBeDetermined.
		/// </summary>
		private static FlowBreakAnalysisResult ParallelBreaked(FlowBreakAnalysisResult second) {
			if (second == FlowBreakAnalysisResult.CanNotBeDetermined)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			else if (second == FlowBreakAnalysisResult.Breaked)
				return FlowBreakAnalysisResult.Breaked;
			else if (second == FlowBreakAnalysisResult.NotBreaked)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			else
				return FlowBreakAnalysisResult.CanNotBeDetermined;
		}
		private static FlowBreakAnalysisResult ParallelNotBreaked(FlowBreakAnalysisResult second) {
			if (second == FlowBreakAnalysisResult.CanNotBeDetermined)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			else if (second == FlowBreakAnalysisResult.Breaked)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			else if (second == FlowBreakAnalysisResult.NotBreaked)
				return FlowBreakAnalysisResult.NotBreaked;
			else
				return FlowBreakAnalysisResult.CanNotBeDetermined;
		}
		/// <summary>
		/// A break in the first part ends the sequence whatever the second part does, and a
		/// non-breaking first part passes the second part's result through. E.g.
		/// Sequence(NotBreaked, Breaked) is Breaked, and Sequence(CanNotBeDetermined, NotBreaked)
		/// is CanNotBeDetermined.
		/// </summary>
		public static FlowBreakAnalysisResult Sequence(FlowBreakAnalysisResult first, FlowBreakAnalysisResult second) {
			if (first == FlowBreakAnalysisResult.CanNotBeDetermined)
				return SequenceCanNotBeDetermined(second);
			else if (first == FlowBreakAnalysisResult.Breaked)
				return FlowBreakAnalysisResult.Breaked;
			else if (first == FlowBreakAnalysisResult.NotBreaked)
				return SequenceNotBreaked(second);
			else
				return FlowBreakAnalysisResult.CanNotBeDetermined;
		}

		/// <summary>
		/// Parallel(Breaked, NotBreaked) is CanNotBeDetermined; only matching definite results
		/// survive.
		/// </summary>
		public static FlowBreakAnalysisResult Parallel(FlowBreakAnalysisResult first, FlowBreakAnalysisResult second) {
			if (first == FlowBreakAnalysisResult.CanNotBeDetermined)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			else if (first == FlowBreakAnalysisResult.Breaked)
				return ParallelBreaked(second);
			else if (first == FlowBreakAnalysisResult.NotBreaked)
				return ParallelNotBreaked(second);
			else
				return FlowBreakAnalysisResult.CanNotBeDetermined;
		}

		/// <summary>
		/// A Break, Continue or Return in the first part wins, and None defers to the second part.
		/// Any other first value is replaced by the second unless the second is None.
		/// </summary>
		public static FlowBreakElementType GetSequenceFlowBreakElement(FlowBreakElementType first, FlowBreakElementType second) {
			if (first == FlowBreakElementType.Break || first == FlowBreakElementType.Continue || first == FlowBreakElementType.Return)
				return first;
			else if (first == FlowBreakElementType.None)
				return second;
			else if (second == FlowBreakElementType.CanNotBeDetermined)
				return second;
			else if (second == FlowBreakElementType.None)
				return first;
			else
				return second;
		}

		/// <summary>
		/// Both sides must report the same element; e.g. Return with Break gives
		/// CanNotBeDetermined.
		/// </summary>
		public static FlowBreakElementType GetParallelFlowBreakElement(FlowBreakElementType first, FlowBreakElementType second) {
			if (first != second)
				return FlowBreakElementType.CanNotBeDetermined;
			else
				return first;
		}

	}
}
