/*
 * Restricts the base member searcher to members whose IsVirtual flag is set, leaving the issue
 * test to subclasses.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseVirtualMembersCodeIssueSearcher : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(IMemberElement member)
        {
            return member.IsVirtual;
        }
    }
}
