/*
 * Orders language elements by the start of their source range, and defines enums for a choice
 * among conditional structures and for an up or down search direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;

namespace Refactor_CombineConditionals 
{
    public class SourceRangeSorter : IComparer
    {
        public int Compare(Object x, Object y)
        {
            LanguageElement elementOne = x as LanguageElement;
            LanguageElement elementTwo = y as LanguageElement;
            // Any null or non-LanguageElement argument compares as equal to the other item, so
            // such items get no defined order.
            if ((elementOne == null) || (elementTwo == null))
                return 0;
            else
            {
                SourceRange rangeOne = elementOne.Range;
                SourceRange rangeTwo = elementTwo.Range;
                // Only the start positions are compared, so two elements that start at the same
                // place tie even if they end differently.
                if (rangeOne.Start > rangeTwo.Start) 
                    return 1;
                else if (rangeOne.Start < rangeTwo.Start) 
                    return -1;
                else return 0;
            }
        }
    }

    public enum CombineConditionalsStructure
    {
      None,
      CombineConditionals,
      ConsolidateConditionals
    }

	public enum SearchDirection
	{
		Up,
		Down
	}
}
