/*
 * Adds the hint "Redundant constructor" at the name of each method in the scope for which
 * ContentService reports content of that name as available. Unlike the predicate-based searchers,
 * it overrides CheckCodeIssues directly: GetIssueElements collects the matching methods, and
 * CheckCodeIssues turns each one into a hint.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;

using VS = EnvDTE;
using DevExpress.SolriNex.PlugInCore;

namespace CR_CodeIssueUI {
  public class RedundantConstructorSearcher : BaseCodeIssueSearcher {
    IElementCollection GetIssueElements(IElement scope) {
      IElementCollection result = new IElementCollection();
      // A null scope gives an empty collection, so no hints are added.
      if (scope == null)
        return result;
      var ListOfMethodElements = scope.GetElementEnumerator(new ElementTypeFilter(LanguageElementType.Method));
      IMethodElement currentMethod;
      foreach (IElement element in ListOfMethodElements) {
        // The filter yields method-type elements, and this as-cast drops any element that is not
        // an IMethodElement.
        currentMethod = element as IMethodElement;
          if (currentMethod != null &&
              DevExpress.SolriNex.StructuralParser.ParserServices.ContentService.IsAvailable("Redundant constructor", currentMethod, false)) {
				result.Add(currentMethod);
        }
      }
      return result;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
      IElementCollection elementCollection = GetIssueElements(ea.Scope);
      foreach (IElement element in elementCollection)
        ea.AddHint(element.FirstNameRange, "Redundant constructor");
    }
  }
}
