/*
 * Collects the relational expressions in the scope for which ContentService.IsAvailable reports
 * the "String.Compare can be used" provider available. CheckCodeIssues adds one hint per match on
 * its name range. The availability call alone decides whether a comparison qualifies.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
  public class StringCompareCanBeUsedSearcher : BaseCodeIssueSearcher {

    IElementCollection GetIssueElements(IElement scope) {
      IElementCollection results = new IElementCollection();
      if (scope == null)
        return results;

      var relationalOperations = scope.GetElementEnumerator(new ElementTypeFilter(typeof(IRelationalOperationExpression)));

      IRelationalOperationExpression relational;
      foreach (IElement element in relationalOperations) {
        relational = element as IRelationalOperationExpression;
        if (relational != null)
          if(ParserServices.ContentService.IsAvailable("String.Compare can be used",  relational, false))
            results.Add(relational);
      }
      return results;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {

      IElementCollection issueElements = GetIssueElements(ea.Scope);

      foreach (IElement issue in issueElements)
        ea.AddHint(issue.FirstNameRange, "String.Compare can be used");
    }
  }
}
