/*
 * Hints at partial types with a single part. TypeIsAppropriate keeps partial types, and
 * TypeHasIssue treats each name range as one part, so a count of zero or one is flagged.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class RedundantPartialModifierSearcher : BaseTypesCodeIssueSearcher {
    protected override bool TypeIsAppropriate(ITypeElement type) {
    return type.IsPartial;
    }

    protected override bool TypeHasIssue(ITypeElement type) {
    return type.NameRanges.Count <= 1;
    }

    protected override DevExpress.SolriNex.Core.CodeIssueType IssueType { get { return DevExpress.SolriNex.Core.CodeIssueType.Hint; } }
    protected override string IssueMessage { get { return "Partial class has only a single part"; } }
  }
}
