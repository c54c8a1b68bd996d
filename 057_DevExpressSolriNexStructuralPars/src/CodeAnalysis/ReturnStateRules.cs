namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
	/// <summary>
	/// Combines return states: in a sequence a return in either part returns, and parallel
	/// branches return for sure only when both do.
	/// </summary>
	public class ReturnStateRules
	{
		private ReturnStateRules()
		{
		}
		public static ReturnState Sequence(ReturnState first, ReturnState second)
		{
			if (first == ReturnState.Returned || second == ReturnState.Returned)
				return ReturnState.Returned;
			if (first == ReturnState.PossiblyReturned || second == ReturnState.PossiblyReturned)
				return ReturnState.PossiblyReturned;
			return ReturnState.None;
		}
		public static ReturnState Parallel(ReturnState first, ReturnState second)
		{
			if (first == second)
				return first;
			return ReturnState.PossiblyReturned;
		}
	}
}
