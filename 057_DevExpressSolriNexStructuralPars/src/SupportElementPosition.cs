#region #SupportElementPosition
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Byte-backed; Before is zero, so an unset position reads as Before.
	/// </summary>
	public enum SupportElementPosition : byte
	{
		Before,
		Inside,
		After,
		/// <summary>A comment on the lines above the code it belongs to.</summary>
		AboveText = Before,
		/// <summary>A comment on the line before its code (the one Convert to Create-Set keeps with each assignment).</summary>
		Preceding = Before
	}
}
#endregion
