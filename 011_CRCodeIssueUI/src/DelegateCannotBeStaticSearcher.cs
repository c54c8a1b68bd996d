/*
 * Flags delegate declarations that are marked static: the type filter keeps only delegate
 * elements, and the issue test reports any of them whose IsStatic flag is set.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace CR_CodeIssueUI
{
  public class DelegateCannotBeStaticSearcher : BaseStaticTypesCodeIssueSearcher
  {
    protected override bool TypeIsAppropriate(ITypeElement type)
    {
      return type is IDelegateElement;
    }

    protected override bool TypeHasIssue(ITypeElement type)
    {
      return type.IsStatic;
    }

    protected override string IssueMessage
    {
      get { return "Delegate cannot be marked static"; }
    }
  }
}
