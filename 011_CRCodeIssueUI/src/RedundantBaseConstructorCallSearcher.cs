/*
 * Collects constructor initializers in the scope that the content service marks as redundant base
 * constructor calls. It reports each one as dead code, with the range set to the initializer's
 * name range.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
  public class RedundantBaseConstructorCallSearcher : BaseCodeIssueSearcher {
    private IElementCollection GetIssueElements(IElement scope) {
      IElementCollection result = new IElementCollection();
      if (scope == null)
        return result;
      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IConstructorInitializerElement))))
      {
        // The element is passed to the service without a type check, because the filter has
        // already limited the enumeration to constructor initializers.
        if (ParserServices.ContentService.IsAvailable("Redundant base constructor call", element, false))
          result.Add(element);
      }
      return result;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
      IElementCollection collection = this.GetIssueElements(ea.Scope);
      foreach (IElement element in (NodeList)collection)
        ea.AddDeadCode((SourceRange)element.FirstNameRange, "Redundant base constructor call");
    }
  }
}
