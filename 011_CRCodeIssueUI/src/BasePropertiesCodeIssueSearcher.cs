/*
 * Base for searchers that inspect property declarations. It filters the tree to Property elements
 * and casts each one. It then forwards the element to the virtual PropertyIsAppropriate and
 * PropertyHasIssue hooks, which derived searchers override to supply their rule and message.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BasePropertiesCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.Property);
        }

        /// <summary>
        /// Hidden from editor IntelliSense so that derived classes use the typed hooks.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element)
        {
            IPropertyElement property = element as IPropertyElement;
            if (property == null)
                return false;

            return PropertyIsAppropriate(property);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // Any element that is not a property arrives at the hook as null.
            return PropertyHasIssue(element as IPropertyElement);
        }

        /// <summary>
        /// The defaults accept every property and report none, so overriding only one hook still
        /// leaves the other default in effect.
        /// </summary>
        protected virtual bool PropertyIsAppropriate(IPropertyElement property)
        {
            return true;
        }

        protected virtual bool PropertyHasIssue(IPropertyElement property)
        {
            return false;
        }
    }
}
