/*
 * Reports a type declared both sealed and abstract.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class SealedClassCannotBeAbstractSearcher : BaseTypesCodeIssueSearcher
    {
        protected override bool TypeIsAppropriate(DevExpress.SolriNex.StructuralParser.ITypeElement type)
        {
            return type.IsSealed;
        }

        protected override bool TypeHasIssue(DevExpress.SolriNex.StructuralParser.ITypeElement type)
        {
            // Combined with TypeIsAppropriate, which accepts only sealed types, sealed abstract
            // class C is reported, while abstract class C alone is not.
            return type.IsAbstract;
        }

        protected override string IssueMessage
        {
            get
            {
                return "Sealed class cannot be abstract";
            }
        }
    }
}
