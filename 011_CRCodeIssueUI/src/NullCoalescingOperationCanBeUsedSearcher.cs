/*
 * Marks conditional expressions that the content service says could be a null-coalescing
 * operation, and adds a hint for each. Matching expressions in the scope are collected first. The
 * hint is then placed on the expression's condition rather than on the whole conditional.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
  public class NullCoalescingOperationCanBeUsedSearcher : BaseCodeIssueSearcher {
    private IElementCollection GetIssueElements(IElement scope) {
      IElementCollection result = new IElementCollection();
      if (scope == null)
        return result;
      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IConditionalExpression))))
      {
        if (element is IConditionalExpression && ParserServices.ContentService.IsAvailable("Null coalescing operation can be used", element as IConditionalExpression, false))
          result.Add(element as IConditionalExpression);
      }
      return result;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
      IElementCollection collection = this.GetIssueElements(ea.Scope);
      foreach (IElement element in (NodeList)collection) {
        IExpression condition = (element as IConditionalExpression).Condition;
        // Candidates without a condition are skipped, and the hint spans the condition's name
        // range.
        if (condition != null)
          ea.AddHint((SourceRange)condition.FirstNameRange, "Null coalescing operation can be used");
      }
    }
  }
}
