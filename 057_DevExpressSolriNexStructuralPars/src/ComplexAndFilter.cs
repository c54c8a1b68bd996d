/*
 * Combines several element filters with AND logic, so an element passes only when every non-null
 * filter in the array accepts it. Null entries are ignored. With an empty or all-null array, every
 * non-null element passes. SkipChildren uses the same rule: children are skipped only when every
 * non-null filter asks to skip them. A null element is rejected by both checks.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    public class ComplexAndFilter : ElementFilterBase
    {
        private IElementFilter[] _Filters;

        public ComplexAndFilter(DevExpress.SolriNex.StructuralParser.IElementFilter[] filters)
        {
            if (filters == null)
                throw new ArgumentNullException("filters");
            // The array reference is stored as given, so later changes to the caller's array are
            // seen by this filter.
            _Filters = filters;
        }

        public override bool Apply(IElement element)
        {
            if (element == null)
                return false;

            IElementFilter filter = null;
            for (int i = 0; i < _Filters.Length; i++)
            {
                filter = _Filters[i];
                // Stops at the first rejection, so filters later in the array are not called for
                // that element.
                if ((filter != null) && !filter.Apply(element))
                    return false;
            }

            return true;
        }

        public override bool SkipChildren(IElement element)
        {
            if (element == null)
                return false;

            IElementFilter filter = null;
            for (int i = 0; i < _Filters.Length; i++)
            {
                filter = _Filters[i];
                // With an empty array this loop never runs and true is returned, so the children
                // of every element are skipped.
                if ((filter != null) && !filter.SkipChildren(element))
                    return false;
            }

            return true;
        }
    }
}
