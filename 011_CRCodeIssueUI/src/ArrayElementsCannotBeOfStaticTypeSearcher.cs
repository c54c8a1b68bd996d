/*
 * Flags array creation expressions whose element type resolves to a static type declaration. The
 * base type of the creation is resolved to its declaration. A creation without a base type, or one
 * whose type does not resolve, is not reported.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class ArrayElementsCannotBeOfStaticTypeSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.ArrayCreateExpression);
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            return element is IArrayCreateExpression;
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            IArrayCreateExpression array = (IArrayCreateExpression)element;
            ITypeReferenceExpression type = array.BaseType;
            if (type == null)
                return false;

            // The result of GetDeclaration(false) is cast to ITypeElement, so a declaration of any
            // other kind becomes null and is not reported.
            ITypeElement decl = type.GetDeclaration(false) as ITypeElement;
            return decl != null && decl.IsStatic;
        }

        protected override string IssueMessage { get { return "Array elements cannot be of static type"; } }
    }
}
