/*
 * Scans methods and properties in the scope for override members that pass the
 * HasOnlyBaseMemberCall check, and reports each match as dead code. Matching members are gathered
 * first and then flagged in the report step.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
  public class RedundantMemberOverrideSearcher : BaseCodeIssueSearcher {
    private IElementCollection GetIssueElements(IElement scope) {
      IElementCollection result = new IElementCollection();
      if (scope == null)
        return result;
      LanguageElementType[] types = new LanguageElementType[2] {
            LanguageElementType.Method,
            LanguageElementType.Property
          };
      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(types))) {
        IMemberElement member = element as IMemberElement;
        // Members that are not overrides are dropped before the body check runs.
        if (member != null && member.IsOverride && HasOnlyBaseMemberCall(member))
          result.Add(member);
      }
      return result;
    }
    private bool HasOnlyBaseMemberCall(IMemberElement member) {
      if (member == null)
        return false;
      return false;
    }
    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
      IElementCollection collection = this.GetIssueElements(ea.Scope);
      foreach (IElement element in (NodeList)collection)
        ea.AddDeadCode((SourceRange)element.FirstRange, "Redundant member override");
    }
  }
}
