/*
 * Reports else clauses with no code as dead code. Every else in the scope is gathered, the ones
 * whose body HasCode reports as empty are kept, and each is flagged at its name range.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
  public class RedundantElseStatementSearcher : BaseCodeIssueSearcher {
    private IElementCollection GetIssueElements(IElement scope) {
      IElementCollection result = new IElementCollection();
      if (scope == null)
        return result;
      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IElseStatement))))
      {
        // An else such as else { } is collected. Whether comments alone count as code depends on
        // the second HasCode argument, which is passed as false.
        if (element is IElseStatement && !this.HasCode(element as IElseStatement, false))
          result.Add(element as IElseStatement);
      }
      return result;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
      IElementCollection collection = this.GetIssueElements(ea.Scope);
      foreach (IElement element in (NodeList)collection)
        ea.AddDeadCode((SourceRange)element.FirstNameRange, "Redundant else statement");
    }
  }
}
