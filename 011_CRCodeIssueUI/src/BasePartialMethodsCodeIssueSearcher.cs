/*
 * Restricts the method searcher to partial methods; subclasses supply MethodHasIssue to decide
 * which are flagged.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BasePartialMethodsCodeIssueSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            return method.IsPartial;
        }
    }
}
