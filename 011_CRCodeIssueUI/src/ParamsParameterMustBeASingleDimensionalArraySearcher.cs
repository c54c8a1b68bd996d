/*
 * Reports a params parameter whose declared type is not a one-dimensional array. Methods without
 * parameters are skipped. MethodHasIssue records the name range of the first offending parameter
 * in a field that GetIssueRange returns, so the two calls run as a pair on one instance.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace CR_CodeIssueUI
{
  public class ParamsParameterMustBeASingleDimensionalArraySearcher : BaseMethodsCodeIssueSearcher
  {
    TextRange _IssueRange;

    protected override bool MethodIsAppropriate(IMethodElement method)
    {
      return method.Parameters.Count > 0;
    }

    protected override bool MethodHasIssue(IMethodElement method)
    {
      _IssueRange = TextRange.Empty;
      foreach (IParameterElement param in method.Parameters)
      {
        // Ordinary parameters are skipped, and a params parameter with no type reference is passed
        // over rather than flagged.
        if (param.IsParamArray == false)
          continue;
        ITypeReferenceExpression paramType = param.Type;
        if (paramType == null)
          continue;

        // params int[] passes with rank 1, while params int[,] (rank 2) or params int (not an
        // array) sets the issue range.
        bool isSingleDimensional = (paramType.IsArrayType && paramType.Rank == 1);
        if (isSingleDimensional == false)
        {
          _IssueRange = param.FirstNameRange;
          // Only the first offending parameter is reported.
          break; //<======== ATTENTION!!!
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
      get { return "The params parameter must be a single dimensional array"; }
    }

    protected override void CleanUp()
    {
      _IssueRange = TextRange.Empty;
    }
  }
}
