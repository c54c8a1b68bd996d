using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The product (or products) a feature belongs to.
	/// </summary>
	[Flags]
	public enum FeatureProduct
	{
		SolriNex = 1,
		Refactor = 2,
		Team = 4,
		All = SolriNex | Refactor | Team
	}
}
