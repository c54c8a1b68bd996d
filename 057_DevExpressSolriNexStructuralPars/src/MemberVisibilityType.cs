/*
 * A three-way visibility with Public, value 0, as the default.
 */
#region #MemberVisibilityType
namespace DevExpress.SolriNex.StructuralParser
{
	public enum MemberVisibilityType
	{
		Public,
		Private,
		Protected
	}
}
#endregion
