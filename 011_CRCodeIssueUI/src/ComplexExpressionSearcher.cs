/*
 * Declares a searcher over expression elements with the message "Expression is complex". The type
 * filter and ElementIsAppropriate both admit IExpression elements, and ElementHasIssue returns
 * false for each of them.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ComplexExpressionSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(typeof(IExpression));
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            return (element is IExpression);
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            return false;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Expression is complex";
            }
        }
    }
}
