/*
 * Default, 0, is distinct from Ascending, so an unset ordering reads as Default.
 */
#region #OrderingType
namespace DevExpress.SolriNex.StructuralParser
{
	public enum OrderingType
	{
		Default,
		Ascending,
		Descending
	}
}
#endregion
