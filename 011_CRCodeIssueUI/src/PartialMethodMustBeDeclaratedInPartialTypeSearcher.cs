/*
 * Reports a partial method whose declaring type is not partial. A method with no parent type gives
 * no issue.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class PartialMethodMustBeDeclaratedInPartialTypeSearcher : BasePartialMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            ITypeElement parentType = method.ParentType;
            // Only the method's immediate parent type is read, and an enclosing partial type
            // further out does not count.
            return parentType != null && !parentType.IsPartial;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Partial method must be declared within a partial class or partial struct";
            }
        }
    }
}
