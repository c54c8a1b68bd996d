/*
 * On is 0, so an unassigned field reads as On, not Off.
 */
#region #OptionState
namespace DevExpress.SolriNex.StructuralParser
{
	public enum OptionState
	{
		On,
		Off,
		Binary,
		Text
	}
}
#endregion
