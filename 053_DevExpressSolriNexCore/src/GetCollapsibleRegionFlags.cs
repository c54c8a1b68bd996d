/*
 * Declares combinable bit flags for region queries; All is zero, so HasFlag(All) is always true.
 */
using System;

namespace DevExpress.SolriNex.Core
{
	[Flags]
	public enum GetCollapsibleRegionFlags
	{
		All = 0,
		IntersectsRange = 4,
		MatchesRange = 8,
		InsideRange = 64,
		Innermost = 128,
		VisibleOnly = 256,
		PreferStartInRange = 512,
		MustStartInRange = 1024,
		CollapsedRegionsOnly = 2048
	}
}
