/*
 * Selects type declarations that name a primary ancestor, and adds no issue test of its own.
 * ResolvePrimaryAncestor gives subclasses the ancestor's declaration through the global source
 * tree resolver.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseTypeInheritorCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(typeof(ITypeElement));
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            ITypeElement type = element as ITypeElement;
            if (type == null)
                return false;
            return (type.PrimaryAncestor != null);
        }

        /// <summary>
        /// Returns null in three cases: a null type, a type without a primary ancestor, or an
        /// ancestor that does not resolve to a type declaration.
        /// </summary>
        protected ITypeElement ResolvePrimaryAncestor(ITypeElement type)
        {
            if (type == null)
                return null;
            ITypeReferenceExpression ancestorType = type.PrimaryAncestor;
            if (ancestorType == null)
                return null;
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            return ancestorType.Resolve(resolver) as ITypeElement;
        }
    }
}
