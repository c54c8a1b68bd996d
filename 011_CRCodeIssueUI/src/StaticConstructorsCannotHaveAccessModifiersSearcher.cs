/*
 * Reports a static constructor that has an explicit access modifier.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class StaticConstructorsCannotHaveAccessModifiersSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            return method.IsConstructor;
        }

        protected override bool MethodHasIssue(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            // Instance constructors fail IsStatic and pass. public static C() is reported, while
            // static C() keeps the default visibility and passes.
            return method.IsStatic && !method.IsDefaultVisibility;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Static constructors cannot have access modifiers";
            }
        }
    }
}
