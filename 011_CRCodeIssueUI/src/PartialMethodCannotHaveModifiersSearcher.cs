/*
 * Reports a partial method that carries an access modifier or any of the virtual, abstract,
 * override, new, sealed or extern modifiers.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class PartialMethodCannotHaveModifiersSearcher : BasePartialMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            // Any single flag suffices. A non-default visibility, such as an explicit private, is
            // reported just like the listed modifiers.
            return method.IsVirtual ||
                method.IsAbstract ||
                method.IsOverride ||
                method.IsNew ||
                method.IsSealed ||
                method.IsExtern ||
                !method.IsDefaultVisibility;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Partial method cannot have access modifiers or the virtual, abstract, override, new, sealed, or extern modifiers";
            }
        }
    }
}
