/*
 * Reports a constructor whose parent type is an interface. MethodIsAppropriate keeps
 * non-constructors out of the check.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class InterfaceCannotContainConstructorsSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            return method.IsConstructor;
        }

        protected override bool MethodHasIssue(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            // A null parent type is not an IInterfaceElement, so it gives no issue.
            return method.ParentType is IInterfaceElement;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Interface cannot contain constructors";
            }
        }
    }
}
