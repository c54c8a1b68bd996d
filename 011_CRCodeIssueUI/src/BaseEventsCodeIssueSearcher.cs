/*
 * Base for searchers that inspect event declarations. It filters the tree to event elements, casts
 * each one, and forwards it to the virtual EventIsAppropriate and EventHasIssue hooks that derived
 * searchers override.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseEventsCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.Event);
        }

        /// <summary>
        /// Hidden from editor IntelliSense, so derived classes work through the typed hooks below.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element)
        {
            IEventElement ev = element as IEventElement;
            if (ev == null)
                return false;

            return EventIsAppropriate(ev);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // The safe cast passes null for any element that is not an event.
            return EventHasIssue(element as IEventElement);
        }

        /// <summary>
        /// The defaults accept every event and report none, so a derived class that overrides
        /// neither hook reports nothing.
        /// </summary>
        protected virtual bool EventIsAppropriate(IEventElement ev)
        {
            return true;
        }

        protected virtual bool EventHasIssue(IEventElement ev)
        {
            return false;
        }
    }
}
