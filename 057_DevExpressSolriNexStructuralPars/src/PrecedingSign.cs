/*
 * None is 0, so an unset field reads as no sign.
 */
#region #PrecedingSign
namespace DevExpress.SolriNex.StructuralParser
{
	public enum PrecedingSign
	{
		None,
		Plus,
		Minus
	}
}
#endregion
