/*
 * Flags 'params' parameters on anonymous methods, excluding lambdas. ElementHasIssue collects the
 * name range of each offending parameter into a shared list, GetIssueRanges yields that list, and
 * CleanUp clears it, so the ranges read back belong to the element checked last.
 */
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    [CodeIssueProvider]
    public class AnonymousMethodCannotHaveParamsParameterSearcher : BaseEnumerableCodeIssueSearcher
    {
        /// <summary>
        /// Holds the ranges found by the most recent ElementHasIssue call; it is null before the
        /// first check and after CleanUp.
        /// </summary>
        List<TextRange> _IssueRanges;

        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.AnonymousMethodExpression);
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            IAnonymousMethodExpression anonymous = element as IAnonymousMethodExpression;
            if (anonymous == null)
                return false;
            // A lambda can pass the cast above, so it is excluded explicitly.
            if (anonymous is ILambdaExpression)
                return false;

            return true;
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            IAnonymousMethodExpression anonymous = (IAnonymousMethodExpression)element;
            // A method without parameters returns early, before a list is allocated.
            if (anonymous.Parameters.Count == 0)
                return false;

            // A fresh list is built for each element, and every parameter marked as a param array
            // adds its first name range.
            _IssueRanges = new List<TextRange>();
            foreach (IParameterElement paramEl in anonymous.Parameters)
            {
                if (paramEl.IsParamArray)
                    _IssueRanges.Add(paramEl.FirstNameRange);
            }
            return _IssueRanges.Count > 0;
        }

        /// <summary>
        /// Yields the ranges stored by ElementHasIssue rather than computing them from the element
        /// passed in.
        /// </summary>
        protected override IEnumerable<TextRange> GetIssueRanges(IElement element)
        {
            foreach (TextRange issueRange in _IssueRanges)
                yield return issueRange;
        }

        protected override string IssueMessage { get { return "Anonymous method cannot have 'params' parameter"; } }

        /// <summary>
        /// Clears the shared list.
        /// </summary>
        protected override void CleanUp()
        {
            _IssueRanges = null;
        }
    }
}
