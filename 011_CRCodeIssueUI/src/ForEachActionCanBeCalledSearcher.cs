/*
 * Finds foreach statements that the content service marks as able to call a ForEach action, and
 * adds a hint to each one. Candidates within the scope are gathered first. Each one that has an
 * expression then gets a hint whose command range and hint range come from source positions.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using System;

namespace CR_CodeIssueUI {
  public class ForEachActionCanBeCalledSearcher : BaseCodeIssueSearcher {
    private IElementCollection GetIssueElements(IElement scope) {
      IElementCollection result = new IElementCollection();
      if (scope == null)
        return result;
      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.ForEach)))
      {
        if (element is IForEachStatement && ParserServices.ContentService.IsAvailable("ForEach Action can be called", element as IForEachStatement, false))
          result.Add(element as IForEachStatement);
      }
      return result;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
      IElementCollection collection = this.GetIssueElements(ea.Scope);
      foreach (IElement element1 in (NodeList)collection) {
        IExpression expression = (element1 as IForEachStatement).Expression;
        if (expression != null) {
          SourcePoint start1 = (SourcePoint)element1.FirstNameRange.Start;
          SourceRange command = new SourceRange(start1, new SourcePoint(start1.Line, start1.Offset + 7));
          IElement element2 = expression;
          TextPoint textPoint = element2.FirstNameRange.End;
          int line = textPoint.Line;
          textPoint = element2.FirstNameRange.End;
          // The hint range runs from the same start to one column past the end of the expression's
          // name range, so an end offset of 20 becomes 21.
          int offset = textPoint.Offset + 1;
          SourcePoint end = new SourcePoint(line, offset);
          SourceRange range = new SourceRange(start1, end);
          ea.AddHint(command, range, "ForEach Action can be called", null);
        }
      }
    }
  }
}
