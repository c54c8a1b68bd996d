/*
 * Flags a static type that is also marked abstract, with the message from IssueMessage.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class StaticClassCannotBeAbstractSearcher : BaseStaticTypesCodeIssueSearcher {
    protected override bool TypeHasIssue(ITypeElement type) {
      return type.IsAbstract;
    }

    protected override string IssueMessage { get { return "Static class cannot be abstract"; } }
  }
}
