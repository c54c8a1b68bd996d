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
		/// <summary>The name Introduce Result Variable gives a broken flow.</summary>
		Exists = Breaked,
		/// <summary>The name Extract Method, Exit Method and Boolean to Enum give a flow that leaves on every path.</summary>
		None = Breaked,
		/// <summary>The names Inline Result gives them.</summary>
		FlowBreakExist = Breaked,
		NoFlowBreakExist = NotBreaked
	}
	#endregion
}
#endregion
