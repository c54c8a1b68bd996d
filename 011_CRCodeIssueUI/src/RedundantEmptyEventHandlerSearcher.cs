/*
 * Marks methods as dead code when the content service reports the "Empty event handler" entry as
 * available for them, and places the issue on the method's name.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace CR_CodeIssueUI
{
  public class RedundantEmptyEventHandlerSearcher : BaseMethodsCodeIssueSearcher
  {
    protected override bool MethodHasIssue(IMethodElement method)
    {
      return ParserServices.ContentService.IsAvailable("Empty event handler", method, false);
    }

    protected override TextRange GetIssueRange(IElement element)
    {
      return element.FirstNameRange;
    }

    /// <summary>
    /// No other searcher in this set overrides IssueType, so this check alone reports its findings
    /// as DeadCode.
    /// </summary>
    protected override CodeIssueType IssueType
    {
      get { return CodeIssueType.DeadCode; }
    }

    protected override string IssueMessage
    {
      get { return "Empty event handler"; }
    }
  }
}
