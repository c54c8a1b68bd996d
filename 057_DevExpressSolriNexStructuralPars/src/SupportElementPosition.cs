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
		AboveText = Before
	}
}
#endregion
