/*
 * Supplies the finally-block check, the dead-code issue type and the message "Empty finally block"
 * to the shared finally-statement searcher base.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
  public class RedundantFinallyBlockSearcher : BaseFinallyStatementCodeIssueSearcher {
    /// <summary>
    /// Reports a finally block exactly when HasCode finds no code in it.
    /// </summary>
    protected override bool FinallyHasIssue(IFinallyStatement finallyStatement) {
      return !this.HasCode(finallyStatement, false);
    }

    protected override CodeIssueType IssueType {
      get {
        return CodeIssueType.DeadCode;
      }
    }

    protected override string IssueMessage {
      get {
        return "Empty finally block";
      }
    }
  }
}
