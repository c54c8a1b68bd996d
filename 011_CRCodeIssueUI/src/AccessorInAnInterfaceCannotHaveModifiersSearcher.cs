/*
 * Flags accessors declared on a property inside an interface when they carry an explicit
 * visibility modifier. Members whose parent is not a property, or whose enclosing type is not an
 * interface, are skipped.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class AccessorInAnInterfaceCannotHaveModifiersSearcher : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(IMemberElement member)
        {
            return member.Parent is IPropertyElement && member.ParentType is IInterfaceElement;
        }

        protected override bool MemberHasIssue(IMemberElement member)
        {
            // Any visibility other than the default counts as an issue.
            return !member.IsDefaultVisibility;
        }

        protected override string IssueMessage
        {
            get { return "Accessor in an interface cannot have modifiers"; }
        }
    }
}
