/*
 * Reports extern members that still declare a body. A method qualifies when it is extern itself,
 * or when it is an accessor whose owning property or event is extern, and it is flagged when it
 * has a delimited block.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
  public class ExternMemberCannotDeclareABodySearcher : BaseMethodsCodeIssueSearcher
  {
    protected override bool MethodIsAppropriate(IMethodElement method)
    {
      if (method.IsExtern)
        return true;

      // The parent is checked so that accessors of an extern property or event are covered too.
      IElement elem = method.Parent;

      if (elem is IPropertyElement prop && prop.IsExtern)
        return true;

      if (elem is IEventElement ev && ev.IsExtern)
        return true;

      return false;
    }

    protected override bool MethodHasIssue(IMethodElement method)
    {
      return method.HasDelimitedBlock;
    }

    protected override string IssueMessage
    {
      get { return "Extern member cannot declare a body"; }
    }
  }
}
