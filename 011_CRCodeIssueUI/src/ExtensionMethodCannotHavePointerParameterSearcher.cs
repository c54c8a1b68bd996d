/*
 * Reports an extension method whose first parameter has a pointer type.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExtensionMethodCannotHavePointerParameterSearcher : BaseExtensionMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(IMethodElement method)
        {
            IParameterElementCollection parameters = method.Parameters;
            // Null or empty parameter lists and a first parameter without a type reference give no
            // issue. For M(this int* p) the type at index 0 is a pointer, so the method is
            // reported.
            if (parameters == null || parameters.Count == 0)
                return false;
            ITypeReferenceExpression typeRef = parameters[0].Type;
            return typeRef != null && typeRef.IsPointerType;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Extension method cannot have a pointer parameter used with 'this' modifier";
            }
        }
    }
}
