/*
 * Reports a method that is not both static and public, using the operator message.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class OperatorMustBeDeclaredStaticAndPublicSearcher : BaseOperatorsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            // Either failing condition suffices: a public operator without static and a static
            // operator with internal visibility are both reported.
            return !method.IsStatic || !(method.Visibility == MemberVisibility.Public);
        }

        protected override string IssueMessage
        {
            get
            {
                return "Operator must be declared static and public";
            }
        }
    }
}
