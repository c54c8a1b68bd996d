#region #NameSpace

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
	#region #FlowBreakAnalysisResult
	/// <summary>
	/// Breaked is the zero value, so an unset result reads as broken flow.
	/// </summary>
	public enum FlowBreakAnalysisResult
	{
		Breaked,
		NotBreaked,
		CanNotBeDetermined,
		Found = Breaked,
		/// <summary>The names Introduce Result Variable and Inline Result give the results above.</summary>
		Exists = Breaked,
		FlowBreakExist = Breaked,
		NoFlowBreakExist = NotBreaked,
		None = NotBreaked
	}
	#endregion
}
#endregion
