/*
 * Bit flags for a method, each on its own bit, so IsClassOperator with IsImplicitCast gives 3.
 */
#region #MethodFlags
using System;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser {
	[Flags]
	public enum MethodFlags : byte {
		None               = 0,
		IsClassOperator    = 1 << 0,
		IsImplicitCast     = 1 << 1,
		IsExplicitCast     = 1 << 2
	}
}
#endregion
