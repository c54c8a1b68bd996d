/*
 * Reports a try statement that is not followed by a catch or finally among its parent's code
 * children. Candidates come from a Try filter and are confirmed as ITryStatement.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class TryStatementWithoutCatchOrFinallySearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.Try);
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            return element is ITryStatement;
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            IElement parent = element.Parent;
            if (parent == null)
                return false;
            IElementCollection parentCodeChildren = parent.CodeChildren;
            int num = parentCodeChildren.IndexOf(element);
            // A try with no parent, or one missing from its parent's code children, gives no
            // issue.
            if (num < 0)
                return false;
            // A try that is the last code child has nothing after it, so it is reported.
            if (parentCodeChildren.Count <= num + 1)
                return true;
            IElement nextChild = parentCodeChildren[num + 1];
            // Only the immediately next child is inspected: children [try, catch] give no issue,
            // while [try, return] is reported.
            return !(nextChild is ICatchStatement) && !(nextChild is IFinallyStatement);
        }

        protected override string IssueMessage
        {
            get
            {
                return "Try statement without catch or finally";
            }
        }
    }
}
