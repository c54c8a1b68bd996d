/*
 * Reports a constant field that also carries the static modifier. Non-constant fields are filtered
 * out by FieldIsAppropriate.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class ConstantCannotBeMarkedStaticSearcher : BaseFieldsCodeIssueSearcher
    {
        protected override bool FieldIsAppropriate(IFieldElement variable)
        {
            return variable.IsConst;
        }

        protected override bool FieldHasIssue(IFieldElement variable)
        {
            // This is reached only for constants, so the static flag alone decides.
            return variable.IsStatic;
        }

        protected override string IssueMessage { get { return "Constant cannot be marked static"; } }
    }
}
