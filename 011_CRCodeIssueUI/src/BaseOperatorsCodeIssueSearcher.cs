/*
 * Narrows the method searcher base to class operator declarations, leaving the issue test to
 * derived classes.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseOperatorsCodeIssueSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            return method.IsClassOperator;
        }
    }
}
