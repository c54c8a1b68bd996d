/*
 * Reports operators marked abstract, judged solely by the method's IsAbstract flag.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
  public class OperatorCannotBeAbstractSearcher : BaseOperatorsCodeIssueSearcher
  {
    protected override bool MethodHasIssue(IMethodElement method)
    {
      return method.IsAbstract;
    }

    protected override string IssueMessage
    {
      get { return "Operator cannot be abstract"; }
    }
  }
}
