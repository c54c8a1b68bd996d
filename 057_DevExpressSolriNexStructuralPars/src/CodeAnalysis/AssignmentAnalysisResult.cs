#region #NameSpace

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
	#region #AssignmentAnalysisResult
	/// <summary>
	/// The first value means the variable is neither read nor written. CanNotBeDetermined is last,
	/// so it is never the default.
	/// </summary>
	public enum AssignmentAnalysisResult
	{
		NotReferencedAndNotAssigned,
		ReferencedOnly,
		AssignedOnly,
		FirstUseIsAssignment,
		FirstUseIsReference,
		ReferencedBeforeAssigned,
		AssignedBeforeReferenced,
		PossiblyAssigned,
		CanNotBeDetermined,
		/// <summary>The names the extractions use for the results above.</summary>
		None = NotReferencedAndNotAssigned,
		Reference = ReferencedOnly,
		Assignment = AssignedOnly,
		Anywhere = FirstUseIsAssignment,
		AssignmentAndReference = AssignedBeforeReferenced
	}
	#endregion
}
#endregion
