/*
 * Reports switch statements that do not have a case for every element of their enum, using helpers
 * from BaseSwitchCodeIssueSearcher.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
	public class SwitchMissesEnumElementCaseSearcher : BaseSwitchCodeIssueSearcher {

		/// <summary>
		/// This uses the single-argument MissesEnumElementCase, so the base class finds the
		/// enumeration itself.
		/// </summary>
		protected override void CheckSwitchStatement(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt) {
			if (!MissesEnumElementCase(switchStmt))
				return;
			AddSwitchMessage(ea, switchStmt, "Case statements do not explicitly handle all enum values");
		}

	}
}
