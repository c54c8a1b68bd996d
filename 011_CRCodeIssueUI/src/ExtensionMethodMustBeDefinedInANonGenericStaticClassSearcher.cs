/*
 * Reports an extension method declared in a generic or non-static type, with module types exempt.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExtensionMethodMustBeDefinedInANonGenericStaticClassSearcher : BaseExtensionMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            // A module parent returns false at once, and a null parent gives no issue. static
            // class C<T> is reported because IsGeneric is true even though IsStatic holds.
            ITypeElement parentType = method.ParentType;
            if (parentType is IModuleElement)
                return false;
            return parentType != null && (parentType.IsGeneric || !parentType.IsStatic);
        }

        protected override string IssueMessage
        {
            get
            {
                return "Extension method must be defined in a non-generic static class";
            }
        }
    }
}
