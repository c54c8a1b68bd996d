/*
 * Two states with written values; UnFixed is 0 and so the default.
 */
#region #TypeVariableState
namespace DevExpress.SolriNex.StructuralParser
{
	public enum TypeVariableState
	{
		UnFixed = 0,
		Fixed = 1
	}
}
#endregion
