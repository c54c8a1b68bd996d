using System;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// The run of a CodeReplacer that a change element's changes are made in. Within a run the
	/// source is parsed once before the first element, not again for each element.
	/// </summary>
	public class DocChangeContext
	{
	}
}
