/*
 * The four option kinds; Explicit is 0 and so the default.
 */
#region #OptionType
namespace DevExpress.SolriNex.StructuralParser
{
	public enum OptionType
	{
		Explicit,
		Infer,
		Compare,
		Strict
	}
}
#endregion
