/*
 * Flags a static type that is also marked sealed, with the message from IssueMessage.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class StaticClassCannotBeSealedSearcher : BaseStaticTypesCodeIssueSearcher {
    protected override bool TypeHasIssue(ITypeElement type) {
      return type.IsSealed;
    }

    protected override string IssueMessage { get { return "Static class cannot be sealed"; } }
  }
}
