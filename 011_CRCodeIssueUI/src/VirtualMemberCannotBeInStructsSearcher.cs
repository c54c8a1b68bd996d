/*
 * Flags a member whose parent type is a struct, with the virtual-member message. A member without
 * a parent type is never flagged.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class VirtualMemberCannotBeInStructsSearcher : BaseVirtualMembersCodeIssueSearcher {
    protected override bool MemberHasIssue(IMemberElement member) {
      ITypeElement parentType = member.ParentType;
      if (parentType == null)
        return false;

      return parentType is IStructElement;
    }

    protected override string IssueMessage { get { return "Virtual member cannot be declared in structures"; } }
  }
}
