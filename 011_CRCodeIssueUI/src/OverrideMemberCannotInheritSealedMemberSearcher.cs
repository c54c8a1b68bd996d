using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  /// <summary>
  /// Reports overrides whose resolved base member is sealed.
  /// </summary>
  public class OverrideMemberCannotInheritSealedMemberSearcher : BaseOverrideMembersCodeIssueSearcher {
    protected override bool MemberHasIssue(IMemberElement member) {
      var resolver = ParserServices.SourceTreeResolver;

      // GetBaseMember gives the member the chain of overrides starts from, which is never a sealed override: the
      // sealed member looked for is any base type's member that the override overrides as well.
      foreach (ITypeElement baseType in resolver.ResolveAllBaseTypes(member.ParentType))
        foreach (IMemberElement baseMember in baseType.Members)
          if (baseMember.IsSealed && resolver.IsDeclarationOverriden(baseMember, member))
            return true;
      return false;
    }

    protected override string IssueMessage { get { return "Cannot override inherited sealed member"; } }
  }
}
