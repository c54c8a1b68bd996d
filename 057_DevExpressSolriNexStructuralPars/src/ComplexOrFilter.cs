/*
 * Combines several element filters with OR logic, so an element passes as soon as any non-null
 * filter accepts it. Null entries are ignored. With an empty or all-null array, both Apply and
 * SkipChildren return false.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    public class ComplexOrFilter : ElementFilterBase
    {
        private IElementFilter[] _Filters;

        public ComplexOrFilter(DevExpress.SolriNex.StructuralParser.IElementFilter[] filters)
        {
            if (filters == null)
                throw new ArgumentNullException("filters");

            // The array reference is kept, not copied, so entries changed later by the caller take
            // effect here.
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
                // The first acceptance returns at once, so filters after it are never consulted.
                if ((filter != null) && (filter.Apply(element)))
                    return true;
            }

            return false;
        }

        public override bool SkipChildren(IElement element)
        {
            if (element == null)
                return false;

            IElementFilter filter = null;
            for (int i = 0; i < _Filters.Length; i++)
            {
                filter = _Filters[i];
                // Children are skipped when any single non-null filter asks for it.
                if ((filter != null) &&
                    (filter.SkipChildren(element)))
                    return true;
            }

            return false;
        }
    }
}
