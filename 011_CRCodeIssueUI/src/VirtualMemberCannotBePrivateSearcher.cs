/*
 * Supplies the base searcher with a test that reports a member whenever its visibility is private,
 * together with the message text attached to each member it reports.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class VirtualMemberCannotBePrivateSearcher : BaseVirtualMembersCodeIssueSearcher
    {
        protected override bool MemberHasIssue(IMemberElement member)
        {
            return member.Visibility == MemberVisibility.Private;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Virtual member cannot be private";
            }
        }
    }
}
