/*
 * Reports switch statements that have no default branch. Switches over an enumeration that cover
 * every element, and boolean switches that have both true and false cases, are not reported.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
	public class SwitchMissesElseClauseSearcher : BaseSwitchCodeIssueSearcher {

		protected override void CheckSwitchStatement(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt) {
			if (!HasDefaultCaseMissing(switchStmt))
				return;
			IEnumerationElement enumeration = GetEnumeration(switchStmt);
			if (enumeration == null) {
				// With no enumeration found, a boolean switch that already handles true and false
				// needs no default branch.
				if (IsBooleanSwitch(switchStmt) && HasTrueAndFalseCases(switchStmt))
					return;
				AddSwitchMessage(ea, switchStmt, "Default branch is missing");
			} else if (MissesEnumElementCase(switchStmt, enumeration))
				AddSwitchMessage(ea, switchStmt, "Default branch is missing");
		}

	}
}
