/*
 * Hints that String.Format can replace a chain of binary operations. Only the outermost expression
 * of each chain is passed to ContentService.IsAvailable, and CheckCodeIssues reports each accepted
 * chain once, on its name range.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
  public class StringFormatCanBeUsedSearcher : BaseCodeIssueSearcher {

    IElementCollection GetIssueElements(IElement scope) {
      IElementCollection results = new IElementCollection();
      if (scope == null)
        return results;

      var binaryOps = scope.GetElementEnumerator(new ElementTypeFilter(typeof(IBinaryOperatorExpression)));

      IBinaryOperatorExpression binaryOp;
      foreach (IElement element in binaryOps) {
        binaryOp = element as IBinaryOperatorExpression;
        if (binaryOp != null) {
          // a + b + c parses as (a + b) + c. The inner a + b has a binary parent and is skipped,
          // so only the whole chain is tested, and a match gives one hint instead of two.
          if (binaryOp.Parent is IBinaryOperatorExpression)
            continue;

          if(ParserServices.ContentService.IsAvailable("String.Format can be used",  binaryOp, false))
            results.Add(binaryOp);
        }
      }
      return results;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {

      IElementCollection issueElements = GetIssueElements(ea.Scope);

      foreach (IElement issue in issueElements)
        ea.AddHint(issue.FirstNameRange, "String.Format can be used");
    }
  }
}
