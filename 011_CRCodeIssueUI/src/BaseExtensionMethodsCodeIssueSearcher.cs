/*
 * Restricts the method searcher to extension methods, leaving subclasses to decide through
 * MethodHasIssue which of them are flagged.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseExtensionMethodsCodeIssueSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            return method.IsExtensionMethod();
        }
    }
}
