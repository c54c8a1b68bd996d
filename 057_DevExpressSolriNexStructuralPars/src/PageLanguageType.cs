/*
 * CSharp is 0, so an unset field reads as CSharp, not Unknown.
 */
#region #PageLanguageType

namespace DevExpress.SolriNex.StructuralParser
{
	public enum PageLanguageType
	{
		CSharp,
		VB,
		JSharp,
		Unknown
	}
}
#endregion
