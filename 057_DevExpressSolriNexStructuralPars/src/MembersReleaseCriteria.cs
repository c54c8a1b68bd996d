/*
 * A predicate over a cached member type, its priority and a 64-bit current time.
 */
#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using DevExpress.SolriNex.Common;
    public delegate bool MembersReleaseCriteria(ICachedMemberType type, IPriority priority, Int64 currentTime);
}
#endregion
