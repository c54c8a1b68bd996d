/*
 * Hints that the sealed modifier is redundant on a sealed member whose parent type is also sealed.
 * A member with no parent type is never flagged.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class SealedMemberInSealedClassSearcher : BaseMembersCodeIssueSearcher {
    protected override bool MemberIsAppropriate(IMemberElement member) {
      return member.IsSealed;
    }

    protected override bool MemberHasIssue(IMemberElement member) {
      ITypeElement parentType = member.ParentType;
      return parentType != null && parentType.IsSealed;
    }

    /// <summary>
    /// IssueType is overridden so that this finding is reported as a hint.
    /// </summary>
    protected override CodeIssueType IssueType { get { return CodeIssueType.Hint; } }
    protected override string IssueMessage { get { return "Redundant sealed modifier"; } }
  }
}
