/*
 * Reports a params parameter that is not last in its method's parameter list. The loop keeps a
 * position index alongside the parameters. The first params parameter found before the end has its
 * name range stored for GetIssueRange, which needs MethodHasIssue to have run first.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace CR_CodeIssueUI
{
  public class ParamsParameterMustBeTheLastParameterInAFormalParameterListSearcher : BaseMethodsCodeIssueSearcher
  {
    TextRange _IssueRange;

    protected override bool MethodIsAppropriate(IMethodElement method)
    {
      return method.Parameters.Count > 0;
    }

    protected override bool MethodHasIssue(IMethodElement method)
    {
      _IssueRange = TextRange.Empty;
      int paramIndex = 0;
      foreach (IParameterElement param in method.Parameters)
      {
        // With three parameters the last index is 2, so (params int[] a, int b, int c) flags a at
        // index 0, while (int a, params int[] b) passes.
        bool isLastParam = (paramIndex == method.Parameters.Count - 1);
        if (param.IsParamArray && isLastParam == false)
        {
          _IssueRange = param.FirstNameRange;
          break; //<======== ATTENTION!!!
        }

        paramIndex++;
      }

      return _IssueRange.IsEmpty == false;
    }

    protected override TextRange GetIssueRange(IElement element)
    {
      return _IssueRange;
    }

    protected override string IssueMessage
    {
      get { return "The params parameter must be the last parameter in a formal parameter list"; }
    }

    protected override void CleanUp()
    {
      _IssueRange = TextRange.Empty;
    }
  }
}
