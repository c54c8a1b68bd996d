/*
 * Reports a protected or protected internal member declared in a struct, using the same visibility
 * filter as the sealed-type check.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ProtectedMemberDeclaredInStructSearcher : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(DevExpress.SolriNex.StructuralParser.IMemberElement member)
        {
            return member.Visibility == MemberVisibility.Family || member.Visibility == MemberVisibility.FamilyOrAssembly;
        }

        protected override bool MemberHasIssue(DevExpress.SolriNex.StructuralParser.IMemberElement member)
        {
            DevExpress.SolriNex.StructuralParser.ITypeElement parentType = member.ParentType;
            // A struct cannot be inherited, and C# rejects protected members there. A null parent
            // type gives no issue.
            return parentType != null && parentType is IStructElement;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Protected member cannot be declared in struct";
            }
        }
    }
}
