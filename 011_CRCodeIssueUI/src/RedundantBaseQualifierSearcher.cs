/*
 * Collects the base reference expressions in the scope for which ContentService.IsAvailable
 * reports the "Redundant base qualifier" provider available. CheckCodeIssues marks each one as
 * dead code on its name range. This class only enumerates the candidates and reports them; the
 * availability call alone decides what counts as redundant.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
  public class RedundantBaseQualifierSearcher : BaseCodeIssueSearcher {

    IElementCollection GetIssueElements(IElement scope) {
      IElementCollection results = new IElementCollection();
      if (scope == null)
        return results;

      var basePointerExpressions = scope.GetElementEnumerator(new ElementTypeFilter(typeof(IBaseReferenceExpression)));
      foreach (IElement basePointerExpression in basePointerExpressions)
        if(ParserServices.ContentService.IsAvailable("Redundant base qualifier",  basePointerExpression, false))
          results.Add(basePointerExpression);
      return results;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {

      IElementCollection issueElements = GetIssueElements(ea.Scope);

      foreach (IElement issue in issueElements)
        ea.AddDeadCode(issue.FirstNameRange, "Redundant base qualifier");
    }
  }
}
