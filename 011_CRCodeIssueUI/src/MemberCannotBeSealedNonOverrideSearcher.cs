/*
 * Reports sealed members that are not overrides: MemberIsAppropriate keeps sealed members and
 * MemberHasIssue flags those without override.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class MemberCannotBeSealedNonOverrideSearcher : BaseMembersCodeIssueSearcher {
    protected override bool MemberIsAppropriate(IMemberElement member) {
      return member.IsSealed;
    }

    protected override bool MemberHasIssue(IMemberElement member) {
      return !member.IsOverride;
    }

    protected override string IssueMessage { get { return "Member cannot be sealed because it is not an override"; } }
  }
}
