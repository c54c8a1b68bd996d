/*
 * Restricts the base member searcher to members whose IsOverride flag is set, leaving the issue
 * test to subclasses.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseOverrideMembersCodeIssueSearcher : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(IMemberElement member)
        {
            return member.IsOverride;
        }
    }
}
