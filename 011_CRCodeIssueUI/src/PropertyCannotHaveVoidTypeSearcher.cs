/*
 * Flags properties whose type resolves to System.Void. The type reference is resolved to its
 * declaration, and a missing type reference, or one that does not resolve to a type element, is
 * treated as no issue.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace CR_CodeIssueUI
{
  public class PropertyCannotHaveVoidTypeSearcher : BasePropertiesCodeIssueSearcher
  {
    protected override bool PropertyHasIssue(IPropertyElement property)
    {
      ITypeReferenceExpression typeReferenceExpression = property.Type;

      if (typeReferenceExpression == null)
        return false;

      if (typeReferenceExpression.GetDeclaration(false) is ITypeElement type)
        return type.Is("System.Void");

      return false;
    }

    protected override string IssueMessage
    {
      get { return "Property cannot have void type"; }
    }
  }
}
