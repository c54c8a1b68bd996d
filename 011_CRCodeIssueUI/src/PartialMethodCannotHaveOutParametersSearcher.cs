/*
 * Reports every out parameter of a partial method, with one range for each parameter name.
 * MethodHasIssue builds the list that GetIssueRanges replays, and CleanUp sets it to null.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using System.Collections.Generic;

namespace CR_CodeIssueUI
{
  public class PartialMethodCannotHaveOutParametersSearcher : BasePartialMethodsCodeIssueSearcher
  {
    List<TextRange> _IssueRanges;

    protected override bool MethodHasIssue(IMethodElement method)
    {
      // A parameterless method returns false at once, without building a list.
      if (method.Parameters.Count == 0)
        return false;

      _IssueRanges = new List<TextRange>();

      foreach (IParameterElement param in method.Parameters)
      {
        // Only out parameters count; parameters with any other direction are ignored.
        if (param.Direction == ArgumentDirection.Out)
          _IssueRanges.Add(param.FirstNameRange);
      }

      return _IssueRanges.Count > 0;
    }

    protected override IEnumerable<TextRange> GetIssueRanges(IElement element)
    {
      foreach (var range in _IssueRanges)
        yield return range;
    }

    protected override string IssueMessage
    {
      get { return "Partial method cannot have out parameters"; }
    }

    protected override void CleanUp()
    {
      _IssueRanges = null;
    }
  }
}
