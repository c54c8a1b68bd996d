/*
 * On is 0, so an unset OptionInfer field reads as On.
 */
#region #OptionInfer
namespace DevExpress.SolriNex.StructuralParser
{
	public enum OptionInfer
	{
		On, 
		Off
	};
}
#endregion
