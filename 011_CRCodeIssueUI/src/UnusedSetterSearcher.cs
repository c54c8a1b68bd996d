/*
 * Marks the setters of properties as dead code when ContentService.IsAvailable reports the "Unused
 * setter" provider available for the property. CanCheckPropertySetter first limits the check to
 * setters that can be reached from outside the type. GetIssueElements collects the properties, and
 * CheckCodeIssues reads each property's SetMethod again to mark that setter's range.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class UnusedSetterSearcher : BaseCodeIssueSearcher {

    /// <summary>
    /// Returns false for a null property or a missing setter. A public setter always qualifies.
    /// Otherwise the property itself must be public or assembly-visible: a public property with a
    /// private setter qualifies, but a protected property with a private setter does not.
    /// </summary>
    bool CanCheckPropertySetter(IPropertyElement property) {
      if (property == null)
        return false;
      
      IMethodElement propertySetter = property.SetMethod;
      if (propertySetter == null)
        return false;

      if (propertySetter.Visibility == MemberVisibility.Public)
        return true;

      return property.Visibility == MemberVisibility.Public || property.Visibility == MemberVisibility.Assembly;
    }

    IElementCollection GetIssueElements(IElement scope) {
      IElementCollection results = new IElementCollection();
      if (scope == null)
        return results;

      var properties = scope.GetElementEnumerator(new ElementTypeFilter(typeof(IPropertyElement)));

      IPropertyElement property;
      foreach (IElement field in properties) {
        property = field as IPropertyElement;
        if (property != null)
          if(CanCheckPropertySetter(property))
            if(ParserServices.ContentService.IsAvailable("Unused setter",  property, false)) {
              // The property is collected rather than its setter, because the availability check
              // is asked about the property.
              results.Add(property);
            }
      }
      return results;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {

      IElementCollection issueElements = GetIssueElements(ea.Scope);

        IPropertyElement property;
        IMethodElement setter;
      foreach (IElement issue in issueElements) {
        property = issue as IPropertyElement;
        if (property != null) {
          // The setter is looked up again here, and only its first range, not the whole property,
          // is marked as dead code.
          setter = property.SetMethod;
          if (setter != null) {
            ea.AddDeadCode(setter.FirstRange, "Unused setter");
          }
        }
      }
    }
  }
}
