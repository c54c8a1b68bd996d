/*
 * Flags operators that lack a body. Extern operators are exempt, because they are checked first
 * and return false before the body test.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
  public class OperatorMustDeclareABodySearcher : BaseOperatorsCodeIssueSearcher
  {
    protected override bool MethodHasIssue(IMethodElement method)
    {
      if (method.IsExtern)
        return false;

      return method.HasDelimitedBlock == false;
    }

    protected override string IssueMessage
    {
      get { return "Operator must declare a body"; }
    }
  }
}
