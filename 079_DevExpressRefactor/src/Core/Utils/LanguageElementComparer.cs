using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core.Utils {
	/// <summary>
	/// Orders language elements by where they start, first to last or, descending, last to
	/// first.
	/// </summary>
	public class LanguageElementComparer : IComparer {
		private bool _Descending;

		public LanguageElementComparer(bool descending) {
			_Descending = descending;
		}

		public int Compare(object x, object y) {
			SourcePoint first = ((LanguageElement)x).Range.Start;
			SourcePoint second = ((LanguageElement)y).Range.Start;
			int result = first < second ? -1 : (first > second ? 1 : 0);
			return _Descending ? -result : result;
		}
	}
}
