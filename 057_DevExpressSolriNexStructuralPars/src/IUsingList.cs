/*
 * Exposes a SortedList named UsingList, the same property ISourceFile declares.
 */
using System.Collections;

using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
	#region IUsingList
	public interface IUsingList
	{
		SortedList UsingList { get; }
	}
	#endregion
}
