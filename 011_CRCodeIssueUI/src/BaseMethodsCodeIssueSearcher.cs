/*
 * Narrows the enumerable searcher to method declarations. The filter selects Method elements, and
 * ElementIsAppropriate keeps only IMethodElement instances that MethodIsAppropriate accepts.
 * ElementHasIssue forwards to MethodHasIssue. Subclasses such as the extension and partial
 * searchers override the hooks; by default every method qualifies and none has an issue.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseMethodsCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.Method);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element)
        {
            IMethodElement method = element as IMethodElement;
            if (method == null)
                return false;
            return MethodIsAppropriate(method);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            return MethodHasIssue(element as IMethodElement);
        }

        protected virtual bool MethodIsAppropriate(IMethodElement method)
        {
            return true;
        }

        protected virtual bool MethodHasIssue(IMethodElement method)
        {
            return false;
        }
    }
}
