/*
 * Narrows the enumerable searcher to catch clauses. The filter selects Catch elements, and
 * ElementIsAppropriate drops anything that is not an ICatchStatement and then defers to
 * CatchIsAppropriate. ElementHasIssue forwards to CatchHasIssue. Subclasses override the two
 * hooks; by default every catch qualifies and none has an issue.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseCatchStatementCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.Catch);
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element)
        {
            ICatchStatement catchStatement = element as ICatchStatement;
            if (catchStatement == null)
                return false;
            return CatchIsAppropriate(catchStatement);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // The as-cast turns a non-catch element into null, so an override of CatchHasIssue may
            // receive null.
            return CatchHasIssue(element as ICatchStatement);
        }

        protected virtual bool CatchIsAppropriate(ICatchStatement catchStatement)
        {
            return true;
        }

        protected virtual bool CatchHasIssue(ICatchStatement catchStatement)
        {
            return false;
        }
    }
}
