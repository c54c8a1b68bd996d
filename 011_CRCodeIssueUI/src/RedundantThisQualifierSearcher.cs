/*
 * Marks this-qualifiers as dead code when ContentService.IsAvailable reports "Redundant this
 * qualifier" for them. Unlike the other availability checks, this one also passes the resolved
 * scope, so CheckCodeIssues must resolve it before GetIssueElements runs.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
  public class RedundantThisQualifierSearcher : BaseCodeIssueSearcher {

    IElementCollection GetIssueElements(ScopeResolveResult resolveResult, IElement scope) {
      IElementCollection results = new IElementCollection();
      if (scope == null)
        return results;

      var thisExpressions = scope.GetElementEnumerator(new ElementTypeFilter(typeof(IThisReferenceExpression)));
      foreach (IElement thisExpression in thisExpressions)
        if(ParserServices.ContentService.IsAvailable("Redundant this qualifier",  resolveResult,  thisExpression, false))
          results.Add(thisExpression);
      return results;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {

      // The scope is resolved once here, and that result is shared by the availability test for
      // every this-expression below.
      ScopeResolveResult resolveResult = ea.ResolveScope();

      IElementCollection issueElements = GetIssueElements(resolveResult, ea.Scope);

      foreach (IElement issue in issueElements)
        ea.AddDeadCode(issue.FirstNameRange, "Redundant this qualifier");

    }

  }
}
