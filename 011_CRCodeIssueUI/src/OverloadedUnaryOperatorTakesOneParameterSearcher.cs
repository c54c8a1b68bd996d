/*
 * Reports conversion operators whose parameter count is not exactly one. Only implicit and
 * explicit casts are tested, so other operators are never flagged by this check.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
  public class OverloadedUnaryOperatorTakesOneParameterSearcher : BaseOperatorsCodeIssueSearcher
  {
    protected override bool MethodHasIssue(IMethodElement method)
    {
      return (method.IsImplicitCast || method.IsExplicitCast) && method.Parameters.Count != 1;
    }

    protected override string IssueMessage
    {
      get { return "Overloaded unary operator takes one parameter"; }
    }
  }
}
