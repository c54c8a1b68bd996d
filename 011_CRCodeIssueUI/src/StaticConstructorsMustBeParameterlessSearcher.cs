/*
 * Reports a static constructor that declares any parameter.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class StaticConstructorsMustBeParameterlessSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            return method.IsConstructor;
        }

        protected override bool MethodHasIssue(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            // Instance constructors with parameters are fine. static C(int x) has one parameter
            // and is reported, while static C() has none and passes.
            return method.IsStatic && method.Parameters.Count > 0;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Static constructors must be parameterless";
            }
        }
    }
}
