using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What the full block of an element takes in besides the element (GetFullBlockRange): its
	/// attribute sections, its base list (part of a type's own range), the doc comment in front of
	/// it, and the region directives that hold it alone among its siblings.
	/// </summary>
	[Flags]
	public enum BlockElements
	{
		None = 0,
		IncludeAttributes = 1,
		IncludeBaseList = 2,
		IncludeDocComment = 4,
		IncludeRegions = 8,
		All = IncludeAttributes | IncludeBaseList | IncludeDocComment | IncludeRegions
	}
}
