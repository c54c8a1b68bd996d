/*
 * Reports an issue with the message below for each member the base searcher offers whose IsSealed
 * flag is set.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class AbstractMemberCannotBeSealedSearcher : BaseAbstractMembersCodeIssueSearcher
    {
        protected override bool MemberHasIssue(IMemberElement member)
        {
            return member.IsSealed;
        }

        protected override string IssueMessage
        {
            get { return "Abstract member cannot be marked as sealed"; }
        }
    }
}
