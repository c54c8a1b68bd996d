/*
 * Orders LanguageElement objects by ascending start position of their Range. Objects that are not
 * LanguageElement, including null, compare as equal to each other and as less than any element.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace CR_ExpressionFocus
{
    public class CoordinatesComparerForward : IComparer
    {
        public CoordinatesComparerForward()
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

            SourcePoint spt1 = le1.Range.Start;

            // SourcePoint.CompareTo's sign is passed through unchanged, so a start at 5 sorts
            // before one at 9.
            return spt1.CompareTo(le2.Range.Start); // Returned value is excatly what we need.
        }
    }
}
