/*
 * Reports a destructor declared in anything other than a class.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class OnlyClassTypesCanContainDestructorsSearcher : BaseMethodsCodeIssueSearcher
    {
        protected override bool MethodIsAppropriate(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            return method.IsDestructor;
        }

        protected override bool MethodHasIssue(DevExpress.SolriNex.StructuralParser.IMethodElement method)
        {
            ITypeElement parentType = method.ParentType;
            // A null parent type is also not an IClassElement, so a destructor without a parent
            // type is reported, as is a destructor in a struct.
            return !(parentType is IClassElement);
        }

        protected override string IssueMessage
        {
            get
            {
                return "Only class types can contain destructors";
            }
        }
    }
}
