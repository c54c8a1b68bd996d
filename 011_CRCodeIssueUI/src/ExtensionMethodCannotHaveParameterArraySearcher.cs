/*
 * Reports an extension method whose first parameter, the one the message ties to the 'this'
 * modifier, is a parameter array.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class ExtensionMethodCannotHaveParameterArraySearcher : BaseExtensionMethodsCodeIssueSearcher
    {
        protected override bool MethodHasIssue(IMethodElement method)
        {
            IParameterElementCollection parameters = method.Parameters;
            // A null or empty parameter list yields no issue. Otherwise only index 0 is inspected,
            // so a params array in a later position is not flagged here.
            if (parameters == null || parameters.Count == 0)
                return false;
            return parameters[0].IsParamArray;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Extension method cannot have a parameter array used with 'this' modifier";
            }
        }
    }
}
