/*
 * Narrows the enumerable searcher to type declarations. Elements must implement ITypeElement and
 * pass TypeIsAppropriate, and ElementHasIssue forwards them to TypeHasIssue. By default every type
 * qualifies and none has an issue, so subclasses override one or both hooks.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseTypesCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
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
            return TypeIsAppropriate(type);
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            return TypeHasIssue(element as ITypeElement);
        }

        protected virtual bool TypeIsAppropriate(ITypeElement type)
        {
            return true;
        }

        protected virtual bool TypeHasIssue(ITypeElement type)
        {
            return false;
        }
    }
}
