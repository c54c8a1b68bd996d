namespace Refactor_ComplexityMetrics {
	using System;
	using System.Collections;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.Common;

	/// <summary>
	/// Sort SourceItem list by LineNumber, when SortOption = ByLineNumber.
	/// </summary>
	internal class LineNumberSorter : IComparer {
		#region IComparer Members
		/// <summary>
		/// Orders by the first line, then by the last line, so an enclosing element whose range
		/// starts on the same line sorts after the shorter one.
		/// </summary>
		public int Compare(object x, object y) {
			SourceRange xRange = ((LanguageElement)x).Range;
			SourceRange yRange = ((LanguageElement)y).Range;

			if (xRange.Top > yRange.Top) {
				return 1;
			} else if (xRange.Top < yRange.Top ) {
				return -1;
			} else {
				// Same line number - check the Bottom line number.
				if (xRange.Bottom > yRange.Bottom) {
					return 1;
				} else if (xRange.Bottom < yRange.Bottom) {
					return -1;
				} else {
					return 0;
				}
			}
		}

		#endregion
	}
}
