/*
 * Reports each base-type entry of a struct that does not resolve to an interface, and marks the
 * name range of every such entry. ElementHasIssue builds the ranges in _IssueRanges,
 * GetIssueRanges yields that list, and CleanUp clears it. GetIssueRanges must therefore follow an
 * ElementHasIssue call for the same element.
 */
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI
{
    public class InterfaceNameExpectedSearcher : BaseTypeInheritorCodeIssueSearcher
    {
        /// <summary>
        /// Holds the ranges from the last ElementHasIssue call. It is null before the first call
        /// and after CleanUp.
        /// </summary>
        System.Collections.Generic.List<TextRange> _IssueRanges;
        protected bool IsInterfaceAncestor(ITypeReferenceExpression typeRef)
        {
            if (typeRef == null)
                return false;
            // An entry that resolves to a class, or does not resolve at all, is not an
            // IInterfaceElement and so counts as an issue.
            return typeRef.Resolve(ParserServices.SourceTreeResolver) is IInterfaceElement;
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeElement type = (ITypeElement)element;
            if (!(type is IStructElement))
                return false;
            _IssueRanges = new List<TextRange>();
            if (!IsInterfaceAncestor(type.PrimaryAncestor))
                _IssueRanges.Add(type.PrimaryAncestor.FirstNameRange);
            foreach (ITypeReferenceExpression secondaryAncestor in type.SecondaryAncestors)
            {
                if (!IsInterfaceAncestor(secondaryAncestor))
                    _IssueRanges.Add(secondaryAncestor.FirstNameRange);
            }
            return _IssueRanges.Count > 0;
        }

        protected override IEnumerable<TextRange> GetIssueRanges(IElement element)
        {
            foreach (TextRange range in _IssueRanges)
            {
                yield return range;
            }
        }

        protected override string IssueMessage
        {
            get { return "Interface expected"; }
        }

        protected override void CleanUp()
        {
            _IssueRanges = null;
        }

    }
}
