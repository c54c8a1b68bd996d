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
		AssignmentAndReference = AssignedBeforeReferenced,
		/// <summary>
		/// The names Inline Result gives the results above: a name the statements neither read nor
		/// assign; one they only assign, on every path; one that a branch, a loop or an early return
		/// leaves assigned on some paths only; and one whose use can not be told until the statements
		/// in front (such as a branch that assigns it before it is read) are left out.
		/// </summary>
		NoAssignmentExist = NotReferencedAndNotAssigned,
		MultipleExpressions = AssignedOnly,
		NoReferenceExist = PossiblyAssigned,
		DependentOnScopeBreaked = CanNotBeDetermined,
		OnlyReferenceExist = ReferencedOnly,
		ReferenceExistBeforeAssignment = ReferencedBeforeAssigned,
		ReferenceExistAfterAssignment = AssignedBeforeReferenced
	}
	#endregion
}
#endregion
