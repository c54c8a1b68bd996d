using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.Refactor.Core {
	/// <summary>
	/// OnIfStatement is zero, so it is the mode an unset field holds.
	/// </summary>
	public enum RemoveElseAvailabilityMode {
		OnIfStatement,
		OnElseStatement,
		OnBothStatements,
		/// <summary>On the if statement, only when its body breaks the flow (Flatten Conditional).</summary>
		IfHasFlowBreak
	}
}
