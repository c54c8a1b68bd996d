#region #NameSpace

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
	#region #FlowBreakElementType
	/// <summary>
	/// None is not zero, so a default-initialized value reads as Continue.
	/// </summary>
	public enum FlowBreakElementType
	{
		Continue,
		Break,
		Return,
		Throw,
		None,
		CanNotBeDetermined,
		BreakCapable = Break,
		ReturnUp = Return,
		/// <summary>The name Introduce Result Variable gives a return.</summary>
		ReturnStatement = Return
	}
	#endregion
}
#endregion
