/*
 * MemberHasIssue flags a member marked virtual, and IssueMessage gives the text reported for it.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class OverrideMemberCannotBeVirtualSearcher : BaseOverrideMembersCodeIssueSearcher {
    protected override bool MemberHasIssue(IMemberElement member) {
    return member.IsVirtual;
    }

    protected override string IssueMessage { get { return "Override member cannot be marked as virtual"; } }
  }
}
