/*
 * Base for searchers that inspect finally clauses. It restricts the tree to Finally elements and
 * casts each to IFinallyStatement. It then hands the statement to the virtual FinallyIsAppropriate
 * and FinallyHasIssue hooks, which derived searchers override to define the actual rule.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseFinallyStatementCodeIssueSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.Finally);
        }

        /// <summary>
        /// Hidden from editor IntelliSense; derived classes override the typed hooks instead of
        /// this method.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element)
        {
            IFinallyStatement finallySt = element as IFinallyStatement;
            if (finallySt == null)
                return false;

            return FinallyIsAppropriate(finallySt);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            // The safe cast yields null for elements that are not finally statements.
            return FinallyHasIssue(element as IFinallyStatement);
        }

        /// <summary>
        /// The defaults accept every finally clause and report no issue.
        /// </summary>
        protected virtual bool FinallyIsAppropriate(IFinallyStatement finallyStatement)
        {
            return true;
        }

        protected virtual bool FinallyHasIssue(IFinallyStatement finallyStatement)
        {
            return false;
        }
    }
}
