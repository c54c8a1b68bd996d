/*
 * Enumerations for grouping and sorting choices, results of showing references, and the kinds of
 * node in the reference tree.
 */
using System;

namespace CR_References
{
	#region GroupingOption
	public enum GroupingOption {	ByUsage,
									ByLocation}
	#endregion

	#region SortOption
	public enum SortOption
	{ Alphabetically, ByReferenceCount }
	#endregion
	#region ShowReferencesResult
	public enum ShowReferencesResult
	{ Success, Failure, NoChange, WaitingForShowReferencesCommand }
	#endregion

	public enum NodeType { Project, File, Namespace, Type, Member, Reference, Unknown }

}
