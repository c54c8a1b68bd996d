/*
 * Reports an issue with the message below for each member the base searcher offers whose IsVirtual
 * flag is set.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class AbstractMemberCannotBeVirtualSearcher : BaseAbstractMembersCodeIssueSearcher
    {
        protected override bool MemberHasIssue(IMemberElement member)
        {
            return member.IsVirtual;
        }

        protected override string IssueMessage
        {
            get { return "Abstract member cannot be marked as virtual"; }
        }
    }
}
