/*
 * Holder of include directives kept in a non-generic SortedList.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public interface IIncludeDirectiveList {
		SortedList IncludeDirectiveList {
			get;
		}
	}
}
