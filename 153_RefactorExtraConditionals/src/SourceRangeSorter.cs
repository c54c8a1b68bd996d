using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ExtraConditionals
{
	/// <summary>
	/// Orders elements by where they start in the source.
	/// </summary>
	public class SourceRangeSorter : IComparer
	{
		public int Compare(object x, object y)
		{
			SourcePoint first = ((LanguageElement)x).Range.Start;
			SourcePoint second = ((LanguageElement)y).Range.Start;
			if (first == second)
				return 0;
			return first < second ? -1 : 1;
		}
	}
}
