/*
 * Reports a constructor that has no delimited body. Extern constructors are exempt, since extern
 * declares an implementation outside the source.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class ConstructorMustDeclareABodySearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(IMethodElement method)
        {
            return method.IsConstructor;
        }

        protected override bool MethodHasIssue(IMethodElement method)
        {
            // Both conditions must hold, so a bodiless extern constructor is not reported.
            return !method.HasDelimitedBlock && !method.IsExtern;
        }

        protected override string IssueMessage { get { return "Constructor must declare a body"; } }
    }

}
