namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
	/// <summary>
	/// Combines the uses of a variable found in two parts of the code. In a sequence the first
	/// part's first use decides how the variable is first used; parallel branches agree on it or
	/// the result can not be determined.
	/// </summary>
	public class AssignmentAnalysisRules
	{
		private AssignmentAnalysisRules()
		{
		}
		static bool FirstUseIsReference(AssignmentAnalysisResult result)
		{
			return result == AssignmentAnalysisResult.ReferencedOnly
				|| result == AssignmentAnalysisResult.ReferencedBeforeAssigned
				|| result == AssignmentAnalysisResult.FirstUseIsReference;
		}
		static bool FirstUseIsAssignment(AssignmentAnalysisResult result)
		{
			return result == AssignmentAnalysisResult.AssignedOnly
				|| result == AssignmentAnalysisResult.AssignedBeforeReferenced
				|| result == AssignmentAnalysisResult.FirstUseIsAssignment;
		}
		static bool IsReferenced(AssignmentAnalysisResult result)
		{
			return FirstUseIsReference(result) || result == AssignmentAnalysisResult.AssignedBeforeReferenced;
		}

		/// <summary>
		/// The second part runs after the first. When the first part returns, the second part is
		/// not reached; when it possibly returns, the second part is only possibly reached.
		/// </summary>
		public static AssignmentAnalysisResult Sequence(AssignmentAnalysisResult first, AssignmentAnalysisResult second, ReturnState returnAfterFirst)
		{
			if (returnAfterFirst == ReturnState.Returned)
				return first;
			AssignmentAnalysisResult result = Sequence(first, second);
			if (returnAfterFirst == ReturnState.PossiblyReturned)
				return Parallel(first, result);
			return result;
		}
		public static AssignmentAnalysisResult Sequence(AssignmentAnalysisResult first, AssignmentAnalysisResult second)
		{
			if (first == AssignmentAnalysisResult.CanNotBeDetermined)
				return first;
			if (first == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
				return second;
			if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
				return first;
			if (FirstUseIsReference(first))
			{
				if (first == AssignmentAnalysisResult.ReferencedOnly)
				{
					if (second == AssignmentAnalysisResult.ReferencedOnly)
						return first;
					if (FirstUseIsAssignment(second) || second == AssignmentAnalysisResult.ReferencedBeforeAssigned)
						return AssignmentAnalysisResult.ReferencedBeforeAssigned;
					return AssignmentAnalysisResult.FirstUseIsReference;
				}
				if (first == AssignmentAnalysisResult.ReferencedBeforeAssigned && second != AssignmentAnalysisResult.CanNotBeDetermined)
					return first;
				return AssignmentAnalysisResult.FirstUseIsReference;
			}
			if (FirstUseIsAssignment(first))
			{
				if (first == AssignmentAnalysisResult.FirstUseIsAssignment || second == AssignmentAnalysisResult.CanNotBeDetermined || second == AssignmentAnalysisResult.FirstUseIsAssignment)
					return AssignmentAnalysisResult.FirstUseIsAssignment;
				if (first == AssignmentAnalysisResult.AssignedBeforeReferenced || IsReferenced(second))
					return AssignmentAnalysisResult.AssignedBeforeReferenced;
				return AssignmentAnalysisResult.AssignedOnly;
			}
			// The first part possibly assigns and never reads: a later read is read assigned on one
			// path and unassigned on the other.
			if (second == AssignmentAnalysisResult.PossiblyAssigned)
				return first;
			if (FirstUseIsAssignment(second))
				return second;
			return AssignmentAnalysisResult.CanNotBeDetermined;
		}

		/// <summary>
		/// Either branch runs. A branch that does not touch the variable leaves an assignment in
		/// the other branch only possible.
		/// </summary>
		public static AssignmentAnalysisResult Parallel(AssignmentAnalysisResult first, AssignmentAnalysisResult second)
		{
			if (first == second)
				return first;
			if (first == AssignmentAnalysisResult.CanNotBeDetermined || second == AssignmentAnalysisResult.CanNotBeDetermined)
				return AssignmentAnalysisResult.CanNotBeDetermined;
			if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned || second == AssignmentAnalysisResult.PossiblyAssigned)
			{
				AssignmentAnalysisResult swap = first;
				first = second;
				second = swap;
			}
			if (first == AssignmentAnalysisResult.NotReferencedAndNotAssigned || first == AssignmentAnalysisResult.PossiblyAssigned)
			{
				if (second == AssignmentAnalysisResult.NotReferencedAndNotAssigned || second == AssignmentAnalysisResult.PossiblyAssigned || second == AssignmentAnalysisResult.AssignedOnly)
					return AssignmentAnalysisResult.PossiblyAssigned;
				if (FirstUseIsAssignment(second))
					return AssignmentAnalysisResult.FirstUseIsAssignment;
				if (first == AssignmentAnalysisResult.PossiblyAssigned)
					return AssignmentAnalysisResult.CanNotBeDetermined;
				if (second == AssignmentAnalysisResult.ReferencedOnly)
					return second;
				return AssignmentAnalysisResult.FirstUseIsReference;
			}
			if (FirstUseIsReference(first) && FirstUseIsReference(second))
				return AssignmentAnalysisResult.FirstUseIsReference;
			if (FirstUseIsAssignment(first) && FirstUseIsAssignment(second))
				return AssignmentAnalysisResult.FirstUseIsAssignment;
			return AssignmentAnalysisResult.CanNotBeDetermined;
		}
	}
}
