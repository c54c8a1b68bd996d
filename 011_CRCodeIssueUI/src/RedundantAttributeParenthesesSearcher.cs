/*
 * Hints that an attribute's parentheses are redundant when they are written but hold no arguments.
 * GetIssueElements walks each attribute in the scope and keeps the matches, and CheckCodeIssues
 * adds one hint per match on the attribute's name range.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class RedundantAttributeParenthesesSearcher : BaseCodeIssueSearcher {

    IElementCollection GetIssueElements(IElement scope) {
      IElementCollection results = new IElementCollection();

      if (scope == null)
        return results;

      var attributeElements = scope.GetElementEnumerator(new ElementTypeFilter(typeof(IAttributeElement)));

      IAttributeElement attr;
      // For [Obsolete()] there are no arguments, and the element's first range ends after the
      // parentheses rather than at the name, so it is collected. [Obsolete("x")] has one argument,
      // so it is not collected.
      foreach (IElement element in attributeElements) {
        attr = element as IAttributeElement;
        // An attribute written without parentheses ends at its name and is not flagged.
        if (attr != null)
          if (attr.Arguments.Count == 0 && attr.FirstRange.End != attr.FirstNameRange.End)
            results.Add(attr);
      }
      return results;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {

      IElementCollection issueElements = GetIssueElements(ea.Scope);

      foreach (IElement issue in issueElements)
        ea.AddHint(issue.FirstNameRange, "Redundant attribute parentheses");
    }
  }
}
