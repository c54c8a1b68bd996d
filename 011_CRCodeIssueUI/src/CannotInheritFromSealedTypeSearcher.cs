/*
 * Flags a class whose resolved primary ancestor is sealed. Only class elements are checked. The
 * ancestor comes from ResolvePrimaryAncestor, and a missing ancestor is not reported.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class CannotInheritFromSealedTypeSearcher : BaseTypeInheritorCodeIssueSearcher
    {
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeElement classElement = element as ITypeElement;
            // Other type kinds, and elements that are not types at all, are rejected here.
            if (!(classElement is IClassElement))
                return false;
            ITypeElement primaryAncestor = ResolvePrimaryAncestor(classElement);
            if (primaryAncestor == null)
                return false;
            return primaryAncestor.IsSealed;
        }

        protected override TextRange GetIssueRange(IElement element)
        {
            // Highlights the name of the base type reference in the class declaration.
            return (element as ITypeElement).PrimaryAncestor.FirstNameRange;
        }

        protected override string IssueMessage { get { return "Cannot inherit from sealed type"; } }
    }
}
