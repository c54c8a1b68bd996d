/*
 * Flags methods inside an interface that have a body. Constructors are excluded before the
 * parent-type test, and any remaining method whose parent type is an interface is reported when it
 * has a delimited block.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
  public class InterfaceMemberCannotHaveADefinitionSearcher : BaseMethodsCodeIssueSearcher
  {
    protected override bool MethodIsAppropriate(IMethodElement method)
    {
      if (method.IsConstructor)
        return false;

      return method.ParentType is IInterfaceElement;
    }

    protected override bool MethodHasIssue(IMethodElement method)
    {
      return method.HasDelimitedBlock;
    }

    protected override string IssueMessage
    {
      get { return "Interface member cannot have a definition"; }
    }
  }
}
