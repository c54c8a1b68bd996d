/*
 * Marks property setters as dead code when ContentService.IsAvailable reports the "Redundant
 * private setter" provider available for the setter. GetIssueElements checks only the setter of
 * each property in the scope. CheckCodeIssues marks the setter's first range rather than a name
 * range.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class RedundantPrivateSetterSearcher : BaseCodeIssueSearcher {

    IElementCollection GetIssueElements(IElement scope) {
      IElementCollection results = new IElementCollection();
      if (scope == null)
        return results;

      var properties = scope.GetElementEnumerator(new ElementTypeFilter(typeof(IPropertyElement)));

      IPropertyElement property;
      IMethodElement setMethod;
      foreach (IElement field in properties) {
        property = field as IPropertyElement;
        if (property != null) {
          setMethod = property.SetMethod;
          // A property without a setter, such as a get-only one, is skipped before the content
          // service is asked.
          if (setMethod != null)
            if(ParserServices.ContentService.IsAvailable("Redundant private setter",  setMethod, false)) {
              // The setter, not the property, is collected, so the dead-code mark falls on the
              // accessor's own range.
              results.Add(setMethod);
            }
        }
      }
      return results;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {

      IElementCollection issueElements = GetIssueElements(ea.Scope);

      foreach (IElement issue in issueElements)
        ea.AddDeadCode(issue.FirstRange, "Redundant private setter");
    }
  }
}
