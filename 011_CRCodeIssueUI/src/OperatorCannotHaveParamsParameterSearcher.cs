/*
 * Reports an operator that declares a params parameter, pointing at the name of the first one
 * found. MethodHasIssue stores that range in a field that GetIssueRange reads back, so the two
 * calls must run in that order.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
  public class OperatorCannotHaveParamsParameterSearcher : BaseOperatorsCodeIssueSearcher
  {
    TextRange _IssueRange;

    protected override bool MethodHasIssue(IMethodElement method)
    {
      // Resetting the range to Empty first means that an operator with no params parameter yields
      // an empty range and false.
      _IssueRange = TextRange.Empty;
      foreach (IParameterElement param in method.Parameters)
      {
        if (param.IsParamArray)
        {
          _IssueRange = param.FirstNameRange;
          break;
        }
      }

      return _IssueRange.IsEmpty == false;
    }

    protected override TextRange GetIssueRange(IElement element)
    {
      return _IssueRange;
    }

    protected override string IssueMessage
    {
      get { return "Operator cannot have 'params' parameter"; }
    }

    protected override void CleanUp()
    {
      _IssueRange = TextRange.Empty;
    }
  }
}
