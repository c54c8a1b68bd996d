/*
 * Wraps one required filter and accepts exactly the non-null elements that this filter rejects.
 * SkipChildren passes the decision through unchanged.
 */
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
            // Checked before negating, so a null element yields false rather than the inverted
            // true.
            if (element == null)
                return false;

            return !_Filter.Apply(element);
        }

        public override bool SkipChildren(IElement element)
        {
            if (element == null)
                return false;

            // Skipping is not inverted: children are skipped only where the inner filter skips them.
            return _Filter.SkipChildren(element);
        }
    }
}
