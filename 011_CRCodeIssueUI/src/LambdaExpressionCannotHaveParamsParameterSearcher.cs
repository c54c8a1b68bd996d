/*
 * Scans lambda expressions for parameters marked params and reports each such parameter at its
 * name range. The element filter and ElementIsAppropriate restrict the search to lambdas.
 * ElementHasIssue fills a range list that GetIssueRanges replays for the same element, and CleanUp
 * clears it.
 */
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Generic;

namespace CR_CodeIssueUI
{
  public class LambdaExpressionCannotHaveParamsParameterSearcher : BaseEnumerableCodeIssueSearcher
  {
    List<TextRange> _IssueRanges;

    protected override ElementTypeFilter GetElementTypeFilter()
    {
      return new ElementTypeFilter(LanguageElementType.LambdaExpression);
    }

    protected override bool ElementIsAppropriate(IElement element)
    {
      return element is ILambdaExpression;
    }

    protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
    {
      ILambdaExpression lambdaExpression = (ILambdaExpression)element;
      // A lambda with no parameters cannot hold a params parameter, so it is rejected before any
      // list is allocated.
      if (lambdaExpression.Parameters.Count == 0)
        return false;

      _IssueRanges = new List<TextRange>();

      // Every params parameter is collected, not just the first: for (params int[] a, params int[]
      // b), two ranges result.
      foreach (IParameterElement param in lambdaExpression.Parameters)
      {
        if (param.IsParamArray)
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
      get { return "Lambda expression cannot have 'params' parameter"; }
    }

    protected override void CleanUp()
    {
      _IssueRanges = null;
    }
  }
}
