/*
 * Hints that a string literal can become Environment.NewLine when its value is exactly a carriage
 * return and line feed and it has no instruction-list parent. GetIssueElements walks each
 * primitive expression in the scope and keeps the matches. CheckCodeIssues adds one hint per
 * match, on its name range.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
  public class EnvironmentNewLineCanBeUsedSearcher : BaseCodeIssueSearcher {

    IElementCollection GetIssueElements(IElement scope) {
      IElementCollection results = new IElementCollection();
      if (scope == null)
        return results;

      var primitives = scope.GetElementEnumerator(new ElementTypeFilter(typeof(IPrimitiveExpression)));

      IPrimitiveExpression primitive;
      string stringValue;
      foreach (IElement element in primitives) {
        primitive = element as IPrimitiveExpression;
        if (primitive != null) {
          // A non-string primitive gives null here, so numbers, booleans and characters never pass
          // the comparison below.
          stringValue = primitive.Value as string;
          // The value is the text the literal stands for: a carriage return and a line feed.
          if (stringValue == "\r\n")
            if (primitive.GetParent(LanguageElementType.InstructionList) == null)
              results.Add(primitive);
        }
      }
      return results;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {

      IElementCollection issueElements = GetIssueElements(ea.Scope);

      foreach (IElement issue in issueElements)
        ea.AddHint(issue.FirstNameRange, "Environment.NewLine can be used");
    }
  }
}
