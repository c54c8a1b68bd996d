/*
 * Orders LanguageElement objects by descending start position of their Range, for IComparer-based
 * sorting. Objects that are not LanguageElement, including null, compare as equal to each other
 * and as less than any element.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace CR_ExpressionFocus
{
    public class CoordinatesComparerBackward : IComparer
    {
        public CoordinatesComparerBackward()
        {
        }

        public int Compare(object x, object y)
        {
            LanguageElement le1 = x as LanguageElement;
            LanguageElement le2 = y as LanguageElement;

            if (le1 == null && le2 == null)
                return 0;
            if (le1 == null)
                return -1; // Less
            if (le2 == null)
                return 1; // Greater

            SourcePoint spt2 = le2.Range.Start;

            // Comparing y's start against x's flips the sign: for starts at 5 and 9, the result is
            // positive, so 9 sorts first.
            return spt2.CompareTo(le1.Range.Start); // Backward comparison. Reversed order comparison.
        }
    }
}
