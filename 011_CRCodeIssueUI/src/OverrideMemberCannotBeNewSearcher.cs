/*
 * MemberHasIssue flags a member marked new, and IssueMessage gives the text reported for it.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class OverrideMemberCannotBeNewSearcher : BaseOverrideMembersCodeIssueSearcher {
    protected override bool MemberHasIssue(IMemberElement member) {
      return member.IsNew;
    }

    protected override string IssueMessage { get { return "Override member cannot be marked as new"; } }
  }
}
