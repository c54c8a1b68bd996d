/*
 * Reports destructors with no braced body: methods are first narrowed to destructors, then flagged
 * when HasDelimitedBlock is false.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
  public class DestructorMustDeclareABodySearcher : BaseMethodsCodeIssueSearcher
  {
    protected override bool MethodIsAppropriate(IMethodElement method)
    {
      return method.IsDestructor;
    }

    protected override bool MethodHasIssue(IMethodElement method)
    {
      return method.HasDelimitedBlock == false;
    }

    protected override string IssueMessage
    {
      get { return "Destructor must declare a body"; }
    }
  }
}
