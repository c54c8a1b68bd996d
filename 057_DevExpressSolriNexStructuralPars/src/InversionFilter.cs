using System;

namespace DevExpress.SolriNex.StructuralParser
{
    public class InversionFilter : ElementFilterBase
    {
        IElementFilter _Filter;

        public InversionFilter(IElementFilter filter)
        {
            if (filter == null)
                throw new ArgumentNullException("filter");
            _Filter = filter;
        }

        public override bool Apply(IElement element)
        {
            // A null element gives false, not the inverse of the inner filter.
            if (element == null)
                return false;

            return !_Filter.Apply(element);
        }

        public override bool SkipChildren(IElement element)
        {
            if (element == null)
                return false;

            // Skipping is inverted too: children the inner filter would skip are visited, and the
            // rest are skipped.
            return !_Filter.SkipChildren(element);
        }
    }
}
