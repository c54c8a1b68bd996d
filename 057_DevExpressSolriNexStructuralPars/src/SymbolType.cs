/*
 * Letter is 0, so an unset field reads as Letter, not Unknown.
 */
#region #Symbol Type
namespace DevExpress.SolriNex.StructuralParser
{
	public enum SymbolType
	{
		Letter,
		Digit,
		WhiteSpace,
		Others,
		Unknown
	}
}
#endregion
