/*
 * Collects the type declarations in the scope for which ContentService.IsAvailable reports the
 * "Type name does not correspond to file name" provider available. CheckCodeIssues adds a hint on
 * each type's name range. The name comparison itself lies with the availability call.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
  public class TypeNameDoesNotCorrespondToFileNameSearcher : BaseCodeIssueSearcher {

    IElementCollection GetIssueElements(IElement scope) {
      IElementCollection results = new IElementCollection();

      if (scope == null)
        return results;

      var types = scope.GetElementEnumerator(new ElementTypeFilter(typeof(ITypeElement)));

      ITypeElement type;
      foreach (IElement element in types) {
        type = element as ITypeElement;
        if (type != null)
          if(ParserServices.ContentService.IsAvailable("Type name does not correspond to file name",  type, false))
            results.Add(type);
      }
      return results;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {

      IElementCollection issueElements = GetIssueElements(ea.Scope);

      foreach (IElement issue in issueElements)
        ea.AddHint(issue.FirstNameRange, "Type name does not correspond to file name");
    }
  }
}
