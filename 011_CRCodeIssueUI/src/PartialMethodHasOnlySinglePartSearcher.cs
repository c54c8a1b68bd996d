/*
 * Reports, at Notice severity, a partial method with at most one name range, under the message
 * that it has only a single part.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class PartialMethodHasOnlySinglePartSearcher : BasePartialMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            // Counts of 0 and 1 are both reported. Two or more name ranges give no issue.
            return method.NameRanges.Count <= 1;
        }

        protected override CodeIssueType IssueType
        {
            get
            {
                return CodeIssueType.Notice;
            }
        }

        protected override string IssueMessage
        {
            get
            {
                return "Partial method has only single part";
            }
        }
    }
}
