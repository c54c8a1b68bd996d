/*
 * Flags a member whose visibility differs from that of the base member the source tree resolver
 * finds. A member with no resolvable base is never flagged. An override of a virtual or abstract
 * base member with FamilyOrAssembly visibility skips the comparison and is not flagged.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class OverrideMemberCannotChangeAccessRightsSearcher : BaseOverrideMembersCodeIssueSearcher {
    protected override bool MemberHasIssue(IMemberElement member) {
      var resolver = ParserServices.SourceTreeResolver;

      IMemberElement baseMember = resolver.GetBaseMember(member);

      if (baseMember == null)
        return false;

      if (member.IsOverride) {
        if (baseMember.IsVirtual || baseMember.IsAbstract) {
          if (baseMember.Visibility == MemberVisibility.FamilyOrAssembly) {
            return false;
          }
        }
      }

      return member.Visibility != baseMember.Visibility;
    }

    protected override string IssueMessage { get { return "Override member cannot change access rights"; } }
  }
}
