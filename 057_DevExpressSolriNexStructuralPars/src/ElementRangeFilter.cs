/*
 * Accepts elements whose position lies inside a fixed SourceRange. The position is the element's
 * first entry in Ranges. When that is missing or empty, the first entry in NameRanges is used
 * instead.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public class ElementRangeFilter : ElementFilterBase
    {
        private SourceRange _Range;
        public ElementRangeFilter(SourceRange range)
        {
            _Range = range;
        }

        public override bool Apply(IElement element)
        {
            // If neither list has an entry, this stays SourceRange.Empty. The result then depends
            // on how Contains treats an empty range.
            SourceRange elementRange = SourceRange.Empty;
            if (element.Ranges != null)
            {
                if (element.Ranges.Count > 0)
                    elementRange = (SourceRange)element.Ranges[0];
            }

            // The name range is tried only when no usable full range was found.
            if (elementRange.IsEmpty)
                if (element.NameRanges != null)
                {
                    if (element.NameRanges.Count > 0)
                        elementRange = (SourceRange)element.NameRanges[0];
                }

            return _Range.Contains(elementRange);
        }
    }
}
