/*
 * Flags members of a static type whose visibility is Protected or FamilyOrAssembly. A member with
 * no parent type is left out by MemberIsAppropriate and is never flagged.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class StaticClassMemberCannotBeProtectedSearcher : BaseMembersCodeIssueSearcher {
    protected override bool MemberIsAppropriate(IMemberElement member) {
    ITypeElement parentType = member.ParentType;
    return parentType != null && parentType.IsStatic;
    }

    protected override bool MemberHasIssue(IMemberElement member) {
    return member.Visibility == MemberVisibility.Protected || member.Visibility == MemberVisibility.FamilyOrAssembly;
    }

    protected override string IssueMessage { get { return "Static class cannot contain protected member"; } }
  }
}
