using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  /// <summary>
  /// Reports overrides whose resolved base member is sealed.
  /// </summary>
  public class OverrideMemberCannotInheritSealedMemberSearcher : BaseOverrideMembersCodeIssueSearcher {
    protected override bool MemberHasIssue(IMemberElement member) {
      var resolver = ParserServices.SourceTreeResolver;

      // When the base member cannot be resolved, nothing is reported, so unresolved references
      // never produce false errors.
      IMemberElement baseMember = resolver.GetBaseMember(member);

      if (baseMember == null)
        return false;

      return baseMember.IsSealed;
    }

    protected override string IssueMessage { get { return "Cannot override inherited sealed member"; } }
  }
}
