/*
 * Marks a switch with no case statements as dead code, labelled "Empty case statement", at the
 * switch's first name range.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI
{
    public class RedundantEmptySwitchStatementSearcher : BaseSwitchCodeIssueSearcher
    {
        protected override void CheckSwitchStatement(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt)
        {
            if (switchStmt.CaseStatements.Count == 0)
                ea.AddDeadCode(switchStmt.FirstNameRange, "Empty case statement");
        }
    }
}
