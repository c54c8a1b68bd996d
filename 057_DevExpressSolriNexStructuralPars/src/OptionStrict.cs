#region #OptionStrict
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// On is the zero value here too, so an unset field reads as On.
	/// </summary>
	public enum OptionStrict
	{
		On, 
		Off,
		/// <summary>
		/// The strict rules reported as warnings.
		/// </summary>
		Warning
	};
}
#endregion
