/*
 * Reports, at Info severity, a protected or protected internal member of a sealed type that is not
 * an override, with the message that such a member will be private.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ProtectedMemberDeclaredInSealedClassSearcher : BaseMembersCodeIssueSearcher
    {
        protected override bool MemberIsAppropriate(DevExpress.SolriNex.StructuralParser.IMemberElement member)
        {
            // Family and FamilyOrAssembly cover protected and protected internal.
            return member.Visibility == MemberVisibility.Family || member.Visibility == MemberVisibility.FamilyOrAssembly;
        }

        protected override bool MemberHasIssue(DevExpress.SolriNex.StructuralParser.IMemberElement member)
        {
            DevExpress.SolriNex.StructuralParser.ITypeElement parentType = member.ParentType;
            // Overrides are excluded because C# requires an override to keep the access of the
            // member it overrides, so protected override is valid even in a sealed class.
            return parentType != null && parentType.IsSealed && !member.IsOverride;
        }

        protected override CodeIssueType IssueType
        {
            get
            {
                return CodeIssueType.Info;
            }
        }

        protected override string IssueMessage
        {
            get
            {
                return "Protected member in sealed type will be private";
            }
        }
    }
}
